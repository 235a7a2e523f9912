/*
 * The fallback of the authorization: no browser runs here, so when the authorize page gives no code
 * this dialog shows why and the page's address, and takes the code the user pastes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UStreamAddIn
{
    /// <summary>
    /// AskForCode builds the dialog through the private constructor, puts the error above the
    /// default message and the address in a read-only box, and returns the trimmed code only when
    /// OK closes it.
    /// </summary>
    public class oAuth2 : Form
    {
        /// <summary>The pasted code, or null when the dialog is cancelled.</summary>
        public static string AskForCode(IWin32Window owner, string authorizeUrl, string error)
        {
            using (var dialog = new oAuth2())
            {
                // A null error joins as empty text, which leaves two blank lines above the
                // message.
                dialog.lblMessage.Text = error + Environment.NewLine + Environment.NewLine + dialog.lblMessage.Text;
                dialog.txtUrl.Text = authorizeUrl;
                // OK with an empty box returns an empty string, which the caller treats as no
                // code.
                return dialog.ShowDialog(owner) == DialogResult.OK ? dialog.txtCode.Text.Trim() : null;
            }
        }

        private oAuth2()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code

        private Label lblMessage;
        private TextBox txtUrl;
        private Label lblCode;
        internal TextBox txtCode;
        internal Button btnOK;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.lblMessage = new Label();
            this.txtUrl = new TextBox();
            this.lblCode = new Label();
            this.txtCode = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new Point(12, 12);
            this.lblMessage.Size = new Size(456, 80);
            this.lblMessage.Text = "Ustream did not hand over an authorization code. Open the page below in a browser, sign in, allow access and paste the code it shows.";
            // 
            // txtUrl
            // 
            this.txtUrl.Location = new Point(12, 96);
            this.txtUrl.ReadOnly = true;
            this.txtUrl.Size = new Size(456, 22);
            // 
            // lblCode
            // 
            this.lblCode.Location = new Point(12, 130);
            this.lblCode.Size = new Size(120, 22);
            this.lblCode.Text = "Code:";
            this.lblCode.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // txtCode
            // 
            this.txtCode.Location = new Point(132, 130);
            this.txtCode.Size = new Size(336, 22);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(292, 168);
            this.btnOK.Size = new Size(85, 28);
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(383, 168);
            this.btnCancel.Size = new Size(85, 28);
            this.btnCancel.Text = "Cancel";
            // 
            // oAuth2
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(480, 208);
            this.Controls.AddRange(new Control[] { this.lblMessage, this.txtUrl, this.lblCode, this.txtCode, this.btnOK, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Authorize Ustream";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
