using Velrovik.QM.Client;
using Velrovik.Utility;
using System;
using System.Xml.Linq;

namespace OnlineLizenzRegistrierung
{
    /// <summary>
    /// Each call opens its own DataService with the stored connection settings; all methods return
    /// false and fill message instead of throwing.
    /// </summary>
    public class Call_QMService
    {
        protected string Host = "";
        protected string Port = "";
        protected string User = "";
        protected string UserPW = "";

        public Call_QMService(string aHost, string aPort, string aUser, string aUserPW)
        {
            this.Host = aHost;
            this.Port = aPort;
            this.User = aUser;
            this.UserPW = aUserPW;
        }

       /// <summary>
       /// EntitlementID and CustomerRef are overwritten only on full success; on any failure they
       /// keep the caller's values.
       /// </summary>
       public bool SSC_Licensing_EMSRegister(string eid_new, string eid_old, string fingerprintB64, string ClientMachineName, string ClientUserName, ref string EntitlementID, ref string CustomerRef, out string message, out string messageId)
        {
            message = "";
            messageId = "";
            try
            {
                DataService ds;
                string aLog = "";
                ds = new DataService();
                if (!ds.Initialize(Host, Port, User, UserPW, ref aLog))
                {
                    message = "DataService Initialize Error: " + aLog;
                    return false;
                }

                XDocument rqXML = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                                new XElement("ServiceContent",
                                                      new XElement("RequestData",
                                                          new XElement("New_Entitlement", eid_new),
                                                          new XElement("Old_Entitlement", eid_old),
                                                          new XElement("FingerprintValueB64", fingerprintB64),
                                                          new XElement("ClientMachineName", ClientMachineName),
                                                          new XElement("ClientUserName", ClientUserName))));
                XDocument resXML = null;
                string req_error = "";
                // A non-empty return string means the request failed; resXML is valid only when it
                // is empty.
                req_error = ds.Ausfuehren(
                        "SSC_Licensing.EMS_Register", rqXML.ToString(), ref resXML);
                if (!string.IsNullOrEmpty(req_error))
                {
                    message = req_error;
                    return false;
                }

                XElement serviceContent = resXML.Element("ServiceContent");
                if (serviceContent == null)
                {
                    message = "ServiceContent fehlt.";
                    return false;
                }
                XElement commResponse = serviceContent.Element("CommunicationResponse");
                if (commResponse == null)
                {
                    message = "CommunicationResponse fehlt.";
                    return false;
                }
                XElement fxmResult = commResponse.Element("Result");
                if (fxmResult == null)
                {
                    message = "CommunicationResponse.Result fehlt.";
                    return false;
                }
                // Any Status other than "0" is a service-side failure; a missing Status, Message
                // or MessageId attribute throws NullReferenceException, which the catch turns into
                // ex.Message.
                if (fxmResult.Attribute("Status").Value != "0")
                {
                    message = fxmResult.Attribute("Message").Value;
                    messageId = fxmResult.Attribute("MessageId").Value;
                    return false;
                }
                XElement respData = serviceContent.Element("ResponseData");
                if (respData == null)
                {
                    message = "ResponseData fehlt.";
                    return false;
                }
                // Missing CustomerRefId or Entitlement elements throw here and are reported
                // through the catch, after the status check has already passed.
                CustomerRef = respData.Element("CustomerRefId").Value;
                EntitlementID = respData.Element("Entitlement").Value;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
            return true;
        }

        public bool Licensing_RegisterClient(string lic_key, string client_guid, string ClientMachineName, string ClientUserName, 
               out string message, out string messageId)
        {
            messageId = "";
            message = "";
            try
            {
                DataService ds;
                string aLog = "";
                ds = new DataService();

                if (!ds.Initialize(Host, Port, User, UserPW, ref aLog))
                {
                    message = "DataService Initialize Error: " + aLog;
                    return false;
                }
                XDocument rqXML = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                             new XElement("ServiceContent",
                                                 new XElement("RequestData",
                                                     new XElement("Lizenzkey", lic_key),
                                                     new XElement("Client_ExtRef", client_guid),
                                                     new XElement("Client_MachineName", ClientMachineName),
                                                     new XElement("Client_UserName", ClientUserName))));
                XDocument resXML = null;
                // aLog is reused to hold the request error, overwriting any initialization log.
                aLog = ds.Ausfuehren("Licensing.RegisterClient", rqXML.ToString(), ref resXML);
                if (!string.IsNullOrEmpty(aLog))
                {
                    message = "DataService Request Error: "+aLog;
                    return false;
                }
                XElement serviceContent = resXML.Element("ServiceContent");
                if (serviceContent == null)
                {
                    message = "ServiceContent fehlt.";
                    return false;
                }
                XElement commResponse = serviceContent.Element("CommunicationResponse");
                if (commResponse == null)
                {
                    message = "CommunicationResponse fehlt.";
                    return false;
                }
                XElement fxmResult = commResponse.Element("Result");
                if (fxmResult == null)
                {
                    message = "CommunicationResponse.Result fehlt.";
                    return false;
                }
                if (fxmResult.Attribute("Status").Value != "0")
                {
                    message = "Status: "+ fxmResult.Attribute("Message").Value;
                    messageId = fxmResult.Attribute("MessageId").Value;
                    return false;
                }
                // ResponseData must be present even though nothing is read from it; its absence is
                // reported as failure.
                XElement respData = serviceContent.Element("ResponseData");
                if (respData == null)
                {
                    message = "ResponseData fehlt.";
                    return false;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
            return true;
        }

        public bool Licensing_DetachClient(string client_guid, out string LicenseSet_b64, out string message, out string messageId)
        {
            LicenseSet_b64 = "";
            messageId = "";
            message = "";
            try
            {
                DataService ds;
                string aLog = "";
                ds = new DataService();
                if (!ds.Initialize(Host, Port, User, UserPW, ref aLog))
                {
                    message = "DataService Initialize Error: " + aLog;
                    return false;
                }
                XDocument rqXML = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                             new XElement("ServiceContent",
                                                 new XElement("RequestData",
                                                     new XElement("Application_Id", "4002"),
                                                     new XElement("Client_ExtRef", client_guid))));
                XDocument resXML = null;
                aLog = ds.Ausfuehren("Licensing.DetachClient", rqXML.ToString(), ref resXML);
                if (!string.IsNullOrEmpty(aLog))
                {
                    message = "DataService Request Error: " + aLog;
                    return false;
                }
                XElement serviceContent = resXML.Element("ServiceContent");
                if (serviceContent == null)
                {
                    message = "ServiceContent fehlt.";
                    return false;
                }
                XElement commResponse = serviceContent.Element("CommunicationResponse");
                if (commResponse == null)
                {
                    message = "CommunicationResponse fehlt.";
                    return false;
                }
                XElement fxmResult = commResponse.Element("Result");
                if (fxmResult == null)
                {
                    message = "CommunicationResponse.Result fehlt.";
                    return false;
                }
                if (fxmResult.Attribute("Status").Value != "0")
                {
                    message ="Status: "+ fxmResult.Attribute("Message").Value;
                    messageId = fxmResult.Attribute("MessageId").Value;
                    return false;
                }
                XElement respData = serviceContent.Element("ResponseData");
                if (respData == null)
                {
                    message = "ResponseData fehlt.";
                    return false;
                }
                string encodedLizenzDaten = respData.Element("LicenseSet_b64").Value;
                // Whitespace is stripped so that line-wrapped base64 from the XML comes back as
                // one continuous string.
                LicenseSet_b64 = UtilityHelper.WithoutWhitespaces(encodedLizenzDaten);
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
            return true;
        }

        public bool Licensing_ReleaseClient(string client_guid, out string message, out string messageId)
        {
            messageId = "";
            message = "";
            try
            {
                DataService ds;
                string aLog = "";
                ds = new DataService();
                if (!ds.Initialize(Host, Port, User, UserPW, ref aLog))
                {
                    message = "DataService Initialize Error: " + aLog;
                    return false;
                }
                XDocument rqXML = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                             new XElement("ServiceContent",
                                                 new XElement("RequestData",
                                                     new XElement("Application_Id", "4002"),
                                                     new XElement("Client_ExtRef", client_guid))));
                XDocument resXML = null;
                aLog = ds.Ausfuehren("Licensing.ReleaseClient", rqXML.ToString(), ref resXML);
                if (!string.IsNullOrEmpty(aLog))
                {
                    message = "DataService Error: "+aLog;
                    return false;
                }
                XElement serviceContent = resXML.Element("ServiceContent");
                if (serviceContent == null)
                {
                    message = "ServiceContent fehlt.";
                    return false;
                }
                XElement commResponse = serviceContent.Element("CommunicationResponse");
                if (commResponse == null)
                {
                    message = "CommunicationResponse fehlt.";
                    return false;
                }
                XElement fxmResult = commResponse.Element("Result");
                if (fxmResult == null)
                {
                    message = "CommunicationResponse.Result fehlt.";
                    return false;
                }
                if (fxmResult.Attribute("Status").Value != "0")
                {
                    message = "Status: "+fxmResult.Attribute("Message").Value;
                    messageId = fxmResult.Attribute("MessageId").Value;
                    return false;
                }
                XElement respData = serviceContent.Element("ResponseData");
                if (respData == null)
                {
                    message = "ResponseData fehlt.";
                    return false;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
            return true;
        }
    }
}
