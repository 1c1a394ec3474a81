/*
 * Wraps a QueueManager in blocking calls. Initialize builds the manager from the connection data
 * and waits for a login token. Ausfuehren and MehrJobsAusfuehren each parse an XML string, run it
 * as a named job through GetResult and wait for the outcome. GetResult turns the manager's
 * callback into a task through a TaskCompletionSource, so callers block on Wait until that
 * callback fires. Initialize must run first, because the other methods use the manager it creates.
 * isNeuVersion is copied to the manager before every job.
 */
using System;
using Velrovik.QM;
using System.Xml.Linq;
using System.Threading.Tasks;


namespace Velrovik.QM.Client
{
    public class DataService
    {
        /// <summary>
        /// A value of zero or less keeps the manager's own timeout, because Initialize passes only
        /// positive values on.
        /// </summary>
        public DataService(int RequestTimeout = 0)
        {
            _RequestTimeout = RequestTimeout;
        }

        private QueueManager _QueueManager;
        private int _RequestTimeout;


        /// <summary>
        /// Set true before the token request and set back to false only when that request fails.
        /// </summary>
        public bool isInitial = false;
        public bool isNeuVersion = false;   // Umschalter alt-neu


        public bool Initialize(string Address, string Port, string Username, string Password, ref string result)
        {
            _QueueManager = new QueueManager(Address, Port, Username, Password);
            if (_RequestTimeout > 0) _QueueManager.RequestTimeout = _RequestTimeout;

            result = "OK";
            bool ret = true;

            isInitial = true;

            // Warten !!
            Task<ResultGetToken> p = _QueueManager.GetToken();
            // Blocks until the token response arrives; its IsError decides both the return value
            // and the text placed in result.
            p.Wait();

            if (p.Result.IsError)
            {
                result = p.Result.ErrorMsg;
                ret = false;
                isInitial = false;
            }
            return ret;
        }

        /// <summary>
        /// Returns an empty string on success and fills xdoc. On failure xdoc is left as passed in,
        /// and the returned string carries the error code and message.
        /// </summary>
        public string Ausfuehren(string aInputMethodName, string aInputXML, ref XDocument xdoc)
        {

            string result = "";
            Task<IGetResult> p = GetResult(aInputMethodName, aInputXML);
            p.Wait();

            if (!p.Result.IsError)
            {
                xdoc = p.Result.XElem;
            }
            else
            {
                result = string.Format("ErrorCode: {0} ErrorMessage: {1}", p.Result.ErrorCode, p.Result.ErrorMsg);
            }
            return result;
        }


        public string MehrJobsAusfuehren(string aInputMethodName, string aInputXML)
        {
            string result = "";

            Task<IGetResult> p = GetResult(aInputMethodName, aInputXML);
            p.Wait();

            if (!p.Result.IsError)
            {
                result = "OK     --  ";
                // An XAttribute concatenates as name="value", so a status of 0 appears as Result:
                // Status="0".
                if (p.Result.XElem.Element("ServiceContent").Element("CommunicationResponse") != null)
                    result += "Result: " + p.Result.XElem.Element("ServiceContent").Element("CommunicationResponse").Element("Result").Attribute("Status");
                else
                    result += "kein 'CommunicationResponse'";

            }
            else
            {
                result = "Error      --  " + p.Result.ErrorMsg;
            }

            return result;
        }


        /// <summary>
        /// The task completes when QueueManager.Execute invokes its callback, which copies either
        /// the error fields or the result document into a GetRespResult.
        /// </summary>
        private Task<IGetResult> GetResult(string aInputMethodName, string aInputXML)
        {
            XDocument xml;


            xml = XDocument.Parse(aInputXML);
            var tcs = new TaskCompletionSource<IGetResult>();

            _QueueManager.IsVersion1 = isNeuVersion;  // Umschalten 

            _QueueManager.Execute(aInputMethodName, xml, delegate (ResultExecute result)
            {
                var res = new GetRespResult();
                if (result.IsError)
                {
                    res.IsError = true;
                    res.ErrorCode = result.ErrorCode;
                    res.ErrorMsg = result.ErrorMsg;
                }
                else
                {
                    res.IsError = false;
                    res.XElem = result.Data;
                }
                tcs.SetResult(res);
            });

            return tcs.Task;
        }


    }


}
