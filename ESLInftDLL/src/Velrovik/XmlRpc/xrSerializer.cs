/*
 * Writes one xrValue as its XML-RPC type element, recursing through arrays and structs. The caller
 * writes the enclosing value element, while each nested item gets its own value element here.
 * Numbers and dates are written in invariant form, matching what xrDeserializer reads.
 */
using System;
using System.Xml;
using System.Globalization;

namespace Velrovik.XmlRpc
{
    public class xrSerializer : xrTokens
    {
        protected void Serialize(XmlWriter aWriter, xrValue aValue)
        {
            // Types with no case here, such as dtNone or dtError, write nothing, so the caller's
            // value element is empty. IsNull is not written for any type.
            switch (aValue.DataType)
            {
                case xrDataType.dtArray:
                    {
                        aWriter.WriteStartElement(ARRAY);
                        // Array items sit inside a data element, which the deserializer passes
                        // over.
                        aWriter.WriteStartElement(DATA);

                        xrArray lArray = aValue.AsArray;
                        for (int i = 0; i < lArray.Count; i++)
                        {
                            aWriter.WriteStartElement(VALUE);
                            Serialize(aWriter, lArray.GetItem(i));
                                       
                            aWriter.WriteEndElement();
                        }

                        aWriter.WriteEndElement();
                        aWriter.WriteEndElement();

                        break;
                    }

                case xrDataType.dtBase64:
                    aWriter.WriteElementString(BASE64, Convert.ToBase64String(aValue.AsByteArray));
                    break;

                case xrDataType.dtBoolean:
                    // Booleans go out as 1 or 0. The reader turns 1 back into true and anything
                    // else into false.
                    aWriter.WriteElementString(BOOLEAN, aValue.AsBoolean ? "1" : "0");
                    break;

                case xrDataType.dtDateTime:
                    // Invariant culture keeps the ':' of the pattern, whatever the current culture's
                    // time separator is, matching the invariant parse in xrDeserializer.
                    aWriter.WriteElementString(DATETIME, aValue.AsDateTime.ToString(ISO_DATETIME, CultureInfo.InvariantCulture));
                    break;

                case xrDataType.dtFloat:
                    // Invariant culture writes a dot as the decimal point, e.g. 2.5 as "2.5",
                    // where a comma-decimal culture would write "2,5".
                    aWriter.WriteElementString(DOUBLE, aValue.AsFloat.ToString(CultureInfo.InvariantCulture));
                    break;

                case xrDataType.dtInteger:
                    aWriter.WriteElementString(INT, aValue.AsInteger.ToString());
                    break;

                case xrDataType.dtString:
                    aWriter.WriteElementString(STRING, aValue.AsString);
                    break;

                case xrDataType.dtStruct:
                    {
                        aWriter.WriteStartElement(STRUCT);

                        xrStruct lStruct = aValue.AsStruct;
                        // Members are written in the order GetKey enumerates the keys: one member
                        // element per key, with its name before its value.
                        for (int i = 0; i < lStruct.Count; i++)
                        {
                            aWriter.WriteStartElement(MEMBER);

                            string lKey = lStruct.GetKey(i);
                            aWriter.WriteElementString(NAME, lKey);

                            aWriter.WriteStartElement(VALUE);
                            Serialize(aWriter, lStruct.GetItem(lKey));
                            aWriter.WriteEndElement();

                            aWriter.WriteEndElement();
                        }

                        aWriter.WriteEndElement();
                        break;
                    }
            }
        }
    }
}
