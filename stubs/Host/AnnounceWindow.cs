/*
 * STAND-IN for the host program's announce window (see README): the announce panel of a social
 * add-in's properties form for one channel, and the form's button (AnnounceText and its image)
 * that posts the announcement through the form's UpdateChannel and shows whether it was posted;
 * Close closes it.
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
        private Button btnAnnounce, btnClose;
        private Label lblResult;

        /// <summary>
        /// The form builds its panel for the channel's account, with the intro unless the account
        /// asked not to see it again, as the host does before any post.
        /// </summary>
        public AnnounceWindow(SocialChannel1 form, Channel channel)
        {
            _form = form;
            Panel = form.CreateSocialConfigurationGUI(channel, form.DontShowIntroAgain(channel.Username), channel.Username);
            InitializeComponent();
            Text = "Announce - " + channel.Name;
        }

        public Control Panel { get; private set; }

        private void btnAnnounce_Click(object sender, EventArgs e)
        {
            lblResult.Text = _form.UpdateChannel() ? "Channel updated." : "Not updated.";
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            var width = Math.Max(380, Panel.Width);
            this.btnAnnounce = new Button
            {
                Location = new Point(width - 182, Panel.Height + 6),
                Size = new Size(170, 44),
                Text = _form.AnnounceText,
                Image = _form.GetSocialButtonImage32x32(),
                TextImageRelation = TextImageRelation.ImageBeforeText
            };
            this.btnAnnounce.Click += new EventHandler(this.btnAnnounce_Click);
            this.btnClose = new Button { Location = new Point(12, Panel.Height + 6), Size = new Size(100, 44), Text = "Close", DialogResult = DialogResult.Cancel };
            this.lblResult = new Label { Location = new Point(120, Panel.Height + 6), Size = new Size(width - 310, 44), TextAlign = ContentAlignment.MiddleLeft };
            this.Panel.Location = new Point(0, 0);
            this.ClientSize = new Size(width, Panel.Height + 56);
            this.Controls.AddRange(new Control[] { this.Panel, this.btnAnnounce, this.btnClose, this.lblResult });
            this.CancelButton = this.btnClose;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
        }

        #endregion
    }
}
