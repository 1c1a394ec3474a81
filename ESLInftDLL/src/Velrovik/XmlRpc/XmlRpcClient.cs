/*
 * Sends one XML-RPC request by HTTP POST using the asynchronous HttpWebRequest pattern. Execute
 * asks for the request stream, GetRequestStreamCallback writes the serialized request and asks for
 * the response, and GetResponseCallback parses the response and passes it to the stored callback.
 * A caught failure at each stage becomes an xrResponse error with code -1, -2 or -3, so the
 * callback still receives a response.
 */
using System;
using System.Text;
using System.IO;
using System.Net;

namespace Velrovik.XmlRpc
{
   public class XmlRpcClient
   {
      private string _Address;
      private int _Port;
      private int _RequestTimeout;

      /// <summary>
      /// These fields hold the request and the callback between the asynchronous steps, so an
      /// instance serves one call at a time. QueueManager creates a new instance for each call.
      /// </summary>
      xrRequest _XrRequest;
      ExecuteCallback _Callback;


      public int RequestTimeout
      {
         get { return _RequestTimeout; }
         set { _RequestTimeout = value; }
      }

      public XmlRpcClient(string aAddress, int aPort)
      {
         _Address = aAddress;
         _Port = aPort;
         _RequestTimeout = 0;

      }

      public Uri GetRequestUri()
      {
         // Builds a plain http URI from the stored host and port, with the root path.
         UriBuilder builder = new UriBuilder("http", _Address, _Port);
         return builder.Uri;
      }

      public void Execute(xrRequest aRequest, ExecuteCallback aCallback)
      {
         try
         {
            _XrRequest = aRequest;
            _Callback = aCallback;

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(GetRequestUri());
            request.Method = "POST";
            request.Accept = "*/*";
            request.ContentType = "text/xml";
            // Applied only for positive values; the constructor starts it at zero.
            if (_RequestTimeout > 0) request.Timeout = _RequestTimeout;
            request.BeginGetRequestStream(new AsyncCallback(GetRequestStreamCallback), request);
         }
         catch (Exception ex)
         {
            xrResponse response = new xrResponse();
            response.SetError(-1, ex.Message);
            _Callback(response);
         }
      }

      private void GetRequestStreamCallback(IAsyncResult aAsyncResult)
      {
         try
         {
            HttpWebRequest request = (HttpWebRequest)aAsyncResult.AsyncState;

            using (MemoryStream data = new MemoryStream())
            {
               xrRequestSerializer serializer = new xrRequestSerializer();
               // The request is serialized into memory first, so the network stream is written
               // only after the whole body is built.
               serializer.Serialize(_XrRequest, data, Encoding.UTF8);

               Stream stream = request.EndGetRequestStream(aAsyncResult);
               data.WriteTo(stream);
               stream.Close();
            }

            request.BeginGetResponse(new AsyncCallback(GetResponseCallback), request);
         }
         catch (Exception ex)
         {
            xrResponse response = new xrResponse();
            response.SetError(-2, ex.Message);
            _Callback(response);
         }
      }


      private void GetResponseCallback(IAsyncResult aAsyncResult)
      {
         try
         {
            HttpWebRequest request = (HttpWebRequest)aAsyncResult.AsyncState;

            using (HttpWebResponse webResponse = (HttpWebResponse)request.EndGetResponse(aAsyncResult))
            {
               if (webResponse.StatusCode == HttpStatusCode.OK)
               {

                  using (Stream stream = webResponse.GetResponseStream())
                  {
                     xrResponseDeserializer deserializer = new xrResponseDeserializer();
                     xrResponse response = deserializer.Deserialize(stream, Encoding.UTF8);
                     _Callback(response);
                  }
               }
               else
               {
                  // The catch below turns this into a -3 error response, like any other failure in
                  // this step.
                  throw new Exception("HTTP-StatusCode not OK");
               }
            }
         }
         catch (Exception ex)
         {
            string msg = ex.Message;

            xrResponse response = new xrResponse();

            // Falls back to the inner exception's message when the outer message is empty.
            if (string.IsNullOrEmpty(msg))
              if (ex.InnerException != null)
                msg = ex.InnerException.Message;

            response.SetError(-3, msg);
            _Callback(response);
         }
      }
   }
}
