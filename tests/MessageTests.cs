/*
 * Checks Message, a list of entries in five categories held as XML. Reports keep add order across
 * categories, Save and SaveAsHTML write files holding every entry, Load replaces rather than adds,
 * and Log maps each LoggerCategory onto a category.
 */
using System.IO;
using System.Linq;
using Velrovik.Utility.Logging;
using Xunit;

namespace Velrovik.Tests
{
    public class MessageTests
    {
        /// <summary>
        /// One entry per category, some with a source text and one with a link, so each add method
        /// and its optional arguments reach the files.
        /// </summary>
        private static Message MixedMessages()
        {
            var message = new Message();
            message.AddError("erster Fehler", "Teil A");
            message.AddHint("ein Hinweis");
            message.AddWarning("eine Warnung", "Teil B", "http://localhost/info");
            message.AddDebug("Debug-Zeile");
            message.AddSimple("einfach");
            return message;
        }

        [Fact]
        public void MixedCategories_ReportInAddOrder_AndSaveThenLoadGivesSameReport()
        {
            var message = MixedMessages();
            // CommonReport writes one line per entry, so splitting on line breaks and dropping
            // empty parts gives one element each.
            var lines = message.CommonReport().Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(5, lines.Length);
            Assert.Contains("erster Fehler", lines[0]);
            Assert.Contains("ein Hinweis", lines[1]);
            Assert.Contains("eine Warnung", lines[2]);
            Assert.Contains("Debug-Zeile", lines[3]);
            Assert.Contains("einfach", lines[4]);

            using (var temp = new TempFolder())
            {
                // Save appends .xml to a name without extension, which is why log.xml is loaded
                // below.
                message.Save(temp.Combine("log"));
                var loaded = new Message();
                // This hint must vanish: Load replaces the content, so the two reports can be
                // compared whole.
                loaded.AddHint("wird ersetzt");
                loaded.Load(temp.Combine("log.xml"));
                Assert.Equal(message.CommonReport(), loaded.CommonReport());
            }
        }

        [Fact]
        public void SaveAsHTML_WritesPageHoldingEachMessage()
        {
            using (var temp = new TempFolder())
            {
                MixedMessages().SaveAsHTML(temp.Combine("log"));
                var html = File.ReadAllText(temp.Combine("log.html"));
                Assert.Contains("<html", html);
                foreach (var text in new[] { "erster Fehler", "ein Hinweis", "eine Warnung", "Debug-Zeile", "einfach", "Teil A", "Error", "Warning" })
                    Assert.Contains(text, html);
            }
        }

        [Fact]
        public void HasCategory_AndLoggerCategoryMapping()
        {
            var message = new Message();
            Assert.False(message.HasErrors || message.HasWarnings || message.HasHints || message.HasSimples || message.HasDebugs);

            message.Log("Ausnahme", LoggerCategory.Exception);
            message.Log("Info", "Teil", LoggerCategory.Info);
            message.Log("Warnung", LoggerCategory.Warn);
            message.Log("Ohne Kategorie");
            // Exception maps to an error, Info to a hint, Warn to a warning and a call without
            // category to a debug entry; none of these makes a simple entry.
            Assert.True(message.HasErrors && message.HasHints && message.HasWarnings && message.HasDebugs);
            Assert.False(message.HasSimples);
            Assert.Contains("Ausnahme", message.CommonErrorText());
            Assert.Contains("Info", message.CommonHintText());
            Assert.Contains("Warnung", message.CommonWarningText());
            Assert.Contains("Ohne Kategorie", message.CommonDebugText());
        }

        [Fact]
        public void Merge_Appends_AndLoadReplaces()
        {
            var first = new Message();
            first.AddError("eins");
            var second = new Message();
            second.AddHint("zwei");

            first.Merge(second);
            // Merge adds the other message's entries as further child elements of XML and leaves
            // the other message unchanged.
            Assert.Equal(2, first.XML.Elements().Count());
            Assert.True(first.HasErrors && first.HasHints);
            Assert.True(second.HasHints && !second.HasErrors);

            using (var temp = new TempFolder())
            {
                // A name already ending in .xml is loaded under that same name, so Save does not
                // add the extension twice.
                second.Save(temp.Combine("zwei.xml"));
                first.Load(temp.Combine("zwei.xml"));
                Assert.Equal(second.CommonReport(), first.CommonReport());
                Assert.False(first.HasErrors);
            }
        }
    }
}
