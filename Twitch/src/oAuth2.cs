/*
 * The web sign-in dialog. No browser runs here: the dialog asks for the site's authorize page
 * itself, as a browser already signed in to the site would, without following where the page sends
 * the browser, and reads the code or the error from that address (OAuthTwitch.RedirectURI with a
 * query). When the page cannot be had, the user signs in with a browser and pastes the address it
 * was sent to, or the bare code. A code is traded for a token by OAuthTwitch.RequestToken2.
 * Result: OK after the trade (the caller asks OAuthTwitch.IsAuthorized), No when the page sent an
 * error, Cancel when closed.
 */
using System;
using System.Net;
using System.Web;
using System.Windows.Forms;

using BriviRa.Quamelix.AddinFramework;
using QuameLix.ControlLibrary;

namespace BriviRa.Quamelix.AddIn
{
    public class oAuth2 : Form
    {
        private readonly string authorizeUrl;
        private readonly OAuthTwitch oauth;

        /// <summary>A non-empty username makes the token count only for that account's channel.</summary>
        public oAuth2(string authorizeUrl, string username, string serviceName, string apiBase, OAuthTwitch oauth)
        {
            InitializeComponent();
            this.authorizeUrl = authorizeUrl;
            this.oauth = oauth;
            oauth.authTokenRequiredUsername = username;
            Text = string.Format("Authorize {0}", serviceName);
            lblStatus.Text = string.Format("Signing in to {0} at {1} ...", serviceName, apiBase);
        }

        /// <summary>The error and its description the authorize page sent, if it sent one.</summary>
        public string Error { get; private set; }
        public string ErrorDescription { get; private set; }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            BeginInvoke(new Action(RequestAuthorizePage));
        }

        /// <summary>Asks for the page; without an answer that sends the browser on, the user pastes one.</summary>
        private void RequestAuthorizePage()
        {
            string location = null;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(authorizeUrl);
                request.AllowAutoRedirect = false;
                using (new WaitCursor())
                using (var response = request.GetResponse())
                    location = response.Headers[HttpResponseHeader.Location];
            }
            catch (WebException xcpt)
            {
                BriviRa.Quamelix.AddinFramework.Utils.LogException(xcpt, "Authorize page");
            }
            if (location == null || !Finish(location))
            {
                lblStatus.Text = "The sign-in page did not answer. Sign in with your browser, then paste the address it was sent to (or the code) here:";
                txtCode.Enabled = btnOK.Enabled = true;
                txtCode.Focus();
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            var text = txtCode.Text.Trim();
            if (text.Length > 0 && !Finish(text))
                Finish(oauth.RedirectURI + "?code=" + HttpUtility.UrlEncode(text));
        }

        /// <summary>
        /// Takes the code or the error from an address the page sent the browser to, and closes;
        /// false for any other address.
        /// </summary>
        private bool Finish(string address)
        {
            if (!address.StartsWith(oauth.RedirectURI, StringComparison.OrdinalIgnoreCase))
                return false;
            var query = HttpUtility.ParseQueryString(new Uri(address).Query);
            if (query["error"] != null)
            {
                Error = query["error"];
                ErrorDescription = query["error_description"];
                frmMessageBox.Show(this, ErrorDescription ?? Error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                DialogResult = DialogResult.No;
                return true;
            }
            if (query["code"] == null)
                return false;
            using (new WaitCursor())
                oauth.RequestToken2(query["code"]);
            DialogResult = DialogResult.OK;
            return true;
        }

        #region Windows Form Designer generated code

        private Label lblStatus;
        private TextBox txtCode;
        private Button btnOK;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.lblStatus = new System.Windows.Forms.Label();
            this.txtCode = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 12);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(436, 48);
            // 
            // txtCode
            // 
            this.txtCode.Enabled = false;
            this.txtCode.Location = new System.Drawing.Point(12, 66);
            this.txtCode.Name = "txtCode";
            this.txtCode.Size = new System.Drawing.Size(436, 22);
            // 
            // btnOK
            // 
            this.btnOK.Enabled = false;
            this.btnOK.Location = new System.Drawing.Point(262, 100);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(90, 28);
            this.btnOK.Text = "Continue";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(358, 100);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 28);
            this.btnCancel.Text = "Cancel";
            // 
            // oAuth2
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(460, 140);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.txtCode);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "oAuth2";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
