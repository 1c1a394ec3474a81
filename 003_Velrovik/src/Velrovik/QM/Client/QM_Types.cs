using System.Xml.Linq;

namespace Velrovik.QM.Client
{
    #region DataResult helper types
    /// <summary>
    /// Common error fields shared by the result types: ErrorCode and ErrorMsg are meaningful only
    /// when IsError is true.
    /// </summary>
    public class DataResult
    {
        public bool IsError { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMsg { get; set; }
    }
    public class GetRespResult : DataResult, IGetResult, IDataResult
    {
        public XDocument XElem { get; set; }
    }
    #endregion
}
