/*
 * Plain settable record of one call's outcome: an error flag, code and message, plus a ticket
 * string, an integer flag and a byte payload. No member checks or derives anything.
 */
namespace Velrovik.QM
{
    public class ResultCreateJob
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
        public string Ticket
        {
            set;
            get;
        }
        public int DataFlag
        {
            set;
            get;
        }
        /// <summary>
        /// Vlastní data
        /// </summary>
        public byte[] Data
        {
            set;
            get;
        }
    }
}
