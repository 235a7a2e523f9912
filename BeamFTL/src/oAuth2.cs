/*
 * Sign-in dialog of the OAuth authorization-code flow. No browser engine runs here: when shown, the
 * dialog requests the authorize page itself without following its redirect. A browser already
 * signed in to the service gets redirected at once, so the redirect's address carries the code (or
 * the refusal); the dialog exchanges the code for tokens, reads the account and closes with OK.
 * Where the page does not redirect, the user signs in at the shown address in a browser and pastes
 * the code from the address the browser ends at. A refusal is shown through showMessage and the
 * dialog stays open. Shared with Beam like ApiBase (namespace Beam with the symbol BEAM).
 */
using System;
using System.Net;
using System.Web;
using System.Windows.Forms;

#if BEAM
namespace Beam
#else
namespace BeamFTL
#endif
{
    using ApiBase;

    public class oAuth2 : Form
    {
        private readonly string authorizeUrl;
        private readonly Action<Form, string> showMessage;
        private readonly string apiErrorText;

        public oAuth2(string authorizeUrl, Action<Form, string> showMessage, string apiErrorText)
        {
            this.authorizeUrl = authorizeUrl;
            this.showMessage = showMessage;
            this.apiErrorText = apiErrorText;
            InitializeComponent();
            txtAddress.Text = authorizeUrl;
        }

        public AuthToken AccessTokenJson { get; private set; }
        public string Username { get; private set; }
        public string UserId { get; private set; }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            var code = RequestCode();
            if (!string.IsNullOrEmpty(code))
                SignIn(code);
        }

        /// <summary>
        /// The code of the authorize page's redirect; null when the page does not redirect or
        /// refuses, which is shown.
        /// </summary>
        private string RequestCode()
        {
            var request = (HttpWebRequest)WebRequest.Create(authorizeUrl);
            request.AllowAutoRedirect = false;
            try
            {
                using (var response = request.GetResponse())
                {
                    var location = response.Headers[HttpResponseHeader.Location];
                    if (string.IsNullOrEmpty(location))
                        return null;
                    var query = HttpUtility.ParseQueryString(new Uri(new Uri(authorizeUrl), location).Query);
                    if (query["error"] != null)
                        ShowError(query["error_description"] ?? query["error"]);
                    return query["code"];
                }
            }
            catch (WebException ex)
            {
                ShowError(Api.ToApiException(ex).Message);
                return null;
            }
        }

        /// <summary>Exchanges the code for tokens, reads the account and closes with OK.</summary>
        private void SignIn(string code)
        {
            try
            {
                var token = Api.GetAccessTokenFromCode(code, HttpUtility.ParseQueryString(new Uri(authorizeUrl).Query)["redirect_uri"]);
                var user = Api.GetCurrentUser();
                AccessTokenJson = token;
                Username = user.username;
                UserId = user.id;
                DialogResult = DialogResult.OK;
            }
            catch (ApiException ex)
            {
                ShowError(ex.Message);
            }
        }

        private void ShowError(string detail)
        {
            showMessage(this, apiErrorText + Environment.NewLine + detail);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (txtCode.Text.Trim().Length > 0)
                SignIn(txtCode.Text.Trim());
        }

        #region Designer

        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.TextBox txtAddress;
        private System.Windows.Forms.Label lblCode;
        private System.Windows.Forms.TextBox txtCode;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        private void InitializeComponent()
        {
            this.lblInfo = new System.Windows.Forms.Label();
            this.txtAddress = new System.Windows.Forms.TextBox();
            this.lblCode = new System.Windows.Forms.Label();
            this.txtCode = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblInfo
            // 
            this.lblInfo.Location = new System.Drawing.Point(12, 9);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(456, 45);
            this.lblInfo.Text = "Signing in... If this stays open, open the address below in your browser, sign in, and paste the code the browser's final address ends with (code=...).";
            // 
            // txtAddress
            // 
            this.txtAddress.Location = new System.Drawing.Point(12, 57);
            this.txtAddress.Name = "txtAddress";
            this.txtAddress.ReadOnly = true;
            this.txtAddress.Size = new System.Drawing.Size(456, 20);
            this.txtAddress.TabIndex = 0;
            // 
            // lblCode
            // 
            this.lblCode.Location = new System.Drawing.Point(12, 88);
            this.lblCode.Name = "lblCode";
            this.lblCode.Size = new System.Drawing.Size(50, 20);
            this.lblCode.Text = "Code:";
            this.lblCode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtCode
            // 
            this.txtCode.Location = new System.Drawing.Point(68, 88);
            this.txtCode.Name = "txtCode";
            this.txtCode.Size = new System.Drawing.Size(400, 20);
            this.txtCode.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(312, 122);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(393, 122);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            // 
            // oAuth2
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(480, 157);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.txtAddress);
            this.Controls.Add(this.lblCode);
            this.Controls.Add(this.txtCode);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "oAuth2";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Authorize";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
