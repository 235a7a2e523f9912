/*
 * Provides the settings form for one streaming channel on top of a shared channel-properties base
 * form, with the authorization state held by a WowzaAuth object that this form creates and also
 * hands to the base as StreamAuth. The Authorize button toggles that state, and
 * RefreshUIAuthorizedState rewrites the transcoder box and the button text from it. Loading a
 * channel first reloads the token credentials, then checks port 443 before the base fills the UI.
 * Validation needs a transcoder and a passing authorization check, and Save names the channel
 * after the transcoder and stores the profile data. The programmaticChange flag is set from OnLoad
 * until OnShown, and while it is set the form defers the port check and hides authentication
 * errors.
 */
using System;
using System.Windows.Forms;
using XSplit.ControlLibrary;
using BriviRa.StreamingSdk;
using BriviRa.Quamelix.AddinFramework;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;
namespace Wowza
{
    public class WowzaProps : ChannelPropsForm1
    {
        public static string ServiceName = "Wowza";
        public static string MenuName = "Wowza Streaming Cloud";
        public static Bitmap ServiceIcon = Properties.Resources.menu_icon_wowza;
        
        private System.ComponentModel.IContainer components = null;
        protected Label lblTranscoder;
        protected Button btnAuthorize;
        private System.Windows.Forms.Label lblTranscoderDetails;
        private BorderlessTextField txtTranscoder;
        /// <summary>
        /// The same object is also stored in StreamAuth, so this form and the base form work on one
        /// authorization state.
        /// </summary>
        internal WowzaAuth auth;
        /// <summary>
        /// Holds the dialog last passed to OnVideoEncodingConfigBeforeShowDialog, so that
        /// OnAfterInitFields can reach its buffer fields.
        /// </summary>
        private VideoEncodingConfig custVec;

        public override Guid _serviceId
        {
            get { return new Guid("3B449F99-7156-4CA6-A297-51E4D07F225C"); }
        }

        public string ProfileId
        {
            // The service id is joined with the stream name; with no channel, the null adds
            // nothing and the result is just ServiceId.
            get { return ServiceId + (this.Channel != null ? this.Channel.StreamName : null); }
        }

        internal string ProfileIdOld
        {
            get
            {
                // Keyed by user name rather than by stream name.
                return this.ServiceId + this.UserName;
            }
        }


        /// <summary>
        /// Initializes a new instance of the WowzaProps class.
        /// </summary>
        public WowzaProps()
        {
            // This call is required by the designer.   
            InitializeComponent();            

            // Add any initialization after the InitializeComponent() call.
            if (DesignMode)
                return;

            InitializeCustomUIElements();
            _serviceName = ServiceName;
            // The WowzaAuth gets this form, and the same instance fills both StreamAuth and auth.
            this.StreamAuth = auth = new WowzaAuth(this);
          
            
        }        

        internal string GetLocalizedText(StringKey key)
        {
            return base.GetLocalizedText(key.Value);
        }

        internal void ShowError(StringKey key)
        {
            frmMessageBox.Show(GetLocalizedText(key), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        internal void ShowError(string message)
        {
            frmMessageBox.Show(message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Raised before base loading runs, so anything that runs during it counts as
            // programmatic; OnShown clears it once the form is on screen.
            this.programmaticChange = true;
            base.OnLoad(e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.programmaticChange = false;
        }

        protected override string FlashUserAgent
        {
            get
            {
                return "FMLE/3.0";
            }
        }

        protected override void SetChannelToUi()
        {
            // Credentials are reloaded first, so the refresh in finally sees the current saved
            // state.
            auth.LoadTokenCredentials();

            try
            {
                bool isValid = true;
                if (this.programmaticChange)
                {
                    // While the form opens, the check is posted to the message queue and its
                    // result is ignored, so isValid stays true and the base still fills the UI.
                    this.BeginInvoke(new MethodInvoker(() =>
                    {
                        this.CheckPort443(true);
                    }));
                }
                else
                {
                    // When the user changes the channel, a failed check returns before the base
                    // fills the UI; finally still refreshes.
                    isValid = this.CheckPort443(true);
                }

                if (!isValid)
                {                    
                    return;
                }

                base.SetChannelToUi();

            } catch(Exception ex)
            {
                // Any failure drops the saved authorization and shows the message; finally then
                // shows the unauthorized state.
                auth.Deauthorize();
                ShowError(ex.Message);
                return;
            }
            finally
            {
                RefreshUIAuthorizedState();
            }
        }

        private void LoadSettings()
        {
            RefreshUIAuthorizedState();
        }

        internal bool CheckPort443Internal(bool showPromptIfClosed)
        {
            return this.CheckPort443(showPromptIfClosed);
        }

        protected override bool OnBeforeValidate()
        {
            bool isValid = this.CheckPort443(true);

            if (isValid)
            {
                // With an empty transcoder box the user is asked to authorize and focus moves to
                // the button.
                if(string.IsNullOrEmpty(txtTranscoder.Text))
                {
                    ShowError(StringKey.msgAuthorizeRequired);
                    btnAuthorize.Focus();
                    return false;
                }
                else if (this.auth.CheckAuthorizationState() == false)
                {
                    return false;
                }
            }


            return isValid;
        }

        protected override bool ChannelIsValid2()
        {
            // Both values must be non-blank after trimming, and null counts as empty; a RtmpUrl of
            // "  " fails.
            return (this.Channel.RtmpUrl ?? string.Empty).Trim().Length > 0 && (this.Channel.StreamName ?? string.Empty).Trim().Length > 0;
        }

		protected override void Save()
		{
			base.Save();
			// Runs after base.Save; for example, transcoder "Main" with id 42 gives "{ServiceName}
			// - Main (42)".
			Channel.Name = $"{ServiceName} - {auth.Channelname} ({auth.ChannelId})";
            auth.SaveProfileData();
		}

        public static void SetChannelDisplayName(string menuName, Channel channel, bool escapeAmpersand)
        {
            // The display name is simply set to Name.
            channel.DisplayName = channel.Name;
        }

        private void InitializeCustomUIElements()
        {
            SetDefaultButtonBehavior(btnAuthorize);
        }        

        private void SetDefaultButtonBehavior(Control button)
        {
            // The button gets the shared background and the base form's mouse and paint handlers.
            button.BackgroundImage = BriviRa.Quamelix.AddinFramework.Properties.Resources.button_bg;
            button.MouseDown += lbl_MouseDown;
            button.Leave += lbl_Leave;
            button.MouseHover += lbl_MouseHover;
            button.MouseLeave += lbl_MouseLeave;            
            button.MouseUp += lbl_MouseUp;
            button.Paint += lbl_Paint;
            
            Button typedButton = button as Button;
            // Existing click handlers are stripped first, so only btnAuthorize_Click runs on a
            // click.
            RemoveClickEvent(typedButton);
            typedButton.Click += new EventHandler(btnAuthorize_Click);


        }

        private void RemoveClickEvent(Button b)
        {

            // Looks up Control's private static click-event key under either of two field names;
            // if neither exists, the handlers stay as they are.
            FieldInfo clickEventField = typeof(Control).GetField("EventClick",
                BindingFlags.Static | BindingFlags.NonPublic) ?? typeof(Control).GetField("ClickEvent",
                BindingFlags.Static | BindingFlags.NonPublic);
            if (clickEventField == null)
                return;

            object clickEventKey = clickEventField.GetValue(b);
            PropertyInfo pi = b.GetType().GetProperty("Events",
                BindingFlags.NonPublic | BindingFlags.Instance);

            EventHandlerList list = (EventHandlerList)pi.GetValue(b, null);
            // Removes the delegate stored under that key, which holds every click handler
            // combined.
            list.RemoveHandler(clickEventKey, list[clickEventKey]);
        }


        private void btnAuthorize_Click(object sender, EventArgs e)
        {
            ToggleAuthorization();
        }

        private void ToggleAuthorization()
        {
            // The state is compared before and after, so the UI is refreshed only when the toggle
            // actually changed the saved authorization.
            bool hadData = this.auth.HasSavedAuthentication;

            auth.ToggleAuthentication();

            if(hadData != this.auth.HasSavedAuthentication)
                RefreshUIAuthorizedState();
        }

        private void RefreshUIAuthorizedState()
        {
         
            if (this.auth.HasSavedAuthentication)
            {
                ShowMessageException ex;
                // The saved authorization is dropped only when authentication fails and returns an
                // exception; a failure with a null exception keeps it.
                if (!(auth.AuthenticateUser(out ex)) && ex != null)
                {

                    if(!this.programmaticChange)
                        ShowError(ex.Message);

                    this.auth.Deauthorize();
                }
            }

            // Checked again because Deauthorize above may have cleared it.
            if (this.auth.HasSavedAuthentication)
            {
                this.txtTranscoder.Text = auth.Channelname;
                this.btnAuthorize.Text = GetLocalizedText(StringKey.lblDeauthorize);
            }
            else
            {
                this.txtTranscoder.Text = GetLocalizedText(StringKey.lblClickAuthorize);
                // Only this branch sets Enabled; the authorized branch leaves it as it is.
                this.btnAuthorize.Enabled = true;
                this.btnAuthorize.Text = GetLocalizedText(StringKey.lblAuthorize);
            }
        }

        internal void WriteToDebugView(string msg)
        {
            Utils.WriteToDebugView(msg);
        }

        protected override bool UseKbitAudioRate
        {
            get
            {
                return true;
            }
        }

        protected override void OnVideoEncodingConfigBeforeShowDialog(VideoEncodingConfig vec)
        {            
            base.OnVideoEncodingConfigBeforeShowDialog(vec);

            vec.AfterInitFields = OnAfterInitFields;
            this.custVec = vec;
        }

        private void OnAfterInitFields(bool reset)
        {
            if (reset)
            {
                // Only on reset are both buffer fields set to the max bitrate times the
                // multiplier; for example 2500 × 2 gives 5000.
                custVec.numBuffer.Value = custVec.numBuffer2.Value = this.numMaxBitrate2.Value * this.MaxBitrateToBufferSizeMultiplier;
            }            
        }

        public override IStreamStat CreateStreamMonitor(string channelName)
        {
            return new WowzaMonitor(this);
        }

        public override string ProfileId2
        {
            get
            {
                // Unlike ProfileId, this starts from base.ProfileId and reads Channel without a
                // null check.
                return base.ProfileId + this.Channel.StreamName;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTranscoder = new System.Windows.Forms.Label();
            this.btnAuthorize = new System.Windows.Forms.Button();
            this.lblTranscoderDetails = new System.Windows.Forms.Label();
            this.txtTranscoder = new XSplit.ControlLibrary.BorderlessTextField();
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
            // grpChannelCustom.cboFlashUserAgent2
            // 
            this.cboFlashUserAgent2.Size = new System.Drawing.Size(376, 24);
            // 
            // grpChannelCustom.lblIngest
            // 
            this.lblIngest.Visible = false;
            // 
            // grpChannelCustom.cboIngest
            // 
            this.cboIngest.Margin = new System.Windows.Forms.Padding(5);
            this.cboIngest.Size = new System.Drawing.Size(465, 24);
            this.cboIngest.TabStop = false;
            this.cboIngest.Visible = false;
            // 
            // grpChannel
            // 
            this.grpChannel.Controls.Add(this.txtTranscoder);
            this.grpChannel.Controls.Add(this.lblTranscoderDetails);
            this.grpChannel.Controls.Add(this.btnAuthorize);
            this.grpChannel.Controls.Add(this.lblTranscoder);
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
            this.grpChannel.Controls.SetChildIndex(this.lblTranscoder, 0);
            this.grpChannel.Controls.SetChildIndex(this.btnAuthorize, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblTranscoderDetails, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtTranscoder, 0);
            // 
            // chkRecordStream
            // 
            this.chkRecordStream.Location = new System.Drawing.Point(91, 300);
            this.chkRecordStream.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.chkRecordStream.Size = new System.Drawing.Size(143, 21);
            this.chkRecordStream.Text = "chkRecordStream";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(687, 398);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.btnCancel.TabIndex = 11;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(579, 398);
            this.btnOK.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.btnOK.TabIndex = 10;
            // 
            // grpChannel.lblStreamChannel
            // 
            this.lblStreamChannel.Visible = false;
            // 
            // grpChannel.txtUsername
            // 
            this.txtUsername.Visible = false;
            // 
            // grpChannel.txtPassword
            // 
            this.txtPassword.Visible = false;
            // 
            // grpChannel.lblLivePassword
            // 
            this.lblLivePassword.Visible = false;
            // 
            // grpChannel.cboStreamChannel
            // 
            this.cboStreamChannel.Size = new System.Drawing.Size(515, 24);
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
            // grpChannel.pictureBox1
            //
            this.pictureBox1.Image = global::Wowza.Properties.Resources.logo_wowza;
            this.pictureBox1.Location = new System.Drawing.Point(3, 15);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(5);
            this.pictureBox1.Size = new System.Drawing.Size(84, 62);
            // 
            // grpChannel.lnkSignUpHere
            // 
            this.lnkSignUpHere.LinkArea = new System.Windows.Forms.LinkArea(0, 13);
            this.lnkSignUpHere.Location = new System.Drawing.Point(95, 370);
            this.lnkSignUpHere.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.lnkSignUpHere.Size = new System.Drawing.Size(103, 17);
            this.lnkSignUpHere.Tag = "https://signup.example/streaming";
            this.lnkSignUpHere.Text = "lnkSignUpHere";
            // 
            // pnlBwTest
            // 
            this.pnlBwTest.Location = new System.Drawing.Point(565, 23);
            this.pnlBwTest.Visible = false;
            // 
            // Advanced Controls
            // 
            this.lblTestBW.Visible = false;
            // 
            // pnlNConfigure.txtnumBitrate
            // 
            this.txtnumBitrate.Margin = new System.Windows.Forms.Padding(5);
            // 
            // pnlNConfigure.cboMode
            // 
            this.cboMode.Size = new System.Drawing.Size(116, 24);
            // 
            // pnlNConfigure.cboAudioCodec
            // 
            this.cboAudioCodec.Size = new System.Drawing.Size(193, 24);
            // 
            // pnlNConfigure.cboAudioBitrate
            // 
            this.cboAudioBitrate.Size = new System.Drawing.Size(97, 24);
            // 
            // pnlNConfigure.cboAudioFormat
            // 
            this.cboAudioFormat.Size = new System.Drawing.Size(149, 24);
            // 
            // pnlNConfigure.pnlMainBorder
            // 
            this.pnlMainBorder.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.pnlMainBorder.Size = new System.Drawing.Size(700, 283);
            // 
            // pnlNConfigure.numMaxBitrate
            // 
            this.numMaxBitrate.Margin = new System.Windows.Forms.Padding(5);
            // 
            // pnlNConfigure.lblChannel
            // 
            this.lblChannel.Visible = false;
            // 
            // pnlNConfigure.lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(637, 300);
            this.lblVersion.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            // 
            // pnlNConfigure.numMaxBitrate2
            // 
            this.numMaxBitrate2.Margin = new System.Windows.Forms.Padding(5);
            // 
            // pnlNConfigure.flpStreamDelay
            // 
            this.flpStreamDelay.Location = new System.Drawing.Point(87, 325);
            this.flpStreamDelay.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // pnlNConfigure.lblStreamDelay
            // 
            this.lblStreamDelay.ForeColor = System.Drawing.Color.White;
            // 
            // grpNetworkConnection
            // 
            this.grpNetworkConnection.Location = new System.Drawing.Point(95, 235);
            this.grpNetworkConnection.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpNetworkConnection.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // pnlNConfigure.cboAdapter
            // 
            this.cboAdapter.Size = new System.Drawing.Size(599, 24);
            // 
            // btnDeleteChannel
            // 
            this.btnDeleteChannel.Location = new System.Drawing.Point(93, 398);
            this.btnDeleteChannel.TabIndex = 9;
            // 
            // lblTranscoder
            // 
            this.lblTranscoder.BackColor = System.Drawing.Color.Black;
            this.lblTranscoder.ForeColor = System.Drawing.Color.White;
            this.lblTranscoder.Location = new System.Drawing.Point(7, 23);
            this.lblTranscoder.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTranscoder.Name = "lblTranscoder";
            this.lblTranscoder.Size = new System.Drawing.Size(88, 25);
            this.lblTranscoder.TabIndex = 0;
            this.lblTranscoder.Text = "lblTranscoder";
            this.lblTranscoder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnAuthorize
            // 
            this.btnAuthorize.ForeColor = System.Drawing.Color.White;
            this.btnAuthorize.Location = new System.Drawing.Point(565, 23);
            this.btnAuthorize.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnAuthorize.Name = "btnAuthorize";
            this.btnAuthorize.Size = new System.Drawing.Size(121, 25);
            this.btnAuthorize.TabIndex = 0;
            this.btnAuthorize.Text = "Authorize";
            // 
            // lblTranscoderDetails
            // 
            this.lblTranscoderDetails.AutoSize = true;
            this.lblTranscoderDetails.Location = new System.Drawing.Point(7, 1);
            this.lblTranscoderDetails.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTranscoderDetails.Name = "lblTranscoderDetails";
            this.lblTranscoderDetails.Size = new System.Drawing.Size(128, 17);
            this.lblTranscoderDetails.TabIndex = 0;
            this.lblTranscoderDetails.Text = "Transcoder Details";
            // 
            // txtTranscoder
            // 
            this.txtTranscoder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTranscoder.BackColor = System.Drawing.SystemColors.Window;
            this.txtTranscoder.Enabled = false;
            this.txtTranscoder.Location = new System.Drawing.Point(95, 23);
            this.txtTranscoder.Margin = new System.Windows.Forms.Padding(5);
            this.txtTranscoder.Name = "txtTranscoder";
            this.txtTranscoder.PasswordChar = '\0';
            this.txtTranscoder.ReadOnly = true;
            this.txtTranscoder.Size = new System.Drawing.Size(467, 25);
            this.txtTranscoder.TabIndex = 0;
            // 
            // WowzaProps
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.ClientSize = new System.Drawing.Size(803, 448);
            this.FetchChannelsOnUsernameInput = false;
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.Name = "WowzaProps";
            this.RequiresLogin = true;
            this.SelectFlashUserAgent = false;
            this.SignUpLinkText = "lnkSignUpHere";
            this.SignUpLinkUrl = "https://signup.example/streaming";
            this.Text = "Wowza Streaming Cloud Properties";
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
