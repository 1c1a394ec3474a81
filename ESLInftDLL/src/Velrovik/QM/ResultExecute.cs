/*
 * Plain record of an outcome: an error flag, code and message plus an XML document. The properties
 * do no checking.
 */
using System.Xml.Linq;
using Velrovik.XmlRpc;

namespace Velrovik.QM
{
    public class ResultExecute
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
        public XDocument Data
        {
            set;
            get;
        }
    }
}
