using System;
using System.IO;
using System.Xml.Linq;
using ESLInftDLL;
using Xunit;

namespace Velrovik.Tests
{
    /// <summary>
    /// CallsUnmanagedDll.XmlRequest as the export calls it, run in a working folder and a
    /// LocalApplicationData of the test's own.
    /// </summary>
    public class EslInftDllTests
    {
        private static int Request(string input, out XElement output)
        {
            // XmlRequest fills outputXml by ref. Parsing throws, failing the test, if the output
            // is not well-formed XML.
            string outputXml = "";
            int ret = CallsUnmanagedDll.XmlRequest(input, ref outputXml);
            output = XElement.Parse(outputXml);
            return ret;
        }

        private static void InOwnFolders(Action<TempFolder> test)
        {
            string folder = Environment.CurrentDirectory;
            // On Unix, LocalApplicationData follows XDG_DATA_HOME, so redirecting it moves the
            // licence folder into the temp folder. The assertion at 839 checks this.
            string data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            using (var temp = new TempFolder())
            {
                try
                {
                    Environment.CurrentDirectory = temp.Path;
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", temp.Combine("data"));
                    test(temp);
                }
                finally
                {
                    // Restoring a variable that was unset passes null, which removes it again.
                    Environment.CurrentDirectory = folder;
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
                }
            }
        }

        [Fact]
        public void BadRequests_GiveTheirReturnAndErrorCodes()
        {
            XElement output;
            // The request element is never closed. This still returns 0, and the error shows only
            // as code -1 in the output.
            Assert.Equal(0, Request("<request function=\"ReadLicenseset\"><params/>", out output));
            Assert.Equal("-1", (string)output.Attribute("code"));

            // A missing function attribute gives return 3 and code -4. A missing params element
            // gives return 3 and code -5.
            Assert.Equal(3, Request("<request><params/></request>", out output));
            Assert.Equal("-4", (string)output.Attribute("code"));

            Assert.Equal(3, Request("<request function=\"ReadLicenseset\"/>", out output));
            Assert.Equal("-5", (string)output.Attribute("code"));

            Assert.Equal(3, Request("<request function=\"Unbekannt\"><params/></request>", out output));
            Assert.Equal("error", output.Name.LocalName);
        }

        [Fact]
        public void ReadLicenseset_WithoutAndWithStoredFile()
        {
            InOwnFolders(temp =>
            {
                XElement output;
                Assert.Equal(0, Request("<request function=\"ReadLicenseset\"><params/></request>", out output));
                // Before any licset.dat exists, the answer is code 400.
                Assert.Equal("400", (string)output.Attribute("code"));

                string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "velrovik", "FVBS", "licset.dat");
                // This makes sure the file written next lies under the temp folder and not in the
                // user's real data.
                Assert.StartsWith(temp.Path, file);
                File.WriteAllText(file, "TElaRU5a");
                Assert.Equal(0, Request("<request function=\"ReadLicenseset\"><params/></request>", out output));
                Assert.Equal("0", (string)output.Attribute("status"));
                // The stored file content comes back unchanged as lic_data, with status 0.
                Assert.Equal("TElaRU5a", (string)output.Element("lic_data"));
            });
        }

        [Fact]
        public void DetachAndReleaseClient_AreRefusedByTheStandInNamedInOLData()
        {
            InOwnFolders(temp =>
            {
                int port;
                using (TestServers.StartStandIn(out port))
                {
                    File.WriteAllText(temp.Combine("OL_Data.ini"), "[QM]\nHost=127.0.0.1\nPort=" + port + "\n");
                    foreach (var function in new[] { "DetachClient", "ReleaseClient" })
                    {
                        XElement output;
                        Assert.Equal(0, Request("<request function=\"" + function + "\"><params/></request>", out output));
                        Assert.Equal("302", (string)output.Attribute("code"));
                        Assert.EndsWith(": Dieser Client ist nicht für den Lizenzschlüssel registriert.", (string)output.Attribute("message"));
                    }
                }
            });
        }
    }
}
