/*
 * Reads an XML-RPC response from a stream. The inherited per-node Deserialize runs on each node,
 * and end tags are acted on: a PARAM end appends the current _Value as the next parameter, a FAULT
 * end stores it as the fault, and the METHOD_RESPONSE end stops reading.
 */
using System.Text;
using System.IO;
using System.Xml;

namespace Velrovik.XmlRpc
{
   public class xrResponseDeserializer : xrDeserializer
   {
      public xrResponse Deserialize(Stream aStream, Encoding aEncoding)
      {
         xrResponse response = new xrResponse();

         using (StreamReader reader = new StreamReader(aStream, aEncoding))
         {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            // Comments and whitespace-only text are skipped, so only markup and values reach the
            // per-node handler.
            settings.IgnoreWhitespace = true;

            bool done = false;
            using (XmlReader xreader = XmlReader.Create(reader, settings))
            {
               while (!done && xreader.Read())
               {
                  Deserialize(xreader);

                  switch (xreader.NodeType)
                  {
                     case XmlNodeType.EndElement:
                        switch (xreader.Name)
                        {
                           case METHOD_RESPONSE:
                              done = true;
                              break;

                           case FAULT:
                              response.SetFaultValue(_Value);
                              break;

                           case PARAM:
                              response.Parameter.AddItem(_Value);
                              break;
                        }
                        break;
                  }
               }
            }
         }
         // The response is returned even if the stream ends before the closing tag, holding
         // whatever parameters were read by then.
         return response;
      }
   }
}
