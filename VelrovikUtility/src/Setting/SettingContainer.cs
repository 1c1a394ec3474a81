/*
 * Keeps named, typed string values in an in-memory XML tree with a Settings root, where an entry
 * can sit directly under the root, inside a top-level Theme, or inside a Theme within a Chapter.
 * Writers call checkSettings first so a document always exists, then walk chapter, theme and item
 * by case-insensitive name, replacing an existing Item or appending the missing part of the path
 * as a new nested element. Readers and deleters never create a document and report nothing found
 * when none exists. Each write and each delete that removes something stamps the root's modified
 * attribute, and SettingsText can swap in a whole document parsed from text.
 */
namespace Velrovik.Utility.Setting
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    public class SettingContainer
    {
        /// <summary>
        /// Subclasses read and replace the whole tree through this property; assigning runs
        /// checkSettings, so a null value or a document whose root is not named Settings ends up as
        /// a fresh empty settings document rather than staying as given.
        /// </summary>
        protected XDocument SettingsDocument
        {
            get { return this.settingsDoc; }
            set { this.settingsDoc = value; this.checkSettings(); }
        }

        /// <summary>
        /// Written into the version attribute of each newly created document only; documents taken
        /// in through SettingsText or SettingsDocument keep whatever version attribute they carry.
        /// </summary>
        private const string mVersion = "1";

        private const string cRootNode = "Settings";
        private const string cItemNode = "Item";
        private const string cValueNode = "Value";
        private const string cThemeNode = "Theme";
        private const string cChapterNode = "Chapter";
        private const string cNameAtt = "name";
        private const string cTypeAtt = "type";
        private const string cVersionNameAtt = "version";
        private const string cModifiedDateTimeAtt = "modified";

        /// <summary>
        /// Null until the first SetValue, a SettingsText assignment or a SettingsDocument
        /// assignment; the read, list and delete paths check for null before using it.
        /// </summary>
        private XDocument settingsDoc = null;

        /// <summary>
        /// Reading gives the serialized document, or null if none exists yet; writing replaces the
        /// document only when the text parses and has a Settings root, and otherwise keeps the
        /// current one.
        /// </summary>
        public string SettingsText
        {
            get { if (this.settingsDoc != null) { return this.settingsDoc.ToString(); } else { return null; } }
            set { this.mergeIntoSettings(value); }
        }


        /// <summary>
        /// Root-level entry: an existing Item with the same name, ignoring case, is replaced whole,
        /// including its type; otherwise a new Item is appended. An empty or null name makes
        /// createItem return null, adding null content adds nothing, yet the timestamp is still
        /// updated.
        /// </summary>
        public void SetValue(string name, enumSettingValueType valueType, string value)
        {
            this.checkSettings();
            // findItem returns a match only when exactly one Item carries the name, so if two root
            // Items differ only by case the lookup fails and another Item is appended.
            var findItem = this.findItem(this.settingsDoc.Element(cRootNode), name);
            if (findItem != null)
            {
                findItem.ReplaceWith(this.createItem(name, valueType, value));
            }
            else
            {
                this.settingsDoc.Element(cRootNode).Add(this.createItem(name, valueType, value));
            }
            this.setModifiedTimeStamp();
        }

        /// <summary>
        /// Entry inside a top-level Theme. If the theme exists, the item is replaced or appended
        /// inside it; if not, a new Theme holding the Item is added to the root. Themes nested
        /// inside chapters are not searched here.
        /// </summary>
        public void SetValue(string theme, string name, enumSettingValueType valueType, string value)
        {
            this.checkSettings();
            var findTheme = this.findTheme(theme);
            if (findTheme != null)
            {
                var findItem = this.findItem(findTheme, name);
                if (findItem != null)
                {
                    findItem.ReplaceWith(this.createItem(name, valueType, value));
                }
                else
                {
                    findTheme.Add(this.createItem(name, valueType, value));
                }
            }
            else
            {
                this.settingsDoc.Element(cRootNode).Add(this.createItem(theme, name, valueType, value));
            }
            this.setModifiedTimeStamp();
        }

        /// <summary>
        /// The path is walked chapter, then theme inside that chapter, then item, and the first
        /// missing level is created together with everything below it. Example: with chapter A
        /// present but no theme B in it, SetValue("A", "B", "x", ...) appends a Theme B containing
        /// Item x under chapter A.
        /// </summary>
        public void SetValue(string chapter, string theme, string name, enumSettingValueType valueType, string value)
        {
            this.checkSettings();
            var findChapter = this.findChapter(chapter);
            if (findChapter != null)
            {
                var findTheme = this.findTheme(findChapter, theme);
                if(findTheme != null)
                {
                    var findItem = this.findItem(findTheme, name);
                    if(findItem != null)
                    {
                        findItem.ReplaceWith(this.createItem(name, valueType, value));
                    }
                    else
                    {
                        findTheme.Add(this.createItem(name, valueType, value));
                    }
                }
                else
                {
                    findChapter.Add(this.createItem(theme, name, valueType, value));
                }
            }
            else
            {
                this.settingsDoc.Element(cRootNode).Add(this.createItem(chapter, theme, name, valueType, value));
            }
            this.setModifiedTimeStamp();
        }

        /// <summary>
        /// Returns false with an empty value and TypeNone when the item is missing. The type comes
        /// back by parsing the type attribute as a decimal integer, which is the form
        /// getStringByEnumSetting writes.
        /// </summary>
        public bool GetValue(string name, out enumSettingValueType valueType, out string value)
        {
            value = string.Empty;
            valueType = enumSettingValueType.TypeNone;
            // Unlike SetValue, reads do not call checkSettings, so on a container that was never
            // written settingsDoc is null and nothing is found.
            XElement item = this.findItem(this.settingsDoc?.Element(cRootNode), name);
            if (item != null)
            {
                valueType = (enumSettingValueType)Convert.ToInt32(item.Element(cValueNode).Attribute(cTypeAtt).Value);
                // For XML and CData items the Value element holds a CDATA section, and
                // XElement.Value returns its text unwrapped, so callers get back the string they
                // stored.
                value = item.Element(cValueNode).Value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks only in top-level themes; findTheme returns null when no document exists, so this
        /// method needs no null check of its own.
        /// </summary>
        public bool GetValue(string theme, string name, out enumSettingValueType valueType, out string value)
        {
            bool result = false;
            value = string.Empty;
            valueType = enumSettingValueType.TypeNone;

            var findTheme = this.findTheme(theme);
            if (findTheme != null)
            {
                var findItem = this.findItem(findTheme, name);
                if(findItem != null)
                {
                    valueType = (enumSettingValueType)Convert.ToInt32(findItem.Element(cValueNode).Attribute(cTypeAtt).Value);
                    value = findItem.Element(cValueNode).Value;
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Each of chapter, theme and item must match exactly one element by name, ignoring case,
        /// or the result is false with the defaults set above.
        /// </summary>
        public bool GetValue(string chapter, string theme, string name, out enumSettingValueType valueType, out string value)
        {
            bool result = false;
            value = string.Empty;
            valueType = enumSettingValueType.TypeNone;
            
            var findChapter = this.findChapter(chapter);
            if (findChapter != null)
            {
                var findTheme = this.findTheme(findChapter, theme);
                if (findTheme != null)
                {
                    var findItem = this.findItem(findTheme, name);
                    if (findItem != null)
                    {
                        valueType = (enumSettingValueType)Convert.ToInt32(findItem.Element(cValueNode).Attribute(cTypeAtt).Value);
                        value = findItem.Element(cValueNode).Value;
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Lists names of Items placed directly under the root, in document order, not those inside
        /// themes or chapters. Null means no document exists yet, while an empty list means a
        /// document without such items. Each root Item must carry a name attribute for the
        /// projection to succeed.
        /// </summary>
        public List<string> GetItems()
        {
            if (this.settingsDoc != null)
            {
                var query =
                    from c in this.settingsDoc.Element(cRootNode).Elements(cItemNode)
                    select c.Attribute(cNameAtt).Value;
                List<string> result = query.ToList<string>();
                return result;
            }
            return null;
        }

        /// <summary>
        /// Returns null when there is no document, when the theme name is empty, and when it
        /// matches no single top-level Theme, so callers cannot tell these cases apart from the
        /// result.
        /// </summary>
        public List<string> GetItems(string theme)
        {
            if (this.settingsDoc != null)
            {
                if (!String.IsNullOrEmpty(theme))
                {
                    XElement xelTheme = this.findTheme(theme);
                    if (xelTheme != null)
                    {
                        var query = 
                            from c in xelTheme.Elements(cItemNode)
                            select c.Attribute(cNameAtt).Value;
                        List<string> result = query.ToList<string>();
                        return result;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Top-level themes only; themes inside a chapter are listed by the overload taking the
        /// chapter name.
        /// </summary>
        public List<string> GetThemes()
        {
            if (this.settingsDoc != null)
            {
                var query =
                    from c in this.settingsDoc.Element(cRootNode).Elements(cThemeNode)
                    select c.Attribute(cNameAtt).Value;
                List<string> result = query.ToList<string>();
                return result;
            }
            return null;
        }

        /// <summary>
        /// Same null rules as GetItems(theme), applied to the chapter lookup instead.
        /// </summary>
        public List<string> GetThemes(string chapter)
        {
            if (this.settingsDoc != null)
            {
                if (!String.IsNullOrEmpty(chapter))
                {
                    var findChapter = this.findChapter(chapter);
                    if (findChapter != null)
                    {
                        var query =
                            from c in findChapter.Elements(cThemeNode)
                            select c.Attribute(cNameAtt).Value;
                        List<string> result = query.ToList<string>();
                        return result;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Chapters only ever sit directly under the root, so this covers every chapter in the
        /// document.
        /// </summary>
        public List<string> GetChapters()
        {
            if (this.settingsDoc != null)
            {
                var query =
                    from c in this.settingsDoc.Element(cRootNode).Elements(cChapterNode)
                    select c.Attribute(cNameAtt).Value;
                List<string> result = query.ToList<string>();
                return result;
            }
            return null;
        }

        /// <summary>
        /// Removes only a root-level Item; the timestamp changes only when something was actually
        /// removed.
        /// </summary>
        public void DeleteItem(string name)
        {
            // Like GetValue, this finds nothing when no document has been created yet.
            XElement item = this.findItem(this.settingsDoc?.Element(cRootNode), name);
            if (item != null)
            {
                item.Remove();
                this.setModifiedTimeStamp();
            }
        }

        /// <summary>
        /// Searches top-level themes only; an item in a theme inside a chapter needs the
        /// three-argument overload.
        /// </summary>
        public void DeleteItem(string theme, string name)
        {
            var findTheme = this.findTheme(theme);
            if (findTheme != null)
            {
                var findItem = this.findItem(findTheme, name);
                if(findItem != null)
                {
                    findItem.Remove();
                    this.setModifiedTimeStamp();
                }
            }
        }

        public void DeleteItem(string chapter, string theme, string name)
        {
            var findChapter = this.findChapter(chapter);
            if (findChapter != null)
            {
                var findTheme = this.findTheme(findChapter, theme);
                if (findTheme != null)
                {
                    var findItem = this.findItem(findTheme, name);
                    if (findItem != null)
                    {
                        findItem.Remove();
                        this.setModifiedTimeStamp();
                    }
                }
            }
        }

        /// <summary>
        /// Removes a top-level Theme together with every Item inside it.
        /// </summary>
        public void DeleteTheme(string theme)
        {
            var findTheme = this.findTheme(theme);
            if (findTheme != null)
            {
                findTheme.Remove();
                this.setModifiedTimeStamp();
            }
        }

        /// <summary>
        /// Only the theme inside the named chapter is removed; the chapter itself stays, even when
        /// left empty.
        /// </summary>
        public void DeleteTheme(string chapter, string theme)
        {
            var findChapter = this.findChapter(chapter);
            if (findChapter != null)
            {
                var findTheme = this.findTheme(findChapter, theme);
                if (findTheme != null)
                {
                    findTheme.Remove();
                    this.setModifiedTimeStamp();
                }
            }
        }

        /// <summary>
        /// Removing a chapter also drops all its themes and their items.
        /// </summary>
        public void DeleteChapter(string chapter)
        {
            var findChapter = this.findChapter(chapter);
            if (findChapter != null)
            {
                findChapter.Remove();
                this.setModifiedTimeStamp();
            }
        }

        /// <summary>
        /// Falls back to the default object text, the type name, while no document exists, whereas
        /// SettingsText gives null in that state.
        /// </summary>
        public override string ToString()
        {
            if (this.settingsDoc != null)
            {
                return this.settingsDoc.ToString();
            }
            else
            {
                return base.ToString();
            }
        }

        /// <summary>
        /// Runs before each write and on each SettingsDocument assignment so a Settings root
        /// exists. A document whose root has another name is discarded and replaced by an empty
        /// one, so its content is lost.
        /// </summary>
        private void checkSettings()
        {
            if (this.settingsDoc == null)
            {
                this.newSettingsDocument();
            }
            else
            {
                if (this.settingsDoc.Root.Name != cRootNode)
                {
                    this.newSettingsDocument();
                }
            }
        }

        /// <summary>
        /// Builds an empty document whose root carries the version and a creation timestamp in the
        /// modified attribute.
        /// </summary>
        private void newSettingsDocument()
        {
            this.settingsDoc = new XDocument();
            this.settingsDoc.Add(
                new XElement(cRootNode,
                    new XAttribute(cVersionNameAtt, mVersion),
                    new XAttribute(cModifiedDateTimeAtt, getModifiedTimeStamp)));
        }

        /// <summary>
        /// Local time with two-digit day and month, a four-digit year and 24-hour hours, minutes
        /// and seconds.
        /// </summary>
        private static string getModifiedTimeStamp
        {
            get { return DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"); }
        }

        /// <summary>
        /// Updates the modified attribute on the root, adding it if a loaded document lacks one.
        /// Callers invoke this only after settingsDoc is known to exist.
        /// </summary>
        private void setModifiedTimeStamp()
        {
            XAttribute modifiedTimeStamp = this.settingsDoc.Root.Attribute(cModifiedDateTimeAtt);
            if (modifiedTimeStamp != null)
            {
                modifiedTimeStamp.Value = getModifiedTimeStamp;
            }
            else
            {
                this.settingsDoc.Element(cRootNode).Add(new XAttribute(cModifiedDateTimeAtt, getModifiedTimeStamp));
            }
        }

        /// <summary>
        /// Tries to find a specific item
        /// </summary>
        /// <param name="itemName">The name of the item to locate</param>
        /// <returns></returns>
        private XElement findItem(XElement baseElement, string itemName)
        {            
            XElement result = null;
            // The document check comes first so that the null baseElement GetValue and DeleteItem
            // pass before any document exists is never touched.
            if (this.settingsDoc != null)
            {
                if (!String.IsNullOrEmpty(itemName))
                {
                    var query =
                        from c in baseElement.Elements(cItemNode)
                        select new
                        {
                            element = c,
                            name = c.Attribute(cNameAtt).Value
                        } into i
                        where i.name.Equals(itemName, StringComparison.CurrentCultureIgnoreCase)
                        select i.element;

                    // Exactly one match is required; zero matches and several case-insensitive
                    // matches both yield null. Count and then First each run the query. Names
                    // compare by the current culture's case rules, so whether two names match can
                    // depend on the thread culture.
                    if (query.Count<XElement>() == 1)
                    {
                        return query.First<XElement>();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Tries to find a specific theme, which is not enclosed
        /// </summary>
        /// <param name="themeName">The name of the theme to locate</param>
        /// <returns></returns>
        private XElement findTheme(string themeName)
        {
            XElement result = null;
            // Searches only Theme elements directly under the root, not those nested in chapters.
            if (this.settingsDoc != null)
            {
                if (!String.IsNullOrEmpty(themeName))
                {
                    var query =
                        from c in this.settingsDoc.Element(cRootNode).Elements(cThemeNode)
                        select new
                        {
                            element = c,
                            tname = c.Attribute(cNameAtt).Value
                        } into i
                        where i.tname.Equals(themeName, StringComparison.CurrentCultureIgnoreCase)
                        select i.element;
                    if (query.Count<XElement>() == 1)
                    {
                        return query.First<XElement>();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same search as the other overload, but within the given element, used for themes inside
        /// a chapter.
        /// </summary>
        private XElement findTheme(XElement baseElement, string themeName)
        {
            XElement result = null;
            if (this.settingsDoc != null)
            {
                if (!String.IsNullOrEmpty(themeName))
                {
                    var query =
                        from c in baseElement.Elements(cThemeNode)
                        select new
                        {
                            element = c,
                            tname = c.Attribute(cNameAtt).Value
                        } into i
                        where i.tname.Equals(themeName, StringComparison.CurrentCultureIgnoreCase)
                        select i.element;
                    if (query.Count<XElement>() == 1)
                    {
                        return query.First<XElement>();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Tries to find a specific chapter
        /// </summary>
        /// <param name="chapterName">The name of the chapter</param>
        /// <returns></returns>
        private XElement findChapter(string chapterName)
        {
            XElement result = null;
            if (this.settingsDoc != null)
            {
                if (!String.IsNullOrEmpty(chapterName))
                {
                    var query =
                        from c in this.settingsDoc.Element(cRootNode).Elements(cChapterNode)
                        select new
                        {
                            element = c,
                            tname = c.Attribute(cNameAtt).Value
                        } into i
                        where i.tname.Equals(chapterName, StringComparison.CurrentCultureIgnoreCase)
                        select i.element;
                    // Same exactly-one rule as findItem, so case-variant duplicate chapters make
                    // the chapter unreachable by name.
                    if (query.Count<XElement>() == 1)
                    {
                        return query.First<XElement>();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the nested Chapter, Theme, Item fragment in one piece; any empty name yields null
        /// instead of a partial path.
        /// </summary>
        private XElement createItem(string chapterName, string themeName, string itemName, enumSettingValueType valueType, string value)
        {
            if (!String.IsNullOrEmpty(chapterName) && !String.IsNullOrEmpty(themeName) && !String.IsNullOrEmpty(itemName))
            {
                return
                    new XElement(cChapterNode,
                        new XAttribute(cNameAtt, chapterName),
                            this.createItem(themeName, itemName, valueType, value)
                        );
            }
            return null;
        }

        /// <summary>
        /// Builds a Theme wrapping a single Item; an empty theme or item name yields null.
        /// </summary>
        private XElement createItem(string themeName, string itemName, enumSettingValueType valueType, string value)
        {
            if (!String.IsNullOrEmpty(themeName) && !String.IsNullOrEmpty(itemName))
            {
                return
                    new XElement(cThemeNode,
                        new XAttribute(cNameAtt, themeName),
                            this.createItem(itemName, valueType, value)
                        );
            }
            return null;
        }

        /// <summary>
        /// Builds one Item with its Value child. A null value is stored as empty, so GetValue later
        /// returns an empty string rather than null.
        /// </summary>
        private XElement createItem(string itemName, enumSettingValueType valueType, string value)
        {
            if (!String.IsNullOrEmpty(itemName))
            {
                if (value == null)
                {
                    value = String.Empty;
                }

                XElement valueNode = null;
                // TypeNone and any value outside the listed members are recorded as TypeString, so
                // they read back as TypeString. XML and CData values go into a CDATA section so
                // markup in the text is kept as literal text; all other types store the text as
                // given, whatever the declared type.
                switch (valueType)
                {
                    case enumSettingValueType.TypeNone:
                        valueType = enumSettingValueType.TypeString;
                        valueNode = new XElement(cValueNode, value, new XAttribute(cTypeAtt, getStringByEnumSetting(valueType)));
                        break;
                    case enumSettingValueType.TypeString:
                        valueNode = new XElement(cValueNode, value, new XAttribute(cTypeAtt, getStringByEnumSetting(valueType)));
                        break;
                    case enumSettingValueType.TypeBoolean:
                        valueNode = new XElement(cValueNode, value, new XAttribute(cTypeAtt, getStringByEnumSetting(valueType)));
                        break;
                    case enumSettingValueType.TypeInteger:
                        valueNode = new XElement(cValueNode, value, new XAttribute(cTypeAtt, getStringByEnumSetting(valueType)));
                        break;
                    case enumSettingValueType.TypeDate:
                        valueNode = new XElement(cValueNode, value, new XAttribute(cTypeAtt, getStringByEnumSetting(valueType)));
                        break;
                    case enumSettingValueType.TypeDouble:
                        valueNode = new XElement(cValueNode, value, new XAttribute(cTypeAtt, getStringByEnumSetting(valueType)));
                        break;
                    case enumSettingValueType.TypeXML:
                        valueNode = new XElement(cValueNode, new XCData(value), new XAttribute(cTypeAtt, getStringByEnumSetting(valueType)));
                        break;
                    case enumSettingValueType.TypeCData:
                        valueNode = new XElement(cValueNode, new XCData(value), new XAttribute(cTypeAtt, getStringByEnumSetting(valueType)));
                        break;
                    case enumSettingValueType.TypeBase64String:
                        valueNode = new XElement(cValueNode, value, new XAttribute(cTypeAtt, getStringByEnumSetting(valueType)));
                        break;
                    default:
                        valueType = enumSettingValueType.TypeString;
                        valueNode = new XElement(cValueNode, value, new XAttribute(cTypeAtt, getStringByEnumSetting(valueType)));
                        break;
                }

                return
                    new XElement(cItemNode,
                        new XAttribute(cNameAtt, itemName),
                            valueNode
                        );
            }
            return null;
        }

        private static string getStringByEnumSetting(enumSettingValueType enumSetting)
        {
            // Writes the enum's underlying numeric value as decimal text, which GetValue parses
            // back with Convert.ToInt32.
            return Convert.ToString(Convert.ToUInt32(enumSetting));
        }

        /// <summary>
        /// A valid input replaces the whole current document; entries are not combined.
        /// checkSettings runs first, so even empty or unparsable text leaves a fresh empty document
        /// behind if none existed before.
        /// </summary>
        private void mergeIntoSettings(string xmltext)
        {
            this.checkSettings();
            if (!String.IsNullOrEmpty(xmltext))
            {
                try
                {
                    // DTDs are refused and no external resources are resolved, so text containing
                    // a DTD throws and is swallowed by the catch below; whitespace-only nodes are
                    // dropped while reading.
                    XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, IgnoreWhitespace = true };
                    XDocument xdoc;
                    using (XmlReader reader = XmlReader.Create(new StringReader(xmltext), readerSettings))
                    {
                        xdoc = XDocument.Load(reader);
                    }
                    // Text whose root is named differently is ignored, keeping the current
                    // document.
                    if ((xdoc != null) &&
                        (xdoc.Root.Name == cRootNode))
                    {
                        this.settingsDoc = xdoc;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
