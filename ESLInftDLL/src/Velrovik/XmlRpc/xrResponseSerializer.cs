/*
 * Writes an xrResponse as an indented XML-RPC methodResponse. When the response carries a fault,
 * only the fault value is written; otherwise a params list follows, with one param/value pair per
 * parameter in order.
 */
using System.Xml;
using System.IO;
using System.Text;

namespace Velrovik.XmlRpc
{
    public class xrResponseSerializer : xrSerializer
    {
        // === Public ============================================================

        public void Serialize(xrResponse aResponse, Stream aStream, Encoding aEncoding)
        {
            XmlWriterSettings lSettings;

            lSettings = new XmlWriterSettings();
            lSettings.Encoding = aEncoding;
            lSettings.Indent = true;
           

            // aStream stays open after the writer is disposed, since CloseOutput defaults to
            // false.
            using (XmlWriter lWriter = XmlWriter.Create(aStream, lSettings))
            {
                lWriter.WriteStartDocument();
                lWriter.WriteStartElement(METHOD_RESPONSE);

                // A fault takes precedence: any parameters also present are not written.
                if (aResponse.IsError)
                {
                    lWriter.WriteStartElement(FAULT);
                    lWriter.WriteStartElement(VALUE);
                    Serialize(lWriter, aResponse.GetFaultValue());
                    lWriter.WriteEndElement();
                    lWriter.WriteEndElement();
                }
                else
                {
                    lWriter.WriteStartElement(PARAMS);

                    for (int i = 0; i < aResponse.Parameter.Count; i++)
                    {
                        lWriter.WriteStartElement(PARAM);
                        lWriter.WriteStartElement(VALUE);
                        Serialize(lWriter, aResponse.Parameter.GetItem(i));
                        lWriter.WriteEndElement();
                        lWriter.WriteEndElement();
                    }

                    // Closes params. The final end element closes methodResponse, and Flush pushes
                    // buffered text to aStream before the writer is disposed.
                    lWriter.WriteEndElement();
                }

                lWriter.WriteEndElement();
                lWriter.Flush();
            }
        }
    }
}
