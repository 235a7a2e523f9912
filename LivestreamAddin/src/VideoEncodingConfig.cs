/*
 * The encoding dialog of the Livestream properties form: the host's dialog with one more field, the
 * Flash buffer time in seconds. bufferTime fills the field when the dialog opens and takes the
 * field's value only when the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using XSplit.ControlLibrary;

namespace LivestreamAddin
{
    public class VideoEncodingConfig : XSplit.ControlLibrary.VideoEncodingConfig
    {
        /// <summary>
        /// Flash buffer time in seconds, as the channel stores it ("" reads as 0).
        /// </summary>
        public string bufferTime;

        internal NumericUpDownEx numBufferTime;
        private Label lblBufferTime;

        public VideoEncodingConfig()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            decimal seconds;
            decimal.TryParse(bufferTime, NumberStyles.Number, CultureInfo.InvariantCulture, out seconds);
            numBufferTime.Value = Math.Max(numBufferTime.Minimum, Math.Min(numBufferTime.Maximum, seconds));
            base.OnLoad(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
                bufferTime = numBufferTime.Value.ToString("0.#", CultureInfo.InvariantCulture);
            base.OnFormClosed(e);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblBufferTime = new Label();
            this.numBufferTime = new NumericUpDownEx();
            ((System.ComponentModel.ISupportInitialize)(this.numBufferTime)).BeginInit();
            this.SuspendLayout();
            // 
            // lblBufferTime
            // 
            this.lblBufferTime.Location = new Point(12, 255);
            this.lblBufferTime.Name = "lblBufferTime";
            this.lblBufferTime.Size = new Size(130, 20);
            this.lblBufferTime.Text = "Flash buffer (secs):";
            // 
            // numBufferTime
            // 
            this.numBufferTime.DecimalPlaces = 1;
            this.numBufferTime.Increment = 0.5M;
            this.numBufferTime.Location = new Point(150, 252);
            this.numBufferTime.Maximum = 60;
            this.numBufferTime.Name = "numBufferTime";
            this.numBufferTime.Size = new Size(120, 22);
            // 
            // the host's buttons move down one row
            // 
            this.btnReset.Location = new Point(12, 295);
            this.btnOK.Location = new Point(214, 295);
            this.btnCancel.Location = new Point(295, 295);
            // 
            // VideoEncodingConfig
            // 
            this.ClientSize = new Size(384, 330);
            this.Controls.Add(this.lblBufferTime);
            this.Controls.Add(this.numBufferTime);
            ((System.ComponentModel.ISupportInitialize)(this.numBufferTime)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
