/*
 * Collects log messages in memory, each with an optional part, a category and optional link data,
 * and turns them into plain text, XML or an HTML file. Every add overload ends in doAdd, which
 * stamps the entry with a sequence number from a counter shared by all instances. getList orders
 * entries by timestamp and then that number, so the category checks, the text reports and the XML
 * exports all see entries in the same order. The XML property is the bridge to and from XML: Merge
 * and Load read through its setter, and the exports build the same Messages root element it
 * produces. Load replaces the current messages, while Merge and the XML setter append to them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using System.Text;
using Velrovik.Utility.Properties;

namespace Velrovik.Utility.Logging
{
    /// <summary>
    /// Implements ILogger through the Log methods, so code that only knows the logger interface
    /// writes into the same list that the Add methods fill.
    /// </summary>
    public class Message : ILogger
    {
        /// <summary>
        /// Root element name for every XML export, and the only root name the XML setter accepts on
        /// import.
        /// </summary>
        private const string messageNodeName = "Messages";

        /// <summary>
        /// Holds entries in the order they were added; reports and exports re-sort them through
        /// getList instead of relying on this order.
        /// </summary>
        private List<MessageHelper> messageList;
        /// <summary>
        /// Static, so one counter is shared by every Message instance and indices do not restart
        /// per object; getList uses it to break ties between equal timestamps.
        /// </summary>
        private static long MessageIndex = 0;

        public Message()
        {
            messageList = new List<MessageHelper>();
        }

        #region Add message

        /// <summary>Add Message based on parts and category</summary>
        /// <param name="message">Message to add</param>
        /// <param name="part">Message part</param>
        /// <param name="category">Message category</param>
        public void AddMessage(string message, string part, MessageCategory category, string url, string urltitle, string urltarget)
        {
            // The AddMessage overloads differ only in which fields they set; fields not passed are
            // not assigned here and keep whatever MessageHelper gives them.
            doAdd(new MessageHelper { Message = message, Part = part, Category = category
                , URL = url, URLTitle = urltitle, URLTarget = urltarget });
        }

        public void AddMessage(string message, MessageCategory category, string url, string urltitle, string urltarget)
        {
            doAdd(new MessageHelper { Message = message, Category = category, URL = url, URLTitle = urltitle, URLTarget = urltarget });
        }

        public void AddMessage(string message, string part, MessageCategory category, string url)
        {
            doAdd(new MessageHelper { Message = message, Part = part, Category = category, URL = url });
        }

        public void AddMessage(string message, MessageCategory category, string url)
        {
            doAdd(new MessageHelper { Message = message, Category = category, URL = url });
        }

        public void AddMessage(string message, string part, MessageCategory category)
        {
            doAdd(new MessageHelper { Message = message, Part = part, Category = category });
        }

        public void AddMessage(string message, MessageCategory category)
        {
            doAdd(new MessageHelper { Message = message, Category = category });
        }

        public void AddMessage(string message, string part)
        {
            doAdd(new MessageHelper { Message = message, Part = part});
        }


        /// <summary>Add Message based on message only</summary>
        /// <param name="message">Message to add</param>
        public void AddMessage(string message)
        {
            doAdd(new MessageHelper { Message = message });
        }


        /// <summary>Add Message based on parts and logger category</summary>
        /// <param name="message">Message to add</param>
        /// <param name="part">Message part</param>
        /// <param name="category">Logger category</param>
        public void AddMessage(string message, string part, LoggerCategory category)
        {
            // The LoggerCategory is mapped by doTranslate before storage, so only MessageCategory
            // values reach the list; for example LoggerCategory.Info is stored as Hint.
            doAdd(new MessageHelper { Message = message, Part = part, Category = doTranslate(category) });
        }

        /// <summary>Add Message based on logger category</summary>
        /// <param name="message">Message to add</param>
        /// <param name="category">Logger category</param>
        public void AddMessage(string message, LoggerCategory category)
        {
            doAdd(new MessageHelper { Message = message, Category = doTranslate(category) });
        }

        

        #endregion
        /// <summary>Return True, if any Error has added.</summary>
        public bool HasErrors
        {
            // Goes through getList, so the filter and sort run on every read; false on an empty
            // list, true once a single Error entry exists.
            get { return getList(MessageCategory.Error).Count() > 0; }
        }

        /// <summary>Return True, if any Warning has added.</summary>
        public bool HasWarnings
        {
            get { return getList(MessageCategory.Warning).Count() > 0; }
        }

        /// <summary>Return True, if any Hint has added.</summary>
        public bool HasHints
        {
            get { return getList(MessageCategory.Hint).Count() > 0; }
        }

        /// <summary>Return True, if any Simple has added.</summary>
        public bool HasSimples
        {
            get { return getList(MessageCategory.Simple).Count() > 0; }
        }


        /// <summary>Return True, if any Debug has added.</summary>
        public bool HasDebugs
        {
            get { return getList(MessageCategory.Debug).Count() > 0; }
        }

        /// <summary>Clear all messages.</summary>
        public void ClearAll()
        {
            // Empties only this instance's list; the shared MessageIndex keeps counting, so later
            // entries do not start again at 0.
            messageList.Clear();
        }

        public override string ToString()
        {
            // Gives all categories in the same order and layout as CommonReport.
            return CommonReport();
        }

        #region Text Report

        public string CommonDebugText()
        {
            StringBuilder sb = new StringBuilder();
            // getCommonText already ends each entry with a line break and this adds one more, so
            // Error entries "a" and "b" give a, line break, b, line break, line break; with no
            // Error entries the result is a single line break.
            sb.Append(getCommonText(MessageCategory.Debug));
            sb.AppendLine();
            return sb.ToString();
        }

        public string CommonErrorText()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(getCommonText(MessageCategory.Error));
            sb.AppendLine();
            return sb.ToString();
        }

        public string CommonWarningText()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(getCommonText(MessageCategory.Warning));
            sb.AppendLine();
            return sb.ToString();
        }

        public string CommonHintText()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(getCommonText(MessageCategory.Hint));
            sb.AppendLine();
            return sb.ToString();
        }

        public string CommonSimpleText()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(getCommonText(MessageCategory.Simple));
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>Logged messages.</summary>
        public string CommonReport()
        {
            StringBuilder sb = new StringBuilder();
            // Covers every category, and unlike the Common...Text methods adds no extra trailing
            // line break, so an empty list gives an empty string.
            foreach (var item in getList())
            {
                sb.Append(item.GetText());
                sb.AppendLine();
            }

            return sb.ToString();
        }

        #endregion

        public void Merge(Message message)
        {
            // Appends through the XML setter: the other object's messages are rebuilt as a
            // Messages element and read back as new entries, leaving the other object unchanged.
            // They do not pass through doAdd, so they take no index from the shared counter.
            // Passing this object itself doubles its entries, because the getter finishes building
            // before the setter appends.
            if (message != null)
                XML = message.XML;
        }

        /// <summary>Save message as xml file</summary>
        /// <param name="file">File path and name</param>
        public void Save(string file)
        {
            try
            {
                if (!String.IsNullOrEmpty(file))
                {
                    // Appends .xml when the name does not already end with it, so "log" becomes
                    // "log.xml".
                    file = checkXMLFile(file);
                    // The processing instruction names message.xslt by a relative href, which a
                    // viewer resolves next to the saved file; the stylesheet itself is not written
                    // by this method.
                    XDocument xd = new XDocument(new XProcessingInstruction("xml-stylesheet", "type='text/xsl' href='message.xslt'"), XML);
                    xd.Save(file);
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so I/O and XML errors reach the caller with their original
                // stack trace.
                throw;
            }
        }

        /// <summary>Save message as xml file for given category messages</summary>
        /// <param name="file">File path and name</param>
        /// <param name="category">Category</param>
        public void Save(string file, MessageCategory category)
        {
            try
            {
                if (!String.IsNullOrEmpty(file))
                {
                    file = checkXMLFile(file);
                    XDocument xd = new XDocument
                        (new XProcessingInstruction("xml-stylesheet", "type='text/xsl' href='message.xslt'")
                        , new XElement(messageNodeName, getList(category).Select(m => m.XML)));
                    xd.Save(file);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SaveAsHTML(string file)
        {
            try
            {
                if (!String.IsNullOrEmpty(file))
                {
                    // checkHTMLFile turns "report" into "report.html"; EndsWith compares
                    // case-sensitively under the current culture, so "report.HTML" becomes
                    // "report.HTML.html".
                    file = checkHTMLFile(file);
                    // The stylesheet text comes from the project resources, and the data is the
                    // XML property serialized to a string and parsed again, so the transform reads
                    // exactly what the XML getter produces at this moment.
                    using (StringReader reader = new StringReader(Resources.MessageXSLT))
                        using (StringReader data = new StringReader(XML.ToString()))
                            using (XmlReader xsltReader = XmlReader.Create(reader))
                                using (XmlReader dataReader = XmlReader.Create(data))
                                {
                                    XslCompiledTransform xt = new XslCompiledTransform();
                                    xt.Load(xsltReader);
                                    // XmlWriter.Create with a path creates the file or overwrites
                                    // an existing one.
                                    using (XmlWriter w = XmlWriter.Create(file))
                                    {
                                        xt.Transform(dataReader, w);
                                    }
                                }
                }
            }
            catch (XmlException)
            {
                // Only XmlException passes through this catch and is rethrown; any other exception
                // propagates directly, with the same result for the caller.
                throw;
            }
            
        }

        public void SaveAsHTML(string file, MessageCategory category)
        {
            try
            {
                if (!String.IsNullOrEmpty(file))
                {
                    file = checkHTMLFile(file);
                    using (StringReader reader = new StringReader(Resources.MessageXSLT))
                        using (StringReader data = new StringReader(new XElement(messageNodeName, getList(category).Select(m => m.XML)).ToString()))
                            using (XmlReader xsltReader = XmlReader.Create(reader))
                                using (XmlReader dataReader = XmlReader.Create(data))
                                {
                                    XslCompiledTransform xt = new XslCompiledTransform();
                                    xt.Load(xsltReader);
                                    using (XmlWriter w = XmlWriter.Create(file))
                                    {
                                        xt.Transform(dataReader, w);
                                    }
                                }
                        
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Null or empty input is returned as it is; the Save methods have already filtered that
        /// case, so only the extension step matters to them.
        /// </summary>
        private string checkXMLFile(string file)
        {
            if (!String.IsNullOrEmpty(file))
            {
                if (!file.EndsWith(".xml")) file += ".xml";
            }
            return file;
        }
        
        private string checkHTMLFile(string file)
        {
            if (!String.IsNullOrEmpty(file))
            {
                if (!file.EndsWith(".html")) file += ".html";
            }
            return file;
        }

        /// <summary>Load from xml file</summary>
        /// <param name="file">File path and name</param>
        public void Load(string file)
        {
            try
            {
                if (!String.IsNullOrEmpty(file))
                {
                    // A missing file or an empty path leaves the current messages untouched and
                    // raises no exception.
                    if (File.Exists(file))
                    {
                        XDocument xd;
                        // DTDs are refused, so a file containing one raises an XmlException, and
                        // with no resolver set nothing external is fetched while parsing.
                        XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                        using (XmlReader xr = XmlReader.Create(file, settings))
                        {
                            xd = XDocument.Load(xr);
                        }
                        // The list is cleared only after parsing succeeds, so a malformed file
                        // throws and keeps the old messages; a well-formed file whose root is not
                        // Messages leaves the list empty, because the setter then adds nothing.
                        ClearAll();
                        XML = xd.Root;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public XElement XML
        {
            // Builds a new element on every read, with children in getList order; changing the
            // returned element does not change the list.
            get { return new XElement(messageNodeName, getList().Select(m => m.XML)); }
            set
            {
                // Null and any element whose name is not Messages are ignored silently; the string
                // compares as a name with no namespace, so a Messages element in a namespace does
                // not match. Each child element becomes one MessageHelper through its XElement
                // constructor and is appended after existing entries without replacing them.
                if (value != null)
                {
                    if (value.Name == messageNodeName)
                       messageList.AddRange(value.Elements().Select(m => new MessageHelper(m)));
                }
            }
        }

        public XElement CommonErrorXML()
        {
            // Like the XML getter but filtered to one category; the root is still Messages, so the
            // result can be passed back to the XML setter or to Merge-style imports.
            return new XElement(messageNodeName, getList(MessageCategory.Error).Select(m => m.XML));
        }

        public XElement CommonWarningXML()
        {
            return new XElement(messageNodeName, getList(MessageCategory.Warning).Select(m => m.XML));
        }

        public XElement CommonHintXML()
        {
            return new XElement(messageNodeName, getList(MessageCategory.Hint).Select(m => m.XML));
        }

        public XElement CommonSimpleXML()
        {
            return new XElement(messageNodeName, getList(MessageCategory.Simple).Select(m => m.XML));
        }

        public XElement CommonDebugXML()
        {
            return new XElement(messageNodeName, getList(MessageCategory.Debug).Select(m => m.XML));
        }

        #region ILogger methods

        public void Log(string message)
        {
            // The ILogger methods only forward; the overloads taking a LoggerCategory have it
            // mapped by doTranslate inside AddMessage.
            AddMessage(message);
        }

        public void Log(string message, LoggerCategory category)
        {
            AddMessage(message, category);
        }

        public void Log(string message, string part, LoggerCategory category)
        {
            AddMessage(message, part, category);
        }

        #endregion

        #region Add error, warning, hint or simple message

        /// <summary>Add Error message based on parts</summary>
        /// <param name="message">Message to add</param>
        /// <param name="part">Message part</param>
        public void AddError(string message, string part, string url, string urltitle, string urltarget)
        {
            // The AddError, AddWarning, AddHint, AddSimple and AddDebug families only fix the
            // category and forward. In their three-string overloads the second argument is the
            // part, while in the four-string ones it is the URL and no part is set.
            AddMessage(message, part, MessageCategory.Error, url, urltitle, urltarget);
        }

        public void AddError(string message, string url, string urltitle, string urltarget)
        {
            AddMessage(message, MessageCategory.Error, url, urltitle, urltarget);
        }

        public void AddError(string message, string part, string url)
        {
            AddMessage(message, part, MessageCategory.Error, url);
        }

        public void AddError(string message, string part)
        {
            AddMessage(message, part, MessageCategory.Error);
        }

        /// <summary>Add Error message based on message only</summary>
        /// <param name="message">Message to add</param>
        public void AddError(string message)
        {
            AddMessage(message, MessageCategory.Error);

        }

        /// <summary>Add Warning message based on parts</summary>
        /// <param name="message">Message to add</param>
        /// <param name="part">Message part</param>
        public void AddWarning(string message, string part, string url, string urltitle, string urltarget)
        {
            AddMessage(message, part, MessageCategory.Warning, url, urltitle, urltarget);
        }

        public void AddWarning(string message, string url, string urltitle, string urltarget)
        {
            AddMessage(message, MessageCategory.Warning, url, urltitle, urltarget);
        }

        public void AddWarning(string message, string part, string url)
        {
            AddMessage(message, part, MessageCategory.Warning, url);
        }

        public void AddWarning(string message, string part)
        {
            AddMessage(message, part, MessageCategory.Warning);
        }

        /// <summary>Add Warning message based on message only</summary>
        /// <param name="message">Message to add</param>
        public void AddWarning(string message)
        {
            AddMessage(message, MessageCategory.Warning);
        }


        /// <summary>Add Hint message based on parts</summary>
        /// <param name="message">Message to add</param>
        /// <param name="part">Message part</param>
        public void AddHint(string message, string part, string url, string urltitle, string urltarget)
        {
            AddMessage(message, part, MessageCategory.Hint, url, urltitle, urltarget);
        }

        public void AddHint(string message, string url, string urltitle, string urltarget)
        {
            AddMessage(message, MessageCategory.Hint, url, urltitle, urltarget);
        }

        public void AddHint(string message, string part, string url)
        {
            AddMessage(message, part, MessageCategory.Hint, url);
        }

        public void AddHint(string message, string part)
        {
            AddMessage(message, part, MessageCategory.Hint);
        }

        /// <summary>Add Hint message based on message only</summary>
        /// <param name="message">Message to add</param>
        public void AddHint(string message)
        {
            AddMessage(message, MessageCategory.Hint);
        }

        /// <summary>Add Simple message based on parts</summary>
        /// <param name="message">Message to add</param>
        /// <param name="part">Message part</param>
        public void AddSimple(string message, string part, string url, string urltitle, string urltarget)
        {
            AddMessage(message, part, MessageCategory.Simple, url, urltitle, urltarget);
        }

        public void AddSimple(string message, string url, string urltitle, string urltarget)
        {
            AddMessage(message, MessageCategory.Simple, url, urltitle, urltarget);
        }

        public void AddSimple(string message, string part, string url)
        {
            AddMessage(message, part, MessageCategory.Simple, url);
        }

        public void AddSimple(string message, string part)
        {
            AddMessage(message, part, MessageCategory.Simple);
        }

        /// <summary>Add Simple message based on message only</summary>
        /// <param name="message">Message to add</param>
        public void AddSimple(string message)
        {
            AddMessage(message, MessageCategory.Simple);
        }

        public void AddDebug(string message, string part, string url, string urltitle, string urltarget)
        {
            AddMessage(message, part, MessageCategory.Debug, url, urltitle, urltarget);
        }

        public void AddDebug(string message, string url, string urltitle, string urltarget)
        {
            AddMessage(message, MessageCategory.Debug, url, urltitle, urltarget);
        }

        public void AddDebug(string message, string part, string url)
        {
            AddMessage(message, part, MessageCategory.Debug, url);
        }

        public void AddDebug(string message, string part)
        {
            AddMessage(message, part, MessageCategory.Debug);
        }

        /// <summary>Add Debug message based on message only</summary>
        /// <param name="message">Message to add</param>
        public void AddDebug(string message)
        {
            AddMessage(message, MessageCategory.Debug);
        }

        #endregion


        /// <summary>
        /// Shared by the Common...Text methods: each entry's GetText output followed by one line
        /// break, or an empty string when the category has no entries.
        /// </summary>
        private string getCommonText(MessageCategory category)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in getList(category))
            {
                sb.Append(item.GetText());
                sb.AppendLine();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Entries sort by TimeStamp and fall back to Index when timestamps are equal, so entries
        /// with the same timestamp keep the order of their indices. The query is deferred and runs
        /// when enumerated, so it reflects the list at that moment; a null category returns every
        /// entry.
        /// </summary>
        private IEnumerable<MessageHelper> getList(MessageCategory? category = null)
        {
            if (category != null)
                return messageList.AsEnumerable().Where(m => m.Category == category).OrderBy(m => m.TimeStamp).ThenBy(m => m.Index).AsEnumerable();
            else
                return messageList.AsEnumerable().OrderBy(m => m.TimeStamp).ThenBy(m => m.Index).AsEnumerable();
        }

        private void doAdd(MessageHelper mh)
        {
            bool isValid = true;

            if (isValid)
            {
                // The shared counter is set back to 0 once it reaches long.MaxValue - 1000, before
                // the current entry takes its index.
                if (MessageIndex >= long.MaxValue - 1000)
                    MessageIndex = 0;

                // The index is taken before the increment, so the first entry added in a process
                // gets 0 and the next 1, counting across all instances.
                mh.Index = MessageIndex;
                messageList.Add(mh);

                if (MessageIndex == long.MaxValue)
                    throw new Exception("Hit maximum message index! No more message adding possible!");

                MessageIndex++;
            }
        }

        /// <summary>
        /// Debug maps to Debug, Exception to Error, Info to Hint and Warn to Warning; any other
        /// LoggerCategory value, including an undefined numeric one, falls to Simple.
        /// </summary>
        private MessageCategory doTranslate(LoggerCategory loggercategory)
        {
            switch (loggercategory)
            {
                case LoggerCategory.Debug:
                    return MessageCategory.Debug;
                case LoggerCategory.Exception:
                    return MessageCategory.Error;
                case LoggerCategory.Info:
                    return MessageCategory.Hint;
                case LoggerCategory.Warn:
                    return MessageCategory.Warning;
                default:
                    return MessageCategory.Simple;
            }
        }
    }
}
