/*
 * Runs LicenseClient.RegisterClient against the server started by StartStandIn and against a port
 * where nothing listens, checking the returned flag, error code and German message in each case.
 */
using OnlineLizenzRegistrierung;
using Xunit;

namespace Velrovik.Tests
{
    /// <summary>
    /// LicenseClient as Form1 joins it: host and port from OL_Data.ini, the program's user.
    /// </summary>
    public class LicenseClientTests
    {
        /// <summary>
        /// Each test has its own port, so the client is built per test with that port passed as
        /// text.
        /// </summary>
        private static LicenseClient Client(int port)
        {
            return new LicenseClient("127.0.0.1", port.ToString(), "<qm-user>", "<qm-password>");
        }

        [Fact]
        public void RegisterClient_KeyIsRefusedByTheStandIn()
        {
            int port;
            using (TestServers.StartStandIn(out port))
            {
                Assert.False(Client(port).RegisterClient("ABCD-1234-EFGH-5678", out int code, out string message));
                Assert.Equal(LicenseClient.cErrorCode_Licensekey_Invalid, code);
                Assert.Equal("Client Register: Der angegebene Lizenzschlüssel ist ungültig.", message);
            }
        }

        [Fact]
        public void RegisterClient_WithoutServer_EmptyKeySendsNothingAndKeyCannotConnect()
        {
            var client = Client(TestServers.FreePort());

            // An empty key gets the missing-key code, not the connect code, so the key is checked
            // before any connection is tried; this message has no "Client Register: " prefix.
            Assert.False(client.RegisterClient("", out int code, out string message));
            Assert.Equal(LicenseClient.cErrorCode_Licensekey_Missing, code);
            Assert.Equal("Lizenzschlüssel ist nicht angegeben.", message);

            Assert.False(client.RegisterClient("ABCD-1234-EFGH-5678", out code, out message));
            Assert.Equal(LicenseClient.cErrorCode_DataService_Connect, code);
        }
    }
}
