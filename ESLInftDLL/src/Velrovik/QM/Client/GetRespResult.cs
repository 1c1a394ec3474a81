/*
 * Adds a parsed XML document to the error fields of DataResult.
 */
using System.Xml.Linq;

namespace Velrovik.QM.Client
{
    public class GetRespResult : DataResult, IGetResult, IDataResult
    {
        public XDocument XElem { set; get; }
    }
}
