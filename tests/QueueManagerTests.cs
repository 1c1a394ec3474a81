/*
 * Checks how QueueManager.Execute obtains a job's result from an XML-RPC server each test scripts:
 * a result sent back with the job is used at once, while fault 700 from GetJobResult means poll
 * again and any other fault ends the job.
 */
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Velrovik.QM;
using Velrovik.XmlRpc;
using Xunit;

namespace Velrovik.Tests
{
    public class QueueManagerTests
    {
        private const string resultXml = "<ServiceContent><CommunicationResponse><Result Status=\"0\" /></CommunicationResponse></ServiceContent>";

        /// <summary>
        /// Takes a token first, then turns Execute's callback into a task awaited for at most ten
        /// seconds, so a client that never calls back fails the test instead of hanging it.
        /// </summary>
        private static ResultExecute Execute(int port)
        {
            var manager = new QueueManager("127.0.0.1", port.ToString(), "user", "password");
            Assert.False(manager.GetToken().Result.IsError);
            var done = new TaskCompletionSource<ResultExecute>();
            manager.Execute("Licensing.RegisterClient", XDocument.Parse("<ServiceContent />"), r => done.SetResult(r));
            Assert.True(done.Task.Wait(10000));
            return done.Task.Result;
        }

        /// <summary>
        /// Parameters keep the order given; strings and ints are added as such, and anything else
        /// is cast to a byte array.
        /// </summary>
        private static xrResponse Answer(params object[] parameters)
        {
            var response = new xrResponse();
            foreach (var p in parameters)
            {
                if (p is string) response.Parameter.AddItem((string)p);
                else if (p is int) response.Parameter.AddItem((int)p);
                else response.Parameter.AddItem((byte[])p);
            }
            return response;
        }

        [Fact]
        public void Execute_ResultInlineWithTheJob_IsReturnedWithoutPolling()
        {
            byte[] inline;
            using (var stream = new MemoryStream())
            {
                // The inline result is a whole serialized XML-RPC response whose one parameter
                // holds the result XML as bytes; it is sent as the third value of the Execute
                // reply, after the ticket and 0.
                new xrResponseSerializer().Serialize(Answer(Encoding.UTF8.GetBytes(resultXml)), stream, Encoding.UTF8);
                inline = stream.ToArray();
            }
            int polls = 0, port;
            using (TestServers.StartXmlRpc(request =>
            {
                if (request.MethodName == "GetToken") return Answer("token");
                if (request.MethodName == "GetJobResult") { polls++; return TestServers.Fault(700, "nicht fertig"); }
                return Answer("ticket", 0, inline);
            }, out port))
            {
                var result = Execute(port);
                Assert.False(result.IsError);
                Assert.Equal("0", (string)result.Data.Root.Element("CommunicationResponse").Element("Result").Attribute("Status"));
                Assert.Equal(0, polls);
            }
        }

        [Fact]
        public void Execute_FaultOtherThan700_EndsPollingWithThatFault()
        {
            int polls = 0, port;
            using (TestServers.StartXmlRpc(request =>
            {
                if (request.MethodName == "GetToken") return Answer("token");
                if (request.MethodName != "GetJobResult") return Answer("ticket");
                // Each poll carries, as its second parameter, a struct whose Ticket member is the
                // ticket Execute returned.
                Assert.Equal("ticket", request.Parameter.GetItem(1).AsStruct.GetItem("Ticket").AsString);
                // The first poll gets 700, so the client must poll again; the second gets 555,
                // which must end polling and reach the caller unchanged.
                return ++polls == 1 ? TestServers.Fault(700, "nicht fertig") : TestServers.Fault(555, "Auftrag abgebrochen");
            }, out port))
            {
                var result = Execute(port);
                Assert.True(result.IsError);
                Assert.Equal(555, result.ErrorCode);
                Assert.Equal("Auftrag abgebrochen", result.ErrorMsg);
                Assert.Equal(2, polls);
            }
        }
    }
}
