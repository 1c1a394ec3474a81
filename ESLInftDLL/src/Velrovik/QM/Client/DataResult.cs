/*
 * Error flag, code and message shared by derived result types.
 */
namespace Velrovik.QM.Client
{
    public class DataResult
    {
        public bool IsError { set; get; }
        public int ErrorCode { set; get; }
        public string ErrorMsg { set; get; }
    }
}
