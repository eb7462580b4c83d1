namespace ObraRo
{
    partial class frmSettings
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.MainMenu mnuSettings;
        private System.Windows.Forms.MenuItem mnuSave;
        private System.Windows.Forms.MenuItem mnuCancel;
        private System.Windows.Forms.Label lblSyncPreviousDays;
        private System.Windows.Forms.ComboBox cboSyncPreviousDays;
        private System.Windows.Forms.Label lblSyncFutureDays;
        private System.Windows.Forms.ComboBox cboSyncFutureDays;
        private System.Windows.Forms.CheckBox chkExitOnComplete;
        private System.Windows.Forms.Label lblTimezone;
        private System.Windows.Forms.ComboBox cboTimezone;

        private System.Windows.Forms.CheckBox cbUseProxy;
        private System.Windows.Forms.Label lblProxyServer;
        private System.Windows.Forms.Label lblProxyPort;
        private System.Windows.Forms.TextBox txtProxyServer;
        private System.Windows.Forms.TextBox txtProxyPort;
        private System.Windows.Forms.CheckBox chkByassNetworkTest;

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
            System.ComponentModel.ComponentResourceManager resources =
				                    new System.ComponentModel.ComponentResourceManager(typeof(frmSettings));
            mnuSettings = new System.Windows.Forms.MainMenu();
            mnuSave = new System.Windows.Forms.MenuItem();
            mnuCancel = new System.Windows.Forms.MenuItem();
            lblSyncPreviousDays = new System.Windows.Forms.Label();
            cboSyncPreviousDays = new System.Windows.Forms.ComboBox();
            lblSyncFutureDays = new System.Windows.Forms.Label();
            cboSyncFutureDays = new System.Windows.Forms.ComboBox();
            chkExitOnComplete = new System.Windows.Forms.CheckBox();
            lblTimezone = new System.Windows.Forms.Label();
            cboTimezone = new System.Windows.Forms.ComboBox();
            cbUseProxy = new System.Windows.Forms.CheckBox();
            lblProxyServer = new System.Windows.Forms.Label();
            lblProxyPort = new System.Windows.Forms.Label();
            txtProxyServer = new System.Windows.Forms.TextBox();
            txtProxyPort = new System.Windows.Forms.TextBox();
            chkByassNetworkTest = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // mnuSettings
            mnuSettings.MenuItems.Add(mnuSave);
            mnuSettings.MenuItems.Add(mnuCancel);
            // mnuSave
            mnuSave.Text = "Save";
            mnuSave.Click += new System.EventHandler(this.mnuSave_Click);
            // mnuCancel
            mnuCancel.Text = "Cancel";
            mnuCancel.Click += new System.EventHandler(this.mnuCancel_Click);
            // lblSyncPreviousDays
            lblSyncPreviousDays.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            lblSyncPreviousDays.Location = new System.Drawing.Point(3, 49);
            lblSyncPreviousDays.Name = "lblSyncPreviousDays";
            lblSyncPreviousDays.Size = new System.Drawing.Size(117, 18);
            lblSyncPreviousDays.Text = "Sync Previous Days:";
            // cboSyncPreviousDays
            cboSyncPreviousDays.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            cboSyncPreviousDays.Location = new System.Drawing.Point(116, 45);
            cboSyncPreviousDays.Name = "cboSyncPreviousDays";
            cboSyncPreviousDays.Size = new System.Drawing.Size(50, 22);
            cboSyncPreviousDays.TabIndex = 2;
            // lblSyncFutureDays
            lblSyncFutureDays.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            lblSyncFutureDays.Location = new System.Drawing.Point(3, 74);
            lblSyncFutureDays.Name = "lblSyncFutureDays";
            lblSyncFutureDays.Size = new System.Drawing.Size(117, 18);
            lblSyncFutureDays.Text = "Sync Future Days:";
            // cboSyncFutureDays
            cboSyncFutureDays.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            cboSyncFutureDays.Location = new System.Drawing.Point(116, 70);
            cboSyncFutureDays.Name = "cboSyncFutureDays";
            cboSyncFutureDays.Size = new System.Drawing.Size(50, 22);
            cboSyncFutureDays.TabIndex = 3;
            // chkExitOnComplete
            chkExitOnComplete.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            chkExitOnComplete.Location = new System.Drawing.Point(3, 98);
            chkExitOnComplete.Name = "chkExitOnComplete";
            chkExitOnComplete.Size = new System.Drawing.Size(163, 22);
            chkExitOnComplete.TabIndex = 4;
            chkExitOnComplete.Text = "Exit on sync complete";
            // lblTimezone
            lblTimezone.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            lblTimezone.Location = new System.Drawing.Point(3, 3);
            lblTimezone.Name = "lblTimezone";
            lblTimezone.Size = new System.Drawing.Size(163, 18);
            lblTimezone.Text = "Timezone:";
            // cboTimezone
            cboTimezone.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            cboTimezone.Location = new System.Drawing.Point(3, 20);
            cboTimezone.Name = "cboTimezone";
            cboTimezone.Size = new System.Drawing.Size(163, 22);
            cboTimezone.TabIndex = 1;
            // cbUseProxy
            cbUseProxy.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            cbUseProxy.Location = new System.Drawing.Point(3, 142);
            cbUseProxy.Name = "cbUseProxy";
            cbUseProxy.Size = new System.Drawing.Size(173, 22);
            cbUseProxy.TabIndex = 8;
            cbUseProxy.Text = "Connect through Proxy Server";
            // lblProxyServer
            lblProxyServer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            lblProxyServer.Location = new System.Drawing.Point(3, 162);
            lblProxyServer.Name = "lblProxyServer";
            lblProxyServer.Size = new System.Drawing.Size(74, 18);
            lblProxyServer.Text = "Proxy Server:";
            // lblProxyPort
            lblProxyPort.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            lblProxyPort.Location = new System.Drawing.Point(116, 162);
            lblProxyPort.Name = "lblProxyPort";
            lblProxyPort.Size = new System.Drawing.Size(39, 18);
            lblProxyPort.Text = "Port:";
            // txtProxyServer
            txtProxyServer.Location = new System.Drawing.Point(3, 183);
            txtProxyServer.Name = "txtProxyServer";
            txtProxyServer.Size = new System.Drawing.Size(100, 22);
            txtProxyServer.TabIndex = 13;
            // txtProxyPort
            txtProxyPort.Location = new System.Drawing.Point(116, 183);
            txtProxyPort.Name = "txtProxyPort";
            txtProxyPort.Size = new System.Drawing.Size(50, 22);
            txtProxyPort.TabIndex = 14;
            // chkByassNetworkTest
            chkByassNetworkTest.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            chkByassNetworkTest.Location = new System.Drawing.Point(3, 120);
            chkByassNetworkTest.Name = "chkByassNetworkTest";
            chkByassNetworkTest.Size = new System.Drawing.Size(163, 22);
            chkByassNetworkTest.TabIndex = 4;
            chkByassNetworkTest.Text = "Bypass network test";
            // frmSettings
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(169, 180);
            this.Controls.Add(txtProxyPort);
            this.Controls.Add(txtProxyServer);
            this.Controls.Add(lblProxyPort);
            this.Controls.Add(lblProxyServer);
            this.Controls.Add(cbUseProxy);
            this.Controls.Add(cboTimezone);
            this.Controls.Add(lblTimezone);
            this.Controls.Add(chkByassNetworkTest);
            this.Controls.Add(chkExitOnComplete);
            this.Controls.Add(cboSyncFutureDays);
            this.Controls.Add(lblSyncFutureDays);
            this.Controls.Add(cboSyncPreviousDays);
            this.Controls.Add(lblSyncPreviousDays);
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            Menu = mnuSettings;
            this.Name = "frmSettings";
            this.Text = "GMobileSync Settings";
            Load += new System.EventHandler(this.frmSettings_Load);
            this.ResumeLayout(false);
        }

        #endregion				
    }

}
