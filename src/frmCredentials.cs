using System;
using System.Windows.Forms;

namespace ObraRo
{
    public partial class frmCredentials : Form
    {
        /// <summary>
        /// Settings are loaded when the form is constructed and are changed in place by Save.
        /// </summary>
        private GMobileSync gMobileSync = GMobileSync.Load();

        public frmCredentials()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes the dialog without saving.
        /// </summary>
        private void mnuCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Validates the form before saving: neither field may be empty.
        /// </summary>
        private Boolean ValidateForm()
        {
            if (txtUsername.Text.Trim().Length == 0)
            {
                MessageBox.Show("Please enter your Google Account username");
                txtUsername.Focus();
                return false;
            }

            if (txtPassword.Text.Length == 0)
            {
                MessageBox.Show("Please enter your Google Account password");
                txtPassword.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves the credentials to the settings file, where the next Sync signs in with them, and
        /// closes the dialog.
        /// </summary>
        private void mnuSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (ValidateForm())
                {
                    gMobileSync.Username = txtUsername.Text.Trim();
                    gMobileSync.Password = txtPassword.Text;
                    gMobileSync.Save();
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void frmCredentials_Load(object sender, EventArgs e)
        {
            txtUsername.Text = gMobileSync.Username;
            txtPassword.Text = gMobileSync.Password;
        }
    }
}
