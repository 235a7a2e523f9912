/*
 * The channel form of YouTube Live. It owns the oAuthYouTubeLive that the host starts streams
 * with. Sign in asks the site's authorization page for a code (read from where the page redirects,
 * else pasted by the user), trades it for tokens and keeps them in the host's store under the
 * account's name; Sign out forgets them. OK saves the defaults of the channel's live events: the
 * title (its stream channel), category, privacy, description, tags, the backup server and the
 * start without the event dialog (ad-hoc). The statics are the tables a start fits resolution,
 * frame rate and bitrate to. YTMonitor, driven by the host's polls, moves the broadcast to live and
 * reads its viewers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Web;
using System.Windows.Forms;
using BriviRa.StreamingSdk;
using BriviRa.Quamelix.AddinFramework;
using GoogleServicesAPI.YouTube;
using XSplit.ControlLibrary;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;

namespace YouTubeLive
{
    public partial class frmYouTubeLive : ChannelPropsForm1
    {
        #region Plug-in Info

        public static string ServiceName = "YouTubeLive";
        public static string MenuName = "YouTube Live";
        public static Bitmap ServiceIcon = Properties.Resources.youtube_16;

        public override Guid _serviceId
        {
            get { return new Guid("6CAFFE7A-3C74-4eab-960E-48E944BF5CA8"); }
        }

        #endregion

        #region Plug-in Resolution Presets

        /// <summary>
        /// One row per stream format, in ascending area: key (into ResListByFps), width, height,
        /// then the suggested, maximum and minimum video bitrates with audio. The 60 fps rows hold
        /// the 30 fps bitrates, which GetNewMaxBitrate raises by FpsFactor.
        /// </summary>
        internal static List<List<int>> ResList = new List<List<int>>()
        { //  Key   Width  Height   BitRates
            new List<int>() {  0,  426,  240,   400,   700,   300},
            new List<int>() {  1,  640,  360,   750,  1000,   400},
            new List<int>() {  2,  854,  480,  1000,  2000,   500},
            new List<int>() {  3, 1280,  720,  2500,  4000,  1500},
            new List<int>() {  4, 1280,  720,  2500,  4000,  1500},
            new List<int>() {  5, 1920, 1080,  4500,  6000,  3000},
            new List<int>() {  6, 1920, 1080,  4500,  6000,  3000},
            new List<int>() {  7, 2560, 1440,  9000, 13000,  6000},
            new List<int>() {  8, 2560, 1440,  9000, 13000,  6000},
            new List<int>() {  9, 3840, 2160, 20000, 34000, 13000},
            new List<int>() { 10, 3840, 2160, 20000, 34000, 13000},
        };

        /// <summary>The frame rate of each row of ResList, by its key.</summary>
        internal static Dictionary<int, decimal> ResListByFps = new Dictionary<int, decimal> {
            {0, 30}, {1, 30}, {2, 30}, {3, 30}, {4, 60}, {5, 30}, {6, 60}, {7, 30}, {8, 60}, {9, 30}, {10, 60} };

        /// <summary>The account's "Stream Now" broadcast is offered and streamed to.</summary>
        internal static bool YoutubeListDefaultStream { get { return true; } }

        /// <summary>New streams are asked for by resolution and frame rate rather than by format.</summary>
        internal static bool SetFpsInApiCall { get { return true; } }

        internal static bool Allow60FpsForYouTubeLive { get { return true; } }

        private static List<decimal> supportedFps = null;
        /// <summary>The frame rates YouTube Live takes: 24, 25 and 30, and 48, 50 and 60 when allowed.</summary>
        internal static List<decimal> SupportedFps
        {
            get
            {
                if (supportedFps == null)
                {
                    supportedFps = new List<decimal> { 24, 25, 30 };
                    if (Allow60FpsForYouTubeLive) supportedFps.AddRange(new decimal[] { 48, 50, 60 });
                }
                return supportedFps;
            }
        }

        private static decimal? fpsFactor = null;
        /// <summary>
        /// How much more bitrate 60 fps needs than 30 fps. Read once from config with a default of
        /// 0.5.
        /// </summary>
        public static decimal FpsFactor { get { return (fpsFactor.HasValue ? fpsFactor.Value : (fpsFactor = StaticClass.CheckConfig<decimal>("YOUTUBEFPSFACTOR", "youtubefpsfactor", 0.5m))).Value; } }

        /// <summary>
        /// Selects the channel's saved category in cbo, after binding the account's categories
        /// (title -> id) to it when it has none yet.
        /// </summary>
        internal static void TryRestoreCategory(Channel channel, YouTubeClient ytClient, ComboBox cbo)
        {
            if (cbo.DataSource == null && ytClient.Categories != null)
            {
                cbo.DisplayMember = "Key";
                cbo.ValueMember = "Value";
                cbo.DataSource = new BindingSource { DataSource = ytClient.Categories };
            }
            string category = channel.GetRtmpConfig("channel_category");
            if (!string.IsNullOrEmpty(category))
                cbo.SelectedValue = category;
        }

        #endregion

        #region Authentication

        internal oAuthYouTubeLive oauth = null;

        private StreamMonitor ytMonitor = null;

        /// <summary>The answer of the last port 443 check; null before the first.</summary>
        internal bool? PreviousCheck443Result { get; private set; }

        #endregion

        #region Constructor

        public frmYouTubeLive()
        {
            InitializeComponent();
            if (DesignMode)
                return;

            _serviceName = ServiceName;
            cboPrivacy.Items.AddRange(Enum.GetNames(typeof(YouTubeClient.YouTubeVideoPrivacy)));
            StreamAuth = oauth = new oAuthYouTubeLive(this);
            oauth.MaxBitrateToBufferSizeMultiplier = MaxBitrateToBufferSizeMultiplier;
            oauth.UseKbitAudioRate = UseKbitAudioRate;

            // The account box shows the signed-in account, so there is nothing to validate or
            // refetch when its text changes.
            txtUsername.Validated -= txtUsername_Validated;
            txtUsername.TextChanged -= txtUsername_TextChanged;
        }

        #endregion

        #region Token

        /// <summary>The channel's account from the host's store into oauth; nothing without one.</summary>
        internal void LoadTokenCredentials()
        {
            if (Channel == null || string.IsNullOrEmpty(Channel.Username))
                return;
            oauth.LoadToken(ServicePropertiesList.Deserialize(Host.LoadShareServiceData(ServiceId + Channel.Username))
                                                 .FirstOrDefault(p => p.GetStringProperty("username") == Channel.Username));
        }

        /// <summary>oauth's tokens (none after a sign-out) as the account's profile in the host's store.</summary>
        private void SaveTokenCredentials(string username)
        {
            Host.StoreShareServiceData(ServiceId + username, new ServicePropertiesList { oauth.CreateNewAccount(username) }.Serialize());
        }

        private void btnAuthorize_Click(object sender, EventArgs e)
        {
            if (oauth.YTClientAuthorized)
            {
                oauth.RevokeToken();
                SaveTokenCredentials(txtUsername.Text);
            }
            else
            {
                SignIn();
            }
            RefreshAccount();
        }

        /// <summary>
        /// The code of the authorization page, traded for the tokens, which are stored under the
        /// account's name. A page that does not redirect (it wants a browser) leaves the code to
        /// the user, who pastes it.
        /// </summary>
        private void SignIn()
        {
            if (!CheckPort443Int(true))
                return;
            string url = oauth.YTClient.GetAuthorizationUri();
            string code;
            NameValueCollection answer = RequestAuthorizationPage(url);
            if (answer == null)
            {
                using (var prompt = new AuthorizationCodePrompt(url))
                    code = prompt.ShowDialog(this) == DialogResult.OK ? prompt.Code : null;
            }
            else if (answer["error"] != null)
            {
                frmMessageBox.Show(this, string.Format(GetLocalizedText("msgSignInRefused"), answer["error"]), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            else
            {
                code = answer["code"];
            }
            if (string.IsNullOrEmpty(code))
                return;

            YouTubeClient client = oauth.YTClient;
            using (new WaitCursor())
            {
                if (!client.AuthorizeWithCode(code) || !oauth.YTClientLoadChannelDetails())
                {
                    ShowApiError(this, oauth.LastYtException, GetLocalizedText("msgSignInFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    oauth.ResetYouTubeClient();
                    return;
                }
                oauth.AccessToken = client.AccessToken;
                oauth.RefreshToken = client.RefreshToken;
                oauth.TokenIssued = client.Issued.Value.ToString("o", CultureInfo.InvariantCulture);
                oauth.TokenExpiry = client.Expires.Value.ToString("o", CultureInfo.InvariantCulture);
                txtUsername.Text = oauth.getUsername(true);
            }
            SaveTokenCredentials(txtUsername.Text);
        }

        /// <summary>
        /// Asks for the authorization page as a browser signed in to the account would, without
        /// following its redirect: the answer (code or error) is the query of the address it
        /// redirects to. Null when it does not redirect or cannot be reached.
        /// </summary>
        private static NameValueCollection RequestAuthorizationPage(string url)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.AllowAutoRedirect = false;
                using (var response = request.GetResponse())
                {
                    string location = response.Headers[HttpResponseHeader.Location];
                    return string.IsNullOrEmpty(location) ? null : HttpUtility.ParseQueryString(new Uri(location).Query);
                }
            }
            catch (WebException ex)
            {
                Utils.LogException(ex, "YouTube authorization page");
                return null;
            }
        }

        /// <summary>The button signs in or out; a signed-in account gets its categories.</summary>
        private void RefreshAccount()
        {
            bool signedIn = oauth.YTClientAuthorized;
            btnAuthorize.Text = GetLocalizedText(signedIn ? "lblSignOut" : "lblSignIn");
            if (!signedIn)
                txtUsername.Text = "";
            else
                TryRestoreCategory(Channel, oauth.YTClient, cboCategory);
        }

        #endregion

        #region Override Methods

        protected override bool UseKbitAudioRate
        {
            get { return true; }
        }

        protected override void SetChannelToUi()
        {
            LoadTokenCredentials();
            base.SetChannelToUi();
            txtTitle.Text = Channel.StreamChannel;
            txtDescription.Text = Channel.GetRtmpConfig("description");
            txtTags.Text = Channel.GetRtmpConfig("tags");
            cboPrivacy.SelectedIndex = Convert.ToInt32(Channel.GetRtmpConfig("privacy") ?? "0");
            chkBackupServer.Checked = Convert.ToBoolean(Channel.GetRtmpConfig("useBackupServer"));
            chkAdhoc.Checked = Convert.ToBoolean(Channel.GetRtmpConfig("isAdhoc"));
            RefreshAccount();
        }

        /// <summary>A signed-in account, a title and a category.</summary>
        protected override bool OnBeforeValidate()
        {
            if (!CheckPort443Int(true))
                return false;
            if (!oauth.YTClientAuthorized)
                return Refuse("msgSignInRequired", btnAuthorize);
            if (txtTitle.Text.Trim().Length == 0)
                return Refuse("msgTitleIsEmpty", txtTitle);
            if (cboCategory.SelectedValue == null)
                return Refuse("msgCategoryIsEmpty", cboCategory);
            return true;
        }

        private bool Refuse(string key, Control control)
        {
            frmMessageBox.Show(this, GetLocalizedText(key), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            control.Focus();
            return false;
        }

        /// <summary>The event defaults into the channel: the title as its stream channel, the rest in its RTMP settings.</summary>
        protected override void Save()
        {
            base.Save();
            Channel.StreamChannel = txtTitle.Text.Trim();
            Channel.SetRtmpConfig("channel_category", Convert.ToString(cboCategory.SelectedValue));
            Channel.SetRtmpConfig("privacy", cboPrivacy.SelectedIndex.ToString());
            Channel.SetRtmpConfig("description", txtDescription.Text);
            Channel.SetRtmpConfig("tags", txtTags.Text);
            Channel.SetRtmpConfig("useBackupServer", chkBackupServer.Checked.ToString());
            Channel.SetRtmpConfig("isAdhoc", chkAdhoc.Checked.ToString());
        }

        /// <summary>Made at its first use: a start initializes it before the host asks for it.</summary>
        internal StreamMonitor YTMonitor
        {
            get { return ytMonitor ?? (ytMonitor = new StreamMonitor(15000)); }
        }

        /// <summary>The host's polls (every 15 s) drive the broadcast to live and read its viewers.</summary>
        public override IStreamStat CreateStreamMonitor(string channelName)
        {
            YTMonitor.SetFetchChannelMetricsHandler(YTMonitor.ManageStatus);
            return YTMonitor;
        }

        #endregion

        #region Called by oAuthYouTubeLive

        internal bool CheckPort443Int(bool showPromptIfClosed)
        {
            PreviousCheck443Result = CheckPort443(showPromptIfClosed);
            return PreviousCheck443Result.Value;
        }

        internal Channel ChannelDefaultsInt
        {
            get { return ChannelDefaults2; }
        }

        /// <summary>The message, followed by the API's own when there is one.</summary>
        internal void ShowApiError(IWin32Window owner, Exception ex, string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            frmMessageBox.Show(owner, ex != null ? message + "\r\n\r\n" + ex.Message : message, caption, buttons, icon);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && oauth != null)
                oauth.Dispose();
            base.Dispose(disposing);
        }
    }
}
