/*
 * Plain record of an outcome: an error flag, code and message plus a raw byte payload. No property
 * does any checking.
 */
namespace Velrovik.QM
{
    public class ResultGetJobResult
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
