namespace Velrovik.XmlRpc
{
    /// <summary>
    /// This is separate from Velrovik.QM.ExecuteCallback and receives the raw xrResponse.
    /// </summary>
    public delegate void ExecuteCallback(xrResponse aResponse);
}
