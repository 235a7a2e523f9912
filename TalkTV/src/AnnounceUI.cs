/*
 * The announce panel the host shows for a TalkTV channel: an intro on top with "Continue" and
 * "Don't show this again", and under it the game panel with the game list. Continue keeps the box's
 * choice as the account's profile int dontShowAgain and brings the game panel to the front; a panel
 * built for an account that kept it opens on the game panel.
 */
using System;
using System.Windows.Forms;

using BriviRa.Quamelix.AddinFramework;

namespace TalkTV
{
    /// <summary>
    /// A two-panel control whose first page rests on the host's shared service data. The
    /// constructor reads the account's profile list and opens on the game panel when the first
    /// profile's PROP_ANNOUNCE_SKIP value is 1. Continue writes the check box into that same
    /// property. Both panels fill the control, so only the one in front is seen.
    /// </summary>
    public class AnnounceUI : UserControl
    {
        #region Declarations
        private readonly TalkTVProps parent;
        #endregion

        public AnnounceUI(TalkTVProps parent)
        {
            this.parent = parent;
            // Builds the panels first, since the check below uses pnlGame, which is null until
            // then.
            InitializeComponent();

            if (LoadProfiles()[0].GetIntegerProperty(TalkTVProps.PROP_ANNOUNCE_SKIP) == 1)
                pnlGame.BringToFront();
        }

        /// <summary>Whether the last update set the game.</summary>
        public bool Updated { get; set; }

        #region Profile
        /// <summary>The account's profiles, kept by the host under the service id and user name.</summary>
        private string ProfileId
        {
            get { return parent.ServiceId + parent.Channel.Username; }
        }

        private ServicePropertiesList LoadProfiles()
        {
            ServicePropertiesList profiles = ServicePropertiesList.Deserialize(parent.Host.LoadShareServiceData(ProfileId));
            // An account with nothing stored gets one empty profile, so profiles[0] always exists
            // for both callers.
            if (profiles.Count == 0)
                profiles.Add(new ServiceProperties());
            return profiles;
        }
        #endregion

        private void btnContinue_Click(object sender, EventArgs e)
        {
            // The list is reloaded rather than kept, so the full stored list goes back with only
            // the first profile's value changed.
            ServicePropertiesList profiles = LoadProfiles();
            profiles[0].SetIntegerProperty(TalkTVProps.PROP_ANNOUNCE_SKIP, chkDontShowAgain.Checked ? 1 : 0);
            parent.Host.StoreShareServiceData(ProfileId, profiles.Serialize());
            pnlGame.BringToFront();
        }

        #region Component Designer generated code

        internal Panel pnlIntro;
        internal Panel pnlGame;
        internal ComboBox cmbGame;
        private Label lblIntro;
        private Label lblGame;
        private Button btnContinue;
        private CheckBox chkDontShowAgain;

        void InitializeComponent()
        {
            this.pnlIntro = new System.Windows.Forms.Panel();
            this.lblIntro = new System.Windows.Forms.Label();
            this.btnContinue = new System.Windows.Forms.Button();
            this.chkDontShowAgain = new System.Windows.Forms.CheckBox();
            this.pnlGame = new System.Windows.Forms.Panel();
            this.lblGame = new System.Windows.Forms.Label();
            this.cmbGame = new System.Windows.Forms.ComboBox();
            this.pnlIntro.SuspendLayout();
            this.pnlGame.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlIntro
            // 
            this.pnlIntro.Controls.Add(this.lblIntro);
            this.pnlIntro.Controls.Add(this.btnContinue);
            this.pnlIntro.Controls.Add(this.chkDontShowAgain);
            this.pnlIntro.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlIntro.Name = "pnlIntro";
            // 
            // lblIntro
            // 
            this.lblIntro.Location = new System.Drawing.Point(8, 8);
            this.lblIntro.Name = "lblIntro";
            this.lblIntro.Size = new System.Drawing.Size(364, 60);
            this.lblIntro.Text = "Tell your TalkTV viewers what you are playing: choose the game, and Update sets it on your channel.";
            // 
            // btnContinue
            // 
            this.btnContinue.Location = new System.Drawing.Point(272, 76);
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Size = new System.Drawing.Size(100, 28);
            this.btnContinue.Text = "Continue";
            this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
            // 
            // chkDontShowAgain
            // 
            this.chkDontShowAgain.Location = new System.Drawing.Point(8, 80);
            this.chkDontShowAgain.Name = "chkDontShowAgain";
            this.chkDontShowAgain.Size = new System.Drawing.Size(250, 24);
            this.chkDontShowAgain.Text = "Don't show this again";
            // 
            // pnlGame
            // 
            this.pnlGame.Controls.Add(this.lblGame);
            this.pnlGame.Controls.Add(this.cmbGame);
            this.pnlGame.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlGame.Name = "pnlGame";
            // 
            // lblGame
            // 
            this.lblGame.Location = new System.Drawing.Point(8, 8);
            this.lblGame.Name = "lblGame";
            this.lblGame.Size = new System.Drawing.Size(364, 20);
            this.lblGame.Text = "Game you are playing:";
            // 
            // cmbGame
            // 
            this.cmbGame.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbGame.Location = new System.Drawing.Point(8, 32);
            this.cmbGame.Name = "cmbGame";
            this.cmbGame.Size = new System.Drawing.Size(364, 24);
            // 
            // AnnounceUI
            // 
            this.Controls.Add(this.pnlIntro);
            this.Controls.Add(this.pnlGame);
            this.Name = "AnnounceUI";
            this.Size = new System.Drawing.Size(380, 112);
            this.pnlIntro.ResumeLayout(false);
            this.pnlGame.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
