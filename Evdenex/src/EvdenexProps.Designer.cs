using Evdenex.Properties;

namespace Evdenex
{
    partial class EvdenexProps
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.lblStaticKey = new System.Windows.Forms.Label();
            this.pbAuthHelp = new System.Windows.Forms.PictureBox();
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
            ((System.ComponentModel.ISupportInitialize)(this.pbAuthHelp)).BeginInit();
            this.SuspendLayout();
            // 
            // grpChannelCustom
            // 
            this.grpChannelCustom.Location = new System.Drawing.Point(95, 14);
            this.grpChannelCustom.Margin = new System.Windows.Forms.Padding(5);
            this.grpChannelCustom.Padding = new System.Windows.Forms.Padding(5);
            this.cboFlashUserAgent2.Size = new System.Drawing.Size(376, 24);
            this.lblIngest.Visible = false;
            this.cboIngest.Margin = new System.Windows.Forms.Padding(5);
            this.cboIngest.Size = new System.Drawing.Size(465, 24);
            this.cboIngest.TabStop = false;
            this.cboIngest.Visible = false;
            // 
            // grpChannel
            // 
            this.grpChannel.Controls.Add(this.pbAuthHelp);
            this.grpChannel.Controls.Add(this.lblStaticKey);
            this.grpChannel.Location = new System.Drawing.Point(95, 20);
            this.grpChannel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpChannel.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpChannel.Size = new System.Drawing.Size(692, 52);
            this.grpChannel.Controls.SetChildIndex(this.pnlBwTest, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtPassword, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLiveUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLivePassword, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblStaticKey, 0);
            this.grpChannel.Controls.SetChildIndex(this.pbAuthHelp, 0);
            // 
            // chkRecordStream
            // 
            this.chkRecordStream.Location = new System.Drawing.Point(91, 300);
            this.chkRecordStream.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(687, 365);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(579, 365);
            this.btnOK.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // lblStreamChannel
            // 
            this.lblStreamChannel.Visible = false;
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new System.Drawing.Point(120, 23);
            this.txtUsername.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtUsername.Size = new System.Drawing.Size(439, 25);
            // 
            // txtPassword
            // 
            this.txtPassword.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtPassword.Size = new System.Drawing.Size(668, 25);
            this.txtPassword.TabStop = false;
            this.txtPassword.Visible = false;
            // 
            // lblLivePassword
            // 
            this.lblLivePassword.Visible = false;
            // 
            // cboStreamChannel
            // 
            this.cboStreamChannel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.cboStreamChannel.Size = new System.Drawing.Size(591, 24);
            this.cboStreamChannel.TabStop = false;
            this.cboStreamChannel.Visible = false;
            // 
            // grpVideoEncoding
            // 
            this.grpVideoEncoding.Location = new System.Drawing.Point(95, 79);
            this.grpVideoEncoding.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpVideoEncoding.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpVideoEncoding.Size = new System.Drawing.Size(692, 87);
            // 
            // grpAudioEncoding
            // 
            this.grpAudioEncoding.Location = new System.Drawing.Point(95, 171);
            this.grpAudioEncoding.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpAudioEncoding.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpAudioEncoding.Size = new System.Drawing.Size(692, 57);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::Evdenex.Properties.Resources.vert_evdenex;
            this.pictureBox1.Location = new System.Drawing.Point(3, 15);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(5);
            this.pictureBox1.Size = new System.Drawing.Size(84, 62);
            // 
            // lnkSignUpHere
            // 
            this.lnkSignUpHere.Location = new System.Drawing.Point(93, 650);
            this.lnkSignUpHere.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            // 
            // pnlBwTest
            // 
            this.pnlBwTest.Location = new System.Drawing.Point(565, 23);
            this.pnlBwTest.Size = new System.Drawing.Size(121, 25);
            // 
            // lblTestBW
            // 
            this.lblTestBW.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblTestBW.Size = new System.Drawing.Size(121, 25);
            // 
            // txtnumBitrate
            // 
            this.txtnumBitrate.Margin = new System.Windows.Forms.Padding(5);
            // 
            // cboMode
            // 
            this.cboMode.Size = new System.Drawing.Size(116, 24);
            // 
            // cboAudioCodec
            // 
            this.cboAudioCodec.Size = new System.Drawing.Size(193, 24);
            // 
            // cboAudioBitrate
            // 
            this.cboAudioBitrate.Size = new System.Drawing.Size(97, 24);
            // 
            // cboAudioFormat
            // 
            this.cboAudioFormat.Size = new System.Drawing.Size(149, 24);
            // 
            // pnlMainBorder
            // 
            this.pnlMainBorder.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.pnlMainBorder.Size = new System.Drawing.Size(700, 281);
            // 
            // numMaxBitrate
            // 
            this.numMaxBitrate.Margin = new System.Windows.Forms.Padding(5);
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(637, 300);
            this.lblVersion.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            // 
            // numMaxBitrate2
            // 
            this.numMaxBitrate2.Margin = new System.Windows.Forms.Padding(5);
            // 
            // flpStreamDelay
            // 
            this.flpStreamDelay.Location = new System.Drawing.Point(87, 322);
            this.flpStreamDelay.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // lblStreamDelay
            // 
            this.lblStreamDelay.ForeColor = System.Drawing.Color.White;
            // 
            // grpNetworkConnection
            // 
            this.grpNetworkConnection.Location = new System.Drawing.Point(95, 234);
            this.grpNetworkConnection.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpNetworkConnection.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // cboAdapter
            // 
            this.cboAdapter.Size = new System.Drawing.Size(599, 24);
            // 
            // btnDeleteChannel
            // 
            this.btnDeleteChannel.Location = new System.Drawing.Point(93, 365);
            // 
            // lblStaticKey
            // 
            this.lblStaticKey.BackColor = System.Drawing.Color.Black;
            this.lblStaticKey.ForeColor = System.Drawing.Color.White;
            this.lblStaticKey.Location = new System.Drawing.Point(7, 23);
            this.lblStaticKey.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblStaticKey.Name = "lblStaticKey";
            this.lblStaticKey.Size = new System.Drawing.Size(88, 25);
            this.lblStaticKey.TabIndex = 0;
            this.lblStaticKey.Text = "Static Key:";
            this.lblStaticKey.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pbAuthHelp
            // 
            this.pbAuthHelp.Image = global::Evdenex.Properties.Resources.icon_questionmark;
            this.pbAuthHelp.Location = new System.Drawing.Point(99, 27);
            this.pbAuthHelp.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pbAuthHelp.Name = "pbAuthHelp";
            this.pbAuthHelp.Size = new System.Drawing.Size(16, 15);
            this.pbAuthHelp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbAuthHelp.TabIndex = 56;
            this.pbAuthHelp.TabStop = false;
            // 
            // EvdenexProps
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.ClientSize = new System.Drawing.Size(803, 414);
            this.FetchChannelsOnUsernameInput = false;
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.Name = "EvdenexProps";
            this.RequiresLogin = true;
            this.SelectFlashUserAgent = false;
            this.Text = "Evdenex Properties";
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
            ((System.ComponentModel.ISupportInitialize)(this.pbAuthHelp)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        protected System.Windows.Forms.Label lblStaticKey;
        public System.Windows.Forms.PictureBox pbAuthHelp;
    }
}
