/*
 * Element names of the XML-RPC format and the date pattern. They are protected constants shared by
 * xrSerializer and xrDeserializer, so writing and reading use the same tags.
 */
namespace Velrovik.XmlRpc
{
    public class xrTokens
    {
        protected const string METHOD_CALL = "methodCall";
        protected const string METHOD_NAME = "methodName";
        protected const string METHOD_RESPONSE = "methodResponse";
        protected const string PARAMS = "params";
        protected const string PARAM = "param";
        protected const string VALUE = "value";
        protected const string ARRAY = "array";
        protected const string DATA = "data";
        protected const string BASE64 = "base64";
        protected const string BOOLEAN = "boolean";
        protected const string DATETIME = "dateTime.iso8601";
        protected const string DOUBLE = "double";
        protected const string INT = "int";
        protected const string INT_ALT = "i4"; //Altaernative to "Int". (See http://xmlrpc.com/spec.html)
        protected const string STRING = "string";
        protected const string STRUCT = "struct";
        protected const string MEMBER = "member";
        protected const string NAME = "name";
        protected const string FAULT = "fault";
        /// <summary>
        /// A four-digit year, then month and day with no separators, a literal T, and 24-hour
        /// hours, minutes and seconds joined by colons. There is no fraction or time zone.
        /// </summary>
        protected const string ISO_DATETIME = "yyyyMMddTHH:mm:ss";

        
        /// <summary>
        /// The readers and writers in this namespace switch on xrDataType, not on this enum.
        /// </summary>
        protected enum datatype
        {
            vUnknown,
            vArray,
            vBoolean,
            vDate,
            vDouble,
            vInt,
            vString,
            vStruct,
        }
    }
}
