/*
 * Lists the value types a setting record can carry, each with a fixed integer code; TypeNone is 0,
 * the default value of the enum.
 */
namespace Velrovik.Utility.Setting
{
    /// <summary>
    /// Übergebener Werttyp im Datensatz
    /// </summary>
    public enum enumSettingValueType
    {
        TypeNone = 0,
        TypeString = 1,
        TypeBoolean = 2,
        TypeInteger = 3,
        TypeDate = 4,
        TypeDouble = 5,
        TypeXML = 6,
        TypeCData = 7,
        TypeBase64String = 8
    }
}
