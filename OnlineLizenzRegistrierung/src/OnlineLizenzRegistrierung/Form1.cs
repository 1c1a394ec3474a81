/*
 * A fixed-size dialog that passes an entitlement ID to LicenseClient.RegisterClient. On
 * construction it reads OL_Data.ini to prefill the ID and to override the default host and port.
 * Only after that does it build the LicenseClient from those values, so the file must be read
 * first. The register button reports the outcome in the status label. On success it writes the ID
 * and flags back to the ini, and on failure it shows the returned message.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Velrovik.Utility;
using Velrovik.QM;
using Velrovik.QM.Client;
using Velrovik.XmlRpc;
using EDIUtils;

namespace OnlineLizenzRegistrierung
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// IniReadInputs always resets this to empty, and IniSaveInputs writes whatever it holds.
        /// </summary>
        private static string CustomerRef = "";
        private static string EntitlementID = "";
        /// <summary>
        /// Used unless the QM section of OL_Data.ini yields a non-empty Host or Port.
        /// </summary>
        private static string QM_Host = "licensing.example";
        private static string QM_Port = "8080";
        private static string QM_User = "<qm-user>";
        private static string QM_UPwd = "<qm-password>";
        private LicenseClient LicCli;

        public Form1()
        {
            InitializeComponent();
            // Must run before the client is built, since it may replace QM_Host and QM_Port.
            if (IniReadInputs(out CustomerRef, out EntitlementID))
            {
                txtEntitlementID.Text = EntitlementID;
            }
            LicCli = new LicenseClient(QM_Host, QM_Port, QM_User, QM_UPwd);
        }

        private void btnRegister_Click(object sender, EventArgs e)
        {
            lblStatus.ForeColor = Color.Black;
            lblStatus.Text = "Registrierung gestartet, bitte warten ...";
            // Pumps pending messages so the status text is painted before the synchronous
            // registration call.
            Application.DoEvents();

            string rMsg;
            if (LicCli.RegisterClient(txtEntitlementID.Text, out int rCode, out rMsg))
            {
                // Only a successful registration persists the ID, and the next start prefills the
                // text box from it.
                IniSaveInputs(CustomerRef, txtEntitlementID.Text);
                lblStatus.ForeColor = Color.Green;
                lblStatus.Text = "Registrierung erfolgreich!";
            }
            else
            {
                lblStatus.ForeColor = Color.Red;
                lblStatus.Text = "FEHLER";
                MessageBox.Show(this, rMsg, "Fehler bei Registrierung");
            }

            // Shown after success and failure alike, so the dialog can be closed either way.
            btnExit.Visible = true;
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// If a read throws, both outputs are empty and false is returned; a host already assigned
        /// before the failure stays changed.
        /// </summary>
        private bool IniReadInputs(out string aCustomerRef, out string aEntitlementID)
        {
            try
            {
                IniFile iFile = new IniFile("OL_Data.ini");
                string AValue = "";

                aCustomerRef = "";
                aEntitlementID = iFile.Read("Entitlement", "OnlineLizenz");

                AValue = iFile.Read("Host", "QM");
                if (!String.IsNullOrEmpty(AValue))
                {
                    QM_Host = AValue;
                }
                AValue = iFile.Read("Port", "QM");
                if (!String.IsNullOrEmpty(AValue))
                {
                    QM_Port = AValue;
                }
                return true;
            }
            catch
            {
                aCustomerRef = "";
                aEntitlementID = "";
                return false;
            }
        }

        /// <summary>
        /// The parameters shadow the static fields of the same names; any exception from the writes
        /// yields false.
        /// </summary>
        private bool IniSaveInputs(string CustomerRef, string EntitlementID)
        {
            try
            {
                IniFile iFile = new IniFile("OL_Data.ini");
                iFile.Write("Aktiv", "1", "OnlineLizenz");
                iFile.Write("Version", "2", "OnlineLizenz");
                iFile.Write("CustomerRef", CustomerRef, "OnlineLizenz");
                iFile.Write("Entitlement", EntitlementID, "OnlineLizenz");
                return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
