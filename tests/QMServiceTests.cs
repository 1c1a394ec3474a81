/*
 * Checks two clients of the licence server against the StartStandIn server: Call_QMService's EMS
 * registration, which is refused, and DataService's job call, which answers with a formatted
 * status line.
 */
using System.Xml.Linq;
using OnlineLizenzRegistrierung;
using Velrovik.QM.Client;
using Xunit;

namespace Velrovik.Tests
{
    public class QMServiceTests
    {
        [Fact]
        public void SSC_Licensing_EMSRegister_IsRefusedAndLeavesTheIdsAsTheyWere()
        {
            int port;
            using (TestServers.StartStandIn(out port))
            {
                var service = new Call_QMService("127.0.0.1", port.ToString(), "<qm-user>", "<qm-password>");
                string entitlement = "ALT-1", customer = "KUNDE-7", message, messageId;
                // On refusal the method returns false and leaves the entitlement and customer
                // passed by ref as they were, so callers keep their old ids.
                Assert.False(service.SSC_Licensing_EMSRegister("NEU-2", "ALT-1", "ZmluZ2Vy", "PC", "Benutzer",
                    ref entitlement, ref customer, out message, out messageId));
                Assert.StartsWith("Abgelehnt", message);
                Assert.Equal("200010002", messageId);
                Assert.Equal("ALT-1", entitlement);
                Assert.Equal("KUNDE-7", customer);
            }
        }

        [Fact]
        public void MehrJobsAusfuehren_ReportsTheResultStatus()
        {
            int port;
            using (TestServers.StartStandIn(out port))
            {
                var service = new DataService();
                string result = "";
                Assert.True(service.Initialize("127.0.0.1", port.ToString(), "<qm-user>", "<qm-password>", ref result));
                var request = new XDocument(new XElement("ServiceContent", new XElement("RequestData")));
                // The result text is "OK", padding, then the Status attribute of the reply's
                // Result element written as name and quoted value.
                Assert.Equal("OK     --  Result: Status=\"1\"", service.MehrJobsAusfuehren("Licensing.ReleaseClient", request.ToString()));
            }
        }
    }
}
