/*
 * Checks IniFile as a store of keys in sections. Write takes key, value and section, Read takes
 * key and section, and anything absent reads as an empty string.
 */
using System.IO;
using EDIUtils;
using Xunit;

namespace Velrovik.Tests
{
    public class IniFileTests
    {
        [Fact]
        public void Write_ThenRead_GivesValue_AndSecondWriteReplacesIt()
        {
            using (var temp = new TempFolder())
            {
                var ini = new IniFile(temp.Combine("OL_Data.ini"));
                ini.Write("Entitlement", "KEY-1", "OnlineLizenz");
                ini.Write("Host", "127.0.0.1", "QM");
                ini.Write("Aktiv", "1", "OnlineLizenz");
                // Rewriting a key changes its value where it stands instead of appending a second
                // entry, as the file check below shows.
                ini.Write("Entitlement", "KEY-2", "OnlineLizenz");

                Assert.Equal("KEY-2", ini.Read("Entitlement", "OnlineLizenz"));
                // Key and section are found regardless of case.
                Assert.Equal("1", ini.Read("aktiv", "onlinelizenz"));
                Assert.Equal("127.0.0.1", ini.Read("Host", "QM"));
                // Sections and keys appear in the order they were first written, with no spaces
                // around '=' and no blank lines.
                Assert.Equal(new[] { "[OnlineLizenz]", "Entitlement=KEY-2", "Aktiv=1", "[QM]", "Host=127.0.0.1" },
                    File.ReadAllLines(temp.Combine("OL_Data.ini")));
            }
        }

        [Fact]
        public void Read_MissingFileSectionOrKey_GivesEmpty()
        {
            using (var temp = new TempFolder())
            {
                var ini = new IniFile(temp.Combine("OL_Data.ini"));
                Assert.Equal("", ini.Read("Host", "QM"));

                ini.Write("Host", "127.0.0.1", "QM");
                Assert.Equal("", ini.Read("Host", "OnlineLizenz"));
                Assert.Equal("", ini.Read("Port", "QM"));
            }
        }
    }
}
