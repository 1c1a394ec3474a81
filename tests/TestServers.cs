/*
 * Gives the tests servers on random loopback ports: the QMServer program's server, an XML-RPC
 * listener answering through a test's function, and a bare port where nothing listens. Each picks
 * its port through onFreePort, which retries when starting fails.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Velrovik.XmlRpc;

namespace Velrovik.Tests
{
    /// <summary>
    /// Servers on 127.0.0.1 for the tests, at free ports above 32767.
    /// </summary>
    public static class TestServers
    {
        /// <summary>
        /// Tests may run in parallel, so every draw is made under a lock, as Random is not
        /// thread-safe.
        /// </summary>
        private static readonly Random random = new Random();

        /// <summary>
        /// Starts the licence-server stand-in at a free port.
        /// </summary>
        public static HttpListener StartStandIn(out int port)
        {
            return onFreePort(QMServer.Program.Start, out port);
        }

        /// <summary>
        /// Starts an XML-RPC listener that answers each request with the given function.
        /// </summary>
        public static HttpListener StartXmlRpc(Func<xrRequest, xrResponse> answer, out int port)
        {
            HttpListener listener = onFreePort(p =>
            {
                var l = new HttpListener();
                l.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", p));
                l.Start();
                return l;
            }, out port);
            // Serves requests one at a time on a background thread until the listener stops; an
            // exception from one request, or from GetContext once the listener is closed, is
            // swallowed and the loop checks IsListening again.
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        HttpListenerContext context = listener.GetContext();
                        xrResponse response = answer(new xrRequestDeserializer().Deserialize(context.Request.InputStream, Encoding.UTF8));
                        new xrResponseSerializer().Serialize(response, context.Response.OutputStream, Encoding.UTF8);
                        context.Response.Close();
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        /// <summary>
        /// A port where nothing listens.
        /// </summary>
        public static int FreePort()
        {
            int port;
            onFreePort(p =>
            {
                // Binding the port and releasing it at once proves it was free when probed, and
                // nothing listens there afterwards.
                var probe = new TcpListener(IPAddress.Loopback, p);
                probe.Start();
                probe.Stop();
                return probe;
            }, out port);
            return port;
        }

        private static T onFreePort<T>(Func<int, T> start, out int port)
        {
            // Tries up to 51 ports: the filter swallows failures while attempt is below 50, and
            // the 51st failure goes to the caller.
            for (int attempt = 0; ; attempt++)
            {
                lock (random) port = random.Next(40000, 60000);
                try { return start(port); }
                catch (Exception) when (attempt < 50) { }
            }
        }

        public static xrResponse Fault(int code, string message)
        {
            var response = new xrResponse();
            response.SetError(code, message);
            return response;
        }
    }
}
