namespace YouTubeLive
{
    partial class frmYouTubeLive
    {
        private System.Windows.Forms.Button btnAuthorize;
        private XSplit.ControlLibrary.BorderlessTextField txtTitle;
        private System.Windows.Forms.Label lblTags;
        private XSplit.ControlLibrary.BorderlessTextField txtTags;
        private System.Windows.Forms.Label lblCategory;
        private System.Windows.Forms.ComboBox cboCategory;
        private System.Windows.Forms.Label lblPrivacy;
        private System.Windows.Forms.ComboBox cboPrivacy;
        private System.Windows.Forms.CheckBox chkBackupServer;
        private System.Windows.Forms.CheckBox chkAdhoc;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnAuthorize = new System.Windows.Forms.Button();
            this.txtTitle = new XSplit.ControlLibrary.BorderlessTextField();
            this.lblTags = new System.Windows.Forms.Label();
            this.txtTags = new XSplit.ControlLibrary.BorderlessTextField();
            this.lblCategory = new System.Windows.Forms.Label();
            this.cboCategory = new System.Windows.Forms.ComboBox();
            this.lblPrivacy = new System.Windows.Forms.Label();
            this.cboPrivacy = new System.Windows.Forms.ComboBox();
            this.chkBackupServer = new System.Windows.Forms.CheckBox();
            this.chkAdhoc = new System.Windows.Forms.CheckBox();
            this.grpChannel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // grpChannel
            // 
            this.grpChannel.Controls.Add(this.btnAuthorize);
            this.grpChannel.Controls.Add(this.txtTitle);
            this.grpChannel.Controls.Add(this.lblDescription);
            this.grpChannel.Controls.Add(this.txtDescription);
            this.grpChannel.Controls.Add(this.lblTags);
            this.grpChannel.Controls.Add(this.txtTags);
            this.grpChannel.Controls.Add(this.lblCategory);
            this.grpChannel.Controls.Add(this.cboCategory);
            this.grpChannel.Controls.Add(this.lblPrivacy);
            this.grpChannel.Controls.Add(this.cboPrivacy);
            this.grpChannel.Controls.Add(this.chkBackupServer);
            this.grpChannel.Controls.Add(this.chkAdhoc);
            this.grpChannel.Size = new System.Drawing.Size(692, 196);
            this.grpChannel.Text = "YouTube Live";
            // 
            // grpChannel.lblLiveUsername
            // 
            this.lblLiveUsername.Text = "Account:";
            // 
            // grpChannel.txtUsername
            // 
            this.txtUsername.ReadOnly = true;
            // 
            // btnAuthorize
            // 
            this.btnAuthorize.Location = new System.Drawing.Point(564, 24);
            this.btnAuthorize.Name = "btnAuthorize";
            this.btnAuthorize.Size = new System.Drawing.Size(123, 25);
            this.btnAuthorize.TabIndex = 0;
            this.btnAuthorize.Text = "Sign in";
            this.btnAuthorize.Click += new System.EventHandler(this.btnAuthorize_Click);
            // 
            // grpChannel.lblChannel, lblLivePassword, txtPassword, cboStreamChannel, lblIngest, cboIngest, pnlBwTest
            // 
            this.lblChannel.Visible = false;
            this.lblLivePassword.Visible = false;
            this.txtPassword.Visible = false;
            this.cboStreamChannel.Visible = false;
            this.lblIngest.Visible = false;
            this.cboIngest.Visible = false;
            this.pnlBwTest.Visible = false;
            // 
            // grpChannel.lblStreamChannel
            // 
            this.lblStreamChannel.Location = new System.Drawing.Point(9, 53);
            this.lblStreamChannel.Text = "Title:";
            // 
            // txtTitle
            // 
            this.txtTitle.Location = new System.Drawing.Point(108, 53);
            this.txtTitle.Name = "txtTitle";
            this.txtTitle.Size = new System.Drawing.Size(579, 25);
            this.txtTitle.TabIndex = 1;
            // 
            // grpChannel.lblDescription
            // 
            this.lblDescription.Location = new System.Drawing.Point(9, 82);
            // 
            // grpChannel.txtDescription
            // 
            this.txtDescription.Location = new System.Drawing.Point(108, 82);
            this.txtDescription.Size = new System.Drawing.Size(579, 25);
            this.txtDescription.TabIndex = 2;
            // 
            // lblTags
            // 
            this.lblTags.Location = new System.Drawing.Point(9, 111);
            this.lblTags.Name = "lblTags";
            this.lblTags.Size = new System.Drawing.Size(99, 26);
            this.lblTags.Text = "Tags:";
            this.lblTags.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtTags
            // 
            this.txtTags.Location = new System.Drawing.Point(108, 111);
            this.txtTags.Name = "txtTags";
            this.txtTags.Size = new System.Drawing.Size(579, 25);
            this.txtTags.TabIndex = 3;
            // 
            // lblCategory
            // 
            this.lblCategory.Location = new System.Drawing.Point(9, 140);
            this.lblCategory.Name = "lblCategory";
            this.lblCategory.Size = new System.Drawing.Size(99, 26);
            this.lblCategory.Text = "Category:";
            this.lblCategory.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboCategory
            // 
            this.cboCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCategory.Location = new System.Drawing.Point(108, 140);
            this.cboCategory.Name = "cboCategory";
            this.cboCategory.Size = new System.Drawing.Size(240, 24);
            this.cboCategory.TabIndex = 4;
            // 
            // lblPrivacy
            // 
            this.lblPrivacy.Location = new System.Drawing.Point(360, 140);
            this.lblPrivacy.Name = "lblPrivacy";
            this.lblPrivacy.Size = new System.Drawing.Size(84, 26);
            this.lblPrivacy.Text = "Privacy:";
            this.lblPrivacy.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboPrivacy
            // 
            this.cboPrivacy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboPrivacy.Location = new System.Drawing.Point(447, 140);
            this.cboPrivacy.Name = "cboPrivacy";
            this.cboPrivacy.Size = new System.Drawing.Size(240, 24);
            this.cboPrivacy.TabIndex = 5;
            // 
            // chkBackupServer
            // 
            this.chkBackupServer.Location = new System.Drawing.Point(108, 167);
            this.chkBackupServer.Name = "chkBackupServer";
            this.chkBackupServer.Size = new System.Drawing.Size(240, 24);
            this.chkBackupServer.TabIndex = 6;
            this.chkBackupServer.Text = "Use the backup server";
            // 
            // chkAdhoc
            // 
            this.chkAdhoc.Location = new System.Drawing.Point(360, 167);
            this.chkAdhoc.Name = "chkAdhoc";
            this.chkAdhoc.Size = new System.Drawing.Size(327, 24);
            this.chkAdhoc.TabIndex = 7;
            this.chkAdhoc.Text = "Start without the event dialog";
            // 
            // grpVideoEncoding, grpAudioEncoding, grpNetworkConnection, pnlMainBorder
            // 
            this.grpVideoEncoding.Location = new System.Drawing.Point(95, 217);
            this.grpAudioEncoding.Location = new System.Drawing.Point(95, 307);
            this.grpNetworkConnection.Location = new System.Drawing.Point(95, 367);
            this.pnlMainBorder.Size = new System.Drawing.Size(700, 418);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::YouTubeLive.Properties.Resources.Vert_Youtube;
            // 
            // chkRecordStream, lblVersion, flpStreamDelay, lnkSignUpHere, btnDeleteChannel, btnOK, btnCancel
            // 
            this.chkRecordStream.Location = new System.Drawing.Point(91, 437);
            this.lblVersion.Location = new System.Drawing.Point(637, 437);
            this.flpStreamDelay.Location = new System.Drawing.Point(87, 461);
            this.lnkSignUpHere.Location = new System.Drawing.Point(93, 494);
            this.btnDeleteChannel.Location = new System.Drawing.Point(93, 528);
            this.btnOK.Location = new System.Drawing.Point(579, 528);
            this.btnCancel.Location = new System.Drawing.Point(687, 528);
            // 
            // frmYouTubeLive
            // 
            this.ClientSize = new System.Drawing.Size(803, 570);
            this.FetchChannelsOnUsernameInput = false;
            this.Name = "frmYouTubeLive";
            this.RequiresLogin = false;
            this.SignUpLinkText = "No YouTube channel yet? Create one.";
            this.SignUpLinkUrl = "https://www.youtube.com/create_channel";
            this.Text = "YouTube Live Properties";
            this.grpChannel.ResumeLayout(false);
            this.grpChannel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
