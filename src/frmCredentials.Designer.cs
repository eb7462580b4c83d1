namespace ObraRo
{
    partial class frmCredentials
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.MainMenu mnuCredentials;
        private System.Windows.Forms.MenuItem mnuSave;
        private System.Windows.Forms.MenuItem mnuCancel;
        private System.Windows.Forms.Label lblUsername;
        private System.Windows.Forms.TextBox txtUsername;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            mnuCredentials = new System.Windows.Forms.MainMenu();
            mnuSave = new System.Windows.Forms.MenuItem();
            mnuCancel = new System.Windows.Forms.MenuItem();
            lblUsername = new System.Windows.Forms.Label();
            txtUsername = new System.Windows.Forms.TextBox();
            lblPassword = new System.Windows.Forms.Label();
            txtPassword = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // mnuCredentials
            mnuCredentials.MenuItems.Add(mnuSave);
            mnuCredentials.MenuItems.Add(mnuCancel);
            // mnuSave
            mnuSave.Text = "Save";
            mnuSave.Click += new System.EventHandler(this.mnuSave_Click);
            // mnuCancel
            mnuCancel.Text = "Cancel";
            mnuCancel.Click += new System.EventHandler(this.mnuCancel_Click);
            // lblUsername
            lblUsername.Location = new System.Drawing.Point(3, 3);
            lblUsername.Name = "lblUsername";
            lblUsername.Size = new System.Drawing.Size(163, 18);
            lblUsername.Text = "Username:";
            // txtUsername
            txtUsername.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            txtUsername.Location = new System.Drawing.Point(3, 20);
            txtUsername.Name = "txtUsername";
            txtUsername.Size = new System.Drawing.Size(163, 22);
            txtUsername.TabIndex = 1;
            // lblPassword
            lblPassword.Location = new System.Drawing.Point(3, 49);
            lblPassword.Name = "lblPassword";
            lblPassword.Size = new System.Drawing.Size(163, 18);
            lblPassword.Text = "Password:";
            // txtPassword
            txtPassword.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            txtPassword.Location = new System.Drawing.Point(3, 66);
            txtPassword.Name = "txtPassword";
            txtPassword.PasswordChar = '*';
            txtPassword.Size = new System.Drawing.Size(163, 22);
            txtPassword.TabIndex = 2;
            // frmCredentials
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(169, 180);
            this.Controls.Add(txtPassword);
            this.Controls.Add(lblPassword);
            this.Controls.Add(txtUsername);
            this.Controls.Add(lblUsername);
            Menu = mnuCredentials;
            this.Name = "frmCredentials";
            this.Text = "GMobileSync Credentials";
            Load += new System.EventHandler(this.frmCredentials_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
