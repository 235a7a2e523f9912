/*
 * The sign-in's fallback: when the authorization page wants a browser, the user opens its address
 * in one, signs in there and pastes the code the page gives.
 */
using System.Windows.Forms;

namespace YouTubeLive
{
    /// <summary>
    /// Shows the address read-only beside a box for the pasted code; OK and Cancel close the dialog
    /// through their DialogResult, and Enter and Escape press them.
    /// </summary>
    public class AuthorizationCodePrompt : Form
    {
        private Label lblExplain, lblCode;
        private TextBox txtUrl, txtCode;
        private Button btnOK, btnCancel;

        public AuthorizationCodePrompt(string url)
        {
            InitializeComponent();
            // Set after InitializeComponent, which creates the text box.
            txtUrl.Text = url;
        }

        /// <summary>The pasted code, trimmed.</summary>
        public string Code
        {
            // An empty box yields an empty string.
            get { return txtCode.Text.Trim(); }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblExplain = new System.Windows.Forms.Label();
            this.txtUrl = new System.Windows.Forms.TextBox();
            this.lblCode = new System.Windows.Forms.Label();
            this.txtCode = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblExplain
            // 
            this.lblExplain.Location = new System.Drawing.Point(20, 16);
            this.lblExplain.Name = "lblExplain";
            this.lblExplain.Size = new System.Drawing.Size(440, 36);
            this.lblExplain.Text = "Open this address in your browser, sign in to YouTube and paste the code it gives you:";
            // 
            // txtUrl
            // 
            this.txtUrl.Location = new System.Drawing.Point(20, 56);
            this.txtUrl.Name = "txtUrl";
            this.txtUrl.ReadOnly = true;
            this.txtUrl.Size = new System.Drawing.Size(440, 24);
            this.txtUrl.TabIndex = 0;
            // 
            // lblCode
            // 
            this.lblCode.Location = new System.Drawing.Point(20, 92);
            this.lblCode.Name = "lblCode";
            this.lblCode.Size = new System.Drawing.Size(60, 24);
            this.lblCode.Text = "Code:";
            this.lblCode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtCode
            // 
            this.txtCode.Location = new System.Drawing.Point(80, 92);
            this.txtCode.Name = "txtCode";
            this.txtCode.Size = new System.Drawing.Size(380, 24);
            this.txtCode.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(262, 132);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(95, 28);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(365, 132);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(95, 28);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            // 
            // AuthorizationCodePrompt
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(480, 176);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lblExplain, this.txtUrl, this.lblCode, this.txtCode, this.btnOK, this.btnCancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AuthorizationCodePrompt";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Sign in to YouTube";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
