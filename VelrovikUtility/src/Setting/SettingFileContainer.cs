/*
 * Adds file storage to the settings container: loading replaces the whole document through the
 * SettingsDocument setter and saving writes it without indentation, both reporting failure as
 * false instead of throwing.
 */
namespace Velrovik.Utility.Setting
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;

    public class SettingFileContainer : SettingContainer
    {
        public bool LoadFromFile(string filename)
        {
            return this.doLoadFile(filename);
        }

        public bool SaveToFile(string filename)
        {
            bool result = false;
            try
            {
                if (!String.IsNullOrEmpty(filename))
                {
                    // False when nothing has been set or loaded yet, since no document exists to
                    // save.
                    if (this.SettingsDocument != null)
                    {
                        this.SettingsDocument.Save(filename, SaveOptions.DisableFormatting);
                        result = true;
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        private bool doLoadDocument(string filename)
        {
            try
            {
                XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(filename, readerSettings))
                {
                    // Assigning through the property runs checkSettings, so a file whose root is
                    // not Settings yields an empty document while this still returns true;
                    // whitespace nodes are kept, unlike text set through SettingsText.
                    this.SettingsDocument = XDocument.Load(reader, LoadOptions.PreserveWhitespace);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool doLoadFile(string filename)
        {
            if (!String.IsNullOrEmpty(filename))
            {
                // An empty path or a missing file returns false and leaves the current document
                // untouched.
                if (File.Exists(filename))
                {
                    return this.doLoadDocument(filename);
                }
            }
            return false;
        }
    }
}
