/*
 * Shows an about dialog with the running assembly's version number, and its OK menu item closes
 * the dialog.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace ObraRo
{
    public partial class frmAbout : Form
    {
        public frmAbout()
        {
            InitializeComponent();
            lblVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
        }

        /// <summary>
        /// Closes the dialog.
        /// </summary>
        private void mnuOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
