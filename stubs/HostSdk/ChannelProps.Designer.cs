/*
 * STAND-IN for the host's channel properties form (see README): the base controls, built with the
 * parents the add-ins' designers expect before the add-in's own InitializeComponent runs.
 */
using System.Drawing;
using System.Windows.Forms;
using XSplit.ControlLibrary;

namespace BriviRa.Quamelix.AddinFramework
{
    partial class ChannelProps
    {
        protected Panel pnlMainBorder;
        protected GroupBox grpChannelCustom, grpChannel, grpVideoEncoding, grpAudioEncoding, grpNetworkConnection;
        protected FlowLayoutPanelEx flpStreamDelay;
        protected CheckBox chkRecordStream, chkStreamDelay;
        protected LinkLabel lnkSignUpHere;
        protected Label lblVersion;
        protected PictureBox pictureBox1, pictureBox2;
        protected Button btnOK, btnCancel, btnDeleteChannel;

        protected Label lblChannel, lblLiveUsername, lblLivePassword, lblStreamChannel, lblIngest, lblTestBW;
        protected BorderlessTextField txtUsername, txtPassword;
        protected ComboBox cboStreamChannel, cboIngest;
        protected Panel pnlBwTest;

        protected Label lblChannelCustom, lblName, lblLink, lblDescription, lblStreamName, lblRtmpUrl, lblFlashUserAgent2;
        protected BorderlessTextField txtName, txtLink, txtDescription, txtStreamName, txtRtmpUrl;
        protected ComboBox cboFlashUserAgent2;

        protected Label lblVideoEncoding, lblNCodec, lblNMaxBitrate, lblQMode;
        protected ComboBox cboCodec1, cboCodec, cboMode;
        protected NumericUpDownEx numMaxBitrate, numMaxBitrate2;
        protected BorderlessTextField txtnumBitrate;
        protected Panel pnlNConfigure, pnlNExtra, pnlNBuffer, pnlNResolution, pnlNPreset, pnlNMaxKeyint, pnlNQuality, pnlStrictCBR, pnlNFPS;
        protected Label lblNVBuffer, lblNVKeyint, lblVStrictCBR;

        protected Label lblNACodec, lblNAudioBitrate, lblNAudioFormat;
        protected ComboBox cboAudioCodec, cboAudioBitrate, cboAudioFormat;

        protected Label lblAdapter, lblStreamDelay;
        protected ComboBox cboAdapter;
        protected NumericUpDown numStreamDelay;

        private Label lblNVExtra;

        /// <summary>The summary cells in layout order.</summary>
        private Panel[] _cells;

        private void InitializeBaseComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(803, 488);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            // The host's forms are dark; add-ins draw white and grey text on them.
            this.BackColor = Color.FromArgb(45, 45, 48);
            this.ForeColor = Color.Gainsboro;

            this.pictureBox1 = new PictureBox { Location = new Point(4, 12), Size = new Size(83, 185), SizeMode = PictureBoxSizeMode.Zoom };
            this.pictureBox2 = new PictureBox { Location = new Point(4, 440), Size = new Size(16, 16), Visible = false };
            this.pnlMainBorder = new Panel { Location = new Point(91, 9), Size = new Size(700, 329), BorderStyle = BorderStyle.FixedSingle };
            this.chkRecordStream = new CheckBox { Location = new Point(91, 348), Size = new Size(300, 24), Text = "Record the stream locally" };
            this.lblVersion = new Label { Location = new Point(637, 348), Size = new Size(150, 20), TextAlign = ContentAlignment.MiddleRight };
            this.lnkSignUpHere = new LinkLabel { Location = new Point(93, 405), Size = new Size(400, 17), Text = "No account? Sign up here." };
            // Hidden: the example host deletes channels from its main window.
            this.btnDeleteChannel = new Button { Location = new Point(93, 439), Size = new Size(100, 30), Text = "Delete", Visible = false };
            this.btnOK = new Button { Location = new Point(579, 439), Size = new Size(100, 30), Text = "OK", Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            this.btnCancel = new Button { Location = new Point(687, 439), Size = new Size(100, 30), Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };

            // Channel group: login, stream channel, ingest and the bandwidth test button.
            this.grpChannel = new GroupBox { Location = new Point(95, 15), Size = new Size(692, 140), Text = "Channel" };
            this.lblChannel = new Label { Location = new Point(560, 16), Size = new Size(120, 20) };
            this.lblLiveUsername = Caption("Username:", 9, 24);
            this.txtUsername = new BorderlessTextField { Location = new Point(108, 24), Size = new Size(450, 25) };
            this.lblLivePassword = Caption("Password:", 9, 53);
            this.txtPassword = new BorderlessTextField { Location = new Point(108, 53), Size = new Size(450, 25), PasswordChar = '*' };
            this.lblStreamChannel = Caption("Channel:", 9, 82);
            this.cboStreamChannel = new ComboBox { Location = new Point(108, 82), Size = new Size(450, 24) };
            this.lblIngest = Caption("Server:", 9, 111);
            this.cboIngest = new ComboBox { Location = new Point(108, 111), Size = new Size(450, 24), DropDownStyle = ComboBoxStyle.DropDownList };
            this.pnlBwTest = new Panel { Location = new Point(564, 80), Size = new Size(123, 26), BorderStyle = BorderStyle.FixedSingle };
            this.lblTestBW = new Label { Dock = DockStyle.Fill, Text = "Test bandwidth", TextAlign = ContentAlignment.MiddleCenter };
            this.pnlBwTest.Controls.Add(this.lblTestBW);
            this.grpChannel.Controls.AddRange(new Control[] { this.lblChannel, this.lblLiveUsername, this.txtUsername, this.lblLivePassword, this.txtPassword, this.lblStreamChannel, this.cboStreamChannel, this.lblIngest, this.cboIngest, this.pnlBwTest });

            // Custom channel group: hidden unless an add-in shows it.
            this.grpChannelCustom = new GroupBox { Location = new Point(95, 15), Size = new Size(692, 219), Text = "Custom channel", Visible = false };
            this.lblChannelCustom = new Label { Location = new Point(560, 16), Size = new Size(120, 20) };
            this.lblName = Caption("Name:", 9, 24);
            this.txtName = new BorderlessTextField { Location = new Point(108, 24), Size = new Size(570, 25) };
            this.lblLink = Caption("Link:", 9, 53);
            this.txtLink = new BorderlessTextField { Location = new Point(108, 53), Size = new Size(570, 25) };
            this.lblDescription = Caption("Description:", 9, 82);
            this.txtDescription = new BorderlessTextField { Location = new Point(108, 82), Size = new Size(570, 25) };
            this.lblStreamName = Caption("Stream name:", 9, 111);
            this.txtStreamName = new BorderlessTextField { Location = new Point(108, 111), Size = new Size(570, 25) };
            this.lblRtmpUrl = Caption("RTMP URL:", 9, 140);
            this.txtRtmpUrl = new BorderlessTextField { Location = new Point(108, 140), Size = new Size(570, 25) };
            this.lblFlashUserAgent2 = Caption("User agent:", 9, 169);
            this.cboFlashUserAgent2 = new ComboBox { Location = new Point(108, 169), Size = new Size(376, 24) };
            this.grpChannelCustom.Controls.AddRange(new Control[] { this.lblChannelCustom, this.lblName, this.txtName, this.lblLink, this.txtLink, this.lblDescription, this.txtDescription, this.lblStreamName, this.txtStreamName, this.lblRtmpUrl, this.txtRtmpUrl, this.lblFlashUserAgent2, this.cboFlashUserAgent2 });

            // Video encoding group: codec, bitrate and mode, then the summary cells.
            this.grpVideoEncoding = new GroupBox { Location = new Point(95, 132), Size = new Size(692, 84), Text = "Video encoding" };
            this.lblVideoEncoding = new Label { Location = new Point(560, 0), Size = new Size(120, 16) };
            this.lblNCodec = Caption("Codec:", 9, 22);
            this.cboCodec1 = new ComboBox { Location = new Point(108, 20), Size = new Size(110, 24), DropDownStyle = ComboBoxStyle.DropDownList };
            this.cboCodec = new ComboBox { Location = new Point(108, 20), Size = new Size(110, 24), DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };
            this.lblNMaxBitrate = Caption("Max bitrate:", 230, 22);
            this.numMaxBitrate = new NumericUpDownEx { Location = new Point(330, 20), Size = new Size(90, 24), Visible = false };
            this.numMaxBitrate2 = new NumericUpDownEx { Location = new Point(330, 20), Size = new Size(90, 24) };
            this.txtnumBitrate = new BorderlessTextField { Location = new Point(330, 20), Size = new Size(90, 24), Visible = false };
            this.lblQMode = Caption("Mode:", 435, 22);
            this.cboMode = new ComboBox { Location = new Point(535, 20), Size = new Size(116, 24), DropDownStyle = ComboBoxStyle.DropDownList };
            Label unused;
            this.pnlNConfigure = Cell("Settings", "Configure...", out unused);
            this.pnlNConfigure.Cursor = Cursors.Hand;
            this.pnlNBuffer = Cell("Buffer", "", out this.lblNVBuffer);
            this.pnlNMaxKeyint = Cell("Keyint", "", out this.lblNVKeyint);
            this.pnlStrictCBR = Cell("Strict CBR", "", out this.lblVStrictCBR);
            this.pnlNExtra = Cell("Extra", "", out this.lblNVExtra);
            this.pnlNResolution = Cell("Resolution", "Default", out unused);
            this.pnlNPreset = Cell("Preset", "Default", out unused);
            this.pnlNQuality = Cell("Quality", "Default", out unused);
            this.pnlNFPS = Cell("FPS", "Default", out unused);
            this._cells = new[] { this.pnlNConfigure, this.pnlNBuffer, this.pnlNMaxKeyint, this.pnlStrictCBR, this.pnlNExtra, this.pnlNResolution, this.pnlNPreset, this.pnlNQuality, this.pnlNFPS };
            this.grpVideoEncoding.Controls.AddRange(new Control[] { this.lblVideoEncoding, this.lblNCodec, this.cboCodec1, this.cboCodec, this.lblNMaxBitrate, this.numMaxBitrate, this.numMaxBitrate2, this.txtnumBitrate, this.lblQMode, this.cboMode, this.pnlNConfigure, this.pnlNBuffer, this.pnlNMaxKeyint, this.pnlStrictCBR, this.pnlNExtra, this.pnlNResolution, this.pnlNPreset, this.pnlNQuality, this.pnlNFPS });

            // Audio encoding group.
            this.grpAudioEncoding = new GroupBox { Location = new Point(95, 222), Size = new Size(692, 54), Text = "Audio encoding" };
            this.lblNACodec = Caption("Codec:", 9, 22);
            this.cboAudioCodec = new ComboBox { Location = new Point(108, 20), Size = new Size(193, 24), DropDownStyle = ComboBoxStyle.DropDownList };
            this.lblNAudioBitrate = Caption("Bitrate:", 310, 22, 65);
            this.cboAudioBitrate = new ComboBox { Location = new Point(380, 20), Size = new Size(97, 24), DropDownStyle = ComboBoxStyle.DropDownList };
            this.lblNAudioFormat = Caption("Format:", 485, 22, 52);
            this.cboAudioFormat = new ComboBox { Location = new Point(540, 20), Size = new Size(149, 24), DropDownStyle = ComboBoxStyle.DropDownList };
            this.grpAudioEncoding.Controls.AddRange(new Control[] { this.lblNACodec, this.cboAudioCodec, this.lblNAudioBitrate, this.cboAudioBitrate, this.lblNAudioFormat, this.cboAudioFormat });

            // Network group.
            this.grpNetworkConnection = new GroupBox { Location = new Point(95, 282), Size = new Size(692, 54), Text = "Network" };
            this.lblAdapter = Caption("Adapter:", 9, 22);
            this.cboAdapter = new ComboBox { Location = new Point(108, 20), Size = new Size(599, 24), DropDownStyle = ComboBoxStyle.DropDownList };
            this.cboAdapter.Items.Add("Default");
            this.cboAdapter.SelectedIndex = 0;
            this.grpNetworkConnection.Controls.AddRange(new Control[] { this.lblAdapter, this.cboAdapter });

            // Stream delay row.
            this.flpStreamDelay = new FlowLayoutPanelEx { Location = new Point(87, 372), Size = new Size(400, 30) };
            this.chkStreamDelay = new CheckBox { Text = "Delay stream by", AutoSize = true };
            this.numStreamDelay = new NumericUpDown { Size = new Size(60, 24), Maximum = 3600 };
            this.lblStreamDelay = new Label { Text = "seconds", AutoSize = true, Padding = new Padding(0, 5, 0, 0) };
            this.flpStreamDelay.Controls.AddRange(new Control[] { this.chkStreamDelay, this.numStreamDelay, this.lblStreamDelay });

            this.Controls.AddRange(new Control[] { this.grpChannelCustom, this.grpChannel, this.grpVideoEncoding, this.grpAudioEncoding, this.grpNetworkConnection, this.pnlMainBorder, this.flpStreamDelay, this.chkRecordStream, this.lnkSignUpHere, this.lblVersion, this.pictureBox1, this.pictureBox2, this.btnOK, this.btnCancel, this.btnDeleteChannel });
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ResumeLayout(false);
        }

        private static Label Caption(string text, int x, int y, int width = 99)
        {
            return new Label { Text = text, Location = new Point(x, y), Size = new Size(width, 26), TextAlign = ContentAlignment.MiddleLeft };
        }

        /// <summary>A summary cell: a caption over a value label.</summary>
        private Panel Cell(string caption, string text, out Label value)
        {
            var panel = new Panel { Size = new Size(74, 34), BorderStyle = BorderStyle.FixedSingle };
            value = new Label { Dock = DockStyle.Fill, Text = text, TextAlign = ContentAlignment.MiddleCenter };
            panel.Controls.Add(value);
            panel.Controls.Add(new Label { Dock = DockStyle.Top, Height = 14, Text = caption, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(Font.FontFamily, 7f) });
            return panel;
        }
    }
}
