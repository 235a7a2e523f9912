/*
 * STAND-IN for the host's channel properties form (see README): the base every add-in's properties
 * form derives from. It runs the load, validate and save flow, fills the channel list through the
 * add-in's StreamAuth, and opens the video encoding dialog. The host persists the channel after OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using BriviRa.StreamingSdk;
using XSplit.ControlLibrary;

// The three add-ins that override the form's internal members.
[assembly: InternalsVisibleTo("LivestreamAddin")]
[assembly: InternalsVisibleTo("UStreamAddIn")]
[assembly: InternalsVisibleTo("Twitch")]

namespace BriviRa.Quamelix.AddinFramework
{
    public partial class ChannelProps : Form
    {
        #region Declarations

        private static readonly ResourceManager BuiltInStrings = new ResourceManager("HostSdk.Strings", typeof(ChannelProps).Assembly);

        private Channel _channel;
        private StreamAuth _streamAuth;
        private Channel _channelDefaults2 = new Channel
        {
            MaxBitrate = "2500k",
            BufferSize = "5000k",
            CBR = "1",
            KeyInt = "default",
            VCodec = "x264",
            ACodec = "aac",
            ABitRate = "128",
            AudioFormat = "44100 Hz stereo",
            VideoWidth = 1280,
            VideoHeight = 720
        };
        protected ServicePropertiesList _serviceProfiles;
        /// <summary>How many controls the custom channel group holds before the add-in's designer runs.</summary>
        private readonly int _customGroupSize;
        private LinkColors _linkColors;

        protected string _serviceName;
        protected OAuth _oAuth;
        protected string _cbrmode = "1";
        protected decimal MaxBitrateToBufferSizeMultiplier = 2;
        protected bool programmaticChange, fetchChannels = true, isAdding, isEditing;
        /// <summary>The host's debug switches, from the ChannelPropsArgs.</summary>
        protected internal bool devDebug, pvDebug;
        /// <summary>
        /// Encoder state as the add-in sets it ("" and 0: the mixer's frame rate and output size):
        /// the chosen codec's key, custom commands per codec of the list.
        /// </summary>
        protected string _framerate = "", _preset, _keyint, vCodecKey = "";
        protected string[] _customPreset;
        protected int _videoWidth, _videoHeight;
        /// <summary>isDataBindingCodecList is true while the base fills the codec choice; no hardware encoder here.</summary>
        protected bool isDataBindingCodecList, isHw, isNV2, isQS2, isVCE2, IsDefaultKeyInt;
        protected List<ResourceManager> ResMgrs;
        protected ResourceManager _resourceManager;
        protected internal bool UseDefaultStageResolution;
        protected internal string DefaultCodec = "x264";

        /// <summary>
        /// What the encoder offers: audio formats ("format|rate|channels" -> text), the bitrates of
        /// each format (bit/s) and the audio codecs.
        /// </summary>
        protected internal Dictionary<string, string> AudioFormatsEx = new Dictionary<string, string>
        {
            { "0|44100|stereo", "44100 Hz stereo (AAC)" }, { "1|44100|mono", "44100 Hz mono (AAC)" },
            { "17|44100|stereo", "44100 Hz stereo" }, { "18|44100|mono", "44100 Hz mono" }
        };
        protected internal Dictionary<int, List<int>> AudioBitrates = new Dictionary<int, List<int>>
        {
            { 0, new List<int> { 16000, 24000 } }, { 1, new List<int> { 16000, 24000 } },
            { 17, new List<int> { 96000, 128000, 160000 } }, { 18, new List<int> { 64000, 96000 } }
        };
        protected internal Dictionary<string, string> AudioCodecs = new Dictionary<string, string>
        {
            { "aac", "AAC" }, { "libfaacext&profile:aac_low", "AAC (libfaac, low complexity)" }
        };

        #endregion

        #region Constructor

        public ChannelProps()
        {
            FetchChannelsOnUsernameInput = true;
            InitializeBaseComponent();
            _customGroupSize = grpChannelCustom.Controls.Count;

            btnOK.Click += (s, e) => btnOK_Click(s, e);
            cboAudioBitrate.SelectedIndexChanged += (s, e) => OnAudioBitrateChanged(s, new CancelEventArgs());
            cboAudioFormat.SelectedIndexChanged += (s, e) => OnAudioFormatChanged(s, new CancelEventArgs());
            txtUsername.Validated += txtUsername_Validated;
            txtUsername.TextChanged += txtUsername_TextChanged;
            // A new password makes the channel list stale too.
            txtPassword.TextChanged += txtUsername_TextChanged;
            cboStreamChannel.DropDown += cboStreamChannel_DropDown;
            lblTestBW.Click += lblTestBW_Click;
            cboStreamChannel.Enter += cboStreamChannel_DropDown;
            cboAudioCodec.DrawMode = DrawMode.OwnerDrawFixed;
            cboAudioCodec.DrawItem += PresetComboBox_DrawItem;
            cboAudioCodec.DropDownClosed += PresetComboBox_DropDownClosed;
            cboCodec1.SelectedIndexChanged += cboCodec1_CodecChanged;
            pnlNConfigure.Click += pnlNConfigure_Click;
            foreach (Control c in pnlNConfigure.Controls)
                c.Click += pnlNConfigure_Click;
            lnkSignUpHere.LinkClicked += lnkSignUpHere_LinkClicked;

            CreateHandle();
        }

        #endregion

        #region Properties

        public virtual Guid _serviceId { get { return Guid.Empty; } }
        public Guid ServiceId { get { return _serviceId; } }
        public IAddinHost Host { get; set; }

        protected bool IsDesignerHosted
        {
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }

        public virtual Channel Channel
        {
            get { return _channel; }
            set
            {
                _channel = value;
                if (StreamAuth != null)
                    StreamAuth.Channel = value;
            }
        }

        public OAuth OAuth
        {
            get { return _oAuth; }
        }

        public StreamAuth StreamAuth
        {
            get { return _streamAuth ?? _oAuth; }
            set
            {
                _streamAuth = value;
                _oAuth = value as OAuth;
                if (value != null && Channel != null)
                    value.Channel = Channel;
            }
        }

        protected virtual Channel ChannelDefaults2
        {
            get { return _channelDefaults2; }
            set { _channelDefaults2 = value; }
        }

        public ServicePropertiesList ServiceProfiles
        {
            get { return _serviceProfiles ?? (_serviceProfiles = new ServicePropertiesList()); }
        }

        public string UserName
        {
            get { return Channel != null ? Channel.Username : ""; }
        }

        /// <summary>The key of the add-in's profile data in the host's store.</summary>
        public virtual string ProfileId
        {
            get { return ServiceId + UserName; }
        }

        public virtual string ProfileId2
        {
            get { return ProfileId; }
        }

        /// <summary>The sign-up link's colours.</summary>
        public LinkColors LinkColors
        {
            get { return _linkColors; }
            set
            {
                _linkColors = value;
                lnkSignUpHere.ActiveLinkColor = value.ActiveLinkColor;
                lnkSignUpHere.LinkColor = value.LinkColor;
                lnkSignUpHere.DisabledLinkColor = value.DisabledLinkColor;
                lnkSignUpHere.VisitedLinkColor = value.VisitedLinkColor;
            }
        }

        /// <summary>The profile key of the add-in's list of custom encoder parameters; none by default.</summary>
        protected virtual string CustomExtraParamsDataKey { get { return null; } }
        /// <summary>The audio codecs offer Opus when true.</summary>
        public virtual bool OpusEnabled { get; protected set; }

        /// <summary>Checks that login and stream channel are filled in before saving.</summary>
        public bool RequiresLogin { get; set; }
        /// <summary>Shows the user-agent box of the custom channel group.</summary>
        public bool SelectFlashUserAgent { get; set; }
        /// <summary>Refetches the channel list when the user name is validated.</summary>
        public bool FetchChannelsOnUsernameInput { get; set; }
        /// <summary>The sign-up link's text, shown at once when set.</summary>
        public string SignUpLinkText
        {
            get { return _signUpLinkText; }
            set
            {
                _signUpLinkText = value;
                if (!string.IsNullOrEmpty(value))
                    lnkSignUpHere.Text = value;
            }
        }
        private string _signUpLinkText;
        public string SignUpLinkUrl { get; set; }

        protected virtual string ChannelNameOverride { get { return null; } }
        protected virtual bool UseKbitAudioRate { get { return false; } }
        /// <summary>The RTMP user agent the add-in asks for; null: the host's own.</summary>
        protected internal virtual string FlashUserAgent { get { return null; } }
        /// <summary>The highest max bitrate the form offers, kbit/s.</summary>
        protected int DefaultMaxBitrate { get; set; } = 2500;
        /// <summary>Whether the host offers an ad command while this channel is live.</summary>
        public virtual bool SupportsAds { get { return false; } }
        protected internal virtual bool AacEnabled { get; internal set; }
        /// <summary>How long the port check may take, in ms.</summary>
        protected internal virtual int PortCheckTimeout { get { return 15000; } }

        public virtual IStreamStat CreateStreamMonitor(string channelName)
        {
            return null;
        }

        #endregion

        #region Localization

        /// <summary>Attaches the host, then loads the resource managers once.</summary>
        protected void OnActivate(IAddinHost host)
        {
            Host = host;
            if (ResMgrs == null)
                LoadResourceManagers();
        }

        protected virtual void LoadResourceManagers()
        {
            ResMgrs = new List<ResourceManager>();
            _resourceManager = new ResourceManager(GetType().Namespace + ".Properties.Resources", GetType().Assembly);
        }

        public string GetLocalizedText(string key)
        {
            return GetLocalizedText(key, null);
        }

        /// <summary>
        /// Never null: the add-in's managers (last first), its own resources, the host's built-in
        /// English table, then defaultText, then the key itself.
        /// </summary>
        public string GetLocalizedText(string key, string defaultText)
        {
            if (ResMgrs == null)
                LoadResourceManagers();
            var managers = Enumerable.Reverse(ResMgrs).Concat(new[] { _resourceManager, BuiltInStrings });
            foreach (var manager in managers.Where(m => m != null))
            {
                try
                {
                    var text = manager.GetString(key);
                    if (text != null)
                        return text;
                }
                catch (MissingManifestResourceException)
                {
                }
                catch (InvalidOperationException)
                {
                }
            }
            return defaultText ?? key;
        }

        #endregion

        #region Profile data

        protected virtual void ReloadProperties()
        {
            ReloadProperties(ProfileId);
        }

        /// <summary>Reloads the profiles the host keeps under the id (null: "").</summary>
        public void ReloadProperties(string profileId)
        {
            LoadServiceProfile(profileId ?? "");
        }

        /// <summary>A value SetProfileData stored in the profile profileId; default(T) when none.</summary>
        public T GetProfileData<T>(string profileId, string name)
        {
            var obj = BytesToObject(Profile(profileId).GetDataProperty(name));
            return obj == null ? default(T) : (T)Convert.ChangeType(obj, typeof(T));
        }

        /// <summary>Stores a value (null removes it) in the profile profileId; the host keeps it at once.</summary>
        public void SetProfileData(string profileId, string name, object value)
        {
            Profile(profileId).SetDataProperty(name, value == null ? null : ObjectToBytes(value));
            Host.StoreShareServiceData(profileId ?? "", _serviceProfiles.Serialize());
        }

        private ServiceProperties Profile(string profileId)
        {
            if (_serviceProfiles == null || _serviceProfiles.Count == 0 || _serviceProfiles.Id != (profileId ?? ""))
                LoadServiceProfile(profileId ?? "");
            return _serviceProfiles[0];
        }

        /// <summary>The host's data of profileId; one empty profile when there is none.</summary>
        protected void LoadServiceProfile(string profileId)
        {
            _serviceProfiles = ServicePropertiesList.Deserialize(Host.LoadShareServiceData(profileId));
            _serviceProfiles.Id = profileId;
            if (_serviceProfiles.Count == 0)
                _serviceProfiles.Add(new ServiceProperties());
        }

        private static byte[] ObjectToBytes(object value)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                return stream.ToArray();
            }
        }

        /// <summary>Decodes what SetProfileData stored; null for none.</summary>
        public static object BytesToObject(byte[] bytes)
        {
            if (bytes == null)
                return null;
            using (var stream = new MemoryStream(bytes))
                return new BinaryFormatter().Deserialize(stream);
        }

        #endregion

        #region Load

        protected override void OnLoad(EventArgs e)
        {
            if (ResMgrs == null)
                LoadResourceManagers();
            isAdding = Channel == null;
            isEditing = !isAdding;
            FixChannelSettings(isEditing);

            var oldChangeValue = programmaticChange;
            programmaticChange = true;
            FillStaticLists();
            lblFlashUserAgent2.Visible = cboFlashUserAgent2.Visible = SelectFlashUserAgent;
            if (OwnIngestList)
                lblIngest.Visible = cboIngest.Visible = false;
            // An add-in whose designer adds its fields to the custom group gets it in place of the channel group.
            if (grpChannelCustom.Controls.Count > _customGroupSize)
            {
                grpChannelCustom.Visible = true;
                grpChannel.Visible = false;
            }
            lblVersion.Text = "v" + GetType().Assembly.GetName().Version;
            SetChannelToUi();
            ShowKeyTexts(this);
            programmaticChange = oldChangeValue;

            PositionVESTable();
            base.OnLoad(e);
        }

        /// <summary>
        /// A channel group too low for an ingest row that lists servers grows to hold it (what lies
        /// below moves down), the form widens to its rightmost control, and it opens wholly on the screen.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            var grow = cboIngest.Visible && cboIngest.Items.Count > 0 ? cboIngest.Bottom + 8 - grpChannel.Height : 0;
            if (grow > 0)
            {
                var bottom = grpChannel.Bottom;
                ClientSize = new Size(ClientSize.Width, ClientSize.Height + grow);
                foreach (Control control in Controls)
                    if (control.Top >= bottom && (control.Anchor & AnchorStyles.Bottom) == 0)
                        control.Top += grow;
                grpChannel.Height += grow;
                pnlMainBorder.Height += grow;
            }
            var right = Controls.Cast<Control>().Where(c => c.Visible).Max(c => c.Right);
            ClientSize = new Size(Math.Max(ClientSize.Width, right + 16), ClientSize.Height);
            var screen = Screen.FromControl(this).WorkingArea;
            Location = new Point(Math.Max(screen.Left, Math.Min(Left, screen.Right - Width)), Math.Max(screen.Top, Math.Min(Top, screen.Bottom - Height)));
            base.OnShown(e);
        }

        /// <summary>Where a designer set one of the host's string keys as a control's text, the host's text shows.</summary>
        private static void ShowKeyTexts(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                var text = BuiltInStrings.GetString(control.Text);
                if (text != null)
                    control.Text = text;
                ShowKeyTexts(control);
            }
        }

        /// <summary>Gives a missing channel the defaults and fills its empty encoder fields from them.</summary>
        public void FixChannelSettings(bool isEditing)
        {
            OnBeforeFixChannelSettings(isEditing);
            if (Channel == null)
                Channel = ChannelDefaults2.Clone();
            var d = ChannelDefaults2;
            if (string.IsNullOrEmpty(Channel.MaxBitrate)) Channel.MaxBitrate = d.MaxBitrate;
            if (string.IsNullOrEmpty(Channel.BufferSize)) Channel.BufferSize = d.BufferSize;
            if (string.IsNullOrEmpty(Channel.CBR)) Channel.CBR = d.CBR;
            if (string.IsNullOrEmpty(Channel.KeyInt)) Channel.KeyInt = d.KeyInt;
            if (string.IsNullOrEmpty(Channel.VCodec)) Channel.VCodec = d.VCodec;
            if (string.IsNullOrEmpty(Channel.ACodec)) Channel.ACodec = d.ACodec;
            if (string.IsNullOrEmpty(Channel.ABitRate)) Channel.ABitRate = d.ABitRate;
            if (string.IsNullOrEmpty(Channel.AudioFormat)) Channel.AudioFormat = d.AudioFormat;
            OnAfterFixChannelSettings(isEditing);
        }

        protected virtual void OnBeforeFixChannelSettings(bool isEditing)
        {
        }

        protected virtual void OnAfterFixChannelSettings(bool isEditing)
        {
        }

        private void FillStaticLists()
        {
            Fill(cboCodec1, "x264", "openh264");
            Fill(cboCodec, "x264", "openh264");
            _customPreset = new string[cboCodec1.Items.Count];
            Fill(cboMode, "cbr", "vbr");
            Fill(cboAudioCodec, OpusEnabled ? new[] { "aac", "mp3", "libopus" } : new[] { "aac", "mp3" });
            Fill(cboAudioBitrate, "64", "96", "128", "160", "192", "256", "320");
            Fill(cboAudioFormat, "44100 Hz stereo", "48000 Hz stereo", "44100 Hz mono", "48000 Hz mono");
        }

        private static void Fill(ComboBox combo, params string[] items)
        {
            combo.Items.Clear();
            combo.Items.AddRange(items);
        }

        /// <summary>After the audio bitrate combo (the sender) changed; the base ignores Cancel.</summary>
        protected virtual void OnAudioBitrateChanged(object sender, CancelEventArgs e)
        {
        }

        /// <summary>After the audio format combo (the sender) changed; the base ignores Cancel.</summary>
        protected virtual void OnAudioFormatChanged(object sender, CancelEventArgs e)
        {
        }

        /// <summary>An audio bitrate in kbit/s, whether given in kbit/s or bit/s.</summary>
        public int GetKbitAudio(int bitrate)
        {
            return bitrate > 1000 ? bitrate / 1000 : bitrate;
        }

        /// <summary>Fills the controls and the StreamAuth from Channel, then the channel list when stale.</summary>
        protected internal virtual void SetChannelToUi()
        {
            txtUsername.Text = Channel.Username;
            txtPassword.Text = Channel.Password;
            if (StreamAuth != null)
            {
                StreamAuth.Channel = Channel;
                StreamAuth.Username = Channel.Username;
                StreamAuth.Password = Channel.Password;
                StreamAuth.StreamChannel = Channel.StreamChannel;

                if (!OwnIngestList)
                {
                    cboIngest.DataSource = null;
                    cboIngest.DisplayMember = "Key";
                    cboIngest.ValueMember = "Value";
                    cboIngest.DataSource = new BindingSource { DataSource = StreamAuth.GetRtmpTargets() };
                    if (!string.IsNullOrEmpty(Channel.PreferredRtmpUrl))
                        cboIngest.SelectedValue = Channel.PreferredRtmpUrl;
                }

                if (fetchChannels)
                {
                    try
                    {
                        FetchChannels();
                    }
                    catch (Exception ex)
                    {
                        ShowError(ex);
                    }
                }
            }
            if (cboStreamChannel.DataSource == null)
                cboStreamChannel.Text = Channel.StreamChannel;

            numMaxBitrate.Value = numMaxBitrate2.Value = VideoEncodingConfig.ParseKbit(Channel.MaxBitrate);
            _cbrmode = Channel.CBR;
            cboMode.SelectedItem = _cbrmode == "0" ? "vbr" : "cbr";
            isDataBindingCodecList = true;
            cboCodec1.SelectedItem = cboCodec.SelectedItem = Channel.VCodec;
            isDataBindingCodecList = false;
            cboAudioCodec.SelectedItem = Channel.ACodec;
            cboAudioBitrate.SelectedItem = GetKbitAudio((int)VideoEncodingConfig.ParseKbit(Channel.ABitRate)).ToString();
            cboAudioFormat.SelectedItem = AudioFormatText(Channel.AudioFormat);
            chkStreamDelay.Checked = Channel.Delay > 0;
            numStreamDelay.Value = Math.Min(Channel.Delay, numStreamDelay.Maximum);
            ResetVesTable();
        }

        /// <summary>The trimmed controls into Channel.</summary>
        protected internal virtual void SetChannelFromUi()
        {
            Channel.Username = txtUsername.Text.Trim();
            Channel.Password = txtPassword.Text;
            Channel.StreamChannel = StreamChannelValue;
            if (cboIngest.SelectedValue is string && !OwnIngestList)
                Channel.PreferredRtmpUrl = (string)cboIngest.SelectedValue;
            Channel.MaxBitrate = numMaxBitrate2.Value + "k";
            if ((string)cboMode.SelectedItem == "vbr")
                _cbrmode = "0";
            else if (_cbrmode == "0")
                _cbrmode = "1";
            Channel.CBR = _cbrmode;
            Channel.VCodec = cboCodec1.Text;
            if (cboAudioCodec.SelectedItem != null)
                Channel.ACodec = cboAudioCodec.Text;
            Channel.ABitRate = UseKbitAudioRate ? cboAudioBitrate.Text : cboAudioBitrate.Text + "000";
            if (cboAudioFormat.SelectedItem != null && cboAudioFormat.Text != AudioFormatText(Channel.AudioFormat))
                Channel.AudioFormat = cboAudioFormat.Text;
            Channel.Delay = chkStreamDelay.Checked ? (int)numStreamDelay.Value : 0;
        }

        /// <summary>The Format box's text of an audio format: the encoder's text of a format key ("18"), else the format itself.</summary>
        private string AudioFormatText(string format)
        {
            var key = AudioFormatsEx.Keys.FirstOrDefault(k => k.StartsWith(format + "|"));
            return key != null ? AudioFormatsEx[key] : format;
        }

        /// <summary>
        /// An add-in whose user-name box is disabled signs the user in itself (e.g. OAuth): it checks
        /// the sign-in and fills the channel list itself.
        /// </summary>
        private bool SignsInItself
        {
            get { return !txtUsername.Enabled; }
        }

        /// <summary>An add-in that declares a server list of its own (its own cboIngest) leaves the base one hidden and unused.</summary>
        private bool OwnIngestList
        {
            get { return GetType().GetField("cboIngest", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).DeclaringType != typeof(ChannelProps); }
        }

        private string StreamChannelValue
        {
            get { return (cboStreamChannel.SelectedValue as string ?? cboStreamChannel.Text).Trim(); }
        }

        /// <summary>The hidden codec list follows the visible one; vCodecKey is the chosen codec.</summary>
        private void cboCodec1_CodecChanged(object sender, EventArgs e)
        {
            cboCodec.SelectedIndex = cboCodec1.SelectedIndex;
            vCodecKey = cboCodec1.Text;
        }

        #endregion

        #region Channel list

        protected void txtUsername_Validated(object sender, EventArgs e)
        {
            txtUsername.Text = txtUsername.Text.Trim();
            fetchChannels = true;
            if (!FetchChannelsOnUsernameInput)
                return;
            try
            {
                FetchChannels();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        protected void txtUsername_TextChanged(object sender, EventArgs e)
        {
            if (!programmaticChange)
                fetchChannels = true;
        }

        /// <summary>Opening or entering the channel list fetches it again when it is stale, unless the add-in fills it itself.</summary>
        private void cboStreamChannel_DropDown(object sender, EventArgs e)
        {
            if (!fetchChannels || SignsInItself)
                return;
            try
            {
                FetchChannels();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        internal virtual void FetchChannels()
        {
            FetchChannels2();
        }

        /// <summary>Lists StreamAuth.GetChannels() (name -> id) in the channel combo. Exceptions propagate.</summary>
        protected virtual void FetchChannels2()
        {
            StreamAuth.Username = txtUsername.Text.Trim();
            StreamAuth.Password = txtPassword.Text;
            var channels = StreamAuth.GetChannels() ?? new Dictionary<string, string>();

            cboStreamChannel.DataSource = null;
            cboStreamChannel.DisplayMember = "Key";
            cboStreamChannel.ValueMember = "Value";
            cboStreamChannel.DataSource = new BindingSource { DataSource = channels };
            // Mono's editable combo keeps its old text when the new list is empty.
            if (channels.Count == 0)
                cboStreamChannel.Text = "";
            if (Channel != null && channels.ContainsValue(Channel.StreamChannel))
                cboStreamChannel.SelectedValue = Channel.StreamChannel;
            fetchChannels = false;
        }

        /// <summary>A line of the host's test log (null: an empty line).</summary>
        public void WriteLogLine(string line)
        {
            Trace.WriteLine(line ?? "");
        }

        private void ShowError(Exception ex)
        {
            Utils.LogException(ex);
            frmMessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        #endregion

        #region OK: validate and save

        internal virtual void btnOK_Click(object sender, EventArgs e)
        {
            if (!OnBeforeValidate(false) || !ChannelIsValid() || !OnAfterValidate())
                return;
            OnBeforeSave();
            Save();
            OnAfterSave();
            DialogResult = DialogResult.OK;
            Close();
        }

        protected virtual bool OnBeforeValidate(bool isBwTesting)
        {
            return OnBeforeValidate();
        }

        /// <summary>
        /// With RequiresLogin: user name, password and stream channel must be filled in where the
        /// user sees their boxes and may edit them (hidden or disabled ones are the add-in's to
        /// fill), unless the add-in checks its sign-in itself.
        /// </summary>
        protected virtual bool OnBeforeValidate()
        {
            if (!RequiresLogin || SignsInItself)
                return true;
            if (txtUsername.Visible && txtUsername.Text.Trim().Length == 0)
                return Invalid("UsernameIsEmpty", txtUsername);
            if (txtPassword.Visible && txtPassword.Enabled && txtPassword.Text.Length == 0)
                return Invalid("PasswordIsEmpty", txtPassword);
            if (cboStreamChannel.Visible && cboStreamChannel.Enabled && StreamChannelValue.Length == 0)
                return Invalid("StreamChannelIsEmpty", cboStreamChannel);
            return true;
        }

        private bool Invalid(string key, Control control)
        {
            frmMessageBox.Show(this, string.Format(GetLocalizedText(key), _serviceName), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            control.Focus();
            return false;
        }

        internal virtual bool ChannelIsValid()
        {
            return ChannelIsValid2(false);
        }

        protected virtual bool ChannelIsValid2(bool isBwTesting)
        {
            return ChannelIsValid2();
        }

        protected virtual bool ChannelIsValid2()
        {
            return true;
        }

        protected virtual bool OnAfterValidate()
        {
            return true;
        }

        protected virtual void OnBeforeSave()
        {
        }

        /// <summary>Controls into Channel, then its name. The host stores the channel after OK.</summary>
        protected internal virtual void Save()
        {
            SetChannelFromUi();
            var name = ChannelNameOverride;
            if (!string.IsNullOrEmpty(name))
                Channel.Name = name;
            else if (string.IsNullOrEmpty(Channel.Name))
                Channel.Name = MenuName + " - " + Channel.Username;
        }

        protected virtual void OnAfterSave()
        {
        }

        /// <summary>The add-in's static MenuName.</summary>
        private string MenuName
        {
            get
            {
                var field = GetType().GetField("MenuName", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy);
                return field != null ? (string)field.GetValue(null) : _serviceName;
            }
        }

        public void SetChannelDisplayName(Channel channel)
        {
            SetChannelDisplayName(MenuName, channel, false);
        }

        public virtual void SetChannelDisplayName(string menuName, Channel channel, bool escapeAmpersand)
        {
            var name = !string.IsNullOrEmpty(channel.Name) ? channel.Name : channel.Username;
            // The base Save names a channel with the prefix already.
            channel.DisplayName = (name ?? "").StartsWith(menuName + " - ") ? name : menuName + " - " + name;
            if (escapeAmpersand)
                channel.DisplayName = channel.DisplayName.Replace("&", "&&");
        }

        public virtual void SetChannelDisplayName(string menuName, bool escapeAmpersand)
        {
            SetChannelDisplayName(menuName, Channel, escapeAmpersand);
        }

        /// <summary>
        /// No network I/O: port 443 counts as open unless the setting HOSTSDK_PORT443 is false;
        /// then the user is told when asked, and the answer is false.
        /// </summary>
        protected bool CheckPort443(bool showPromptIfClosed)
        {
            return CheckPort443(showPromptIfClosed, null, PortCheckTimeout, false, false, this, _serviceName);
        }

        /// <summary>The same for the site's API host (domain); the prompt goes to owner and names serviceName.</summary>
        protected bool CheckPort443(bool showPromptIfClosed, string domain, int timeoutMs, bool a, bool b, IWin32Window owner, string serviceName)
        {
            if (StaticClass.CheckConfig("HOSTSDK_PORT443", "hostsdk_port443", true))
                return true;
            if (showPromptIfClosed)
                ShowPrompt_Port443Blocked(owner, serviceName);
            return false;
        }

        protected void ShowPrompt_Port443Blocked(IWin32Window owner, string serviceName)
        {
            frmMessageBox.Show(owner, string.Format(GetLocalizedText("msgPort443Blocked"), serviceName), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>Tells the user that a feature needs a licence; nothing is unlocked here.</summary>
        protected void PromptLicenseOffer(string feature, string extra = null)
        {
            frmMessageBox.Show(this, string.Format(GetLocalizedText("msgLicenseOffer"), feature) + (extra != null ? " " + extra : ""), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        protected void ShowLoadingIndicator()
        {
            UseWaitCursor = true;
        }

        protected void HideLoadingIndicator()
        {
            UseWaitCursor = false;
        }

        #endregion

        #region Bandwidth test

        /// <summary>Before a bandwidth test changes the channel.</summary>
        protected virtual void OnBeforeTestBandwidth()
        {
        }

        /// <summary>After a bandwidth test, also a failed one.</summary>
        protected virtual void OnAfterTestBandwidth()
        {
        }

        protected virtual bool OnBeforeTestBandwidth2()
        {
            return true;
        }

        protected virtual bool OnAfterTestBandwidth2()
        {
            return true;
        }

        /// <summary>
        /// Checks the channel as OK does, then asks the add-in for the RTMP target of a test
        /// stream (the best location when it picks one), as the host does before it measures, and
        /// hands it to OnTestBwSuccess. No video is sent, so no speed is measured.
        /// </summary>
        private void lblTestBW_Click(object sender, EventArgs e)
        {
            OnBeforeTestBandwidth();
            try
            {
                TestBandwidth();
            }
            finally
            {
                OnAfterTestBandwidth();
            }
        }

        private void TestBandwidth()
        {
            if (!OnBeforeTestBandwidth2())
                return;
            var args = new StartStreamArgs { Channel = Channel, xsplitbwtest = true };
            try
            {
                if (!OnBeforeValidate(true) || !ChannelIsValid2(true))
                    return;
                SetChannelFromUi();
                StreamAuth.Username = Channel.Username;
                StreamAuth.Password = Channel.Password;
                StreamAuth.StreamChannel = Channel.StreamChannel;
                using (new WaitCursor())
                {
                    if (!StreamAuth.GetRtmp(args))
                        throw args.Exception ?? new ShowMessageException(GetLocalizedText("msgGeneralWebApiError"));
                    if (StreamAuth.IsAutoSelectLocation(args))
                    {
                        args.Ingests = new Dictionary<string, string>(StreamAuth.GetRtmpTargets());
                        StreamAuth.OnGetBestLocation(new PingThread.GetBestLocationArgs { Args = args, Callback = a => { } });
                        if (!string.IsNullOrEmpty(args.AutoIngestUrl))
                            args.RtmpUrl = args.AutoIngestUrl;
                    }
                }
                OnTestBwSuccess(new TestBandwidthEventArgs { BestLocationUrl = args.RtmpUrl });
                frmMessageBox.Show(this, string.Format(GetLocalizedText("msgBwTestReached"), args.RtmpUrl), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            finally
            {
                OnAfterTestBandwidth2();
            }
        }

        protected virtual void OnTestBwSuccess(TestBandwidthEventArgs args)
        {
        }

        #endregion

        #region Video encoding

        protected virtual VideoEncodingConfig GetVideoEncodingConfigDialog()
        {
            return new VideoEncodingConfig();
        }

        protected virtual void OnVideoEncodingConfigBeforeShowDialog(VideoEncodingConfig vec)
        {
        }

        protected virtual void OnVideoEncodingConfigAfterShowDialog(VideoEncodingConfig vec)
        {
        }

        /// <summary>Width and height of entry index of the encoding dialog's resolutions; -1 leaves them.</summary>
        protected void GetResolutionValues(int index, ref int width, ref int height)
        {
            if (index < 0)
                return;
            var size = VideoEncodingConfig.Resolutions[index].Split('x');
            width = int.Parse(size[0]);
            height = int.Parse(size[1]);
        }

        /// <summary>The audio codec list's items, drawn as plain text.</summary>
        protected void PresetComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
                TextRenderer.DrawText(e.Graphics, ((ComboBox)sender).GetItemText(((ComboBox)sender).Items[e.Index]), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.VerticalCenter);
            e.DrawFocusRectangle();
        }

        protected void PresetComboBox_DropDownClosed(object sender, EventArgs e)
        {
            ((Control)sender).Invalidate();
        }

        protected virtual void OnBeforePositionVesTable()
        {
        }

        private void pnlNConfigure_Click(object sender, EventArgs e)
        {
            using (var vec = GetVideoEncodingConfigDialog())
            {
                vec.keyint = Channel.KeyInt;
                vec.d_keyint = ChannelDefaults2.KeyInt;
                vec.buffer = Channel.BufferSize;
                vec.d_buffer = ChannelDefaults2.BufferSize;
                vec.cbr = _cbrmode == "2";
                vec.txtExtra.Text = Channel.CodecCommands;
                vec.quality = Channel.Quality;
                OnVideoEncodingConfigBeforeShowDialog(vec);

                if (vec.ShowDialog(this) == DialogResult.OK)
                {
                    Channel.KeyInt = vec.keyint;
                    Channel.BufferSize = vec.buffer;
                    Channel.CodecCommands = vec.txtExtra.Text.Trim();
                    Channel.Quality = vec.quality;
                    _cbrmode = vec.cbr ? "2" : ((string)cboMode.SelectedItem == "vbr" ? "0" : "1");
                }
                OnVideoEncodingConfigAfterShowDialog(vec);
            }
            ResetVesTable();
            PositionVESTable();
        }

        /// <summary>The channel's x264 preset files (one "preset=" line each) and codec commands as one text.</summary>
        protected string CombinePresetsAndCommandsFiles(Channel channel)
        {
            var lines = (channel.X264Presets ?? new string[0]).Select(p => "preset=" + p).ToList();
            if (!string.IsNullOrEmpty(channel.CodecCommands))
                lines.Add(channel.CodecCommands);
            return string.Join("\n", lines);
        }

        /// <summary>Splits a CombinePresetsAndCommandsFiles text back into the channel's presets and commands.</summary>
        protected void SplitPresetsAndCommandsFiles(string text, Channel channel)
        {
            var lines = (text ?? "").Split('\n');
            var presets = lines.Where(l => l.StartsWith("preset=")).Select(l => l.Substring("preset=".Length)).ToArray();
            channel.X264Presets = presets.Length > 0 ? presets : null;
            channel.CodecCommands = string.Join("\n", lines.Where(l => !l.StartsWith("preset=")));
        }

        /// <summary>Refills the summary cells from Channel.</summary>
        private void ResetVesTable()
        {
            lblNVBuffer.Text = Channel.BufferSize;
            lblNVKeyint.Text = Channel.KeyInt;
            lblVStrictCBR.Text = _cbrmode == "2" ? "On" : "Off";
            lblNVExtra.Text = string.IsNullOrEmpty(Channel.CodecCommands) ? "None" : Channel.CodecCommands;
            OnAfterResetVesTable();
        }

        protected virtual void OnAfterResetVesTable()
        {
        }

        /// <summary>
        /// Lays the summary cells out in one row, left to right, borders overlapping by a pixel; an
        /// add-in's own pnlN* cells come last.
        /// </summary>
        protected void PositionVESTable()
        {
            OnBeforePositionVesTable();
            var x = 9;
            foreach (var cell in _cells.Concat(grpVideoEncoding.Controls.OfType<Panel>().Where(p => p.Name.StartsWith("pnlN") && !_cells.Contains(p))))
            {
                cell.Location = new System.Drawing.Point(x, 46);
                x += cell.Width - 1;
            }
            OnAfterPositionVesTable();
        }

        protected virtual void OnAfterPositionVesTable()
        {
        }

        #endregion

        #region Label buttons

        private Control _hotButton;
        private bool _pressed;

        /// <summary>Marks the control the mouse is over (pressed or not) and repaints both.</summary>
        private void SetHotButton(Control control, bool pressed)
        {
            var previous = _hotButton;
            _hotButton = control;
            _pressed = pressed;
            if (previous != null)
                previous.Invalidate();
            if (control != null)
                control.Invalidate();
        }

        protected void lbl_MouseDown(object sender, MouseEventArgs e)
        {
            SetHotButton((Control)sender, e.Button == MouseButtons.Left);
        }

        protected void lbl_MouseUp(object sender, MouseEventArgs e)
        {
            SetHotButton((Control)sender, false);
        }

        protected void lbl_MouseHover(object sender, EventArgs e)
        {
            SetHotButton((Control)sender, _pressed);
        }

        protected void lbl_Leave(object sender, EventArgs e)
        {
            SetHotButton(null, false);
        }

        protected void lbl_MouseLeave(object sender, EventArgs e)
        {
            SetHotButton(null, false);
        }

        /// <summary>Draws the hover frame, sunken while pressed.</summary>
        protected void lbl_Paint(object sender, PaintEventArgs e)
        {
            var control = (Control)sender;
            if (control == _hotButton)
                ControlPaint.DrawBorder(e.Graphics, control.ClientRectangle, System.Drawing.Color.White, _pressed ? ButtonBorderStyle.Inset : ButtonBorderStyle.Solid);
        }

        #endregion


        private void lnkSignUpHere_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Utils.OpenLinkInBrowser(SignUpLinkUrl ?? (string)lnkSignUpHere.Tag);
        }
    }
}
