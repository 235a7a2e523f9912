namespace FacebookLive
{
    partial class FacebookLiveProps
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            btnManageScheduledLiveVideos.Click -= btnManageScheduledLiveVideos_Click;
            pictureBox1.Image = null;
            StreamAuth = null;
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlAuthorize = new System.Windows.Forms.Panel();
            this.lblAuthorize = new System.Windows.Forms.Label();
            this.lblLiveVideoPostOn = new System.Windows.Forms.Label();
            this.lblLiveVideoPostTo = new System.Windows.Forms.Label();
            this.cboLiveVideoPostOn = new System.Windows.Forms.ComboBox();
            this.pbExtra = new System.Windows.Forms.PictureBox();
            this.btnManageScheduledLiveVideos = new System.Windows.Forms.Button();
            this.grpChannelCustom.SuspendLayout();
            this.grpChannel.SuspendLayout();
            this.grpVideoEncoding.SuspendLayout();
            this.grpAudioEncoding.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pnlBwTest.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate)).BeginInit();
            this.pnlNConfigure.SuspendLayout();
            this.pnlNExtra.SuspendLayout();
            this.pnlNBuffer.SuspendLayout();
            this.pnlNResolution.SuspendLayout();
            this.pnlNPreset.SuspendLayout();
            this.pnlNMaxKeyint.SuspendLayout();
            this.pnlNQuality.SuspendLayout();
            this.pnlStrictCBR.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate2)).BeginInit();
            this.flpStreamDelay.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numStreamDelay)).BeginInit();
            this.pnlNFPS.SuspendLayout();
            this.grpNetworkConnection.SuspendLayout();
            this.pnlAuthorize.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbExtra)).BeginInit();
            this.SuspendLayout();
            // 
            // grpChannelCustom
            // 
            this.grpChannelCustom.Location = new System.Drawing.Point(71, 12);
            this.grpChannelCustom.Margin = new System.Windows.Forms.Padding(4);
            this.grpChannelCustom.Padding = new System.Windows.Forms.Padding(4);
            this.grpChannelCustom.Size = new System.Drawing.Size(601, 151);
            // 
            // cboFlashUserAgent2
            // 
            this.cboFlashUserAgent2.Margin = new System.Windows.Forms.Padding(2);
            // 
            // txtLink
            // 
            this.txtLink.Margin = new System.Windows.Forms.Padding(5);
            this.txtLink.Size = new System.Drawing.Size(523, 20);
            // 
            // txtDescription
            // 
            this.txtDescription.Visible = false;
            // 
            // txtStreamName
            // 
            this.txtStreamName.Margin = new System.Windows.Forms.Padding(5);
            this.txtStreamName.Size = new System.Drawing.Size(368, 20);
            // 
            // txtRtmpUrl
            // 
            this.txtRtmpUrl.Margin = new System.Windows.Forms.Padding(5);
            this.txtRtmpUrl.Size = new System.Drawing.Size(523, 20);
            // 
            // lblIngest
            // 
            this.lblIngest.Location = new System.Drawing.Point(7, -18);
            this.lblIngest.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblIngest.Visible = false;
            // 
            // cboIngest
            // 
            this.cboIngest.Location = new System.Drawing.Point(0, 0);
            this.cboIngest.Margin = new System.Windows.Forms.Padding(4);
            this.cboIngest.Size = new System.Drawing.Size(0, 21);
            // 
            // grpChannel
            // 
            this.grpChannel.Controls.Add(this.btnManageScheduledLiveVideos);
            this.grpChannel.Controls.Add(this.cboLiveVideoPostOn);
            this.grpChannel.Controls.Add(this.lblLiveVideoPostOn);
            this.grpChannel.Controls.Add(this.pnlAuthorize);
            this.grpChannel.Controls.Add(this.txtDescription);
            this.grpChannel.Controls.Add(this.lblLiveVideoPostTo);
            this.grpChannel.Margin = new System.Windows.Forms.Padding(5);
            this.grpChannel.Padding = new System.Windows.Forms.Padding(5);
            this.grpChannel.Size = new System.Drawing.Size(519, 123);
            this.grpChannel.Controls.SetChildIndex(this.lblLiveVideoPostTo, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtDescription, 0);
            this.grpChannel.Controls.SetChildIndex(this.pnlAuthorize, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLiveVideoPostOn, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboLiveVideoPostOn, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtPassword, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLiveUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLivePassword, 0);
            this.grpChannel.Controls.SetChildIndex(this.pnlBwTest, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.btnManageScheduledLiveVideos, 0);
            // 
            // chkRecordStream
            // 
            this.chkRecordStream.Location = new System.Drawing.Point(71, 329);
            this.chkRecordStream.Margin = new System.Windows.Forms.Padding(5);
            this.chkRecordStream.TabIndex = 23;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(517, 402);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(5);
            this.btnCancel.TabIndex = 28;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(436, 402);
            this.btnOK.Margin = new System.Windows.Forms.Padding(5);
            this.btnOK.TabIndex = 27;
            // 
            // lblStreamChannel
            // 
            this.lblStreamChannel.Location = new System.Drawing.Point(0, 0);
            this.lblStreamChannel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblStreamChannel.Size = new System.Drawing.Size(62, 19);
            this.lblStreamChannel.TabIndex = 3;
            this.lblStreamChannel.Text = "";
            this.lblStreamChannel.Visible = false;
            // 
            // txtUsername
            // 
            this.txtUsername.Enabled = false;
            this.txtUsername.Location = new System.Drawing.Point(71, 20);
            this.txtUsername.Margin = new System.Windows.Forms.Padding(5);
            this.txtUsername.ReadOnly = true;
            this.txtUsername.Size = new System.Drawing.Size(350, 21);
            // 
            // lblLiveUsername
            // 
            this.lblLiveUsername.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLiveUsername.Size = new System.Drawing.Size(66, 21);
            this.lblLiveUsername.Text = "Username";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(71, 267);
            this.txtPassword.Margin = new System.Windows.Forms.Padding(5);
            this.txtPassword.Size = new System.Drawing.Size(561, 20);
            this.txtPassword.Visible = false;
            // 
            // lblLivePassword
            // 
            this.lblLivePassword.Location = new System.Drawing.Point(7, 268);
            this.lblLivePassword.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLivePassword.Visible = false;
            // 
            // cboStreamChannel
            // 
            this.cboStreamChannel.FormattingEnabled = true;
            this.cboStreamChannel.Location = new System.Drawing.Point(71, 66);
            this.cboStreamChannel.Size = new System.Drawing.Size(350, 21);
            this.cboStreamChannel.TabIndex = 6;
            this.cboStreamChannel.SelectedIndexChanged += new System.EventHandler(this.cboStreamChannel_SelectedIndexChanged);
            // 
            // grpVideoEncoding
            // 
            this.grpVideoEncoding.Controls.Add(this.pbExtra);
            this.grpVideoEncoding.Location = new System.Drawing.Point(71, 141);
            this.grpVideoEncoding.Margin = new System.Windows.Forms.Padding(5);
            this.grpVideoEncoding.Padding = new System.Windows.Forms.Padding(5);
            this.grpVideoEncoding.TabIndex = 1;
            this.grpVideoEncoding.Controls.SetChildIndex(this.cboCodec1, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.lblNCodec, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.lblNMaxBitrate, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.numMaxBitrate, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.lblQMode, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.cboMode, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.txtnumBitrate, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pnlStrictCBR, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pnlNQuality, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pnlNMaxKeyint, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pnlNPreset, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pnlNResolution, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pnlNBuffer, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pnlNExtra, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pnlNConfigure, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.lblVideoEncoding, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.numMaxBitrate2, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pnlNFPS, 0);
            this.grpVideoEncoding.Controls.SetChildIndex(this.pbExtra, 0);
            // 
            // grpAudioEncoding
            // 
            this.grpAudioEncoding.Location = new System.Drawing.Point(71, 223);
            this.grpAudioEncoding.Margin = new System.Windows.Forms.Padding(5);
            this.grpAudioEncoding.Padding = new System.Windows.Forms.Padding(5);
            this.grpAudioEncoding.TabIndex = 2;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::FacebookLive.Properties.Resources.fblive_128_1;
            this.pictureBox1.Location = new System.Drawing.Point(3, 9);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBox1.Size = new System.Drawing.Size(62, 65);
            // 
            // lnkSignUpHere
            // 
            this.lnkSignUpHere.LinkArea = new System.Windows.Forms.LinkArea(0, 34);
            this.lnkSignUpHere.Location = new System.Drawing.Point(71, 375);
            this.lnkSignUpHere.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lnkSignUpHere.Size = new System.Drawing.Size(186, 13);
            this.lnkSignUpHere.TabIndex = 25;
            this.lnkSignUpHere.Tag = "https://www.facebook.com/";
            this.lnkSignUpHere.Text = "No Facebook account? Sign up here.";
            // 
            // pnlBwTest
            // 
            this.pnlBwTest.Location = new System.Drawing.Point(424, 66);
            this.pnlBwTest.Size = new System.Drawing.Size(90, 21);
            this.pnlBwTest.TabIndex = 6;
            // 
            // lblTestBW
            // 
            this.lblTestBW.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTestBW.Size = new System.Drawing.Size(90, 21);
            this.lblTestBW.TabIndex = 7;
            // 
            // txtnumBitrate
            // 
            this.txtnumBitrate.Margin = new System.Windows.Forms.Padding(4);
            // 
            // cboMode
            // 
            this.cboMode.Margin = new System.Windows.Forms.Padding(2);
            this.cboMode.TabIndex = 14;
            // 
            // lblQMode
            // 
            this.lblQMode.TabIndex = 13;
            // 
            // lblNMaxBitrate
            // 
            this.lblNMaxBitrate.TabIndex = 11;
            // 
            // lblNCodec
            // 
            this.lblNCodec.TabIndex = 9;
            // 
            // cboAudioCodec
            // 
            this.cboAudioCodec.Margin = new System.Windows.Forms.Padding(2);
            this.cboAudioCodec.TabIndex = 16;
            // 
            // lblNACodec
            // 
            this.lblNACodec.TabIndex = 15;
            // 
            // cboAudioBitrate
            // 
            this.cboAudioBitrate.Margin = new System.Windows.Forms.Padding(2);
            this.cboAudioBitrate.TabIndex = 18;
            // 
            // cboAudioFormat
            // 
            this.cboAudioFormat.Margin = new System.Windows.Forms.Padding(2);
            this.cboAudioFormat.TabIndex = 20;
            // 
            // lblNAudioBitrate
            // 
            this.lblNAudioBitrate.TabIndex = 17;
            // 
            // lblNAudioFormat
            // 
            this.lblNAudioFormat.TabIndex = 19;
            // 
            // pnlMainBorder
            // 
            this.pnlMainBorder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlMainBorder.Margin = new System.Windows.Forms.Padding(5);
            this.pnlMainBorder.Size = new System.Drawing.Size(525, 314);
            // 
            // numMaxBitrate
            // 
            this.numMaxBitrate.Margin = new System.Windows.Forms.Padding(5);
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(474, 329);
            this.lblVersion.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            // 
            // numMaxBitrate2
            // 
            this.numMaxBitrate2.Margin = new System.Windows.Forms.Padding(5);
            this.numMaxBitrate2.TabIndex = 12;
            // 
            // cboCodec1
            // 
            this.cboCodec1.Margin = new System.Windows.Forms.Padding(2);
            this.cboCodec1.TabIndex = 10;
            // 
            // flpStreamDelay
            // 
            this.flpStreamDelay.Location = new System.Drawing.Point(68, 347);
            this.flpStreamDelay.Margin = new System.Windows.Forms.Padding(5);
            this.flpStreamDelay.TabIndex = 24;
            // 
            // grpNetworkConnection
            // 
            this.grpNetworkConnection.Location = new System.Drawing.Point(71, 275);
            this.grpNetworkConnection.Margin = new System.Windows.Forms.Padding(5);
            this.grpNetworkConnection.Padding = new System.Windows.Forms.Padding(5);
            this.grpNetworkConnection.TabIndex = 3;
            // 
            // cboAdapter
            // 
            this.cboAdapter.Margin = new System.Windows.Forms.Padding(2);
            this.cboAdapter.TabIndex = 22;
            // 
            // lblAdapter
            // 
            this.lblAdapter.TabIndex = 21;
            // 
            // btnDeleteChannel
            // 
            this.btnDeleteChannel.Location = new System.Drawing.Point(70, 402);
            this.btnDeleteChannel.Margin = new System.Windows.Forms.Padding(2);
            this.btnDeleteChannel.TabIndex = 26;
            // 
            // pnlAuthorize
            // 
            this.pnlAuthorize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlAuthorize.BackColor = System.Drawing.Color.Transparent;
            this.pnlAuthorize.Controls.Add(this.lblAuthorize);
            this.pnlAuthorize.Location = new System.Drawing.Point(424, 19);
            this.pnlAuthorize.Margin = new System.Windows.Forms.Padding(0);
            this.pnlAuthorize.Name = "pnlAuthorize";
            this.pnlAuthorize.Size = new System.Drawing.Size(91, 21);
            this.pnlAuthorize.TabIndex = 49;
            // 
            // lblAuthorize
            // 
            this.lblAuthorize.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblAuthorize.ForeColor = System.Drawing.Color.White;
            this.lblAuthorize.Location = new System.Drawing.Point(0, 0);
            this.lblAuthorize.Name = "lblAuthorize";
            this.lblAuthorize.Size = new System.Drawing.Size(91, 21);
            this.lblAuthorize.TabIndex = 2;
            this.lblAuthorize.Text = "Authorize";
            this.lblAuthorize.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblLiveVideoPostOn
            // 
            this.lblLiveVideoPostOn.BackColor = System.Drawing.Color.Black;
            this.lblLiveVideoPostOn.ForeColor = System.Drawing.Color.White;
            this.lblLiveVideoPostOn.Location = new System.Drawing.Point(5, 42);
            this.lblLiveVideoPostOn.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLiveVideoPostOn.Name = "lblLiveVideoPostOn";
            this.lblLiveVideoPostOn.Size = new System.Drawing.Size(66, 21);
            this.lblLiveVideoPostOn.TabIndex = 3;
            this.lblLiveVideoPostOn.Text = "Post On";
            this.lblLiveVideoPostOn.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblLiveVideoPostTo
            // 
            this.lblLiveVideoPostTo.BackColor = System.Drawing.Color.Black;
            this.lblLiveVideoPostTo.ForeColor = System.Drawing.Color.White;
            this.lblLiveVideoPostTo.Location = new System.Drawing.Point(5, 66);
            this.lblLiveVideoPostTo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLiveVideoPostTo.Name = "lblLiveVideoPostTo";
            this.lblLiveVideoPostTo.Size = new System.Drawing.Size(66, 21);
            this.lblLiveVideoPostTo.TabIndex = 5;
            this.lblLiveVideoPostTo.Text = "Post As";
            this.lblLiveVideoPostTo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboLiveVideoPostOn
            // 
            this.cboLiveVideoPostOn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboLiveVideoPostOn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboLiveVideoPostOn.FormattingEnabled = true;
            this.cboLiveVideoPostOn.Location = new System.Drawing.Point(71, 43);
            this.cboLiveVideoPostOn.Name = "cboLiveVideoPostOn";
            this.cboLiveVideoPostOn.Size = new System.Drawing.Size(443, 21);
            this.cboLiveVideoPostOn.TabIndex = 4;
            this.cboLiveVideoPostOn.SelectedIndexChanged += new System.EventHandler(this.cboLiveVideoPostOn_SelectedIndexChanged);
            // 
            // pbExtra
            // 
            this.pbExtra.Image = global::FacebookLive.Properties.Resources.icon_questionmark;
            this.pbExtra.Location = new System.Drawing.Point(89, 2);
            this.pbExtra.Name = "pbExtra";
            this.pbExtra.Size = new System.Drawing.Size(12, 12);
            this.pbExtra.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbExtra.TabIndex = 78;
            this.pbExtra.TabStop = false;
            this.pbExtra.MouseEnter += new System.EventHandler(this.pbExtra_MouseEnter);
            this.pbExtra.MouseLeave += new System.EventHandler(this.pbExtra_MouseLeave);
            this.pbExtra.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pbExtra_MouseMove);
            // 
            // btnManageScheduledLiveVideos
            // 
            this.btnManageScheduledLiveVideos.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnManageScheduledLiveVideos.ForeColor = System.Drawing.Color.White;
            this.btnManageScheduledLiveVideos.Location = new System.Drawing.Point(3, 93);
            this.btnManageScheduledLiveVideos.Name = "btnManageScheduledLiveVideos";
            this.btnManageScheduledLiveVideos.Size = new System.Drawing.Size(183, 23);
            this.btnManageScheduledLiveVideos.TabIndex = 7;
            this.btnManageScheduledLiveVideos.Text = "Manage scheduled live videos";
            this.btnManageScheduledLiveVideos.UseVisualStyleBackColor = false;
            this.btnManageScheduledLiveVideos.Click += new System.EventHandler(this.btnManageScheduledLiveVideos_Click);
            // 
            // FacebookLiveProps
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 434);
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "FacebookLiveProps";
            this.RequiresLogin = true;
            this.SelectFlashUserAgent = false;
            this.SignUpLinkText = "No Facebook account? Sign up here.";
            this.SignUpLinkUrl = "https://www.facebook.com/";
            this.Text = "Facebook Live Properties";
            this.grpChannelCustom.ResumeLayout(false);
            this.grpChannelCustom.PerformLayout();
            this.grpChannel.ResumeLayout(false);
            this.grpChannel.PerformLayout();
            this.grpVideoEncoding.ResumeLayout(false);
            this.grpVideoEncoding.PerformLayout();
            this.grpAudioEncoding.ResumeLayout(false);
            this.grpAudioEncoding.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pnlBwTest.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate)).EndInit();
            this.pnlNConfigure.ResumeLayout(false);
            this.pnlNExtra.ResumeLayout(false);
            this.pnlNExtra.PerformLayout();
            this.pnlNBuffer.ResumeLayout(false);
            this.pnlNBuffer.PerformLayout();
            this.pnlNResolution.ResumeLayout(false);
            this.pnlNResolution.PerformLayout();
            this.pnlNPreset.ResumeLayout(false);
            this.pnlNPreset.PerformLayout();
            this.pnlNMaxKeyint.ResumeLayout(false);
            this.pnlNMaxKeyint.PerformLayout();
            this.pnlNQuality.ResumeLayout(false);
            this.pnlNQuality.PerformLayout();
            this.pnlStrictCBR.ResumeLayout(false);
            this.pnlStrictCBR.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate2)).EndInit();
            this.flpStreamDelay.ResumeLayout(false);
            this.flpStreamDelay.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numStreamDelay)).EndInit();
            this.pnlNFPS.ResumeLayout(false);
            this.pnlNFPS.PerformLayout();
            this.grpNetworkConnection.ResumeLayout(false);
            this.grpNetworkConnection.PerformLayout();
            this.pnlAuthorize.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbExtra)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected System.Windows.Forms.Panel pnlAuthorize;
        protected System.Windows.Forms.Label lblAuthorize;
        protected System.Windows.Forms.Label lblLiveVideoPostOn;
        protected System.Windows.Forms.Label lblLiveVideoPostTo;
        private System.Windows.Forms.ComboBox cboLiveVideoPostOn;
        private System.Windows.Forms.PictureBox pbExtra;
        private System.Windows.Forms.Button btnManageScheduledLiveVideos;
    }
}
