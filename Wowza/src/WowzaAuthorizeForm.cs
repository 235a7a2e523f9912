/*
 * The authorize dialog: the account's API key and access key, checked through the callback, then
 * one of the account's transcoders. The dialog sits in the big border, the logo in the small one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Wowza.Properties;

namespace Wowza
{
    public class WowzaAuthorizeForm : Form
    {
        /// <summary>
        /// Next does nothing more when this returns false, so the transcoder list only loads after
        /// the keys pass.
        /// </summary>
        private readonly CheckCredentialsDelegate checkCredentials;
        /// <summary>
        /// Called once per successful Next click; the keys become the combo values (ValueMember
        /// "Key") and the values the shown text (DisplayMember "Value").
        /// </summary>
        private readonly Func<Dictionary<string, string>> getTranscoders;

        private PictureBox pbLogo;
        private Label lblApiKey, lblAccessKey, lblTranscoder;
        private TextBox txtApiKey, txtAccessKey;
        private ComboBox cboTranscoder;
        private Button btnNext, btnOK, btnCancel;

        /// <summary>
        /// checkCredentials gets the keys as "API key:access key"; after it says yes, getTranscoders
        /// gives the account's transcoders (id -> name).
        /// </summary>
        internal WowzaAuthorizeForm(CheckCredentialsDelegate checkCredentials, Func<Dictionary<string, string>> getTranscoders)
        {
            InitializeComponent();
            this.checkCredentials = checkCredentials;
            this.getTranscoders = getTranscoders;
        }

        /// <summary>The id of the chosen transcoder.</summary>
        public string TranscoderId
        {
            // Reads the Key of the selected pair through ValueMember, so it is the id, not the
            // name shown in the list.
            get { return (string)cboTranscoder.SelectedValue; }
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            // Both keys are trimmed and joined with a colon; for example " abc " and "xyz" are
            // sent as "abc:xyz".
            if (!checkCredentials(txtApiKey.Text.Trim() + ":" + txtAccessKey.Text.Trim()))
                return;
            // A ComboBox DataSource must be an IList or IListSource, which a Dictionary is not, so
            // it is wrapped in a BindingSource.
            cboTranscoder.DataSource = new BindingSource(getTranscoders(), null);
            // An empty list disables both the list and OK, which leaves only Cancel; clicking Next
            // again rebinds with a fresh list.
            cboTranscoder.Enabled = btnOK.Enabled = cboTranscoder.Items.Count > 0;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawBorder(e.Graphics, ClientRectangle, Resources.BigBorderTop, Resources.BigBorderSide, Resources.BigBorderBottom);
            // The logo rectangle grows 3 pixels on every side; the logo at (63,19) sized 294x54
            // gets a border at (60,16) sized 300x60.
            DrawBorder(e.Graphics, Rectangle.Inflate(pbLogo.Bounds, 3, 3), Resources.SmallBorderTop, Resources.SmallBorderSide, Resources.SmallBorderBottom);
        }

        /// <summary>Stretches the border images along the four sides of bounds.</summary>
        private static void DrawBorder(Graphics g, Rectangle bounds, Image top, Image side, Image bottom)
        {
            // The top and bottom images keep their own height and are stretched across the full
            // width.
            g.DrawImage(top, bounds.Left, bounds.Top, bounds.Width, top.Height);
            g.DrawImage(bottom, bounds.Left, bounds.Bottom - bottom.Height, bounds.Width, bottom.Height);
            // The side image keeps its width and is stretched to the full height at both edges, so
            // it overlaps the corners of the top and bottom images.
            g.DrawImage(side, bounds.Left, bounds.Top, side.Width, bounds.Height);
            g.DrawImage(side, bounds.Right - side.Width, bounds.Top, side.Width, bounds.Height);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.pbLogo = new System.Windows.Forms.PictureBox();
            this.lblApiKey = new System.Windows.Forms.Label();
            this.txtApiKey = new System.Windows.Forms.TextBox();
            this.lblAccessKey = new System.Windows.Forms.Label();
            this.txtAccessKey = new System.Windows.Forms.TextBox();
            this.btnNext = new System.Windows.Forms.Button();
            this.lblTranscoder = new System.Windows.Forms.Label();
            this.cboTranscoder = new System.Windows.Forms.ComboBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // pbLogo
            // 
            this.pbLogo.Image = global::Wowza.Properties.Resources.logo_wowza_authorize;
            this.pbLogo.Location = new System.Drawing.Point(63, 19);
            this.pbLogo.Name = "pbLogo";
            this.pbLogo.Size = new System.Drawing.Size(294, 54);
            // 
            // lblApiKey
            // 
            this.lblApiKey.Location = new System.Drawing.Point(20, 93);
            this.lblApiKey.Name = "lblApiKey";
            this.lblApiKey.Size = new System.Drawing.Size(95, 20);
            this.lblApiKey.Text = "API key:";
            // 
            // txtApiKey
            // 
            this.txtApiKey.Location = new System.Drawing.Point(120, 90);
            this.txtApiKey.Name = "txtApiKey";
            this.txtApiKey.Size = new System.Drawing.Size(280, 22);
            this.txtApiKey.TabIndex = 0;
            // 
            // lblAccessKey
            // 
            this.lblAccessKey.Location = new System.Drawing.Point(20, 123);
            this.lblAccessKey.Name = "lblAccessKey";
            this.lblAccessKey.Size = new System.Drawing.Size(95, 20);
            this.lblAccessKey.Text = "Access key:";
            // 
            // txtAccessKey
            // 
            this.txtAccessKey.Location = new System.Drawing.Point(120, 120);
            this.txtAccessKey.Name = "txtAccessKey";
            this.txtAccessKey.Size = new System.Drawing.Size(280, 22);
            this.txtAccessKey.TabIndex = 1;
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(300, 150);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(100, 28);
            this.btnNext.TabIndex = 2;
            this.btnNext.Text = "Next";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // lblTranscoder
            // 
            this.lblTranscoder.Location = new System.Drawing.Point(20, 193);
            this.lblTranscoder.Name = "lblTranscoder";
            this.lblTranscoder.Size = new System.Drawing.Size(95, 20);
            this.lblTranscoder.Text = "Transcoder:";
            // 
            // cboTranscoder
            // 
            this.cboTranscoder.DisplayMember = "Value";
            this.cboTranscoder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTranscoder.Enabled = false;
            this.cboTranscoder.Location = new System.Drawing.Point(120, 190);
            this.cboTranscoder.Name = "cboTranscoder";
            this.cboTranscoder.Size = new System.Drawing.Size(280, 24);
            this.cboTranscoder.TabIndex = 3;
            this.cboTranscoder.ValueMember = "Key";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Enabled = false;
            this.btnOK.Location = new System.Drawing.Point(192, 228);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(100, 28);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(300, 228);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 28);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            // 
            // WowzaAuthorizeForm
            // 
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(420, 272);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.pbLogo, this.lblApiKey, this.txtApiKey, this.lblAccessKey, this.txtAccessKey, this.btnNext, this.lblTranscoder, this.cboTranscoder, this.btnOK, this.btnCancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WowzaAuthorizeForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Authorize Wowza Streaming Cloud";
            ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
