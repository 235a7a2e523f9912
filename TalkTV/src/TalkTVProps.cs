/*
 * Configures streaming to one service from a settings form. The constructor sets the service name
 * and attaches the sign-in object. OnLoad fetches the sign-up link, and
 * CreateSocialConfigurationGUI builds the announce panel and fills its game list. UpdateChannel
 * then sends the chosen game with the stored credentials. The panel in m_Config is created lazily,
 * and both IsShowingChannelIntro and UpdateChannel dereference it, so CreateSocialConfigurationGUI
 * must run before either. Validation handlers decide when channels are refetched, OnBeforeValidate
 * adds a port check, and an encoder-dialog hook derives buffer sizes from the bitrate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Net;

using BriviRa.Quamelix.AddinFramework;
using XSplit.ControlLibrary;
using BriviRa.StreamingSdk;
using System.Web;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;

namespace TalkTV
{
    public class TalkTVProps : SocialChannelProps1
    {
        public static string ServiceName = "TalkTV";
        /// <summary>
        /// Copies ServiceName's value when the type initializes, so later reassigning ServiceName
        /// leaves MenuName unchanged.
        /// </summary>
        public static string MenuName = ServiceName;
        public static Bitmap ServiceIcon = Properties.Resources._16x16_talktv;

        public static readonly string PROP_ANNOUNCE_SKIP = "dontShowAgain";
        public static readonly string RES_MSG_API_ERROR = "msgAPIError";
        public static readonly string RES_MSG_UPDATE_CHANNEL_INVALID_CREDENTIALS = "msgUpdateChannelInvalidCredentials";

        bool IsLoading;
        /// <summary>
        /// Stays null until CreateSocialConfigurationGUI runs; afterwards the same instance is
        /// reused.
        /// </summary>
        AnnounceUI m_Config;

        public TalkTVProps()
            : base()
        {
            InitializeComponent();

            _serviceName = ServiceName;

            // The sign-in object receives this form and is attached only outside design mode.
            if (!base.DesignMode)
                base.StreamAuth = new TalkTVAuth(this);
        }

        #region Properties
        public override Guid _serviceId
        {
            // Builds a new Guid on every read, but always with the same value.
            get { return new Guid("5DFA2181-9F34-414b-AB93-77542DF93478"); }
        }

        protected override bool UseKbitAudioRate
        {
            get { return true; }
        }

        public override Bitmap GetSocialButtonImage32x32()
        {
            return Properties.Resources._32x32_talktv;
        }

        protected override bool IsShowingChannelIntro
        {
            get
            {
                IntPtr ptr = Utils.GetTopWindow(m_Config.Handle);
                // A zero top-window handle counts as "intro not showing"; otherwise the intro is
                // showing only if the intro panel is the top child of the panel.
                return ptr != IntPtr.Zero ? ptr == m_Config.pnlIntro.Handle : false;
            }
        }

        #endregion // end Properties

        #region Overrides
        protected override void OnLoad(EventArgs e)
        {
            // True only while the base load and the settings fetch run.
            IsLoading = true;
            base.OnLoad(e);

            this.GetSettings();

            IsLoading = false;
        }

        void GetSettings()
        {
            try
            {
                RProviderSettings settings = Api.GetProviderSettings();
                if (settings.success)
                {
                    this.SignUpLinkUrl = settings.settings.register_url;
                }
            }
            catch (HttpParseException) { }
            catch (WebException) { }
            finally
            {
                // Runs even after a swallowed parse or network error, so the sign-up link is never
                // left empty: a failed call or an empty register_url falls back to the fixed URL.
                if (string.IsNullOrEmpty(base.SignUpLinkUrl))
                {
                    base.SignUpLinkUrl = Api.REGISTER_URL;
                }
            }
        }

        public override IStreamStat CreateStreamMonitor(string channelName)
        {
            // Requires StreamAuth to be an OAuth instance; any other type makes this cast throw
            // InvalidCastException.
            TalkTVMonitor monitor = new TalkTVMonitor(this, ((OAuth)this.StreamAuth).Username, channelName);
            monitor.Interval = 15000;
            return monitor;
        }

        private void txtUsername_Validating( object sender, System.ComponentModel.CancelEventArgs e )
        {
            txtUsername.Text = txtUsername.Text.Trim();
            // The comparison ignores case. Switching to a different user clears both the password
            // text and its Tag, so the next password validation sees a change and refetches.
            if (!txtUsername.Text.Equals( Channel.Username, StringComparison.OrdinalIgnoreCase ))
            {
                txtPassword.Tag = txtPassword.Text = string.Empty;
                fetchChannels = true;
            }
        }

        private void txtPassword_Validating( object sender, System.ComponentModel.CancelEventArgs e )
        {
            txtPassword.Text = txtPassword.Text.Trim();
            // Tag holds the last password that passed validation. For example, with Tag "abc",
            // typing " abc " trims to "abc", matches, and triggers no fetch.
            if (txtPassword.Text != Convert.ToString( txtPassword.Tag ))
            {
                fetchChannels = true;
                txtPassword.Tag = txtPassword.Text;
                if (FetchChannelsOnUsernameInput)
                    FetchChannels2();
            }
        }

        public override bool UpdateChannel()
        {
            // fudge the request if the user hasn't clicked "Continue"
            if (IsShowingChannelIntro)
            {
                frmMessageBox.Show(this, "Please click \"Continue\".", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            using (new WaitCursor())
            {
                string gameName = m_Config.cmbGame.Text;
                // A null combo text becomes an empty game name, so the API call never receives
                // null.
                if (gameName == null)
                {
                    gameName = string.Empty;
                }

                bool success = false;

                try
                {
                    // Uses the credentials saved on the sign-in object's channel, not the text
                    // boxes.
                    Response response = Api.UpdateChannel(this.StreamAuth.Channel.Username, this.StreamAuth.Channel.Password, gameName);
                    success = response.success;

                    // Updated mirrors the API result. If a parse or network exception is thrown,
                    // it keeps its previous value and the method returns false.
                    m_Config.Updated = success;

                    if (!success)
                    {
                        frmMessageBox.Show(this, GetLocalizedText(RES_MSG_UPDATE_CHANNEL_INVALID_CREDENTIALS), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                catch (HttpParseException)
                {
                    frmMessageBox.Show(this, GetLocalizedText(RES_MSG_API_ERROR), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                catch (WebException)
                {
                    frmMessageBox.Show(this, GetLocalizedText(RES_MSG_API_ERROR), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                return success;
            }
        }

        public override Control CreateSocialConfigurationGUI(Channel channel, bool skipIntro, string userName)
        {
            if (m_Config == null)
                m_Config = new AnnounceUI(this);

            using (new WaitCursor())
            {
                try
                {
                    // Detaching the old source first lets the list be rebound cleanly; BeginUpdate
                    // is always paired with EndUpdate in the finally block.
                    m_Config.cmbGame.DataSource = null;
                    m_Config.cmbGame.BeginUpdate();

                    RGameList response = Api.GetGameList();
                    if (response.success)
                    {
                        List<string> games = response.games;
                        // Sorts the returned list in place with the default string comparer before
                        // binding.
                        games.Sort();

                        m_Config.cmbGame.DataSource = new BindingSource() { DataSource = games };

                    }
                    else
                    {
                        // Shows the service's own message, titled with the form's text.
                        frmMessageBox.Show(this, response.msg, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                catch (HttpParseException)
                {
                    frmMessageBox.Show(this, GetLocalizedText(RES_MSG_API_ERROR), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                catch (WebException)
                {
                    frmMessageBox.Show(this, GetLocalizedText(RES_MSG_API_ERROR), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                finally
                {
                    m_Config.cmbGame.EndUpdate();
                }
            }

            return m_Config;
        }
        #endregion

        internal bool CheckPort443Int(bool showPromptIfClosed)
        {
            // Gives other types in the assembly access to the protected port check.
            return CheckPort443(showPromptIfClosed);
        }

        protected override bool OnBeforeValidate()
        {
            // Short-circuits, so the port check and its prompt run only after base validation
            // passes.
            return base.OnBeforeValidate() && this.CheckPort443Int(true);
        }

        XSplit.ControlLibrary.VideoEncodingConfig custVec;
        protected override void OnVideoEncodingConfigBeforeShowDialog( VideoEncodingConfig vec )
        {
            base.OnVideoEncodingConfigBeforeShowDialog( vec );
            vec.AfterInitFields = new Action<bool>( OnAfterInitFields );
            // Kept so OnAfterInitFields can reach the dialog's buffer fields later.
            custVec = vec;
        }

        void OnAfterInitFields( bool reset )
        {
            // Only a reset recomputes buffers; otherwise the user's values stay. For example, a
            // max bitrate of 1000 with a multiplier of 2 sets both buffer fields to 2000.
            if (reset)
            {
                // copy from "bitrate" to "buffer size"
                custVec.numBuffer.Value = custVec.numBuffer2.Value = numMaxBitrate2.Value * MaxBitrateToBufferSizeMultiplier;
            }
        }


        // ============================================================================================

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only on explicit disposal, then lets the base release
            // the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, this wires the username and password Validating handlers and marks the
        /// channel as requiring login.
        /// </summary>
        void InitializeComponent()
        {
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
            this.SuspendLayout();
            // 
            // grpChannelCustom
            // 
            this.grpChannelCustom.Location = new System.Drawing.Point(95, 14);
            this.grpChannelCustom.Margin = new System.Windows.Forms.Padding(5);
            this.grpChannelCustom.Padding = new System.Windows.Forms.Padding(5);
            // 
            // cboFlashUserAgent2
            // 
            this.cboFlashUserAgent2.Size = new System.Drawing.Size(359, 24);
            // 
            // grpChannel
            // 
            this.grpChannel.Margin = new System.Windows.Forms.Padding(5);
            this.grpChannel.Padding = new System.Windows.Forms.Padding(5);
            this.grpChannel.Size = new System.Drawing.Size(692, 112);
            // 
            // chkRecordStream
            // 
            this.chkRecordStream.Location = new System.Drawing.Point(91, 364);
            this.chkRecordStream.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(687, 456);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(579, 456);
            this.btnOK.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // txtUsername
            // 
            this.txtUsername.Validating += new System.ComponentModel.CancelEventHandler(this.txtUsername_Validating);
            // 
            // txtPassword
            // 
            this.txtPassword.Validating += new System.ComponentModel.CancelEventHandler(this.txtPassword_Validating);
            // 
            // cboStreamChannel
            // 
            this.cboStreamChannel.Size = new System.Drawing.Size(465, 24);
            // 
            // grpVideoEncoding
            // 
            this.grpVideoEncoding.Location = new System.Drawing.Point(95, 133);
            this.grpVideoEncoding.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpVideoEncoding.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // grpAudioEncoding
            // 
            this.grpAudioEncoding.Location = new System.Drawing.Point(95, 235);
            this.grpAudioEncoding.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpAudioEncoding.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::TalkTV.Properties.Resources.vert_talktv;
            this.pictureBox1.Location = new System.Drawing.Point(3, 15);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(5);
            this.pictureBox1.Size = new System.Drawing.Size(84, 165);
            // 
            // lnkSignUpHere
            // 
            this.lnkSignUpHere.Location = new System.Drawing.Point(93, 420);
            this.lnkSignUpHere.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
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
            this.pnlMainBorder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlMainBorder.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.pnlMainBorder.Size = new System.Drawing.Size(700, 346);
            // 
            // numMaxBitrate
            // 
            this.numMaxBitrate.Margin = new System.Windows.Forms.Padding(5);
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(637, 364);
            this.lblVersion.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            // 
            // numMaxBitrate2
            // 
            this.numMaxBitrate2.Margin = new System.Windows.Forms.Padding(5);
            // 
            // flpStreamDelay
            // 
            this.flpStreamDelay.Location = new System.Drawing.Point(87, 388);
            this.flpStreamDelay.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // cboAdapter
            // 
            this.cboAdapter.Size = new System.Drawing.Size(599, 24);
            // 
            // btnDeleteChannel
            // 
            this.btnDeleteChannel.Location = new System.Drawing.Point(93, 456);
            // 
            // TalkTVProps
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.ClientSize = new System.Drawing.Size(803, 500);
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.Name = "TalkTVProps";
            this.RequiresLogin = true;
            this.SelectFlashUserAgent = false;
            this.Text = "TalkTV Properties";
            this.grpChannelCustom.ResumeLayout(false);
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
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
