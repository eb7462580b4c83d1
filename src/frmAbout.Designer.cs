namespace ObraRo
{
    partial class frmAbout
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.MainMenu mnuAbout;
        private System.Windows.Forms.MenuItem mnuOK;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Label lblVersion;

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
            mnuAbout = new System.Windows.Forms.MainMenu();
            mnuOK = new System.Windows.Forms.MenuItem();
            lblName = new System.Windows.Forms.Label();
            lblVersion = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // mnuAbout
            mnuAbout.MenuItems.Add(mnuOK);
            // mnuOK
            mnuOK.Text = "OK";
            mnuOK.Click += new System.EventHandler(this.mnuOK_Click);
            // lblName
            lblName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold);
            lblName.ForeColor = System.Drawing.Color.SteelBlue;
            lblName.Location = new System.Drawing.Point(3, 17);
            lblName.Name = "lblName";
            lblName.Size = new System.Drawing.Size(170, 35);
            lblName.Text = "GMobileSync";
            lblName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // lblVersion
            lblVersion.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            lblVersion.Location = new System.Drawing.Point(3, 55);
            lblVersion.Name = "lblVersion";
            lblVersion.Size = new System.Drawing.Size(170, 20);
            lblVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // frmAbout
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Controls.Add(lblVersion);
            this.Controls.Add(lblName);
            Menu = mnuAbout;
            this.Name = "frmAbout";
            this.Text = "About GMobileSync";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
