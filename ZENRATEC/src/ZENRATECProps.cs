/*
 * Holds the properties form of a ZENRATEC DJ2 channel: the address, port, user name and password
 * of a device on the local network, with ZENRATECAuth as its stream authority. Loading reads the
 * address, port and token from the channel's profile and, when all four values are known, logs in
 * again for a fresh token. Validation checks the fields, the device and the login, and leaves the
 * token, address and port in the auth object. Save then writes them to the profile, whose key
 * includes the address. Discovery fills the address and port; Details opens the device's own
 * settings page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using XSplit.ControlLibrary;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using BriviRa.StreamingSdk;
using BriviRa.Quamelix.AddinFramework;
using ZENRATEC.Properties;

namespace ZENRATEC
{
    public class ZENRATECProps : ChannelPropsForm1
    {
        public static string ServiceName = "ZENRATEC";
        public static string MenuName = "ZENRATEC DJ2";
        public static Bitmap ServiceIcon = Resources.zenratec_menu_icon;

        private System.ComponentModel.IContainer components;
        protected System.Windows.Forms.Button btnDiscovery;
        protected internal XSplit.ControlLibrary.BorderlessTextField txtName;
        protected System.Windows.Forms.Label lblAddress;
        protected internal XSplit.ControlLibrary.BorderlessTextField txtPort;
        protected System.Windows.Forms.Label lblPort;
        protected System.Windows.Forms.Button btnDetails;

        public override Guid _serviceId
        {
            get { return new Guid("1F1A5E56-9A42-4479-AC31-66E357EC7963"); }
        }

        public ZENRATECProps()
        {
            components = null;
            InitializeComponent();
            _serviceName = ServiceName;

            if (DesignMode)
            {
                return;
            }

            // The base form's handler no longer runs when the user name box loses focus; here the
            // user name is checked through the device login in OnBeforeValidate.
            txtUsername.Validated -= txtUsername_Validated;

            // One object serves as both stream authority and oauth, so the token, address and port
            // that validation leaves in oauth are what Save writes to the profile.
            this.StreamAuth = oauth = new ZENRATECAuth(this);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Marks changes from here until OnShown as the form's own. 8080 stays as the shown
            // port when the profile holds none, because SetChannelToUi then keeps the box's text.
            programmaticChange = true;
            txtPort.Text = "8080";
            base.OnLoad(e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            programmaticChange = false;
        }

        protected internal ZENRATECAuth oauth;

        protected override void SetChannelToUi()
        {
            // Takes the channel's credentials only where the auth object has none, so values it
            // already holds are kept.
            if (string.IsNullOrEmpty(this.oauth.Username))
            {
                this.oauth.Username = this.Channel.Username;
            }

            if (string.IsNullOrEmpty(this.oauth.Password))
            {
                this.oauth.Password = this.Channel.Password;
            }

            this.oauth.LoadTokenCredentials();

            try
            {
                bool pass = true;

                // While the form is still being shown, the port 443 check is posted to run after
                // the current message, and its answer cannot stop the fields from being filled.
                // Later calls wait for the check and stop on a closed port.
                if (programmaticChange)
                {
                    MethodInvoker mi = () => { this.CheckPort443(true); };
                    this.BeginInvoke(mi);
                }
                else
                {
                    pass = this.CheckPort443(true);
                }

                if (!pass)
                {
                    return;
                }

                txtName.Text = this.oauth.Address ?? string.Empty;
                txtPort.Text = string.IsNullOrEmpty(this.oauth.Port) ? txtPort.Text : this.oauth.Port;

                // With a device and a login known, a new login replaces the stored token. A
                // refused or unreachable device throws and ends in the catch below.
                if (!string.IsNullOrEmpty(this.oauth.Address) && !string.IsNullOrEmpty(this.oauth.Port)
                    && !string.IsNullOrEmpty(this.oauth.Username) && !string.IsNullOrEmpty(this.oauth.Password))
                {
                    string url = string.Format("http://{0}:{1}", this.oauth.Address, this.oauth.Port);

                    AuthToken at = Api.GetAccessToken(url, this.oauth.Username, this.oauth.Password);
                    this.oauth.AccessToken = at.data.token;
                }

                base.SetChannelToUi();
            }
            catch (Exception ex)
            {
                // Any failure, including the login, drops the token and skips base.SetChannelToUi.
                // The message shown is the exception's own.
                oauth.Deauthorize();
                frmMessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                // Runs on every path, including the early return: the codec box is enabled only
                // when it offers more than one choice.
                cboCodec.Enabled = cboCodec.Items.Count > 1;
            }
        }

        /// <summary>
        /// Checks in order and stops at the first failure, showing a message and focusing the
        /// field: address, port, user name, password, a reachable device, a login with a token, a
        /// known user and, outside a bandwidth test, an administrator. Only when all checks pass do
        /// the token, address and port go into oauth; the profile gets them at Save.
        /// </summary>
        protected override bool OnBeforeValidate(bool isBwTesting)
        {
            string ipAddress = txtName.Text.Trim();
            string port = txtPort.Text.Trim();
            string username = txtUsername.Text.Trim();
            string pass = txtPassword.Text.Trim();
            string url = string.Format("http://{0}:{1}", ipAddress, port);

            if (string.IsNullOrEmpty(ipAddress))
            {
                frmMessageBox.Show(GetLocalizedText("msgIPAddressIsEmpty"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtName.Focus();
                return false;
            }

            if (string.IsNullOrEmpty(port))
            {
                frmMessageBox.Show(GetLocalizedText("msgPortIsEmpty"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtPort.Focus();
                return false;
            }
            uint uport;
            if (!uint.TryParse(port, out uport))
            {
                frmMessageBox.Show(GetLocalizedText("msgPortIsInvalid"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtPort.Focus();
                return false;
            }


            if (string.IsNullOrEmpty(username))
            {
                frmMessageBox.Show(GetLocalizedText("msgUsernameIsEmpty"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtUsername.Focus();
                return false;
            }


            if (string.IsNullOrEmpty(pass))
            {
                frmMessageBox.Show(GetLocalizedText("msgPasswordEmpty"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtPassword.Focus();
                return false;
            }

            // The device's root page must answer first, so an unreachable address is reported
            // without a login attempt.
            if (!isURLExist(url))
            {
                frmMessageBox.Show(GetLocalizedText("msgInvalidCredentials"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtName.Focus();
                return false;
            }

            AuthToken at = null;

            try
            {
                at = Api.GetAccessToken(url, username, pass);
            }
            catch (Exception)
            {
                frmMessageBox.Show(GetLocalizedText("msgInvalidCredentials"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtPassword.Focus();
                return false;
            }

            if (at == null || at.data == null || string.IsNullOrEmpty(at.data.token))
            {
                frmMessageBox.Show(GetLocalizedText("msgInvalidCredentials"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtPassword.Focus();
                return false;
            }

            User u = Api.GetUser(at.data.token);

            if (u == null)
            {
                frmMessageBox.Show(GetLocalizedText("msgUserNotExisting"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtUsername.Focus();
                return false;
            }

            // Scopes 0 and 1 are administrators. A bandwidth test, which is also how the Details
            // button validates, accepts any user.
            if (!isBwTesting)
            {
                if (u.data.scope != 0 && u.data.scope != 1)
                {
                    //non-admi user error
                    frmMessageBox.Show(GetLocalizedText("msgUserNotAdmin"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    txtUsername.Focus();
                    return false;
                }
            }

            // Save Access Token
            this.oauth.AccessToken = at.data.token;
            this.oauth.Address = ipAddress;
            this.oauth.Port = port;

            return true;
        }

        /// <summary>
        /// True when url answers without error. A failure is logged, and an error answer carried in
        /// the WebException is closed so that its connection is not held for later calls to the
        /// device.
        /// </summary>
        public static bool isURLExist(string url)
        {
            try
            {
                System.Net.WebRequest request = System.Net.WebRequest.Create(url);
                using (System.Net.WebResponse response = request.GetResponse()) { }
            }
            catch (Exception ex)
            {
                var webError = ex as System.Net.WebException;
                if (webError != null && webError.Response != null)
                    webError.Response.Close();
                ZENRATEC.ApiBase.Utility.WriteException(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The device is the channel, so the list holds only the placeholder "0" that
        /// ZENRATECAuth.GetChannels returns, selected before the base check runs.
        /// </summary>
        protected override bool ChannelIsValid2(bool isBwTesting)
        {
            cboStreamChannel.DataSource = null;
            cboStreamChannel.Items.Clear();
            cboStreamChannel.Items.Add("0");
            cboStreamChannel.SelectedItem = "0";

            this.fetchChannels = true;

            return base.ChannelIsValid2(isBwTesting);
        }

        protected override string ChannelNameOverride
        {
            get
            {
                return this.GetProfileData<string>(ProfileId, "Address");
            }
        }

        protected override void Save()
        {
            base.Save();

            // Set before SaveUserData because ProfileId includes Channel.Name, so the profile
            // written is the one for this address.
            this.Channel.Name = txtName.Text.Trim();

            this.oauth.SaveUserData();
        }

        protected override void OnAfterSave()
        {
            base.OnAfterSave();

            SetChannelDisplayName(this.Channel);
        }

        public override void SetChannelDisplayName(string menuName, Channel channel, bool escapeAmpersand)
        {
            channel.DisplayName = string.Format("{0} - {1}", menuName, channel.Name);

            if (escapeAmpersand)
                channel.DisplayName = channel.DisplayName.Replace("&", "&&");
        }

        protected override bool UseKbitAudioRate
        {
            get { return true; }
        }

        protected override void OnBeforeFixChannelSettings(bool isEditing)
        {
            base.OnBeforeFixChannelSettings(isEditing);

            // A pre-installed channel takes the service defaults before its settings are fixed.
            if (this.Channel != null && this.Channel.IsPreInstalled)
            {
                this.Channel.CopyFrom2(this.ChannelDefaults2);
            }
        }

        private void btnDetails_Click(object sender, EventArgs e)
        {
            // Validates as a bandwidth test, so non-administrators pass, then logs in once more
            // for a token in the settings page's address. Any login failure shows the credentials
            // message.
            if (OnBeforeValidate(true))
            {
                string ipAddress = txtName.Text.Trim();
                string port = txtPort.Text.Trim();
                string username = txtUsername.Text.Trim();
                string pass = txtPassword.Text.Trim();
                string url = string.Format("http://{0}:{1}", ipAddress, port);

                AuthToken at = null;
                try
                {
                    at = Api.GetAccessToken(url, username, pass);
                    BriviRa.Quamelix.AddinFramework.Utils.OpenLinkInBrowser(string.Format("{0}/apps/DJ2/#/setting?token={1}", url, at.data.token));
                }
                catch (Exception)
                {
                    frmMessageBox.Show(GetLocalizedText("msgInvalidCredentials"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    txtPassword.Focus();
                }

                
            }
        }

        private void btnDiscovery_Click(object sender, EventArgs e)
        {
            ZENRATECDetect detect = new ZENRATECDetect();
            detect.Run(this);
        }

        public override string ProfileId
        {
            get
            {
                // Save names the channel after the address, so a new address moves the address,
                // port and token to a new profile key.
                return ServiceId + this.UserName + this.Channel.Name;
            }
        }

        protected override void Dispose(bool disposing)
        {
            pictureBox1.Image = null;
            base.StreamAuth = null;

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the address, port, Discovery and Details controls on the channel group above the
        /// user name and password, and hides the sign-up link.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblAddress = new System.Windows.Forms.Label();
            this.txtName = new XSplit.ControlLibrary.BorderlessTextField();
            this.btnDiscovery = new System.Windows.Forms.Button();
            this.lblPort = new System.Windows.Forms.Label();
            this.txtPort = new XSplit.ControlLibrary.BorderlessTextField();
            this.btnDetails = new System.Windows.Forms.Button();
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
            this.grpChannelCustom.Location = new System.Drawing.Point(71, 12);
            this.grpChannelCustom.Margin = new System.Windows.Forms.Padding(4);
            this.grpChannelCustom.Padding = new System.Windows.Forms.Padding(4);
            // 
            // cboFlashUserAgent2
            // 
            this.cboFlashUserAgent2.Margin = new System.Windows.Forms.Padding(2);
            // 
            // lblIngest
            // 
            this.lblIngest.Location = new System.Drawing.Point(5, 101);
            this.lblIngest.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            // 
            // cboIngest
            // 
            this.cboIngest.Location = new System.Drawing.Point(90, 115);
            this.cboIngest.Margin = new System.Windows.Forms.Padding(4);
            this.cboIngest.Size = new System.Drawing.Size(330, 21);
            // 
            // grpChannel
            // 
            this.grpChannel.Controls.Add(this.btnDetails);
            this.grpChannel.Controls.Add(this.txtPort);
            this.grpChannel.Controls.Add(this.lblPort);
            this.grpChannel.Controls.Add(this.btnDiscovery);
            this.grpChannel.Controls.Add(this.txtName);
            this.grpChannel.Controls.Add(this.lblAddress);
            this.grpChannel.Margin = new System.Windows.Forms.Padding(5);
            this.grpChannel.Padding = new System.Windows.Forms.Padding(5);
            this.grpChannel.Size = new System.Drawing.Size(519, 90);
            this.grpChannel.Controls.SetChildIndex(this.cboStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtPassword, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.cboIngest, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLiveUsername, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblStreamChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblLivePassword, 0);
            this.grpChannel.Controls.SetChildIndex(this.pnlBwTest, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblChannel, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblAddress, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtName, 0);
            this.grpChannel.Controls.SetChildIndex(this.btnDiscovery, 0);
            this.grpChannel.Controls.SetChildIndex(this.lblPort, 0);
            this.grpChannel.Controls.SetChildIndex(this.txtPort, 0);
            this.grpChannel.Controls.SetChildIndex(this.btnDetails, 0);
            // 
            // chkRecordStream
            // 
            this.chkRecordStream.Location = new System.Drawing.Point(68, 286);
            this.chkRecordStream.Margin = new System.Windows.Forms.Padding(5);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(515, 368);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(5);
            this.btnCancel.TabIndex = 11;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(434, 368);
            this.btnOK.Margin = new System.Windows.Forms.Padding(5);
            this.btnOK.TabIndex = 10;
            // 
            // lblStreamChannel
            // 
            this.lblStreamChannel.Location = new System.Drawing.Point(5, 101);
            this.lblStreamChannel.Size = new System.Drawing.Size(85, 21);
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new System.Drawing.Point(90, 42);
            this.txtUsername.Size = new System.Drawing.Size(330, 20);
            this.txtUsername.TabIndex = 3;
            // 
            // lblLiveUsername
            // 
            this.lblLiveUsername.Location = new System.Drawing.Point(5, 42);
            this.lblLiveUsername.Size = new System.Drawing.Size(85, 20);
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(90, 65);
            this.txtPassword.Size = new System.Drawing.Size(330, 20);
            this.txtPassword.TabIndex = 4;
            // 
            // lblLivePassword
            // 
            this.lblLivePassword.Location = new System.Drawing.Point(5, 65);
            this.lblLivePassword.Size = new System.Drawing.Size(85, 20);
            // 
            // cboStreamChannel
            // 
            this.cboStreamChannel.Location = new System.Drawing.Point(90, 101);
            this.cboStreamChannel.Margin = new System.Windows.Forms.Padding(5);
            this.cboStreamChannel.Size = new System.Drawing.Size(330, 21);
            // 
            // grpVideoEncoding
            // 
            this.grpVideoEncoding.Location = new System.Drawing.Point(71, 108);
            this.grpVideoEncoding.Margin = new System.Windows.Forms.Padding(5);
            this.grpVideoEncoding.Padding = new System.Windows.Forms.Padding(5);
            // 
            // grpAudioEncoding
            // 
            this.grpAudioEncoding.Location = new System.Drawing.Point(71, 181);
            this.grpAudioEncoding.Margin = new System.Windows.Forms.Padding(5);
            this.grpAudioEncoding.Padding = new System.Windows.Forms.Padding(5);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::ZENRATEC.Properties.Resources.zenratec_properties_icon;
            this.pictureBox1.Location = new System.Drawing.Point(10, 10);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBox1.Size = new System.Drawing.Size(50, 50);
            // 
            // lnkSignUpHere
            // 
            this.lnkSignUpHere.LinkArea = new System.Windows.Forms.LinkArea(0, 30);
            this.lnkSignUpHere.Location = new System.Drawing.Point(70, 328);
            this.lnkSignUpHere.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lnkSignUpHere.Size = new System.Drawing.Size(168, 13);
            this.lnkSignUpHere.Tag = "https://www.google.com";
            this.lnkSignUpHere.Text = "No ZENRATEC account? Sign up here.";
            this.lnkSignUpHere.Visible = false;
            // 
            // pnlBwTest
            // 
            this.pnlBwTest.Location = new System.Drawing.Point(423, 65);
            this.pnlBwTest.Size = new System.Drawing.Size(92, 21);
            this.pnlBwTest.TabIndex = 6;
            // 
            // lblTestBW
            // 
            this.lblTestBW.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTestBW.Size = new System.Drawing.Size(92, 21);
            // 
            // txtnumBitrate
            // 
            this.txtnumBitrate.Margin = new System.Windows.Forms.Padding(4);
            // 
            // cboMode
            // 
            this.cboMode.Margin = new System.Windows.Forms.Padding(2);
            // 
            // cboAudioCodec
            // 
            this.cboAudioCodec.Margin = new System.Windows.Forms.Padding(2);
            // 
            // cboAudioBitrate
            // 
            this.cboAudioBitrate.Margin = new System.Windows.Forms.Padding(2);
            // 
            // cboAudioFormat
            // 
            this.cboAudioFormat.Margin = new System.Windows.Forms.Padding(2);
            // 
            // pnlMainBorder
            // 
            this.pnlMainBorder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlMainBorder.Margin = new System.Windows.Forms.Padding(5);
            this.pnlMainBorder.Size = new System.Drawing.Size(525, 272);
            // 
            // numMaxBitrate
            // 
            this.numMaxBitrate.Margin = new System.Windows.Forms.Padding(5);
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(478, 286);
            this.lblVersion.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            // 
            // numMaxBitrate2
            // 
            this.numMaxBitrate2.Margin = new System.Windows.Forms.Padding(5);
            // 
            // cboCodec1
            // 
            this.cboCodec1.Margin = new System.Windows.Forms.Padding(2);
            // 
            // flpStreamDelay
            // 
            this.flpStreamDelay.Location = new System.Drawing.Point(65, 303);
            this.flpStreamDelay.Margin = new System.Windows.Forms.Padding(5);
            // 
            // grpNetworkConnection
            // 
            this.grpNetworkConnection.Location = new System.Drawing.Point(71, 228);
            this.grpNetworkConnection.Margin = new System.Windows.Forms.Padding(5);
            this.grpNetworkConnection.Padding = new System.Windows.Forms.Padding(5);
            // 
            // cboAdapter
            // 
            this.cboAdapter.Margin = new System.Windows.Forms.Padding(2);
            // 
            // btnDeleteChannel
            // 
            this.btnDeleteChannel.Location = new System.Drawing.Point(70, 372);
            this.btnDeleteChannel.Margin = new System.Windows.Forms.Padding(2);
            this.btnDeleteChannel.TabIndex = 9;
            // 
            // lblAddress
            // 
            this.lblAddress.BackColor = System.Drawing.Color.Black;
            this.lblAddress.ForeColor = System.Drawing.Color.White;
            this.lblAddress.Location = new System.Drawing.Point(5, 19);
            this.lblAddress.Name = "lblAddress";
            this.lblAddress.Size = new System.Drawing.Size(85, 20);
            this.lblAddress.TabIndex = 0;
            this.lblAddress.Text = "IP Address:";
            this.lblAddress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtName
            // 
            this.txtName.BackColor = System.Drawing.SystemColors.Window;
            this.txtName.Location = new System.Drawing.Point(90, 19);
            this.txtName.Name = "txtName";
            this.txtName.PasswordChar = '\0';
            this.txtName.ReadOnly = false;
            this.txtName.Size = new System.Drawing.Size(236, 20);
            this.txtName.TabIndex = 1;
            // 
            // btnDiscovery
            // 
            this.btnDiscovery.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnDiscovery.ForeColor = System.Drawing.Color.White;
            this.btnDiscovery.Location = new System.Drawing.Point(423, 19);
            this.btnDiscovery.Margin = new System.Windows.Forms.Padding(5);
            this.btnDiscovery.Name = "btnDiscovery";
            this.btnDiscovery.Size = new System.Drawing.Size(92, 21);
            this.btnDiscovery.TabIndex = 50;
            this.btnDiscovery.Text = "Discovery";
            this.btnDiscovery.UseVisualStyleBackColor = false;
            this.btnDiscovery.Click += new System.EventHandler(this.btnDiscovery_Click);
            // 
            // lblPort
            // 
            this.lblPort.BackColor = System.Drawing.Color.Black;
            this.lblPort.ForeColor = System.Drawing.Color.White;
            this.lblPort.Location = new System.Drawing.Point(328, 19);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(31, 20);
            this.lblPort.TabIndex = 51;
            this.lblPort.Text = "Port:";
            this.lblPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtPort
            // 
            this.txtPort.BackColor = System.Drawing.SystemColors.Window;
            this.txtPort.Location = new System.Drawing.Point(360, 19);
            this.txtPort.Name = "txtPort";
            this.txtPort.PasswordChar = '\0';
            this.txtPort.ReadOnly = false;
            this.txtPort.Size = new System.Drawing.Size(60, 20);
            this.txtPort.TabIndex = 2;
            // 
            // btnDetails
            // 
            this.btnDetails.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnDetails.ForeColor = System.Drawing.Color.White;
            this.btnDetails.Location = new System.Drawing.Point(423, 42);
            this.btnDetails.Margin = new System.Windows.Forms.Padding(5);
            this.btnDetails.Name = "btnDetails";
            this.btnDetails.Size = new System.Drawing.Size(92, 21);
            this.btnDetails.TabIndex = 52;
            this.btnDetails.Text = "Details...";
            this.btnDetails.UseVisualStyleBackColor = false;
            this.btnDetails.Click += new System.EventHandler(this.btnDetails_Click);
            // 
            // ZENRATECProps
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(602, 412);
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "ZENRATECProps";
            this.RequiresLogin = true;
            this.SelectFlashUserAgent = false;
            this.SignUpLinkText = "No ZENRATEC account? Sign up here.";
            this.SignUpLinkUrl = "https://www.google.com";
            this.Text = "ZENRATEC Properties";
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
    }
}
