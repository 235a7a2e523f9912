/*
 * Properties form for one streaming channel, built on a shared channel-properties base form. An
 * OAuth helper is created for the form and becomes the base form's authenticator at run time. The
 * UI shows the authorization state, reloads the account's channel list, and runs a setup wizard
 * either when a channel is created or on demand. Any channel assigned to the form is first laid
 * over a clone of the service defaults, and the buffer size is raised to at least a multiple of
 * the maximum bitrate before settings are fixed. Per-profile values are read from the first entry
 * of a service profile list, which is reloaded whenever it belongs to another profile.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.StreamingSdk;
using System.Reflection;
using BriviRa.StreamingSdk.Api;
using XSplit.ControlLibrary;
using System.Security;
using UStreamAddIn.Properties;
using Vestris;
using System.Runtime.InteropServices;

namespace UStreamAddIn
{
    public class UStreamProps : ChannelPropsForm1
    {
        /// <summary>
        /// Copied into _serviceName by the constructor and returned by mServiceName, so every
        /// instance reports the same name.
        /// </summary>
        public static string ServiceName = "UStream";
        public static string MenuName = "Ustream";
        public static System.Drawing.Bitmap ServiceIcon = Resources._16x16_Ustream;

        OAuthUStream OAuth;
        Api ApiInstance;

        public override Guid _serviceId
        {
            get
            {
                return new Guid("6A5FF16A-3CEF-420e-89A8-6A7743B53D5C");
            }
        }

        bool IsSpeexSupported
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// IsSpeexSupported always returns true, so the second term is always false and this simply
        /// follows base.AacEnabled.
        /// </summary>
        protected internal override bool AacEnabled
        {
            get
            {
                return base.AacEnabled || !IsSpeexSupported;
            }
        }

        protected override bool UseKbitAudioRate
        {
            get
            {
                return true;
            }
        }

        protected internal override string FlashUserAgent
        {
            get { return Api.FlashVer; }
        }

        public string mServiceName
        {
            get
            {
                return ServiceName;
            }
        }

        public Guid mServiceId
        {
            get
            {
                return this.ServiceId;
            }
        }

        // Designer compatibility
        public UStreamProps()
        {
            InitializeComponent();
            InitializeCustomUIElements();

            _serviceName = ServiceName;

            // The helper is created after InitializeComponent so it can work against the finished
            // form. It becomes StreamAuth only outside design mode, so the designer never wires
            // authentication.
            OAuth = new OAuthUStream(this);

            if (!DesignMode)
                StreamAuth = OAuth;

            // The form and the OAuth helper share one Api object.
            ApiInstance = OAuth.ApiInstance;
        }

        public UStreamProps(ChannelPropsArgs args)
            : this()
        {
            // If args is null, streaming stays false, no wizard runs and the wizard button stays
            // enabled.
            bool streaming = false;
            if (args != null)
            {
                isAdding = args.ShowWizardOnLoad;

                Host = args.AddinHost;
                Channel = args.Channel;
                devDebug = args.GetIntegerProperty("devDebug") == 1;
                pvDebug = args.GetIntegerProperty("pvDebug") == 1;

                // TryParse leaves streaming false when the host property is missing or unparsable.
                Boolean.TryParse(Host.GetProperty("isstreaming"), out streaming);

                // The && and || short-circuit, so the wizard is never shown while the host is
                // streaming. Both that case and a wizard result other than OK throw, so the caller
                // abandons creating the channel.
                if (args.ShowWizardOnLoad && (streaming || ShowWizardDialog(0) != System.Windows.Forms.DialogResult.OK))
                {
                    throw new ChannelPropsCanceledException("wizard cancelled by user.");
                }
            }

            btnSetupWizard.Enabled = !streaming;
        }


        protected internal override void SetChannelToUi()
        {
            //suppress channel fetching while initializing the ui
            fetchChannels = false;

            base.SetChannelToUi();

            // Only a saved authorization with a username can fill an empty channel username. In
            // every other case the channel's username, even an empty one, overwrites the helper's.
            if (OAuth.HasSavedAuthentication && !String.IsNullOrEmpty(OAuth.Username) && String.IsNullOrEmpty(Channel.Username))
            {
                Channel.Username = OAuth.Username;
            }
            else
            {
                OAuth.Username = Channel.Username;
            }

            LoadSettings();
        }

        public override IStreamStat CreateStreamMonitor(string channelName)
        {
            return new UStreamStreamMonitor(this, channelName);
        }
        #region ui event handlers

        private void LoadSettings()
        {
            RefreshUIAuthorizedState();
        }

        private void lblAuthorize_Click(object sender, EventArgs e)
        {
            ToggleAuthorization();
        }

        private void ToggleAuthorization()
        {
            // The UI is refreshed only when the toggle actually changed the state. For example, an
            // authorization the user abandons leaves the labels as they were.
            bool wasAuthenticated = OAuth.HasSavedAuthentication;

            OAuth.ToggleAuthentication(this);

            if (wasAuthenticated != OAuth.HasSavedAuthentication)
                RefreshUIAuthorizedState();
        }

        private void RefreshUIAuthorizedState()
        {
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

            // Every authorization change therefore also reloads the channel list.
            RefreshChannelList();
        }

        private void RefreshChannelList()
        {
            // The using block removes the loading overlay even if FetchChannels throws.
            using (var loader = new LoadingPanel(this))
            {
                fetchChannels = true;
                FetchChannels();
                // The channel's saved stream channel wins. When it is empty, the account's default
                // channel is shown instead.
                cboStreamChannel.Text = String.IsNullOrEmpty(Channel.StreamChannel) ? OAuth.DefaultChannel : Channel.StreamChannel;
                cboStreamChannel.Enabled = OAuth.HasSavedAuthentication;
            }
        }

        #region custom validation stage handlers

        protected override bool OnBeforeValidate()
        {
            // The authorization check and the hidden password value happen only after the base
            // pre-validation passes. A failed authorization check stops validation by returning
            // false.
            bool ret = base.OnBeforeValidate();

            if (ret)
            {
                if (!OAuth.CheckAuthorizationState())
                    return false;

                SetRequiredValidationProps();
            }

            return ret;
        }

        protected override bool OnAfterValidate()
        {
            if (!base.OnAfterValidate())
                return false;

            return true;
        }

        protected internal override void Save()
        {
            // Channel settings are saved by the base form first, then the helper stores its user
            // data.
            base.Save();
            OAuth.SaveUserData();
        }

        private void SetRequiredValidationProps()
        {
            txtPassword.Text = "0";
        }
        #endregion
        #endregion
        #region utils

        internal string GetLocalizedText(StringKey key)
        {
            return GetLocalizedText(key.Value);
        }

        internal void ShowError(StringKey key)
        {
            frmMessageBox.Show(GetLocalizedText(key), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        internal void ShowError(string message)
        {
            frmMessageBox.Show(message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        private void btnSetupWizard_Click(object sender, EventArgs e)
        {
            // The current UI edits are pushed into Channel first, so the wizard starts from what
            // the user sees.
            SetChannelFromUi();
            bool wasAuthenticated = OAuth.HasSavedAuthentication;
            if (ShowWizardDialog(AutoSetup.AUTOSETUP_MODE_EDIT) == System.Windows.Forms.DialogResult.OK)
            {
                // programmaticChange is true while the UI is reloaded from the wizard's channel
                // and the ingest box is set to the auto entry, then it is reset.
                programmaticChange = true;
                SetChannelToUi();
                cboIngest.Text = GetLocalizedText(StringKey.lblAutoIngestName);
                programmaticChange = false;
            }
            else
            {
                // If the cancelled wizard authorized an account that was not authorized before,
                // toggling again undoes that authorization.
                bool nowAuthenticated = OAuth.HasSavedAuthentication;
                if (!wasAuthenticated && nowAuthenticated)
                    OAuth.ToggleAuthentication(this);
            }
        }
        #endregion

        private System.Windows.Forms.DialogResult ShowWizardDialog(byte mode)
        {
            using (var setup = CreateAutoSetup(mode))
            {
                // The dialog's parent is this form when it is visible, otherwise its Owner, and
                // when there is no owner the host's main form from "getmainform".
                var parent = Visible ? this : Owner == null ? (Form)Host.CallFunction2("getmainform") : Owner;

                // The wizard copies the parent's topmost state so it is not hidden behind a
                // topmost parent.
                if (XSplit.ControlLibrary.Win32.IsWindowTopMost(parent.Handle))
                    setup.TopMost = true;

                var dialogResult = setup.ShowDialog(parent);
                if (dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    // This goes through the Channel override below, so the wizard's result is
                    // merged over the defaults. An empty stream-channel or ingest list marks
                    // channels for fetching.
                    Channel = setup.Channel;
                    if (cboStreamChannel.Items.Count == 0 || cboIngest.Items.Count == 0)
                    {
                        fetchChannels = true;
                    }
                }
                return dialogResult;
            }
        }

        private AutoSetup CreateAutoSetup(byte mode)
        {
            AutoSetup setup = new AutoSetup(this);
            setup.Mode = mode;
            setup.Host = Host;
            setup.Channel = Channel;
            setup.DefaultCodec = DefaultCodec;
            setup.Icon = this.Icon;
            setup.LinkColors = new LinkColors
            {
                ActiveLinkColor = System.Drawing.Color.SteelBlue,
                LinkColor = System.Drawing.Color.SteelBlue,
                DisabledLinkColor = System.Drawing.Color.CornflowerBlue,
                VisitedLinkColor = System.Drawing.Color.LightSteelBlue
            };
            setup.UseDefaultStageResolution = UseDefaultStageResolution;
            setup.pvDebug = pvDebug;
            setup.devDebug = devDebug;

            return setup;
        }

        public override Channel Channel
        {
            get
            {
                return base.Channel;
            }
            set
            {
                // Assigning null clears the base channel. Otherwise the result is always a fresh
                // clone of ChannelDefaults2 with value copied over it.
                Channel channel = null;

                if (value != null)
                {
                    Channel defaults = ChannelDefaults2.Clone();

                    // When value brings its own x264 presets, the defaults' preset and command
                    // files are recombined and split again, and the defaults' presets are dropped
                    // so only value's presets remain after the copy.
                    if (value.X264Presets != null && value.X264Presets.Length > 0)
                    {
                        SplitPresetsAndCommandsFiles(CombinePresetsAndCommandsFiles(defaults), defaults);
                        if (defaults.X264Presets != null && defaults.X264Presets.Length > 0)
                        {
                            defaults.X264Presets = null;
                        }
                    }

                    channel = defaults;

                    channel.CopyFrom2(value);

                    // CodecCommands and Quality are set again from value, so the result holds
                    // value's versions whatever CopyFrom2 did with them.
                    if (channel.CodecCommands != value.CodecCommands)
                        channel.CodecCommands = value.CodecCommands;
                    if (channel.Quality != value.Quality)
                        channel.Quality = value.Quality;
                }

                base.Channel = channel;
            }
        }

        protected override VideoEncodingConfig GetVideoEncodingConfigDialog()
        {
            return new UStreamVideoEncodingConfig(GetChannelDefaultsFromUi());
        }

        Channel GetChannelDefaultsFromUi()
        {
            // Builds a defaults clone that carries the UI's current buffer size, maximum bitrate
            // and CBR mode, for the video encoding dialog.
            Channel channel = ChannelDefaults2.Clone();
            
            channel.BufferSize        = lblNVBuffer.Text;
            channel.MaxBitrate        = numMaxBitrate2.Value.ToString();
            channel.CBR               = _cbrmode;
            return channel;
        }

        protected override void OnBeforeFixChannelSettings(bool isEditing)
        {
            base.OnBeforeFixChannelSettings(isEditing);
            CustomFixChannelSettings(Channel);
        }

        internal void CustomFixChannelSettings(Channel channel)
        {
            if (channel == null)
                return;

            // Pre-installed channels are reset to the defaults before the buffer check, so the
            // check applies to the default values.
            if (channel.IsPreInstalled)
                channel.CopyFrom2(ChannelDefaults2);

            FixBufferSize(channel);
            ForceChannelDefaults(channel);
        }

        //buffer size cannot be smaller than a multiple of maxbitrate
        void FixBufferSize(Channel channel)
        {
            decimal maxbitrate;
            // A "k" suffix is stripped before parsing. A value that cannot be parsed leaves 0, so
            // an unparsable bitrate gives a minimum of 0 and changes nothing.
            decimal.TryParse(channel.MaxBitrate.Replace("k", ""), out maxbitrate);

            decimal minbuffersize = MaxBitrateToBufferSizeMultiplier * maxbitrate;

            decimal buffersize;
            decimal.TryParse(channel.BufferSize.Replace("k", ""), out buffersize);

            // For example, with a multiplier of 2, MaxBitrate "2500k" gives a minimum of 5000, so
            // a buffer of "3000k" becomes "5000k". The "0k" format rounds the result to a whole
            // number.
            if (buffersize < minbuffersize)
                channel.BufferSize = minbuffersize.ToString("0k");
        }

        void ForceChannelDefaults(Channel channel)
        {
            if (channel == null)
                return;
        }

        void ForceVideoDefaults(Channel channel)
        {
            if (String.IsNullOrEmpty(channel.CBR))
                channel.CBR = ChannelDefaults2.CBR;
            if (String.IsNullOrEmpty(channel.KeyInt))
                channel.KeyInt = ChannelDefaults2.KeyInt;
        }

        internal void EraseProfileData(string profileId, string name)
        {
            // Storing null is how an entry is erased.
            SetProfileData(profileId, name, null);
        }

        internal T GetProfileDataUpdatable<T>(string profileId, string name)
        {
            // Any exception from the read erases that entry and returns default(T), so a later
            // read starts clean.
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

        internal T GetProfileData<T>(string profileId, string name)
        {
            T result = default(T);
            // The list is reloaded when it is null or empty, or when it carries a different
            // profile's Id. A list with an empty Id is reused for any profile.
            if (_serviceProfiles == null || _serviceProfiles.Count == 0 || 
                (!String.IsNullOrEmpty(_serviceProfiles.Id) && profileId != _serviceProfiles.Id))
                LoadServiceProfile(profileId);

            // After these two lines a first entry always exists, even if loading produced nothing.
            if (_serviceProfiles == null) _serviceProfiles = new ServicePropertiesList { Id = profileId };

            if (_serviceProfiles.Count == 0) _serviceProfiles.Add(new ServiceProperties());
            var profile = _serviceProfiles[0];

            var bytes = profile.GetDataProperty(name);
            object val = (bytes == null) ? null : BytesToObject(bytes);
            if (val != null)
            {
                try
                {
                    // Only InvalidCastException and SerializationException are rethrown. Other
                    // conversion errors leave default(T); for example, a stored "abc" read as int
                    // gives a FormatException and returns 0.
                    result = (T)Convert.ChangeType(val, typeof(T));
                }
                catch (Exception e)
                {
                    if (e is InvalidCastException || e is System.Runtime.Serialization.SerializationException)
                        throw;
                }
            }

            return result;
        }

        private void InitializeCustomUIElements()
        {
            SetDefaultButtonBehavior(lblAuthorize);
        }

        private void SetDefaultButtonBehavior(Control button)
        {
            // The control gets the shared button background and button-style mouse and paint
            // handlers.
            button.BackgroundImage = global::BriviRa.Quamelix.AddinFramework.Properties.Resources.button_bg;
            button.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbl_MouseDown);
            button.Leave += new System.EventHandler(this.lbl_Leave);
            button.MouseHover += new System.EventHandler(this.lbl_MouseHover);
            button.MouseLeave += new System.EventHandler(this.lbl_MouseLeave);
            button.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lbl_MouseUp);
            button.Paint += new System.Windows.Forms.PaintEventHandler(this.lbl_Paint);
            // Every control passed here toggles authorization when clicked. This is the only place
            // the authorize label gets its click handler.
            button.Click += new EventHandler(this.lblAuthorize_Click);
        }
        protected override void OnTestBwSuccess(TestBandwidthEventArgs obj)
        {
            base.OnTestBwSuccess(obj);
            // Everything from the first '?' on is dropped before the URL is matched, so "a?b"
            // selects "a".
            cboIngest.SelectedValue = obj.BestLocationUrl.Split('?')[0];     
        }

        protected override void Dispose(bool disposing)
        {
            // The logo image and _oAuth are cleared before the components and the base form are
            // disposed.
            pictureBox1.Image = null;
            
            _oAuth = null;

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Shows a loading image over the whole parent form for the lifetime of a using block. The
        /// PictureBox is created on first access with the parent's back color and fills the form.
        /// </summary>
        internal class LoadingPanel : IDisposable
        {
            Form Parent;
            System.Windows.Forms.PictureBox _loadingIndicator;
            System.Windows.Forms.PictureBox LoadingIndicator
            {
                get
                {
                    if (_loadingIndicator == null)
                    {
                        _loadingIndicator = new PictureBox
                        {
                            BackColor = Parent.BackColor,
                            Image = global::BriviRa.Quamelix.AddinFramework.Properties.Resources.download,
                            SizeMode = PictureBoxSizeMode.CenterImage,
                            Dock = DockStyle.Fill
                        };
                    }
                    return _loadingIndicator;
                }
            }

            public LoadingPanel(Form parent)
            {
                Parent = parent;
                Parent.SuspendLayout();
                Parent.Controls.Add(LoadingIndicator);
                Parent.ResumeLayout();
                // The indicator is brought to the front so it covers the controls that were added
                // earlier.
                ShowLoadingIndicator();
            }
            protected virtual void ShowLoadingIndicator()
            {
                LoadingIndicator.BringToFront();
                LoadingIndicator.Show();
            }

            protected virtual void HideLoadingIndicator()
            {
                LoadingIndicator.Hide();
            }

            public void Dispose()
            {
                HideLoadingIndicator();
                Parent.SuspendLayout();
                // The image is detached and the PictureBox is removed from the parent before it is
                // disposed, so the form no longer holds a disposed control.
                LoadingIndicator.Image = null;
                Parent.Controls.Remove(LoadingIndicator);
                Parent.ResumeLayout();
                LoadingIndicator.Dispose();
            }
        }
        #region Designer

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        /// <summary>
        /// Holds lblAuthorize, which acts as the authorize/deauthorize button and whose text
        /// follows the authorization state.
        /// </summary>
        protected System.Windows.Forms.Panel pnlAuthorize;
        protected System.Windows.Forms.Label lblAuthorize;
        private System.Windows.Forms.Label lblAccount;
        /// <summary>
        /// Read-only display of the authorized account name, or a prompt to authorize.
        /// </summary>
        private BorderlessTextField txtAccount;
        /// <summary>
        /// Disabled by the constructor while the host is streaming.
        /// </summary>
        private System.Windows.Forms.Button btnSetupWizard;

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlAuthorize = new System.Windows.Forms.Panel();
            this.lblAuthorize = new System.Windows.Forms.Label();
            this.lblAccount = new System.Windows.Forms.Label();
            this.txtAccount = new XSplit.ControlLibrary.BorderlessTextField();
            this.btnSetupWizard = new System.Windows.Forms.Button();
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
            this.SuspendLayout();
            // 
            // grpChannelCustom
            // 
            this.grpChannelCustom.Location = new System.Drawing.Point(95, 15);
            this.grpChannelCustom.Margin = new System.Windows.Forms.Padding(5);
            this.grpChannelCustom.Padding = new System.Windows.Forms.Padding(5);
            this.cboFlashUserAgent2.Size = new System.Drawing.Size(376, 24);
            this.cboIngest.Margin = new System.Windows.Forms.Padding(5);
            this.cboIngest.Size = new System.Drawing.Size(465, 24);
            // 
            // grpChannel
            // 
            this.grpChannel.Controls.Add(this.pnlAuthorize);
            this.grpChannel.Controls.Add(this.lblAccount);
            this.grpChannel.Controls.Add(this.txtAccount);
            this.grpChannel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpChannel.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpChannel.Size = new System.Drawing.Size(692, 84);
            this.grpChannel.Controls.SetChildIndex(this.lblIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtPassword, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLiveUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLivePassword, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.pnlBwTest, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtAccount, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblAccount, 0);
            this.grpChannel.Controls.SetChildIndex(this.pnlAuthorize, 0);
            // 
            // chkRecordStream
            // 
            this.chkRecordStream.Location = new System.Drawing.Point(95, 334);
            this.chkRecordStream.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(691, 419);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(583, 419);
            this.btnOK.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // lblStreamChannel
            // 
            this.lblStreamChannel.Location = new System.Drawing.Point(7, 52);
            this.lblStreamChannel.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            // 
            // txtUsername
            // 
            this.txtUsername.Enabled = false;
            this.txtUsername.Location = new System.Drawing.Point(0, 0);
            this.txtUsername.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtUsername.Size = new System.Drawing.Size(76, 0);
            this.txtUsername.Visible = false;
            // 
            // lblLiveUsername
            // 
            this.lblLiveUsername.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblLiveUsername.Size = new System.Drawing.Size(0, 0);
            // 
            // txtPassword
            // 
            this.txtPassword.Enabled = false;
            this.txtPassword.Location = new System.Drawing.Point(0, 0);
            this.txtPassword.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtPassword.Size = new System.Drawing.Size(76, 0);
            this.txtPassword.Visible = false;
            // 
            // lblLivePassword
            // 
            this.lblLivePassword.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblLivePassword.Size = new System.Drawing.Size(0, 0);
            // 
            // cboStreamChannel
            // 
            this.cboStreamChannel.Location = new System.Drawing.Point(95, 52);
            this.cboStreamChannel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.cboStreamChannel.Size = new System.Drawing.Size(465, 24);
            // 
            // grpVideoEncoding
            // 
            this.grpVideoEncoding.Location = new System.Drawing.Point(95, 110);
            this.grpVideoEncoding.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpVideoEncoding.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // grpAudioEncoding
            // 
            this.grpAudioEncoding.Location = new System.Drawing.Point(95, 206);
            this.grpAudioEncoding.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpAudioEncoding.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::UStreamAddIn.Properties.Resources.Vert_Ustream;
            this.pictureBox1.Location = new System.Drawing.Point(9, 15);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(5);
            this.pictureBox1.Size = new System.Drawing.Size(80, 288);
            // 
            // lnkSignUpHere
            // 
            this.lnkSignUpHere.LinkArea = new System.Windows.Forms.LinkArea(0, 33);
            this.lnkSignUpHere.Location = new System.Drawing.Point(91, 390);
            this.lnkSignUpHere.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.lnkSignUpHere.Size = new System.Drawing.Size(236, 17);
            this.lnkSignUpHere.Tag = "https://signup.example/ustream";
            this.lnkSignUpHere.Text = "No UStream account? Sign up here.";
            // 
            // pnlBwTest
            // 
            this.pnlBwTest.Location = new System.Drawing.Point(565, 52);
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
            this.pnlMainBorder.Size = new System.Drawing.Size(700, 316);
            // 
            // numMaxBitrate
            // 
            this.numMaxBitrate.Margin = new System.Windows.Forms.Padding(5);
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(637, 334);
            this.lblVersion.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            // 
            // numMaxBitrate2
            // 
            this.numMaxBitrate2.Margin = new System.Windows.Forms.Padding(5);
            // 
            // flpStreamDelay
            // 
            this.flpStreamDelay.Location = new System.Drawing.Point(91, 357);
            this.flpStreamDelay.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // grpNetworkConnection
            // 
            this.grpNetworkConnection.Location = new System.Drawing.Point(95, 268);
            this.grpNetworkConnection.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpNetworkConnection.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // cboAdapter
            // 
            this.cboAdapter.Size = new System.Drawing.Size(599, 24);
            // 
            // btnDeleteChannel
            // 
            this.btnDeleteChannel.Location = new System.Drawing.Point(93, 419);
            // 
            // pnlAuthorize
            // 
            this.pnlAuthorize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlAuthorize.BackColor = System.Drawing.Color.Transparent;
            this.pnlAuthorize.Controls.Add(this.lblAuthorize);
            this.pnlAuthorize.Location = new System.Drawing.Point(565, 23);
            this.pnlAuthorize.Margin = new System.Windows.Forms.Padding(0);
            this.pnlAuthorize.Name = "pnlAuthorize";
            this.pnlAuthorize.Size = new System.Drawing.Size(121, 25);
            this.pnlAuthorize.TabIndex = 59;
            // 
            // lblAuthorize
            // 
            this.lblAuthorize.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblAuthorize.ForeColor = System.Drawing.Color.White;
            this.lblAuthorize.Location = new System.Drawing.Point(0, 0);
            this.lblAuthorize.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblAuthorize.Name = "lblAuthorize";
            this.lblAuthorize.Size = new System.Drawing.Size(121, 25);
            this.lblAuthorize.TabIndex = 0;
            this.lblAuthorize.Text = "Authorize";
            this.lblAuthorize.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblAccount
            // 
            this.lblAccount.BackColor = System.Drawing.Color.Black;
            this.lblAccount.ForeColor = System.Drawing.Color.White;
            this.lblAccount.Location = new System.Drawing.Point(7, 23);
            this.lblAccount.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblAccount.Name = "lblAccount";
            this.lblAccount.Size = new System.Drawing.Size(88, 26);
            this.lblAccount.TabIndex = 57;
            this.lblAccount.Text = "Account:";
            this.lblAccount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtAccount
            // 
            this.txtAccount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtAccount.BackColor = System.Drawing.SystemColors.Window;
            this.txtAccount.Enabled = false;
            this.txtAccount.Location = new System.Drawing.Point(95, 23);
            this.txtAccount.Margin = new System.Windows.Forms.Padding(5);
            this.txtAccount.Name = "txtAccount";
            this.txtAccount.PasswordChar = '\0';
            this.txtAccount.ReadOnly = true;
            this.txtAccount.Size = new System.Drawing.Size(467, 25);
            this.txtAccount.TabIndex = 58;
            // 
            // btnSetupWizard
            // 
            this.btnSetupWizard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSetupWizard.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnSetupWizard.ForeColor = System.Drawing.Color.White;
            this.btnSetupWizard.Location = new System.Drawing.Point(445, 419);
            this.btnSetupWizard.Margin = new System.Windows.Forms.Padding(4);
            this.btnSetupWizard.Name = "btnSetupWizard";
            this.btnSetupWizard.Size = new System.Drawing.Size(127, 28);
            this.btnSetupWizard.TabIndex = 32;
            this.btnSetupWizard.Text = "Setup wizard...";
            this.btnSetupWizard.UseVisualStyleBackColor = false;
            this.btnSetupWizard.Click += new System.EventHandler(this.btnSetupWizard_Click);
            // 
            // UStreamProps
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.ClientSize = new System.Drawing.Size(805, 460);
            this.Controls.Add(this.btnSetupWizard);
            this.FetchChannelsOnUsernameInput = false;
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.Name = "UStreamProps";
            this.RequiresLogin = true;
            this.SelectFlashUserAgent = false;
            this.SignUpLinkText = "No Ustream account? Sign up here.";
            this.SignUpLinkUrl = "https://signup.example/ustream";
            this.Text = "Ustream Properties";
            this.Controls.SetChildIndex(this.btnDeleteChannel, 0);
            this.Controls.SetChildIndex(this.pnlMainBorder, 0);
            this.Controls.SetChildIndex(this.grpNetworkConnection, 0);
            this.Controls.SetChildIndex(this.flpStreamDelay, 0);
            this.Controls.SetChildIndex(this.lnkSignUpHere, 0);
            this.Controls.SetChildIndex(this.lblVersion, 0);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.Controls.SetChildIndex(this.chkRecordStream, 0);
            this.Controls.SetChildIndex(this.grpAudioEncoding, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.grpVideoEncoding, 0);
            this.Controls.SetChildIndex(this.grpChannelCustom, 0);
            this.Controls.SetChildIndex(this.grpChannel, 0);
            this.Controls.SetChildIndex(this.btnSetupWizard, 0);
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
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        #endregion
    }
}
