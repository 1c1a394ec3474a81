namespace Velrovik.XmlRpc
{
    /// <summary>
    /// Tags for XML-RPC value kinds. Values are explicit, dtNone = 0 is the default for an unset
    /// field, and dtError marks a fault rather than data.
    /// </summary>
    public enum xrDataType
    {
        dtNone = 0,
        dtName = 1,
        dtValue = 2,
        dtFloat = 3,
        dtInteger = 4,
        dtString = 5,
        dtBoolean = 6,
        dtDateTime = 7,
        dtBase64 = 8,
        dtStruct = 9,
        dtArray = 10,
        dtError = 11
    }
}
