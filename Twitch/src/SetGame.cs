/*
 * The game prompt before a broadcast (ASKFORGAMENAMETW): the user types at least three letters of
 * the game, the site's games that match are listed, and OK gives the one chosen (else the typed
 * text) as GameName for OAuthTwitch to set on the channel.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace BriviRa.Quamelix.AddIn
{
    /// <summary>
    /// Every edit of the text box queries OAuthTwitch.GetGames again and rebuilds the list from the
    /// answer, so GameName reads either a name from the latest query or the typed text.
    /// </summary>
    public class SetGame : Form
    {
        private readonly OAuthTwitch oauth;

        public SetGame(frmTwitchProps parent)
        {
            InitializeComponent();
            oauth = parent.OAuth as OAuthTwitch;
            Text = parent.Text;
        }

        public string GameName
        {
            // A selected list item wins over the typed text. Each edit clears the list and its
            // selection, so typing after picking gives the typed text.
            get { return lstGames.SelectedItem != null ? (string)lstGames.SelectedItem : txtGame.Text.Trim(); }
        }

        private void txtGame_TextChanged(object sender, EventArgs e)
        {
            // The trimmed text goes to GetGames at any length, even empty. A null answer leaves
            // the list empty.
            var games = oauth.GetGames(txtGame.Text.Trim());
            lstGames.Items.Clear();
            if (games != null)
                lstGames.Items.AddRange(games.Values.OrderBy(g => g).ToArray<object>());
        }

        #region Windows Form Designer generated code

        private Label lblGame;
        private TextBox txtGame;
        private ListBox lstGames;
        private Button btnOK;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.lblGame = new System.Windows.Forms.Label();
            this.txtGame = new System.Windows.Forms.TextBox();
            this.lstGames = new System.Windows.Forms.ListBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblGame
            // 
            this.lblGame.Location = new System.Drawing.Point(12, 12);
            this.lblGame.Name = "lblGame";
            this.lblGame.Size = new System.Drawing.Size(336, 20);
            this.lblGame.Text = "What are you playing? Type at least three letters:";
            // 
            // txtGame
            // 
            this.txtGame.Location = new System.Drawing.Point(12, 36);
            this.txtGame.Name = "txtGame";
            this.txtGame.Size = new System.Drawing.Size(336, 22);
            this.txtGame.TextChanged += new System.EventHandler(this.txtGame_TextChanged);
            // 
            // lstGames
            // 
            this.lstGames.Location = new System.Drawing.Point(12, 64);
            this.lstGames.Name = "lstGames";
            this.lstGames.Size = new System.Drawing.Size(336, 108);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(162, 182);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(90, 28);
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(258, 182);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 28);
            this.btnCancel.Text = "Skip";
            // 
            // SetGame
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(360, 222);
            this.Controls.Add(this.lblGame);
            this.Controls.Add(this.txtGame);
            this.Controls.Add(this.lstGames);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetGame";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
