/*
 * Checks XMLHelper's document merge and its XSLT runs, on files and on an in-memory element.
 */
using System.IO;
using System.Xml.Linq;
using Velrovik.Utility;
using Xunit;

namespace Velrovik.Tests
{
    public class XMLHelperTests
    {
        /// <summary>
        /// Turns a root a into b holding the value of a's x attribute.
        /// </summary>
        private static readonly XDocument Stylesheet = XDocument.Parse(
            "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">" +
            "<xsl:template match=\"/a\"><b><xsl:value-of select=\"@x\" /></b></xsl:template></xsl:stylesheet>");

        [Fact]
        public void MergeDocuments_UnitesAttributesAndChildren()
        {
            // Root attributes of both are kept; a child in both takes the second's attribute
            // values, and a child in one side only is kept.
            var merged = XMLHelper.MergeDocuments(
                XDocument.Parse("<r a=\"1\"><x v=\"alt\" /><y>eins</y></r>"),
                XDocument.Parse("<r b=\"2\"><x v=\"neu\" /><z /></r>"));

            Assert.Equal("1", (string)merged.Root.Attribute("a"));
            Assert.Equal("2", (string)merged.Root.Attribute("b"));
            Assert.Equal("neu", (string)merged.Root.Element("x").Attribute("v"));
            Assert.Equal("eins", (string)merged.Root.Element("y"));
            Assert.NotNull(merged.Root.Element("z"));
        }

        [Fact]
        public void ExecuteTransformation_OnFilesAndOnAnElement()
        {
            using (var temp = new TempFolder())
            {
                Stylesheet.Save(temp.Combine("t.xslt"));
                File.WriteAllText(temp.Combine("alt.xml"), "<a x=\"Wert\" />");
                // Reads the stylesheet and input from their paths and writes the result to the
                // third path.
                Assert.True(XMLHelper.ExecuteTransformation(temp.Combine("t.xslt"), temp.Combine("alt.xml"), temp.Combine("neu.xml")));
                Assert.Equal("Wert", XDocument.Load(temp.Combine("neu.xml")).Root.Value);
                // A missing stylesheet gives false rather than an exception.
                Assert.False(XMLHelper.ExecuteTransformation(temp.Combine("fehlt.xslt"), temp.Combine("alt.xml"), temp.Combine("neu.xml")));
            }

            var element = XElement.Parse("<a x=\"Element\" />");
            // The element passed by ref is replaced by the transformation's result.
            Assert.True(XMLHelper.ExecuteTransformation(Stylesheet, ref element));
            Assert.Equal("<b>Element</b>", element.ToString());
        }
    }
}
