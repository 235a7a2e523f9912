/*
 * The setup wizard: authorizes the add-in with a Ustream account (through the form's OAuthUStream,
 * so the form sees the same authorization) and picks one of the account's channels. Finish returns
 * the channel with the account and the chosen channel; in edit mode it starts from the form's
 * channel and its stream channel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;

namespace UStreamAddIn
{
    /// <summary>
    /// Sets up one Ustream channel in a dialog. Authorization goes through the parent's
    /// OAuthUStream, so signing in or out here also changes what the parent sees. After each change
    /// the account box and channel list are rebuilt from that object. Finish copies the account
    /// name and the chosen channel id into Channel and closes with OK. Cancel leaves Channel as it
    /// was.
    /// </summary>
    public class AutoSetup : Form
    {
        public const byte AUTOSETUP_MODE_EDIT = 1;

        /// <summary>
        /// Supplies the shared authorization, the sign-up link text and address, and the localized
        /// captions.
        /// </summary>
        private readonly UStreamProps parent;

        public AutoSetup(UStreamProps parent)
        {
            this.parent = parent;
            InitializeComponent();
        }

        #region Properties
        public byte Mode { get; set; }
        public IAddinHost Host { get; set; }
        /// <summary>The channel to edit (null when adding); after Finish the set-up channel.</summary>
        public Channel Channel { get; set; }
        public string DefaultCodec { get; set; }
        public LinkColors LinkColors { get; set; }
        public bool UseDefaultStageResolution { get; set; }
        public bool pvDebug;
        public bool devDebug;

        private OAuthUStream OAuth
        {
            // The cast runs on every access, so parent.StreamAuth must hold an OAuthUStream or
            // this throws InvalidCastException.
            get { return (OAuthUStream)parent.StreamAuth; }
        }
        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Only AUTOSETUP_MODE_EDIT gets the edit wording; any other Mode value gets the add
            // wording.
            lblIntro.Text = Mode == AUTOSETUP_MODE_EDIT
                ? "Change the Ustream account or the channel this channel streams to."
                : "Set up a Ustream channel: authorize this add-in with your Ustream account, then choose the channel to stream to.";
            lnkSignUp.Text = parent.SignUpLinkText;
            if (LinkColors != null)
            {
                lnkSignUp.LinkColor = LinkColors.LinkColor;
                lnkSignUp.ActiveLinkColor = LinkColors.ActiveLinkColor;
                lnkSignUp.DisabledLinkColor = LinkColors.DisabledLinkColor;
                lnkSignUp.VisitedLinkColor = LinkColors.VisitedLinkColor;
            }
            // Runs on load so an authorization saved earlier shows at once, without pressing
            // Authorize.
            RefreshAuthorizedState();
        }

        private void btnAuthorize_Click(object sender, EventArgs e)
        {
            // The same button signs in or signs out, depending on the current state; the refresh
            // then reads whichever state results.
            OAuth.ToggleAuthentication(this);
            RefreshAuthorizedState();
        }

        /// <summary>Shows the account and lists its channels, the edited or else the default one chosen.</summary>
        private void RefreshAuthorizedState()
        {
            var authorized = OAuth.HasSavedAuthentication;
            txtAccount.Text = authorized ? OAuth.Username : parent.GetLocalizedText(StringKey.lblClickAuthorize);
            btnAuthorize.Text = parent.GetLocalizedText(authorized ? StringKey.lblDeauthorize : StringKey.lblAuthorize);

            var channels = OAuth.GetChannels();
            // Clearing the binding first empties the list when signing out leaves no channels.
            cboChannel.DataSource = null;
            if (channels.Count > 0)
            {
                // Each entry shows its key, and SelectedValue is its value, which Finish stores as
                // the stream channel.
                cboChannel.DisplayMember = "Key";
                cboChannel.ValueMember = "Value";
                cboChannel.DataSource = new BindingSource { DataSource = channels };
                // The edited channel's stream channel wins if the account still lists it;
                // otherwise the account's default key is looked up.
                if (Channel != null && channels.ContainsValue(Channel.StreamChannel))
                    cboChannel.SelectedValue = Channel.StreamChannel;
                else if (OAuth.DefaultChannel != null)
                    cboChannel.SelectedValue = channels[OAuth.DefaultChannel];
            }
            // With no channels, Finish stays disabled, so Finish is not reached with an empty
            // list.
            cboChannel.Enabled = btnFinish.Enabled = channels.Count > 0;
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            // In edit mode the existing Channel object is changed in place; otherwise a new one is
            // made.
            var channel = Channel ?? new Channel();
            channel.Username = OAuth.Username;
            channel.StreamChannel = (string)cboChannel.SelectedValue;
            Channel = channel;
            DialogResult = DialogResult.OK;
        }

        private void lnkSignUp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Opens the address with the system's default handler; a failure is only logged.
                Process.Start(parent.SignUpLinkUrl);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        #region Windows Form Designer generated code

        private Label lblIntro;
        private Label lblAccount;
        private TextBox txtAccount;
        internal Button btnAuthorize;
        private Label lblChannel;
        internal ComboBox cboChannel;
        private LinkLabel lnkSignUp;
        internal Button btnFinish;
        internal Button btnCancel;

        private void InitializeComponent()
        {
            this.lblIntro = new Label();
            this.lblAccount = new Label();
            this.txtAccount = new TextBox();
            this.btnAuthorize = new Button();
            this.lblChannel = new Label();
            this.cboChannel = new ComboBox();
            this.lnkSignUp = new LinkLabel();
            this.btnFinish = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblIntro
            // 
            this.lblIntro.Location = new Point(12, 12);
            this.lblIntro.Size = new Size(496, 44);
            // 
            // lblAccount
            // 
            this.lblAccount.Location = new Point(12, 68);
            this.lblAccount.Size = new Size(88, 26);
            this.lblAccount.Text = "Account:";
            this.lblAccount.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // txtAccount
            // 
            this.txtAccount.Location = new Point(100, 70);
            this.txtAccount.ReadOnly = true;
            this.txtAccount.Size = new Size(280, 22);
            // 
            // btnAuthorize
            // 
            this.btnAuthorize.Location = new Point(390, 67);
            this.btnAuthorize.Size = new Size(118, 28);
            this.btnAuthorize.Text = "Authorize";
            this.btnAuthorize.Click += new EventHandler(this.btnAuthorize_Click);
            // 
            // lblChannel
            // 
            this.lblChannel.Location = new Point(12, 108);
            this.lblChannel.Size = new Size(88, 26);
            this.lblChannel.Text = "Channel:";
            this.lblChannel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // cboChannel
            // 
            this.cboChannel.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboChannel.Location = new Point(100, 110);
            this.cboChannel.Size = new Size(408, 24);
            // 
            // lnkSignUp
            // 
            this.lnkSignUp.Location = new Point(12, 152);
            this.lnkSignUp.Size = new Size(496, 20);
            this.lnkSignUp.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkSignUp_LinkClicked);
            // 
            // btnFinish
            // 
            this.btnFinish.Location = new Point(332, 190);
            this.btnFinish.Size = new Size(85, 28);
            this.btnFinish.Text = "Finish";
            this.btnFinish.Click += new EventHandler(this.btnFinish_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(423, 190);
            this.btnCancel.Size = new Size(85, 28);
            this.btnCancel.Text = "Cancel";
            // 
            // AutoSetup
            // 
            this.AcceptButton = this.btnFinish;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(520, 230);
            this.Controls.AddRange(new Control[] { this.lblIntro, this.lblAccount, this.txtAccount, this.btnAuthorize, this.lblChannel, this.cboChannel, this.lnkSignUp, this.btnFinish, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Ustream setup wizard";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
