namespace Velrovik.XmlRpc
{
    /// <summary>
    /// Tags for XML-RPC value kinds; dtError marks a fault rather than data, and dtNone is the
    /// unset default.
    /// Values are explicit, and dtNone = 0 is the default for an unset field.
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
