/*
 * Writes an xrRequest as an indented XML-RPC methodCall document: the method name, then one
 * param/value pair per parameter in list order. The base class writes each value's type element.
 */
using System.Xml;
using System.IO;
using System.Text;

namespace Velrovik.XmlRpc
{
    public class xrRequestSerializer : xrSerializer
    {
        public void Serialize(xrRequest aRequest, Stream aStream, Encoding aEncoding)
        {
            XmlWriterSettings lSettings;
            
            lSettings = new XmlWriterSettings();
            lSettings.Encoding = aEncoding;
            lSettings.Indent = true;

            // The writer is built directly on aStream. CloseOutput defaults to false, so the
            // stream stays open after the writer is disposed.
            using (XmlWriter lWriter = XmlWriter.Create(aStream, lSettings))
            {
                lWriter.WriteStartDocument();
                lWriter.WriteStartElement(METHOD_CALL);
                lWriter.WriteElementString(METHOD_NAME, aRequest.MethodName);
   
                lWriter.WriteStartElement(PARAMS);

                // An empty parameter list still writes an empty params element.
                for (int i = 0; i < aRequest.Parameter.Count; i++)
                {
                    lWriter.WriteStartElement(PARAM);
                    lWriter.WriteStartElement(VALUE);
                    Serialize(lWriter, aRequest.Parameter.GetItem(i));
                    lWriter.WriteEndElement();
                    lWriter.WriteEndElement();
                }

                lWriter.WriteEndElement();

                lWriter.WriteEndElement();
                lWriter.Flush();
            }
        }
    }
}
