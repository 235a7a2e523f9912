/*
 * Settings dialog for one push channel. On load it fills its own URL, login and stream-name fields
 * from the stored channel. On validation it trims them and copies them into the inherited hidden
 * fields, the channel and the auth object. It then appends a client id to the channel URL and
 * checks each field in turn. After a save, the channel name and display name are rebuilt from
 * service name, user, stream and URL, and a reset of the encoding dialog sizes both buffer fields
 * from the maximum bitrate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.StreamingSdk;

using XSplit.ControlLibrary;
using xsui = XSplit.ControlLibrary;
using FormsDialogResult = System.Windows.Forms.DialogResult;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;
using System.Text.RegularExpressions;

namespace Akamai
{
    /// <summary>
    /// Push-channel settings dialog that keeps its own URL, login and stream-name boxes and mirrors
    /// them into the inherited fields before the base form validates and saves.
    /// </summary>
    public class AkamaiProps : ChannelPropsForm1
    {
        /// <summary>
        /// Used as the first part of the channel name that ChannelNameOverride builds, and stored
        /// as the service name in the constructor.
        /// </summary>
        public static string ServiceName = "Akamai";
        public static string MenuName = "Akamai";
        /// <summary>
        /// Read from the project resources once, when the class is first used, and shared by every
        /// dialog instance.
        /// </summary>
        public static Bitmap ServiceIcon = Properties.Resources._16x16_Akamai;
        /// <summary>
        /// A new Guid is built on each read, but always from the same fixed text, so every read
        /// compares equal.
        /// </summary>
        public override Guid _serviceId { get { return new Guid("2D520305-448D-45bf-8505-3FCBAFED5FC1"); } }

        #region CONSTRUCTOR

        /// <summary>
        /// The auth object is created only outside design mode. OnBeforeValidate later writes the
        /// login and stream channel into _oAuth and reads its channel list.
        /// </summary>
        public AkamaiProps()
        {
            InitializeComponent();

            _serviceName = ServiceName;
            if (!DesignMode)
                StreamAuth = new AkamaiAuth();
        }

        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            txtUsername.Text = Channel.Username;
            txtPassword.Text = Channel.Password;
            txtStreamName2.Text = Channel.StreamName;
            txtPushFMSUrl.Text = Channel.RtmpUrl.IndexOf("?") <= 0 ? Channel.RtmpUrl : Channel.RtmpUrl.Split('?')[0];
        }
        /// <summary>
        /// OnAfterSave reads this to set Channel.Name. The URL it shows is Channel.RtmpUrl, which
        /// can still carry the query string added during validation.
        /// </summary>
        protected override string ChannelNameOverride
        {
            get
            {
                // An empty or whitespace-only stream name box falls back to the stream channel
                // stored on the channel.
                var streamName = !string.IsNullOrEmpty(txtStreamName.Text.Trim()) ? txtStreamName.Text.Trim() : Channel.StreamChannel;
                // When the user equals the stream name the two collapse into one, so user "bob"
                // and stream "bob" give "ServiceName - bob (url)". Stream "live1" gives
                // "ServiceName - bob - live1 (url)".
                return string.Format("{0} - {1} ({2})", ServiceName, string.Equals(Channel.Username, streamName)
                    ? streamName
                    : string.Format("{0} - {1}", Channel.Username, streamName), Channel.RtmpUrl);
            }
        }

        protected override void OnAfterSave()
        {
            base.OnAfterSave();

            // txtStreamName holds the value that OnBeforeValidate copied from txtStreamName2, and
            // it must be stored before ChannelNameOverride reads it on the next line.
            Channel.StreamChannel = Channel.StreamName = txtStreamName.Text.Trim();
            // Runs after StreamChannel is stored, so the name uses the trimmed stream box and not
            // an older stored value.
            Channel.Name = ChannelNameOverride;
            SetChannelDisplayName(Channel);
        }

        /// <summary>
        /// Reads StreamChannel from the channel rather than from a text box, so it can build a name
        /// without the dialog's fields. With menu "Akamai", user "bob", stream "cam" and URL "u",
        /// it gives "Akamai - bob - cam (u)".
        /// </summary>
        public override void SetChannelDisplayName(string menuName, Channel channel, bool escapeAmpersand)
        {
            channel.DisplayName = string.Format("{0} - {1} ({2})", menuName, string.Equals(channel.Username, channel.StreamChannel) ? channel.StreamChannel : string.Format("{0} - {1}", channel.Username, channel.StreamChannel), channel.RtmpUrl);
            // Doubling '&' keeps a Windows Forms menu from treating it as a mnemonic prefix.
            if (escapeAmpersand) channel.DisplayName = channel.DisplayName.Replace("&", "&&");
        }


        /// <summary>
        /// Adds no checks of its own and returns whatever the base returns.
        /// </summary>
        protected override bool OnAfterValidate()
        {
            return base.OnAfterValidate();
        }

        /// <summary>
        /// Trims and copies the fields, rebinds the channel list and builds the client id before
        /// any check runs. The channel and _oAuth are therefore updated even when a check below
        /// fails.
        /// </summary>
        protected override bool OnBeforeValidate()
        {
            txtPushFMSUrl.Text = txtPushFMSUrl.Text.Trim();
            txtStreamName2.Text = txtStreamName2.Text.Trim();
            txtUsername.Text = txtUsername.Text.Trim();
            txtPassword.Text = txtPassword.Text.Trim();

            // The visible fields are mirrored into the inherited txtStreamName and txtRtmpUrl,
            // which the checks and save steps below read.
            txtStreamName.Text = txtStreamName2.Text;
            // The URL is reset to the bare box text on each validation, so the client id added
            // further down is appended to a clean URL and not stacked on one from an earlier
            // attempt.
            txtRtmpUrl.Text = Channel.RtmpUrl = txtPushFMSUrl.Text;
            _oAuth.Username = Channel.Username = txtUsername.Text;
            _oAuth.Password = Channel.Password = txtPassword.Text;
            _oAuth.StreamChannel = Channel.StreamName = Channel.StreamChannel = txtStreamName.Text;

            // The list comes from the auth object after its login fields are filled, and its
            // entries bind as Key for the shown text and Value for the value.
            BindingSource bs = new BindingSource();
            bs.DataSource = _oAuth.GetChannels();
            // Clearing DataSource first means the new member names are not applied to the old
            // list. BeginUpdate/EndUpdate hold off repaints while rebinding.
            cboStreamChannel.DataSource = null;
            cboStreamChannel.BeginUpdate();
            cboStreamChannel.DisplayMember = "Key";
            cboStreamChannel.ValueMember = "Value";
            cboStreamChannel.DataSource = bs;
            cboStreamChannel.EndUpdate();
            // Sets the combo box text to the typed stream name after rebinding.
            cboStreamChannel.Text = txtStreamName.Text;

            // The URL is trimmed for this test, so a URL made only of spaces gets no auth or
            // client id settings.
            if (!string.IsNullOrEmpty(Channel.RtmpUrl.Trim()))
            {
                Channel.SetRtmpConfig("rtmp_auth", "custom");
                // This gives, for example, "encoder:<ip>:bob". It is stored as an RTMP setting and
                // also appended to the channel URL, while the text box keeps the bare URL.
                var cliID = "encoder:" + Utils.CurrentIP + ":" + Channel.Username;
                Channel.SetRtmpConfig("cli-id", cliID);
                Channel.RtmpUrl = Utils.AddQueryStrings(Channel.RtmpUrl, false, false, cliID);
            }

            // The base check runs after the channel and auth fields are filled in. The checks
            // below can only turn its result to false, never back to true.
            var valid = base.OnBeforeValidate();

            // Only the first failing check shows a warning and takes focus, in this order: URL,
            // login, stream name. Because the fields were trimmed above, input made only of spaces
            // counts as empty.
            if (string.IsNullOrEmpty(txtPushFMSUrl.Text))
            {
                frmMessageBox.Show(this, GetLocalizedText("RtmpUrlIsEmpty"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtPushFMSUrl.Focus();
                valid = false;
            }
            else if (!Regex.IsMatch(txtPushFMSUrl.Text, @"^(rtmp[ts]?)://[-A-Z0-9+&@#/%?=~_|$!:,.;]*[A-Z0-9+&@#/%=~_|$]", RegexOptions.IgnoreCase))
            {
                frmMessageBox.Show(this, GetLocalizedText("RtmpUrlIsInvalid"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtPushFMSUrl.Focus();
                valid = false;
            }
            else if (txtUsername.Text.Length == 0)
            {
                frmMessageBox.Show(this, GetLocalizedText("UsernameIsEmpty"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtUsername.Focus();
                valid = false;
            }
            else if (txtPassword.Text.Length == 0)
            {
                frmMessageBox.Show(this, GetLocalizedText("PasswordIsEmpty"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtPassword.Focus();
                valid = false;
            }
            else if (txtStreamName.Text.Length == 0)
            {
                frmMessageBox.Show(this, GetLocalizedText("StreamNameIsEmpty"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtStreamName2.Focus();
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Returns true in every case.
        /// </summary>
        protected override bool UseKbitAudioRate
        {
            get { return true; }
        }

        /// <summary>
        /// Keeps a reference to the dialog so that the callback can reach its buffer fields. That
        /// works only if the dialog calls AfterInitFields after this method runs.
        /// </summary>
        protected override void OnVideoEncodingConfigBeforeShowDialog(VideoEncodingConfig vec)
        {
            base.OnVideoEncodingConfigBeforeShowDialog(vec);

            vec.AfterInitFields = OnAfterInitFields;
            // The dialog is kept so that the AfterInitFields callback can reach its buffer
            // controls.
            custVec = vec;
        }

        void OnAfterInitFields(bool reset)
        {
            // Both buffer fields are set only on a reset. With a multiplier of 2, a maximum
            // bitrate of 2500 gives 5000 in each.
            if (reset)
            {
                custVec.numBuffer.Value = custVec.numBuffer2.Value = numMaxBitrate2.Value * MaxBitrateToBufferSizeMultiplier;
            }
        }
        
        /// <summary>
        /// Clearing the image first means the logo is no longer shown by the picture box when the
        /// components are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The logo image reference is cleared before the components are disposed.
            pictureBox1.Image = null;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Holds the designer components and is disposed only when disposing is true.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Null until the encoding dialog has been shown. OnAfterInitFields is hooked only after
        /// this field is set.
        /// </summary>
        private VideoEncodingConfig custVec = null;
        private Label lblKeyIntNotice;
        private BorderlessTextField txtPushFMSUrl;
        private Label lblPushFMSUrl;
        private BorderlessTextField txtStreamName2;
        private Label lblStreamName2;


        /// <summary>
        /// The dialog adds the URL and stream-name fields to the channel group, hides the ingest
        /// category box, requires a login and does not fetch channels while the username is typed.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtPushFMSUrl = new XSplit.ControlLibrary.BorderlessTextField();
            this.lblPushFMSUrl = new System.Windows.Forms.Label();
            this.txtStreamName2 = new XSplit.ControlLibrary.BorderlessTextField();
            this.lblStreamName2 = new System.Windows.Forms.Label();
            this.lblKeyIntNotice = new System.Windows.Forms.Label();
            this.grpChannelCustom.SuspendLayout();
            this.grpChannel.SuspendLayout();
            this.grpVideoEncoding.SuspendLayout();
            this.grpAudioEncoding.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pnlBwTest.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate)).BeginInit();
            this.pnlNConfigure.SuspendLayout();
            this.pnlNExtra.SuspendLayout();
            this.pnlNBuffer.SuspendLayout();
            this.pnlNResolution.SuspendLayout();
            this.pnlNPreset.SuspendLayout();
            this.pnlNMaxKeyint.SuspendLayout();
            this.pnlNQuality.SuspendLayout();
            this.pnlStrictCBR.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate2)).BeginInit();
            this.flpStreamDelay.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numStreamDelay)).BeginInit();
            this.pnlNFPS.SuspendLayout();
            this.grpNetworkConnection.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpChannelCustom
            // 
            this.grpChannelCustom.Location = new System.Drawing.Point(95, 15);
            this.grpChannelCustom.Margin = new System.Windows.Forms.Padding(5);
            this.grpChannelCustom.Padding = new System.Windows.Forms.Padding(5);
            this.grpChannelCustom.Size = new System.Drawing.Size(805, 219);
            // 
            // txtName
            // 
            this.txtName.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtName.Size = new System.Drawing.Size(792, 25);
            // 
            // cboFlashUserAgent2
            // 
            this.cboFlashUserAgent2.Size = new System.Drawing.Size(376, 24);
            // 
            // txtLink
            // 
            this.txtLink.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtLink.Size = new System.Drawing.Size(792, 25);
            // 
            // txtDescription
            // 
            this.txtDescription.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtDescription.Size = new System.Drawing.Size(792, 25);
            // 
            // txtStreamName
            // 
            this.txtStreamName.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtStreamName.Size = new System.Drawing.Size(792, 25);
            // 
            // txtRtmpUrl
            // 
            this.txtRtmpUrl.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtRtmpUrl.Size = new System.Drawing.Size(792, 25);
            // 
            // lblIngest
            // 
            this.lblIngest.Location = new System.Drawing.Point(9, 313);
            this.lblIngest.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            // 
            // cboIngest
            // 
            this.cboIngest.Items.AddRange(new object[] {
            "Sports",
            "Enterntainment",
            "Others"});
            this.cboIngest.Location = new System.Drawing.Point(119, 309);
            this.cboIngest.Margin = new System.Windows.Forms.Padding(5);
            this.cboIngest.Size = new System.Drawing.Size(759, 24);
            this.cboIngest.Visible = false;
            // 
            // grpChannel
            // 
            this.grpChannel.Controls.Add(this.txtStreamName2);
            this.grpChannel.Controls.Add(this.lblStreamName2);
            this.grpChannel.Controls.Add(this.txtPushFMSUrl);
            this.grpChannel.Controls.Add(this.lblPushFMSUrl);
            this.grpChannel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpChannel.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpChannel.Size = new System.Drawing.Size(692, 144);
            this.grpChannel.Controls.SetChildIndex(this.lblIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblPushFMSUrl, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtPushFMSUrl, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblStreamName2, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtStreamName2, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLiveUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLivePassword, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.pnlBwTest, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtPassword, 0);
            // 
            // chkRecordStream
            // 
            this.chkRecordStream.Location = new System.Drawing.Point(95, 396);
            this.chkRecordStream.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(689, 498);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.btnCancel.TabIndex = 11;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(581, 498);
            this.btnOK.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.btnOK.TabIndex = 10;
            // 
            // lblStreamChannel
            // 
            this.lblStreamChannel.Location = new System.Drawing.Point(9, 279);
            this.lblStreamChannel.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new System.Drawing.Point(108, 53);
            this.txtUsername.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtUsername.Size = new System.Drawing.Size(577, 25);
            this.txtUsername.TabIndex = 3;
            // 
            // lblLiveUsername
            // 
            this.lblLiveUsername.Location = new System.Drawing.Point(9, 53);
            this.lblLiveUsername.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblLiveUsername.Size = new System.Drawing.Size(99, 26);
            this.lblLiveUsername.TabIndex = 2;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(108, 82);
            this.txtPassword.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtPassword.Size = new System.Drawing.Size(577, 25);
            this.txtPassword.TabIndex = 5;
            // 
            // lblLivePassword
            // 
            this.lblLivePassword.Location = new System.Drawing.Point(9, 82);
            this.lblLivePassword.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblLivePassword.Size = new System.Drawing.Size(99, 26);
            this.lblLivePassword.TabIndex = 4;
            // 
            // cboStreamChannel
            // 
            this.cboStreamChannel.Location = new System.Drawing.Point(119, 276);
            this.cboStreamChannel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.cboStreamChannel.Size = new System.Drawing.Size(759, 24);
            // 
            // grpVideoEncoding
            // 
            this.grpVideoEncoding.Location = new System.Drawing.Point(95, 165);
            this.grpVideoEncoding.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpVideoEncoding.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // grpAudioEncoding
            // 
            this.grpAudioEncoding.Location = new System.Drawing.Point(95, 265);
            this.grpAudioEncoding.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpAudioEncoding.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::Akamai.Properties.Resources.akamai_vertical2c_transparent;
            this.pictureBox1.Location = new System.Drawing.Point(11, 1);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(5);
            this.pictureBox1.Size = new System.Drawing.Size(75, 238);
            // 
            // lnkSignUpHere
            // 
            this.lnkSignUpHere.Location = new System.Drawing.Point(95, 461);
            this.lnkSignUpHere.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.lnkSignUpHere.Tag = "https://signup.example/streaming";
            // 
            // pnlBwTest
            // 
            this.pnlBwTest.Location = new System.Drawing.Point(565, 112);
            this.pnlBwTest.Size = new System.Drawing.Size(121, 25);
            // 
            // lblTestBW
            // 
            this.lblTestBW.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblTestBW.Size = new System.Drawing.Size(121, 25);
            // 
            // txtnumBitrate
            // 
            this.txtnumBitrate.Margin = new System.Windows.Forms.Padding(5);
            // 
            // cboMode
            // 
            this.cboMode.Size = new System.Drawing.Size(116, 24);
            // 
            // cboAudioCodec
            // 
            this.cboAudioCodec.Size = new System.Drawing.Size(193, 24);
            // 
            // cboAudioBitrate
            // 
            this.cboAudioBitrate.Size = new System.Drawing.Size(97, 24);
            // 
            // cboAudioFormat
            // 
            this.cboAudioFormat.Size = new System.Drawing.Size(149, 24);
            // 
            // pnlMainBorder
            // 
            this.pnlMainBorder.Location = new System.Drawing.Point(91, 9);
            this.pnlMainBorder.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.pnlMainBorder.Size = new System.Drawing.Size(700, 377);
            // 
            // numMaxBitrate
            // 
            this.numMaxBitrate.Margin = new System.Windows.Forms.Padding(5);
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(637, 396);
            this.lblVersion.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            // 
            // numMaxBitrate2
            // 
            this.numMaxBitrate2.Margin = new System.Windows.Forms.Padding(5);
            // 
            // flpStreamDelay
            // 
            this.flpStreamDelay.Location = new System.Drawing.Point(91, 417);
            this.flpStreamDelay.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // grpNetworkConnection
            // 
            this.grpNetworkConnection.Location = new System.Drawing.Point(95, 325);
            this.grpNetworkConnection.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpNetworkConnection.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // cboAdapter
            // 
            this.cboAdapter.Size = new System.Drawing.Size(599, 24);
            // 
            // btnDeleteChannel
            // 
            this.btnDeleteChannel.Location = new System.Drawing.Point(93, 498);
            this.btnDeleteChannel.TabIndex = 9;
            // 
            // txtPushFMSUrl
            // 
            this.txtPushFMSUrl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPushFMSUrl.BackColor = System.Drawing.SystemColors.Window;
            this.txtPushFMSUrl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtPushFMSUrl.Location = new System.Drawing.Point(108, 25);
            this.txtPushFMSUrl.Margin = new System.Windows.Forms.Padding(5);
            this.txtPushFMSUrl.Name = "txtPushFMSUrl";
            this.txtPushFMSUrl.PasswordChar = '\0';
            this.txtPushFMSUrl.ReadOnly = false;
            this.txtPushFMSUrl.Size = new System.Drawing.Size(578, 24);
            this.txtPushFMSUrl.TabIndex = 1;
            // 
            // lblPushFMSUrl
            // 
            this.lblPushFMSUrl.BackColor = System.Drawing.Color.Black;
            this.lblPushFMSUrl.ForeColor = System.Drawing.Color.White;
            this.lblPushFMSUrl.Location = new System.Drawing.Point(8, 25);
            this.lblPushFMSUrl.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblPushFMSUrl.Name = "lblPushFMSUrl";
            this.lblPushFMSUrl.Size = new System.Drawing.Size(99, 26);
            this.lblPushFMSUrl.TabIndex = 0;
            this.lblPushFMSUrl.Text = "RTMP URL:";
            this.lblPushFMSUrl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtStreamName2
            // 
            this.txtStreamName2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtStreamName2.BackColor = System.Drawing.SystemColors.Window;
            this.txtStreamName2.Location = new System.Drawing.Point(108, 112);
            this.txtStreamName2.Margin = new System.Windows.Forms.Padding(5);
            this.txtStreamName2.Name = "txtStreamName2";
            this.txtStreamName2.PasswordChar = '\0';
            this.txtStreamName2.ReadOnly = false;
            this.txtStreamName2.Size = new System.Drawing.Size(577, 25);
            this.txtStreamName2.TabIndex = 7;
            // 
            // lblStreamName2
            // 
            this.lblStreamName2.BackColor = System.Drawing.Color.Black;
            this.lblStreamName2.ForeColor = System.Drawing.Color.White;
            this.lblStreamName2.Location = new System.Drawing.Point(9, 111);
            this.lblStreamName2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblStreamName2.Name = "lblStreamName2";
            this.lblStreamName2.Size = new System.Drawing.Size(99, 26);
            this.lblStreamName2.TabIndex = 6;
            this.lblStreamName2.Text = "Stream Name:";
            this.lblStreamName2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblKeyIntNotice
            // 
            this.lblKeyIntNotice.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblKeyIntNotice.Location = new System.Drawing.Point(509, 592);
            this.lblKeyIntNotice.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblKeyIntNotice.Name = "lblKeyIntNotice";
            this.lblKeyIntNotice.Size = new System.Drawing.Size(264, 42);
            this.lblKeyIntNotice.TabIndex = 10;
            this.lblKeyIntNotice.Text = "* keyint 100 is used by default, but you\r\nmay override this in the Preset box.";
            this.lblKeyIntNotice.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // AkamaiProps
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.ClientSize = new System.Drawing.Size(801, 535);
            this.Controls.Add(this.lblKeyIntNotice);
            this.FetchChannelsOnUsernameInput = false;
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.Name = "AkamaiProps";
            this.RequiresLogin = true;
            this.SelectFlashUserAgent = false;
            this.SignUpLinkUrl = "https://signup.example/streaming";
            this.Text = "Akamai Properties";
            this.Controls.SetChildIndex(this.btnDeleteChannel, 0);
            this.Controls.SetChildIndex(this.pnlMainBorder, 0);
            this.Controls.SetChildIndex(this.grpNetworkConnection, 0);
            this.Controls.SetChildIndex(this.flpStreamDelay, 0);
            this.Controls.SetChildIndex(this.lblKeyIntNotice, 0);
            this.Controls.SetChildIndex(this.lblVersion, 0);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.Controls.SetChildIndex(this.grpAudioEncoding, 0);
            this.Controls.SetChildIndex(this.chkRecordStream, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.grpVideoEncoding, 0);
            this.Controls.SetChildIndex(this.grpChannel, 0);
            this.Controls.SetChildIndex(this.lnkSignUpHere, 0);
            this.Controls.SetChildIndex(this.grpChannelCustom, 0);
            this.grpChannelCustom.ResumeLayout(false);
            this.grpChannelCustom.PerformLayout();
            this.grpChannel.ResumeLayout(false);
            this.grpChannel.PerformLayout();
            this.grpVideoEncoding.ResumeLayout(false);
            this.grpVideoEncoding.PerformLayout();
            this.grpAudioEncoding.ResumeLayout(false);
            this.grpAudioEncoding.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pnlBwTest.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate)).EndInit();
            this.pnlNConfigure.ResumeLayout(false);
            this.pnlNExtra.ResumeLayout(false);
            this.pnlNExtra.PerformLayout();
            this.pnlNBuffer.ResumeLayout(false);
            this.pnlNBuffer.PerformLayout();
            this.pnlNResolution.ResumeLayout(false);
            this.pnlNResolution.PerformLayout();
            this.pnlNPreset.ResumeLayout(false);
            this.pnlNPreset.PerformLayout();
            this.pnlNMaxKeyint.ResumeLayout(false);
            this.pnlNMaxKeyint.PerformLayout();
            this.pnlNQuality.ResumeLayout(false);
            this.pnlNQuality.PerformLayout();
            this.pnlStrictCBR.ResumeLayout(false);
            this.pnlStrictCBR.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate2)).EndInit();
            this.flpStreamDelay.ResumeLayout(false);
            this.flpStreamDelay.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numStreamDelay)).EndInit();
            this.pnlNFPS.ResumeLayout(false);
            this.pnlNFPS.PerformLayout();
            this.grpNetworkConnection.ResumeLayout(false);
            this.grpNetworkConnection.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
