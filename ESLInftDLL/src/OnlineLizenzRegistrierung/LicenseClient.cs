/*
 * Talks to the licence server on behalf of the current Windows user and keeps that user's local
 * licence state. The client identity is a GUID kept under a per-user registry key and created on
 * first use. The downloaded licence text is stored in licset.dat under the user's local
 * application data. Server calls register this identity against a one-time key, download the
 * licence into that file, or return the licence and then delete the file, while reading the
 * licence uses only the file. Public methods report through a bool plus errorcode and errormessage
 * and catch their own exceptions.
 */
namespace OnlineLizenzRegistrierung {
    using System;
    using System.IO;
    using Microsoft.Win32;

    public class LicenseClient
    {
        /// <summary>
        /// Error codes are grouped by hundreds: 100 for exceptions caught in this class, 2xx for
        /// transport and service failures mapped from the service's negative returns, 3xx for key,
        /// client and licence-state problems, and 4xx for the stored licence set.
        /// </summary>
        public const int cErrorCode_Internal_Exception = 100;

        public const int cErrorCode_DataService_Unknown = 200;
        public const int cErrorCode_DataService_Exception = 210;
        public const int cErrorCode_DataService_Connect = 220;
        public const int cErrorCode_DataService_Request = 230;
        public const int cErrorCode_DataService_Content = 240;
        public const int cErrorCode_DataService_Status = 250;

        public const int cErrorCode_ClientID_NotAvailable = 301;
        public const int cErrorCode_ClientID_NotRegistered = 302;

        public const int cErrorCode_Licensekey_Missing = 310;
        public const int cErrorCode_Licensekey_Invalid = 311;

        public const int cErrorCode_License_IsDetached = 321;
        public const int cErrorCode_License_Exhausted = 322;

        public const int cErrorCode_Licenseset_Missing = 400;
        public const int cErrorCode_Licenseset_UserInvalid = 401;
        public const int cErrorCode_Licenseset_Prevalid = 402;
        public const int cErrorCode_Licenseset_Expired = 403;
        public const int cErrorCode_Licenseset_DecryptFail = 404;
        public const int cErrorCode_Licenseset_FileInvalid = 405;

        /// <summary>
        /// Connection settings passed unchanged to every Call_QMService created by the public
        /// methods; they are set only by the constructor.
        /// </summary>
        protected string QM_Host = "";
        protected string QM_Port = "";
        protected string QM_User = "";
        protected string QM_UPwd = "";


        /// <summary>
        /// Returns the path of licset.dat and creates the folder when it is missing, so even the
        /// File.Exists check in ReadLicenseset can create the directory. The path is rebuilt on
        /// each call from the current user's profile.
        /// </summary>
        private string UserLicPathFile()
        {
            string tUPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData); 
            tUPath = Path.Combine(tUPath, "velrovik", "FVBS");
            if (!Directory.Exists(tUPath)) Directory.CreateDirectory(tUPath);
            string result = Path.Combine(tUPath, "licset.dat");
            return result;
        }

        /// <summary>
        /// Get UserGUID from: 'REG: KEY_CURRENT_USER\Software\VelroVik\FVBS\UpdIdent'
        /// or create entry, if not available.
        /// </summary>
        /// <returns>client identifier stored in registry</returns>
        private string UserGUIDString()
        {
            string result;
            // CreateSubKey opens the key, or creates it when absent, so the key exists afterwards.
            using (RegistryKey rkFVBS = Registry.CurrentUser.CreateSubKey(@"Software\VelroVik\FVBS"))
            {
                result = rkFVBS.GetValue("UpdIdent", "").ToString();
                // A missing, blank or non-GUID value is replaced by a new GUID, which gives the
                // server a new client identity; the stored value is then read back and returned.
                if (string.IsNullOrWhiteSpace(result) || !StringIsGuid(result))
                {
                    rkFVBS.SetValue("UpdIdent", Guid.NewGuid().ToString());
                    result = rkFVBS.GetValue("UpdIdent", "").ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Accepts any format Guid.TryParse takes, for example with or without hyphens or braces.
        /// </summary>
        private static bool StringIsGuid(string value)
        {
            Guid guid;
            return Guid.TryParse(value, out guid);
        }


        /// <summary>
        /// Only stores the settings; no connection is made until a public method runs.
        /// </summary>
        public LicenseClient(string aHost, string aPort, string aUser, string aUserPW)
        {
            QM_Host = aHost;
            QM_Port = aPort;
            QM_User = aUser;
            QM_UPwd = aUserPW;
        }


        /// <summary>
        /// 'Client' mit 'one-time' Lizenzschlüssel registrieren.
        /// </summary>
        /// <param name="lic_key">one-time Lizenzschlüssel</param>
        /// <param name="errorcode">0: kein Fehler, sonst Fehlercode</param>
        /// <param name="errormessage">Meldung, falls Fehlercode</param>
        /// <returns>true: ok, false: Fehler</returns>
        public bool RegisterClient(
            string lic_key,
            out int errorcode,
            out string errormessage)
        {
            // Machine and user names are sent to the server along with the key and the client id.
            var aMachineName = Environment.MachineName;
            var aUserId = Environment.UserName;

            try
            {
                // The key is checked before the client id, so a missing key is reported without
                // touching the registry.
                if (string.IsNullOrEmpty(lic_key)) 
                { errorcode = cErrorCode_Licensekey_Missing; errormessage = "Lizenzschlüssel ist nicht angegeben."; return false; }

                var aClientId = UserGUIDString();
                if (string.IsNullOrEmpty(aClientId))
                { errorcode = cErrorCode_ClientID_NotAvailable; errormessage = "Client-ID nicht ermittelbar."; return false; }

                Call_QMService qms = new Call_QMService(QM_Host, QM_Port, QM_User, QM_UPwd);
            
                string lLicence, aResult;
                int ret = qms.Licensing_RegisterClient(lic_key, aClientId, aMachineName, aUserId, 
                    out lLicence, out aResult);

                // Any negative return is a failure. A return of -5 is split further by the
                // service's result string, and other values map to fixed codes; for example, -2
                // becomes 220. lLicence carries the message text here: some cases overwrite it
                // with German user text, and the others show whatever the service put in it.
                if (ret < 0) 
                {
                    if (ret == -5) //QM-Remote-Error
                        if (aResult == "200010002") // lic-key invalid
                        { errorcode = cErrorCode_Licensekey_Invalid; lLicence = "Der angegebene Lizenzschlüssel ist ungültig."; }
                        else errorcode = cErrorCode_DataService_Status;
                    else switch (ret) 
                    { 
                        case -1: errorcode = cErrorCode_DataService_Exception; break;
                        case -2: errorcode = cErrorCode_DataService_Connect; lLicence = "Es konnte keine Verbindung zum Lizenzserver hergestellt werden. Bitte prüfen Sie Ihre Internetverbindung."; break;
                        case -3: errorcode = cErrorCode_DataService_Request; break;
                        case -4: errorcode = cErrorCode_DataService_Content; break;
                        default: errorcode = cErrorCode_DataService_Unknown; break;
                    }

                    errormessage = string.Format("Client Register: {0}", lLicence);
                    return false;
                }

                // A zero or positive return counts as success; the licence text returned by
                // registration is not stored.
                errorcode = 0; errormessage = "";
                return true;
            }
            catch (Exception exc) { errorcode = cErrorCode_Internal_Exception; errormessage = exc.Message; return false; }
        }

        /// <summary>
        /// Lizenzdatei für den Client vom Lizenzserver laden und im Benutzerordner speichern.
        /// </summary>
        /// <param name="errorcode">0: kein Fehler, sonst Fehlercode</param>
        /// <param name="errormessage">Meldung, falls Fehlercode</param>
        /// <returns>true: ok, false: Fehler</returns>
        public bool DetachClient(
            out int errorcode,
            out string errormessage)
        {
            try
            {
                // Only the client id is sent; no key is passed, and the server picks the licence
                // from the registered id.
                var aClientId = UserGUIDString();
                if (string.IsNullOrEmpty(aClientId)) 
                    { errorcode = cErrorCode_ClientID_NotAvailable; errormessage = "Client-ID nicht ermittelbar."; return false; }

                 var qms = new Call_QMService(QM_Host, QM_Port, QM_User, QM_UPwd);

                 string lLicence, strError, aResult;
                 int ret = qms.Licensing_DetachClient(aClientId, out lLicence, out strError, out aResult);

                 // Same mapping as in RegisterClient, except that for -5 three result strings get
                 // their own codes, and the message travels in strError rather than lLicence.
                 if (ret < 0) 
                 {
                     if (ret == -5)
                         if (aResult == "200010002") // client - id is not registered for lic-key
                         { errorcode = cErrorCode_ClientID_NotRegistered; strError = "Dieser Client ist nicht für den Lizenzschlüssel registriert."; }
                         else if (aResult == "200010011") //detached-id
                             errorcode = cErrorCode_License_IsDetached;
                         else if (aResult == "200010012") //exhausted-id
                             errorcode = cErrorCode_License_Exhausted;
                         else errorcode = cErrorCode_DataService_Status;
                     else switch (ret) 
                     { 
                         case -1: errorcode = cErrorCode_DataService_Exception; break;
                         case -2: errorcode = cErrorCode_DataService_Connect; strError = "Es konnte keine Verbindung zum Lizenzserver hergestellt werden. Bitte prüfen Sie Ihre Internetverbindung."; break;
                         case -3: errorcode = cErrorCode_DataService_Request; break;
                         case -4: errorcode = cErrorCode_DataService_Content; break;
                         default: errorcode = cErrorCode_DataService_Unknown; break;
                     }

                     errormessage = string.Format("Lizenz Download: {0}", strError);
                     return false;
                 }

                 // Save in User Folder: 'Local Application Data\velrovik\FVBS'
                {
                    // Written only after a non-negative return, so a failed download leaves any
                    // earlier file in place. FileMode.Create truncates an existing file, so each
                    // successful download replaces the stored licence; the writer disposes fs.
                    var fs = new FileStream(UserLicPathFile(), FileMode.Create, FileAccess.Write);
                    using (var streamWriter = new StreamWriter(fs))
                    {
                        streamWriter.Write(lLicence);
                        streamWriter.Flush();
                    }
                }

                 errorcode = 0; errormessage = "";
                 return true;
            }
            catch (Exception exc) 
                { errorcode = cErrorCode_Internal_Exception; errormessage = string.Format("Lizenz Download Exception: {0}", exc.Message); return false; }
        }

        /// <summary>
        /// Releases(entfernt) Lizenzdatei in 'Local Application Data\velrovik\FVBS' auf lokalem pc.
        /// </summary>
        /// <param name="errorcode">0: kein Fehler, sonst Fehlercode</param>
        /// <param name="errormessage">Meldung, falls Fehlercode</param>
        /// <returns>true: ok, false: Fehler</returns>
        public bool ReleaseClient(
            out int errorcode,
            out string errormessage)
        {
            try
            {
                var aClientId = UserGUIDString();
                if (string.IsNullOrEmpty(aClientId)) { errorcode = cErrorCode_ClientID_NotAvailable; errormessage = "Client-ID nicht ermittelbar."; return false; }

                var qms = new Call_QMService(QM_Host, QM_Port, QM_User, QM_UPwd);

                string lLicence, aResult;
                int ret = qms.Licensing_ReleaseClient(aClientId, out lLicence, out aResult);

                // Unlike DetachClient, only one -5 result string gets its own code here; any other
                // result string maps to 250.
                if (ret < 0)
                {
                    if (ret == -5)
                        if (aResult == "200010002") // client - id is not registered for lic-key
                        { errorcode = cErrorCode_ClientID_NotRegistered; lLicence = "Dieser Client ist nicht für den Lizenzschlüssel registriert."; }
                        else errorcode = cErrorCode_DataService_Status;
                    else switch (ret) 
                    { 
                        case -1: errorcode = cErrorCode_DataService_Exception; break;
                        case -2: errorcode = cErrorCode_DataService_Connect; lLicence = "Es konnte keine Verbindung zum Lizenzserver hergestellt werden. Bitte prüfen Sie Ihre Internetverbindung."; break;
                        case -3: errorcode = cErrorCode_DataService_Request; break;
                        case -4: errorcode = cErrorCode_DataService_Content; break;
                        default: errorcode = cErrorCode_DataService_Unknown; break;
                    }
                
                    errormessage = string.Format("Lizenz Rückgabe: {0}", lLicence);
                    return false;
                }

                // Delete Licence-File from 'Local Application Data\velrovik\FVBS'
                if ( File.Exists(UserLicPathFile()) ) File.Delete(UserLicPathFile());

                // Reached only after the server accepted the return, so a failed return keeps the
                // local file usable; a file that is already missing is not an error.
                errormessage = "";
                errorcode = 0;
                return true;
            }
            catch (Exception exc) 
                { errorcode = cErrorCode_Internal_Exception; errormessage = exc.Message; return false; }
        }


        /// <summary>
        /// lese gespeicherte client-lizenzdatei
        /// </summary>
        /// <param name="lic_data">Inhalt der Lizenzdatei</param>
        /// <param name="errorcode">0: kein Fehler, sonst Fehlercode</param>
        /// <param name="errormessage">Meldung, falls Fehlercode</param>
        /// <param name="hint">ergänzender Hinweis, falls Fehlercode</param>
        /// <returns>true: ok, false: Fehler</returns>
        public bool ReadLicenseset(
            out string lic_data,
            out int errorcode,
            out string errormessage,
            out string hint)
        {
            // Out values are preset so that early exits and the exception path return empty
            // lic_data and hint.
            errormessage = "???";
            lic_data = "";
            hint = "";

            try
            {
                // Works offline: only the file written by DetachClient is checked, and if it is
                // absent the method returns code 400 with a German prompt to go online and
                // restart.
                if ( !File.Exists(UserLicPathFile()) )  
                {
                    errorcode = cErrorCode_Licenseset_Missing;
                    errormessage = "Es ist keine gespeicherte Lizenz vorhanden. Bitte ermöglichen Sie der Anwendung eine Verbindung ins Internet, und starten Sie die Anwendung erneut.";
                    return false;
                }


                string licence;
                // The text is returned as stored, with no parsing or validity checks, and the
                // reader disposes fs. Read failures such as a locked file end in the catch with
                // code 100.
                var fs = new FileStream(UserLicPathFile(), FileMode.Open, FileAccess.Read);
                using (var streamReader = new StreamReader(fs))
                    { licence = streamReader.ReadToEnd(); }

                lic_data = licence;
                errormessage = "";
                errorcode = 0;
                return true;
            }

            catch (Exception exc) { errorcode = cErrorCode_Internal_Exception; errormessage = exc.Message; return false; }

        
        }



    }
}
