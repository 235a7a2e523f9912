using System.Drawing;
using System.Windows.Forms;

namespace BriviRa.Quamelix.AddIn
{
    partial class AnnounceConfigUI
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// The three views fill the panel; the first one added, the intro, starts on top.
        /// </summary>
        private void InitializeComponent()
        {
            pnlIntro = new Panel();
            lblIntro = new Label();
            chkRememberMe = new CheckBox();
            btnContinue = new Button();
            pnlForm = new Panel();
            lblChannelName = new Label();
            lblDescription = new Label();
            txtDescription = new TextBox();
            pnlStatus = new Panel();
            lblPosted = new Label();
            pnlIntro.SuspendLayout();
            pnlForm.SuspendLayout();
            pnlStatus.SuspendLayout();
            SuspendLayout();
            // 
            // pnlIntro
            // 
            pnlIntro.Controls.Add(lblIntro);
            pnlIntro.Controls.Add(chkRememberMe);
            pnlIntro.Controls.Add(btnContinue);
            pnlIntro.Dock = DockStyle.Fill;
            pnlIntro.Name = "pnlIntro";
            // 
            // lblIntro
            // 
            lblIntro.Location = new Point(12, 12);
            lblIntro.Name = "lblIntro";
            lblIntro.Size = new Size(336, 80);
            lblIntro.Text = "Tell your viewers what you are streaming: post a status update to your Livestream channel. Click Continue to write it.";
            // 
            // chkRememberMe
            // 
            chkRememberMe.AutoSize = true;
            chkRememberMe.Location = new Point(12, 110);
            chkRememberMe.Name = "chkRememberMe";
            chkRememberMe.TabIndex = 0;
            chkRememberMe.Text = "Remember me";
            chkRememberMe.UseVisualStyleBackColor = true;
            // 
            // btnContinue
            // 
            btnContinue.Location = new Point(248, 145);
            btnContinue.Name = "btnContinue";
            btnContinue.Size = new Size(100, 30);
            btnContinue.TabIndex = 1;
            btnContinue.Text = "Continue";
            btnContinue.UseVisualStyleBackColor = true;
            btnContinue.Click += btnContinue_Click;
            // 
            // pnlForm
            // 
            pnlForm.Controls.Add(lblChannelName);
            pnlForm.Controls.Add(lblDescription);
            pnlForm.Controls.Add(txtDescription);
            pnlForm.Dock = DockStyle.Fill;
            pnlForm.Name = "pnlForm";
            // 
            // lblChannelName
            // 
            lblChannelName.Font = new Font(Font, FontStyle.Bold);
            lblChannelName.Location = new Point(12, 12);
            lblChannelName.Name = "lblChannelName";
            lblChannelName.Size = new Size(336, 20);
            // 
            // lblDescription
            // 
            lblDescription.Location = new Point(12, 40);
            lblDescription.Name = "lblDescription";
            lblDescription.Size = new Size(336, 20);
            lblDescription.Text = "Status:";
            // 
            // txtDescription
            // 
            txtDescription.Location = new Point(12, 62);
            txtDescription.Multiline = true;
            txtDescription.Name = "txtDescription";
            txtDescription.Size = new Size(336, 110);
            txtDescription.TabIndex = 0;
            // 
            // pnlStatus
            // 
            pnlStatus.Controls.Add(lblPosted);
            pnlStatus.Dock = DockStyle.Fill;
            pnlStatus.Name = "pnlStatus";
            // 
            // lblPosted
            // 
            lblPosted.Location = new Point(12, 12);
            lblPosted.Name = "lblPosted";
            lblPosted.Size = new Size(336, 60);
            lblPosted.Text = "Your status update was posted to your Livestream channel.";
            // 
            // AnnounceConfigUI
            // 
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(pnlIntro);
            Controls.Add(pnlForm);
            Controls.Add(pnlStatus);
            Name = "AnnounceConfigUI";
            Size = new Size(360, 185);
            pnlIntro.ResumeLayout(false);
            pnlIntro.PerformLayout();
            pnlForm.ResumeLayout(false);
            pnlForm.PerformLayout();
            pnlStatus.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        internal Panel pnlIntro;
        private Label lblIntro;
        internal CheckBox chkRememberMe;
        private Button btnContinue;
        private Panel pnlForm;
        internal Label lblChannelName;
        private Label lblDescription;
        internal TextBox txtDescription;
        internal Panel pnlStatus;
        private Label lblPosted;
    }
}
