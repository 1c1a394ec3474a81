/*
 * Holds only an error flag, code and message, each freely settable, nothing more.
 */
namespace Velrovik.QM
{
    public class ResultGetToken
    {
        public bool IsError
        {
            set;
            get;
        }
        public int ErrorCode
        {
            set;
            get;
        }
        public string ErrorMsg
        {
            set;
            get;
        }
    }
}
