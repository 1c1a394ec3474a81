/*
 * Reads an XML-RPC method call from a stream into an xrRequest. Each XML node goes to the base
 * deserializer first, and then the same node is checked for request-level tags. The method name
 * comes from the latest text node. Each closing param appends the value the base has just
 * completed, so parameters keep document order.
 */
using System.Xml;
using System.IO;
using System.Text;

namespace Velrovik.XmlRpc
{
    public class xrRequestDeserializer : xrDeserializer
    {
        public xrRequest Deserialize(Stream aStream, Encoding aEncoding)
        {
            xrRequest lRequest = new xrRequest();

            // Disposing the StreamReader at the end also closes aStream.
            using (StreamReader lStreamReader = new StreamReader(aStream, aEncoding))
            {
                XmlReaderSettings lSettings = new XmlReaderSettings();
                lSettings.IgnoreComments = true;
                lSettings.IgnoreWhitespace = true;

                bool bFinished = false;

                using (XmlReader lReader = XmlReader.Create(lStreamReader, lSettings))
                {
                    // Stops at the closing methodCall, so any content after it is never read.
                    while (!bFinished && lReader.Read())
                    {
                        // Must run before the switch below, so that _Value and _Text already
                        // reflect this node.
                        Deserialize(lReader);
                        
                        switch (lReader.NodeType)
                        {
                            case XmlNodeType.EndElement:
                                switch (lReader.Name)
                                {
                                    case METHOD_CALL:
                                        bFinished = true;
                                        break;

                                    case METHOD_NAME:
                                        lRequest.MethodName = _Text;
                                        break;
                                        
                                    case PARAM:
                                        lRequest.Parameter.AddItem(_Value);
                                        break;
                                }
                                break;
                        }
                    }
                }
            }

            return lRequest;
        }
    }
}
