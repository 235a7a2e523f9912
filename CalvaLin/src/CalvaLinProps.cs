/*
 * Lets the user edit one streaming channel, backed by the base channel-properties form. OnLoad
 * pulls stored values and the push URL from an extra-properties XML blob into the fields.
 * OnBeforeValidate trims and copies the fields back, rewrites the XML through SetExtraProps and
 * checks each field in turn. A hidden Flash movie is loaded on first use of FlashProxy.
 * GetRtmpFromFlash calls into it and pumps messages until the callback sets _rtmpUrl and clears
 * waiting, or 15 seconds pass. OnClosing sets isClosing and destroys the movie so it is never
 * reloaded afterwards.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using BriviRa.StreamingSdk;
using BriviRa.Quamelix.AddinFramework;

using XSplit.ControlLibrary;

using Flash.External;

namespace CalvaLin
{
    public class CalvaLinProps : BriviRa.StreamingSdk.ChannelPropsForm1
    {
        /// <summary>
        /// ServiceName feeds _serviceName, Channel.ServiceName and the prefix of the channel name;
        /// MenuName prefixes the display name built in OnAfterSave.
        /// </summary>
        public static string ServiceName = "CalvaLin";
        public static string MenuName = "CalvaLin";
        public static Bitmap ServiceIcon = CalvaLin.Properties.Resources._16x16_Limelight;

        #region required overrides
        /// <summary>
        /// A new Guid is built on each read, but every instance compares equal by value.
        /// </summary>
        public override Guid _serviceId { get { return new Guid("54811d3b-c8ab-4e10-9b02-9539d6da4467"); } }
        #endregion

        #region Channel Properties
        private const string sInvalidStreamNameChars = @"\:""\|\<\>\/\*\?\\";
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Set only by OnClosing and checked by InitFlashAuth, so a FlashProxy read during or after
        /// closing cannot reload the movie.
        /// </summary>
        private bool isClosing = false;
        /// <summary>
        /// Comes from the XML attribute in GetExtraProps or from the URL box in OnBeforeValidate;
        /// SetExtraProps writes it back, and it is sent to the movie.
        /// </summary>
        private string _pushFmsUrl;
        ExternalInterfaceProxy _flashProxy;
        /// <summary>
        /// Written by the setrtmp callback and read after the wait loop; stays null on error,
        /// timeout or a "null" reply.
        /// </summary>
        private string _rtmpUrl;
        /// <summary>
        /// Polled by the loop in GetRtmpFromFlash; cleared by the callback or by the 15-second
        /// timeout.
        /// </summary>
        private bool waiting;
        private AxShockwaveFlashObjects.AxShockwaveFlash swfAuth;
        private XSplit.ControlLibrary.BorderlessTextField password;
        private System.Windows.Forms.Label passwordLabel;
        private XSplit.ControlLibrary.BorderlessTextField username;
        private System.Windows.Forms.Label usernameLabel;

        public CalvaLinProps()
        {
            InitializeComponent();
            // In the designer, runtime wiring such as StreamAuth and the event handler is skipped.
            if (DesignMode) return;

            _serviceName = ServiceName;
            StreamAuth = new Auth(this);
            grpVideoEncoding.VisibleChanged += new EventHandler(grpVideoEncoding_VisibleChanged);
        }

        void grpVideoEncoding_VisibleChanged(object sender, EventArgs e)
        {
            if (grpVideoEncoding.Visible) 
                PositionVESTable(); 
        }

        /// <summary>
        /// Loads the movie on first read. It still returns null when closing or after a failed
        /// load; the resulting exception from Call is caught in GetRtmpFromFlash.
        /// </summary>
        internal Flash.External.ExternalInterfaceProxy FlashProxy
        {
            get 
            {
                if (_flashProxy == null)
                    InitFlashAuth();
                return _flashProxy; 
            }
        }

        void InitFlashAuth()
        {
            if (isClosing)
                return;
            try
            {
                _flashProxy = new Flash.External.ExternalInterfaceProxy(swfAuth);
                _flashProxy.ExternalInterfaceCall += new Flash.External.ExternalInterfaceCallEventHandler
                (
                    _flashProxy_ExternalInterfaceCall
                );
                // The movie sits beside the add-in assembly, for example C:\addins\CalvaLin.dll
                // gives C:\addins\CalvaLin.Auth.swf.
                swfAuth.LoadMovie(0, Path.ChangeExtension(System.Reflection.Assembly.GetExecutingAssembly().Location,".Auth.swf"));
                swfAuth.Play();
            }
            catch (Exception ex)
            {
                XSplit.ControlLibrary.Utils.WriteToDebugView(string.Format("Failed initializing SWF file: {0}", ex));
                // After a failed load swfAuth becomes null, so GetRtmpFromFlash returns false from
                // then on.
                DestroyFlash();
            }
        }

        /// <summary>
        /// The handler is detached before the proxy is dropped, so later movie calls no longer
        /// reach this form. Each half checks for null, so repeated calls only log.
        /// </summary>
        internal void DestroyFlash()
        {
            //destroy swf
            if (_flashProxy != null)
            {
                _flashProxy.ExternalInterfaceCall -= new Flash.External.ExternalInterfaceCallEventHandler
                (
                    _flashProxy_ExternalInterfaceCall
                );
                _flashProxy = null;
                XSplit.ControlLibrary.Utils.WriteToDebugView("LLNW FP Present and destroyed");
            }
            else
                XSplit.ControlLibrary.Utils.WriteToDebugView("LLNW FP not present");
            if (swfAuth != null)
            {
                swfAuth.Dispose();
                swfAuth = null;
                XSplit.ControlLibrary.Utils.WriteToDebugView("LLNW SA Present and destroyed");
            }
            else
                XSplit.ControlLibrary.Utils.WriteToDebugView("LLNW SA not present");
        }

        /// <summary>Load up channel properties</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (DesignMode) return;

            // Runs first so _pushFmsUrl is filled before it is copied into the URL box below.
            GetExtraProps();
            username.Text = Channel.Username;
            password.Text = Channel.Password;
            txtStreamName.Text = Channel.StreamName;

            txtRtmpUrl.Text = _pushFmsUrl;
            Channel.ServiceName = ServiceName;
        }



        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Paints the form before focus moves to the URL box.
            Refresh();
            txtRtmpUrl.Focus();
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            // The flag must be set before DestroyFlash so nothing recreates the proxy while the
            // form closes.
            isClosing = true;
            DestroyFlash();
            
            base.OnClosing(e);
        }
        #endregion

        #region Extra Config Props
        bool GetExtraProps()
        {
            int defRtmp2ch;
            // The configured default is parsed as an int; a missing or non-numeric value falls
            // back to 1.
            try { defRtmp2ch = int.Parse(((OAuth)StreamAuth).GetConfig("config/rtmpParams", "rtmp_2ch", 1.ToString())); }
            catch { defRtmp2ch = 1; }

            if (!string.IsNullOrEmpty(Channel.ExtraPropsXml))
            {
                var doc = new XmlDocument();
                try
                {
                    doc.LoadXml(Channel.ExtraPropsXml);
                    var nodeparams = doc.SelectSingleNode("extra/params");
                    if (nodeparams == null)
                        doc.LoadXml(string.Format("<extra>{0}</extra>", Channel.ExtraPropsXml));
                    nodeparams = doc.SelectSingleNode("extra/params");
                    if (nodeparams != null)
                        _pushFmsUrl = BriviRa.Quamelix.AddinFramework.Utils.GetXmlValueDef(nodeparams, "pushFmsUrl", "").Trim();
                    // With no stored URL, whatever is in the URL box is used instead.
                    if (string.IsNullOrEmpty(_pushFmsUrl))
                        _pushFmsUrl = txtRtmpUrl.Text.Trim();

                    Channel.RtmpUrl = _pushFmsUrl;

                    int rtmp2chValue;
                    // Precedence runs from the XML attribute, then the channel's rtmp config, then
                    // defRtmp2ch. A non-numeric value drops to the next level, e.g. attribute
                    // "abc" with config "2" gives 2.
                    try { rtmp2chValue = int.Parse(BriviRa.Quamelix.AddinFramework.Utils.GetXmlValueDef(nodeparams, "rtmp_2ch", Channel.GetRtmpConfig("rtmp_2ch"))); }
                    catch
                    {
                        try { rtmp2chValue = int.Parse(Channel.GetRtmpConfig("rtmp_2ch")); }
                        catch { rtmp2chValue = defRtmp2ch; }
                    }
                    Channel.SetRtmpConfig("rtmp_2ch", rtmp2chValue.ToString());
                }
                catch (Exception ex)
                {
                    XSplit.ControlLibrary.Utils.WriteToDebugView(string.Format("Failed reading extra properties: {0}", ex));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the blob when empty, or wraps a root-less blob in &lt;extra&gt;. It then writes
        /// the push URL onto the params node. Any XML error is logged and returns false, which
        /// stops OnBeforeValidate.
        /// </summary>
        bool SetExtraProps()
        {
            var doc = new XmlDocument();
            try
            {
                XmlNode nodeparams;
                if (string.IsNullOrEmpty(Channel.ExtraPropsXml))
                {
                    Channel.ExtraPropsXml = "<extra><params/></extra>";
                    doc.LoadXml(Channel.ExtraPropsXml);
                    nodeparams = doc.SelectSingleNode("extra/params");

                }
                else
                {
                    doc.LoadXml(Channel.ExtraPropsXml);
                    nodeparams = doc.SelectSingleNode("extra/params");
                    if (nodeparams == null)
                    {
                        doc.LoadXml(string.Format("<extra>{0}</extra>", Channel.ExtraPropsXml));
                        nodeparams = doc.SelectSingleNode("extra/params");
                    }
                    if (nodeparams == null)
                    {
                        nodeparams = doc.CreateNode(XmlNodeType.Element, "params", null);
                        doc.FirstChild.AppendChild(nodeparams);
                    }
                }

                if (nodeparams != null)
                {
                    BriviRa.Quamelix.AddinFramework.Utils.SetAttribute(doc, nodeparams, "pushFmsUrl", _pushFmsUrl);
                    BriviRa.Quamelix.AddinFramework.Utils.SetAttribute(doc, nodeparams, "rtmp_2ch", null);
                }

                // After wrapping, the first child is the <extra> root, so the next GetExtraProps
                // finds "extra/params" on its first try.
                Channel.ExtraPropsXml = doc.FirstChild.OuterXml;
            }
            catch (Exception ex)
            {
                XSplit.ControlLibrary.Utils.WriteToDebugView(string.Format("Failed reading extra properties: {0}", ex));
                return false;
            }
            return true;
        }
        #endregion

        #region Flash User-Auth
        /// <summary>
        /// Returns false at once when the movie has been destroyed. GetExtraProps runs again to
        /// refresh _pushFmsUrl, and _rtmpUrl is cleared so an older result cannot be returned.
        /// </summary>
        internal bool GetRtmpFromFlash(out string rtmpUrl, out string streamName)
        {
            rtmpUrl = null;
            streamName = null;
            if (swfAuth == null)
                return false;
            GetExtraProps();

            DateTime beginDT = DateTime.UtcNow;
            try
            {
                _rtmpUrl = null;
                waiting = true;
                FlashProxy.Call("StartAuthentication2", _pushFmsUrl, Channel.Username, Channel.Password, 3);
                Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            }
            catch (Exception ex)
            {
                XSplit.ControlLibrary.Utils.WriteToDebugView(string.Format("Failed authenticating: {0}", ex));
                waiting = false;
            }
            // Sleeps 10 ms and pumps messages so the movie's callback can run on this thread. The
            // loop ends when the callback clears waiting or when 15 seconds have passed since
            // beginDT.
            while (waiting)
            {
                System.Threading.Thread.Sleep(10);
                Application.DoEvents();

                var dT = DateTime.UtcNow.Subtract(beginDT);
                if (dT.TotalSeconds >= 15)
                {
                    waiting = false;
                }
            }
            Cursor.Current = Cursors.Default;

            rtmpUrl = _rtmpUrl;
            // The stream name comes from the channel, not the movie; success needs both values
            // non-empty.
            streamName = Channel.StreamName;

            return !string.IsNullOrEmpty(rtmpUrl) && !string.IsNullOrEmpty(streamName);
        }

        /// <summary>
        /// Names are lowercased, so "setRtmp" and "SETRTMP" both match. Every call returns null to
        /// the movie.
        /// </summary>
        private object _flashProxy_ExternalInterfaceCall(object sender, Flash.External.ExternalInterfaceCallEventArgs e)
        {
            var functionCall = e.FunctionCall;
            var functionName = functionCall.FunctionName.ToLower();

            var args = functionCall.Arguments;
            Trace.Write(functionName);
            switch (functionName)
            {
                case "setrtmp":
                    if (args != null && args.Length > 0)
                    {
                        var url = (string)args[0];
                        XSplit.ControlLibrary.Utils.WriteToDebugView(":" + url);
                        // The order of checks matters: a reply containing "retrying" keeps waiting
                        // and is never taken as the result, and one containing "error" ends the
                        // wait with _rtmpUrl still null.
                        if (url.Contains("retrying"))
                        {
                            //let it try to connect for the duration of the timeout...
                        }
                        else if (url.Contains("error"))
                        {
                            // flash is finished, but there is a failure somewhere...
                            waiting = false;
                        }
                        else
                        {
                            // An empty reply or the text "null" in any case becomes a null result.
                            _rtmpUrl = (!string.IsNullOrEmpty(url) && !url.Equals("null", StringComparison.OrdinalIgnoreCase)) ? url : null;
                            waiting = false;
                        }
                    }
                    break;
                case "debug":
                    if (args != null && args.Length > 0)
                    {
                        XSplit.ControlLibrary.Utils.WriteToDebugView("auth: " + DateTime.UtcNow);
                        XSplit.ControlLibrary.Utils.WriteToDebugView(args[0].ToString());
                    }
                    break;
            }

            return null;
        }

        #endregion

        /// <summary>Load resources</summary>
        protected override void LoadResourceManagers()
        {
            base.LoadResourceManagers();
            var resourceName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            // Resources are read from files named after the assembly in the host's localization
            // folder and added to ResMgrs next to the base managers.
            _resourceManager = ResourceManager.CreateFileBasedResourceManager(resourceName, Host.LocalizationPath, null);
            ResMgrs.Add(_resourceManager);
        }

        #region Custom Channel/Stream Functionality
        /// <summary>
        /// The name has the form "ServiceName - user - stream", e.g. user "joe" and stream "live1"
        /// give "CalvaLin - joe - live1". When user and stream are both "joe", it collapses to
        /// "CalvaLin - joe". An empty stream box falls back to Channel.StreamChannel.
        /// </summary>
        protected override string ChannelNameOverride
        {
            get
            {
                var str = !string.IsNullOrEmpty(txtStreamName.Text.Trim()) ? txtStreamName.Text.Trim() : Channel.StreamChannel;
                return string.Format("{0} - {1}", ServiceName, string.Equals(Channel.Username, str) ? str : string.Format("{0} - {1}", Channel.Username, str));
            }
        }

        protected override void OnAfterSave()
        {
            base.OnAfterSave();
            // Stream fields are set first so ChannelNameOverride and the display name below see
            // the saved stream name.
            Channel.StreamChannel = Channel.StreamName = txtStreamName.Text.Trim();
            Channel.Name = ChannelNameOverride;
            Channel.DisplayName = string.Format("{0} - {1}", MenuName, string.Equals(Channel.Username, Channel.StreamChannel) ? Channel.StreamChannel : string.Format("{0} - {1}", Channel.Username, Channel.StreamChannel));
        }

        protected override bool OnBeforeValidate()
        {
            var rtn = true;
            // Fields are trimmed and copied into _oAuth and the base form's txtUsername and
            // txtPassword before any check, so the base validation sees the same values.
            _pushFmsUrl = txtRtmpUrl.Text.Trim();
            txtStreamName.Text = txtStreamName.Text.Trim();
            username.Text = username.Text.Trim();
            password.Text = password.Text.Trim();
            _oAuth.Username = txtUsername.Text = username.Text;
            _oAuth.Password = txtPassword.Text = password.Text;
            _oAuth.StreamChannel = Channel.StreamChannel = Channel.StreamName = txtStreamName.Text;

            var bindingSource1 = new BindingSource();
            bindingSource1.DataSource = _oAuth.GetChannels();

            // Clearing DataSource first drops the old binding before the list is rebuilt from
            // _oAuth.GetChannels, which shows Key and selects by Value.
            cboStreamChannel.DataSource = null;
            cboStreamChannel.BeginUpdate();
            cboStreamChannel.DisplayMember = "Key";
            cboStreamChannel.ValueMember = "Value";
            cboStreamChannel.DataSource = bindingSource1;
            cboStreamChannel.EndUpdate();

            cboStreamChannel.SelectedValue = cboStreamChannel.Text = txtStreamName.Text;

            // Because of &&, the base validation only runs when SetExtraProps succeeded. The chain
            // below only runs when both passed; the first failing check shows a message and
            // focuses its field.
            rtn = SetExtraProps() && base.OnBeforeValidate();
            if (rtn)
            {
                if (string.IsNullOrEmpty(_pushFmsUrl))
                {
                    frmMessageBox.Show(this, GetLocalizedText("RtmpUrlIsEmpty"), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    txtRtmpUrl.Focus();
                    rtn = false;
                }
                else if (!Regex.IsMatch(_pushFmsUrl, @"^(rtmp[ts]?)://[-A-Z0-9+&@#/%?=~_|$!:,.;]*[A-Z0-9+&@#/%=~_|$]", RegexOptions.IgnoreCase))
                {
                    frmMessageBox.Show(this, GetLocalizedText("RtmpUrlIsInvalid"), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    txtRtmpUrl.Focus();
                    rtn = false;
                }
                else if (username.Text.Length == 0)
                {
                    frmMessageBox.Show(this, GetLocalizedText("UsernameIsEmpty"), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    username.Focus();
                    rtn = false;
                }
                else if (password.Text.Length == 0)
                {
                    frmMessageBox.Show(this, GetLocalizedText("PasswordIsEmpty"), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    password.Focus();
                    rtn = false;
                }
                else if (txtStreamName.Text.Length == 0)
                {
                    frmMessageBox.Show(this, GetLocalizedText("StreamNameIsEmpty"), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    txtStreamName.Focus();
                    rtn = false;
                }
                // Runs whenever the checks above were reached, independent of the else-if chain,
                // and returns false directly.
                if (Regex.IsMatch(txtStreamName.Text, string.Format("[{0}]", sInvalidStreamNameChars)))
                {
                    frmMessageBox.Show(this, GetLocalizedText("InvalidCharactersInStreamName"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    txtStreamName.Focus();
                    return false;
                }
            }

            return rtn;
        }

        protected override bool UseKbitAudioRate
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Kept so OnAfterInitFields can reach the encoding dialog's buffer fields.
        /// </summary>
        VideoEncodingConfig custVec;
        protected override void OnVideoEncodingConfigBeforeShowDialog(VideoEncodingConfig vec)
        {
            base.OnVideoEncodingConfigBeforeShowDialog(vec);

            vec.AfterInitFields = OnAfterInitFields;

            custVec = vec;
        }
        void OnAfterInitFields(bool reset)
        {
            if (reset)
            {
                //sync buffer fields
                custVec.numBuffer.Value = custVec.numBuffer2.Value = numMaxBitrate2.Value * MaxBitrateToBufferSizeMultiplier;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The image and StreamAuth are cleared, and the Flash control is detached from its
            // parent, before the base form disposes.
            pictureBox1.Image = null;
            StreamAuth = null;
            if (disposing && (components != null)) components.Dispose();
            if (swfAuth != null)
                swfAuth.Parent = null;
            base.Dispose(disposing);
        }
        #endregion
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalvaLinProps));
            this.swfAuth = new AxShockwaveFlashObjects.AxShockwaveFlash();
            this.usernameLabel = new System.Windows.Forms.Label();
            this.username = new XSplit.ControlLibrary.BorderlessTextField();
            this.password = new XSplit.ControlLibrary.BorderlessTextField();
            this.passwordLabel = new System.Windows.Forms.Label();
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
            ((System.ComponentModel.ISupportInitialize)(this.swfAuth)).BeginInit();
            this.SuspendLayout();
            // 
            // grpChannelCustom
            // 
            this.grpChannelCustom.Controls.Add(this.pnlBwTest);
            this.grpChannelCustom.Controls.Add(this.lblLivePassword);
            this.grpChannelCustom.Controls.Add(this.username);
            this.grpChannelCustom.Controls.Add(this.password);
            this.grpChannelCustom.Controls.Add(this.lblLiveUsername);
            this.grpChannelCustom.Location = new System.Drawing.Point(95, 18);
            this.grpChannelCustom.Margin = new System.Windows.Forms.Padding(5);
            this.grpChannelCustom.Padding = new System.Windows.Forms.Padding(5);
            this.grpChannelCustom.Size = new System.Drawing.Size(693, 142);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblChannelCustom, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblName, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblLiveUsername, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.password, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.username, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.txtName, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.txtRtmpUrl, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.txtStreamName, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblRtmpUrl, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblLink, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.txtDescription, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.txtLink, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblDescription, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblStreamName, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblFlashUserAgent2, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.cboFlashUserAgent2, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.lblLivePassword, 0);
            this.grpChannelCustom.Controls.SetChildIndex(this.pnlBwTest, 0);
            // 
            // txtName
            // 
            this.txtName.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtName.Size = new System.Drawing.Size(580, 25);
            this.txtName.Visible = false;
            // 
            // cboFlashUserAgent2
            // 
            this.cboFlashUserAgent2.Size = new System.Drawing.Size(376, 24);
            // 
            // lblStreamName
            // 
            this.lblStreamName.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblStreamName.Size = new System.Drawing.Size(112, 25);
            // 
            // lblName
            // 
            this.lblName.Visible = false;
            // 
            // lblDescription
            // 
            this.lblDescription.Location = new System.Drawing.Point(581, 231);
            this.lblDescription.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblDescription.TabIndex = 10;
            // 
            // txtLink
            // 
            this.txtLink.Location = new System.Drawing.Point(691, 324);
            this.txtLink.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtLink.Size = new System.Drawing.Size(783, 25);
            this.txtLink.TabIndex = 13;
            // 
            // txtDescription
            // 
            this.txtDescription.Location = new System.Drawing.Point(691, 228);
            this.txtDescription.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtDescription.Size = new System.Drawing.Size(783, 25);
            this.txtDescription.TabIndex = 11;
            // 
            // lblLink
            // 
            this.lblLink.Location = new System.Drawing.Point(581, 327);
            this.lblLink.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblLink.TabIndex = 12;
            // 
            // lblRtmpUrl
            // 
            this.lblRtmpUrl.Location = new System.Drawing.Point(7, 25);
            this.lblRtmpUrl.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblRtmpUrl.Size = new System.Drawing.Size(112, 25);
            this.lblRtmpUrl.TabIndex = 0;
            this.lblRtmpUrl.Text = "Push FMS URL:";
            // 
            // txtStreamName
            // 
            this.txtStreamName.Location = new System.Drawing.Point(119, 110);
            this.txtStreamName.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtStreamName.Size = new System.Drawing.Size(444, 25);
            // 
            // txtRtmpUrl
            // 
            this.txtRtmpUrl.Location = new System.Drawing.Point(119, 25);
            this.txtRtmpUrl.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtRtmpUrl.Size = new System.Drawing.Size(568, 25);
            this.txtRtmpUrl.TabIndex = 1;
            // 
            // lblIngest
            // 
            this.lblIngest.Location = new System.Drawing.Point(560, 204);
            this.lblIngest.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblIngest.Visible = false;
            // 
            // cboIngest
            // 
            this.cboIngest.Location = new System.Drawing.Point(669, 201);
            this.cboIngest.Margin = new System.Windows.Forms.Padding(5);
            this.cboIngest.Size = new System.Drawing.Size(704, 24);
            this.cboIngest.Visible = false;
            // 
            // chkRecordStream
            // 
            this.chkRecordStream.Location = new System.Drawing.Point(95, 389);
            this.chkRecordStream.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(683, 477);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.btnCancel.TabIndex = 11;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(575, 477);
            this.btnOK.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.btnOK.TabIndex = 10;
            // 
            // lblStreamChannel
            // 
            this.lblStreamChannel.Location = new System.Drawing.Point(560, 171);
            this.lblStreamChannel.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblStreamChannel.Visible = false;
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new System.Drawing.Point(131, 55);
            this.txtUsername.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtUsername.Size = new System.Drawing.Size(709, 25);
            this.txtUsername.TabIndex = 3;
            // 
            // lblLiveUsername
            // 
            this.lblLiveUsername.Location = new System.Drawing.Point(7, 53);
            this.lblLiveUsername.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblLiveUsername.Size = new System.Drawing.Size(112, 25);
            this.lblLiveUsername.TabIndex = 2;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(129, 87);
            this.txtPassword.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.txtPassword.Size = new System.Drawing.Size(695, 25);
            this.txtPassword.TabIndex = 5;
            // 
            // lblLivePassword
            // 
            this.lblLivePassword.Location = new System.Drawing.Point(7, 81);
            this.lblLivePassword.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblLivePassword.Size = new System.Drawing.Size(112, 25);
            this.lblLivePassword.TabIndex = 4;
            // 
            // cboStreamChannel
            // 
            this.cboStreamChannel.Location = new System.Drawing.Point(669, 167);
            this.cboStreamChannel.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.cboStreamChannel.Size = new System.Drawing.Size(704, 24);
            this.cboStreamChannel.Visible = false;
            // 
            // grpVideoEncoding
            // 
            this.grpVideoEncoding.Location = new System.Drawing.Point(95, 167);
            this.grpVideoEncoding.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpVideoEncoding.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // grpAudioEncoding
            // 
            this.grpAudioEncoding.Location = new System.Drawing.Point(95, 262);
            this.grpAudioEncoding.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpAudioEncoding.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::CalvaLin.Properties.Resources.calvalin_logo2_vertical_transparent_white;
            this.pictureBox1.Location = new System.Drawing.Point(8, 15);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(5);
            this.pictureBox1.Size = new System.Drawing.Size(80, 318);
            // 
            // lnkSignUpHere
            // 
            this.lnkSignUpHere.Location = new System.Drawing.Point(95, 444);
            this.lnkSignUpHere.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.lnkSignUpHere.Tag = "https://signup.example/register";
            // 
            // pnlBwTest
            // 
            this.pnlBwTest.Location = new System.Drawing.Point(565, 110);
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
            this.pnlMainBorder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlMainBorder.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.pnlMainBorder.Size = new System.Drawing.Size(700, 369);
            // 
            // numMaxBitrate
            // 
            this.numMaxBitrate.Margin = new System.Windows.Forms.Padding(5);
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(637, 389);
            this.lblVersion.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            // 
            // numMaxBitrate2
            // 
            this.numMaxBitrate2.Margin = new System.Windows.Forms.Padding(5);
            // 
            // flpStreamDelay
            // 
            this.flpStreamDelay.Location = new System.Drawing.Point(91, 412);
            this.flpStreamDelay.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // grpNetworkConnection
            // 
            this.grpNetworkConnection.Location = new System.Drawing.Point(95, 322);
            this.grpNetworkConnection.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.grpNetworkConnection.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // cboAdapter
            // 
            this.cboAdapter.Size = new System.Drawing.Size(599, 24);
            // 
            // btnDeleteChannel
            // 
            this.btnDeleteChannel.Location = new System.Drawing.Point(93, 477);
            this.btnDeleteChannel.TabIndex = 9;
            // 
            // swfAuth
            // 
            this.swfAuth.Enabled = true;
            this.swfAuth.Location = new System.Drawing.Point(12, 254);
            this.swfAuth.Margin = new System.Windows.Forms.Padding(4);
            this.swfAuth.Name = "swfAuth";
            this.swfAuth.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("swfAuth.OcxState")));
            this.swfAuth.Size = new System.Drawing.Size(94, 29);
            this.swfAuth.TabIndex = 51;
            this.swfAuth.Visible = false;
            // 
            // usernameLabel
            // 
            this.usernameLabel.AutoSize = true;
            this.usernameLabel.Location = new System.Drawing.Point(7, 47);
            this.usernameLabel.Name = "usernameLabel";
            this.usernameLabel.Size = new System.Drawing.Size(58, 13);
            this.usernameLabel.TabIndex = 2;
            this.usernameLabel.Text = "Username:";
            // 
            // username
            // 
            this.username.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.username.BackColor = System.Drawing.SystemColors.Window;
            this.username.Location = new System.Drawing.Point(119, 53);
            this.username.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.username.Name = "username";
            this.username.PasswordChar = '\0';
            this.username.ReadOnly = false;
            this.username.Size = new System.Drawing.Size(568, 25);
            this.username.TabIndex = 3;
            // 
            // password
            // 
            this.password.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.password.BackColor = System.Drawing.SystemColors.Window;
            this.password.Location = new System.Drawing.Point(119, 81);
            this.password.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.password.Name = "password";
            this.password.PasswordChar = '*';
            this.password.ReadOnly = false;
            this.password.Size = new System.Drawing.Size(568, 25);
            this.password.TabIndex = 5;
            // 
            // passwordLabel
            // 
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new System.Drawing.Point(7, 73);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new System.Drawing.Size(56, 13);
            this.passwordLabel.TabIndex = 4;
            this.passwordLabel.Text = "Password:";
            // 
            // CalvaLinProps
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.ClientSize = new System.Drawing.Size(799, 523);
            this.Controls.Add(this.swfAuth);
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.Name = "Props";
            this.SelectFlashUserAgent = false;
            this.SignUpLinkUrl = "https://signup.example/register";
            this.Text = "CalvaLin Properties";
            this.Controls.SetChildIndex(this.btnDeleteChannel, 0);
            this.Controls.SetChildIndex(this.pnlMainBorder, 0);
            this.Controls.SetChildIndex(this.grpNetworkConnection, 0);
            this.Controls.SetChildIndex(this.swfAuth, 0);
            this.Controls.SetChildIndex(this.flpStreamDelay, 0);
            this.Controls.SetChildIndex(this.lblVersion, 0);
            this.Controls.SetChildIndex(this.grpChannelCustom, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.chkRecordStream, 0);
            this.Controls.SetChildIndex(this.grpAudioEncoding, 0);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.Controls.SetChildIndex(this.grpChannel, 0);
            this.Controls.SetChildIndex(this.lnkSignUpHere, 0);
            this.Controls.SetChildIndex(this.grpVideoEncoding, 0);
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
            ((System.ComponentModel.ISupportInitialize)(this.swfAuth)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
