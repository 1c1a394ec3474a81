using System;
using System.Globalization;
using System.Xml.Linq;

namespace Velrovik.Utility.Logging
{
    /// <summary>
    /// One message of a Message list. Its XML form keeps every field, so a message read back from
    /// XML sorts and reports as the one that was written.
    /// </summary>
    internal class MessageHelper
    {
        private const string messageNodeName = "Message";

        public MessageHelper()
        {
            TimeStamp = System.DateTime.Now;
        }

        /// <summary>
        /// Reads a message element as written by XML. Missing attributes keep their defaults.
        /// </summary>
        public MessageHelper(XElement element)
            : this()
        {
            Message = element.Value;
            Part = (string)element.Attribute("part");
            URL = (string)element.Attribute("url");
            URLTitle = (string)element.Attribute("urltitle");
            URLTarget = (string)element.Attribute("urltarget");

            MessageCategory category;
            if (Enum.TryParse((string)element.Attribute("category"), out category))
                Category = category;
            if (element.Attribute("index") != null)
                Index = (long)element.Attribute("index");
            if (element.Attribute("timestamp") != null)
                TimeStamp = System.DateTime.ParseExact((string)element.Attribute("timestamp"), "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        public string Message { get; set; }
        public string Part { get; set; }
        public MessageCategory Category { get; set; }
        public string URL { get; set; }
        public string URLTitle { get; set; }
        public string URLTarget { get; set; }
        public long Index { get; set; }
        public System.DateTime TimeStamp { get; set; }

        /// <summary>
        /// One line of the text report: time, category, part when given, text and link when given.
        /// </summary>
        public string GetText()
        {
            string text = string.Format("{0:dd.MM.yyyy HH:mm:ss.fff} {1}", TimeStamp, Category);
            if (!string.IsNullOrEmpty(Part))
                text += string.Format(" [{0}]", Part);
            text += ": " + Message;
            if (!string.IsNullOrEmpty(URL))
                text += string.Format(" ({0})", URL);
            return text;
        }

        /// <summary>
        /// The message as one element of the "Messages" list; null fields are left out.
        /// </summary>
        public XElement XML
        {
            get
            {
                return new XElement(messageNodeName,
                    new XAttribute("index", Index),
                    new XAttribute("timestamp", TimeStamp.ToString("o", CultureInfo.InvariantCulture)),
                    new XAttribute("category", Category),
                    Part != null ? new XAttribute("part", Part) : null,
                    URL != null ? new XAttribute("url", URL) : null,
                    URLTitle != null ? new XAttribute("urltitle", URLTitle) : null,
                    URLTarget != null ? new XAttribute("urltarget", URLTarget) : null,
                    Message);
            }
        }
    }
}
