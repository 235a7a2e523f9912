/*
 * The announce panel the host shows for a Twitch channel: the intro on top with "Continue" and
 * "Don't show this again", under it the update panel with the channel's status to post, and the
 * posted panel that says the status went out. frmTwitchProps brings the panels forward and posts
 * txtDescription through UpdateChannel; Continue keeps the box's choice as the account's profile
 * int dontShowAgain.
 */
using System;
using System.Windows.Forms;

using BriviRa.Quamelix.AddinFramework;

namespace BriviRa.Quamelix.AddIn
{
    /// <summary>
    /// A three-panel control driven mostly from outside: its panels and text boxes are public so
    /// frmTwitchProps can switch panels and read txtDescription. Each panel fills the control, so
    /// only the front one shows, and intro, added first, starts in front. Continue and Edit both
    /// move to the update panel, and Continue also stores the check box in the account's shared
    /// profile list.
    /// </summary>
    public class AnnounceConfigUI : UserControl
    {
        #region Declarations
        private readonly frmTwitchProps parent;
        #endregion

        public AnnounceConfigUI(frmTwitchProps parent)
        {
            this.parent = parent;
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the first constructor so the controls exist before the channel's StreamChannel
        /// is put in lblChannelName.
        /// </summary>
        public AnnounceConfigUI(frmTwitchProps parent, Channel channel)
            : this(parent)
        {
            lblChannelName.Text = channel.StreamChannel;
        }

        private void btnContinue_Click(object sender, EventArgs e)
        {
            // Kept with the account's profiles, where the next panel looks for it.
            var profiles = ServicePropertiesList.Deserialize(parent.Host.LoadShareServiceData(parent.ProfileId));
            if (profiles.Count == 0)
                profiles.Add(new ServiceProperties());
            profiles[0].SetIntegerProperty("dontShowAgain", chkDontShowAgain.Checked ? 1 : 0);
            // The whole list is written back, so any profiles other than the first are kept.
            parent.Host.StoreShareServiceData(parent.ProfileId, profiles.Serialize());

            update.BringToFront();
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            // Lets the user leave the posted panel to change the status and post it again.
            update.BringToFront();
        }

        #region Component Designer generated code

        public Panel intro;
        public Panel update;
        public Panel posted;
        public Label lblChannelName;
        public TextBox txtDescription;
        public TextBox txtUsername;
        public TextBox txtPassword;
        private Label lblIntro;
        private Label lblAccount;
        private CheckBox chkDontShowAgain;
        private Button btnContinue;
        private Label lblChannel;
        private Label lblDescription;
        private Label lblPosted;
        private Button btnEdit;

        void InitializeComponent()
        {
            this.intro = new System.Windows.Forms.Panel();
            this.lblIntro = new System.Windows.Forms.Label();
            this.lblAccount = new System.Windows.Forms.Label();
            this.txtUsername = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.chkDontShowAgain = new System.Windows.Forms.CheckBox();
            this.btnContinue = new System.Windows.Forms.Button();
            this.update = new System.Windows.Forms.Panel();
            this.lblChannel = new System.Windows.Forms.Label();
            this.lblChannelName = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.posted = new System.Windows.Forms.Panel();
            this.lblPosted = new System.Windows.Forms.Label();
            this.btnEdit = new System.Windows.Forms.Button();
            this.intro.SuspendLayout();
            this.update.SuspendLayout();
            this.posted.SuspendLayout();
            this.SuspendLayout();
            // 
            // intro
            // 
            this.intro.Controls.Add(this.lblIntro);
            this.intro.Controls.Add(this.lblAccount);
            this.intro.Controls.Add(this.txtUsername);
            this.intro.Controls.Add(this.txtPassword);
            this.intro.Controls.Add(this.chkDontShowAgain);
            this.intro.Controls.Add(this.btnContinue);
            this.intro.Dock = System.Windows.Forms.DockStyle.Fill;
            this.intro.Name = "intro";
            // 
            // lblIntro
            // 
            this.lblIntro.Location = new System.Drawing.Point(8, 8);
            this.lblIntro.Name = "lblIntro";
            this.lblIntro.Size = new System.Drawing.Size(384, 48);
            this.lblIntro.Text = "Tell your Twitch viewers what your stream is about: Update sets the text you type as your channel's status. The account must be authorized in the channel's properties.";
            // 
            // lblAccount
            // 
            this.lblAccount.Location = new System.Drawing.Point(8, 62);
            this.lblAccount.Name = "lblAccount";
            this.lblAccount.Size = new System.Drawing.Size(70, 22);
            this.lblAccount.Text = "Account:";
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new System.Drawing.Point(80, 60);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.ReadOnly = true;
            this.txtUsername.Size = new System.Drawing.Size(200, 22);
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(288, 60);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(104, 22);
            this.txtPassword.Visible = false;
            // 
            // chkDontShowAgain
            // 
            this.chkDontShowAgain.Location = new System.Drawing.Point(8, 94);
            this.chkDontShowAgain.Name = "chkDontShowAgain";
            this.chkDontShowAgain.Size = new System.Drawing.Size(250, 24);
            this.chkDontShowAgain.Text = "Don't show this again";
            // 
            // btnContinue
            // 
            this.btnContinue.Location = new System.Drawing.Point(292, 92);
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Size = new System.Drawing.Size(100, 28);
            this.btnContinue.Text = "Continue";
            this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
            // 
            // update
            // 
            this.update.Controls.Add(this.lblChannel);
            this.update.Controls.Add(this.lblChannelName);
            this.update.Controls.Add(this.lblDescription);
            this.update.Controls.Add(this.txtDescription);
            this.update.Dock = System.Windows.Forms.DockStyle.Fill;
            this.update.Name = "update";
            // 
            // lblChannel
            // 
            this.lblChannel.Location = new System.Drawing.Point(8, 8);
            this.lblChannel.Name = "lblChannel";
            this.lblChannel.Size = new System.Drawing.Size(70, 22);
            this.lblChannel.Text = "Channel:";
            // 
            // lblChannelName
            // 
            this.lblChannelName.Location = new System.Drawing.Point(80, 8);
            this.lblChannelName.Name = "lblChannelName";
            this.lblChannelName.Size = new System.Drawing.Size(312, 22);
            // 
            // lblDescription
            // 
            this.lblDescription.Location = new System.Drawing.Point(8, 36);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(384, 20);
            this.lblDescription.Text = "Status:";
            // 
            // txtDescription
            // 
            this.txtDescription.Location = new System.Drawing.Point(8, 58);
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Size = new System.Drawing.Size(384, 62);
            // 
            // posted
            // 
            this.posted.Controls.Add(this.lblPosted);
            this.posted.Controls.Add(this.btnEdit);
            this.posted.Dock = System.Windows.Forms.DockStyle.Fill;
            this.posted.Name = "posted";
            // 
            // lblPosted
            // 
            this.lblPosted.Location = new System.Drawing.Point(8, 8);
            this.lblPosted.Name = "lblPosted";
            this.lblPosted.Size = new System.Drawing.Size(384, 48);
            this.lblPosted.Text = "Your channel's status is updated.";
            // 
            // btnEdit
            // 
            this.btnEdit.Location = new System.Drawing.Point(292, 92);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(100, 28);
            this.btnEdit.Text = "Edit status";
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // AnnounceConfigUI
            // 
            this.Controls.Add(this.intro);
            this.Controls.Add(this.update);
            this.Controls.Add(this.posted);
            this.Name = "AnnounceConfigUI";
            this.Size = new System.Drawing.Size(400, 128);
            this.intro.ResumeLayout(false);
            this.intro.PerformLayout();
            this.update.ResumeLayout(false);
            this.update.PerformLayout();
            this.posted.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
