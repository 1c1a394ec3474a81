using System;
using System.Text;
using System.Xml.Linq;
using System.IO;
using Velrovik.QM;
using OnlineLizenzRegistrierung;
using Velrovik.QM.Client;
using Velrovik.XmlRpc;
using System.Diagnostics;
using Velrovik.Utility;
using System.Threading.Tasks;

namespace Velrovik.QM
{
    public class QueueManager
    {
        int _RequestTimeout;
        private string _Address = "203.0.113.10";
        private int _Port = 9077;
        private string _Username = "<USERNAME>";
        private string _Password = "<PASSWORD>";
        private string _Token;
        private System.Diagnostics.Stopwatch stopwatch;

        private bool _IsVersion1; // beim alten Server auf true setzten !!

        public QueueManager()
        {
            stopwatch = new Stopwatch();
        }

        public QueueManager(string Address, string Port, string Username, string Password)
        {
            _Address = Address;
            _Port = Convert.ToInt16(Port);
            _Username = Username;
            _Password = Password;
            _RequestTimeout = 0;

            stopwatch = new Stopwatch();
        }

        public Boolean IsVersion1
        {
            get { return _IsVersion1; }
            set { _IsVersion1 = value; }
        }


        public bool HasToken
        {
            get { return (_Token != null); }
        }

        public int RequestTimeout
        {
            get { return _RequestTimeout; }
            set { _RequestTimeout = value; }
        }


        public Task<ResultGetToken> GetToken()
        {
            _Token = null;
            var tcs = new TaskCompletionSource<ResultGetToken>();

            var xrRequest = new xrRequest();
            xrRequest.MethodName = "GetToken";
            xrRequest.Parameter.AddItem(_Username);
            xrRequest.Parameter.AddItem(_Password);

            var client = new XmlRpcClient(_Address, _Port);
            if (_RequestTimeout > 0) client.RequestTimeout = _RequestTimeout;
            client.Execute(xrRequest, delegate (xrResponse response)
           {
               var result = new ResultGetToken();

               if (!response.IsError)
               {
                   result.IsError = false;
                   _Token = response.Parameter.GetItem(0).AsString;
               }
               else
               {
                   result.IsError = true;
                   result.ErrorCode = response.ErrorCode;
                   result.ErrorMsg = response.ErrorMsg;
               }

               tcs.SetResult(result);
           }
            );

            return tcs.Task;
        }

        public void Execute(string aMethodname, XDocument aParameter, ExecuteCallback aCallback)
        {
            CreateJob(aMethodname, Encoding.UTF8.GetBytes(aParameter.ToString()), delegate (ResultCreateJob result)
            {
                if (result.IsError)
                {
                    var res1 = new ResultExecute();
                    res1.IsError = true;
                    res1.ErrorCode = result.ErrorCode;
                    res1.ErrorMsg = result.ErrorMsg;
                    aCallback(res1);
                }
                else if (result.DataFlag == 0 && result.Data != null)
                {
                    var res2 = new ResultExecute();
                    res2.IsError = false;

                    using (Stream stream = new MemoryStream(result.Data as byte[]))
                    {
                        xrResponseDeserializer deserializer = new xrResponseDeserializer();

                        xrResponse response = deserializer.Deserialize(stream, Encoding.GetEncoding("UTF-8"));

                        byte[] byts = response.Parameter.GetItem(0).AsByteArray;

                        res2.Data = XDocument.Load(new StringReader(Encoding.UTF8.GetString(byts, 0, byts.Length)));
                    }

                    aCallback(res2);
                }
                else
                {
                    // Warten auf das Ergebnis... 
                    EndExecute(result.Ticket, aCallback);
                }
            }
            );
        }

        private void EndExecute(string aTicket, ExecuteCallback aCallback)
        {
            GetJobResultCallback callback = null;

            stopwatch.Restart();
            bool done = false;
            bool retry = true;

            while (!done)
            {
                if (stopwatch.Elapsed.Seconds >= 1 && stopwatch.Elapsed.Seconds < 2)
                {
                    System.Threading.Thread.Sleep(300);
                }
                else if (stopwatch.Elapsed.Seconds >= 2 && stopwatch.Elapsed.Seconds < 5)
                {
                    System.Threading.Thread.Sleep(500);
                }
                else if (stopwatch.Elapsed.Seconds >= 5)
                {
                    System.Threading.Thread.Sleep(1000);
                }

                //  Lesen  
                if (retry)
                {
                    retry = false;

                    if (callback == null)
                    {
                        callback = delegate (ResultGetJobResult result)
                        {
                            var res = new ResultExecute();
                            if (result.IsError)
                            {
                                res.IsError = true;
                                res.ErrorCode = result.ErrorCode;
                                res.ErrorMsg = result.ErrorMsg;

                                if (res.ErrorCode == 700)
                                {
                                    retry = true;
                                }
                                else
                                {
                                    done = true;
                                }
                            }
                            else
                            {
                                res.IsError = false;
                                res.Data = XDocument.Load(new StringReader(Encoding.UTF8.GetString(result.Data, 0, result.Data.Length)));
                                done = true;
                            }

                            if (done)
                            {
                                stopwatch.Stop();
                                aCallback(res);
                            }
                        };
                    }

                    GetJobResult(aTicket, callback);
                }
            }
        }


        public void CreateJob(string aMethodname, byte[] aParameter, CreateJobCallback aCallback)
        {
            var xrRequest = new xrRequest();
            xrRequest.MethodName = aMethodname;

            var xrSecurityInfo = new xrStruct();
            xrSecurityInfo.AddItem("Token", _Token);

            if (_IsVersion1) // zufügen, um alte Serverversionen weiterhin bedienen zu können
            {
                xrSecurityInfo.AddItem("Version", "1");
            }

            xrRequest.Parameter.AddItem(xrSecurityInfo);
            xrRequest.Parameter.AddItem(aParameter);

            var client = new XmlRpcClient(_Address, _Port);
            if (_RequestTimeout > 0) client.RequestTimeout = _RequestTimeout;
            client.Execute(xrRequest, delegate (xrResponse response)
           {
               var result = new ResultCreateJob();

               if (response.IsError)
               {
                   result.IsError = true;
                   result.ErrorCode = response.ErrorCode;
                   result.ErrorMsg = response.ErrorMsg;
               }
               else
               {
                   result.IsError = false;

                   if (response.Parameter.Count == 1)
                   {
                       result.Ticket = response.Parameter.GetItem(0).AsString;
                   }
                   else if (response.Parameter.Count == 2)
                   {
                       result.Ticket = response.Parameter.GetItem(0).AsString;
                       result.DataFlag = response.Parameter.GetItem(1).AsInteger;
                   }
                   else if (response.Parameter.Count == 3)
                   {
                       result.Ticket = response.Parameter.GetItem(0).AsString;
                       result.DataFlag = response.Parameter.GetItem(1).AsInteger;
                       result.Data = response.Parameter.GetItem(2).AsByteArray;
                   }
               }

               aCallback(result);
           }
            );
        }

        public void GetJobResult(string aTicket, GetJobResultCallback aCallback)
        {
            var xrRequest = new xrRequest();
            xrRequest.MethodName = "GetJobResult";

            var xrSecurityInfo = new xrStruct();
            xrSecurityInfo.AddItem("Token", _Token);

            var xrParameters = new xrStruct();
            xrParameters.AddItem("Ticket", aTicket);

            xrRequest.Parameter.AddItem(xrSecurityInfo);
            xrRequest.Parameter.AddItem(xrParameters);

            var client = new XmlRpcClient(_Address, _Port);
            if (_RequestTimeout > 0) client.RequestTimeout = _RequestTimeout;
            client.Execute(xrRequest, delegate (xrResponse response)
           {
               var result = new ResultGetJobResult();

               if (response.IsError)
               {
                   result.IsError = true;
                   result.ErrorCode = response.ErrorCode;
                   result.ErrorMsg = response.ErrorMsg;
               }
               else
               {
                   result.IsError = false;
                   result.Data = response.Parameter.GetItem(0).AsByteArray;
               }

               aCallback(result);
           }
            );
        }
    }
}
