/*
 * Adds an XDocument to the error fields that IDataResult declares.
 */
using System.Xml.Linq;

namespace Velrovik.QM.Client
{
    public interface IGetResult : IDataResult
    {
        XDocument XElem { get; }
    }
}
