/*
 * Designer half of the FenvolorProps dialog: it moves, sizes and pads controls from the base form,
 * hides the ingest selector and sets the login and sign-up options. It also exposes the service's
 * name, menu label and icon as static fields.
 */
namespace Fenvolor
{
    partial class FenvolorProps
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public static string ServiceName = "Fenvolor";
        public static string MenuName = "Fenvolor Sports Network";
        public static System.Drawing.Bitmap ServiceIcon = global::Fenvolor.Properties.Resources.Fenvolor_16x16;



        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container exists only when the designer added components; base
            // disposal runs either way.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            grpChannelCustom.SuspendLayout();
            grpChannel.SuspendLayout();
            grpVideoEncoding.SuspendLayout();
            grpAudioEncoding.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
            pnlBwTest.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(numMaxBitrate)).BeginInit();
            pnlNConfigure.SuspendLayout();
            pnlNExtra.SuspendLayout();
            pnlNBuffer.SuspendLayout();
            pnlNResolution.SuspendLayout();
            pnlNPreset.SuspendLayout();
            pnlNMaxKeyint.SuspendLayout();
            pnlNQuality.SuspendLayout();
            pnlStrictCBR.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(numMaxBitrate2)).BeginInit();
            flpStreamDelay.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(numStreamDelay)).BeginInit();
            pnlNFPS.SuspendLayout();
            grpNetworkConnection.SuspendLayout();
            SuspendLayout();
            // 
            // grpChannelCustom
            // 
            grpChannelCustom.Location = new System.Drawing.Point(95, 14);
            grpChannelCustom.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            grpChannelCustom.Padding = new System.Windows.Forms.Padding(5, 5, 5, 5);
            // 
            // cboFlashUserAgent2
            // 
            cboFlashUserAgent2.Size = new System.Drawing.Size(376, 24);
            // 
            // lblIngest
            // 
            lblIngest.Location = new System.Drawing.Point(0, 0);
            lblIngest.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            lblIngest.Size = new System.Drawing.Size(0, 0);
            lblIngest.Visible = false;
            // 
            // cboIngest
            // 
            cboIngest.Location = new System.Drawing.Point(-119, 0);
            cboIngest.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            cboIngest.Size = new System.Drawing.Size(75, 24);
            cboIngest.Visible = false;
            // 
            // grpChannel
            // 
            grpChannel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            grpChannel.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            grpChannel.Size = new System.Drawing.Size(692, 113);
            // 
            // chkRecordStream
            // 
            chkRecordStream.Checked = true;
            chkRecordStream.CheckState = System.Windows.Forms.CheckState.Checked;
            chkRecordStream.Location = new System.Drawing.Point(91, 364);
            chkRecordStream.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // btnCancel
            // 
            btnCancel.Location = new System.Drawing.Point(691, 450);
            btnCancel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            btnCancel.TabIndex = 11;
            // 
            // btnOK
            // 
            btnOK.Location = new System.Drawing.Point(583, 450);
            btnOK.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            btnOK.TabIndex = 10;
            // 
            // cboStreamChannel
            // 
            cboStreamChannel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            cboStreamChannel.Size = new System.Drawing.Size(464, 24);
            // 
            // grpVideoEncoding
            // 
            grpVideoEncoding.Location = new System.Drawing.Point(95, 139);
            grpVideoEncoding.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            grpVideoEncoding.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // grpAudioEncoding
            // 
            grpAudioEncoding.Location = new System.Drawing.Point(95, 236);
            grpAudioEncoding.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            grpAudioEncoding.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // pictureBox1
            // 
            pictureBox1.Image = global::Fenvolor.Properties.Resources.Fenvolor_Vert;
            pictureBox1.Location = new System.Drawing.Point(3, 15);
            pictureBox1.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            pictureBox1.Size = new System.Drawing.Size(85, 82);
            // 
            // lnkSignUpHere
            // 
            lnkSignUpHere.LinkArea = new System.Windows.Forms.LinkArea(0, 33);
            lnkSignUpHere.Location = new System.Drawing.Point(93, 423);
            lnkSignUpHere.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            lnkSignUpHere.Size = new System.Drawing.Size(225, 17);
            lnkSignUpHere.Text = "No Fenvolor account? Sign up here.";
            // 
            // pnlBwTest
            // 
            pnlBwTest.Location = new System.Drawing.Point(564, 80);
            // 
            // txtnumBitrate
            // 
            txtnumBitrate.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            // 
            // cboMode
            // 
            cboMode.Size = new System.Drawing.Size(116, 24);
            // 
            // cboAudioCodec
            // 
            cboAudioCodec.Size = new System.Drawing.Size(193, 24);
            // 
            // cboAudioBitrate
            // 
            cboAudioBitrate.Size = new System.Drawing.Size(97, 24);
            // 
            // cboAudioFormat
            // 
            cboAudioFormat.Size = new System.Drawing.Size(149, 24);
            // 
            // pnlMainBorder
            // 
            pnlMainBorder.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            pnlMainBorder.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            pnlMainBorder.Size = new System.Drawing.Size(700, 345);
            // 
            // numMaxBitrate
            // 
            numMaxBitrate.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            // 
            // numMaxBitrate2
            // 
            numMaxBitrate2.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            // 
            // flpStreamDelay
            // 
            flpStreamDelay.Location = new System.Drawing.Point(87, 389);
            flpStreamDelay.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // grpNetworkConnection
            // 
            grpNetworkConnection.Location = new System.Drawing.Point(95, 298);
            grpNetworkConnection.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            grpNetworkConnection.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // cboAdapter
            // 
            cboAdapter.Size = new System.Drawing.Size(599, 24);
            // 
            // btnDeleteChannel
            // 
            btnDeleteChannel.Location = new System.Drawing.Point(93, 450);
            btnDeleteChannel.TabIndex = 9;
            // 
            // FenvolorProps
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            ClientSize = new System.Drawing.Size(815, 499);
            FetchChannelsOnUsernameInput = false;
            Location = new System.Drawing.Point(0, 0);
            Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            Name = "FenvolorProps";
            RequiresLogin = true;
            SelectFlashUserAgent = false;
            SignUpLinkText = "No Fenvolor account? Sign up here.";
            Text = "Fenvolor Sports Network Properties";
            grpChannelCustom.ResumeLayout(false);
            grpChannelCustom.PerformLayout();
            grpChannel.ResumeLayout(false);
            grpChannel.PerformLayout();
            grpVideoEncoding.ResumeLayout(false);
            grpVideoEncoding.PerformLayout();
            grpAudioEncoding.ResumeLayout(false);
            grpAudioEncoding.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            pnlBwTest.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(numMaxBitrate)).EndInit();
            pnlNConfigure.ResumeLayout(false);
            pnlNExtra.ResumeLayout(false);
            pnlNExtra.PerformLayout();
            pnlNBuffer.ResumeLayout(false);
            pnlNBuffer.PerformLayout();
            pnlNResolution.ResumeLayout(false);
            pnlNResolution.PerformLayout();
            pnlNPreset.ResumeLayout(false);
            pnlNPreset.PerformLayout();
            pnlNMaxKeyint.ResumeLayout(false);
            pnlNMaxKeyint.PerformLayout();
            pnlNQuality.ResumeLayout(false);
            pnlNQuality.PerformLayout();
            pnlStrictCBR.ResumeLayout(false);
            pnlStrictCBR.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(numMaxBitrate2)).EndInit();
            flpStreamDelay.ResumeLayout(false);
            flpStreamDelay.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(numStreamDelay)).EndInit();
            pnlNFPS.ResumeLayout(false);
            pnlNFPS.PerformLayout();
            grpNetworkConnection.ResumeLayout(false);
            grpNetworkConnection.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
