/*
 * Checks SettingContainer, which keeps typed string values at three depths (item; theme and item;
 * chapter, theme and item), and SettingFileContainer, which saves and loads them as an XML
 * document with a Settings root.
 */
using System.IO;
using System.Xml.Linq;
using Velrovik.Utility.Setting;
using Xunit;

namespace Velrovik.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Picks the GetValue overload by path length: one name is a top-level item, two are theme
        /// and item, three are chapter, theme and item; a value not found comes back as null.
        /// </summary>
        private static string Get(SettingContainer settings, params string[] path)
        {
            enumSettingValueType type;
            string value;
            bool found = path.Length == 1 ? settings.GetValue(path[0], out type, out value)
                : path.Length == 2 ? settings.GetValue(path[0], path[1], out type, out value)
                : settings.GetValue(path[0], path[1], path[2], out type, out value);
            return found ? value : null;
        }

        [Fact]
        public void Items_AtTopLevel_InThemeAndInChapter_MatchedIgnoringCase()
        {
            var settings = new SettingContainer();
            settings.SetValue("Oben", enumSettingValueType.TypeString, "1");
            settings.SetValue("Thema", "ImThema", enumSettingValueType.TypeInteger, "2");
            settings.SetValue("Kapitel", "Thema", "ImKapitel", enumSettingValueType.TypeBoolean, "3");
            // These writes differ from earlier ones only in case, so they replace those values
            // instead of adding items.
            settings.SetValue("OBEN", enumSettingValueType.TypeString, "1b");
            settings.SetValue("thema", "imthema", enumSettingValueType.TypeInteger, "2b");

            Assert.Equal("1b", Get(settings, "oben"));
            Assert.Equal("2b", Get(settings, "THEMA", "ImThema"));
            Assert.Equal("3", Get(settings, "kapitel", "thema", "imkapitel"));
            // A theme inside a chapter is separate from a top-level theme of the same name.
            Assert.Null(Get(settings, "Thema", "ImKapitel"));
            // The top-level item now carries the spelling of its last write, while the theme keeps
            // the spelling it was created with.
            Assert.Equal(new[] { "OBEN" }, settings.GetItems());
            Assert.Equal(new[] { "Thema" }, settings.GetThemes());
            Assert.Equal(new[] { "Kapitel" }, settings.GetChapters());

            settings.DeleteItem("Kapitel", "Thema", "ImKapitel");
            Assert.Null(Get(settings, "Kapitel", "Thema", "ImKapitel"));
        }

        [Fact]
        public void NewContainer_ReadsNothing_AndDeletesNothing()
        {
            var settings = new SettingContainer();
            Assert.Null(Get(settings, "Oben"));
            settings.DeleteItem("Oben");
            // A container never written to has no SettingsText, even after a delete.
            Assert.Null(settings.SettingsText);
        }

        [Fact]
        public void TypeXML_IsKeptAsCData_AndSaveThenLoadGivesItBack()
        {
            using (var temp = new TempFolder())
            {
                var settings = new SettingFileContainer();
                settings.SetValue("Thema", "Xml", enumSettingValueType.TypeXML, "<a b=\"1\">x</a>");
                Assert.True(settings.SaveToFile(temp.Combine("settings.xml")));
                // An XML value is written as CDATA, so its markup stays text in the file and loads
                // back with its type.
                Assert.Contains("<![CDATA[<a b=\"1\">x</a>]]>", File.ReadAllText(temp.Combine("settings.xml")));

                var loaded = new SettingFileContainer();
                Assert.True(loaded.LoadFromFile(temp.Combine("settings.xml")));
                enumSettingValueType type;
                string value;
                Assert.True(loaded.GetValue("Thema", "Xml", out type, out value));
                Assert.Equal(enumSettingValueType.TypeXML, type);
                Assert.Equal("<a b=\"1\">x</a>", value);
            }
        }

        [Fact]
        public void DocumentWithAnotherRoot_BecomesEmpty()
        {
            using (var temp = new TempFolder())
            {
                new XDocument(new XElement("Andere", new XElement("Item", new XAttribute("name", "x")))).Save(temp.Combine("andere.xml"));
                var settings = new SettingFileContainer();
                // A file whose root is not Settings still loads with success, but yields no items
                // and leaves an empty Settings document.
                Assert.True(settings.LoadFromFile(temp.Combine("andere.xml")));
                Assert.Empty(settings.GetItems());
                Assert.Equal("Settings", XElement.Parse(settings.SettingsText).Name.LocalName);
            }
        }
    }
}
