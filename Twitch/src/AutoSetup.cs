/*
 * The setup wizard frmTwitchProps runs before a new channel is added (Mode 0) and from its Setup
 * wizard button (Mode 2): sign in to Twitch (Authorize through the site's sign-in page, or user name
 * and password), see the account's channel and choose the server. It is a properties form of the
 * host's kind: the base builds the channel controls, lists the channel and the servers through the
 * OAuthTwitch it is given and runs OK on Channel; the wizard shows only that part of the form and
 * keeps only the account, its channel and the server. Skip (Mode 0) leaves the channel to the
 * properties form.
 */
using System;
using System.Windows.Forms;

using BriviRa.Quamelix.AddinFramework;
using QuameLix.ControlLibrary;

namespace BriviRa.Quamelix.AddIn
{
    public class AutoSetup : ChannelProps
    {
        private readonly OAuthTwitch oauth;

        public AutoSetup(OAuthTwitch oauth)
        {
            InitializeComponent();
            this.oauth = oauth;
            _serviceName = frmTwitchProps.ServiceName;
            StreamAuth = oauth;
        }

        /// <summary>0: a channel is being added; 2: the channel's form asked for it.</summary>
        public byte Mode { get; set; }

        /// <summary>True when the user left the channel to the properties form.</summary>
        public bool Skipped { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            btnSkip.Visible = Mode == 0;
            base.OnLoad(e);
        }

        private void btnAuthorize_Click(object sender, EventArgs e)
        {
            using (var dialog = new oAuth2(oauth.RequestCode2(), "", frmTwitchProps.ServiceName, OAuthTwitch.ApiUrl, oauth))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK && !oauth.IsAuthorized && !string.IsNullOrEmpty(oauth.LastRequestToken2Result))
                    frmMessageBox.Show(this, oauth.LastRequestToken2Result, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            ShowAccount();
        }

        /// <summary>The password grant; a refusal shows the site's message.</summary>
        private void btnSignIn_Click(object sender, EventArgs e)
        {
            using (new WaitCursor())
                oauth.GetChannel(txtUsername.Text.Trim(), txtPassword.Text);
            ShowAccount();
        }

        /// <summary>Once signed in: the account's name and its channel.</summary>
        private void ShowAccount()
        {
            if (!oauth.IsAuthorized)
                return;
            txtUsername.Text = oauth.Username;
            txtPassword.Text = "";
            fetchChannels = true;
            FetchChannels();
        }

        private void btnSkip_Click(object sender, EventArgs e)
        {
            Skipped = true;
            DialogResult = DialogResult.OK;
        }

        protected override bool ChannelIsValid2()
        {
            if (oauth.IsAuthorized)
                return true;
            frmMessageBox.Show(this, "Please sign in to Twitch first.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return false;
        }

        /// <summary>The wizard's part of the channel: the account, its channel and the server.</summary>
        protected internal override void SetChannelFromUi()
        {
            Channel.Username = oauth.Username;
            Channel.Password = "";
            Channel.StreamChannel = cboStreamChannel.Text;
            Channel.PreferredRtmpUrl = cboIngest.SelectedValue as string ?? "";
        }

        #region Windows Form Designer generated code

        private Label lblIntro;
        private Button btnAuthorize;
        private Button btnSignIn;
        private Button btnSkip;

        private void InitializeComponent()
        {
            this.lblIntro = new System.Windows.Forms.Label();
            this.btnAuthorize = new System.Windows.Forms.Button();
            this.btnSignIn = new System.Windows.Forms.Button();
            this.btnSkip = new System.Windows.Forms.Button();
            this.grpChannel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblIntro
            // 
            this.lblIntro.Location = new System.Drawing.Point(100, 12);
            this.lblIntro.Name = "lblIntro";
            this.lblIntro.Size = new System.Drawing.Size(490, 48);
            this.lblIntro.Text = "Sign in to Twitch: Authorize opens Twitch's sign-in page, or type your user name and password and Sign in. Then choose the server to broadcast to.";
            // 
            // grpChannel
            // 
            this.grpChannel.Controls.Add(this.btnAuthorize);
            this.grpChannel.Controls.Add(this.btnSignIn);
            this.grpChannel.Location = new System.Drawing.Point(96, 64);
            this.grpChannel.Size = new System.Drawing.Size(494, 146);
            this.grpChannel.Text = "Twitch account";
            this.txtUsername.Size = new System.Drawing.Size(260, 25);
            this.txtPassword.Size = new System.Drawing.Size(260, 25);
            this.cboStreamChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboStreamChannel.Size = new System.Drawing.Size(376, 24);
            this.cboIngest.Size = new System.Drawing.Size(376, 24);
            this.lblChannel.Visible = false;
            this.pnlBwTest.Visible = false;
            // 
            // btnAuthorize
            // 
            this.btnAuthorize.Location = new System.Drawing.Point(374, 22);
            this.btnAuthorize.Name = "btnAuthorize";
            this.btnAuthorize.Size = new System.Drawing.Size(110, 28);
            this.btnAuthorize.Text = "Authorize...";
            this.btnAuthorize.Click += new System.EventHandler(this.btnAuthorize_Click);
            // 
            // btnSignIn
            // 
            this.btnSignIn.Location = new System.Drawing.Point(374, 51);
            this.btnSignIn.Name = "btnSignIn";
            this.btnSignIn.Size = new System.Drawing.Size(110, 28);
            this.btnSignIn.Text = "Sign in";
            this.btnSignIn.Click += new System.EventHandler(this.btnSignIn_Click);
            // 
            // btnSkip
            // 
            this.btnSkip.Location = new System.Drawing.Point(96, 222);
            this.btnSkip.Name = "btnSkip";
            this.btnSkip.Size = new System.Drawing.Size(100, 30);
            this.btnSkip.Text = "Skip";
            this.btnSkip.Click += new System.EventHandler(this.btnSkip_Click);
            // 
            // AutoSetup
            // 
            this.btnOK.Location = new System.Drawing.Point(382, 222);
            this.btnOK.Text = "Finish";
            this.btnCancel.Location = new System.Drawing.Point(490, 222);
            this.pictureBox1.Image = Twitch.Properties.Resources.twitchtv_logo;
            this.pictureBox1.Size = new System.Drawing.Size(88, 82);
            this.pnlMainBorder.Visible = false;
            this.grpVideoEncoding.Visible = false;
            this.grpAudioEncoding.Visible = false;
            this.grpNetworkConnection.Visible = false;
            this.flpStreamDelay.Visible = false;
            this.chkRecordStream.Visible = false;
            this.lnkSignUpHere.Visible = false;
            this.lblVersion.Visible = false;
            this.ClientSize = new System.Drawing.Size(602, 264);
            this.Controls.Add(this.lblIntro);
            this.Controls.Add(this.btnSkip);
            this.Name = "AutoSetup";
            this.Text = "Twitch setup wizard";
            this.grpChannel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
