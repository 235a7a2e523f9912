/*
 * Defines the settings form for one streaming service: it reads and writes the buffer time, output
 * resolution and auto on-demand flag on the current Channel, and mirrors them into the service's
 * OAuth object. Every Channel assignment, and the OK button, pushes the buffer time and resolution
 * into that object. Account profiles are loaded from and stored to the host's share-service data
 * under a key made of the service id plus the OAuth username. The announce panel posts a status
 * text through the OAuth object and remembers success, so the status panel stays in front the next
 * time that panel is built. The encoding dialog receives the buffer time before it opens and hands
 * it back afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using XSplit.ControlLibrary;
using System.Drawing;
using System.Resources;
using System.Reflection;
using System.Globalization;
using System.Web;

namespace BriviRa.Quamelix.AddIn
{
    public partial class frmLivestreamProps : SocialChannel1
    {
        /********** MAIN INTERFACE *************/
        public static string ServiceName = "Livestream";

        /// <summary>
        /// Static field initializers run in textual order, so ServiceName already holds its value
        /// when this copy is taken.
        /// </summary>
        public static string MenuName = frmLivestreamProps.ServiceName;

        public static Bitmap ServiceIcon = LivestreamAddin.Properties.Resources._16x16_Livestream;


        /// <summary>
        /// Created once on first request for the announce panel and reused afterwards, so its
        /// checkbox and panel order carry over between calls.
        /// </summary>
        private AnnounceConfigUI _announceConfigUI;

        /// <summary>
        /// Set by the last UpdateChannel result; when true, a rebuilt announce panel opens on the
        /// status view instead of the form.
        /// </summary>
        private bool _showPosted = false;
        private bool _useNewPresetUI = false;
        private bool _topAdjustedForNewPresetUI = false;

        /// <summary>
        /// Holds the encoding dialog last prepared for display, so OnAfterInitFields can reach its
        /// buffer fields.
        /// </summary>
        private VideoEncodingConfig custVec;



        public frmLivestreamProps()
        {
            // Controls must exist before OnLoad and the Channel setter touch lblNVBufferTime.
            this.InitializeComponent();
            this._serviceName = ServiceName;
            // In design mode no OAuth object is made, so SetResolution and SetBufferTime return
            // without doing anything there.
            if (this.DesignMode)
                return;
            this._oAuth = new OAuthLivestream(this);
        }

        public frmLivestreamProps(IAddinHost addinHost)
            : this()
        {
            // Chains to the parameterless constructor first, so the controls and the OAuth object
            // exist before the host is attached.
            base.OnActivate(addinHost);
        }

        public override Guid _serviceId
        {
            get { return new Guid("2b7115f0-c065-46a2-977b-9e9b64d67b56"); }
        }

        protected override void OnLoad(EventArgs e)
        {

            LinkColors = new LinkColors()
            {
                ActiveLinkColor = Color.SteelBlue,
                LinkColor = Color.SteelBlue,
                DisabledLinkColor = Color.CornflowerBlue,
                VisitedLinkColor = Color.LightSteelBlue
            };
            base.OnLoad(e);

            if (DesignMode)
                return;

            int autoVod;
            // TryParse leaves autoVod at 0 when the value is missing or not numeric, so the box ends
            // up unchecked; "1" checks it, and so does any other non-zero number such as "2".
            int.TryParse(Channel.GetRtmpConfig("autoVOD"), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out autoVod);

            chkAutoVod.Checked = (autoVod != 0);
            // A null or empty buffer time shows as "0", which matches the designer default for
            // this label.
            lblNVBufferTime.Text = string.IsNullOrEmpty(Channel.BufferTime) ? "0" : Channel.BufferTime;
        }

        /**************** HOST DATA **************/
        public void SaveHostDataStore()
        {
            // The first stored profile is removed and written back before the list is reloaded, so
            // the code below sees the store after that removal.
            ClearHostDataStore();
            try
            {
                if (this.Host != null)
                {
                    // The storage key is the service id followed by the username, so each username
                    // keeps its own profile list.
                    string id = this.ServiceId + this.OAuth.Username;
                    this._serviceProfiles = ServicePropertiesList.Deserialize(this.Host.LoadShareServiceData(id));
                    if (this.ServiceProfiles.Count == 0)
                    {
                        // When the list is empty, a fresh account is added with rememberMe forced
                        // to 1 before the list is written back.
                        this.ServiceProfiles.Add(CreateNewAccount());
                        this.ServiceProfiles[0].SetIntegerProperty("rememberMe", 1);
                    }
                    this._serviceProfiles.Id = id;
                    this.Host.StoreShareServiceData(id, this.ServiceProfiles.Serialize());
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading, changing or storing the data ends the method
                // silently, and nothing is written after that point.
                return;
            }
        }

        private ServiceProperties CreateNewAccount()
        {
            ServiceProperties account = new ServiceProperties();
            account.IntegerProperties.Add("rememberMe", 0);
            return account;
        }

        private void ClearHostDataStore()
        {
            try
            {
                if (this.Host != null)
                {
                    string id = this.ServiceId + this.OAuth.Username;
                    this._serviceProfiles = ServicePropertiesList.Deserialize(this.Host.LoadShareServiceData(id));
                    this._serviceProfiles.Id = id;
                    // Only the first profile is removed, and the store is rewritten only when
                    // there was one to remove.
                    if (this._serviceProfiles.Count > 0)
                    {
                        this._serviceProfiles.Remove(this.ServiceProfiles[0]);
                        this.Host.StoreShareServiceData(id, this.ServiceProfiles.Serialize());
                    }
                }
            }
            catch (Exception e)
            {
                return;
            }
        }
        /******** SOCIAL INTERFACE ***************/
        public override string AnnounceText
        {
            get
            {
                return this.GetLocalizedText("btnUpdateChannel", "Update Channel");
            }
        }


        public override Bitmap GetSocialButtonImage32x32()
        {
            return LivestreamAddin.Properties.Resources.livestream_icon;
        }

        public override Control CreateSocialConfigurationGUI(Channel channel)
        {
            // Skip intro if the user chose not to show it again.
            bool skipIntro = false;
            if (this.ServiceProfiles.Count > 0)
            {
                // The intro is skipped only when the first profile holds dontShowAgain equal to 1.
                skipIntro = this.ServiceProfiles[0].GetIntegerProperty("dontShowAgain") == 1;
            }
            return CreateSocialConfigurationGUI(channel, skipIntro, this.OAuth.Username);
        }

        public override Channel Channel 
        {
            get => base.Channel;
            set 
            {
               // Every assignment, including the one made from btnOK_Click, copies the new
               // channel's user name, buffer time and resolution into the OAuth object.
               base.Channel = value;
               if (!(_oAuth is null)) _oAuth.Username = value?.Username;
               SetBufferTime();
               SetResolution();
            }
        }

        private void SetResolution()
        {
            if (this._oAuth is null) { return; }
            OAuthLivestream livestreamAuth = (OAuthLivestream)_oAuth;
            // A null channel resets the resolution to 0 by 0 instead of keeping the previous size.
            if (Channel is null)
            {
                livestreamAuth.VideoHeight = 0;
                livestreamAuth.VideoWidth = 0;
            }
            else
            {
                livestreamAuth.VideoWidth = Channel.VideoWidth;
                livestreamAuth.VideoHeight = Channel.VideoHeight;
            }
        }

        /// <summary>
        /// A null channel passes an empty buffer time.
        /// </summary>
        private void SetBufferTime() => SetBufferTime(Channel is null ? "" : Channel.BufferTime);

        private void SetBufferTime(string bufferTime)
        {
            if (!(_oAuth is null)) ((OAuthLivestream)_oAuth).BufferTime = bufferTime;
        }

        public override Control CreateSocialConfigurationGUI(Channel channel, bool skipIntro, string userName)
        {
            // Login and register the user to the host data store.
            string id = this.ServiceId + this.OAuth.Username;
            // The profile list is reloaded from the host on every call, so changes saved elsewhere
            // are seen here.
            this._serviceProfiles = ServicePropertiesList.Deserialize(this.Host.LoadShareServiceData(id));
            this._serviceProfiles.Id = id;
            if (this.ServiceProfiles.Count == 0)
            {
                this.ServiceProfiles.Add(CreateNewAccount());
            }

            // Load announcement UI.
            if (this._announceConfigUI == null)
                this._announceConfigUI = new AnnounceConfigUI(this);
            if (this.ServiceProfiles.Count == 0)
                this.ServiceProfiles.Add(CreateNewAccount());
            // With rememberMe equal to 1, the intro panel goes to the back so the announce form
            // shows first.
            if (this.ServiceProfiles[0].GetIntegerProperty("rememberMe") == 1)
            {
                this._announceConfigUI.pnlIntro.SendToBack();
                this._announceConfigUI.chkRememberMe.Checked = true;
            }
            this._announceConfigUI.lblChannelName.Text = channel.Name;

            if (_showPosted)
            {
                this._announceConfigUI.pnlStatus.BringToFront();
            }

            return this._announceConfigUI;
        }

        public override bool UpdateChannel()
        {
            // Posting is refused while the intro panel is still on top of the announce UI.
            if (IsShowingChannelIntro)
            {
                XSplit.ControlLibrary.frmMessageBox.Show(GetLocalizedText("msgClickContinue", "Please click \"Continue\" button."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            OAuthLivestream oauth = this.OAuth as OAuthLivestream;
            // The credentials and stream channel are copied from the current Channel just before
            // posting, so the OAuth object always uses the values last saved on the form.
            oauth.Username = Channel.Username;
            oauth.Password = Channel.Password;
            oauth.StreamChannel = Channel.StreamChannel;
            // The result is kept so that the announce panel built later opens on the status view.
            _showPosted = oauth.UpdateChannel(this._announceConfigUI.txtDescription.Text);
            if (_showPosted)
            {
                this._announceConfigUI.pnlStatus.BringToFront();
            }
            else
            {
                XSplit.ControlLibrary.frmMessageBox.Show(GetLocalizedText("msgUnableToUpdateChannel", "Unable to post update. Your update might have invalid characters."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return _showPosted;
        }

        /***** VIDEO ENCODING ********/

        /// <summary>
        /// User agent string sent with the Flash stream.
        /// </summary>
        protected internal override string FlashUserAgent
        {

            get { return "XSplit/?"; }
        }

        private float x1f = 1f * XSplit.ControlLibrary.Utils.DpiScaleX;

        protected override VideoEncodingConfig GetVideoEncodingConfigDialog()
        {
            return new LivestreamAddin.VideoEncodingConfig();
        }

        protected override void OnVideoEncodingConfigBeforeShowDialog(VideoEncodingConfig vec)
        {
            base.OnVideoEncodingConfigBeforeShowDialog(vec);
            if (vec is LivestreamAddin.VideoEncodingConfig livestreamVec)
            {
                // Only the service's own dialog type has a bufferTime field, so other dialog types
                // skip this step.
                livestreamVec.bufferTime = Channel.BufferTime;
            }
            vec.AfterInitFields = OnAfterInitFields;
            // OnAfterInitFields writes into this stored reference, so it must be set before the
            // dialog initializes its fields.
            custVec = vec;
        }

        protected override void OnVideoEncodingConfigAfterShowDialog(VideoEncodingConfig vec)
        {
            base.OnVideoEncodingConfigAfterShowDialog(vec);
            if (vec is LivestreamAddin.VideoEncodingConfig livestreamVec)
            {
                // The chained assignment stores the dialog's value on the Channel and shows the
                // same text in the label.
                lblNVBufferTime.Text = Channel.BufferTime = livestreamVec.bufferTime;
            }
        }

        #region "Form Controls"

        internal override void btnOK_Click(object sender, EventArgs e)
        {
            // Assigning through the setter also runs SetBufferTime and SetResolution for the new
            // channel.
            if (Channel is null) Channel = new Channel();

            // The label is the working copy of the buffer time while the form is open, and it
            // becomes the stored value only here.
            Channel.BufferTime = lblNVBufferTime.Text;
            SetBufferTime(Channel.BufferTime);
            SetResolution();
            Channel.SetRtmpConfig("autoVOD", chkAutoVod.Checked ? "1" : "0");

            // The values above are set before the base handler runs, so that handler sees them.
            base.btnOK_Click(sender, e);
        }
        #endregion

        protected override bool IsShowingChannelIntro
        {
            get
            {
                // The topmost child window of the announce UI is compared with the intro panel; a
                // zero handle means there is no child window, so the result is false.
                IntPtr hWnd = BriviRa.Quamelix.AddinFramework.Utils.GetTopWindow(this._announceConfigUI.Handle);
                return (hWnd != IntPtr.Zero) && (hWnd == this._announceConfigUI.pnlIntro.Handle);
            }
        }

        protected override void LoadResourceManagers()
        {
            base.LoadResourceManagers();

            string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            // The file-based resources for this assembly, taken from the host's localization path,
            // are added after the base managers.
            this.ResMgrs.Add(ResourceManager.CreateFileBasedResourceManager(assemblyName, this.Host.LocalizationPath, null));
        }

        protected override bool UseKbitAudioRate { get { return true; } }

        protected override void OnAfterPositionVesTable()
        {
            base.OnAfterPositionVesTable();
            // Each panel starts one scaled pixel to the left of the previous panel's right edge,
            // so their borders overlap. At 150 percent scale x1f is 1.5: a right edge of 406 gives
            // 404.5, which Math.Round rounds to the even value 404. At 100 percent the result is
            // 405.
            if (!pnlNPreset.Visible)
            {
                // The chain starts after pnlNMaxKeyint when isHw is set, and after pnlNBuffer
                // otherwise.
                if (isHw) pnlNBufferTime.Left = (int)Math.Round(pnlNMaxKeyint.Right - x1f);
                else pnlNBufferTime.Left = (int)Math.Round(pnlNBuffer.Right - x1f);

                pnlNFPS.Left = (int)Math.Round(pnlNBufferTime.Right - x1f);
                pnlNResolution.Left = (int)Math.Round(pnlNFPS.Right - x1f);
            }
            else if (!pnlStrictCBR.Visible)
            {
                pnlNBufferTime.Left = (int)Math.Round(pnlNBuffer.Right - x1f);
                pnlNFPS.Left = (int)Math.Round(pnlNBufferTime.Right - x1f);
                pnlNResolution.Left = (int)Math.Round(pnlNFPS.Right - x1f);
                pnlNExtra.Left = (int)Math.Round(pnlNResolution.Right - x1f);
            }
        }

        protected override void OnAfterResetVesTable()
        {
            base.OnAfterResetVesTable();

            // After a reset, the chain always starts from pnlNBuffer and also moves pnlNExtra to
            // follow pnlNResolution.
            pnlNBufferTime.Left = (int)Math.Round(pnlNBuffer.Right - x1f);
            pnlNFPS.Left = (int)Math.Round(pnlNBufferTime.Right - x1f);
            pnlNResolution.Left = (int)Math.Round(pnlNFPS.Right - x1f);
            pnlNExtra.Left = (int)Math.Round(pnlNResolution.Right - x1f);
        }

        private void OnAfterInitFields(bool reset)
        {

            if (reset)
            {
                // Only a reset sets both buffer fields from the max bitrate. For example, a max
                // bitrate of 3000 with a multiplier of 2 gives 6000 in each field.
                custVec.numBuffer.Value = custVec.numBuffer2.Value = numMaxBitrate2.Value * MaxBitrateToBufferSizeMultiplier;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The image is cleared before the base disposal runs.
            pictureBox1.Image = null; //Workaround: http://stackoverflow.com/a/24031167
            _oAuth = null;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        private CheckBox chkAutoVod;
        private Panel pnlNBufferTime;
        private Label lblNBufferTime1;
        private Label lblNBufferTime2;
        private Label lblNVBufferTime;

        /// <summary>
        /// Layout is suspended on every container before the changes and resumed at the end. Each
        /// SetChildIndex(x, 0) call moves x to the front, so the last control listed ends up on
        /// top.
        /// </summary>
        private void InitializeComponent()
        {
            chkAutoVod = new CheckBox();
            pnlNBufferTime = new Panel();
            lblNVBufferTime = new Label();
            lblNBufferTime2 = new Label();
            lblNBufferTime1 = new Label();
            grpChannel.SuspendLayout();
            grpVideoEncoding.SuspendLayout();
            grpAudioEncoding.SuspendLayout();
            ((ISupportInitialize)pictureBox1).BeginInit();
            pnlBwTest.SuspendLayout();
            ((ISupportInitialize)numMaxBitrate).BeginInit();
            pnlNConfigure.SuspendLayout();
            pnlNExtra.SuspendLayout();
            pnlNBuffer.SuspendLayout();
            pnlNResolution.SuspendLayout();
            pnlNPreset.SuspendLayout();
            pnlNMaxKeyint.SuspendLayout();
            pnlNQuality.SuspendLayout();
            pnlStrictCBR.SuspendLayout();
            ((ISupportInitialize)pictureBox2).BeginInit();
            ((ISupportInitialize)numMaxBitrate2).BeginInit();
            flpStreamDelay.SuspendLayout();
            ((ISupportInitialize)numStreamDelay).BeginInit();
            pnlNFPS.SuspendLayout();
            grpNetworkConnection.SuspendLayout();
            pnlNBufferTime.SuspendLayout();
            SuspendLayout();
            // 
            // grpChannel
            // 
            grpChannel.Margin = new Padding(5, 5, 5, 5);
            grpChannel.Padding = new Padding(5, 5, 5, 5);
            grpChannel.Size = new Size(775, 118);
            // 
            // chkRecordStream
            // 
            chkRecordStream.Location = new Point(95, 367);
            chkRecordStream.Margin = new Padding(5, 5, 5, 5);
            // 
            // btnCancel
            // 
            btnCancel.Location = new Point(764, 477);
            btnCancel.Margin = new Padding(5, 5, 5, 5);
            btnCancel.TabIndex = 11;
            // 
            // btnOK
            // 
            btnOK.Location = new Point(656, 477);
            btnOK.Margin = new Padding(5, 5, 5, 5);
            btnOK.TabIndex = 10;
            // 
            // txtUsername
            // 
            txtUsername.Margin = new Padding(7, 6, 7, 6);
            txtUsername.Size = new Size(675, 25);
            // 
            // txtPassword
            // 
            txtPassword.Margin = new Padding(7, 6, 7, 6);
            txtPassword.Size = new Size(675, 25);
            // 
            // cboStreamChannel
            // 
            cboStreamChannel.Margin = new Padding(5, 5, 5, 5);
            cboStreamChannel.Size = new Size(548, 24);
            // 
            // grpVideoEncoding
            // 
            grpVideoEncoding.Controls.Add(pnlNBufferTime);
            grpVideoEncoding.Margin = new Padding(5, 5, 5, 5);
            grpVideoEncoding.Padding = new Padding(5, 5, 5, 5);
            grpVideoEncoding.Size = new Size(775, 94);
            grpVideoEncoding.Controls.SetChildIndex(pnlNFPS, 0);
            grpVideoEncoding.Controls.SetChildIndex(numMaxBitrate2, 0);
            grpVideoEncoding.Controls.SetChildIndex(cboCodec1, 0);
            grpVideoEncoding.Controls.SetChildIndex(lblNCodec, 0);
            grpVideoEncoding.Controls.SetChildIndex(lblNMaxBitrate, 0);
            grpVideoEncoding.Controls.SetChildIndex(numMaxBitrate, 0);
            grpVideoEncoding.Controls.SetChildIndex(lblQMode, 0);
            grpVideoEncoding.Controls.SetChildIndex(cboMode, 0);
            grpVideoEncoding.Controls.SetChildIndex(txtnumBitrate, 0);
            grpVideoEncoding.Controls.SetChildIndex(pnlStrictCBR, 0);
            grpVideoEncoding.Controls.SetChildIndex(pnlNQuality, 0);
            grpVideoEncoding.Controls.SetChildIndex(pnlNMaxKeyint, 0);
            grpVideoEncoding.Controls.SetChildIndex(pnlNPreset, 0);
            grpVideoEncoding.Controls.SetChildIndex(pnlNResolution, 0);
            grpVideoEncoding.Controls.SetChildIndex(pnlNBuffer, 0);
            grpVideoEncoding.Controls.SetChildIndex(pnlNExtra, 0);
            grpVideoEncoding.Controls.SetChildIndex(pnlNConfigure, 0);
            grpVideoEncoding.Controls.SetChildIndex(lblVideoEncoding, 0);
            grpVideoEncoding.Controls.SetChildIndex(pnlNBufferTime, 0);
            // 
            // grpAudioEncoding
            // 
            grpAudioEncoding.Margin = new Padding(5, 5, 5, 5);
            grpAudioEncoding.Padding = new Padding(5, 5, 5, 5);
            grpAudioEncoding.Size = new Size(775, 55);
            // 
            // pictureBox1
            // 
            pictureBox1.Image = LivestreamAddin.Properties.Resources.Vert_Livestream;
            pictureBox1.Location = new Point(12, 15);
            pictureBox1.Margin = new Padding(5, 5, 5, 5);
            pictureBox1.Size = new Size(75, 292);
            // 
            // lnkSignUpHere
            // 
            lnkSignUpHere.LinkArea = new LinkArea(0, 36);
            lnkSignUpHere.Location = new Point(91, 447);
            lnkSignUpHere.Margin = new Padding(5, 0, 5, 0);
            lnkSignUpHere.Size = new Size(250, 17);
            lnkSignUpHere.TabIndex = 8;
            lnkSignUpHere.Tag = "https://signup.example/livestream";
            lnkSignUpHere.Text = "No Livestream account? Sign up here.";
            // 
            // pnlBwTest
            // 
            pnlBwTest.Location = new Point(648, 80);
            // 
            // txtnumBitrate
            // 
            txtnumBitrate.Location = new Point(492, 27);
            txtnumBitrate.Margin = new Padding(5, 5, 5, 5);
            // 
            // cboMode
            // 
            cboMode.Location = new Point(652, 23);
            cboMode.Margin = new Padding(5, 5, 5, 5);
            cboMode.Size = new Size(116, 24);
            // 
            // lblQMode
            // 
            lblQMode.Location = new Point(588, 23);
            lblQMode.Margin = new Padding(5, 0, 5, 0);
            // 
            // lblNMaxBitrate
            // 
            lblNMaxBitrate.Location = new Point(388, 23);
            lblNMaxBitrate.Margin = new Padding(5, 0, 5, 0);
            // 
            // cboAudioCodec
            // 
            cboAudioCodec.Margin = new Padding(5, 5, 5, 5);
            cboAudioCodec.Size = new Size(217, 24);
            // 
            // cboAudioBitrate
            // 
            cboAudioBitrate.Location = new Point(393, 23);
            cboAudioBitrate.Margin = new Padding(5, 5, 5, 5);
            cboAudioBitrate.Size = new Size(125, 24);
            // 
            // cboAudioFormat
            // 
            cboAudioFormat.Location = new Point(588, 23);
            cboAudioFormat.Margin = new Padding(5, 5, 5, 5);
            cboAudioFormat.Size = new Size(180, 24);
            // 
            // lblNAudioBitrate
            // 
            lblNAudioBitrate.Location = new Point(293, 23);
            lblNAudioBitrate.Margin = new Padding(5, 0, 5, 0);
            // 
            // lblNAudioFormat
            // 
            lblNAudioFormat.Location = new Point(524, 23);
            lblNAudioFormat.Margin = new Padding(5, 0, 5, 0);
            // 
            // pnlMainBorder
            // 
            pnlMainBorder.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            pnlMainBorder.Location = new Point(93, 12);
            pnlMainBorder.Margin = new Padding(5, 5, 5, 5);
            pnlMainBorder.Size = new Size(779, 348);
            // 
            // numMaxBitrate
            // 
            numMaxBitrate.Location = new Point(488, 23);
            numMaxBitrate.Margin = new Padding(5, 5, 5, 5);
            // 
            // pnlNConfigure
            // 
            pnlNConfigure.Location = new Point(740, 52);
            pnlNConfigure.Margin = new Padding(5, 5, 5, 5);
            // 
            // pnlNExtra
            // 
            pnlNExtra.Location = new Point(656, 52);
            pnlNExtra.Margin = new Padding(5, 5, 5, 5);
            // 
            // pnlNResolution
            // 
            pnlNResolution.Location = new Point(567, 52);
            pnlNResolution.Margin = new Padding(5, 5, 5, 5);
            // 
            // lblVersion
            // 
            lblVersion.Location = new Point(719, 367);
            lblVersion.Margin = new Padding(5, 0, 5, 0);
            // 
            // numMaxBitrate2
            // 
            numMaxBitrate2.Location = new Point(477, 23);
            numMaxBitrate2.Margin = new Padding(5, 5, 5, 5);
            // 
            // cboCodec1
            // 
            cboCodec1.Margin = new Padding(5, 5, 5, 5);
            cboCodec1.Size = new Size(312, 24);
            // 
            // flpStreamDelay
            // 
            flpStreamDelay.Location = new Point(91, 416);
            flpStreamDelay.Margin = new Padding(5, 5, 5, 5);
            flpStreamDelay.TabIndex = 7;
            // 
            // pnlNFPS
            // 
            pnlNFPS.Location = new Point(492, 52);
            pnlNFPS.Margin = new Padding(5, 5, 5, 5);
            // 
            // grpNetworkConnection
            // 
            grpNetworkConnection.Location = new Point(95, 302);
            grpNetworkConnection.Margin = new Padding(5, 5, 5, 5);
            grpNetworkConnection.Padding = new Padding(5, 5, 5, 5);
            grpNetworkConnection.Size = new Size(775, 55);
            // 
            // cboAdapter
            // 
            cboAdapter.Margin = new Padding(5, 5, 5, 5);
            cboAdapter.Size = new Size(681, 24);
            // 
            // btnDeleteChannel
            // 
            btnDeleteChannel.Location = new Point(93, 477);
            btnDeleteChannel.TabIndex = 9;
            // 
            // chkAutoVod
            // 
            chkAutoVod.AutoSize = true;
            chkAutoVod.Location = new Point(95, 393);
            chkAutoVod.Margin = new Padding(4, 4, 4, 4);
            chkAutoVod.Name = "chkAutoVod";
            chkAutoVod.Size = new Size(313, 21);
            chkAutoVod.TabIndex = 6;
            chkAutoVod.Text = "Add recording to top of Video on Demand list";
            chkAutoVod.UseVisualStyleBackColor = true;
            // 
            // pnlNBufferTime
            // 
            pnlNBufferTime.BorderStyle = BorderStyle.FixedSingle;
            pnlNBufferTime.Controls.Add(lblNVBufferTime);
            pnlNBufferTime.Controls.Add(lblNBufferTime2);
            pnlNBufferTime.Controls.Add(lblNBufferTime1);
            pnlNBufferTime.Location = new Point(407, 52);
            pnlNBufferTime.Margin = new Padding(4, 4, 4, 4);
            pnlNBufferTime.Name = "pnlNBufferTime";
            pnlNBufferTime.Size = new Size(86, 35);
            pnlNBufferTime.TabIndex = 48;
            // 
            // lblNVBufferTime
            // 
            lblNVBufferTime.AutoSize = true;
            lblNVBufferTime.ForeColor = Color.White;
            lblNVBufferTime.Location = new Point(41, 16);
            lblNVBufferTime.Margin = new Padding(4, 0, 4, 0);
            lblNVBufferTime.Name = "lblNVBufferTime";
            lblNVBufferTime.Size = new Size(16, 17);
            lblNVBufferTime.TabIndex = 2;
            lblNVBufferTime.Text = "0";
            // 
            // lblNBufferTime2
            // 
            lblNBufferTime2.AutoSize = true;
            lblNBufferTime2.ForeColor = Color.FromArgb(118, 118, 118);
            lblNBufferTime2.Location = new Point(0, 16);
            lblNBufferTime2.Margin = new Padding(4, 0, 4, 0);
            lblNBufferTime2.Name = "lblNBufferTime2";
            lblNBufferTime2.Size = new Size(47, 17);
            lblNBufferTime2.TabIndex = 1;
            lblNBufferTime2.Text = "(secs)";
            // 
            // lblNBufferTime1
            // 
            lblNBufferTime1.AutoSize = true;
            lblNBufferTime1.ForeColor = Color.FromArgb(118, 118, 118);
            lblNBufferTime1.Location = new Point(0, 1);
            lblNBufferTime1.Margin = new Padding(4, 0, 4, 0);
            lblNBufferTime1.Name = "lblNBufferTime1";
            lblNBufferTime1.Size = new Size(84, 17);
            lblNBufferTime1.TabIndex = 0;
            lblNBufferTime1.Text = "Flash Buffer";
            // 
            // frmLivestreamProps
            // 
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(884, 523);
            Controls.Add(chkAutoVod);
            FetchChannelsOnUsernameInput = false;
            Margin = new Padding(5, 5, 5, 5);
            Name = "frmLivestreamProps";
            Text = "Livestream Properties";
            Controls.SetChildIndex(btnDeleteChannel, 0);
            Controls.SetChildIndex(pnlMainBorder, 0);
            Controls.SetChildIndex(grpNetworkConnection, 0);
            Controls.SetChildIndex(lblVersion, 0);
            Controls.SetChildIndex(flpStreamDelay, 0);
            Controls.SetChildIndex(chkAutoVod, 0);
            Controls.SetChildIndex(btnOK, 0);
            Controls.SetChildIndex(btnCancel, 0);
            Controls.SetChildIndex(grpChannel, 0);
            Controls.SetChildIndex(pictureBox1, 0);
            Controls.SetChildIndex(grpAudioEncoding, 0);
            Controls.SetChildIndex(chkRecordStream, 0);
            Controls.SetChildIndex(lnkSignUpHere, 0);
            Controls.SetChildIndex(grpVideoEncoding, 0);
            grpChannel.ResumeLayout(false);
            grpChannel.PerformLayout();
            grpVideoEncoding.ResumeLayout(false);
            grpVideoEncoding.PerformLayout();
            grpAudioEncoding.ResumeLayout(false);
            grpAudioEncoding.PerformLayout();
            ((ISupportInitialize)pictureBox1).EndInit();
            pnlBwTest.ResumeLayout(false);
            ((ISupportInitialize)numMaxBitrate).EndInit();
            pnlNConfigure.ResumeLayout(false);
            pnlNExtra.ResumeLayout(false);
            pnlNExtra.PerformLayout();
            pnlNBuffer.ResumeLayout(false);
            pnlNBuffer.PerformLayout();
            pnlNResolution.ResumeLayout(false);
            pnlNResolution.PerformLayout();
            pnlNPreset.ResumeLayout(false);
            pnlNPreset.PerformLayout();
            pnlNMaxKeyint.ResumeLayout(false);
            pnlNMaxKeyint.PerformLayout();
            pnlNQuality.ResumeLayout(false);
            pnlNQuality.PerformLayout();
            pnlStrictCBR.ResumeLayout(false);
            pnlStrictCBR.PerformLayout();
            ((ISupportInitialize)pictureBox2).EndInit();
            ((ISupportInitialize)numMaxBitrate2).EndInit();
            flpStreamDelay.ResumeLayout(false);
            flpStreamDelay.PerformLayout();
            ((ISupportInitialize)numStreamDelay).EndInit();
            pnlNFPS.ResumeLayout(false);
            pnlNFPS.PerformLayout();
            grpNetworkConnection.ResumeLayout(false);
            grpNetworkConnection.PerformLayout();
            pnlNBufferTime.ResumeLayout(false);
            pnlNBufferTime.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
