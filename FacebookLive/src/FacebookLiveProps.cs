/*
 * Builds the settings dialog for a live video channel. When the dialog loads, it restores the
 * OAuth token, drops it if the required publish permissions are missing, and fills two linked
 * lists: Post On (the kind of target) and Post As (the identity and target). Before validation, it
 * checks authorization, friend count and permissions, and during a bandwidth test it creates a
 * temporary live video whose stream URL becomes the channel's RTMP endpoint. Audio bitrate,
 * resolution and frame rate feed the limits on the max video bitrate and the contents of a hover
 * balloon tip. A monitor polls viewer counts every 15 seconds while streaming. The shared flag
 * programmaticChange is true from OnLoad until OnShown, so event handlers can tell loading apart
 * from user edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using BriviRa.StreamingSdk;
using BriviRa.Quamelix.AddinFramework;
using System.Drawing;
using XSplit.ControlLibrary;
using BriviRa.Quamelix.AddinFramework.Classes;
using FacebookLive.ApiBase;

namespace FacebookLive
{
    public partial class FacebookLiveProps : ChannelPropsForm1
    {
        #region Plug-in Info

        internal static Guid ServiceId = new Guid("A785DACE-89C1-44E0-80B4-0880C0E55E9A");
        public static string ServiceName = "FacebookLive";
        public static string MenuName = "Facebook Live";
        public static Bitmap ServiceIcon = Properties.Resources.fblive_16;

        public override Guid _serviceId { get { return ServiceId; } }

        #endregion

        #region Plug-in Resolution Presets

        /// <summary>
        /// One row per preset height. Column 4 is the upper bitrate, and its maximum over all rows
        /// (4000 in the 720 row) becomes the top of the video bitrate range in
        /// SetVideoBitrateLimits.
        /// </summary>
        internal static List<List<int>> ResList = new List<List<int>>()
        { //  Height   Width  Height2    BitRates
            new List<int>() {  240,  426, 240, 400, 700, 300},
            new List<int>() {  360,  640, 360, 750, 1000, 400},
            new List<int>() {  480,  854, 480, 1000, 2000, 500},
            new List<int>() {  720, 1280, 720, 2500, 4000, 1500},
        };

        /// <summary>
        /// Maps each preset height to the frame rate shown in the low-bitrate warning.
        /// ChannelIsValid2 indexes it with matched[0], so that value must be one of these four
        /// heights or the lookup throws.
        /// </summary>
        internal static Dictionary<int, decimal> ResListByFps = new Dictionary<int, decimal> {
            {240, 30 }, {360, 30 }, {480, 30 }, {720, 30 } };

        #endregion

        #region Authentication

        internal FacebookLiveAuth oauth = null;

        internal string defaultIngestLabel = "Default Server";
        /// <summary>
        /// The field starts as "Default Server", so the localized text is loaded only after the
        /// label has been set to null.
        /// </summary>
        internal string DefaultIngestLabel { get { return defaultIngestLabel ?? (defaultIngestLabel = GetLocalizedText("DefaultRTMPServer")); } set { defaultIngestLabel = value; } }

        internal string AutoIngestLabel { get { return string.Empty; } }

        #endregion

        #region Miscellaneous

        XSplit.ControlLibrary.VideoEncodingConfig custVec = null;

        private fBalloontip balloonTip;

        #endregion

        #region constructor

        public FacebookLiveProps()
        {
            tipResJson = string.Empty;
            tipFps = 0;

            components = null;
            InitializeComponent();
            if (DesignMode)
                return;

            _serviceName = ServiceName;
            // Turns on API debug output when the host configuration has the devdebug switch; the
            // default is off.
            Api.ShowDebugMessages = StaticClass.CheckConfig("", "devdebug", false, true);

            SetPluginDefaults();

            // StreamAuth in the base form and the local oauth field hold the same
            // FacebookLiveAuth, which is built with this form as its owner.
            if (!DesignMode)
                StreamAuth = oauth = new FacebookLiveAuth(this);
            
            // The username box is read-only and filled from OAuth, so the base handlers that would
            // validate or react to typing are detached.
            txtUsername.Validated -= base.txtUsername_Validated;
            txtUsername.TextChanged -= base.txtUsername_TextChanged;

            // Clicking the Authorize label toggles authorization, so the same label serves to sign
            // in and to sign out.
            lblAuthorize.Click += btnGetAuth2_Click;
        }

        private void SetPluginDefaults()
        {
            cboIngest.Visible = false;
            DisableComboBox(cboAudioCodec);
        }

        /// <summary>
        /// Undoes the base class's owner-drawn preset styling by restoring normal drawing and
        /// removing its draw and close handlers, then disables the box so the user can't change the
        /// audio codec.
        /// </summary>
        private void DisableComboBox(ComboBox comboBox)
        {
            comboBox.DrawMode = DrawMode.Normal;
            comboBox.DrawItem -= base.PresetComboBox_DrawItem;
            comboBox.DropDownClosed -= base.PresetComboBox_DropDownClosed;
            comboBox.Enabled = false;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so controls and oauth exist before the
        /// host, the channel and the debug flags are copied from args. A null args leaves them
        /// unset.
        /// </summary>
        public FacebookLiveProps(ChannelPropsArgs args) : this()
        {
            if (args != null)
            {
                this.isAdding = args.ShowWizardOnLoad;
                this.Host = args.AddinHost;
                this.Channel = args.Channel;

                devDebug = args.GetIntegerProperty("devDebug") == 1;
                pvDebug = args.GetIntegerProperty("pvDebug") == 1;

                bool isStreaming = false;
                bool.TryParse(Host.GetProperty("isstreaming"), out isStreaming);
            }
        }

        /// <summary>
        /// Raises the channel's buffer size to at least MaxBitrateToBufferSizeMultiplier times the
        /// max bitrate. Both values are strings with a "k" suffix, and the "0k" format writes a
        /// whole number back, so a minimum of 5000 is stored as "5000k". A value that won't parse
        /// counts as 0.
        /// </summary>
        private void FixBufferSize(Channel channel)
        {
            decimal maxbitrate; decimal.TryParse(channel.MaxBitrate.Replace("k", ""), out maxbitrate);
            decimal minValue = this.MaxBitrateToBufferSizeMultiplier * maxbitrate;
            decimal bufsize; decimal.TryParse(channel.BufferSize.Replace("k", ""), out bufsize);
            if (bufsize < minValue)
            {
                channel.BufferSize = minValue.ToString("0k");
            }
        }

        #endregion

        protected override void OnLoad(EventArgs e)
        {
            bool oldChange = this.programmaticChange;
            // Stays true until OnShown, so SelectedIndexChanged and audio bitrate handlers fired
            // while base.OnLoad fills the controls skip their user-driven work.
            this.programmaticChange = true;

            // Post On is filled before base.OnLoad, because loading the channel sets its
            // SelectedValue and reads it back in FillPostAsList.
            FillPostOnList(cboLiveVideoPostOn);

            base.OnLoad(e);
            SetBalloonTip();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.programmaticChange = false;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Detaches and closes the balloon tip created in SetBalloonTip, so it doesn't outlive
            // the dialog.
            if(balloonTip != null)
            {
                balloonTip.BeforeNavigation -= balloonTip_BeforeNavigation;
                balloonTip.Close();
                balloonTip = null;
            }
            
            base.OnFormClosing(e);
        }

        /// <summary>
        /// in the process of loading the channel values into the UI
        /// </summary>
        protected override void SetChannelToUi()
        {
            // The loading overlay covers the form for the whole load and is removed when the using
            // block ends, including on the early returns.
            using (LoadingPanel lp = new LoadingPanel(this))
            {
                // A token stored for the channel's username can be loaded only if oauth knows that
                // name first.
                if (string.IsNullOrEmpty(oauth.Username))
                    oauth.Username = Channel.Username;

                oauth.LoadTokenCredentials();
                if (oauth.HasSavedAuthorization)
                {
                    try
                    {
                        FacebookUser user = oauth.CurrentUser;
                        // Permissions are cached on the user object, so later checks in
                        // OnBeforeValidate reuse this result. All four scopes must be granted.
                        FacebookPermissions permissions = user.permissions = user.permissions ?? Api.GetPermissions(user.id, oauth.AccessTokenJson.access_token);
                        if (!permissions.HasPermissions("publish_actions,user_managed_groups,manage_pages,publish_pages"))
                        {
                            // A missing permission, a failed lookup or the absence of a saved
                            // token all leave the same state: no username and an empty token, so
                            // the UI shows the dialog as unauthorized.
                            this.Channel.Username = oauth.Username = string.Empty;
                            oauth.AccessTokenJson = new AuthToken();
                        }
                    }
                    catch (Exception)
                    {
                        this.Channel.Username = oauth.Username = string.Empty;
                        oauth.AccessTokenJson = new AuthToken();
                    }
                }
                else
                {
                    this.Channel.Username = oauth.Username = string.Empty;
                    oauth.AccessTokenJson = new AuthToken();
                }
                
                RefreshUIAuthorizedState();

                try
                {
                    bool portOpen = true;
                    // While the form is still loading, the port check is posted to run after load
                    // and portOpen stays true. Otherwise it runs inline and a failure stops the
                    // load here.
                    if (this.programmaticChange)
                    {
                        this.BeginInvoke(new MethodInvoker(() => { CheckPort443(true); }));
                    }
                    else
                    {
                        portOpen = CheckPort443(true);
                    }
                    if (!portOpen)
                        return;
                    base.SetChannelToUi();
                    // The limits depend on the audio bitrate, so they are set before the saved max
                    // bitrate is clamped into range.
                    SetVideoBitrateLimits(this.Channel.ABitRate);

                    decimal mbr;
                    // The "k" suffix is stripped, and a value that won't parse becomes 0, which
                    // the next step raises to minimumMaxrate. Example: "2500k" with 128 kbit/s
                    // audio becomes 2500, which falls within 170 to 3870 and is kept.
                    decimal.TryParse(Channel.MaxBitrate.Replace("k", ""), System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.CurrentInfo, out mbr);

                    mbr = Math.Max(mbr, this.minimumMaxrate);
                    if (mbr > numMaxBitrate2.Maximum)
                    {
                        mbr = numMaxBitrate2.Maximum;
                    }

                    // SetVideoBitrateLimits sets Minimum to 0 and Minimum2 to minimumMaxrate, so
                    // this floor is in effect minimumMaxrate.
                    decimal minmbr = Math.Max(numMaxBitrate2.Minimum2, numMaxBitrate2.Minimum);
                    if (mbr < minmbr)
                    {
                        mbr = minmbr;
                    }
                    numMaxBitrate2.Value = mbr;

                    // When editing, the saved target is read from the channel. When adding, a
                    // default built from the current user id and the Post On choice is used.
                    FillPostAsList(cboStreamChannel, isEditing);
                }
                catch (ApiException aex)
                {
                    // An API failure while loading drops the authorization, so the user has to
                    // sign in again.
                    oauth.Deauthorize();
                    ShowError(aex.Message);
                    return;
                }
                finally
                {
                    // Runs on every exit path. The codec box is usable only when there is more
                    // than one codec to pick.
                    cboCodec.Enabled = cboCodec.Items.Count > 1;
                }
                if (string.IsNullOrEmpty(this.Channel.StreamChannel))
                    return;
            }
        }

        /// <summary>
        /// in the process of checking if the channel is valid
        /// </summary>
        protected override bool ChannelIsValid2(bool isBwTesting)
        {
            // The extra checks run only when the base validation passed.
            bool retVal = base.ChannelIsValid2(isBwTesting);

            if (retVal)
            {
                if (numMaxBitrate2.Value < this.minimumMaxrate)
                {
                    // The message key is chosen by the text of the rate-control mode, so each mode
                    // needs its own localized string.
                    frmMessageBox.Show(this, string.Format(GetLocalizedText("msgMaxBitrateIsTooLow_" + cboMode.Text), minimumMaxrate), Text,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    numMaxBitrate2.Focus();
                    retVal = false;
                }
            }
            
            if (retVal && !isBwTesting)
            {
                int[] matched;

                // A width and height of 0 mean no encoder resolution was chosen, so the output
                // resolution read in SetBalloonTip is used instead.
                bool detectRes = _videoWidth == 0 && _videoHeight == 0;
                // matched receives the preset row that was chosen. Index 2 is the height shown in
                // the message and index 0 is the key into ResListByFps, so a match on the 720 row
                // reads "720p @ 30".
                decimal expectedMinBitrate = FacebookLiveAuth.GetNewMaxBitrate(detectRes ? mixerWidth : _videoWidth, detectRes ? mixerHeight : _videoHeight,
                    numMaxBitrate2.Value, (decimal)kbitAudioRateRounded, false, true, closestFps, out matched);

                // Falling below the expected rate only warns: OK accepts the value and Cancel
                // returns focus to the bitrate box. The check is skipped during bandwidth tests.
                if (numMaxBitrate2.Value < expectedMinBitrate)
                {
                    DialogResult dr = frmMessageBox.Show(this, string.Format(GetLocalizedText("msgBelowMinBitrate"),
                            numMaxBitrate2.Value, expectedMinBitrate, string.Format("{0}p @ {1}", matched[2], ResListByFps[matched[0]])), Text,
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    retVal = dr == DialogResult.OK;
                    if (!retVal) numMaxBitrate2.Focus();
                }
            }

            return retVal;
        }

        internal void ShowErrorForResponse(Response obj, string defaultMessage)
        {
            // The resolved message goes to the debug log and then to the user.
            string errMessage = GetErrorForResponse(obj, defaultMessage);
            Utility.WriteToDebugView(errMessage);
            ShowError(errMessage);
        }

        internal static string GetErrorForResponse(Response obj, string defaultMessage)
        {
            return ResponseHelper.GetErrorMessageOrDefault(obj, defaultMessage);
        }

        /// <summary>
        /// Docks a full-size PictureBox with a loading image over the parent while a using block
        /// runs, and removes it on Dispose. The image control is created lazily the first time it
        /// is needed.
        /// </summary>
        internal class LoadingPanel : IDisposable
        {
            private Form Parent;

            public LoadingPanel(Form parent)
            {
                this.Parent = parent;
                Parent.SuspendLayout();
                Parent.Controls.Add(LoadingIndicator);
                Parent.ResumeLayout();
                ShowLoadingIndicator();
            }

            private PictureBox _loadingIndicator;
            private PictureBox LoadingIndicator { get {
                if (_loadingIndicator == null)
                {
                    _loadingIndicator = new PictureBox
                    {
                        BackColor = Parent.BackColor,
                        Image = BriviRa.Quamelix.AddinFramework.Properties.Resources.download,
                        SizeMode = PictureBoxSizeMode.CenterImage,
                        Dock = DockStyle.Fill
                    };
                }
                return _loadingIndicator;
            } }

            protected virtual void ShowLoadingIndicator()
            {
                LoadingIndicator.BringToFront();
                LoadingIndicator.Show();
            }

            protected virtual void HideLoadingIndicator()
            {
                LoadingIndicator.Hide();
            }

            /// <summary>
            /// Hides the overlay, detaches its image, removes it from the parent and disposes it.
            /// Each panel should be disposed only once.
            /// </summary>
            public void Dispose()
            {
                HideLoadingIndicator();
                Parent.SuspendLayout();
                LoadingIndicator.Image = null;
                Parent.Controls.Remove(LoadingIndicator);
                Parent.ResumeLayout();
                LoadingIndicator.Dispose();
            }
        }

        protected internal DialogResult ShowError(string message, Control owner = null, string titleText = null)
        {
            if (owner == null) owner = this;
            if (string.IsNullOrEmpty(titleText)) titleText = owner.Text;
            DialogResult dr = DialogResult.None;

            // The message box runs on the owner's UI thread. When it is marshalled, dr is assigned
            // inside the delegate, and the assignment is seen here because the invoke waits for it
            // to finish.
            Utility.InvokeIfRequired(owner, () =>
                            dr = frmMessageBox.Show(owner,
                            message, titleText, MessageBoxButtons.OK, MessageBoxIcon.Warning));

            return dr;
        }

        protected override bool OnAfterTestBandwidth2()
        {
            bool retval = base.OnAfterTestBandwidth2();
            // A bandwidth test leaves behind a live video created in OnBeforeValidate. Here it is
            // deleted and its id and stream key are cleared, so neither is reused or saved.
            if (!string.IsNullOrEmpty(this.BandwidthTestVideoId))
            {
                oauth.DeleteLiveVideo(BandwidthTestVideoId);
                this.BandwidthTestVideoId = null;
                this.Channel.StreamName = string.Empty;
            }
            return retval;
        }

        /// <summary>
        /// The id is stored in the channel's RTMP config under bwtVideoIdKey, so it is still there
        /// when the test finishes.
        /// </summary>
        protected internal string BandwidthTestVideoId
        {
            get { return this.Channel.GetRtmpConfig(BandwidthTestVideoIdKey);  }
            set { this.Channel.SetRtmpConfig(BandwidthTestVideoIdKey, value); }
        }

        protected override bool OnBeforeValidate(bool isBwTesting)
        {
            bool retVal = base.OnBeforeValidate();
            if (!retVal) return false;

            txtPassword.Text = "0";

            bool isPage = (PostOnEnum)cboLiveVideoPostOn.SelectedValue == PostOnEnum.PAGE_WALL;
            string postAs = cboStreamChannel.SelectedValue != null ? cboStreamChannel.SelectedValue.ToString() : string.Empty;

            // CheckAuthorizationState decides whether a token is present; a false result ends
            // validation without a message here.
            if (!oauth.CheckAuthorizationState())
            {
                return false;
            }
            else if (string.IsNullOrEmpty(postAs))
            {
                ShowError(GetLocalizedText("msgPostAsIsRequired"));
                if (cboStreamChannel.Enabled) cboStreamChannel.Focus();
                return false;
            }

            string access_token = oauth.AccessTokenJson.access_token;
            FacebookUser user = oauth.CurrentUser;
            string userId, pageId; PostOnEnum postOn;

            //read the ids from postAsValue string
            oauth.ReadPostAsValues(postAs, out userId, out postOn, out pageId);
            // A target owned by a page needs that page's own access token. User targets keep the
            // user token.
            if (userId != oauth.UserId)
            {
                //get page access token
                access_token = user.GetTokenFromPageId(userId);
            }

            // The friend-count check applies only when the configured minimum is above zero. The
            // count is fetched once and cached on the user object.
            if (MinFriendsCountForStream > 0)
            {
                FacebookFriends friends = user.friends = user.friends ?? Api.GetFriendsCount(oauth.UserId, access_token);
                if (friends.total_count < MinFriendsCountForStream)
                {
                    this.ShowError(string.Format(GetLocalizedText("msgMinFriendsCountForStream"), MinFriendsCountForStream));
                    return false;
                }
            }

            // Reuses the permissions cached at load when present. Missing any scope toggles
            // authorization off and sends the user back to the Authorize label.
            FacebookPermissions permissions = user.permissions = user.permissions ?? Api.GetPermissions(oauth.UserId, access_token);
            retVal = permissions.HasPermissions("publish_actions,user_managed_groups,manage_pages,publish_pages");
            if (!retVal)
            {
                ShowError(GetLocalizedText("msgNoPermissionToCreateLiveVideo"));
                oauth.ToggleAuthorization();
                RefreshUIAuthorizedState();
                lblAuthorize.Focus();
                return false;
            }

            // For a bandwidth test, a real live video is created on the chosen page or target, and
            // its stream URL is split around "/rtmp/". For "A/rtmp/B", RtmpUrl becomes "A/rtmp/"
            // and StreamName becomes "B". A URL without that marker throws and is reported as an
            // error.
            if (isBwTesting)
            {
                LiveVideo liveVideo = null;
                try
                {
                    liveVideo = Api.CreateLiveVideo(access_token, pageId);
                    var rtmpMarker = "/rtmp/";
                    this.Channel.RtmpUrl = liveVideo.stream_url.Split(new string[] { rtmpMarker }, StringSplitOptions.None)[0] + rtmpMarker;
                    this.BandwidthTestVideoId = liveVideo.id;
                    this.Channel.StreamName = liveVideo.stream_url.Split(new string[] { rtmpMarker }, StringSplitOptions.None)[1];
                }
                catch (Exception ex2)
                {
                    ShowError(ex2.Message);
                    return false;
                }
            }

            return retVal;
        }

        protected override void OnBeforeSave()
        {
            // Stored as the Post As key followed by "|" and the Post On value as an int, for
            // example "userId|targetId|n". ReadPostAsValues parses this format on the next load.
            string postAsValue = cboStreamChannel.SelectedValue.ToString() + "|" + ((int)cboLiveVideoPostOn.SelectedValue);
            Channel.SetRtmpConfig("live_video_post_as", postAsValue);
        }

        protected override void Save()
        {
            base.Save();
            if (Channel != null)
            {
                // The channel name becomes "Facebook Live - " followed by the selected Post As
                // text, through ChannelNameOverride.
                Channel.Name = Channel.DisplayName = ChannelNameOverride;
                // The user id is stored with the channel so the channel can be tied back to the
                // authorized account.
                Channel.SetRtmpConfig("fb-uid", oauth.UserId);
                SetChannelDisplayName(MenuName, Channel, true);
            }
            oauth.SaveUserData(null, false);
        }

        protected override string ChannelNameOverride
        {
            get
            {
                return MenuName + " - " + cboStreamChannel.Text;
            }
        }

        private void btnGetAuth2_Click(object sender, EventArgs e)
        {
            // Toggles sign-in or sign-out, then copies the resulting username and password into
            // the channel and the hidden fields, reloads the token and rebuilds the Post As list
            // against the new account: for the saved target, or for the chosen Post On when the
            // channel has none yet.
            oauth.ToggleAuthorization();
            this.Channel.Username = oauth.Username;
            txtUsername.Text = oauth.Username ?? string.Empty;
            txtPassword.Text = oauth.Password ?? string.Empty;

            oauth.LoadTokenCredentials();
            RefreshUIAuthorizedState();

            FillPostAsList(cboStreamChannel, !string.IsNullOrEmpty(Channel.GetRtmpConfig("live_video_post_as")));
        }

        /// <summary>
        /// The label text depends on whether a token is saved: the username and "Deauthorize", or a
        /// prompt and "Authorize".
        /// </summary>
        private void RefreshUIAuthorizedState()
        {
            if (oauth.HasSavedAuthorization)
            {
                txtUsername.Text = oauth.Username;
                lblAuthorize.Text = GetLocalizedText("lblDeauthorize");
            }
            else
            {
                txtUsername.Text = GetLocalizedText("lblClickAuthorize");
                lblAuthorize.Text = GetLocalizedText("btnAuthorize");
            }
        }

        /// <summary>
        /// Only doubles ampersands, so a name like "A &amp; B" shows a literal "&amp;" instead of a
        /// mnemonic underline. The menu name argument is not used in this override.
        /// </summary>
        public override void SetChannelDisplayName(string menuName, Channel channel, bool escapeAmpersand)
        {
            if (escapeAmpersand)
            {
                channel.DisplayName = channel.DisplayName.Replace("&", "&&");
            }
        }

        /// <summary>
        /// Gives other internal classes access to the protected port-443 check.
        /// </summary>
        internal bool CheckPort443Int(bool showPromptIfClosed)
        {
            return CheckPort443(showPromptIfClosed);
        }

        protected override void OnVideoEncodingConfigBeforeShowDialog(VideoEncodingConfig vec)
        {
            base.OnVideoEncodingConfigBeforeShowDialog(vec);

            // The dialog is kept in custVec so that OnAfterInitFields can reach its buffer fields.
            vec.AfterInitFields = OnAfterInitFields;
            custVec = vec;
        }

        private void OnAfterInitFields(bool reset)
        {
            // On reset, both buffer fields are set to the max bitrate times the multiplier, which
            // matches the floor FixBufferSize applies.
            if (reset)
            {
                custVec.numBuffer.Value = custVec.numBuffer2.Value = numMaxBitrate2.Value * MaxBitrateToBufferSizeMultiplier;
            }
        }

        protected internal void FillPrivacyList(ComboBox cbo)
        {
            var privacyCustomlist = new Dictionary<string, string>();
            // Keys are the enum names and values are localized display text, bound as ValueMember
            // and DisplayMember.
            privacyCustomlist = Enum.GetValues(typeof(PrivacyEnum)).Cast<PrivacyEnum>().ToDictionary(x => x.ToString(), y => GetLocalizedText(y.ToString()));

            var bindingSource1 = new BindingSource { DataSource = privacyCustomlist };
            cbo.DataSource = null;
            cbo.BeginUpdate();
            cbo.DisplayMember = "Value";
            cbo.ValueMember = "Key";
            cbo.DataSource = bindingSource1;
            cbo.EndUpdate();
        }

        protected void FillPostOnList(ComboBox cbo)
        {
            var customlist = new Dictionary<PostOnEnum, string>();
            customlist = Enum.GetValues(typeof(PostOnEnum)).Cast<PostOnEnum>().ToDictionary(x => x, y => GetLocalizedText(y.ToString()));
            // UNKNONWN only marks an unreadable saved value, so it is not offered as a choice.
            customlist.Remove(PostOnEnum.UNKNONWN);

            var bindingSource1 = new BindingSource { DataSource = customlist };
            cbo.DataSource = null;
            cbo.BeginUpdate();
            cbo.DisplayMember = "Value";
            cbo.ValueMember = "Key";
            cbo.DataSource = bindingSource1;
            cbo.EndUpdate();
        }

        protected void FillPostAsList(ComboBox cbo, bool readPostAsValue = true)
        {
            Dictionary<string, string> list = new Dictionary<string, string>();
            string selectedValue = null;

            if (oauth.HasSavedAuthorization)
            {
                // The synthetic value "userId||postOn" has an empty target, so ReadPostAsValues
                // yields the chosen Post On with no saved selection.
                string postAs = readPostAsValue ? this.Channel.GetRtmpConfig("live_video_post_as") : $"{oauth.UserId}|{string.Empty}|{cboLiveVideoPostOn.SelectedValue}" ;
                GeneratePostOptionsList(out list, postAs, out selectedValue);
            }
            else
            {
                // Without authorization, the list holds one empty entry, so OnBeforeValidate
                // reports that Post As is required.
                list.Add(string.Empty, string.Empty);
            }
            
            BindList(cbo, list, selectedValue);
        }

        private static void BindList(ComboBox cbo, Dictionary<string, string> list, string selectedValue)
        {
            var bindingSource = new BindingSource { DataSource = list };
            // Clearing DataSource first lets DisplayMember and ValueMember change without binding
            // against the old source.
            cbo.DataSource = null;
            cbo.BeginUpdate();
            cbo.DisplayMember = "Value";
            cbo.ValueMember = "Key";
            cbo.DataSource = bindingSource;
            cbo.EndUpdate();

            // The saved key is selected when it is in the list. Otherwise, or when the key isn't
            // found, the first entry is selected, so a non-empty list never ends with no
            // selection.
            if (!string.IsNullOrEmpty(selectedValue))
                cbo.SelectedValue = selectedValue;
            if (cbo.SelectedIndex == -1 && list.Count > 0)
                cbo.SelectedIndex = 0;
        }

        protected void GeneratePostOptionsList(out Dictionary<string, string> list, string postAs, out string postAs2)
        {
            list = new Dictionary<string, string>();
            string userId, pageId; PostOnEnum postOn;

            postAs2 = oauth.ReadPostAsValues(postAs, out userId, out postOn, out pageId);
            // Setting this combo can raise its SelectedIndexChanged handler, which is ignored
            // while programmaticChange is true. An unknown saved value is shown as the user wall,
            // but the switch has no case for it, so the list falls back to the single empty entry
            // below.
            cboLiveVideoPostOn.SelectedValue = postOn == PostOnEnum.UNKNONWN ? PostOnEnum.USER_WALL : postOn;

            FacebookUser user = oauth.CurrentUser;

            switch (postOn)
            {
                case PostOnEnum.USER_WALL:
                    // Posting on one's own wall has exactly one choice: the user both as poster
                    // and as target.
                    list.Add($"{oauth.UserId}|{oauth.UserId}", oauth.Username);
                    break;
                case PostOnEnum.EVENT:
                    if (user.events != null)
                    {
                        GenerateUserEventList(ref list, user.events);
                    }

                    if (user.accounts != null)
                    {
                        GeneratePageEventList(ref list, user.accounts, user.id);
                    }

                    break;
                case PostOnEnum.GROUP_WALL:
                    if (user.groups != null)
                    {
                        GenerateGroupList(ref list, user.groups);
                    }
                    
                    break;
                case PostOnEnum.PAGE_WALL:
                    if (user.accounts != null)
                    {
                        GeneratePageList(ref list, user.accounts);
                    }

                    break;
            }

            // An empty list gets one blank entry, so the combo always has an item and BindList can
            // select index 0.
            if (list.Count == 0) { list.Add("", ""); }
        }

        /// <summary>
        /// Each page event appears twice: as the user and as the page. The page-identity entries
        /// are gathered separately and appended after all the user-identity ones, and pages without
        /// events are skipped.
        /// </summary>
        private void GeneratePageEventList(ref Dictionary<string, string> list, FacebookAccounts accounts, string userId)
        {
            //A page can have more than 1 event
            Dictionary<string, string> asPageToPageEventList = new Dictionary<string, string>();

            foreach(FacebookAccount accountInfo in accounts.data)
            {
                if (accountInfo.events == null)
                    continue;

                GeneratePageEventList(ref list, ref asPageToPageEventList, accountInfo.events, userId, accountInfo.id, accountInfo.name);
            }

            if (asPageToPageEventList.Count > 0)
                Utility.AddRange(list, asPageToPageEventList);
        }

        private Paging GeneratePageEventList(ref Dictionary<string, string> list, ref Dictionary<string, string> asPageToPageEventList, FacebookEvents events, string userId, string accountId, string accountName)
        {
            foreach(FacebookEvent pageEvent in events.data)
            {
                // The indexer overwrites instead of adding, so the same event met again replaces
                // its entry instead of throwing.
                list[$"{userId}|{pageEvent.id}"] = string.Format(GetLocalizedText("EventTextTemplate"), oauth.Username, pageEvent.name);
                asPageToPageEventList[$"{accountId}|{pageEvent.id}"] = string.Format(GetLocalizedText("EventTextTemplate"), accountName, pageEvent.name);
            }

            Paging retVal = events.paging;
            if (retVal != null && !string.IsNullOrEmpty(retVal.next))
            {
                // The sentinel key "next|pageevents|accountId|url" keeps the page id, so that
                // cboStreamChannel_SelectedIndexChanged knows which page's next batch to fetch.
                list.Add($"next|pageevents|{accountId}|{retVal.next}", GetLocalizedText("LoadMorePageEvents"));
            }

            return retVal;
        }

        private void GenerateUserEventList(ref Dictionary<string, string> list, FacebookEvents events)
        {
            foreach(FacebookEvent myEvent in events.data)
            {
                list[$"{oauth.UserId}|{myEvent.id}"] = string.Format(GetLocalizedText("EventTextTemplate"), oauth.Username, myEvent.name);
            }

            if (events.paging != null && !string.IsNullOrEmpty(events.paging.next))
            {
                var nextUrl = events.paging.next;
                // Sentinel "next|userevents|url"; when it is chosen, the next batch of the user's
                // events is loaded in its place.
                list.Add($"next|userevents|{nextUrl}", GetLocalizedText("LoadMoreUserEvents"));
            }
        }

        private void GeneratePageList(ref Dictionary<string, string> list, FacebookAccounts accounts)
        {
            // Page targets post as the page itself, so both halves of the key are the page id. Add
            // throws if the same page appears twice.
            foreach (FacebookAccount acc in accounts.data)
                list.Add(acc.id + "|" + acc.id, acc.name);

            if (accounts.paging != null && !string.IsNullOrEmpty(accounts.paging.next))
            {
                var nextUrl = accounts.paging.next;
                list.Add(@"next|" + nextUrl, GetLocalizedText("LoadMorePages"));
            }
        }

        private void GenerateGroupList(ref Dictionary<string, string> list, FacebookGroups groups)
        {
            foreach (FacebookGroup group in groups.data)
            {
                list.Add(oauth.UserId + "|" + group.id, string.Format(GetLocalizedText("GroupTextTemplate"), oauth.Username, group.name));
            }

            if (groups.paging != null && !string.IsNullOrEmpty(groups.paging.next))
            {
                var nextUrl = groups.paging.next;
                // Groups and pages share the plain "next|url" sentinel; the Post On choice tells
                // which fetch to run.
                list.Add(@"next|" + nextUrl, GetLocalizedText("LoadMoreGroups"));
            }
        }

        #region Stat Monitoring

        internal FacebookLiveStreamMonitor monitor = null;
        /// <summary>
        /// A single monitor is created lazily and reused. It polls every 15000 ms through
        /// OnFetchChannelMetrics.
        /// </summary>
        public override IStreamStat CreateStreamMonitor(string channelName)
        {
            if (monitor == null)
            {
                monitor = new FacebookLiveStreamMonitor(this);
                monitor.Interval = 15000; // 15 seconds
                monitor.SetFetchChannelMetricsHandler(OnFetchChannelMetrics);
            }
            return monitor;
        }

        void OnFetchChannelMetrics()
        {
            int viewers = 0, secondsLeft = 0;
            string status = null, adBreakStatus = null;

            // Counts are pushed to the monitor only when the fetch succeeds and the video is live,
            // stopped, processing or a VOD. A failed fetch marks the stream as stopped and the
            // monitor stops polling.
            bool retVal = oauth.UpdateMonitor(out viewers, out secondsLeft, out status, out adBreakStatus);

            if (retVal)
            {
                if (!string.IsNullOrEmpty(status) && (status.Equals("LIVE") || status.Equals("LIVE_STOPPED") || status.Equals("PROCESSING") || status.Equals("VOD")))
                {
                    monitor.UpdateMonitor(viewers, secondsLeft);
                }
            }
            else
            {
                monitor.StopStream = true;
            }

            if (monitor.StopStream)
                monitor.Stop();
        }

        #endregion

        private void cboLiveVideoPostOn_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored during load. A user change rebuilds Post As for the new target type instead
            // of reading the saved value.
            if (programmaticChange)
                return;

            FillPostAsList(cboStreamChannel, false);
        }

        private void pbExtra_MouseLeave(object sender, EventArgs e)
        {
            // MouseLeave is ignored while the cursor is still inside the icon's rectangle, so the
            // tip doesn't flicker.
            if (pbExtra.RectangleToScreen(pbExtra.DisplayRectangle).Contains(Control.MousePosition))
                return;
            
            if (balloonTip != null && !balloonTip.IsDisposed)
                balloonTip.Hide();
        }

        private void pbExtra_MouseMove(object sender, MouseEventArgs e)
        {
            // Every mouse move repositions the tip, so it follows the cursor.
            pbExtra_MouseEnter(sender, e);
        }

        private void pbExtra_MouseEnter(object sender, EventArgs e)
        {
            Point newPoint = Cursor.Position;
            if (balloonTip != null && !balloonTip.IsDisposed)
            {
                // Places the tip 5 px left of the cursor and its own height plus 5 px above it,
                // both scaled for DPI. At 1.5 scaling the offsets become 7 px.
                newPoint.Offset((int)(-(5f * XSplit.ControlLibrary.Utils.DpiScaleX)), -balloonTip.Height - (int)(XSplit.ControlLibrary.Utils.DpiScaleY * 5f));
                balloonTip.Location = newPoint;
                if (!balloonTip.Visible) balloonTip.Show();
                balloonTip.BringToFront();
            }
        }

        /// <summary>
        /// Always false, so SupportedFps holds only 30 and the 60 fps bitrate scaling in
        /// SetVideoBitrateLimits is skipped.
        /// </summary>
        internal static bool Allow60FpsForFacebookLive { get { return false; } }

        private static List<decimal> supportedFps = null;
        internal static List<decimal> SupportedFps
        {
            get
            {
                if (supportedFps == null)
                {
                    supportedFps = new List<decimal> { 30 };
                    if(Allow60FpsForFacebookLive) supportedFps.Add(60);
                }

                return supportedFps;
            }
        }

        private static decimal? fpsFactor = null;
        /// <summary>
        /// Read once from config with a default of 0.5, then cached for the life of the process.
        /// </summary>
        public static decimal FpsFactor { get { return (fpsFactor.HasValue ? fpsFactor.Value : (fpsFactor = StaticClass.CheckConfig<decimal>("FACEBOOKFPSFACTOR", "FACEBOOKfpsfactor", 0.5m))).Value; } }
        /// <summary>
        /// Set in SetBalloonTip as the supported rate nearest to the mixer rate. It stays 0 until
        /// then.
        /// </summary>
        private decimal closestFps = 0;

        private void SetBalloonTip()
        {
            // The encoder's own resolution wins. Otherwise the host's "1280,720" becomes "1280 x
            // 720", and the split yields width and height.
            var OutVidRes = _videoWidth != 0 || _videoHeight != 0 ? string.Format("{0} x {1}", _videoWidth, _videoHeight) : Host.GetProperty("resolution").Replace(",", " x ");
            var outRes = OutVidRes.Split(new string[] { " x " }, 2, StringSplitOptions.None);
            mixerWidth = Convert.ToInt32(outRes[0]);
            mixerHeight = Convert.ToInt32(outRes[1]);

            string summaryText = string.Format("{0}p", mixerHeight);
            // Builds the key sent to the tip, for example {"key":"720p", "size":"1280 x 720"}. The
            // tip is updated only when this string or the frame rate changes.
            var curResJson = string.Format("{{\"key\":\"{0}\", \"size\":\"{1}\"}}", summaryText, OutVidRes);
            // An explicit encoder frame rate wins, then the cached mixer rate, then the host's
            // framerate property.
            decimal curFps = !string.IsNullOrEmpty(_framerate) ? decimal.Parse(_framerate) : (mixerFps == 0 ? decimal.Parse(Host.GetProperty("framerate")) : mixerFps);

            if (tipResJson != curResJson)
            {
                var wei = Host.GetWeiScore();
                mixerFps = Convert.ToDecimal(Host.GetProperty("framerate"));
                // Picks the supported rate nearest to the mixer rate, keeping the later entry on a
                // tie. With only 30 listed, the result is always 30.
                closestFps = SupportedFps.Aggregate((n1, n2) => Math.Abs(n1 - mixerFps) < Math.Abs(n2 - mixerFps) ? n1 : n2);
                var isAbleToPresent = wei.IsFpsCapable(closestFps, mixerWidth, mixerHeight);
                // The first call creates the tip and subscribes to it. Later resolution changes
                // only update the selection in the existing tip.
                if (string.IsNullOrEmpty(tipResJson))
                {
                    balloonTip = new fBalloontip(MenuName, curResJson, (int)kbitAudioRateRounded, isAbleToPresent, curFps, this);
                    tipFps = curFps;
                    balloonTip.BeforeNavigation += balloonTip_BeforeNavigation;
                }
                else
                {
                    balloonTip.cBalloonTip.SetSelectedResolution(curResJson);
                }
                tipResJson = curResJson;
            }

            if (tipFps != curFps)
            {
                balloonTip.cBalloonTip.SetSelectedFramerate(curFps);
                tipFps = curFps;
            }
        }

        private void balloonTip_BeforeNavigation(object sender, EventArgs e)
        {
            // Posted to the overlay's context, so it runs after the tip's navigation begins. If
            // another window has become active, this form takes focus back.
            Overlay.Context.Post(state =>
            {
                IntPtr active = WindowWrapper.GetActiveWindow();
                XSplit.ControlLibrary.Utils.WriteToDebugView(string.Format("fg window balloonTip_LoadEnd3 pre-activate: {0}/{0:X} {1}", active.ToInt64(), Win32.GetWindowText(active)), "pvdebug");
                if (active != this.Handle)
                {
                    this.Activate();
                    XSplit.ControlLibrary.Utils.WriteToDebugView(string.Format("fg window balloonTip_LoadEnd3 post-activate: {0}/{0:X} {1}", active.ToInt64(), Win32.GetWindowText(active)), "pvdebug");
                }
            }, null);
        }

        protected override void OnVideoEncodingConfigAfterShowDialog(VideoEncodingConfig vec)
        {
            base.OnVideoEncodingConfigAfterShowDialog(vec);
            // After the encoder dialog closes, its resolution and frame rate replace the mixer
            // values, and the tip is refreshed to match.
            base.GetResolutionValues(vec.cboResolution.SelectedIndex, ref _videoWidth, ref _videoHeight);
            _framerate = vec.GetFps();
            SetBalloonTip();
        }

        protected override bool UseKbitAudioRate { get { return true; } }

        /// <summary>
        /// Rates are in kbit/s. The rounded audio rate is subtracted from the preset totals to give
        /// the video bitrate range, minimumMaxrate to maximumMaxrate.
        /// </summary>
        private float kbitAudioRate = 0;
        private int maximumMaxrate = 0, minimumMaxrate = 0;
        float kbitAudioRateRounded = 0;
        private int mixerWidth = 0, mixerHeight = 0;
        private decimal mixerFps = 0;
        /// <summary>
        /// The last resolution key and frame rate sent to the balloon tip. An empty key means the
        /// tip hasn't been created yet.
        /// </summary>
        private string tipResJson = string.Empty;
        private decimal tipFps = 0;

        private void SetVideoBitrateLimits(string sAudioRate)
        {
            float.TryParse(sAudioRate, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.CurrentInfo, out kbitAudioRate);
            // A value given in bit/s is converted to kbit/s, so "128000" becomes 128.
            if (kbitAudioRate > 1000 && UseKbitAudioRate) kbitAudioRate /= 1000;

            // Rounds up to the next multiple of 10. With 128 kbit/s audio: 130, maximumMaxrate
            // 4000 - 130 = 3870, minimumMaxrate 300 - 130 = 170.
            kbitAudioRateRounded = (float)Math.Ceiling(kbitAudioRate / 10d) * 10;

            int max = ResList.Max(r => r[4]);
            int min = 300;

            if (Allow60FpsForFacebookLive)
            {
                max = (int)((max / 30M * 30M * FpsFactor) + max);
                min = (int)((min / 30M * 30M * FpsFactor) + min);
            }

            maximumMaxrate = max - (int)kbitAudioRateRounded;
            minimumMaxrate = min - (int)kbitAudioRateRounded;

            // The maximum never drops below the current value. A hardware encoder caps it at
            // DefaultMaxBitrate, while a software encoder raises DefaultMaxBitrate to it.
            numMaxBitrate2.Maximum = Math.Max(numMaxBitrate2.Value, this.maximumMaxrate);
            if (DefaultMaxBitrate < numMaxBitrate2.Maximum)
            {
                if (base.isHw)
                {
                    numMaxBitrate2.Maximum = DefaultMaxBitrate;
                }
                else
                {
                    DefaultMaxBitrate = (int)numMaxBitrate2.Maximum;
                }
            }
            // The hard minimum is cleared. The real floor is kept by the clamp below and by
            // Minimum2.
            numMaxBitrate.Minimum = numMaxBitrate2.Minimum = 0;

            if (numMaxBitrate2.Value > this.maximumMaxrate)
            {
                numMaxBitrate2.Value = this.maximumMaxrate;
            }
            else if (numMaxBitrate2.Value < this.minimumMaxrate)
            {
                numMaxBitrate2.Value = this.minimumMaxrate;
            }
            numMaxBitrate.Maximum = numMaxBitrate2.Maximum;
            numMaxBitrate2.Minimum2 = minimumMaxrate;
        }

        protected override void OnAudioBitrateChanged(object sender, System.ComponentModel.CancelEventArgs e)
        {
            base.OnAudioBitrateChanged(sender, e);

            var cboAudioBitrate = base.cboAudioBitrate;
            // harmonize the max bitrate when changing the audio bitrate
            if (cboAudioBitrate == null || Host.HasLicense() || this.programmaticChange)
            {
                SetVideoBitrateLimits(cboAudioBitrate.Text);
            }
            else
            {
                int rate;
                if (!int.TryParse(cboAudioBitrate.Text, System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.InvariantInfo, out rate))
                {
                    // reset to 96kb if invalid.
                    rate = 96;
                }

                if (rate <= 96)
                {
                    cboAudioBitrate.Text = rate.ToString();
                    SetVideoBitrateLimits(cboAudioBitrate.Text);
                }
                else
                {
                    // Above 96, the change is cancelled, a license offer is shown and the box is
                    // reset to "96". programmaticChange is held true meanwhile, so the reset
                    // re-enters through the first branch, and its old value is then restored.
                    e.Cancel = true;
                    var change = this.programmaticChange;
                    if (!change)
                    {
                        PromptLicenseOffer(AacKey);
                    }
                    this.programmaticChange = true;
                    var oldIndex = cboAudioBitrate.Items.IndexOf("96");
                    if (oldIndex >= 0)
                    {
                        cboAudioBitrate.SelectedIndex = oldIndex;
                    }
                    else
                    {
                        cboAudioBitrate.Text = "96";
                    }
                    this.programmaticChange = change;
                }
            }
        }

        protected override void OnBeforeFixChannelSettings(bool isEditing)
        {
            base.OnBeforeFixChannelSettings(isEditing);

            // Preinstalled channels are reset to ChannelDefaults2 before the settings are fixed.
            if (Channel != null && Channel.IsPreInstalled) Channel.CopyFrom2(ChannelDefaults2);
        }

        private static int? minFriendsCountForStream = null;
        internal static int MinFriendsCountForStream { get { return (minFriendsCountForStream.HasValue ? minFriendsCountForStream.Value : (minFriendsCountForStream = StaticClass.CheckConfig<int>("MINFRIENDSCOUNTFORSTREAM", "minfriendscountforstream", 0))).Value; } }

        private void btnManageScheduledLiveVideos_Click(object sender, EventArgs e)
        {
            // Runs the same authorization, friend-count and permission checks as validation,
            // without creating a bandwidth test video, before the scheduled-video dialog opens on
            // the selected target.
            bool retVal = this.OnBeforeValidate(false);
            if (!retVal)
                return;

            StartStreamArgs filterArgs = new StartStreamArgs();
            filterArgs.Channel = this.Channel;

            oauth.ShowPreBroadcastDialog(filterArgs, "manage", (string)cboStreamChannel.SelectedValue, this);
        }

        public override bool SupportsAds { get { return true; } }

        private void cboStreamChannel_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cboStreamChannel.SelectedItem == null)
                return;

            KeyValuePair<string, string> selectedItem = (KeyValuePair<string, string>)cboStreamChannel.SelectedItem;

            // Only the "load more" sentinel entries trigger work. Ordinary selections are left as
            // they are.
            if (string.IsNullOrEmpty(selectedItem.Key) || !selectedItem.Key.StartsWith("next|"))
                return;

            switch ((PostOnEnum)cboLiveVideoPostOn.SelectedValue)
            {
                case PostOnEnum.GROUP_WALL:
                    // Removes the "next|" prefix (5 characters) to get the next-page URL.
                    FacebookGroups groups = oauth.FetchNextGroups(selectedItem.Key.Substring(5));
                    if (groups != null)
                    {
                        BindingSource bindingSource = (BindingSource)cboStreamChannel.DataSource;
                        if (bindingSource != null)
                        {
                            Dictionary<string, string> list = (Dictionary<string, string>)bindingSource.DataSource;
                            if (list != null)
                            {
                                // The new batch replaces the sentinel at its position: the
                                // sentinel is removed, the list is flattened to ordered pairs, the
                                // new pairs are inserted at that index, and the list is rebuilt
                                // and rebound. A sentinel for the following page travels with the
                                // new batch. Keys must stay unique, because ToDictionary throws on
                                // duplicates.
                                int selectedIndex = cboStreamChannel.SelectedIndex;

                                list.Remove(selectedItem.Key);
                                List<KeyValuePair<string, string>> unboundList = list.ToList();

                                list = new Dictionary<string, string>();
                                GenerateGroupList(ref list, groups);
                                unboundList.InsertRange(selectedIndex, list.ToList());

                                list = unboundList.ToDictionary(x => x.Key, y => y.Value);
                                BindList(cboStreamChannel, list, null);
                                // Selects the first item of the new batch, which now sits where
                                // the sentinel was.
                                cboStreamChannel.SelectedIndex = selectedIndex;
                            }
                        }
                    }

                    break;
                case PostOnEnum.EVENT:
                    FacebookEvents userEvents;
                    if (selectedItem.Key.StartsWith(@"next|userevents|"))
                    {
                        // Removes the 16-character "next|userevents|" prefix to get the URL.
                        userEvents = oauth.FetchNextUserEvents(selectedItem.Key.Substring(16));
                        if (userEvents != null)
                        {
                            BindingSource bindingSource = (BindingSource)cboStreamChannel.DataSource;
                            if (bindingSource != null)
                            {
                                Dictionary<string, string> list = (Dictionary<string, string>)bindingSource.DataSource;
                                if (list != null)
                                {
                                    int selectedIndex = cboStreamChannel.SelectedIndex;

                                    list.Remove(selectedItem.Key);
                                    List<KeyValuePair<string, string>> unboundList = list.ToList();

                                    list = new Dictionary<string, string>();
                                    GenerateUserEventList(ref list, userEvents);
                                    unboundList.InsertRange(selectedIndex, list.ToList());

                                    list = unboundList.ToDictionary(x => x.Key, y => y.Value);
                                    BindList(cboStreamChannel, list, null);
                                    cboStreamChannel.SelectedIndex = selectedIndex;
                                }
                            }
                        }
                    }
                    else if (selectedItem.Key.StartsWith(@"next|pageevents|"))
                    {
                        // Splits into at most 4 parts, so any "|" inside the URL stays in part 3.
                        // Part 2 is the page id.
                        var tmpArr = selectedItem.Key.Split(new char[] { '|' }, 4);
                        string accountId = tmpArr[2];
                        var nextUrl = tmpArr[3];

                        userEvents = oauth.FetchNextPageEvents(accountId, nextUrl);

                        if (userEvents != null)
                        {
                            BindingSource bindingSource = (BindingSource)cboStreamChannel.DataSource;
                            if (bindingSource != null)
                            {
                                Dictionary<string, string> list = (Dictionary<string, string>)bindingSource.DataSource;
                                if (list != null)
                                {
                                    int selectedIndex = cboStreamChannel.SelectedIndex;

                                    list.Remove(selectedItem.Key);
                                    List<KeyValuePair<string, string>> unboundList = list.ToList();

                                    list = new Dictionary<string, string>();
                                    // The page name for the labels comes from the cached accounts
                                    // list, by page id.
                                    string accountName = oauth.CurrentUser.accounts.data.Find(ac => ac.id == accountId).name;
                                    Dictionary<string, string> asPageToPageEventList = new Dictionary<string, string>();
                                    GeneratePageEventList(ref list, ref asPageToPageEventList, userEvents, oauth.CurrentUser.id, accountId, accountName);
                                    if (asPageToPageEventList.Count > 0)
                                        Utility.AddRange(list, asPageToPageEventList);
                                    unboundList.InsertRange(selectedIndex, list.ToList());

                                    list = unboundList.ToDictionary(x => x.Key, y => y.Value);
                                    BindList(cboStreamChannel, list, null);
                                    cboStreamChannel.SelectedIndex = selectedIndex;
                                }
                            }
                        }
                    }
                    break;
                case PostOnEnum.PAGE_WALL:
                    // Pages use the same plain "next|" prefix as groups.
                    FacebookAccounts accounts = oauth.FetchNextAccounts(selectedItem.Key.Substring(5));
                    if (accounts != null)
                    {
                        BindingSource bindingSource = (BindingSource)cboStreamChannel.DataSource;
                        if (bindingSource != null)
                        {
                            Dictionary<string, string> list = (Dictionary<string, string>)bindingSource.DataSource;
                            if (list != null)
                            {
                                int selectedIndex = cboStreamChannel.SelectedIndex;

                                list.Remove(selectedItem.Key);
                                List<KeyValuePair<string, string>> unboundList = list.ToList();

                                list = new Dictionary<string, string>();
                                GeneratePageList(ref list, accounts);
                                unboundList.InsertRange(selectedIndex, list.ToList());

                                list = unboundList.ToDictionary(x => x.Key, y => y.Value);
                                BindList(cboStreamChannel, list, null);
                                cboStreamChannel.SelectedIndex = selectedIndex;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// License key passed to PromptLicenseOffer when an unlicensed user picks audio above 96
        /// kbit/s.
        /// </summary>
        public const string AacKey = "AAC";
        private const string BandwidthTestVideoIdKey = "bwtVideoId";
    }
}
