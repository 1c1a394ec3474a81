/*
 * XML-RPC response holding either parameters or a fault struct; having a fault is what makes it an
 * error. SetError builds or updates the fault, and ErrorCode and ErrorMsg read it back. While no
 * fault is set they yield 0 and an empty string.
 */
namespace Velrovik.XmlRpc
{
    public class xrResponse
    {
        private xrStruct _Fault;
        private xrArray _Parameter;

        public xrResponse()
        {
            _Parameter = new xrArray();
        }

        public void SetError(int aErrorCode, string aErrorMsg)
        {
            // The first call builds the struct with faultCode, then faultString. Later calls
            // overwrite those two members in place.
            if (_Fault == null)
            {
                _Fault = new xrStruct();
                _Fault.AddItem("faultCode", aErrorCode);
                _Fault.AddItem("faultString", aErrorMsg);
                return;
            }

            _Fault.GetItem("faultCode").AsInteger = aErrorCode;
            _Fault.GetItem("faultString").AsString = aErrorMsg;
        }

        public xrArray Parameter
        {
            get { return _Parameter; }
        }

        /// <summary>
        /// Returns null when there is no fault. Otherwise returns a new wrapper around the same
        /// struct, not a copy.
        /// </summary>
        public xrValue GetFaultValue()
        {
            xrValue lItem = null;

            if (IsError)
            {
                lItem = new xrValue();
                lItem.AsStruct = _Fault;
            }

            return lItem;
        }

        public void SetFaultValue(xrValue aValue)
        {
            // aValue must hold a struct, or AsStruct throws. ErrorCode and ErrorMsg then expect
            // faultCode as an int and faultString as a string in that struct.
            _Fault = aValue.AsStruct;
        }

        public bool IsError
        {
            get { return !(_Fault == null); }
        }

        public int ErrorCode
        {
            get
            {
                int lResult = 0;

                if (IsError)
                    lResult = _Fault.GetItem("faultCode").AsInteger;

                return lResult;
            }
        }

        public string ErrorMsg
        {
            get
            {
                string lResult = string.Empty;

                if (IsError)
                    lResult = _Fault.GetItem("faultString").AsString;

                return lResult;
            }
        }
    }
}
