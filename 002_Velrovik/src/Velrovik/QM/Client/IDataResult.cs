namespace Velrovik.QM.Client
{
    using System.Xml.Linq;

    /// <summary>
    /// Common error shape for QM results; ErrorCode and ErrorMsg matter only when IsError is true.
    /// </summary>
    public interface IDataResult
    {
        bool IsError { get; }
        int ErrorCode { get; }
        string ErrorMsg { get; }
    }

    public interface IGetResult : IDataResult
    {
        XDocument XElem { get; }
    }
}
