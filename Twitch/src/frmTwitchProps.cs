/*
 * Sets up one streaming channel for a live-video service, on top of the SocialChannel1 base form,
 * which supplies the encoding, audio and network controls. The constructors create the OAuthTwitch
 * helper. One of them can run the setup wizard before the form exists, and both trim the audio
 * choices when the AAC encoder option is off. OnLoad and SetChannelToUi push the Channel into the
 * controls, while OnBeforeValidate, ChannelIsValid, Save and btnOK_Click pull it back, following
 * whichever auth mode the two radio buttons select. Many handlers share the programmaticChange
 * flag so that changes made by code do not trigger prompts. Tokens and the ingest choice are kept
 * in host storage under keys built from the service id and the username.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Diagnostics;

using BriviRa.Quamelix.AddinFramework;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using QuameLix.ControlLibrary;
using System.Globalization;
using BriviRa.Quamelix.AddinFramework.Classes;
using Twitch;
using QuameLix.ControlLibrary.Extensions;
using VideoEncodingConfig = XSplit.ControlLibrary.VideoEncodingConfig;

namespace BriviRa.Quamelix.AddIn
{
    /// <summary>
    /// Besides editing channel settings, the same instance serves as the announce channel:
    /// UpdateChannel, CreateSocialConfigurationGUI and the host-data methods all run on it and
    /// share its OAuthTwitch object.
    /// </summary>
    public sealed class frmTwitchProps : SocialChannel1,  ITwitchChannelProps
    {
        #region Constants & Readonly Fields

        /// <summary>
        /// Fallback for PortCheckTimeoutInt when configuration gives no value; CreateStreamMonitor
        /// also uses it directly as the monitor's Interval.
        /// </summary>
        private const int portCheckTimeout = 15000;

        public static string MenuName = "Twitch";

        /// <summary>
        /// Both runtime constructors copy this into _serviceName, and it is passed as the service
        /// label to the port check and to the web sign-in dialog.
        /// </summary>
        public static string ServiceName = "Twitch";

        public static System.Drawing.Bitmap ServiceIcon = Twitch.Properties.Resources.twitchtv_16x16;

        #endregion

        #region Instance Members
        /// <summary>
        /// Cache for PortCheckTimeoutInt; being static, the configuration is read once and shared
        /// by every instance of the form.
        /// </summary>
        private static int? portCheckTimeoutInt;

        /// <summary>
        /// Built on the first CreateStreamMonitor call and reused afterwards; OnFetchChannelMetrics
        /// writes viewer counts into it.
        /// </summary>
        private Twitch.StreamMonitor monitor;

        /// <summary>
        /// Raised around the programmatic Checked update in cboIngest_SelectedIndexChanged so the
        /// checkbox handler skips its confirmation prompt.
        /// </summary>
        private bool _ignoreConfirmAutoIngestOnBroadcastCheckedChanged;

        /// <summary>
        /// Cache of the ingest servers bound to cboIngest; once it holds entries, FetchChannels
        /// stops reloading the list.
        /// </summary>
        Dictionary<string, string> _ingests;

        /// <summary>
        /// Encoding dialog captured in OnVideoEncodingConfigBeforeShowDialog so the AfterInitFields
        /// callback can reach its controls.
        /// </summary>
        private VideoEncodingConfig _vec;

        private bool progChange;

        /// <summary>
        /// Becomes true the first time the VBR warning is shown; after that ToggleVbrWarning is
        /// never asked to resize, so the layout shift happens at most once per form.
        /// </summary>
        private bool _vbrWarningToggled;

        /// <summary>
        /// Null until UseLibFaac first reads the configuration.
        /// </summary>
        private static bool? useLibFaac;

        private static bool? askForGameName;

        #endregion

        #region Properties

        /// <summary>
        /// A new Guid is parsed on every read, but from a constant string, so all reads are equal;
        /// RemoveSavedToken joins it with the username to form a host-storage key.
        /// </summary>
        public override Guid _serviceId
        {
            get
            {
                /* !put your SocialChannel addin service GUID here 
                ! this ID should be unique for each SocialChannel addin. */
                return new Guid("6B137D4A-24ED-4D23-92F8-271BA3DA6BAC");
            }
        }

        public bool ShowPosted
        {
            get { return this.showPosted; }
            set { this.showPosted = value; }
        }

        public string UserName
        {
            get { return this._userName; }
            set { this._userName = value; }
        }

        public string Token
        {
            get { return this.token; }
            set { this.token = value; }
        }

        public string TokenSecret
        {
            get { return this.tokenSecret; }
            set { this.tokenSecret = value; }
        }
        /// <summary>
        /// Filled from channel.Password in CreateSocialConfigurationGUI and passed to
        /// DoAuthenticatedRequest there.
        /// </summary>
        public string Password { get; set; }


        /// <summary>
        /// Creates the helper on first use, seeded with the channel's username, and assigns it to
        /// both oauth and the base _oAuth so the base class and this form work through the same
        /// object.
        /// </summary>
        protected OAuthTwitch OAuthTwitch
        {
            get
            {
                if (oauth == null)
                {
                    _oAuth = oauth = new OAuthTwitch(this);
                    oauth.Username = Channel.Username;
                }

                return oauth;
            }
        }


        #endregion

        #region Private Fields

        /// <summary>
        /// Loaded from and written back to the first service profile under the token key.
        /// </summary>
        private string token;

        private string tokenSecret;

        private string _userName;

        private string description;

        /// <summary>
        /// Always assigned together with the base _oAuth, so both names refer to one session
        /// object.
        /// </summary>
        private OAuthTwitch oauth;

        /// <summary>
        /// Result of the last status post; CreateSocialConfigurationGUI uses it to pick the posted
        /// or update panel.
        /// </summary>
        private bool showPosted;

        /// <summary>
        /// Lazily filled from Channel.Link by the ChannelLink getter.
        /// </summary>
        private string channelLink;

        /// <summary>
        /// Announce panel, created on demand by UpdateChannel or CreateSocialConfigurationGUI;
        /// IsShowingChannelIntro dereferences it, so it must exist before that property is read.
        /// </summary>
        private AnnounceConfigUI m_Config;

        #endregion

        #region Designer Fields

        private System.Windows.Forms.Label lblIngest;
        private QuameLix.ControlLibrary.ComboBoxPing cboIngest;
        private System.Windows.Forms.Label lblStreamKey;
        private QuameLix.ControlLibrary.BorderlessTextField txtStreamKey;
        private System.Windows.Forms.Button btnSetupWizard;
        private System.Windows.Forms.CheckBox chkConfirmAutoIngestOnBroadcast;
        private System.Windows.Forms.Label lblNote;
        private System.Windows.Forms.LinkLabel lnkVbrWarning;
        protected System.Windows.Forms.Panel pnlAuthorize;
        /// <summary>
        /// Its Text doubles as the authorization state: code throughout compares it with Authorize
        /// and Deauthorize, so these strings must stay in step with those checks.
        /// </summary>
        protected System.Windows.Forms.Label lblAuthorize;
        private System.Windows.Forms.RadioButton rbAuthStreamKey;
        private System.Windows.Forms.RadioButton rbAuthToken;
        private System.Windows.Forms.Label lblAuth;
        private System.Windows.Forms.Label lblStreamKey2;
        private System.Windows.Forms.Label lblUsername2;
        private System.Windows.Forms.Label lblUsernameHint;
        public System.Windows.Forms.PictureBox pbAuthHelp;

        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Used by the designer and by the IAddinHost constructor, and never runs the wizard. The
        /// DesignMode check comes after InitializeComponent, so the designer still gets the layout
        /// but none of the runtime setup.
        /// </summary>
        public frmTwitchProps()
        {
            this.InitializeComponent();

            this._serviceName = ServiceName;

            if (DesignMode) return;

            ShowLoadingIndicator();

            this._oAuth = oauth = new OAuthTwitch(this);
            oauth.ChannelDefaults = ChannelDefaults2;

            postInit();
        }

        /// <summary>
        /// Shows or hides the warning link. When adjustSize is set, it also moves the controls
        /// below it and grows or shrinks the form by 20 pixels scaled for DPI; at a vertical scale
        /// of 1.25 that is 25 pixels. Two calls with adjustSize true and the same visible value
        /// would shift the layout twice.
        /// </summary>
        private void ToggleVbrWarning(bool visible, bool adjustSize)
        {
            lnkVbrWarning.Visible = visible;

            if (adjustSize)
            {
                int h = (int)((visible ? 20 : -20) * BriviRa.Quamelix.AddinFramework.Utils.DpiScaleY);

                chkRecordStream.Top += h;
                flpStreamDelay.Top += h;
                lnkSignUpHere.Top += h;
                pnlMainBorder.Height += h;
                lblVersion.Top += h;
                Height += h;
                
                pnlMainBorder.Refresh();
            }
        }

        /// <summary>
        /// Reads args before InitializeComponent runs, so the setup wizard can appear, and be
        /// cancelled, before any of this form's own controls exist. This is why ShowWizardDialog
        /// null-checks lblAuthorize and lblUsernameHint.
        /// </summary>
        public frmTwitchProps(ChannelPropsArgs args)
        {
            var bStreaming = false;
            _oAuth = oauth = new OAuthTwitch(this);


            if (args != null)
            {
                isAdding = args.ShowWizardOnLoad;

                Host = args.AddinHost;
                Channel = args.Channel;

                devDebug = args.GetIntegerProperty("devDebug") == 1;
                pvDebug = args.GetIntegerProperty("pvDebug") == 1;

                // A missing or unparsable host property leaves bStreaming false.
                bool.TryParse(Host.GetProperty("isstreaming"), out bStreaming);

                // While streaming, the wizard is never shown and creation is aborted; otherwise,
                // any wizard result other than OK aborts it. Callers must catch
                // ChannelPropsCanceledException.
                if (args.ShowWizardOnLoad && (bStreaming || ShowWizardDialog(0) != DialogResult.OK))
                    throw new ChannelPropsCanceledException("wizard cancelled by user.");
            }

            InitializeComponent();

            this._serviceName = ServiceName;

            if (DesignMode) return;

            // OnLoad reads the same host property again and sets this once more.
            btnSetupWizard.Enabled = !bStreaming;

            ShowLoadingIndicator();

            oauth.ChannelDefaults = ChannelDefaults2;

            postInit();
            }

        /// <summary>
        /// Shared tail of both runtime constructors. Without the AAC encoder option, it strips AAC
        /// entries from the format and bitrate tables. It then styles the Authorize label and
        /// attaches the label's mouse, paint and click handlers, with the click going to
        /// btnGetAuth2_Click.
        /// </summary>
        private void postInit()
        {
            if (!UseLibFaac)
            {
                // remove AAC formats
                for (int i = AudioFormatsEx.Count - 1; i >= 0; i--)
                {
                    var kvp = AudioFormatsEx.ElementAt(i);

                    // Matches keys made of a single 0 or 1 followed by a bar: 0|x and 1|x are
                    // removed, while 10|x is kept.
                    if (Regex.IsMatch(kvp.Key, @"^[01]\|")) AudioFormatsEx.Remove(kvp.Key);
                }

                // remove 16 & 24 bitrates as well
                AudioBitrates.Remove(0);
                // AudioBitrates is keyed by the same format numbers, as OnBeforeFixChannelSettings
                // indexes it by the parsed AudioFormat, so these two calls drop the bitrate lists
                // of formats 0 and 1.
                AudioBitrates.Remove(1);
            }

            lblAuthorize.BackgroundImage = BriviRa.Quamelix.AddinFramework.Properties.Resources.button_bg;

            lblAuthorize.MouseDown += lbl_MouseDown;
            lblAuthorize.Leave += lbl_Leave;
            lblAuthorize.MouseHover += lbl_MouseHover;
            lblAuthorize.MouseLeave += lbl_MouseLeave;
            lblAuthorize.MouseUp += lbl_MouseUp;
            lblAuthorize.Paint += lbl_Paint;
            // The label acts as a button: a click either deauthorizes or starts the web sign-in,
            // depending on its Text.
            lblAuthorize.Click += btnGetAuth2_Click;
        }

        /// <summary>
        /// Builds the form through the parameterless constructor, then hands the host to
        /// OnActivate.
        /// </summary>
        public frmTwitchProps(IAddinHost addinHost)
            : this()
        {
            this.OnActivate(addinHost);
        }

        #endregion

        /// <summary>
        /// Supplies a copy of the defaults when no channel was given, then loads the base form with
        /// programmaticChange raised so the handlers fired while controls are filled stay silent.
        /// The flag is lowered at the end only if this method was the one that raised it.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (DesignMode) return;

            if (Channel == null)
                Channel = ChannelDefaults2.Clone();

            var prog = programmaticChange;

            if (!prog) programmaticChange = true;

            base.OnLoad(e);

            RefreshAuthUI();

            LinkColors = new LinkColors()
                             {
                                 ActiveLinkColor = Color.SteelBlue,
                                 LinkColor = Color.SteelBlue,
                                 DisabledLinkColor = Color.CornflowerBlue,
                                 VisitedLinkColor = Color.LightSteelBlue,
                             };

            // Prefers the saved preferred ingest URL and falls back to the last RTMP URL. If
            // nothing matches, the combo text stays empty and the empty value is chosen, the same
            // value chkConfirmAutoIngestOnBroadcast_CheckedChanged uses for the automatic entry.
            cboIngest.SelectedValue = string.IsNullOrEmpty(Channel.PreferredRtmpUrl) ? Channel.RtmpUrl : Channel.PreferredRtmpUrl;

            if (string.IsNullOrEmpty(cboIngest.Text)) cboIngest.SelectedValue = "";

            // Attached only after the initial selection, so loading does not reset the checkbox.
            cboIngest.SelectedIndexChanged += cboIngest_SelectedIndexChanged;
            
            // Shown checked only when the stored value is 1 and the automatic server is the
            // current choice.
            chkConfirmAutoIngestOnBroadcast.Checked = Channel.GetRtmpConfig("ConfirmAutoIngestOnBroadcast") == "1" && cboIngest.Text == GetLocalizedText("AutoIngestName");
            // Attached after the initial value is set, so loading fires no prompt.
            chkConfirmAutoIngestOnBroadcast.CheckedChanged += chkConfirmAutoIngestOnBroadcast_CheckedChanged;
            
            bool bStreaming = false;
            bool.TryParse(Host.GetProperty("isstreaming"), out bStreaming);
            btnSetupWizard.Enabled = !bStreaming;

            // The audio codec choice stays locked unless the AAC encoder option is on and the
            // codec table holds that entry.
            cboAudioCodec.Enabled = AudioCodecs.ContainsKey("libfaacext&profile:aac_low") && UseLibFaac;

            lnkVbrWarning.Links.Clear();
            // Replaces the designer's link ranges with one range over the whole text, carrying the
            // address that lnkVbrWarning_LinkClicked opens.
            lnkVbrWarning.Links.Add(0, lnkVbrWarning.Text.Length, "https://links.example/vbr-warning");

            // Shows the warning at start-up if the loaded settings already differ from the
            // defaults.
            CheckVbrWarningToggle();
            
            HideLoadingIndicator();
            if (!prog) programmaticChange = false;


        }

        /// <summary>
        /// Sets the auth mode first, so the radio-button handlers run before the base class fills
        /// the fields. Afterwards, the loaded password and key are saved in Tag, and
        /// txtPassword_Validating compares against Tag to tell a real edit from a refocus.
        /// </summary>
        protected internal override void SetChannelToUi()
        {
            RefreshAuthUI();

            base.SetChannelToUi();

            txtPassword.Tag = txtPassword.Text;
            txtStreamKey.Tag = txtStreamKey.Text;
        }

        /// <summary>
        /// Picks the auth mode from saved state in priority order. An authorized token with a
        /// username wins, a stored stream key comes next, and with neither, token mode is selected
        /// while the button still reads Authorize.
        /// </summary>
        private void RefreshAuthUI()
        {
            if (!string.IsNullOrEmpty(OAuthTwitch.Username) && OAuthTwitch.IsAuthorized)
            {
                lblAuthorize.Text = "Deauthorize";

                OAuthTwitch.isUsingAuthToken = true;
                rbAuthToken.Checked = true;

                lblUsernameHint.Visible = false;
            }
            else if (!string.IsNullOrEmpty(Channel.StreamName))
            {
                txtStreamKey.Text = Channel.StreamName;
                rbAuthStreamKey.Checked = true;

                OAuthTwitch.isUsingAuthToken = false;
            }
            else rbAuthToken.Checked = true;
        }

        /// <summary>
        /// The keyint label is read before base.SetChannelFromUi, and its value then overrides
        /// whatever the base call stored. An empty label or default in any casing becomes default;
        /// anything else is kept as shown, so 2 stays 2.
        /// </summary>
        protected internal override void SetChannelFromUi()
        {
            var k = lblNVKeyint.Text;

            base.SetChannelFromUi();

            Channel.KeyInt = !string.IsNullOrEmpty(k) && !k.Equals("default", StringComparison.InvariantCultureIgnoreCase) ? k : "default";
        }

        private void chkConfirmAutoIngestOnBroadcast_CheckedChanged(object sender, EventArgs e)
        {
            // Returns without prompting when the automatic server is already selected, when the
            // box was just cleared, or when cboIngest_SelectedIndexChanged is syncing it.
            if (cboIngest.Text == GetLocalizedText("AutoIngestName") || !chkConfirmAutoIngestOnBroadcast.Checked || _ignoreConfirmAutoIngestOnBroadcastCheckedChanged) return;

            var result = frmMessageBox.Show(this, GetLocalizedText("msgSetToAutomatic"), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (result == DialogResult.No) {
                // Clearing the box re-enters this handler, which returns at once because the box
                // is no longer checked.
                chkConfirmAutoIngestOnBroadcast.Checked = false;
            }
            else {
                // Switching to the automatic entry by both its text and its empty value satisfies
                // the confirm option.
                cboIngest.Text = GetLocalizedText("AutoIngestName");
                cboIngest.SelectedValue = "";
            }
        }

        /// <summary>
        /// Lazily reads the timeout from configuration by the two names given, defaulting to
        /// portCheckTimeout; later reads return the cached value.
        /// </summary>
        internal static int PortCheckTimeoutInt
        {
            get
            {
                if (!portCheckTimeoutInt.HasValue)
                    portCheckTimeoutInt = StaticClass.CheckConfig("PORTCHECKTIMEOUT_TWITCH", "portchecktimeout_twitch", portCheckTimeout);

                return (int)portCheckTimeoutInt;
            }
        }

        /// <summary>
        /// Feeds the configured timeout to the base class and to CheckPort443Int.
        /// </summary>
        protected internal override int PortCheckTimeout { get { return PortCheckTimeoutInt; } }

        /// <summary>
        /// Refreshes the stream-channel list through the base class and, at most once per form,
        /// loads the ingest server list.
        /// </summary>
        internal override void FetchChannels()
        {
            // Computed before the base call, so it reflects the state that asked for the refetch.
            var checkUsername = fetchChannels && ((rbAuthToken.Checked && OAuthTwitch.IsAuthorized) || !string.IsNullOrEmpty(Channel.Username));
                

            base.FetchChannels();

            if (checkUsername)
            {
                // Shows the name held by the OAuth object after the fetch.
                txtUsername.Text = OAuth.Username;
            }

            // The ingest list is fetched only once; later calls keep the existing list and its
            // ping state.
            if (_ingests != null && _ingests.Count > 0)
                return;

            if (cboStreamChannel.SelectedValue == null || Convert.ToString(cboStreamChannel.SelectedValue).Length == 0)
            {
                // Without a resolved stream channel, the API port is checked first and the user is
                // prompted if it is closed.
                CheckPort443Int(true);
            }

            using (new WaitCursor())
            {
                cboIngest.killHiddenPings();
                // Stops pings for the old items and binds an empty dictionary, so the combo is
                // cleared before the new list arrives.
                cboIngest.DataSource = new Dictionary<string, string>();


                cboIngest.BeginUpdate();
                // Stores the targets in _ingests and binds them in one step, inside BeginUpdate
                // and EndUpdate, so the list is not redrawn item by item.
                cboIngest.DataSource = _ingests = oauth.GetRtmpTargets(false);
                cboIngest.EndUpdate();
            }
        }

        /// <summary>
        /// Writes the ingest choice, the delay settings and the stream key into Channel and host
        /// storage around the base save.
        /// </summary>
        protected internal override void Save()
        {
            if (Channel == null) Channel = new Channel();

            // A null selection stores an empty string, which OnLoad maps back to the automatic
            // entry.
            Channel.PreferredRtmpUrl = cboIngest.SelectedValue == null ? "" : cboIngest.SelectedValue.ToString();

            var ingestLoc = cboIngest.Text == null ? "" : cboIngest.Text;

            // The key has the form serviceid-ingest-username, so each account keeps its own ingest
            // location.
            var saveKey = string.Format("{0}-{1}-{2}", ServiceId.ToString(), "ingest", txtUsername.Text);
            var props2 = ServicePropertiesList.Deserialize(Host.LoadShareServiceData(saveKey));

            // Storage can return an empty list for a new account; one blank profile is added so
            // that index 0 exists.
            if (props2.Count == 0) props2.Add(new ServiceProperties());

            props2[0].SetStringProperty("Ingest Location", ingestLoc);

            Host.StoreShareServiceData(saveKey, props2.Serialize());


            Channel.SetRtmpConfig("ConfirmAutoIngestOnBroadcast", chkConfirmAutoIngestOnBroadcast.Checked ? "1" : "0");

            base.Save();

            // Delays above 10 copy the connect and disconnect delay settings from the defaults; 10
            // or less clears both by storing null.
            if (numStreamDelay.Value > 10)
            {
                Channel.SetRtmpConfig("rtmp_delayconn", ChannelDefaultsInt.GetRtmpConfig("rtmp_delayconn"));
                Channel.SetRtmpConfig("rtmp_delaydisconn", ChannelDefaultsInt.GetRtmpConfig("rtmp_delaydisconn"));
            }
            else
            {
                Channel.SetRtmpConfig("rtmp_delayconn", null);
                Channel.SetRtmpConfig("rtmp_delaydisconn", null);
            }

            var streamKey = txtStreamKey.Text.Trim();

            // An empty key leaves StreamName as the base save left it.
            if (streamKey.Length > 0)
            {
                if (rbAuthStreamKey.Checked) Channel.StreamName = streamKey; else Channel.StreamName = "";
                // When no stream channel was resolved, the username stands in: it replaces the
                // placeholder text in the channel name and becomes the stream channel and link.
                if (cboStreamChannel.SelectedValue == null || Convert.ToString(cboStreamChannel.SelectedValue).Length == 0)
                {
                    Channel.Name = Channel.Name.Replace(GetLocalizedText("StreamChannelIsEmpty2"), Channel.Username);
                    Channel.StreamChannel = Channel.Username;
                    Channel.Link = ChannelLink = "http://www.twitch.tv/" + Channel.Username;
                }
            }
        }

        /// <summary>
        /// PreferredRtmpUrl is written before the base handler so the base save sees it.
        /// Afterwards, StreamName keeps the key only in stream-key mode with a non-empty key, and
        /// is cleared otherwise.
        /// </summary>
        internal override void btnOK_Click(object sender, EventArgs e)
        {
            if (Channel == null) Channel = new Channel();

            Channel.PreferredRtmpUrl = cboIngest == null ? "" : Convert.ToString(cboIngest.SelectedValue);
            
            base.btnOK_Click(sender, e);

            var streamKey = txtStreamKey != null ? txtStreamKey.Text.Trim() : "";

            if (streamKey.Length > 0 && rbAuthStreamKey.Checked) Channel.StreamName = streamKey; else Channel.StreamName = "";
        }

        /// <summary>
        /// Returns one monitor per form whatever channelName is given. The first call sets its
        /// interval, routes metric fetches to OnFetchChannelMetrics and stores a one-byte
        /// SupportsAds flag.
        /// </summary>
        public override IStreamStat CreateStreamMonitor(string channelName)
        {
            if (monitor == null)
            {
                monitor = new Twitch.StreamMonitor { Interval = portCheckTimeout };
                monitor.SetFetchChannelMetricsHandler(OnFetchChannelMetrics);
                monitor.Properties.SetDataProperty("SupportsAds", new [] {(byte) 1});
            }
            return monitor;
        }

        /// <summary>
        /// Called by the monitor; it asks the service for the viewer count and stores it on the
        /// monitor, so it relies on CreateStreamMonitor having built monitor.
        /// </summary>
        private void OnFetchChannelMetrics()
        {
            var viewCount = this.OAuthTwitch.GetViewerCount();


            monitor.SetViewerCount(viewCount);
        }

        /// <summary>
        /// Reads fall back to Channel.Link when nothing is cached. Both the getter and the setter
        /// replace the host matched by the pattern with the replacement host, ignoring case.
        /// </summary>
        public override string ChannelLink
        {
            get
            {
                if (string.IsNullOrEmpty(channelLink) && Channel != null)
                {
                    channelLink = Channel.Link;
                }

                if (!string.IsNullOrEmpty(channelLink) && Regex.IsMatch(channelLink, @"justin\.tv", RegexOptions.IgnoreCase))
                {
                    channelLink = Regex.Replace(channelLink, @"justin\.tv", "twitch.tv", RegexOptions.IgnoreCase);
                }
                return channelLink;
            }
            set
            {
                if (!string.IsNullOrEmpty(value) && Regex.IsMatch(value, @"justin\.tv", RegexOptions.IgnoreCase))
                {
                    channelLink = Regex.Replace(value, @"justin\.tv", "twitch.tv", RegexOptions.IgnoreCase);
                }
                else
                {
                    channelLink = value;
                }
            }
        }
        
        public override string AnnounceText
        {
            get
            {
                return GetLocalizedText("btnUpdateChannel", "Update Channel");
            }
        }

        public override string Description
        {
            get { return description; }
            set { description = value; }
        }


        /// <summary>
        /// Posts the announce box text as the channel status and records the outcome in ShowPosted.
        /// It refuses while the intro panel is on top, and also when the account is not authorized.
        /// </summary>
        public override bool UpdateChannel()
        {
            if (this.m_Config == null) this.m_Config = new AnnounceConfigUI(this);

            if (IsShowingChannelIntro)
            {
                frmMessageBox.Show(GetLocalizedText("msgAuthorizeToPost"), Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                return false;
            }
            else
            {
                // Any exception makes the post return false and leaves ShowPosted unchanged.
                try
                {
                    if (this.OAuthTwitch.IsAuthorized)
                    {
                        bool result;
                        using (new WaitCursor())
                        {
                            result = this.OAuthTwitch.SetChannelStatus(m_Config.txtDescription.Text, null);
                        }
                        // A failed post is followed by a port check, which tells the user when the
                        // port is closed; either way the post is reported as failed.
                        if (!result)
                        {
                            CheckPort443Int(true);

                            ShowPosted = false;
                            return false;
                        }

                        m_Config.posted.BringToFront();
                        ShowPosted = true;
                        return true;
                    }
                    else
                    {
                        frmMessageBox.Show(GetLocalizedText("msgNotAuthorized"), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        ShowPosted = false;
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
            }
        }

        public override Control CreateSocialConfigurationGUI()
        {
            return CreateSocialConfigurationGUI(Channel);
        }

        /// <summary>
        /// Reads dontShowAgain from the first stored profile; a value of 1 skips the intro panel.
        /// The panel is built for the channel's account.
        /// </summary>
        public override Control CreateSocialConfigurationGUI(Channel channel)
        {
            var skipIntro = false;

            if (ServiceProfiles.Count > 0)
            {
                skipIntro = ServiceProfiles[0].GetIntegerProperty("dontShowAgain") == 1;
            }
            return CreateSocialConfigurationGUI(channel, skipIntro, channel.Username);
        }

        /// <summary>
        /// Loads this account's profiles and tokens, builds the announce panel and tries an
        /// authenticated request. On success it skips the intro. It returns the intro panel, the
        /// filled announce panel, or the base GUI when the user turns out not to be authorized.
        /// </summary>
        public override Control CreateSocialConfigurationGUI(Channel channel, bool skipIntro, string userName)
        {
            var waitMouseCursor = new WaitCursor();
            var profileId = ServiceId.ToString() + userName;
            // Profiles are stored per account under the service id followed by the username; the
            // list keeps that key as its Id for later saves.
            _serviceProfiles = ServicePropertiesList.Deserialize(Host.LoadShareServiceData(profileId));
            _serviceProfiles.Id = profileId;

            Channel = channel;
            OAuthTwitch.Username = UserName = userName;
            // channel must not be null here, since its password is read directly.
            OAuthTwitch.Password = Password = channel.Password;

            if (ServiceProfiles.Count == 0)
            {
                // A new account starts with rememberMe set and empty token fields, so index 0
                // always exists below.
                ServiceProfiles.Add(CreateNewAccount());
            }

            Token = ServiceProfiles[0].GetStringProperty("token");
            TokenSecret = ServiceProfiles[0].GetStringProperty("tokenSecret");

            if (m_Config == null) m_Config = new AnnounceConfigUI(this, channel);

            OAuthTwitch.Token = Token;

            if (m_Config != null)
            {
                m_Config.txtUsername.Text = userName;
                m_Config.txtPassword.Text = channel.Password;


                this.OAuthTwitch.isAnnouncing = true;

                // A successful request refreshes the channel data, forces the intro to be skipped
                // and brings forward the posted or update panel according to the last post.
                if (OAuthTwitch.DoAuthenticatedRequest(userName, Password))
                {
                    OAuthTwitch.GetChannel(null, null);
                    skipIntro = true;

                    if (!ShowPosted) m_Config.update.BringToFront();
                    else m_Config.posted.BringToFront();
                }
            }

            if (m_Config == null) m_Config = new AnnounceConfigUI(this, channel);
            if (!skipIntro) { waitMouseCursor.Dispose(); return m_Config; }
            else
            {
                m_Config.txtDescription.Text = GetStatus(userName);

                // Even when the intro is skipped, an unauthorized user falls back to the base GUI
                // (the base's own panel: its overload without arguments would come back here for
                // the same channel). The panel is discarded so the next call rebuilds it.
                if (!OAuthTwitch.isUserAuthorized(UserName))
                {
                    m_Config = null; skipIntro = false;
                    waitMouseCursor.Dispose();
                    return base.CreateSocialConfigurationGUI(channel, skipIntro, userName);
                }
                else

                {
                    m_Config.lblChannelName.Text = channel.StreamChannel;
                    waitMouseCursor.Dispose();
                    return m_Config;
                }
            }
        }

        /// <summary>
        /// Fetches channel data only for a different, non-empty user; for the current user it
        /// returns the status already held by the OAuth object.
        /// </summary>
        public String GetStatus(string userName)
        {
            if (!string.IsNullOrEmpty(userName) && userName != UserName) OAuthTwitch.GetChannel(userName);
            return OAuthTwitch.ChannelStatus;
        }

        private ServiceProperties CreateNewAccount()
        {
            var props = new ServiceProperties();

            props.IntegerProperties.Add("rememberMe", 1);
            props.StringProperties.Add("token", "");
            props.StringProperties.Add("tokenSecret", "");

            return props;

        }

        /// <summary>
        /// Writes the current token pair into the first profile, under the service id plus
        /// UserName. A null host does nothing and any exception is swallowed, so a failed save goes
        /// unreported.
        /// </summary>
        public void SaveHostDataStore(IAddinHost IHost)
        {
            try
            {
                if (IHost != null)
                {
                    var saveKey = this.ServiceId.ToString() + UserName;
                    if (ServiceProfiles.Count == 0)
                    {
                        ServiceProfiles.Add(CreateNewAccount());
                    }

                    ServiceProfiles[0].SetStringProperty("token", this.Token);
                    ServiceProfiles[0].SetStringProperty("tokenSecret", this.TokenSecret);

                    IHost.StoreShareServiceData(saveKey, ServiceProfiles.Serialize());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Replaces the stored profiles with one empty profile under the same key, which drops the
        /// tokens. Nothing is written when the in-memory list is already empty, and exceptions are
        /// swallowed.
        /// </summary>
        public void ClearHostDataStore(IAddinHost IHost)
        {
            try
            {
                if (IHost != null)
                {
                    var saveKey = this.ServiceId.ToString() + UserName;
                    _serviceProfiles.Id = saveKey;
                    if (_serviceProfiles.Count > 0)
                    {
                        _serviceProfiles.Clear();
                        _serviceProfiles.Add(new ServiceProperties());
                        IHost.StoreShareServiceData(saveKey, _serviceProfiles.Serialize());
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns only the name field of the fetched channel, or null when none was fetched.
        /// </summary>
        public override string GetChannel(string userName)
        {
            var channel = OAuthTwitch.GetChannel(userName);
            return channel == null ? null : channel.name;
        }


        #region Image Loading
        public override System.Drawing.Bitmap GetSocialButtonImage32x32()
        {
            return Twitch.Properties.Resources.twitchtv_32x32;
        }

        /// <summary>
        /// True when the intro panel is the top window inside the announce panel; a zero handle
        /// means no top window was found.
        /// </summary>
        protected override bool IsShowingChannelIntro
        {
            get
            {
                var w = BriviRa.Quamelix.AddinFramework.Utils.GetTopWindow(m_Config.Handle);
                return w != IntPtr.Zero && w == m_Config.intro.Handle;
            }
        }

        /// <summary>
        /// After the base managers, adds a file-based resource manager named after this assembly
        /// and read from the host's localization folder.
        /// </summary>
        protected override void LoadResourceManagers()
        {
            base.LoadResourceManagers();

            var assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            ResMgrs.Add(System.Resources.ResourceManager.CreateFileBasedResourceManager(assemblyName, Host.LocalizationPath, null));
        }
        #endregion

        /// <summary>
        /// Checks the username, the credentials, the stream channel and the bitrate limits in that
        /// order. It shows a message and focuses the field at the first failure. Without a stream
        /// key it signs in with the password and re-resolves the channel.
        /// </summary>
        internal override bool ChannelIsValid()
        {
            txtUsername.Validate(); // to run the validator code

            var currentUsername = txtUsername.Text.Trim();

            // If there's no username, if there's no password and no stream key specified, return an error.
            if (currentUsername.Length == 0)
            {
                var errMsg = "A valid Twitch username must be specified. Username is used for channel naming and share link.";
                frmMessageBox.Show(this, errMsg, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                txtUsername.Focus();

                return false;
            }

            var currentPassword = txtPassword.Text.Trim();
            var currentStreamKey = txtStreamKey.Text.Trim();

            if (currentPassword.Length == 0 && currentStreamKey.Length == 0)
            {
                frmMessageBox.Show(this, GetLocalizedText("PasswordOrStreamKeyMustBeSpecified"), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                txtPassword.Focus();

                return false;
            }
            else if (currentStreamKey.Length > 0)
            {
                // A stream key takes precedence: the password is cleared so later steps use the
                // key.
                txtPassword.Text = currentPassword = "";
            }

            // if stream channel is empty, report it
            if (cboStreamChannel.Text.Length == 0)
            {
                frmMessageBox.Show(this, string.Format(GetLocalizedText("StreamChannelIsEmpty"), _serviceName), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                cboStreamChannel.Focus();

                return false;
            }

            // Each item pairs a display key with a value that must be an http or https URL; any
            // other value means the lookup failed.
            var streamchannel = (KeyValuePair<string, string>)cboStreamChannel.SelectedItem;

            // Needs http or https, then ://, then at least one character ending in a letter, digit
            // or one of the listed symbols; a bare name such as abc fails.
            if (!Regex.IsMatch(streamchannel.Value, @"^(https?)://[-A-Z0-9+&@#/%?=~_|$!:,.;]*[A-Z0-9+&@#/%=~_|$]", RegexOptions.IgnoreCase))
            {
                OAuth.StreamChannel = null;
                if (devDebug) BriviRa.Quamelix.AddinFramework.Utils.WriteToDebugView(streamchannel.Key);
                string errMsg = "A valid Twitch username must be specified. Username is used for channel naming and share link." ;

                frmMessageBox.Show(this, errMsg, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                return false;
            }

            // stream key is empty -- login using password (fallback)

            if (currentStreamKey.Length == 0)
            {

                // Password fallback: the credentials go to both Channel and OAuth, and the channel
                // list is rebuilt from the service.
                Channel.Username = OAuth.Username = currentUsername;
                Channel.Password = OAuth.Password = currentPassword;

                // repopulate channels
                fetchChannels = true;
                FetchChannels();


                // check again
                Channel.Username = txtUsername.Text = OAuth.Username;


                if (string.IsNullOrEmpty(cboStreamChannel.Text))
                {
                    frmMessageBox.Show(this, GetLocalizedText("UsernameIsUnknown"), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    txtUsername.Focus();

                    return false;
                }

                streamchannel = (KeyValuePair<string, string>)cboStreamChannel.SelectedItem;

                // A null value ends validation without any message.
                if (streamchannel.Value == null)
                {
                    OAuth.StreamChannel = null;

                    return false;
                }

                // The literal value 429 in place of a URL is reported as an API error, with the
                // item's key filled into the message.
                if (streamchannel.Value == "429")
                {
                    OAuth.StreamChannel = null;


                    frmMessageBox.Show(this, string.Format(GetLocalizedText("msgApiError"),
                                                             streamchannel.Key), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }

                if (!Regex.IsMatch(streamchannel.Value, @"^(https?)://[-A-Z0-9+&@#/%?=~_|$!:,.;]*[A-Z0-9+&@#/%=~_|$]", RegexOptions.IgnoreCase))
                {
                    OAuth.StreamChannel = null;

                    frmMessageBox.Show(this, streamchannel.Key, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                    return false;

                }

                OAuth.StreamChannel = cboStreamChannel.Text.Trim();
                // The RTMP check with the resolved channel is the last credential test.
                if (!OAuth.CheckRtmp())
                {
                    frmMessageBox.Show(this, GetLocalizedText("InvalidChannelCredentials2"), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    txtPassword.Focus();

                    return false;
                }
            }

            // Minimum bitrates are 300 for hardware encoding and 200 for software. The message key
            // is built from the mode text, so each mode needs its own localized string.
            if (isHw && numMaxBitrate.Value < 300)
            {


                frmMessageBox.Show(this, string.Format(GetLocalizedText("msgMaxBitrateIsTooLow_" + cboMode.Text), 300),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                numMaxBitrate.Focus();
                return false;
            }

            if (!isHw)
            {
                // The software check applies only when the bitrate is not automatic and either a
                // positive bitrate is set or _cbrmode contains 1 or 2. VBR with bitrate 150 and
                // _cbrmode 0 fails, while bitrate 0 with _cbrmode 0 passes.
                if (!numMaxBitrate2.AutoInput && (numMaxBitrate.Value > 0 || Regex.IsMatch(_cbrmode, @"[12]")) && numMaxBitrate.Value < 200)
                {
                    frmMessageBox.Show(this, string.Format(GetLocalizedText("msgMaxBitrateIsTooLow_" + cboMode.Text), 200),
                                   Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    numMaxBitrate.Focus();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reloads this account's profiles by the service id plus UserName, and falls back to the
        /// base reload only when deserializing yields null.
        /// </summary>
        protected override void ReloadProperties()
        {
            var profileId = ServiceId.ToString() + UserName;
            _serviceProfiles = ServicePropertiesList.Deserialize(Host.LoadShareServiceData(profileId));

            if (_serviceProfiles == null) base.ReloadProperties();
            else _serviceProfiles.Id = profileId;
        }

        protected override bool UseKbitAudioRate
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Stops background pings of the ingest list when the form deactivates; the base handler is
        /// not called.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            cboIngest.killHiddenPings();
        }

        /// <summary>
        /// Saves the UI into Channel first so the wizard starts from the current values, and forces
        /// token mode. After an OK result it reloads the UI and selects the automatic ingest entry.
        /// </summary>
        private void btnSetupWizard_Click(object sender, EventArgs e)
        {
            SetChannelFromUi();

            var ok = DialogResult.None;

            rbAuthToken.Checked = true;
            try
            {
                // This button opens the wizard in mode 2, while the args constructor uses mode 0.
                ok = ShowWizardDialog(2);
            }
            catch (ChannelPropsCanceledException)
            {
                // Do nothing.
            }

            if (ok == DialogResult.OK)
            {
                // Raised so the UI refresh below fires no prompts or refetches.
                programmaticChange = true;

                SetChannelToUi();
                cboIngest.Text = GetLocalizedText("AutoIngestName");
                cboIngest.SelectedValue = Channel.PreferredRtmpUrl;

                // in case it wasn't yet enabled..
                CheckVbrWarningToggle();

                programmaticChange = false;
            }
        }

        /// <summary>
        /// Runs the setup wizard with this form's channel, host and settings. On OK it adopts the
        /// wizard's channel. If the wizard closes while the account is authorized but the button
        /// still reads Authorize, it syncs the form to the authorized state and fetches the lists.
        /// </summary>
        private DialogResult ShowWizardDialog(byte mode)
        {
            var dialog = new AutoSetup(this.oauth)
            {
                Mode = mode,

                Host = Host,
                Channel = Channel,
                DefaultCodec = DefaultCodec,
                Icon = Icon,

                LinkColors = new LinkColors()
                {
                    ActiveLinkColor = Color.SteelBlue,
                    LinkColor = Color.SteelBlue,
                    DisabledLinkColor = Color.CornflowerBlue,
                    VisitedLinkColor = Color.LightSteelBlue,
                },
                
                UseDefaultStageResolution = UseDefaultStageResolution,

                pvDebug = pvDebug,
                devDebug = devDebug
            };

            var ok = DialogResult.None;

            try
            {
                // sometimes owner is null

                var owner = Visible ? this : Owner ?? (Form)Host.CallFunction2("getmainform");

                // Matches the owner's topmost state so the wizard is not hidden behind it.
                if (Win32.IsWindowTopMost(owner.Handle)) dialog.TopMost = true;

                ok = dialog.ShowDialog(owner);

                if (ok == DialogResult.OK)
                {
                    Channel = dialog.Channel;

                    if (!dialog.Skipped)
                    {
                        if (Channel.DontUseDefaultMixerResolution)
                        {
                            // Passes the size as width,height, for example 1280,720.
                            Host.CallFunction2("setresolution", string.Format("{0},{1}", Channel.VideoWidth, Channel.VideoHeight));
                        }


                        {
                            // Switches the UI to the authorized state only while a list is still
                            // empty; fetchChannels is raised, but the fetch is left to a later
                            // call.
                            if (cboStreamChannel.Items.Count == 0 || cboIngest.Items.Count == 0)
                            {
                                txtUsername.Text = Channel.Username;

                                if (lblAuthorize != null) lblAuthorize.Text = "Deauthorize";
                                txtUsername.ReadOnly = true;

                                if (lblUsernameHint != null) lblUsernameHint.Visible = false;

                                fetchChannels = true;
                            }
                        }
                    }
                }
                else if (ok == DialogResult.Cancel && oauth.IsAuthorized && lblAuthorize != null && lblAuthorize.Text.Equals("Authorize"))
                {
                    // user closed
                    txtUsername.Text = Channel.Username;
                    
                    // Unlike the OK path, this branch fetches the lists at once.
                    if (lblAuthorize != null) lblAuthorize.Text = "Deauthorize";
                    txtUsername.ReadOnly = true;

                    if (lblUsernameHint != null) lblUsernameHint.Visible = false;

                    fetchChannels = true;
                    FetchChannels();
                }
            }
            finally
            {
                // The wizard is always disposed, even when ShowDialog throws.
                dialog.Dispose();

            }

            return ok;
        }

        protected override void OnBeforeTestBandwidth()
        {
        }
        protected override void OnAfterTestBandwidth()
        {
        }

        /// <summary>
        /// The base closing logic runs first, and pings are stopped even if it cancels the close.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);

            cboIngest.killHiddenPings();
        }

        /// <summary>
        /// The flag keeps chkConfirmAutoIngestOnBroadcast_CheckedChanged from prompting while the
        /// box is synced to the selection.
        /// </summary>
        void cboIngest_SelectedIndexChanged(object sender, EventArgs e)
        {
            _ignoreConfirmAutoIngestOnBroadcastCheckedChanged = true;
            chkConfirmAutoIngestOnBroadcast.Checked = cboIngest.Text == GetLocalizedText("AutoIngestName");
            _ignoreConfirmAutoIngestOnBroadcastCheckedChanged = false;
        }

        /// <summary>
        /// escapeAmpersand is not used; a menu name M and stream channel abc give M - abc.
        /// </summary>
        public override void SetChannelDisplayName(string menuName, bool escapeAmpersand)
        {
            Channel.DisplayName = string.Format("{0} - {1}", menuName, Channel.StreamChannel);
        }

        public override bool SupportsAds
        {
            get { return true; }
        }

        /// <summary>
        /// Trims and lower-cases the name. A name that differs from the saved one, ignoring case,
        /// clears the password and marks the channel list for refetch. It is also called with null
        /// arguments, which works because neither argument is read.
        /// </summary>
        private void txtUsername_Validating(object sender, CancelEventArgs e)
        {
            txtUsername.Text = txtUsername.Text.Trim().ToLower();

            if (!txtUsername.Text.Equals(Channel.Username, StringComparison.OrdinalIgnoreCase))
            {
                txtPassword.Text = "";


                fetchChannels = true;
            }
        }

        /// <summary>
        /// When the user picks CBR, strict CBR is turned on; programmatic mode changes leave
        /// _cbrmode alone.
        /// </summary>
        protected override void OnBeforePositionVesTable()
        {
            base.OnBeforePositionVesTable();

            if (cboMode.Text.ToLower().Equals("cbr") && !programmaticChange)
            {
                _cbrmode = "2";
                lblVStrictCBR.Text = "ON";
            }
        }

        /// <summary>
        /// Detects a real edit by comparing with the Tag snapshot, then updates Tag so the same
        /// text does not trigger again. New credentials go to the OAuth object before the optional
        /// fetch.
        /// </summary>
        private void txtPassword_Validating(object sender, CancelEventArgs e)
        {
            var txtPass = sender as TextBox ?? txtPassword;

            txtPass.Text = txtPass.Text.Trim();

            if (txtPass.Text != Convert.ToString(txtPass.Tag))
            {
                fetchChannels = true;
                txtPass.Tag = txtPass.Text;

                oauth.Username = txtUsername.Text;
                oauth.Password = txtPass.Text;

                if (FetchChannelsOnUsernameInput) FetchChannels();
            }
        }

        /// <summary>
        /// Same key as the profile storage used by ReloadProperties and
        /// CreateSocialConfigurationGUI.
        /// </summary>
        internal string ProfileId { get { return ServiceId + UserName; } }

        /// <summary>
        /// Prepares the encoding dialog from this form: keyint, buffer defaults and minimum, mode,
        /// and a callback that restores defaults on reset.
        /// </summary>
        protected override void OnVideoEncodingConfigBeforeShowDialog(VideoEncodingConfig vec)
        {
            base.OnVideoEncodingConfigBeforeShowDialog(vec);

            _vec = vec;

            // Validating fires only on focus loss, so pending edits in a focused username or
            // password field are committed by hand before the dialog reads them.
            if (ActiveControl == txtUsername)
            {
                txtUsername_Validating(null, null);
                txtUsername_Validated(null, null);

            }
            if (ActiveControl == txtPassword)
            {
                txtPassword_Validating(null, null);
            }
            var keyint = 0M;
            // Parsed with invariant culture; text such as default fails to parse and leaves 0, so
            // the dialog receives 0.
            decimal.TryParse(lblNVKeyint.Text, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out keyint);
            vec.keyint = keyint.ToString(NumberFormatInfo.InvariantInfo);
            vec.d_keyint = ChannelDefaults2.KeyInt;

            vec.d_buffer = numMaxBitrate2.Value.ToString();
            // The dialog's buffer cannot go below the current max bitrate.
            vec.numBuffer2.Minimum2 = numMaxBitrate2.Value;


            vec.mode = cboMode.Text;

            vec.AfterInitFields = vec_AfterInitFields;
        }

        protected override void OnVideoEncodingConfigAfterShowDialog(VideoEncodingConfig vec)
        {
            base.OnVideoEncodingConfigAfterShowDialog(vec);

            var keyint = 0M;
            decimal.TryParse(vec.keyint, NumberStyles.AllowDecimalPoint, NumberFormatInfo.CurrentInfo, out keyint);
            // Read back with the current culture's decimal point. Zero or unparsable text becomes
            // default; other values are written invariantly with at most one decimal, so 2 gives
            // 2, 2.54 gives 2.5 and 0.5 gives .5.
            lblNVKeyint.Text = vec.keyint = keyint == 0 ? "default" : keyint.ToString("#.#", NumberFormatInfo.InvariantInfo);

            // 2 when the dialog's strict CBR box is on, 1 for plain CBR mode, 0 otherwise.
            _cbrmode = vec.cbr ? "2" : cboMode.Text.Equals("cbr", StringComparison.InvariantCultureIgnoreCase) ? "1" : "0";

            CheckVbrWarningToggle();

            // reset buffer if below the buffer minimum
            if (vec.numBuffer2.Value < vec.numBuffer2.Minimum2) vec.buffer = vec.numBuffer2.Minimum2.ToString();
        }

        /// <summary>
        /// Shows the warning for VBR mode, for a keyint other than the default, or, in software
        /// encoding, for a CBR setting other than the default. Only the first time it is shown does
        /// the layout shift; later hides leave the space in place.
        /// </summary>
        private void CheckVbrWarningToggle()
        {
            var vbr = cboMode.Text.Equals("vbr", StringComparison.InvariantCultureIgnoreCase);
            var show = (vbr || lblNVKeyint.Text != ChannelDefaults2.KeyInt) || (!isHw && _cbrmode != ChannelDefaults2.CBR);
            ToggleVbrWarning(show, show && !_vbrWarningToggled);

            if (show) _vbrWarningToggled = true;
        }

        void vec_BeforeInitFields(ref bool reset)
        {
            if (_cbrmode == "2") _vec.chkCBR.Checked = _vec.cbr = true;
        }

        /// <summary>
        /// On reset, restores the default codec commands, turns strict CBR on and sets both buffer
        /// fields to the max bitrate times MaxBitrateToBufferSizeMultiplier.
        /// </summary>
        void vec_AfterInitFields(bool reset)
        {
            if (reset)
            {
                _vec.txtExtra.Text = ChannelDefaults2.CodecCommands;

                _vec.chkCBR.Checked = true;
                _vec.numBuffer.Value = _vec.numBuffer2.Value = numMaxBitrate2.Value * MaxBitrateToBufferSizeMultiplier;
            }
        }

        internal Dictionary<string, string> AudioFormatsExInt { get { return AudioFormatsEx; } }

        /// <summary>
        /// Brings a channel into line with the service's rules before editing: it enforces a buffer
        /// floor, an AAC codec, and default CBR and keyint values. It also pins fixed audio
        /// settings without a licence and, with one, checks format and bitrate against the tables.
        /// </summary>
        protected override void OnBeforeFixChannelSettings(bool isEditing)
        {
            base.OnBeforeFixChannelSettings(isEditing);

            if (Channel == null) return;

            // Pre-installed channels are overwritten with the defaults first.
            if (Channel.IsPreInstalled) Channel.CopyFrom2(ChannelDefaultsInt);

            var maxBitrate = 0M;
            var bufferSize = 0M;

            // A k suffix is stripped before parsing, so 2500k gives 2500; unparsable text leaves
            // 0, which sets no floor.
            decimal.TryParse(Channel.MaxBitrate.Replace("k", ""), out maxBitrate);
            decimal.TryParse(Channel.BufferSize.Replace("k", ""), out bufferSize);

            var minBufferSize = MaxBitrateToBufferSizeMultiplier * maxBitrate;

            // Raises the buffer to at least max bitrate times the multiplier, written with no
            // decimals and a k suffix, for example 5000k.
            if (bufferSize < minBufferSize) Channel.BufferSize = minBufferSize.ToString("0k");

            // A codec without aac in its name, or any codec when the AAC encoder option is off, is
            // replaced by the default.
            if (string.IsNullOrEmpty(Channel.ACodec) || !Regex.IsMatch(Channel.ACodec, "aac", RegexOptions.IgnoreCase) || !UseLibFaac)
            {
                Channel.ACodec = ChannelDefaults2.ACodec;
            }

            if (string.IsNullOrEmpty(Channel.CBR)) Channel.CBR = ChannelDefaultsInt.CBR;
            if (string.IsNullOrEmpty(Channel.KeyInt)) Channel.KeyInt = ChannelDefaultsInt.KeyInt;

            var hasLicense = Host.HasLicense();

            // default to 96kbps mono if no license
            if (!hasLicense)
            {
                Channel.AudioFormat = "18";
                Channel.ABitRate = "96000";
                Channel.AudioFormat2 = "44100/1";
            }
            else
            {
                // A format is kept only if some key starts with that number and a bar and also
                // contains the codec name; format 3 with codec c needs a key such as 3|…c….
                if (!AudioFormatsEx.Any(kvp => kvp.Key.StartsWith(Channel.AudioFormat + "|") && kvp.Key.Contains(Channel.ACodec))) Channel.AudioFormat = ChannelDefaults2.AudioFormat;

                int afmt;
                int.TryParse(Channel.AudioFormat, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out afmt);

                int abr;
                int.TryParse(Channel.ABitRate, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out abr);

                // The bitrate must appear in its format's list; an unparsable format or bitrate
                // becomes 0 and fails unless that list holds it.
                if (!AudioBitrates.ContainsKey(afmt) || !AudioBitrates[afmt].Contains(abr)) Channel.ABitRate = ChannelDefaults2.ABitRate;

                var channels = Regex.Match(Channel.AudioFormat2, @"\d+/([12])").Groups[1].Value;

                // Sets the channel count from the format: any format text containing 17 or 0 gets
                // 2, the rest 1. Format 10 also gets 2 because it contains 0.
                Channel.AudioFormat2 = "44100/" + (Regex.IsMatch(Channel.AudioFormat, @"17|0") ? "2" : "1");
            }
        }

        /// <summary>
        /// Exposes the base defaults to other classes in the assembly.
        /// </summary>
        internal Channel ChannelDefaultsInt { get { return ChannelDefaults2; } }

        /// <summary>
        /// Without a licence, only 96 is allowed. Any other choice is cancelled, the licence offer
        /// is shown, and the combo is set back to 96.
        /// </summary>
        protected override void OnAudioBitrateChanged(object sender, CancelEventArgs e)
        {
            base.OnAudioBitrateChanged(sender, e);

            var cbo = sender as ComboBox;
            if (cbo == null || Host.HasLicense() || programmaticChange) return;
            if (cbo.Text.Equals("96")) return;

            e.Cancel = true;

            var prog = programmaticChange;
            if (!prog) PromptLicenseOffer("AAC", null);

            programmaticChange = true;

            // Selects the existing 96 item when present and otherwise types it in;
            // programmaticChange stays raised so the resulting change returns early here.
            var i = cbo.Items.IndexOf("96");
            if (i >= 0) cbo.SelectedIndex = i;
            else cbo.Text = "96";

            programmaticChange = prog;
        }

        /// <summary>
        /// Without a licence, a choice whose text contains stereo gets mono in its place. The base
        /// handler runs only in that case.
        /// </summary>
        protected override void OnAudioFormatChanged(object sender, CancelEventArgs e)
        {
            var cbo = sender as ComboBox;
            if (cbo == null || Host.HasLicense() || programmaticChange) return;
            if (!cbo.Text.Contains("stereo")) return;

            base.OnAudioFormatChanged(sender, e);

            e.Cancel = true;

            var prog = programmaticChange;
            programmaticChange = true;

            cbo.Text = cbo.Text.Replace("stereo", "mono");

            programmaticChange = prog;
        }

        /// <summary>
        /// Always reports AAC as enabled, while assignments still reach the base property.
        /// </summary>
        protected internal override bool AacEnabled { get { return true; } internal set { base.AacEnabled = value; } }

        private void cboMode_EnabledChanged(object sender, EventArgs e)
        {
            if (cboMode.Enabled) cboMode.Enabled = false;
        }

        /// <summary>
        /// Only user-made mode changes re-evaluate the warning.
        /// </summary>
        private void cboMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (programmaticChange) return;

            CheckVbrWarningToggle();
        }

        /// <summary>
        /// Opens the link's data in the browser and marks the link visited; any failure is ignored.
        /// </summary>
        private void lnkVbrWarning_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                var link = e.Link;

                BriviRa.Quamelix.AddinFramework.Utils.OpenLinkInBrowser(link.LinkData.ToString());

                link.Visited = true;
            }
            catch { }
        }

        private void cboCodec_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (programmaticChange) return;

            CheckVbrWarningToggle();
        }

        /// <summary>
        /// Deauthorizes when the label reads Deauthorize. Otherwise it runs the web sign-in, and on
        /// success it copies the username, fetches the lists and switches the UI to the authorized
        /// state. A failure shows a message only when it returned error text.
        /// </summary>
        private void btnGetAuth2_Click(object sender, EventArgs e)
        {
            if (lblAuthorize.Text.Equals("Deauthorize"))
                deauthorize();
            else
            {
                var success = false;
                string error = "";
                success = DoAuthWebFlow(out error);

                if (success)
                {
                    txtUsername.Text = Channel.Username = OAuthTwitch.Username;
                    fetchChannels = true;
                    FetchChannels();

                    lblAuthorize.Text = "Deauthorize";
                    txtUsername.ReadOnly = true;
                    lblUsernameHint.Visible = false;
                }
                else if (!string.IsNullOrEmpty(error))
                    frmMessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Pauses ingest pings, checks the API port, and if the port is reachable runs the sign-in
        /// dialog. It returns whether the OAuth object ended up authorized, with the result text
        /// passed out in sresult.
        /// </summary>
        public bool DoAuthWebFlow(out string sresult)
        {
            bool success = false;
            sresult = "";

            cboIngest.killHiddenPings();

            bool portCheck = CheckPort443Int(true);

            if (portCheck)
            {
                // The dialog gets a request code from RequestCode2, the typed username, the
                // service name, the API base address and the OAuth object.
                using (var oauth2 = new oAuth2(OAuthTwitch.RequestCode2(), txtUsername.Text, ServiceName, OAuthTwitch.ApiUrl, OAuthTwitch))
                {
                    if (Win32.IsWindowTopMost(Handle)) oauth2.TopMost = true;

                    var res = oauth2.ShowDialog(this);

                    if (res == DialogResult.OK)
                    {
                        // An OK result is not enough: success needs the OAuth object to report
                        // authorization, and token mode is set to match.
                        if (OAuthTwitch.IsAuthorized) success = true;
                        OAuthTwitch.isUsingAuthToken = success;
                        sresult = OAuthTwitch.LastRequestToken2Result;
                    }
                    else if (res == DialogResult.No)
                    {
                        // A No result logs the error fields through the host and checks the port
                        // again, prompting if it is closed.
                        Host.CallFunction2("log2", "twitchError", string.Format("error:{0} | error_description:{1}", oauth2.Error, oauth2.ErrorDescription));
                        CheckPort443Int(true);
                    }
                }
            }

            // Pings paused at the start resume on every path that returns normally.
            cboIngest.ResumeHiddenPings();
            return success;
        }

        /// <summary>
        /// Clears the in-memory profiles and stores the empty list under _serviceId plus the
        /// username in the field.
        /// </summary>
        public void RemoveSavedToken()
        {
            if (ServiceProfiles != null) ServiceProfiles.Clear();
            Host.StoreShareServiceData(_serviceId + txtUsername.Text, ServiceProfiles.Serialize());
        }

        /// <summary>
        /// Drops the stored token and every credential and server field on both the form and
        /// Channel, sets the button back to Authorize and refetches with the cleared state.
        /// </summary>
        private void deauthorize()
        {
            OAuthTwitch.isUsingAuthToken = false;

            RemoveSavedToken();

            txtUsername.Text = "";
            txtPassword.Text = "";
            lblAuthorize.Text = "Authorize";

            Channel.Username = "";
            Channel.Password = "";
            Channel.PreferredRtmpUrl = "";
            Channel.RtmpUrl = "";
            Channel.StreamName = "";
            Channel.StreamChannel = "";

            OAuthTwitch.Token = "";
            OAuthTwitch.tokenResult = null;

            // Always true here, because the label was just set to Authorize.
            lblUsernameHint.Visible = !lblAuthorize.Text.Equals("Deauthorize");

            fetchChannels = true;
            FetchChannels();
        }

        /// <summary>
        /// Checks the chosen auth mode, stores the stream key, sets the placeholder password, then
        /// runs base validation followed by a real RTMP lookup. Only token mode explains a failed
        /// lookup with a message.
        /// </summary>
        protected override bool OnBeforeValidate()
        {
            if (rbAuthToken.Checked && (!OAuthTwitch.IsAuthorized || !lblAuthorize.Text.Equals("Deauthorize")))
            {
                frmMessageBox.Show(this, "Please authorize an account first.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            // Only stream-key mode needs the key, and its length is checked without trimming.
            if (!rbAuthToken.Checked && txtStreamKey.Text.Length == 0)
            {
                frmMessageBox.Show(this, GetLocalizedText("StreamKeyMustBeSpecified"), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                txtStreamKey.Focus();

                return false;
            }

            var streamKey = txtStreamKey.Text.Trim();
            if (rbAuthStreamKey.Checked  && streamKey.Length > 0) Channel.StreamName = streamKey; else Channel.StreamName = "";

            // required by getrtmp
            Channel.Password = txtPassword.Text = "password";
            // In stream-key mode the OAuth object gets the same placeholder.
            if (!rbAuthToken.Checked) oauth.Password = txtPassword.Text;

            var ok = base.OnBeforeValidate();

            if (ok)
            {
                var args = new StartStreamArgs { Channel = Channel };
                // Base validation passing is followed by a real RTMP lookup with the current
                // channel.
                ok = OAuthTwitch.GetRtmp(args);
            }

            if (!ok && rbAuthToken.Checked)
            {
                frmMessageBox.Show(this, GetLocalizedText("InvalidChannelCredentials2"), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            return ok;
        }

        /// <summary>
        /// Both radio buttons share this handler; it acts only for the one that became checked, and
        /// swaps the visible fields and username width to match. User-made switches also move the
        /// username and refetch the lists.
        /// </summary>
        private void rbAuth_CheckedChanged(object sender, EventArgs e)
        {
            var rb = sender as RadioButton;
            if (rb == null || !rb.Checked) return;
            // Raised while this handler reverts the choice, so the revert does not run this logic
            // again.
            if (rbAuthProgrammaticChange) return;

            var chk = rbAuthToken.Checked;

            if (chk)
            {
                // Ends the username field before the Authorize panel, less twice the horizontal
                // DPI scale; with the designer positions at scale 1 that is 565 - 95 - 2 = 468.
                txtUsername.Width = (int)(pnlAuthorize.Location.X - txtUsername.Location.X - (2 * x1f));

                lblStreamKey2.Visible = lblStreamKey.Visible = txtStreamKey.Visible = false;
                pnlAuthorize.Visible = true;
                lblUsername2.Visible = true;

                txtUsername.ReadOnly = true;

                OAuthTwitch.isUsingAuthToken = true;

                if (!programmaticChange)
                {
                    // The typed name is remembered so switching back to stream-key mode restores
                    // it.
                    lastUsernameTxt = txtUsername.Text;
                    txtUsername.Text = "";

                    OAuthTwitch.Username = "";
                    fetchChannels = true;
                    FetchChannels();
                }

                lblUsernameHint.Visible = !lblAuthorize.Text.Equals("Deauthorize");
            }
            else
            {
                OAuthTwitch.isUsingAuthToken = false;

                if (!programmaticChange && lblAuthorize.Text.Equals("Deauthorize"))
                {
                    // Leaving token mode while authorized asks first: OK deauthorizes, and Cancel
                    // puts token mode back.
                    var res = frmMessageBox.Show(this, "Selecting this option will de-authorize the current account.", Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);

                    if (res == DialogResult.OK) deauthorize();
                    else
                    {
                        rbAuthProgrammaticChange = true;
                        rbAuthToken.Checked = true;
                        rbAuthProgrammaticChange = false;
                        return;
                    }
                }
                else if (!programmaticChange)
                {
                    txtUsername.Text = lastUsernameTxt;

                    OAuthTwitch.Username = lastUsernameTxt;
                    fetchChannels = true;
                    FetchChannels();
                }

                lblUsernameHint.Visible = false;
                // Ends the field before the stream-key label: at scale 1, 229 - 95 - 2 = 132.
                txtUsername.Width = (int)(lblStreamKey.Location.X - txtUsername.Location.X - (2 * x1f));
                lblStreamKey2.Visible = lblStreamKey.Visible = txtStreamKey.Visible = true;

                



                pnlAuthorize.Visible = false;
                lblUsername2.Visible = false;

                txtUsername.ReadOnly = false;

            }
        }

        private void pbAuthHelp_Click(object sender, EventArgs e)
        {
            // Opens the help page with the system's default handler.
            Process.Start("https://links.example/auth-help");
        }

        public bool CheckPort443Int(bool showPromptIfClosed)
        {
            // Passes the API domain and the configured timeout; with showPromptIfClosed true, the
            // user is told when the port is closed.
            return CheckPort443(showPromptIfClosed, OAuth.ApiDomain, PortCheckTimeout, false, true, this, ServiceName);
        }

        #region ITwitchChannelProps

        /// <summary>
        /// Shows the message through InvokeIfRequired so it is raised on the form's thread, and
        /// returns the button chosen, or None if dr was never set.
        /// </summary>
        public DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons mbb, MessageBoxIcon mbi, MessageBoxDefaultButton mbdb)
        {
            var dr = DialogResult.None;

            this.InvokeIfRequired(() =>
                                 {
                                     dr = frmMessageBox.Show(this, text, caption, mbb, mbi, mbdb);
                                 });

            return dr;
        }

        public string Caption { get { return Text; } }

        internal static bool UseLibFaac
        {
            // Read once from configuration with false as the default; it decides whether AAC
            // formats, bitrates and codecs are offered at all.
            get { if (!useLibFaac.HasValue) useLibFaac = StaticClass.CheckConfig("LIBFAACEXT2", "libfaacext2", false, true); return (bool)useLibFaac; }
        }

        public static bool AskForGameName
        {
            get
            {
                // Cached configuration flag, false unless configured.
                if (!askForGameName.HasValue)
                    askForGameName = StaticClass.CheckConfig("ASKFORGAMENAMETW", "askforgamenametw", false);

                return (bool)askForGameName;
            }
        }

        private static bool? _devDebug;
        /// <summary>
        /// Separate from the instance devDebug read from args, and cached after the first read.
        /// </summary>
        internal static bool DevDebug { get { if (!_devDebug.HasValue) _devDebug = StaticClass.CheckConfig("", "devdebug", false, true); return (bool)_devDebug; } }

        /// <summary>
        /// Guards rbAuth_CheckedChanged while it reverts the radio choice.
        /// </summary>
        private bool rbAuthProgrammaticChange = false;
        /// <summary>
        /// Username kept from stream-key mode across a switch to token mode.
        /// </summary>
        private string lastUsernameTxt = "";

        /// <summary>
        /// Horizontal DPI scale taken when the form is built; it serves as the margin unit when the
        /// username field is resized.
        /// </summary>
        private float x1f = QuameLix.ControlLibrary.Utils.DpiScaleX;

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout: adds the auth, stream-key and ingest controls to the base channel group
        /// and repositions the base controls. lblAuthorize starts as Authorize, the state text the
        /// code checks, and txtStreamKey's Validating event is wired to txtPassword_Validating.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlAuthorize = new System.Windows.Forms.Panel();
            this.lblAuthorize = new System.Windows.Forms.Label();
            this.lblStreamKey = new System.Windows.Forms.Label();
            this.txtStreamKey = new QuameLix.ControlLibrary.BorderlessTextField();
            this.lblIngest = new System.Windows.Forms.Label();
            this.cboIngest = new QuameLix.ControlLibrary.ComboBoxPing();
            this.btnSetupWizard = new System.Windows.Forms.Button();
            this.chkConfirmAutoIngestOnBroadcast = new System.Windows.Forms.CheckBox();
            this.lblNote = new System.Windows.Forms.Label();
            this.lnkVbrWarning = new System.Windows.Forms.LinkLabel();
            this.lblAuth = new System.Windows.Forms.Label();
            this.rbAuthToken = new System.Windows.Forms.RadioButton();
            this.rbAuthStreamKey = new System.Windows.Forms.RadioButton();
            this.lblStreamKey2 = new System.Windows.Forms.Label();
            this.lblUsername2 = new System.Windows.Forms.Label();
            this.lblUsernameHint = new System.Windows.Forms.Label();
            this.pbAuthHelp = new System.Windows.Forms.PictureBox();
            this.grpChannel.SuspendLayout();
            this.grpVideoEncoding.SuspendLayout();
            this.grpAudioEncoding.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pnlBwTest.SuspendLayout();
            this.pnlMainBorder.SuspendLayout();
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
            ((System.ComponentModel.ISupportInitialize)(this.pbAuthHelp)).BeginInit();
            this.SuspendLayout();
            // 
            // grpChannel
            // 
            this.grpChannel.Controls.Add(this.pbAuthHelp);
            this.grpChannel.Controls.Add(this.chkConfirmAutoIngestOnBroadcast);
            this.grpChannel.Controls.Add(this.cboIngest);
            this.grpChannel.Controls.Add(this.lblUsernameHint);
            this.grpChannel.Controls.Add(this.lblIngest);
            this.grpChannel.Controls.Add(this.lblUsername2);
            this.grpChannel.Controls.Add(this.lblStreamKey2);
            this.grpChannel.Controls.Add(this.lblStreamKey);
            this.grpChannel.Controls.Add(this.rbAuthStreamKey);
            this.grpChannel.Controls.Add(this.rbAuthToken);
            this.grpChannel.Controls.Add(this.lblAuth);
            this.grpChannel.Controls.Add(this.pnlAuthorize);
            this.grpChannel.Controls.Add(this.txtStreamKey);
            this.grpChannel.Location = new System.Drawing.Point(104, 20);
            this.grpChannel.Margin = new System.Windows.Forms.Padding(5);
            this.grpChannel.Padding = new System.Windows.Forms.Padding(5);
            this.grpChannel.Size = new System.Drawing.Size(692, 135);
            this.grpChannel.TabIndex = 1;
            this.grpChannel.Controls.SetChildIndex(this.txtStreamKey, 0);
            this.grpChannel.Controls.SetChildIndex(this.pnlAuthorize, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLivePassword, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtPassword, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLiveUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblAuth, 0);
            this.grpChannel.Controls.SetChildIndex(this.rbAuthToken, 0);
            this.grpChannel.Controls.SetChildIndex(this.rbAuthStreamKey, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblStreamKey, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblStreamKey2, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblUsername2, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblUsernameHint, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.chkConfirmAutoIngestOnBroadcast, 0);
            this.grpChannel.Controls.SetChildIndex(this.pnlBwTest, 0);
            this.grpChannel.Controls.SetChildIndex(this.pbAuthHelp, 0);
            // 
            // chkRecordStream
            // 
            this.chkRecordStream.Location = new System.Drawing.Point(100, 412);
            this.chkRecordStream.Margin = new System.Windows.Forms.Padding(5);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(707, 508);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(5);
            this.btnCancel.TabIndex = 11;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(599, 508);
            this.btnOK.Margin = new System.Windows.Forms.Padding(5);
            this.btnOK.TabIndex = 10;
            // 
            // lblStreamChannel
            // 
            this.lblStreamChannel.Location = new System.Drawing.Point(7, 76);
            this.lblStreamChannel.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblStreamChannel.TabIndex = 6;
            this.lblStreamChannel.Visible = false;
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new System.Drawing.Point(95, 48);
            this.txtUsername.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtUsername.ReadOnly = true;
            this.txtUsername.Size = new System.Drawing.Size(467, 25);
            this.txtUsername.Validating += new System.ComponentModel.CancelEventHandler(this.txtUsername_Validating);
            // 
            // lblLiveUsername
            // 
            this.lblLiveUsername.Location = new System.Drawing.Point(7, 48);
            this.lblLiveUsername.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            // 
            // txtPassword
            // 
            this.txtPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.txtPassword.Location = new System.Drawing.Point(95, 48);
            this.txtPassword.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtPassword.Size = new System.Drawing.Size(99, 25);
            this.txtPassword.Visible = false;
            this.txtPassword.Validating += new System.ComponentModel.CancelEventHandler(this.txtPassword_Validating);
            // 
            // lblLivePassword
            // 
            this.lblLivePassword.Location = new System.Drawing.Point(7, 48);
            this.lblLivePassword.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblLivePassword.Visible = false;
            // 
            // cboStreamChannel
            // 
            this.cboStreamChannel.Location = new System.Drawing.Point(95, 76);
            this.cboStreamChannel.Margin = new System.Windows.Forms.Padding(5);
            this.cboStreamChannel.Size = new System.Drawing.Size(589, 24);
            this.cboStreamChannel.TabIndex = 7;
            this.cboStreamChannel.Visible = false;
            // 
            // grpVideoEncoding
            // 
            this.grpVideoEncoding.Location = new System.Drawing.Point(104, 161);
            this.grpVideoEncoding.Margin = new System.Windows.Forms.Padding(5);
            this.grpVideoEncoding.Padding = new System.Windows.Forms.Padding(5);
            this.grpVideoEncoding.TabIndex = 2;
            // 
            // grpAudioEncoding
            // 
            this.grpAudioEncoding.Location = new System.Drawing.Point(104, 261);
            this.grpAudioEncoding.Margin = new System.Windows.Forms.Padding(5);
            this.grpAudioEncoding.Padding = new System.Windows.Forms.Padding(5);
            this.grpAudioEncoding.TabIndex = 3;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Twitch.Properties.Resources.twitchtv_logo;
            this.pictureBox1.Location = new System.Drawing.Point(4, 14);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(5);
            this.pictureBox1.Size = new System.Drawing.Size(88, 82);
            // 
            // lnkSignUpHere
            // 
            this.lnkSignUpHere.LinkArea = new System.Windows.Forms.LinkArea(0, 32);
            this.lnkSignUpHere.Location = new System.Drawing.Point(100, 475);
            this.lnkSignUpHere.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lnkSignUpHere.Size = new System.Drawing.Size(221, 17);
            this.lnkSignUpHere.Tag = "https://links.example/signup";
            this.lnkSignUpHere.Text = "No Twitch account? Sign up here.";
            // 
            // pnlBwTest
            // 
            this.pnlBwTest.Location = new System.Drawing.Point(565, 76);
            // 
            // txtnumBitrate
            // 
            this.txtnumBitrate.Margin = new System.Windows.Forms.Padding(5);
            // 
            // cboMode
            // 
            this.cboMode.Size = new System.Drawing.Size(116, 24);
            this.cboMode.SelectedIndexChanged += new System.EventHandler(this.cboMode_SelectedIndexChanged);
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
            this.pnlMainBorder.Controls.Add(this.lnkVbrWarning);
            this.pnlMainBorder.Controls.Add(this.lblNote);
            this.pnlMainBorder.Location = new System.Drawing.Point(100, 15);
            this.pnlMainBorder.Margin = new System.Windows.Forms.Padding(5);
            this.pnlMainBorder.Size = new System.Drawing.Size(700, 393);
            this.pnlMainBorder.TabIndex = 0;
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(651, 412);
            this.lblVersion.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            // 
            // flpStreamDelay
            // 
            this.flpStreamDelay.Location = new System.Drawing.Point(96, 439);
            this.flpStreamDelay.Margin = new System.Windows.Forms.Padding(5);
            // 
            // numStreamDelay
            // 
            this.numStreamDelay.Maximum = new decimal(new int[] {
            1999,
            0,
            0,
            0});
            // 
            // grpNetworkConnection
            // 
            this.grpNetworkConnection.Location = new System.Drawing.Point(104, 324);
            this.grpNetworkConnection.Margin = new System.Windows.Forms.Padding(5);
            this.grpNetworkConnection.Padding = new System.Windows.Forms.Padding(5);
            this.grpNetworkConnection.TabIndex = 4;
            // 
            // cboAdapter
            // 
            this.cboAdapter.Size = new System.Drawing.Size(599, 24);
            // 
            // btnDeleteChannel
            // 
            this.btnDeleteChannel.Location = new System.Drawing.Point(100, 508);
            // 
            // pnlAuthorize
            // 
            this.pnlAuthorize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlAuthorize.BackColor = System.Drawing.Color.Transparent;
            this.pnlAuthorize.Controls.Add(this.lblAuthorize);
            this.pnlAuthorize.Location = new System.Drawing.Point(565, 48);
            this.pnlAuthorize.Margin = new System.Windows.Forms.Padding(0);
            this.pnlAuthorize.Name = "pnlAuthorize";
            this.pnlAuthorize.Size = new System.Drawing.Size(121, 25);
            this.pnlAuthorize.TabIndex = 2;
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
            // lblStreamKey
            // 
            this.lblStreamKey.BackColor = System.Drawing.Color.Black;
            this.lblStreamKey.ForeColor = System.Drawing.Color.White;
            this.lblStreamKey.Location = new System.Drawing.Point(229, 48);
            this.lblStreamKey.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblStreamKey.Name = "lblStreamKey";
            this.lblStreamKey.Size = new System.Drawing.Size(103, 25);
            this.lblStreamKey.TabIndex = 4;
            this.lblStreamKey.Text = "Stream Key:";
            this.lblStreamKey.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtStreamKey
            // 
            this.txtStreamKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtStreamKey.BackColor = System.Drawing.SystemColors.Window;
            this.txtStreamKey.Location = new System.Drawing.Point(329, 48);
            this.txtStreamKey.Margin = new System.Windows.Forms.Padding(5);
            this.txtStreamKey.Name = "txtStreamKey";
            this.txtStreamKey.PasswordChar = '\0';
            this.txtStreamKey.ReadOnly = false;
            this.txtStreamKey.Size = new System.Drawing.Size(356, 25);
            this.txtStreamKey.TabIndex = 5;
            this.txtStreamKey.Validating += new System.ComponentModel.CancelEventHandler(this.txtPassword_Validating);
            // 
            // lblIngest
            // 
            this.lblIngest.BackColor = System.Drawing.Color.Black;
            this.lblIngest.ForeColor = System.Drawing.Color.White;
            this.lblIngest.Location = new System.Drawing.Point(7, 76);
            this.lblIngest.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblIngest.Name = "lblIngest";
            this.lblIngest.Size = new System.Drawing.Size(88, 26);
            this.lblIngest.TabIndex = 8;
            this.lblIngest.Text = "Server:";
            this.lblIngest.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboIngest
            // 
            this.cboIngest.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboIngest.AutoAdjustItemHeight = false;
            this.cboIngest.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cboIngest.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cboIngest.FormattingEnabled = true;
            this.cboIngest.Location = new System.Drawing.Point(95, 76);
            this.cboIngest.Margin = new System.Windows.Forms.Padding(4);
            this.cboIngest.Name = "cboIngest";
            this.cboIngest.PingInterval = ((ushort)(300));
            this.cboIngest.PingMaxSamples = ((ushort)(300));
            this.cboIngest.PingTimeout = ((ushort)(350));
            this.cboIngest.SelectedValue = "";
            this.cboIngest.SeparatorColor = System.Drawing.Color.Black;
            this.cboIngest.SeparatorMargin = 1;
            this.cboIngest.SeparatorStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            this.cboIngest.SeparatorWidth = 1;
            this.cboIngest.Size = new System.Drawing.Size(467, 23);
            this.cboIngest.TabIndex = 9;
            // 
            // btnSetupWizard
            // 
            this.btnSetupWizard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSetupWizard.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnSetupWizard.ForeColor = System.Drawing.Color.White;
            this.btnSetupWizard.Location = new System.Drawing.Point(463, 508);
            this.btnSetupWizard.Margin = new System.Windows.Forms.Padding(4);
            this.btnSetupWizard.Name = "btnSetupWizard";
            this.btnSetupWizard.Size = new System.Drawing.Size(127, 28);
            this.btnSetupWizard.TabIndex = 9;
            this.btnSetupWizard.Text = "Setup wizard...";
            this.btnSetupWizard.UseVisualStyleBackColor = false;
            this.btnSetupWizard.Click += new System.EventHandler(this.btnSetupWizard_Click);
            // 
            // chkConfirmAutoIngestOnBroadcast
            // 
            this.chkConfirmAutoIngestOnBroadcast.AutoSize = true;
            this.chkConfirmAutoIngestOnBroadcast.ForeColor = System.Drawing.Color.White;
            this.chkConfirmAutoIngestOnBroadcast.Location = new System.Drawing.Point(95, 107);
            this.chkConfirmAutoIngestOnBroadcast.Margin = new System.Windows.Forms.Padding(4);
            this.chkConfirmAutoIngestOnBroadcast.Name = "chkConfirmAutoIngestOnBroadcast";
            this.chkConfirmAutoIngestOnBroadcast.Size = new System.Drawing.Size(295, 21);
            this.chkConfirmAutoIngestOnBroadcast.TabIndex = 14;
            this.chkConfirmAutoIngestOnBroadcast.Text = "Confirm ingest server before broadcasting";
            this.chkConfirmAutoIngestOnBroadcast.UseVisualStyleBackColor = true;
            // 
            // lblNote
            // 
            this.lblNote.AutoSize = true;
            this.lblNote.Location = new System.Drawing.Point(7, 370);
            this.lblNote.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(482, 17);
            this.lblNote.TabIndex = 1;
            this.lblNote.Text = "Note: Some encoding settings may be disabled for compatibility with Twitch.";
            // 
            // lnkVbrWarning
            // 
            this.lnkVbrWarning.ActiveLinkColor = System.Drawing.Color.Firebrick;
            this.lnkVbrWarning.AutoSize = true;
            this.lnkVbrWarning.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lnkVbrWarning.LinkColor = System.Drawing.Color.Firebrick;
            this.lnkVbrWarning.Location = new System.Drawing.Point(7, 393);
            this.lnkVbrWarning.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lnkVbrWarning.Name = "lnkVbrWarning";
            this.lnkVbrWarning.Size = new System.Drawing.Size(580, 17);
            this.lnkVbrWarning.TabIndex = 2;
            this.lnkVbrWarning.TabStop = true;
            this.lnkVbrWarning.Text = "Twitch recommends and may only allow Strict CBR mode. Please see here for more details.";
            this.lnkVbrWarning.VisitedLinkColor = System.Drawing.Color.Firebrick;
            this.lnkVbrWarning.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkVbrWarning_LinkClicked);
            // 
            // lblAuth
            // 
            this.lblAuth.BackColor = System.Drawing.Color.Black;
            this.lblAuth.ForeColor = System.Drawing.Color.White;
            this.lblAuth.Location = new System.Drawing.Point(7, 21);
            this.lblAuth.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblAuth.Name = "lblAuth";
            this.lblAuth.Size = new System.Drawing.Size(88, 25);
            this.lblAuth.TabIndex = 49;
            this.lblAuth.Text = "Credentials:";
            this.lblAuth.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // rbAuthToken
            // 
            this.rbAuthToken.AutoSize = true;
            this.rbAuthToken.Location = new System.Drawing.Point(99, 22);
            this.rbAuthToken.Margin = new System.Windows.Forms.Padding(4);
            this.rbAuthToken.Name = "rbAuthToken";
            this.rbAuthToken.Size = new System.Drawing.Size(261, 21);
            this.rbAuthToken.TabIndex = 50;
            this.rbAuthToken.Text = "Web Authentication (Recommended)";
            this.rbAuthToken.UseVisualStyleBackColor = true;
            this.rbAuthToken.CheckedChanged += new System.EventHandler(this.rbAuth_CheckedChanged);
            // 
            // rbAuthStreamKey
            // 
            this.rbAuthStreamKey.AutoSize = true;
            this.rbAuthStreamKey.Location = new System.Drawing.Point(373, 21);
            this.rbAuthStreamKey.Margin = new System.Windows.Forms.Padding(4);
            this.rbAuthStreamKey.Name = "rbAuthStreamKey";
            this.rbAuthStreamKey.Size = new System.Drawing.Size(102, 21);
            this.rbAuthStreamKey.TabIndex = 51;
            this.rbAuthStreamKey.Text = "Stream Key";
            this.rbAuthStreamKey.UseVisualStyleBackColor = true;
            this.rbAuthStreamKey.CheckedChanged += new System.EventHandler(this.rbAuth_CheckedChanged);
            // 
            // lblStreamKey2
            // 
            this.lblStreamKey2.BackColor = System.Drawing.Color.Black;
            this.lblStreamKey2.ForeColor = System.Drawing.Color.White;
            this.lblStreamKey2.Location = new System.Drawing.Point(229, 48);
            this.lblStreamKey2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblStreamKey2.Name = "lblStreamKey2";
            this.lblStreamKey2.Size = new System.Drawing.Size(103, 25);
            this.lblStreamKey2.TabIndex = 52;
            this.lblStreamKey2.Text = "Stream Key:";
            this.lblStreamKey2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblUsername2
            // 
            this.lblUsername2.BackColor = System.Drawing.Color.Black;
            this.lblUsername2.ForeColor = System.Drawing.Color.White;
            this.lblUsername2.Location = new System.Drawing.Point(7, 48);
            this.lblUsername2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblUsername2.Name = "lblUsername2";
            this.lblUsername2.Size = new System.Drawing.Size(88, 25);
            this.lblUsername2.TabIndex = 53;
            this.lblUsername2.Text = "Account:";
            this.lblUsername2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblUsernameHint
            // 
            this.lblUsernameHint.BackColor = System.Drawing.Color.White;
            this.lblUsernameHint.Location = new System.Drawing.Point(95, 48);
            this.lblUsernameHint.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblUsernameHint.Name = "lblUsernameHint";
            this.lblUsernameHint.Padding = new System.Windows.Forms.Padding(7, 0, 0, 0);
            this.lblUsernameHint.Size = new System.Drawing.Size(467, 25);
            this.lblUsernameHint.TabIndex = 54;
            this.lblUsernameHint.Text = "Click Authorize to link your Twitch account";
            this.lblUsernameHint.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblUsernameHint.Visible = false;
            // 
            // pbAuthHelp
            // 
            this.pbAuthHelp.Image = Twitch.Properties.Resources.icon_questionmark;
            this.pbAuthHelp.Location = new System.Drawing.Point(488, 22);
            this.pbAuthHelp.Margin = new System.Windows.Forms.Padding(4);
            this.pbAuthHelp.Name = "pbAuthHelp";
            this.pbAuthHelp.Size = new System.Drawing.Size(16, 15);
            this.pbAuthHelp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbAuthHelp.TabIndex = 55;
            this.pbAuthHelp.TabStop = false;
            this.pbAuthHelp.Click += new System.EventHandler(this.pbAuthHelp_Click);
            // 
            // frmTwitchProps
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.ClientSize = new System.Drawing.Size(821, 550);
            this.Controls.Add(this.btnSetupWizard);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "frmTwitchProps";
            this.Text = "Twitch Properties";
            this.Controls.SetChildIndex(this.btnDeleteChannel, 0);
            this.Controls.SetChildIndex(this.pnlMainBorder, 0);
            this.Controls.SetChildIndex(this.grpNetworkConnection, 0);
            this.Controls.SetChildIndex(this.flpStreamDelay, 0);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.chkRecordStream, 0);
            this.Controls.SetChildIndex(this.lnkSignUpHere, 0);
            this.Controls.SetChildIndex(this.grpVideoEncoding, 0);
            this.Controls.SetChildIndex(this.grpAudioEncoding, 0);
            this.Controls.SetChildIndex(this.lblVersion, 0);
            this.Controls.SetChildIndex(this.btnSetupWizard, 0);
            this.Controls.SetChildIndex(this.grpChannel, 0);
            this.grpChannel.ResumeLayout(false);
            this.grpChannel.PerformLayout();
            this.grpVideoEncoding.ResumeLayout(false);
            this.grpVideoEncoding.PerformLayout();
            this.grpAudioEncoding.ResumeLayout(false);
            this.grpAudioEncoding.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pnlBwTest.ResumeLayout(false);
            this.pnlMainBorder.ResumeLayout(false);
            this.pnlMainBorder.PerformLayout();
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
            ((System.ComponentModel.ISupportInitialize)(this.pbAuthHelp)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
