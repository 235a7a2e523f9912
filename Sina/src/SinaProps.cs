/*
 * Provides the settings dialog for one streaming channel, built on a shared channel-properties
 * form that supplies the encoding, bandwidth-test and validation steps. The constructor builds the
 * controls, sets the Api timeout and retry limit, and creates a SinaAuth bound to this form, which
 * then holds the account state every other method reads. On load, saved profile state fills the
 * checkbox, game name and description; on save, the checkbox goes back to the profile and the text
 * goes to Channel. Validation runs in two phases around the base checks. A bandwidth test swaps in
 * fixed channel values and restores them afterwards, and the audio handlers hold unlicensed users
 * to 96 and mono.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using BriviRa.StreamingSdk;
using BriviRa.Quamelix.AddinFramework;
using ContentAlignment = System.Drawing.ContentAlignment;
using Control = System.Windows.Forms.Control;
using DockStyle = System.Windows.Forms.DockStyle;
using Image = System.Drawing.Image;

namespace Sina
{
    public class SinaProps : ChannelPropsForm1
    {
        #region Fields

        public static string ServiceName = "Sina";

        /// <summary>
        /// Static fields initialize in textual order, so ServiceName must stay declared above this
        /// line or MenuName would start as null.
        /// </summary>
        public static string MenuName = ServiceName;

        public static Bitmap ServiceIcon = Properties.Resources.Sina_16x16;

        /// <summary>
        /// Created in the constructor and handed to the base as StreamAuth; it holds the
        /// authorization state, username, channel page URL and the prompt-before-streaming flag
        /// that loading, saving and validation read.
        /// </summary>
        private SinaAuth OAuth;
        /// <summary>
        /// These five fields hold a snapshot only between OnBeforeTestBandwidth and
        /// OnAfterTestBandwidth; outside that window they are null, 0 or false.
        /// </summary>
        private int WidthPreBwTest;
        private int HeightPreBwTest;
        private string NamePreBwTest;
        private string DescriptionPreBwTest;
        private bool DontUseDefaultMixerResolutionPreBwTest;
        private Label lblGameName;
        private XSplit.ControlLibrary.BorderlessTextField txtGameName;
        private Label lblChannelDescription;
        private XSplit.ControlLibrary.BorderlessTextField txtChannelDescription;
        private CheckBox cbPromptDetails;
        private Label lblAccount;
        private XSplit.ControlLibrary.BorderlessTextField txtAccount;
        protected Panel pnlAuthorize;
        protected Label lblAuthorize;

        #endregion

        #region Properties

        public override Guid _serviceId
        {
            get { return new Guid("96EB1C5A-17DE-4e29-BDE2-50A1FBC1EC4A"); }
        }

        protected override bool UseKbitAudioRate
        {
            get { return true; }
        }

        public string mServiceName
        {
            get { return ServiceName; }
        }

        public Guid mServiceId
        {
            get { return ServiceId; }
        }

        #endregion

        public SinaProps()
        {
            // InitializeCustomUIElements attaches handlers to lblAuthorize, which is only created
            // here, so this order must hold.
            InitializeComponent();
            InitializeCustomUIElements();

            _serviceName = ServiceName;
            SetPluginDefaults();

            OAuth = new SinaAuth(this);
            if (!DesignMode) StreamAuth = OAuth;
        }

        private void SetPluginDefaults()
        {
            Api.Timeout = 6000;
            Api.MaxConnectionAttempts = 2;
        }

        #region Validation

        /// <summary>
        /// The base load runs with programmaticChange forced on so that change handlers such as the
        /// audio ones treat its combo updates as code-driven and show no license offer; the earlier
        /// value is restored rather than cleared, and LoadSettings runs after the restore.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            var previousValue = programmaticChange;
            programmaticChange = true;

            base.OnLoad(e);

            programmaticChange = previousValue;
            LoadSettings();
        }

        protected override bool OnBeforeValidate()
        {
            // The && short-circuits, so port 443 is probed (and a prompt shown if it is closed)
            // only after the base check passes.
            var isValidBeforeValidate = base.OnBeforeValidate() && CheckPort443(true);

            if (isValidBeforeValidate)
            {
                // A failed authorization check returns false at once and leaves the password, RTMP
                // URL and stream name unset.
                if (!OAuth.CheckAuthorizationState()) return false;
                SetRequiredValidationProps();
            }

            return isValidBeforeValidate;
        }

        protected override bool OnAfterValidate()
        {
            var isValidAfterValidate = true;

            if (!base.OnAfterValidate()) return false;

            // When details are asked before every broadcast, the disabled text boxes are not
            // checked; otherwise their text goes to OAuth.CheckStreamDetails and its answer is the
            // result.
            if (!cbPromptDetails.Checked)
            {
                var detailsForValidation = new StreamDetails();
                detailsForValidation.GameName = txtGameName.Text;
                detailsForValidation.Description = txtChannelDescription.Text;
                isValidAfterValidate = OAuth.CheckStreamDetails(detailsForValidation);
            }

            return isValidAfterValidate;
        }

        #endregion

        #region Settings

        protected override void Save()
        {
            // SaveProfileData must run before SaveChannelData, because the second one reads
            // OAuth.SetDetailsBeforeStreaming, which the first one sets from the checkbox.
            base.Save();
            SaveProfileData();
            SaveChannelData();
        }

        private void SetRequiredValidationProps()
        {
            // Fills the password box, Channel.RtmpUrl and Channel.StreamName with "0"; this runs
            // only from OnBeforeValidate after the authorization check passes.
            txtPassword.Text = "0";
            Channel.RtmpUrl = "0";
            Channel.StreamName = "0";
        }

        private void LoadSettings()
        {
            // Runs whether or not a profile exists, so the account box and authorize label always
            // match the current authorization state.
            RefreshUIAuthorizedState();

            if (OAuth.HasSavedProfile)
            {
                var setBeforeStreaming = OAuth.SetDetailsBeforeStreaming;
                // Setting Checked to true raises CheckedChanged and disables both text boxes; when
                // the prompt flag is set they keep their empty designer text.
                cbPromptDetails .Checked = setBeforeStreaming;

                if (!setBeforeStreaming)
                {
                    txtGameName.Text = Channel.StreamChannel;
                    txtChannelDescription.Text = Channel.Description;
                }

                if (OAuth.HasSavedAuthentication)
                {
                    OAuth.RefreshProfileData();
                    RefreshUIAuthorizedState();
                }
            }
        }

        private void SaveProfileData()
        {
            OAuth.SetDetailsBeforeStreaming = cbPromptDetails.Checked;
            OAuth.SaveProfileData();
        }

        private void SaveChannelData()
        {
            Channel.Username = OAuth.Username;

            // Blanking the stored values here is why LoadSettings later leaves the text boxes
            // empty for prompting profiles.
            if (OAuth.SetDetailsBeforeStreaming)
            {
                Channel.StreamChannel = string.Empty;
                Channel.Description = string.Empty;
            }
            else
            {
                Channel.StreamChannel = txtGameName.Text;
                Channel.Description = txtChannelDescription.Text;
            }
        }

        /// <summary>
        /// Only ServiceName, the username and the stream channel shape the result; for example,
        /// Username "user1" with an empty or null StreamChannel gives "Sina - user1", and with
        /// StreamChannel "Chess" gives "Sina - user1 - Chess".
        /// </summary>
        public static void SetChannelDisplayName(string menuName, Channel channel, bool escapeAmpersand)
        {
            channel.DisplayName = string.Format(
                                   "{0} - {1}{2}",
                                   ServiceName,
                                   channel.Username,
                                   string.IsNullOrEmpty(channel.StreamChannel) ? "" : " - " + channel.StreamChannel
                               );
        }

        #endregion

        #region Events

        private void cbPromptDetails_CheckedChanged(object sender, EventArgs e)
        {
            var checkbox = sender as CheckBox;
            if (checkbox == null) return;

            // The enabled state is the inverse of the checkbox: checking it disables the game name
            // and description boxes.
            var checkboxState = !checkbox.Checked;
            txtGameName.Enabled = checkboxState;
            txtChannelDescription.Enabled = checkboxState;
        }

        private void lblAuthorize_Click(object sender, EventArgs e)
        {
            ToggleAuthorization();
        }

        #endregion

        #region Authorization

        private void ToggleAuthorization()
        {
            // The state is compared before and after the toggle, so the UI refresh, including the
            // channel fetch behind a loading panel, runs only when authorization actually changed,
            // for example not when a toggle leaves it as it was.
            var hadAuthentication = OAuth.HasSavedAuthentication;
            OAuth.ToggleAuthentication();
            if (hadAuthentication != OAuth.HasSavedAuthentication) RefreshUIAuthorizedState();
        }

        private void RefreshUIAuthorizedState()
        {
            // Authorized shows the username in both boxes and offers deauthorize; unauthorized
            // puts "0" in the hidden username box and a localized prompt in the account box. The
            // channel list and link refresh in both cases.
            if (OAuth.HasSavedAuthentication)
            {
                txtUsername.Text = OAuth.Username;
                txtAccount.Text = OAuth.Username;

                lblAuthorize.Text = GetLocalizedText(StringKey.lblDeauthorize);
            }
            else
            {
                txtUsername.Text = "0";
                txtAccount.Text = GetLocalizedText(StringKey.lblClickAuthorize);

                lblAuthorize.Text = GetLocalizedText(StringKey.lblAuthorize);
            }

            RefreshChannelList();
            RefreshUILink();
        }

        private void RefreshChannelList()
        {
            // The using block disposes the loading panel whether FetchChannels2 returns or throws.
            using (new LoadingPanel(this))
            {
                fetchChannels = true;
                FetchChannels2();
            }
        }

        private void RefreshUILink()
        {
            // Without a channel page URL the link points to the Api register page; with one, the
            // URL is also stored as Channel.Link.
            if (string.IsNullOrEmpty(OAuth.ChannelPageUrl))
            {
                SignUpLinkUrl = Api.GetRegisterUrl();
                SignUpLinkText = GetLocalizedText(StringKey.lblSignUpLink);
            }
            else
            {
                Channel.Link = OAuth.ChannelPageUrl;
                SignUpLinkUrl = OAuth.ChannelPageUrl;
                SignUpLinkText = GetLocalizedText(StringKey.lblChannelPageLink);
            }
        }

        #endregion

        protected override void OnBeforeTestBandwidth()
        {
            // The current name, description, size and resolution flag are saved first, then the
            // channel is forced to a fixed 640x360 test stream that does not use the default mixer
            // resolution.
            NamePreBwTest = Channel.StreamChannel;
            DescriptionPreBwTest = Channel.Description;
            WidthPreBwTest = Channel.VideoWidth;
            HeightPreBwTest = Channel.VideoHeight;
            DontUseDefaultMixerResolutionPreBwTest = Channel.DontUseDefaultMixerResolution;

            Channel.StreamChannel = "XSplit Bandwidth Test";
            Channel.Description = "Autogenerated stream for bandwidth testing.";
            Channel.VideoWidth = 640;
            Channel.VideoHeight = 360;
            Channel.DontUseDefaultMixerResolution = true;
        }

        protected override void OnAfterTestBandwidth()
        {
            Channel.StreamChannel = NamePreBwTest;
            Channel.Description = DescriptionPreBwTest;
            Channel.VideoWidth = WidthPreBwTest;
            Channel.VideoHeight = HeightPreBwTest;
            Channel.DontUseDefaultMixerResolution = DontUseDefaultMixerResolutionPreBwTest;

            // Must follow a matching OnBeforeTestBandwidth; the fields are cleared after the
            // restore so each test pair starts from a fresh snapshot.
            NamePreBwTest = null;
            DescriptionPreBwTest = null;
            WidthPreBwTest = 0;
            HeightPreBwTest = 0;
            DontUseDefaultMixerResolutionPreBwTest = false;
        }

        protected override void OnAudioBitrateChanged(object sender, System.ComponentModel.CancelEventArgs e)
        {
            base.OnAudioBitrateChanged(sender, e);
            var audiobitratecombo = sender as ComboBox;
            // Returns unless the host is unlicensed and the pick is not "96". For example, an
            // unlicensed user who picks "128" has the change canceled, sees the AAC offer, and the
            // combo is set to "96". The change event raised by that set sees programmaticChange on
            // and "96", so it returns early and shows no second offer.
            if (audiobitratecombo == null || Host.HasLicense() || audiobitratecombo.Text.Equals("96")) return;
            e.Cancel = true;
            bool prevProgrammaticChange = programmaticChange;
            if (!prevProgrammaticChange) PromptLicenseOffer("AAC", null);

            programmaticChange = true;
            audiobitratecombo.Text = "96";
            programmaticChange = prevProgrammaticChange;
        }

        protected override void OnAudioFormatChanged(object sender, System.ComponentModel.CancelEventArgs e)
        {
            base.OnAudioFormatChanged(sender, e);
            var audioformatcombo = sender as ComboBox;
            // Every "stereo" in the selected text becomes "mono". The change event raised by that
            // set no longer finds "stereo", so it returns at once; the offer is shown only for
            // user-driven changes.
            if (audioformatcombo == null || Host.HasLicense() || !audioformatcombo.Text.Contains("stereo")) return;
            e.Cancel = true;
            bool prevProgrammaticChange = programmaticChange;
            if (!prevProgrammaticChange) PromptLicenseOffer("AAC", null);

            programmaticChange = true;
            audioformatcombo.Text = audioformatcombo.Text.Replace("stereo", "mono");
            programmaticChange = prevProgrammaticChange;
        }


        protected override XSplit.ControlLibrary.VideoEncodingConfig GetVideoEncodingConfigDialog()
        {
            return new VecOverridableDefaults(GetChannelDefaultsFromUi());
        }

        private Channel GetChannelDefaultsFromUi()
        {
            // BufferSize and MaxBitrate both take numMaxBitrate2 as a string, so a value of 2500
            // sets both to "2500"; CBR comes from _cbrmode.
            var channel = ChannelDefaults2.Clone();
            channel.BufferSize = channel.MaxBitrate = numMaxBitrate2.Value.ToString();
            channel.CBR = _cbrmode;
            return channel;
        }

        internal string GetLocalizedText(StringKey key)
        {
            return GetLocalizedText(key.Value);
        }

        internal void ShowError(StringKey key)
        {
            XSplit.ControlLibrary.frmMessageBox.Show(GetLocalizedText(key), Text, MessageBoxButtons.OK,
                      MessageBoxIcon.Warning);
        }

        internal void ShowError(string message)
        {
            XSplit.ControlLibrary.frmMessageBox.Show(message, Text, MessageBoxButtons.OK,
                      MessageBoxIcon.Warning);
        }

        internal void EraseProfileData(string profileId, string name)
        {
            SetProfileData(profileId, name, null);
        }

        /// <summary>
        /// Any exception from reading, including the cast and serialization errors that
        /// GetProfileData rethrows, erases the stored entry and yields default(T), such as null or
        /// 0.
        /// </summary>
        internal T GetProfileDataUpdatable<T>(string profileId, string name)
        {
            try
            {
                return GetProfileData<T>(profileId, name);
            }
            catch
            {
                EraseProfileData(profileId, name);
                return default(T);
            }
        }

        public new T GetProfileData<T>(string profileId, string name)
        {
            // && binds tighter than ||, so the profile is reloaded when the list is null or empty,
            // or when it has a non-empty Id that differs from profileId.
            if (_serviceProfiles == null
                || _serviceProfiles.Count == 0
                || !string.IsNullOrEmpty(_serviceProfiles.Id)
                && profileId != _serviceProfiles.Id)
                LoadServiceProfile(profileId);

            // After a failed load an empty list tagged with profileId is created, and an empty
            // list gets one blank entry, so index 0 below always exists; only that first entry is
            // ever read.
            if (_serviceProfiles == null) _serviceProfiles = new ServicePropertiesList { Id = profileId };
            if (_serviceProfiles.Count == 0) _serviceProfiles.Add(new ServiceProperties());

            var serviceProfile = _serviceProfiles[0];
            var nameData = serviceProfile.GetDataProperty(name);

            var result = default(T);
            try
            {
                result = Deserialize<T>(nameData);
            }
            catch (Exception e)
            {
                // Cast and serialization errors are rethrown with their stack intact for
                // GetProfileDataUpdatable to handle; any other exception is swallowed and
                // default(T) is returned.
                if (e is InvalidCastException || e is SerializationException) throw;
            }
            return result;
        }

        private static T Deserialize<T>(byte[] data)
        {
            var result = default(T);

            // Null data, or bytes that decode to null, give default(T). Otherwise
            // Convert.ChangeType converts the object, so a stored int 5 read as string gives "5",
            // and an object with no conversion throws InvalidCastException.
            var obj = data == null ? null : ChannelProps.BytesToObject(data);
            if (obj != null)
            {
                result = (T)Convert.ChangeType(obj, typeof(T));
            }

            return result;
        }

        /// <summary>
        /// Re apply resource settings onto elements because VS sometimes forgets to.
        /// </summary>
        private void InitializeCustomUIElements()
        {
            SetDefaultButtonBehavior(lblAuthorize);
        }

        /// <summary>
        /// This is the only place Click is wired to lblAuthorize_Click; calling it twice on the
        /// same control would toggle authorization twice per click.
        /// </summary>
        private void SetDefaultButtonBehavior(Control button)
        {
            button.BackgroundImage = BriviRa.Quamelix.AddinFramework.Properties.Resources.button_bg;
            button.MouseDown += lbl_MouseDown;
            button.Leave += lbl_Leave;
            button.MouseHover += lbl_MouseHover;
            button.MouseLeave += lbl_MouseLeave;
            button.MouseUp += lbl_MouseUp;
            button.Paint += lbl_Paint;
            button.Click += lblAuthorize_Click;
        }

        internal Form GetMainForm()
        {
            // The cast throws InvalidCastException if the host returns something other than a
            // Form.
            return (Form)Host.CallFunction2("getmainform");
        }

        internal IWin32Window GetFormHandle()
        {
            return Control.FromHandle(Handle);
        }

        /// <summary>
        /// These internal wrappers let other classes in this assembly reach the protected port-443
        /// check and prompt of the base form.
        /// </summary>
        internal bool CheckPort443Int(bool showPromptIfClosed)
        {
            return CheckPort443(showPromptIfClosed);
        }

        internal void ShowPrompt_Port443BlockedInt(IWin32Window owner)
        {
            ShowPrompt_Port443Blocked(owner, ServiceName);
        }

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Hides and zero-sizes the base ingest, stream-channel, username and password controls,
        /// then lays out the account, game name, description, prompt checkbox and authorize panel
        /// in grpChannel. Each SetChildIndex(…, 0) moves a control to the front, so the last call
        /// leaves pnlAuthorize topmost. It also sets RequiresLogin to true and
        /// FetchChannelsOnUsernameInput to false.
        /// </summary>
        private void InitializeComponent()
        {
            lblGameName = new System.Windows.Forms.Label();
            txtGameName = new XSplit.ControlLibrary.BorderlessTextField();
            lblChannelDescription = new System.Windows.Forms.Label();
            txtChannelDescription = new XSplit.ControlLibrary.BorderlessTextField();
            cbPromptDetails = new System.Windows.Forms.CheckBox();
            lblAccount = new System.Windows.Forms.Label();
            txtAccount = new XSplit.ControlLibrary.BorderlessTextField();
            lblAuthorize = new System.Windows.Forms.Label();
            pnlAuthorize = new System.Windows.Forms.Panel();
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
            pnlAuthorize.SuspendLayout();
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
            cboIngest.Location = new System.Drawing.Point(-84, 0);
            cboIngest.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            cboIngest.Size = new System.Drawing.Size(75, 24);
            cboIngest.Visible = false;
            // 
            // grpChannel
            // 
            grpChannel.Controls.Add(pnlAuthorize);
            grpChannel.Controls.Add(lblAccount);
            grpChannel.Controls.Add(txtAccount);
            grpChannel.Controls.Add(cbPromptDetails);
            grpChannel.Controls.Add(lblChannelDescription);
            grpChannel.Controls.Add(txtChannelDescription);
            grpChannel.Controls.Add(lblGameName);
            grpChannel.Controls.Add(txtGameName);
            grpChannel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            grpChannel.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            grpChannel.Size = new System.Drawing.Size(692, 138);
            grpChannel.Controls.SetChildIndex(this.lblLivePassword, 0);
            grpChannel.Controls.SetChildIndex(this.txtPassword, 0);
            grpChannel.Controls.SetChildIndex(this.lblIngest, 0);
            grpChannel.Controls.SetChildIndex(this.cboIngest, 0);
            grpChannel.Controls.SetChildIndex(this.txtUsername, 0);
            grpChannel.Controls.SetChildIndex(this.lblLiveUsername, 0);
            grpChannel.Controls.SetChildIndex(this.lblStreamChannel, 0);
            grpChannel.Controls.SetChildIndex(this.cboStreamChannel, 0);
            grpChannel.Controls.SetChildIndex(this.pnlBwTest, 0);
            grpChannel.Controls.SetChildIndex(this.lblChannel, 0);
            grpChannel.Controls.SetChildIndex(this.txtGameName, 0);
            grpChannel.Controls.SetChildIndex(this.lblGameName, 0);
            grpChannel.Controls.SetChildIndex(this.txtChannelDescription, 0);
            grpChannel.Controls.SetChildIndex(this.lblChannelDescription, 0);
            grpChannel.Controls.SetChildIndex(this.cbPromptDetails, 0);
            grpChannel.Controls.SetChildIndex(this.txtAccount, 0);
            grpChannel.Controls.SetChildIndex(this.lblAccount, 0);
            grpChannel.Controls.SetChildIndex(this.pnlAuthorize, 0);
            // 
            // chkRecordStream
            // 
            chkRecordStream.Checked = true;
            chkRecordStream.CheckState = System.Windows.Forms.CheckState.Checked;
            chkRecordStream.Location = new System.Drawing.Point(91, 388);
            chkRecordStream.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // btnCancel
            // 
            btnCancel.Location = new System.Drawing.Point(691, 472);
            btnCancel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            btnCancel.TabIndex = 11;
            // 
            // btnOK
            // 
            btnOK.Location = new System.Drawing.Point(583, 472);
            btnOK.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            btnOK.TabIndex = 10;
            // 
            // lblStreamChannel
            // 
            lblStreamChannel.Location = new System.Drawing.Point(0, 0);
            lblStreamChannel.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            lblStreamChannel.Size = new System.Drawing.Size(0, 0);
            lblStreamChannel.Visible = false;
            // 
            // txtUsername
            // 
            txtUsername.Enabled = false;
            txtUsername.Location = new System.Drawing.Point(0, 0);
            txtUsername.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            txtUsername.Size = new System.Drawing.Size(76, 0);
            txtUsername.Visible = false;
            // 
            // lblLiveUsername
            // 
            lblLiveUsername.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            lblLiveUsername.Size = new System.Drawing.Size(0, 0);
            // 
            // txtPassword
            // 
            txtPassword.Enabled = false;
            txtPassword.Location = new System.Drawing.Point(0, 0);
            txtPassword.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            txtPassword.Size = new System.Drawing.Size(76, 0);
            txtPassword.Visible = false;
            // 
            // lblLivePassword
            // 
            lblLivePassword.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            lblLivePassword.Size = new System.Drawing.Size(0, 0);
            // 
            // cboStreamChannel
            // 
            cboStreamChannel.Location = new System.Drawing.Point(-91, 0);
            cboStreamChannel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            cboStreamChannel.Size = new System.Drawing.Size(75, 24);
            cboStreamChannel.Visible = false;
            // 
            // grpVideoEncoding
            // 
            grpVideoEncoding.Location = new System.Drawing.Point(95, 164);
            grpVideoEncoding.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            grpVideoEncoding.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // grpAudioEncoding
            // 
            grpAudioEncoding.Location = new System.Drawing.Point(95, 261);
            grpAudioEncoding.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            grpAudioEncoding.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // pictureBox1
            // 
            pictureBox1.Image = global::Sina.Properties.Resources.Sina_large;
            pictureBox1.Location = new System.Drawing.Point(3, 15);
            pictureBox1.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            pictureBox1.Size = new System.Drawing.Size(85, 79);
            // 
            // lnkSignUpHere
            // 
            lnkSignUpHere.Location = new System.Drawing.Point(93, 442);
            lnkSignUpHere.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            // 
            // pnlBwTest
            // 
            pnlBwTest.Location = new System.Drawing.Point(565, 106);
            // 
            // txtnumBitrate
            // 
            txtnumBitrate.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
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
            pnlMainBorder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            pnlMainBorder.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            pnlMainBorder.Size = new System.Drawing.Size(700, 370);
            // 
            // cboMode
            // 
            cboMode.Size = new System.Drawing.Size(116, 24);
            // 
            // numMaxBitrate
            // 
            numMaxBitrate.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            // 
            // lblVersion
            // 
            lblVersion.Location = new System.Drawing.Point(641, 388);
            lblVersion.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            // 
            // numMaxBitrate2
            // 
            numMaxBitrate2.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            // 
            // flpStreamDelay
            // 
            flpStreamDelay.Location = new System.Drawing.Point(87, 411);
            flpStreamDelay.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // grpNetworkConnection
            // 
            grpNetworkConnection.Location = new System.Drawing.Point(95, 324);
            grpNetworkConnection.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            grpNetworkConnection.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // cboAdapter
            // 
            cboAdapter.Size = new System.Drawing.Size(599, 24);
            // 
            // btnDeleteChannel
            // 
            btnDeleteChannel.Location = new System.Drawing.Point(93, 472);
            btnDeleteChannel.TabIndex = 9;
            // 
            // lblGameName
            // 
            lblGameName.BackColor = System.Drawing.Color.Black;
            lblGameName.ForeColor = System.Drawing.Color.White;
            lblGameName.Location = new System.Drawing.Point(7, 49);
            lblGameName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lblGameName.Name = "lblGameName";
            lblGameName.Size = new System.Drawing.Size(93, 26);
            lblGameName.TabIndex = 49;
            lblGameName.Text = "Game Name:";
            lblGameName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtGameName
            // 
            txtGameName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            txtGameName.BackColor = System.Drawing.SystemColors.Window;
            txtGameName.Location = new System.Drawing.Point(100, 49);
            txtGameName.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            txtGameName.Name = "txtGameName";
            txtGameName.PasswordChar = '\0';
            txtGameName.ReadOnly = false;
            txtGameName.Size = new System.Drawing.Size(587, 25);
            txtGameName.TabIndex = 50;
            // 
            // lblChannelDescription
            // 
            lblChannelDescription.BackColor = System.Drawing.Color.Black;
            lblChannelDescription.ForeColor = System.Drawing.Color.White;
            lblChannelDescription.Location = new System.Drawing.Point(7, 78);
            lblChannelDescription.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lblChannelDescription.Name = "lblChannelDescription";
            lblChannelDescription.Size = new System.Drawing.Size(93, 26);
            lblChannelDescription.TabIndex = 51;
            lblChannelDescription.Text = "Description:";
            lblChannelDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtChannelDescription
            // 
            txtChannelDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            txtChannelDescription.BackColor = System.Drawing.SystemColors.Window;
            txtChannelDescription.Location = new System.Drawing.Point(100, 78);
            txtChannelDescription.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            txtChannelDescription.Name = "txtChannelDescription";
            txtChannelDescription.PasswordChar = '\0';
            txtChannelDescription.ReadOnly = false;
            txtChannelDescription.Size = new System.Drawing.Size(587, 25);
            txtChannelDescription.TabIndex = 52;
            // 
            // cbPromptDetails
            // 
            cbPromptDetails.AutoSize = true;
            cbPromptDetails.ForeColor = System.Drawing.Color.White;
            cbPromptDetails.Location = new System.Drawing.Point(8, 110);
            cbPromptDetails.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            cbPromptDetails.Name = "cbPromptDetails";
            cbPromptDetails.Size = new System.Drawing.Size(247, 21);
            cbPromptDetails.TabIndex = 53;
            cbPromptDetails.Text = "Set details before every broadcast";
            cbPromptDetails.UseVisualStyleBackColor = true;
            cbPromptDetails.CheckedChanged += new EventHandler(this.cbPromptDetails_CheckedChanged);
            // 
            // lblAccount
            // 
            lblAccount.BackColor = System.Drawing.Color.Black;
            lblAccount.ForeColor = System.Drawing.Color.White;
            lblAccount.Location = new System.Drawing.Point(7, 21);
            lblAccount.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lblAccount.Name = "lblAccount";
            lblAccount.Size = new System.Drawing.Size(93, 26);
            lblAccount.TabIndex = 54;
            lblAccount.Text = "Username:";
            lblAccount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtAccount
            // 
            txtAccount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            txtAccount.BackColor = System.Drawing.SystemColors.Window;
            txtAccount.Enabled = false;
            txtAccount.Location = new System.Drawing.Point(100, 21);
            txtAccount.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            txtAccount.Name = "txtAccount";
            txtAccount.PasswordChar = '\0';
            txtAccount.ReadOnly = true;
            txtAccount.Size = new System.Drawing.Size(461, 25);
            txtAccount.TabIndex = 55;
            // 
            // lblAuthorize
            // 
            lblAuthorize.Dock = System.Windows.Forms.DockStyle.Fill;
            lblAuthorize.ForeColor = System.Drawing.Color.White;
            lblAuthorize.Location = new System.Drawing.Point(0, 0);
            lblAuthorize.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lblAuthorize.Name = "lblAuthorize";
            lblAuthorize.Size = new System.Drawing.Size(121, 25);
            lblAuthorize.TabIndex = 0;
            lblAuthorize.Text = "Authorize";
            lblAuthorize.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlAuthorize
            // 
            pnlAuthorize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            pnlAuthorize.BackColor = System.Drawing.Color.Transparent;
            pnlAuthorize.Controls.Add(this.lblAuthorize);
            pnlAuthorize.Location = new System.Drawing.Point(565, 21);
            pnlAuthorize.Margin = new System.Windows.Forms.Padding(0);
            pnlAuthorize.Name = "pnlAuthorize";
            pnlAuthorize.Size = new System.Drawing.Size(121, 25);
            pnlAuthorize.TabIndex = 56;
            // 
            // SinaProps
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            ClientSize = new System.Drawing.Size(803, 514);
            FetchChannelsOnUsernameInput = false;
            Location = new System.Drawing.Point(0, 0);
            Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            Name = "SinaProps";
            RequiresLogin = true;
            SelectFlashUserAgent = false;
            Text = "Sina Properties";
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
            pnlAuthorize.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Private Variables & Proeprties

        /// <summary>
        /// Stays null unless designer code assigns it, which is why Dispose checks it before
        /// disposing.
        /// </summary>
        private IContainer components = null;

        #endregion
    }
}
