/*
 * The OAuth sign-in dialog. No browser engine runs here: the dialog requests the OAuth page
 * without following its redirect and reads access_token and expires_in (or the error) from the
 * address it redirects to, as a browser already signed in to the site would be sent. When no
 * token comes that way, the user pastes the token, or the address the browser ended on, into
 * the box.
 */
using System;
using System.Drawing;
using System.Web;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using FacebookLive.ApiBase;
using XSplit.ControlLibrary;

namespace FacebookLive
{
    internal class oAuth2 : CefForm
    {
        #region Fields
        private readonly Action<Form, string, string, MessageBoxIcon?> showError;
        private readonly string apiErrorText;
        private readonly string headers;

        private Label lblInfo;
        private TextBox txtToken;
        private Button btnOK;
        private Button btnCancel;
        #endregion

        #region Constructor
        public oAuth2(string url, Action<Form, string, string, MessageBoxIcon?> showError, string apiErrorText, FacebookLiveAuth auth, string headers)
        {
            InitializeComponent();
            _url = url;
            this.showError = showError;
            this.apiErrorText = apiErrorText;
            this.headers = headers;
        }
        #endregion

        #region Properties
        internal AuthToken AccessTokenJson { get; private set; }
        internal FacebookUser CurrentUser { get; private set; }
        /// <summary>The host's social sign-in the page reports; none without a browser.</summary>
        internal SocialInfo SocialInfo { get; private set; }
        #endregion

        #region Methods
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Navigate();
        }

        /// <summary>
        /// Follows the OAuth page to where it redirects and signs in with the token found there.
        /// </summary>
        protected override void OnLoadEnd(Overlay o, string url)
        {
            base.OnLoadEnd(o, url);
            try
            {
                var location = Api.GetRedirectLocation(url, headers);
                if (location != null)
                    SignIn(location);
            }
            catch (ApiException ex)
            {
                lblInfo.Text = ex.Message;
            }
        }

        /// <summary>
        /// Reads the token from a redirect address ("...#access_token=T&amp;expires_in=N" or
        /// "...?error=...") or takes the text as the token itself, then loads its user and closes
        /// with OK.
        /// </summary>
        private void SignIn(string text)
        {
            text = text.Trim();
            var i = text.IndexOfAny(new[] { '#', '?' });
            var answer = HttpUtility.ParseQueryString(i < 0 ? "" : text.Substring(i + 1));
            if (answer["error"] != null)
            {
                lblInfo.Text = answer["error_description"] ?? answer["error"];
                return;
            }
            int expiresIn;
            var token = new AuthToken { access_token = i < 0 ? text : answer["access_token"], expires_in = int.TryParse(answer["expires_in"], out expiresIn) ? expiresIn : 0 };
            if (string.IsNullOrEmpty(token.access_token))
                return;
            try
            {
                CurrentUser = Api.GetUser(null, token.access_token, true);
            }
            catch (ApiException ex)
            {
                Utility.WriteToDebugView(ex.ToString());
                showError(this, apiErrorText, null, MessageBoxIcon.Warning);
                return;
            }
            AccessTokenJson = token;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            SignIn(txtToken.Text);
        }

        private void InitializeComponent()
        {
            this.lblInfo = new Label();
            this.txtToken = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblInfo
            // 
            this.lblInfo.Location = new Point(12, 9);
            this.lblInfo.Size = new Size(460, 40);
            this.lblInfo.Text = "Sign in to Facebook in your browser, then paste the access token or the address the browser ended on:";
            // 
            // txtToken
            // 
            this.txtToken.Location = new Point(12, 52);
            this.txtToken.Size = new Size(460, 20);
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(316, 84);
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(397, 84);
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            // 
            // oAuth2
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(484, 119);
            this.Controls.AddRange(new Control[] { this.lblInfo, this.txtToken, this.btnOK, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Authorize Facebook Live";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
