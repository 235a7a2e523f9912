/*
 * Asked after a stream stops: Yes ends the broadcast on YouTube, No leaves it open to stream to
 * again.
 */
using System.Windows.Forms;

namespace YouTubeLive
{
    /// <summary>
    /// Its buttons return Yes or No as the DialogResult; Enter chooses Yes and Escape chooses No,
    /// so pressing Escape leaves the broadcast open.
    /// </summary>
    public class EndBroadcastPrompt : Form
    {
        private Label lblQuestion;
        private Button btnYes, btnNo;

        public EndBroadcastPrompt()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblQuestion = new System.Windows.Forms.Label();
            this.btnYes = new System.Windows.Forms.Button();
            this.btnNo = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblQuestion
            // 
            this.lblQuestion.Location = new System.Drawing.Point(20, 20);
            this.lblQuestion.Name = "lblQuestion";
            this.lblQuestion.Size = new System.Drawing.Size(340, 54);
            this.lblQuestion.Text = "The stream has stopped. End the broadcast on YouTube Live? An ended broadcast cannot go live again.";
            // 
            // btnYes
            // 
            this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnYes.Location = new System.Drawing.Point(170, 86);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new System.Drawing.Size(90, 28);
            this.btnYes.TabIndex = 0;
            this.btnYes.Text = "Yes";
            // 
            // btnNo
            // 
            this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
            this.btnNo.Location = new System.Drawing.Point(270, 86);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new System.Drawing.Size(90, 28);
            this.btnNo.TabIndex = 1;
            this.btnNo.Text = "No";
            // 
            // EndBroadcastPrompt
            // 
            this.AcceptButton = this.btnYes;
            this.CancelButton = this.btnNo;
            this.ClientSize = new System.Drawing.Size(380, 130);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lblQuestion, this.btnYes, this.btnNo });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EndBroadcastPrompt";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "YouTube Live";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
