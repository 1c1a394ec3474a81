/*
 * Method name plus an ordered parameter list. The list is created once and exposed only through a
 * getter, so callers add parameters to it in place.
 */
namespace Velrovik.XmlRpc
{
    public class xrRequest
    {
        private string _MethodName;
        private xrArray _Parameter;

        public xrRequest()
        {
            _Parameter = new xrArray();
        }

        public string MethodName
        {
            get { return _MethodName; }
            set { _MethodName = value; }
        }

        public xrArray Parameter
        {
            get { return _Parameter; }
        }
    }
}
