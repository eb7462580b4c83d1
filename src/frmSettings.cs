/*
 * Runs a settings dialog over a GMobileSync object that is loaded when the form is constructed. On
 * Load the combo boxes are filled with choices and every control is set from that object; Save
 * runs ValidateForm, and only when all checks pass copies the control values back, calls Save on
 * the object and closes the dialog. Any exception thrown while saving is shown in a message box
 * and leaves the dialog open. Cancel closes without writing anything.
 */
using System;
using System.Windows.Forms;

namespace ObraRo
{
    public partial class frmSettings : Form
    {
        /// <summary>
        /// Loaded once per dialog instance by the field initializer, before InitializeComponent
        /// runs, and shared by the Load and Save handlers.
        /// </summary>
        private GMobileSync gMobileSync = GMobileSync.Load();

        public frmSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The closes the current dialog.
        /// </summary>
        private void mnuCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Validates the form before saving.
        /// </summary>
        private Boolean ValidateForm()
        {
            // Checks run in order and stop at the first failure, showing a message and focusing
            // that control so the user can correct it.
            if (cboSyncPreviousDays.Text == "")
            {
                MessageBox.Show("Please select the number of previous days to sync");
                cboSyncPreviousDays.Focus();
                return false;
            }

            if (cboSyncFutureDays.Text == "")
            {
                MessageBox.Show("Please select the number of future days to sync");
                cboSyncFutureDays.Focus();
                return false;
            }
            
            //Proxy Validation
            if (cbUseProxy.Checked)
            {
                if (txtProxyServer.Text.Trim().Length == 0)
                {
                    MessageBox.Show("Please enter your proxy address");
                    txtProxyServer.Focus();
                    return false;
                }
                try
                {
                    // The parsed value is discarded; parsing only tests the text, so "8080" passes
                    // while "" or "80a" throws and fails validation.
                    Int32 iProxyPort = Int32.Parse(txtProxyPort.Text.Trim());
                }
                catch
                {
                    MessageBox.Show("Please enter your proxy port. It should be a number");
                    txtProxyPort.Focus();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Saves the and closes the dialog.
        /// </summary>
        private void mnuSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (ValidateForm())
                {
                    gMobileSync.Timezone = cboTimezone.Text;
                    // ValidateForm only rejects empty text, so typed text such as "abc" throws
                    // here; the catch below shows its message.
                    gMobileSync.SyncPreviousDays = Convert.ToInt32(cboSyncPreviousDays.Text);
                    gMobileSync.SyncFutureDays = Convert.ToInt32(cboSyncFutureDays.Text);
                    gMobileSync.ExitOnSyncComplete = chkExitOnComplete.Checked;
                    gMobileSync.IsByassNetworkTest = chkByassNetworkTest.Checked;
                    gMobileSync.UseProxy = cbUseProxy.Checked;
                    // When the proxy is off, the stored server and port are left as they were.
                    if (cbUseProxy.Checked)
                    {
                        gMobileSync.ProxyServer = txtProxyServer.Text.Trim();
                        gMobileSync.ProxyPort = Int32.Parse(txtProxyPort.Text.Trim());
                    }
                    gMobileSync.Save();
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        private void frmSettings_Load(object sender, EventArgs e)
        {
            // Each comma-separated piece of the resource string becomes one list entry, untrimmed.
            string[] timezone = ObraRo.Properties.Resources.Timezones.Split(',');
            foreach (string item in timezone)
            {
                cboTimezone.Items.Add(item);
            }

            // Adds 0 through 60 inclusive (61 entries); the future-days list below holds 0 through
            // 365 (366 entries).
            for (int i = 0; i <= 60; i++)
            {
                cboSyncPreviousDays.Items.Add(i.ToString());
            }

            for (int i = 0; i <= 365; i++)
            {
                cboSyncFutureDays.Items.Add(i.ToString());
            }

            //Show current settings
            cboTimezone.Text = gMobileSync.Timezone;
            cboSyncPreviousDays.Text = gMobileSync.SyncPreviousDays.ToString();
            cboSyncFutureDays.Text = gMobileSync.SyncFutureDays.ToString();
            chkExitOnComplete.Checked = gMobileSync.ExitOnSyncComplete;
            chkByassNetworkTest.Checked = gMobileSync.IsByassNetworkTest;
            //Proxy
            cbUseProxy.Checked = gMobileSync.UseProxy;
            txtProxyServer.Text = gMobileSync.ProxyServer.ToString();
            txtProxyPort.Text = gMobileSync.ProxyPort.ToString();

        }
    }
}
