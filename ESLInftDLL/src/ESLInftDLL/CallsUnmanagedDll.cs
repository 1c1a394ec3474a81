/*
 * Handles one XML request from native code: it parses the input, requires a root with a non-blank
 * 'function' attribute and a 'params' element, then dispatches by function name to a LicenseClient
 * call built from the static licence-server settings. Before each dispatch IniReadInputs may
 * overwrite host and port from OL_Data.ini, and the static fields keep the last values found for
 * later requests. Every outcome goes back as XML text in aOutputXml, either a 'result' element or
 * an 'error' element with code and message. The int return is 3 for a malformed request or an
 * unknown function, and 0 otherwise, including exceptions and failed licence calls.
 */
namespace ESLInftDLL
{
    using System;
    using System.Xml.Linq;
    using EDIUtils;
    using OnlineLizenzRegistrierung;

    public class CallsUnmanagedDll
    {

        /// <summary>
        /// Codes returned to the native caller by XmlRequest; the details of a failure travel in
        /// the output XML, not in this number.
        /// </summary>
        private const int requestOK = 0;
        private const int requestException = 1;
        private const int requestError = 2;
        private const int requestParamFault = 3;

        /// <summary>
        /// Example: a root carrying function="ReadLicenseset" and an empty 'params' child yields a
        /// 'result' element with status 0, an empty hint and the stored file text in 'lic_data',
        /// and returns 0. The root's element name is not checked.
        /// </summary>
        public static int XmlRequest(string aInputXml, ref string aOutputXml)
        {
            try
            {
                var xRequest = XDocument.Parse(aInputXml);
                if (xRequest == null)
                {
                    aOutputXml = Return_Error_XmlStr(-2, "Input Xml misssing");
                    return requestParamFault;
                }
                if (xRequest.Root == null)
                {
                    aOutputXml = Return_Error_XmlStr(-3, "Root misssing");
                    return requestParamFault;
                }

                var xFunc = xRequest.Root.Attribute("function");
                if (xFunc == null || string.IsNullOrWhiteSpace(xFunc.Value))
                {
                    aOutputXml = Return_Error_XmlStr(-4, "Attribute 'function' misssing");
                    return requestParamFault;
                }

                var xParams = xRequest.Root.Element("params");
                if (xParams == null)
                {
                    aOutputXml = Return_Error_XmlStr(-5, "Element 'params' misssing");
                    return requestParamFault;
                }


                // Runs on every request before dispatch, so edits to OL_Data.ini take effect
                // without reloading; user and password are not read from the file.
                IniReadInputs();
                XDocument xResult;
                int errorcode = 0;
                string errormessage;
                // Function names are matched exactly and case-sensitively.
                if (xFunc.Value == "DetachClient") xResult = call_DetachClient(xParams, out errorcode, out errormessage);
                else if (xFunc.Value == "ReleaseClient") xResult = call_ReleaseClient(xParams, out errorcode, out errormessage);
                else if (xFunc.Value == "ReadLicenseset") xResult = call_ReadLicenseset(xParams, out errorcode, out errormessage);
                else
                {
                    errormessage = string.Format("Function '{0}' not defined.", xFunc.Value);
                    aOutputXml = Return_Error_XmlStr(errorcode, errormessage);
                    return requestParamFault;
                }

                // A handler returns null when its LicenseClient call failed, and errorcode and
                // errormessage then carry the client's values (for example 322 and its text). The
                // method still returns requestOK because the failure is reported inside the XML.
                if (errorcode != 0 || xResult == null)
                {
                    aOutputXml = Return_Error_XmlStr(errorcode, errormessage);
                    return requestOK;
                }

                aOutputXml = xResult.ToString();
                return requestOK;


            }
            catch (Exception exc)
            {
                // Malformed input that XDocument.Parse rejects also ends here, as code -1 with the
                // parser's message, and the return value is still requestOK.
                aOutputXml = Return_Error_XmlStr(-1, exc.Message);
                return requestOK;
            }
        }

        /// <summary>
        /// Defaults used when OL_Data.ini has no Host or Port entry; user and password come only
        /// from these fields.
        /// </summary>
        private static string QM_Host = "license-server.example";
        private static string QM_Port = "8080";
        private static string QM_User = "FVBS";
        private static string QM_UPwd = "<QM_PASSWORD>";

        /// <summary>
        /// Reads the licence server from OL_Data.ini in the working folder, as the registration
        /// program does; a missing or empty Host or Port keeps the value already set.
        /// </summary>
        private static void IniReadInputs()
        {
            IniFile iFile = new IniFile("OL_Data.ini");
            string AValue = iFile.Read("Host", "QM");
            if (!String.IsNullOrEmpty(AValue)) QM_Host = AValue;
            AValue = iFile.Read("Port", "QM");
            if (!String.IsNullOrEmpty(AValue)) QM_Port = AValue;
        }

        private static string Return_Error_XmlStr(int code, string message)
        {
            return Return_Error_Xml(code, message).ToString();
        }

        /// <summary>
        /// Builds a single 'error' element; for example, code -4 gives code="-4" with the message
        /// "Attribute 'function' misssing".
        /// </summary>
        private static XDocument Return_Error_Xml(int code, string message)
        {
            return new XDocument(new XElement("error",
                new XAttribute("code", code),
                new XAttribute("message", message)));
        }



        /// <summary>
        /// Each handler builds a fresh LicenseClient from the current static settings. On success
        /// it resets the out values to 0 and empty text and wraps the outcome in a 'result' element
        /// with status 0. On failure it returns null and leaves the client's code and message for
        /// XmlRequest.
        /// </summary>
        private static XDocument call_DetachClient(XElement xParams, out int errorcode, out string errormessage)
        {
            LicenseClient lic_cl = new LicenseClient(QM_Host, QM_Port, QM_User, QM_UPwd);
            if (lic_cl.DetachClient(out errorcode, out errormessage))
            {
                errorcode = 0;
                errormessage = "";

                return new XDocument(new XElement("result",
                    new XAttribute("status", 0)));
            }

            return null;
        }

        private static XDocument call_ReleaseClient(XElement xParams, out int errorcode, out string errormessage)
        {
            LicenseClient lic_cl = new LicenseClient(QM_Host, QM_Port, QM_User, QM_UPwd);
            if (lic_cl.ReleaseClient(out errorcode, out errormessage))
            {
                errorcode = 0;
                errormessage = "";

                return new XDocument(new XElement("result",
                    new XAttribute("status", 0)));
            }
            return null;
        }

        /// <summary>
        /// The file contents go in as element text, so XElement escapes any markup characters in
        /// them when the document is turned into a string.
        /// </summary>
        private static XDocument call_ReadLicenseset(XElement xParams, out int errorcode, out string errormessage)
        {
            LicenseClient lic_cl = new LicenseClient(QM_Host, QM_Port, QM_User, QM_UPwd);
            string lic_data;
            string hint;
            if (lic_cl.ReadLicenseset(out lic_data, out errorcode, out errormessage, out hint))
            {
                errorcode = 0;
                errormessage = "";

                return new XDocument(new XElement("result",
                    new XAttribute("status", 0),
                    new XAttribute("hint", hint),
                    new XElement("lic_data", lic_data)));
            }

            return null;
        }

    }
}
