/*
 * STAND-IN for the host program's announce window (see README): shows the announce panel of a
 * social channel's properties form and posts it through the form's UpdateChannel().
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;

namespace Host
{
    public class AnnounceWindow : Form
    {
        private readonly SocialChannel1 _form;

        private Control pnlAnnounce;
        private Button btnUpdate, btnClose;
        private Label lblResult;

        /// <summary>
        /// The form builds its panel for the channel's account, with the intro unless the account
        /// asked not to see it again.
        /// </summary>
        public AnnounceWindow(SocialChannel1 form, Channel channel)
        {
            _form = form;
            pnlAnnounce = form.CreateSocialConfigurationGUI(channel, form.DontShowIntroAgain(channel.Username), channel.Username);
            InitializeComponent();
            btnUpdate.Image = form.GetSocialButtonImage32x32();
            btnUpdate.Text = form.AnnounceText;
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            lblResult.Text = _form.UpdateChannel() ? "Channel updated." : "Not updated.";
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            var bottom = 12 + pnlAnnounce.Height + 12;
            this.pnlAnnounce.Location = new Point(12, 12);
            this.btnUpdate = new Button { Location = new Point(12, bottom), Size = new Size(140, 36), Text = "Update channel", TextImageRelation = TextImageRelation.ImageBeforeText };
            this.btnClose = new Button { Location = new Point(160, bottom), Size = new Size(90, 36), Text = "Close", DialogResult = DialogResult.Cancel };
            this.lblResult = new Label { Location = new Point(258, bottom + 10), Size = new Size(Math.Max(120, pnlAnnounce.Width - 246), 20) };
            this.btnUpdate.Click += new EventHandler(this.btnUpdate_Click);
            this.ClientSize = new Size(Math.Max(380, pnlAnnounce.Width) + 24, bottom + 48);
            this.Controls.AddRange(new Control[] { this.pnlAnnounce, this.btnUpdate, this.btnClose, this.lblResult });
            this.CancelButton = this.btnClose;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Announce - " + _form.Text;
        }

        #endregion
    }
}
