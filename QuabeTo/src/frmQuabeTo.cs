/*
 * Configures one streaming channel for the site inside the host's channel property form. One Auth
 * object serves as both oauth and StreamAuth: OnLoad restores a saved token, and the
 * username/password Validated handler trims the input, requests a new token when needed, stores it
 * through the host and marks channels for refetching. CreateStreamMonitor builds a single
 * LiveStats poller whose callback asks Auth for live channel info and reports the viewer count.
 * Encoding hooks copy defaults onto preinstalled channels and reset buffer sizes from the maximum
 * bitrate. Dispose detaches the handlers and clears StreamAuth.
 */
using System;
using System.Windows.Forms;
using BriviRa.StreamingSdk;
using BriviRa.Quamelix.AddinFramework;
using System.Linq;
using XSplit.ControlLibrary;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;


namespace QuabeTo
{
    public class frmQuabeTo : ChannelPropsForm1
    {
      #region Declarations
        public static string ServiceName = "QuabeTo";
        public static string MenuName = "QuabeTo.ru";
        public static System.Drawing.Bitmap ServiceIcon = Properties.Resources._16x16_quabeto;
        /// <summary>
        /// Returns a new Guid object on each call, but always with the same value.
        /// </summary>
        public override Guid _serviceId
        {
            get { return new Guid("6F8C8518-BE9B-486B-98D1-D0CB177EE57F");}
        }

        private Auth oauth;
        /// <summary>
        /// Stays null until CreateStreamMonitor first runs; after that the same instance is
        /// returned for every channel name.
        /// </summary>
        private LiveStats monitor = null;
        /// <summary>
        /// Set each time the video encoding dialog is about to open, so OnAfterInitFields can reach
        /// the dialog's buffer fields.
        /// </summary>
        private VideoEncodingConfig custVec;
        private System.ComponentModel.IContainer components;
      #endregion

      #region Constructor
        public frmQuabeTo()
        {
            components = null;
            InitializeComponent();

            _serviceName = ServiceName;
            // In the designer this returns before the Auth object is created, which leaves oauth
            // null.
            if (DesignMode)
                return;
            
            // Detaches txtUsername_Validated so it does not run on its own;
            // UsernameOrPasswordValidated calls it last, after the token work is done.
            txtUsername.Validated -= txtUsername_Validated;
            StreamAuth = oauth = new Auth(this);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Runs before base.OnLoad, so anything the base does while loading already sees the
            // restored token.
            LoadTokenCredentials();
            base.OnLoad(e);
        }

        /// <summary>
        /// Neither catch rethrows. A ShowMessageException shows its own text, while any other
        /// exception is logged and replaced by a generic localized message.
        /// </summary>
        protected override void FetchChannels2()
        {
            try
            {
                base.FetchChannels2();
            }
            catch (ShowMessageException se)
            {
                frmMessageBox.Show(se.Message, Text, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
            catch (Exception ex)
            {
                Utils.WriteToDebugView(ex.ToString());
                Utils.LogException(ex);
                frmMessageBox.Show(GetLocalizedText("msgGeneralWebApiError"), Text, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
        }
      #endregion

      #region Token
        public void LoadTokenCredentials()
        {
            if (Channel == null || string.IsNullOrEmpty(Channel.Username))
                return;

            // The storage key is ServiceId followed by the username, which is the same form
            // SaveTokenCredentials writes with oauth.Username.
            var savedData = ServicePropertiesList.Deserialize(Host.LoadShareServiceData(ServiceId + Channel.Username));

            if (savedData.Count > 0)
            {
                foreach (ServiceProperties data in savedData)
                {
                    // string.Equals here is an ordinal, case-sensitive comparison, and the first
                    // matching entry is the one loaded.
                    if (string.Equals(data.GetStringProperty("username"), Channel.Username))
                    {
                        oauth.LoadToken(data);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Puts the token into oauth, replaces this user's account entry, writes the whole
        /// serialized profile list under the per-user key, and returns whether oauth now reports
        /// itself authorized.
        /// </summary>
        public bool SaveTokenCredentials(AccessTokenJson json)
        {
            oauth.AccessTokenJson = json;
            ServiceProfiles.RemoveAll(p => string.Equals(p.GetStringProperty("username"), oauth.Username));
            ServiceProfiles.Add(oauth.CreateNewAccount());

            Host.StoreShareServiceData(ServiceId + oauth.Username, ServiceProfiles.Serialize());
            return oauth.IsAuthorized;
        }

        private void UsernameOrPasswordValidated(object sender, EventArgs e)
        {
            // Restores the earlier flag value instead of setting false, so trimming does not look
            // like a user edit and an outer programmatic change keeps its flag.
            var oldChangeValue = programmaticChange;
            programmaticChange = true;
            txtUsername.Text = txtUsername.Text.Trim();
            txtPassword.Text = txtPassword.Text.Trim();
            programmaticChange = oldChangeValue;

            if (txtUsername.Text.Length > 0)
            {
                // Tries a stored token first; the check below can still request a fresh one.
                if (!oauth.IsAuthorized)
                {
                    LoadTokenCredentials();
                    fetchChannels = true;
                }

                // Requests a token only when both fields are filled and the current authorization
                // does not match them. Example: if the user is authorized as "a" with password "p"
                // and retypes the same values, no request is made; changing the password triggers
                // one.
                if (!(oauth.IsAuthorized && oauth.Username == txtUsername.Text && oauth.Password == txtPassword.Text) && txtUsername.Text.Length > 0 && txtPassword.Text.Length > 0)
                {
                    AccessTokenJson json; 
                    using (var wc = new WaitCursor())
                        json = oauth.GetNewToken(txtUsername.Text, txtPassword.Text);
                    json.username = txtUsername.Text;
                    this.SaveTokenCredentials(json);
                    fetchChannels = true;
                }
            }

            txtUsername_Validated(sender, e);
        }
      #endregion

      #region Override Methods
        protected override bool UseKbitAudioRate
        {
            get
            {
                return true;
            }
        }

        public override IStreamStat CreateStreamMonitor(string channelName)
        {
            if (monitor == null)
            {
                monitor = new LiveStats();

				//fetch from server every 15 seconds
                monitor.Interval = 15000;
                monitor.SetFetchChannelMetricsHandler(OnFetchChannelMetrics);
            }
            return monitor;
        }

        private void OnFetchChannelMetrics()
        {
            // oauth is null only when the constructor returned early in design mode; in that case
            // the Auth is rebuilt and seeded with the channel's username.
            if(oauth == null)
            {
                oauth = new Auth(this);
                if (string.IsNullOrEmpty(oauth.Username) && Channel != null)
                {
                    oauth.Username = Channel.Username;
                    oauth.Channel = Channel;
                }
            }

            // If info is null the previous viewer count stays as it was.
            var channel = oauth.GetChannelInfo();

            if (channel == null)
                return;

            monitor.SetViewerCount(channel.viewers);
        }


        protected override void OnBeforeFixChannelSettings(bool isEditing)
        {
 	        base.OnBeforeFixChannelSettings(isEditing);

            // Runs after the base fix, so a preinstalled channel's settings are overwritten with
            // the defaults on every call.
            if (Channel != null && Channel.IsPreInstalled)
                Channel.CopyFrom2(ChannelDefaults2);
        }

        protected override void OnVideoEncodingConfigBeforeShowDialog(VideoEncodingConfig vec)
        {
            base.OnVideoEncodingConfigBeforeShowDialog(vec);
            vec.AfterInitFields = OnAfterInitFields;
            custVec = vec;
        }

        private void OnAfterInitFields(bool reset)
        {
            if (reset)
            {
                // On reset both buffer fields follow the maximum bitrate. Example: with a max
                // bitrate of 3000 and a multiplier of 2, both fields become 6000.
                custVec.numBuffer.Value = custVec.numBuffer2.Value = numMaxBitrate2.Value * MaxBitrateToBufferSizeMultiplier;
            }
        }

        protected override void Dispose(bool disposing)
        {
            pictureBox1.Image = null;
            txtUsername.Validated -= UsernameOrPasswordValidated;
            txtPassword.Validated -= UsernameOrPasswordValidated;
            StreamAuth = null;

            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
      #endregion

        #region Windows Form Designer generated code
        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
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
            this.grpChannelCustom.Location = new System.Drawing.Point(95, 15);
            this.grpChannelCustom.Margin = new System.Windows.Forms.Padding(5);
            this.grpChannelCustom.Padding = new System.Windows.Forms.Padding(5);
            // 
            // cboFlashUserAgent2
            // 
            this.cboFlashUserAgent2.Size = new System.Drawing.Size(376, 24);
            // 
            // lblIngest
            // 
            this.lblIngest.Location = new System.Drawing.Point(667, 112);
            this.lblIngest.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            // 
            // cboIngest
            // 
            this.cboIngest.Location = new System.Drawing.Point(667, 117);
            this.cboIngest.Margin = new System.Windows.Forms.Padding(5);
            this.cboIngest.Size = new System.Drawing.Size(464, 24);
            // 
            // grpChannel
            // 
            this.grpChannel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpChannel.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpChannel.Size = new System.Drawing.Size(692, 111);
            // 
            // chkRecordStream
            // 
            this.chkRecordStream.Location = new System.Drawing.Point(91, 348);
            this.chkRecordStream.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(687, 439);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.btnCancel.TabIndex = 11;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(579, 439);
            this.btnOK.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.btnOK.TabIndex = 10;
            // 
            // txtUsername
            // 
            this.txtUsername.Validated += UsernameOrPasswordValidated;
            // 
            // txtPassword
            // 
            this.txtPassword.Validated += UsernameOrPasswordValidated;
            // 
            // cboStreamChannel
            // 
            this.cboStreamChannel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.cboStreamChannel.Size = new System.Drawing.Size(464, 24);
            // 
            // grpVideoEncoding
            // 
            this.grpVideoEncoding.Location = new System.Drawing.Point(95, 132);
            this.grpVideoEncoding.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpVideoEncoding.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // grpAudioEncoding
            // 
            this.grpAudioEncoding.Location = new System.Drawing.Point(95, 222);
            this.grpAudioEncoding.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpAudioEncoding.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::QuabeTo.Properties.Resources.vert_quabeto;
            this.pictureBox1.Location = new System.Drawing.Point(4, 12);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(5);
            this.pictureBox1.Size = new System.Drawing.Size(83, 185);
            // 
            // lnkSignUpHere
            // 
            this.lnkSignUpHere.LinkArea = new System.Windows.Forms.LinkArea(0, 37);
            this.lnkSignUpHere.Location = new System.Drawing.Point(93, 405);
            this.lnkSignUpHere.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.lnkSignUpHere.Size = new System.Drawing.Size(271, 17);
            this.lnkSignUpHere.Tag = "https://xspl.it/gmkp8r";
            this.lnkSignUpHere.Text = "No QuabeTo.ru account? Sign up here.";
            // 
            // pnlBwTest
            // 
            this.pnlBwTest.Location = new System.Drawing.Point(564, 80);
            this.pnlBwTest.Size = new System.Drawing.Size(123, 26);
            this.pnlBwTest.TabIndex = 6;
            // 
            // lblTestBW
            // 
            this.lblTestBW.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblTestBW.Size = new System.Drawing.Size(123, 26);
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
            this.pnlMainBorder.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlMainBorder.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.pnlMainBorder.Size = new System.Drawing.Size(700, 329);
            // 
            // numMaxBitrate
            // 
            this.numMaxBitrate.Margin = new System.Windows.Forms.Padding(5);
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(637, 348);
            this.lblVersion.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            // 
            // numMaxBitrate2
            // 
            this.numMaxBitrate2.Margin = new System.Windows.Forms.Padding(5);
            // 
            // flpStreamDelay
            // 
            this.flpStreamDelay.Location = new System.Drawing.Point(87, 372);
            this.flpStreamDelay.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // grpNetworkConnection
            // 
            this.grpNetworkConnection.Location = new System.Drawing.Point(95, 282);
            this.grpNetworkConnection.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpNetworkConnection.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // cboAdapter
            // 
            this.cboAdapter.Size = new System.Drawing.Size(599, 24);
            // 
            // btnDeleteChannel
            // 
            this.btnDeleteChannel.Location = new System.Drawing.Point(93, 439);
            this.btnDeleteChannel.TabIndex = 9;
            // 
            // frmQuabeTo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.ClientSize = new System.Drawing.Size(803, 488);
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.Name = "frmQuabeTo";
            this.RequiresLogin = true;
            this.SelectFlashUserAgent = false;
            this.SignUpLinkText = "No QuabeTo.ru account? Sign up here.";
            this.SignUpLinkUrl = "https://xspl.it/gmkp8r";
            this.Text = "QuabeTo.ru Properties";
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
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
