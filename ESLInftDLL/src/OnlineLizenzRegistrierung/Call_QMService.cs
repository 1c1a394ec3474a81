/*
 * Sends licensing requests to a remote queue service: an entitlement registration that returns a
 * bool, and client register, detach and release calls that return 0 or a negative error code. Each
 * method wraps its arguments in a ServiceContent/RequestData XML document and passes it with a
 * service method name to DataService.Ausfuehren. It then walks the response through
 * ServiceContent, CommunicationResponse and Result, requires Status "0", and finally requires a
 * ResponseData element. The four connection fields set by the constructor are the only state the
 * methods share, so the calls need no particular order.
 */
using System;
using System.Xml.Linq;
using Velrovik.QM.Client;
using Velrovik.Utility;

namespace OnlineLizenzRegistrierung
{
    /// <summary>
    /// Each call opens its own DataService with the stored connection settings; all methods
    /// report failure (false or a negative cDataServiceError code) and fill message instead of
    /// throwing.
    /// </summary>
    public class Call_QMService
    {
        /// <summary>
        /// The four connection values are passed unchanged to DataService.Initialize on every call;
        /// they stay empty strings only if a subclass skips the constructor.
        /// </summary>
        protected string Host = "";
        protected string Port = "";
        protected string User = "";
        protected string UserPW = "";

        /// <summary>
        /// The values are stored without checks, so bad settings surface only when a request method
        /// calls Initialize and returns its failure text.
        /// </summary>
        public Call_QMService(string aHost, string aPort, string aUser, string aUserPW)
        {
            Host = aHost;
            Port = aPort;
            User = aUser;
            UserPW = aUserPW;
        }

        /// <summary>
        /// EntitlementID and CustomerRef are overwritten only on full success; on any failure they
        /// keep the caller's values.
        /// </summary>
        public Boolean SSC_Licensing_EMSRegister(string eid_new, string eid_old, string fingerprintB64, string ClientMachineName, string ClientUserName, ref string EntitlementID, ref string CustomerRef, out string message, out string messageId)
        {
            // Both out values are set before the try, so every return path, including the catch,
            // leaves them defined.
            message = "";
            messageId = "";
            try
            {
                DataService dh;
                string res = "";

                // This method uses the parameterless DataService constructor, while the
                // int-returning methods pass a number to it.
                dh = new DataService();
                if (!dh.Initialize(Host, Port, User, UserPW, ref res))
                {
                    message = "DataService Initialize Error: " + res;
                    return false;
                }

                // Arguments become element text, so XElement escapes any markup in them; a null
                // argument yields an empty element rather than an error.
                XDocument xdoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XElement("ServiceContent", new XElement("RequestData", new XElement("New_Entitlement", eid_new), new XElement("Old_Entitlement", eid_old), new XElement("FingerprintValueB64", fingerprintB64), new XElement("ClientMachineName", ClientMachineName), new XElement("ClientUserName", ClientUserName))));
                XDocument resppon = null;
                string retfalg = "";
                // A non-empty return string means the request failed; resppon is valid only when
                // it is empty.
                retfalg = dh.Ausfuehren("SSC_Licensing.EMS_Register", xdoc.ToString(), ref  resppon);
                if (!string.IsNullOrEmpty(retfalg))
                {
                    // The raw return string is passed on without the "DataService Request Error: "
                    // prefix that the int-returning methods add.
                    message = retfalg;
                    return false;
                }
                // The checks run outermost first, so the first missing element decides the
                // message; a null resppon would throw here and be reported through the catch.
                XElement rserviceContent = resppon.Element("ServiceContent");
                if (rserviceContent == null)
                {
                    message = "ServiceContent fehlt.";
                    return false;
                }
                XElement rcommunicationResponse = rserviceContent.Element("CommunicationResponse");
                if (rcommunicationResponse == null)
                {
                    message = "CommunicationResponse fehlt.";
                    return false;
                }
                XElement rresult = rcommunicationResponse.Element("Result");
                if (rresult == null)
                {
                    message = "CommunicationResponse.Result fehlt.";
                    return false;
                }

                // Any Status other than "0" is a service-side failure; a missing Status, Message
                // or MessageId attribute throws NullReferenceException, which the catch turns into
                // ex.Message.
                if (rresult.Attribute("Status").Value != "0")
                {
                    message = rresult.Attribute("Message").Value;
                    messageId = rresult.Attribute("MessageId").Value;
                    return false;
                }

                // ResponseData is looked up as a sibling of CommunicationResponse under
                // ServiceContent, not inside it.
                XElement rresponseData = rserviceContent.Element("ResponseData");
                if (rresponseData == null)
                {
                    message = "ResponseData fehlt.";
                    return false;
                }

                // Missing CustomerRefId or Entitlement elements throw here and are reported
                // through the catch, after the status check has already passed.
                CustomerRef = rresponseData.Element("CustomerRefId").Value;
                EntitlementID = rresponseData.Element("Entitlement").Value;

            }
            catch (Exception ex)
            {
                // Only the exception text is reported; messageId stays empty on this path.
                message = ex.Message;
                return false;
            }
            // This point is reached only after both ref values have been assigned.
            return true;
        }

        /// <summary>
        /// Each negative code marks the stage that failed and 0 means success, so callers can tell
        /// a connection failure (-2) from a service rejection (-5) without parsing message.
        /// </summary>
        public const int cDataServiceError_Exception = -1;
        public const int cDataServiceError_Initialize = -2;
        public const int cDataServiceError_Request = -3;
        public const int cDataServiceError_Content = -4;
        public const int cDataServiceError_Status = -5;

        /// <summary>
        /// Stages map to codes: Initialize failure gives -2, a non-empty Ausfuehren result gives
        /// -3, a missing element gives -4, a Status other than "0" gives -5, and any exception
        /// gives -1.
        /// </summary>
        public int Licensing_RegisterClient(string lic_key, string client_guid, string ClientMachineName, string ClientUserName, out string message, out string messageId)
        {
            messageId = "";
            message = "";
            try
            {
                DataService dh;
                string res = "";

                // The constructor argument here is 30000, while the detach and release methods
                // pass 10000.
                dh = new DataService(30000);
                if (!dh.Initialize(Host, Port, User, UserPW, ref res))
                {
                    message = "DataService Initialize Error: " + res;
                    return cDataServiceError_Initialize;
                }

                // The request element names differ from the entitlement registration: the key goes
                // in Lizenzkey and the client id in Client_ExtRef.
                XDocument xdoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XElement("ServiceContent", new XElement("RequestData", new XElement("Lizenzkey", lic_key), new XElement("Client_ExtRef", client_guid), new XElement("Client_MachineName", ClientMachineName), new XElement("Client_UserName", ClientUserName))));
                XDocument resppon = null;
                // res is reused to hold the request error, overwriting the initialization result.
                res = dh.Ausfuehren("Licensing.RegisterClient", xdoc.ToString(), ref resppon);
                if (!string.IsNullOrEmpty(res))
                {
                    // Unlike the bool method, the service's text is prefixed here, so message
                    // never equals the raw return string.
                    message = "DataService Request Error: " + res;
                    return cDataServiceError_Request;
                }
                XElement rserviceContent = resppon.Element("ServiceContent");
                if (rserviceContent == null)
                {
                    message = "ServiceContent fehlt.";
                    return cDataServiceError_Content;
                }
                XElement rcommunicationResponse = rserviceContent.Element("CommunicationResponse");
                if (rcommunicationResponse == null)
                {
                    message = "CommunicationResponse fehlt.";
                    return cDataServiceError_Content;
                }
                XElement rresult = rcommunicationResponse.Element("Result");
                if (rresult == null)
                {
                    message = "CommunicationResponse.Result fehlt.";
                    return cDataServiceError_Content;
                }

                // A missing Status attribute throws before this comparison finishes, so that case
                // returns -1 rather than -5.
                if (rresult.Attribute("Status").Value != "0")
                {
                    message = rresult.Attribute("Message").Value;
                    messageId = rresult.Attribute("MessageId").Value;
                    return cDataServiceError_Status;
                }

                // ResponseData must be present even though nothing is read from it; its absence is
                // reported as failure.
                XElement rresponseData = rserviceContent.Element("ResponseData");
                if (rresponseData == null)
                {
                    message = "ResponseData fehlt.";
                    return cDataServiceError_Content;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return cDataServiceError_Exception;
            }
            // 0 is returned only after every element check and the status check have passed.
            return 0;
        }

        /// <summary>
        /// LicenseSet_b64 is set only on a 0 result; on any negative code it stays the empty string
        /// assigned first.
        /// </summary>
        public int Licensing_DetachClient(string client_guid, out string LicenseSet_b64, out string message, out string messageId)
        {
            LicenseSet_b64 = "";
            messageId = "";
            message = "";
            try
            {
                DataService dh;
                string res = "";

                dh = new DataService(10000);
                if (!dh.Initialize(Host, Port, User, UserPW, ref res))
                {
                    message = "DataService Initialize Error: " + res;
                    return cDataServiceError_Initialize;
                }

                // The same fixed Application_Id literal is sent by the detach and release methods,
                // and callers cannot change it.
                XDocument xdoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XElement("ServiceContent", new XElement("RequestData", new XElement("Application_Id", "4002"), new XElement("Client_ExtRef", client_guid))));
                XDocument resppon = null;
                res = dh.Ausfuehren("Licensing.DetachClient", xdoc.ToString(), ref resppon);
                if (!string.IsNullOrEmpty(res))
                {
                    message = "DataService Request Error: " + res;
                    return cDataServiceError_Request;
                }
                XElement rserviceContent = resppon.Element("ServiceContent");
                if (rserviceContent == null)
                {
                    message = "ServiceContent fehlt.";
                    return cDataServiceError_Content;
                }
                XElement rcommunicationResponse = rserviceContent.Element("CommunicationResponse");
                if (rcommunicationResponse == null)
                {
                    message = "CommunicationResponse fehlt.";
                    return cDataServiceError_Content;
                }
                XElement rresult = rcommunicationResponse.Element("Result");
                if (rresult == null)
                {
                    message = "CommunicationResponse.Result fehlt.";
                    return cDataServiceError_Content;
                }

                if (rresult.Attribute("Status").Value != "0")
                {
                    message = rresult.Attribute("Message").Value;
                    messageId = rresult.Attribute("MessageId").Value;
                    return cDataServiceError_Status;
                }

                XElement rresponseData = rserviceContent.Element("ResponseData");
                if (rresponseData == null)
                {
                    message = "ResponseData fehlt.";
                    return cDataServiceError_Content;
                }

                // Only absence of the element is an error; an element with no text passes this
                // check.
                XElement rlicenseSet = rresponseData.Element("LicenseSet_b64");
                if (rlicenseSet == null)
                {
                    message = "LicenseSet fehlt.";
                    return cDataServiceError_Content;
                }

                // XElement.Value joins the text of all descendant nodes, so nested text would also
                // end up in the base64 string.
                string b64 = rlicenseSet.Value;
                // Whitespace is stripped so that line-wrapped base64 from the XML comes back as
                // one continuous string.
                LicenseSet_b64 = UtilityHelper.WithoutWhitespaces(b64);

            }
            catch (Exception ex)
            {
                message = ex.Message;
                return cDataServiceError_Exception;
            }
            return 0;
        }

        /// <summary>
        /// Follows the same stages and codes as Licensing_RegisterClient against
        /// Licensing.ReleaseClient, but hands back no payload.
        /// </summary>
        public int Licensing_ReleaseClient(string client_guid, out string message, out string messageId)
        {
            messageId = "";
            message = "";
            try
            {
                DataService dh;
                string res = "";

                dh = new DataService(10000);
                if (!dh.Initialize(Host, Port, User, UserPW, ref res))
                {
                    message = "DataService Initialize Error: " + res;
                    return cDataServiceError_Initialize;
                }

                XDocument xdoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XElement("ServiceContent", new XElement("RequestData", new XElement("Application_Id", "4002"), new XElement("Client_ExtRef", client_guid))));
                XDocument resppon = null;
                res = dh.Ausfuehren("Licensing.ReleaseClient", xdoc.ToString(), ref resppon);
                if (!string.IsNullOrEmpty(res))
                {
                    // The prefix here is "DataService Error: " instead of "DataService Request
                    // Error: ", although the return code is still -3.
                    message = "DataService Error: " + res;
                    return cDataServiceError_Request;
                }
                XElement rserviceContent = resppon.Element("ServiceContent");
                if (rserviceContent == null)
                {
                    message = "ServiceContent fehlt.";
                    return cDataServiceError_Content;
                }
                XElement rcommunicationResponse = rserviceContent.Element("CommunicationResponse");
                if (rcommunicationResponse == null)
                {
                    message = "CommunicationResponse fehlt.";
                    return cDataServiceError_Content;
                }
                XElement rresult = rcommunicationResponse.Element("Result");
                if (rresult == null)
                {
                    message = "CommunicationResponse.Result fehlt.";
                    return cDataServiceError_Content;
                }

                if (rresult.Attribute("Status").Value != "0")
                {
                    message = rresult.Attribute("Message").Value;
                    messageId = rresult.Attribute("MessageId").Value;
                    return cDataServiceError_Status;
                }

                // As in Licensing_RegisterClient, a response without ResponseData is treated as a
                // failure with -4, even though nothing is read from it.
                XElement rresponseData = rserviceContent.Element("ResponseData");
                if (rresponseData == null)
                {
                    message = "ResponseData fehlt.";
                    return cDataServiceError_Content;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return cDataServiceError_Exception;
            }
            // Success carries no data beyond the 0 code; message and messageId remain empty.
            return 0;
        }
    }
}
