/*
 * STAND-IN for the host's video encoding dialog (see README): key interval, buffer, strict CBR,
 * extra parameters, quality, output resolution and frame rate, with Reset to the defaults the
 * properties form hands it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace XSplit.ControlLibrary
{
    public class VideoEncodingConfig : Form
    {
        /// <summary>Called with false after the fields are filled, with true after Reset.</summary>
        public Action<bool> AfterInitFields;

        public string keyint, d_keyint, buffer, d_buffer, d_param, quality;
        /// <summary>The form's rate control ("cbr", "vbr").</summary>
        public string mode;
        public bool cbr;
        /// <summary>Strict CBR after Reset.</summary>
        public bool d_cbr;

        /// <summary>The output sizes cboResolution offers, "WxH".</summary>
        public static readonly string[] Resolutions = { "1920x1080", "1280x720", "960x540", "854x480", "640x360", "426x240" };

        public NumericUpDownEx numBuffer, numBuffer2;
        public CheckBox chkCBR;
        public ComboBox cboQuality, cboResolution, cboFramerate;
        public TextBox txtExtra;
        public TextBox txtKeyint;
        public Button btnReset, btnOK, btnCancel;

        public VideoEncodingConfig()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            InitFields(keyint, buffer);
            cboQuality.SelectedItem = quality;
            if (AfterInitFields != null)
                AfterInitFields(false);
            base.OnLoad(e);
        }

        private void InitFields(string keyInt, string bufferSize)
        {
            txtKeyint.Text = keyInt;
            numBuffer.Value = numBuffer2.Value = ParseKbit(bufferSize);
            chkCBR.Checked = cbr;
        }

        /// <summary>"5000k" -> 5000; empty or unreadable text -> 0.</summary>
        public static decimal ParseKbit(string text)
        {
            decimal value;
            return decimal.TryParse((text ?? "").TrimEnd('k', 'K'), out value) ? value : 0;
        }

        /// <summary>The chosen frame rate; "" for the mixer's.</summary>
        public string GetFps()
        {
            return cboFramerate.Text;
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            InitFields(d_keyint, d_buffer);
            chkCBR.Checked = d_cbr;
            txtExtra.Text = d_param ?? "";
            if (AfterInitFields != null)
                AfterInitFields(true);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            keyint = txtKeyint.Text.Trim();
            buffer = numBuffer.Value + "k";
            cbr = chkCBR.Checked;
            quality = cboQuality.Text;
            DialogResult = DialogResult.OK;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.txtKeyint = new TextBox();
            this.numBuffer = new NumericUpDownEx();
            this.numBuffer2 = new NumericUpDownEx();
            this.chkCBR = new CheckBox();
            this.txtExtra = new TextBox();
            this.cboQuality = new ComboBox();
            this.cboResolution = new ComboBox();
            this.cboFramerate = new ComboBox();
            this.btnReset = new Button();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            var lblKeyint = new Label { Text = "Keyframe interval:", Location = new Point(12, 15), Size = new Size(130, 20) };
            var lblBuffer = new Label { Text = "Buffer (kbit):", Location = new Point(12, 45), Size = new Size(130, 20) };
            var lblBuffer2 = new Label { Text = "HW buffer (kbit):", Location = new Point(12, 75), Size = new Size(130, 20) };
            var lblExtra = new Label { Text = "Extra parameters:", Location = new Point(12, 135), Size = new Size(130, 20) };
            var lblQuality = new Label { Text = "Quality:", Location = new Point(12, 165), Size = new Size(130, 20) };
            var lblResolution = new Label { Text = "Resolution:", Location = new Point(12, 195), Size = new Size(130, 20) };
            var lblFramerate = new Label { Text = "Frame rate:", Location = new Point(12, 225), Size = new Size(130, 20) };
            this.SuspendLayout();
            this.txtKeyint.Location = new Point(150, 12);
            this.txtKeyint.Size = new Size(120, 22);
            this.numBuffer.Location = new Point(150, 42);
            this.numBuffer.Size = new Size(120, 22);
            this.numBuffer2.Location = new Point(150, 72);
            this.numBuffer2.Size = new Size(120, 22);
            this.chkCBR.Location = new Point(150, 102);
            this.chkCBR.Size = new Size(150, 22);
            this.chkCBR.Text = "Strict CBR";
            this.txtExtra.Location = new Point(150, 132);
            this.txtExtra.Size = new Size(220, 22);
            this.cboQuality.Location = new Point(150, 162);
            this.cboQuality.Size = new Size(120, 22);
            this.cboQuality.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboQuality.Items.AddRange(new object[] { "Low", "Medium", "Standard", "High", "Very High" });
            this.cboResolution.Location = new Point(150, 192);
            this.cboResolution.Size = new Size(120, 22);
            this.cboResolution.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboResolution.Items.AddRange(Resolutions);
            this.cboFramerate.Location = new Point(150, 222);
            this.cboFramerate.Size = new Size(120, 22);
            this.cboFramerate.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboFramerate.Items.AddRange(new object[] { "", "25", "30", "50", "60" });
            this.btnReset.Location = new Point(12, 265);
            this.btnReset.Text = "Reset";
            this.btnReset.Click += new EventHandler(this.btnReset_Click);
            this.btnOK.Location = new Point(214, 265);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.Location = new Point(295, 265);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(384, 300);
            this.Controls.AddRange(new Control[] { lblKeyint, this.txtKeyint, lblBuffer, this.numBuffer, lblBuffer2, this.numBuffer2, this.chkCBR, lblExtra, this.txtExtra, lblQuality, this.cboQuality, lblResolution, this.cboResolution, lblFramerate, this.cboFramerate, this.btnReset, this.btnOK, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Video Encoding";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
