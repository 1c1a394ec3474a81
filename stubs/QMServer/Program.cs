// Stand-in for the licence server ("QM"), which can't be had here. It speaks the server's
// XML-RPC protocol on 127.0.0.1 (GetToken, CreateJob under the service's method name,
// GetJobResult) and ALWAYS REFUSES: every licensing job ends in Result Status "1" with
// MessageId "200010002", so no key is valid and no client is registered here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Velrovik.XmlRpc;

namespace QMServer
{
    public static class Program
    {
        private const int faultNotReady = 700;
        private const int faultToken = 401;
        private const int faultRequest = 400;
        private const int faultUnknown = 404;

        private static readonly string[] licensingJobs =
            { "Licensing.RegisterClient", "Licensing.DetachClient", "Licensing.ReleaseClient", "SSC_Licensing.EMS_Register" };

        private static readonly HashSet<string> tokens = new HashSet<string>();

        /// <summary>
        /// Open tickets and how often each was polled.
        /// </summary>
        private static readonly Dictionary<string, int> tickets = new Dictionary<string, int>();

        public static int Main(string[] args)
        {
            int port;
            if (args.Length != 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("Aufruf: QMServer.exe PORT");
                return 2;
            }
            Start(port);
            Console.WriteLine("QM-Ersatz (lehnt immer ab) hört auf http://127.0.0.1:{0}/", port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// Starts listening on 127.0.0.1 at the port and answers each request on a background
        /// thread until the listener is stopped.
        /// </summary>
        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try { handle(listener.GetContext()); }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void handle(HttpListenerContext context)
        {
            xrResponse response;
            try
            {
                xrRequest request = new xrRequestDeserializer().Deserialize(context.Request.InputStream, Encoding.UTF8);
                lock (tokens)
                {
                    response = answer(request);
                }
            }
            catch (Exception ex)
            {
                response = fault(faultRequest, ex.Message);
            }
            using (var body = new MemoryStream())
            {
                new xrResponseSerializer().Serialize(response, body, Encoding.UTF8);
                context.Response.ContentType = "text/xml";
                context.Response.ContentLength64 = body.Length;
                body.WriteTo(context.Response.OutputStream);
            }
            context.Response.Close();
        }

        private static xrResponse answer(xrRequest request)
        {
            var response = new xrResponse();
            if (request.MethodName == "GetToken")
            {
                string user = request.Parameter.GetItem(0).AsString;
                string password = request.Parameter.GetItem(1).AsString;
                if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
                    return fault(faultToken, "Benutzer oder Passwort fehlt.");
                string token = Guid.NewGuid().ToString("N");
                tokens.Add(token);
                response.Parameter.AddItem(token);
            }
            else if (request.MethodName == "GetJobResult")
            {
                if (!hasToken(request))
                    return fault(faultToken, "Token ungültig.");
                string ticket = request.Parameter.GetItem(1).AsStruct.GetItem("Ticket").AsString;
                if (ticket == null || !tickets.ContainsKey(ticket))
                    return fault(faultUnknown, "Ticket unbekannt.");
                if (tickets[ticket]++ == 0)
                    return fault(faultNotReady, "Auftrag noch nicht fertig.");
                tickets.Remove(ticket);
                response.Parameter.AddItem(Encoding.UTF8.GetBytes(refusal().ToString()));
            }
            else if (licensingJobs.Contains(request.MethodName))
            {
                if (!hasToken(request))
                    return fault(faultToken, "Token ungültig.");
                XDocument content = XDocument.Parse(Encoding.UTF8.GetString(request.Parameter.GetItem(1).AsByteArray));
                if (content.Root.Name != "ServiceContent")
                    return fault(faultRequest, "ServiceContent fehlt.");
                string ticket = Guid.NewGuid().ToString("N");
                tickets.Add(ticket, 0);
                response.Parameter.AddItem(ticket);
            }
            else
                return fault(faultUnknown, string.Format("Methode '{0}' unbekannt.", request.MethodName));
            return response;
        }

        private static bool hasToken(xrRequest request)
        {
            xrValue token = request.Parameter.GetItem(0).AsStruct.GetItem("Token");
            return token != null && token.IsString && token.AsString != null && tokens.Contains(token.AsString);
        }

        private static xrResponse fault(int code, string message)
        {
            var response = new xrResponse();
            response.SetError(code, message);
            return response;
        }

        /// <summary>
        /// The only result this stand-in gives: the job is refused.
        /// </summary>
        private static XDocument refusal()
        {
            return new XDocument(new XElement("ServiceContent",
                new XElement("CommunicationResponse",
                    new XElement("Result",
                        new XAttribute("Status", "1"),
                        new XAttribute("Message", "Abgelehnt: Der Lizenzserver-Ersatz nimmt keinen Lizenzschlüssel an und kennt keinen registrierten Client."),
                        new XAttribute("MessageId", "200010002")))));
        }
    }
}
