/*
 * Client for a job server reached over XML-RPC. GetToken logs in and stores a token, CreateJob
 * submits a named job with that token and a byte payload, and GetJobResult fetches a job's result
 * by ticket. Execute ties these together: it takes the result straight from the CreateJob reply
 * when it comes back inline, and otherwise hands the ticket to EndExecute. EndExecute polls
 * GetJobResult until the server stops answering with error 700. GetToken has to succeed first,
 * because CreateJob and GetJobResult both send the stored token. Each server call uses a new
 * XmlRpcClient and reports back through a callback.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Xml.Linq;


using Velrovik.XmlRpc;

[assembly: CLSCompliant(true)]
namespace Velrovik.QM
{
    public class QueueManager
    {
        /// <summary>
        /// Leaves the address, port and credentials at the field defaults declared at the end of
        /// the class.
        /// </summary>
        public QueueManager()
        {
            stopwatch = new Stopwatch();
        }
        /// <summary>
        /// Port is parsed with Convert.ToInt32, so a non-numeric value throws here rather than at
        /// connect time.
        /// </summary>
        public QueueManager(string Address, string Port, string Username, string Password)
        {
            _Address = Address;
            _Port = System.Convert.ToInt32(Port);
            _Username = Username;
            _Password = Password;
            stopwatch = new Stopwatch();
        }

        /// <summary>
        /// Stays null until GetToken succeeds; CreateJob and GetJobResult send it as-is in their
        /// options struct.
        /// </summary>
        private string _Token;
        private int _RequestTimeout;
        /// <summary>
        /// Shared by every EndExecute call on this instance and restarted at the start of each one.
        /// </summary>
        private Stopwatch stopwatch;
        /// <summary>
        /// When true, CreateJob adds Version "1" to its options struct.
        /// </summary>
        private bool _IsVersion1;
        public bool IsVersion1
        {
            get { return _IsVersion1; }
            set { _IsVersion1 = value; }
        }
        public bool HasToken
        {
            get { return (_Token != null); }
        }
        /// <summary>
        /// Milliseconds handed to each XmlRpcClient; 0 keeps the web request's default.
        /// </summary>
        public int RequestTimeout
        {
            get { return _RequestTimeout; }
            set { _RequestTimeout = value; }
        }
        public System.Threading.Tasks.Task<ResultGetToken> GetToken()
        {
            // Cleared first, so HasToken reads false while the request is in flight and after a
            // failed login.
            _Token = null;
            System.Threading.Tasks.TaskCompletionSource<ResultGetToken> tcs =
                new System.Threading.Tasks.TaskCompletionSource<ResultGetToken>();
            xrRequest req = new xrRequest();
            req.MethodName = "GetToken";
            // Username and password are sent as two positional parameters, in this order.
            req.Parameter.AddItem(_Username);
            req.Parameter.AddItem(_Password);

            var client = new XmlRpcClient(_Address, _Port);
            if (_RequestTimeout > 0) client.RequestTimeout = _RequestTimeout;
            client.Execute(req,
                    response =>
                    {
                        ResultGetToken result = new ResultGetToken();
                        if (!response.IsError)
                        {
                            result.IsError = false;
                            // The token is the first response parameter, read as a string; the
                            // returned result carries only the success or error fields, not the
                            // token.
                            _Token = response.Parameter.GetItem(0).AsString;
                        }
                        else
                        {
                            result.IsError = true;
                            result.ErrorCode = response.ErrorCode;
                            result.ErrorMsg = response.ErrorMsg;
                        }
                        tcs.SetResult( result );
                    }
                );
            return tcs.Task;
        }
        /// <summary>
        /// The XDocument is sent as its UTF-8 encoded text. CreateJob errors go straight to
        /// aCallback. Otherwise the result is either taken inline from the reply or fetched by
        /// polling the ticket.
        /// </summary>
        public void Execute(string aMethodname, XDocument aParameter, ExecuteCallback aCallback)
        {
            //erzeugt einen neuen Auftrag
            CreateJob(aMethodname, Encoding.UTF8.GetBytes(aParameter.ToString()), 
                ( result ) =>
                {
                    if (result.IsError)
                    {
                        ResultExecute exec_result = new ResultExecute();
                        exec_result.IsError = true;
                        exec_result.ErrorCode = result.ErrorCode;
                        exec_result.ErrorMsg = result.ErrorMsg;
                        aCallback(exec_result);
                        return;
                    }
                    // A DataFlag of 0 with data present means the reply already holds the result.
                    // In that case Data is a complete serialized XML-RPC response, and its first
                    // parameter holds the UTF-8 bytes of the result document. Any other
                    // combination, such as a nonzero flag or no data, falls through to polling
                    // with the ticket.
                    if (result.DataFlag == 0 && result.Data != null)
                    {
                        ResultExecute exec_result = new ResultExecute();
                        exec_result.IsError = false;
                        using (System.IO.Stream ms = new System.IO.MemoryStream(result.Data))
                        {
                            xrResponseDeserializer responseDeserializer = new xrResponseDeserializer();
                            xrResponse rawResponse = responseDeserializer.Deserialize(ms, System.Text.Encoding.GetEncoding("UTF-8"));
                            byte[] response = rawResponse.Parameter.GetItem(0).AsByteArray;
                            exec_result.Data = XDocument.Load(
                                new System.IO.StringReader(System.Text.Encoding.UTF8.GetString(response, 0, response.Length)));

                        }
                        aCallback(exec_result);
                        return;
                    }
                    // Polling runs synchronously here, so the thread that delivered the CreateJob
                    // reply stays busy until the job finishes.
                    EndExecute(result.Ticket, aCallback);
                    return;
                }
            );
        }
        /// <summary>
        /// Loops until the reusable callback marks the job done. At most one GetJobResult request
        /// is outstanding at a time, because retry is cleared before each request and only the
        /// callback sets it again.
        /// </summary>
        private void EndExecute(string aTicket, ExecuteCallback aCallback)
        {
            GetJobResultCallback callback = null;

            // Restarted for each ticket, so the back-off below measures the time since polling
            // began for this job. There is no pause during the first second, then 300 ms per pass
            // up to 2 s, 500 ms up to 5 s, and 1000 ms from then on. At 3.2 s elapsed, for
            // example, each pass sleeps 500 ms.
            stopwatch.Restart();
            bool done = false;
            bool retry = true;
            // pollen bis das Ergebnis am bereit liegt
            // done and retry are written by the response callback on another thread, so the loop
            // reads them with Volatile.Read.
            while (!System.Threading.Volatile.Read(ref done))
            {
                // Elapsed.TotalSeconds counts the whole time, so after a minute the wait stays at
                // 1000 ms.
                if (stopwatch.Elapsed.TotalSeconds >= 1 && stopwatch.Elapsed.TotalSeconds < 2)
                {
                    System.Threading.Thread.Sleep(300);
                }
                else if (stopwatch.Elapsed.TotalSeconds >= 2 && stopwatch.Elapsed.TotalSeconds < 5)
                {
                    System.Threading.Thread.Sleep(500);
                }
                else if (stopwatch.Elapsed.TotalSeconds >= 5)
                {
                    System.Threading.Thread.Sleep(1000);
                }
                // While a request is outstanding, retry is false, so the loop only sleeps and
                // checks done again.
                if (System.Threading.Volatile.Read(ref retry))
                {
                    retry = false;

                    // Built once and reused for each poll, so every attempt updates the same done
                    // and retry locals.
                    if (callback == null)
                    {
                        callback = (result) =>
                        {
                            ResultExecute exec_result = new ResultExecute();
                            if (result.IsError)
                            {
                                exec_result.IsError = true;
                                exec_result.ErrorCode = result.ErrorCode;
                                exec_result.ErrorMsg = result.ErrorMsg;
                                // Error 700 is treated as not finished yet and arms another
                                // request. Any other error ends polling and is passed to
                                // aCallback.
                                if (exec_result.ErrorCode == 700)
                                    retry = true;
                                else
                                    done = true;
                            }
                            else
                            {
                                exec_result.IsError = false;
                                // Here the bytes are the result document itself, not a wrapped
                                // XML-RPC response as in the inline path of Execute.
                                exec_result.Data = XDocument.Load(
                                    new System.IO.StringReader(System.Text.Encoding.UTF8.GetString(result.Data, 0, result.Data.Length)));
                                done = true;
                            }
                            if (done)
                            {
                                // aCallback runs on the thread that delivered the final response.
                                stopwatch.Stop();
                                aCallback(exec_result);
                            }
                        };
                    }
                    GetJobResult(aTicket, callback);
                }
            }
        }
        /// <summary>
        ///  Erzeugt einen neuen Auftrag mit dem spez. Namen von MethodName und den spez.Parameters *
        /// </summary>
        public void CreateJob (string aMethodname, byte[] aParameter, CreateJobCallback aCallback)
        {
            xrRequest req = new xrRequest();
            req.MethodName = aMethodname;
            var options = new xrStruct();
            // The options struct goes first and the raw payload bytes second.
            options.AddItem("Token", _Token);
            if (_IsVersion1)
            {
                options.AddItem("Version", "1");
            }
            req.Parameter.AddItem(options);
            req.Parameter.AddItem(aParameter);


            var client = new XmlRpcClient (_Address, _Port );
            if (_RequestTimeout > 0) client.RequestTimeout = _RequestTimeout;
            client.Execute(req, 
                    response => 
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
                            // The reply holds the ticket, then the data flag, then the inline
                            // data, and is read for one to three parameters. With any other count
                            // only IsError is set.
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
                        return; 
                    }
                );
        }

        /// <summary>
        /// Sends two structs: options with the token, and parameters with the ticket. A successful
        /// reply's first parameter is read as the result bytes.
        /// </summary>
        public void GetJobResult(string aTicket, GetJobResultCallback aCallback)
        {
            xrRequest req = new xrRequest();
            req.MethodName = "GetJobResult";
            var options = new xrStruct();
            options.AddItem("Token", _Token);
            var parms = new xrStruct();
            parms.AddItem("Ticket", aTicket);
            req.Parameter.AddItem(options);
            req.Parameter.AddItem(parms);
            var client = new XmlRpcClient (_Address, _Port );
            if (_RequestTimeout > 0) client.RequestTimeout = _RequestTimeout;
            client.Execute(req, 
                    response => 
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
                        return; 
                    }
                );
        }

        /// <summary>
        /// Used only by the parameterless constructor, since the other constructor overwrites all
        /// four.
        /// </summary>
        private string _Address = "203.0.113.10";
        private int _Port = 9077;
        private string _Username = "YOUR_USERNAME";
        private string _Password = "YOUR_PASSWORD";


    }
}
