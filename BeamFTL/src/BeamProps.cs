/*
 * Settings form for one streaming service, built on a shared channel-properties base form whose
 * virtual hooks it overrides. Loading runs SetChannelToUi: it restores the saved authorization,
 * checks port 443, fills the ingest list and builds the encoder parameter text in
 * GetCodecSettings. Validation and Save push that text and the chosen ingest server back into
 * Channel. OnAfterFixChannelSettings and OnBeforeTestBandwidth2 force the useFtl config and the
 * libopus audio codec. The bandwidth test runs on a snapshot of Channel that OnAfterTestBandwidth2
 * restores. The programmaticChange flag is true from OnLoad until OnShown and changes how the port
 * check runs.
 * Shared with Beam, which compiles it with the symbol BEAM (namespace Beam, its own service
 * id and names): there the FTL box is the user's and switches the channel between FTL and RTMP.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
#if BEAM
using Beam.ApiBase;
#else
using BeamFTL.ApiBase;
#endif
using BriviRa.StreamingSdk;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;
using XSplit.ControlLibrary;
using XSplit.ControlLibrary.Extensions;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;
using Xml = BriviRa.Quamelix.AddinFramework.Xml;

#if BEAM
namespace Beam
#else
namespace BeamFTL
#endif
{
    public class BeamProps : ChannelPropsForm1
    {
#if BEAM
        public static string ServiceName = "Beam";
#else
        public static string ServiceName = "BeamFTL";
#endif
        public static readonly string ServiceNameForLicenseCheck = "Beam";
#if BEAM
        public static readonly string MenuName = "Beam";
        public static Bitmap ServiceIcon = global::Beam.Properties.Resources.menu_icon;
#else
        public static readonly string MenuName = "Beam FTL";
        public static Bitmap ServiceIcon = global::BeamFTL.Properties.Resources.menu_icon;
#endif

        public override Guid _serviceId
        {
#if BEAM
            get { return new Guid("d268f6f0-524d-4ae9-8aed-e219518321d7"); }
#else
            get { return new Guid("79c0ec5a-f764-4cbf-9841-e9e5910afcec"); }
#endif
        }

        /// <summary>
        /// Same object is stored in the base StreamAuth in the constructor, so base code and this
        /// class share one authorization state.
        /// </summary>
        internal BeamAuth oauth;
        internal BeamChannel ActiveChannel;

        private const string AVerMediaHwEncoderKey = "libh264aver";

        /// <summary>
        /// Set to true in the constructor; while false, codec selection changes leave the preset
        /// and the text box untouched.
        /// </summary>
        private bool useCustomCodecCommands;

        protected override string CustomExtraParamsDataKey
        {
            // use a special key instead so we can have a different list of custom extra params for Beam only
            get { return base.CustomExtraParamsDataKey + "_exp"; }
        }

        private static bool? disableAVMH264;

        private static bool DisableAVMH264
        {
            get { return disableAVMH264 ?? (disableAVMH264 = StaticClass.CheckConfig("DISABLEAVMH264FORDM", "disableavmh264fordm", true)).Value; }
        }

        protected override bool UseKbitAudioRate
        {
            get { return true; }
        }

        /// <summary>
        /// Localized text that also acts as a marker: Save compares the ingest combo text with it
        /// to decide that no fixed server was chosen.
        /// </summary>
        internal string AutoIngestLabel
        {
            get { return GetLocalizedText("AutoRTMPServer"); }
        }

        #region Constructor

        /// <summary>
        /// Hides the FTL, record and delay controls, then moves the sign-up link and delay panel up
        /// by the gap they leave and shrinks the form by the same amount.
        /// </summary>
        public BeamProps()
        {
            useCustomCodecCommands = true;

            // Initialization code
            components = null;
            InitializeComponent();
            if (DesignMode) return;
#if BEAM
            // The FTL box, recording and delay stay where the user sees them; this add-in is no
            // experiment.
            lblExperimental.Visible = false;
#else
            chkFtl.Visible = chkRecordStream.Visible = flpStreamDelay.Visible = false;
            var delta = lnkSignUpHere.Top - chkFtl.Top;
            flpStreamDelay.Top -= delta;
            lnkSignUpHere.Top -= delta;
            chkRecordStream.Top = lnkSignUpHere.Top;
            Height -= delta;
#endif
            Invalidate();

            _serviceName = ServiceName;
            Api.ShowDebugMessages = true;

            SetPluginDefaults();

            // Base username handlers are removed below because the username now comes from the
            // authorization flow and the text box is read-only.
            if (!DesignMode) StreamAuth = oauth = new BeamAuth(this);

            // revert the username events
            txtUsername.Validated -= txtUsername_Validated;
            txtUsername.TextChanged -= txtUsername_TextChanged;

            SetDefaultButtonBehavior(lblAuthorize);
            // The label is styled and wired like a button; its click toggles authorization.
            lblAuthorize.Click += btnGetAuth2_Click;
        }

        private void SetPluginDefaults()
        {
            cboIngest.Visible = false;
#if !BEAM
            chkFtl.Checked = true;
#endif
        }

        /// <summary>
        /// Switches an owner-drawn preset combo back to normal drawing and detaches its handlers
        /// before disabling it, so the owner-draw code no longer runs for it.
        /// </summary>
        private void DisableComboBox(ComboBox comboBox)
        {
            comboBox.DrawMode = DrawMode.Normal;
            comboBox.DrawItem -= PresetComboBox_DrawItem;
            comboBox.DropDownClosed -= PresetComboBox_DropDownClosed;
            comboBox.Enabled = false;
        }

        public BeamProps(ChannelPropsArgs args)
            : this()
        {
            // Stays false when no args are given or the host property does not parse, leaving the
            // setup wizard enabled.
            var isStreaming = false;

            if (args != null)
            {
                Host = args.AddinHost;
                Channel = args.Channel;

                devDebug = args.GetIntegerProperty("devDebug") == 1;
                pvDebug = args.GetIntegerProperty("pvDebug") == 1;

                Boolean.TryParse(Host.GetProperty("isstreaming"), out isStreaming);
            }

            btnSetupWizard.Enabled = !isStreaming;
        }

        #endregion


        #region UI Custom Methods

        internal void CustomFixChannelSettings(Channel channel)
        {
            if (channel == null) return;
            if (channel.IsPreInstalled)
            {
                channel.CopyFrom2(ChannelDefaults2);
            }
            FixBufferSize(channel);
        }

        /// <summary>
        /// Ensures BufferSize is at least MaxBitrateToBufferSizeMultiplier times MaxBitrate, both
        /// read as numbers after dropping "k". Example: if the multiplier were 2, MaxBitrate
        /// "3000k" and BufferSize "4000k" give a minimum of 6000, so BufferSize becomes "6000k". A
        /// value that fails to parse counts as 0.
        /// </summary>
        private void FixBufferSize(Channel channel)
        {
            decimal maxBps;
            decimal.TryParse(channel.MaxBitrate.Replace("k", ""), out maxBps);
            decimal minBufferSize = MaxBitrateToBufferSizeMultiplier * maxBps;

            decimal bufferSize;
            decimal.TryParse(channel.BufferSize.Replace("k", ""), out bufferSize);
            if (bufferSize < minBufferSize)
            {
                channel.BufferSize = minBufferSize.ToString("0k");
            }
        }
        #endregion

        #region UI Event Handlers

        protected override void OnLoad(EventArgs e)
        {
            // Stays true until OnShown, so SetChannelToUi, which runs during loading, defers its
            // port check.
            programmaticChange = true;
            base.OnLoad(e);

            // Audio codec is forced elsewhere, so its picker is locked.
            DisableComboBox(cboAudioCodec);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            programmaticChange = false;
        }

        protected override void SetChannelToUi()
        {
            // The loading overlay covers the form for the whole method and is removed by Dispose
            // on every exit, including the early returns.
            using (var l = new LoadingPanel(this))
            {
                if (string.IsNullOrEmpty(oauth.Username))
                {
                    oauth.Username = Channel.Username;
                }

                oauth.LoadTokenCredentials();

                try
                {
                    // While the form is still loading, the port check is queued on the message
                    // loop so the form can finish appearing. Later calls run it at once and stop
                    // if it fails, though the finally block below still runs.
                    if (programmaticChange) BeginInvoke((MethodInvoker) (() => CheckPort443(true)));
                    else if (!CheckPort443(true)) return;

                    base.SetChannelToUi();
                    RefreshIngestList();
                }
                catch (ApiException ex)
                {
                    // An API failure drops the stored authorization so the UI falls back to the
                    // signed-out state.
                    oauth.Deauthorize();
                    ShowError(ex.Message);
                    return;
                }
                finally
                {
                    // The codec picker is only useful when there is more than one entry.
                    cboCodec.Enabled = cboCodec.Items.Count > 1;
                    if (isAdding) _preset = GetCodecSettings(Channel);
                    // Saved custom codec commands win only when the channel's video codec starts
                    // with vCodecKey. An empty preset or "Not set" means the text is regenerated
                    // from the channel.
                    if (!string.IsNullOrEmpty(Channel.CodecCommandsCustom) &&
                        Channel.VCodec.StartsWith(vCodecKey, StringComparison.InvariantCultureIgnoreCase))
                        _preset = Channel.CodecCommandsCustom;
                    if (!string.IsNullOrEmpty(_preset) && !_preset.Equals("Not set", StringComparison.InvariantCultureIgnoreCase))
                        txtCodecSettings.Text = _preset;
                    else
                        txtCodecSettings.Text = GetCodecSettings(Channel);
                    RefreshUIAuthorizedState();

                }

                // Without a stream channel the ingest selection is left at the value
                // RefreshIngestList set.
                if (string.IsNullOrEmpty(Channel.StreamChannel))
                {
                    return;
                }

                if (!string.IsNullOrEmpty(Channel.PreferredRtmpUrl))
                {
                    cboIngestWithPing.SelectedValue = Channel.PreferredRtmpUrl;
                }
                else
                {
                    cboIngestWithPing.SelectedValue = AutoIngestLabel;
                }
            }
        }

        /// <summary>
        /// Builds the video encoder parameter string on a clone, so the passed channel is not
        /// changed. The clone is forced to vCodecKey and the current keyint and CBR mode,
        /// serialized to XML, and the video codec attribute is parsed into parameters. The
        /// frame-rate keys for the active encoder family are then set, and the parameters are
        /// rejoined with "&amp;" in encoder-specific key order.
        /// </summary>
        private string GetCodecSettings(Channel channel)
        {
            Channel clone = channel.Clone();
            // no hw preset support
            clone.VCodec = vCodecKey;
            string backupPreset = clone.Preset;
            clone.Preset = "";
            // Keeps the old preset in X264Presets when that list is empty, since Preset itself is
            // cleared.
            if (clone.X264Presets == null || clone.X264Presets.Length == 0) clone.X264Presets = new[] {backupPreset};
            clone.KeyInt = _keyint;
            clone.CBR = _cbrmode;

            decimal framerateDecimal;

            // Frame time is in units of 1/10,000,000 second. Example: a host frame rate of 30
            // gives 10000000/30 = 333333.33, rounded to 333333.
            if (string.IsNullOrEmpty(clone.Frametime))
            {
                var framerateString = Host.GetProperty("framerate");
                framerateDecimal = Convert.ToDecimal(framerateString);

                var frameTimeInt = (int) Math.Round(10000000M/framerateDecimal);

                clone.Frametime = clone.Framerate = frameTimeInt.ToString(NumberFormatInfo.InvariantInfo);

            }
            else
            {
                var frameTimeInt = Convert.ToInt32(clone.Frametime);
                // Reverse direction: Frametime "333333" gives 10000000/333333 = 30.00 frames per
                // second, used by the VCE2 branch.
                framerateDecimal = Math.Round(10000000M/frameTimeInt, 2);

                // Framerate is given the same frame-time string as Frametime.
                clone.Frametime = clone.Framerate = frameTimeInt.ToString(NumberFormatInfo.InvariantInfo);

            }

            // The GOP length in seconds is passed only when a keyint is set and is not the
            // default; otherwise an empty value is written.
            if (isHw && Utils.IsGopSupported)
                clone.SetRtmpConfig("gopsec",
                                    !(string.IsNullOrEmpty(_keyint) || IsDefaultKeyInt)
                                        ? _keyint.ToString()
                                        : "");

            var videocodecXmlString = clone.ToXml();
            var xmldoc = new XmlDocument();
            try
            {
                xmldoc.LoadXml(videocodecXmlString);
            }
            catch
            {
                // A null document leaves xmlparameters null, and the parser then starts from no
                // parameters.
                xmldoc = null;
            }

            string xmlparameters = null;

            if (xmldoc != null)
            {
                xmlparameters = Xml.GetXmlValueDef(
                    xmldoc.SelectSingleNode("/channel/configuration/video"),
                    "codec",
                    "");
            }

            string encoder = null;
            var vcparams = Utils.ParseEncoderParams(xmlparameters, ref encoder);

            if (isHw)
            {
                // Hardware encoders get the rate as a fraction, e.g. "10000000/333333", and the
                // ex:name entry is dropped.
                if (vcparams.ContainsKey("ex:name")) vcparams.Remove("ex:name");
                vcparams["ex:fps"] = "10000000/" + clone.Frametime;
            }
            else if (isQS2)
            {
                vcparams["ex:fps"] = "10000000/" + clone.Frametime;
                vcparams["ex:inmemory"] = "1";
            }
            else if (isVCE2)
            {
                // The encoder name picks which key holds the frame rate; that key takes the
                // decimal rate, e.g. "30", instead of a fraction.
                var isHEVCForVCE = Regex.IsMatch(encoder, @"libh264vce2ext");
                var fpskeyword =
                    $"ex:{(isHEVCForVCE ? "FrameRate" : "encRateControlFrameRateNumerator")}";

                vcparams[fpskeyword] =
                    (framerateDecimal).ToString(NumberFormatInfo.InvariantInfo);

            }
            else if (isNV2)
            {
                vcparams["ex:fps"] = "10000000/" + clone.Frametime;
            }
            else
            {
                // The software path also sets ex:filler to "0".
                vcparams["ex:fps"] = "10000000/" + clone.Frametime;
                vcparams["ex:filler"] = "0";
            }

            xmlparameters = vcparams.ToStringSortedParams("&", ":", Utils.GetSortedEncoderParamKeys(vcparams, encoder));

            // A leading "&" is added only to a non-empty result, so an empty parameter set yields
            // "".
            return xmlparameters.Length > 0 ? "&" + xmlparameters : xmlparameters;
        }

        protected override void OnAfterFixChannelSettings(bool isEditing)
        {
            base.OnAfterFixChannelSettings(isEditing);
#if BEAM
            // The box shows the channel's choice; its handler sets the channel up for it.
            chkFtl.Checked = Channel.GetRtmpConfig("useFtl") == "1";
#endif

            // While AllowFtl is true (always in BeamFTL, the FTL box in Beam), the fixed channel
            // gets useFtl=1 and libopus audio after the base adjustments.
            if (AllowFtl)
            {
                Channel.SetRtmpConfig("useFtl", "1");
                Channel.ACodec = "libopus";
            }
        }

        internal void ShowError(string message)
        {
            ShowError(this, message, Text);
        }

        internal void ShowError(IWin32Window owner, string message, string title)
        {
            frmMessageBox.Show(
                owner,
                message,
                title,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning
                );
        }
#if BEAM

        internal DialogResult ShowError(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, string buttonTexts, MessageBoxIcon icon, DialogResult defaultResult)
        {
            return frmMessageBox.Show(owner, text, caption, buttons, buttonTexts, icon, defaultResult);
        }
#endif

        internal void ShowErrorForResponse(Response obj, string defaultMessage)
        {
            string errorMessage = GetErrorForResponse(obj, defaultMessage);
            Utility.WriteToDebugView(errorMessage);
            ShowError(errorMessage);
        }

        internal static string GetErrorForResponse(Response obj, string defaultMessage)
        {
            return ResponseHelper.GetErrorMessageOrDefault(obj, defaultMessage);
        }

        /// <summary>
        /// The password field is set to "0" before base validation so that an empty field does not
        /// fail it.
        /// </summary>
        protected override Boolean OnBeforeValidate()
        {
            // First, always set backup key as 0 because Beam doesn't have backup keys
            txtPassword.Text = @"0";

            // force custom tune
            _preset = "";

            Boolean ok = base.OnBeforeValidate();

            // select a stream channel
            if (!oauth.CheckAuthorizationState())
            {
                ok = false;
            }
            else if (cboStreamChannel.Text.Length == 0)
            {
                frmMessageBox.Show(
                this,
                string.Format(GetLocalizedText("StreamChannelIsEmpty"), _serviceName),
                Text,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
                cboStreamChannel.Focus();
                ok = false;
            }

            // The port check runs only when every earlier check passed.
            return ok && CheckPort443(true);
        }

        protected override void Save()
        {
            // ensure the final command is used in the Save operation
            // The text box content is stored on the channel, and under the codec picker's current
            // index when it has one, before base.Save reads them.
            int selectionIndex = cboCodec.SelectedIndex;
            Channel.CodecCommandsCustom = txtCodecSettings.Text;
            if (selectionIndex >= 0 && selectionIndex < _customPreset.Length) _customPreset[selectionIndex] = Channel.CodecCommandsCustom;

            // The host frame rate is read just before base.Save.
            _framerate = Host.GetProperty("framerate");

            // save the base properties first before anything else so the Channel settings to be saved will be complete
            base.Save();

            // don't save if direct access to controls on parent form
            if (Channel != null)
            {
                Channel.Link = string.Format("{0}/{1}", Api.BaseUrl, UserName);
                SetChannelDisplayName(MenuName, Channel, true);

                // Set ingest / rtmp url
                var isAutoIngest = AutoIngestLabel.Equals(cboIngestWithPing.Text);
                // Auto ingest, or no selection, stores an empty URL on both properties; otherwise
                // the selected server URL goes to both.
                Channel.RtmpUrl =
                    Channel.PreferredRtmpUrl = !string.IsNullOrEmpty(cboIngestWithPing.SelectedValue) && !isAutoIngest
                                                   ? cboIngestWithPing.SelectedValue
                                                   : string.Empty;
            }

            oauth.SaveUserData();
        }

        // Separate event handler for the new button
        void btnGetAuth2_Click(object sender, EventArgs e)
        {
            // Toggling signs in or out; the username and password fields and the channel list are
            // then refreshed from the new state.
            oauth.ToggleAuthorization(this);

            // update properties username
            Channel.Username = oauth.Username;
            txtUsername.Text = oauth.Username ?? string.Empty;
            txtPassword.Text = oauth.Password ?? string.Empty;

            fetchChannels = true;

            oauth.LoadTokenCredentials();
            FetchChannels2();

            RefreshUIAuthorizedState();
        }

        /// <summary>
        /// Stream channel and ingest pickers are enabled only while a saved authorization exists;
        /// otherwise the username box shows a prompt instead of a name.
        /// </summary>
        private void RefreshUIAuthorizedState()
        {
            if (oauth.HasSavedAuthorization)
            {
                // hide custom login
                txtUsername.Text = oauth.Username;
                lblAuthorize.Text = GetLocalizedText("lblDeauthorize");

                cboStreamChannel.Enabled = true;
                cboIngestWithPing.Enabled = true;
            }
            else
            {
                // ready for new login
                txtUsername.Text = GetLocalizedText("lblClickAuthorize");
                lblAuthorize.Text = GetLocalizedText("btnAuthorize");

                cboStreamChannel.Enabled = false;
                cboIngestWithPing.Enabled = false;
            }
        }

        /// <summary>
        /// Copies the key/value pairs bound to the hidden cboIngest into the ping-enabled combo.
        /// ToDictionary throws if a key repeats. Pending pings are stopped before rebinding, and
        /// the selection is reset to the auto label.
        /// </summary>
        private void RefreshIngestList()
        {
            Dictionary<string, string> ingestData = (
                from pair in
                    new BindingSource { DataSource = cboIngest.DataSource }.List.OfType<KeyValuePair<string, string>>()
                select pair)
                .ToDictionary(pair => pair.Key, pair => pair.Value);

            cboIngestWithPing.killHiddenPings();
            cboIngestWithPing.BeginUpdate();
            cboIngestWithPing.DataSource = ingestData;
            cboIngestWithPing.EndUpdate();
            cboIngestWithPing.Text = AutoIngestLabel;
        }

        private void comboBoxPing1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Swallows every keystroke so the ingest value can only come from the list.
            e.Handled = true;
        }

        private void SetDefaultButtonBehavior(Control button)
        {
            button.BackgroundImage = BriviRa.Quamelix.AddinFramework.Properties.Resources.button_bg;
            button.MouseDown += lbl_MouseDown;
            button.Leave += lbl_Leave;
            button.MouseHover += lbl_MouseHover;
            button.MouseLeave += lbl_MouseLeave;
            button.MouseUp += lbl_MouseUp;
            button.Paint += lbl_Paint;
        }

        #endregion UI Event Handlers

        /// <summary>
        /// Internal wrapper that exposes the base port check to other classes in the assembly.
        /// </summary>
        internal bool CheckPort443Int(bool showPromptIfClosed)
        {
            return CheckPort443(showPromptIfClosed);
        }
        
        internal bool DevDebug => devDebug;

        private void chkFtl_CheckedChanged(object sender, EventArgs e)
        {
            // With AllowFtl true, stream delay and recording are disabled and unchecked, and audio
            // is set to libopus.
            chkStreamDelay.Enabled = chkRecordStream.Enabled = !AllowFtl;
            if (!chkRecordStream.Enabled) chkStreamDelay.Checked = chkRecordStream.Checked = false;
            cboAudioCodec.SelectedValue = AllowFtl ? "libopus" : "libw7aac";
#if BEAM
            // The channel follows the box: FTL with Opus, or RTMP with AAC and the defaults'
            // recording file type in place of the "ftl" an FTL start set.
            Channel.SetRtmpConfig("useFtl", AllowFtl ? "1" : "0");
            cboAudioCodec.SelectedIndex = cboAudioCodec.Items.IndexOf(Channel.ACodec = AllowFtl ? "libopus" : "libw7aac");
            if (!AllowFtl) Channel.RecordingFileType = ChannelDefaults2.RecordingFileType;
#endif
        }

        /// <summary>
        /// Follows AllowFtl; the value given to the setter goes to the base but does not change
        /// what the getter returns.
        /// </summary>
        public override bool OpusEnabled
        {
            get { return AllowFtl; }
            protected set { base.OpusEnabled = value; }
        }

#if BEAM
        internal bool AllowFtl => chkFtl.Checked;
#else
        internal static bool AllowFtl => true;
#endif

        /// <summary>
        /// Channel snapshot taken before the bandwidth test overrides; OnAfterTestBandwidth2
        /// restores it.
        /// </summary>
        private Channel channelPreBwBak;

        /// <summary>
        /// Reads the bitrate from the "b" entry of the codec text in bits per second and converts
        /// it to kbps with integer division. Example: b=2500000 gives 2500; b=199999 gives 199,
        /// which falls below the 200 software floor and stops the test. Hardware encoders need at
        /// least 300.
        /// </summary>
        protected override bool OnBeforeTestBandwidth2()
        {
            string encoder = null;
            if (AllowFtl)
            {
                //force settings
                string video = txtCodecSettings.Text;
                var d = Utils.ParseEncoderParams(video, ref encoder);

                if (!d.ContainsKey("b"))
                {
                    ShowError(GetLocalizedText("msgSpecifyBitrateParamForBwTest"));
                    txtCodecSettings.Focus();
                    return false;
                }

                int b;
                if (!Int32.TryParse(d["b"], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out b))
                {
                    ShowError(GetLocalizedText("msgSpecifyBitrateParamForBwTest"));
                    txtCodecSettings.Focus();
                    return false;
                }

                b = b / 1000;
                var minkbps = ((isHw) ? 300 : 200);
                if (b < minkbps)
                {
                    ShowError(string.Format(GetLocalizedText("msgMaxBitrateIsTooLow_" + cboMode.Text), minkbps));
                    txtCodecSettings.Focus();
                    return false;
                }

                Channel.MaxBitrate = b.ToString(NumberFormatInfo.InvariantInfo);
                // Snapshot is taken after MaxBitrate is set but before the FTL overrides, so the
                // restored channel keeps the new bitrate.
                channelPreBwBak = Channel.Clone();

                Channel.RecordingFileType = "ftl";
                Channel.ACodec = "libopus";
                Channel.SetRtmpConfig("useFtl", "1");
            }

            return base.OnBeforeTestBandwidth2();
        }

        protected override bool OnAfterTestBandwidth2()
        {
            // Nothing is restored when the test was started without a snapshot.
            if (channelPreBwBak != null) Channel = channelPreBwBak;
            return base.OnAfterTestBandwidth2();
        }

        private void btnResetVcodecSettings_Click(object sender, EventArgs e)
        {
            txtCodecSettings.Text = GetCodecSettings(ChannelDefaults2);
        }

        // on custom selection not presets
        private void cboCodec1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isDataBindingCodecList || !useCustomCodecCommands) return;

            // Switching codecs has no custom settings
            _preset = cboCodec1.SelectedIndex < 0 || cboCodec1.SelectedIndex == _customPreset.Length
                          ? ""
                          : _customPreset[cboCodec1.SelectedIndex];
            // presets that do not work when cli != api settings
            Channel.CodecCommandsCustom = string.IsNullOrEmpty(_preset) ||
                                          _preset.Equals("Not set", StringComparison.InvariantCultureIgnoreCase)
                                              ? ""
                                              : _preset;
            txtCodecSettings.Text = GetCodecSettings(Channel);
        }

        private Channel cdef;

        /// <summary>
        /// Base defaults are fetched once, with Preset cleared, and cached; setting the property
        /// updates both the cache and the base.
        /// </summary>
        protected override Channel ChannelDefaults2
        {
            get
            {
                if (cdef == null)
                {
                    cdef = base.ChannelDefaults2;
                    cdef.Preset = "";
                }
                return cdef;
            }
            set { base.ChannelDefaults2 = cdef = value; }
        }

        protected override void Dispose(Boolean disposing)
        {
            // Image is detached and the authorization reference cleared before the components are
            // disposed.
            pictureBox1.Image = null;
            StreamAuth = null;

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Designer

        protected System.Windows.Forms.Label lblAuthorize;
        protected System.Windows.Forms.Panel pnlAuthorize;
        private System.Windows.Forms.Label lblServer;
        private System.Windows.Forms.Button btnSetupWizard;
        protected System.Windows.Forms.CheckBox chkFtl;
        private System.Windows.Forms.Button btnResetVcodecSettings;
        private System.Windows.Forms.TextBox txtCodecSettings;
        private System.Windows.Forms.Label lblExperimental;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Overlay that fills its parent form with an animated image from construction until
        /// Dispose, meant for a using block around slow work.
        /// </summary>
        internal class LoadingPanel : IDisposable
        {
            private Form Parent;

            private PictureBox _loadingIndicator;

            private PictureBox LoadingIndicator
            {
                get
                {
                    // Created on first access with the parent's background color so it hides the
                    // form underneath.
                    return _loadingIndicator ??
                           (_loadingIndicator =
                            new PictureBox
                            {
                                BackColor = Parent.BackColor,
                                Image = BriviRa.Quamelix.AddinFramework.Properties.Resources.download,
                                SizeMode = PictureBoxSizeMode.CenterImage,
                                Dock = DockStyle.Fill
                            });
                }
            }

            public LoadingPanel(Form parent)
            {
                Parent = parent;
                Parent.SuspendLayout();
                Parent.Controls.Add(LoadingIndicator);
                Parent.ResumeLayout();
                ShowLoadingIndicator();
            }

            protected virtual void ShowLoadingIndicator()
            {
                LoadingIndicator.BringToFront();
                LoadingIndicator.Show();
            }
            protected virtual void HideLoadingIndicator()
            {
                LoadingIndicator.Hide();
            }

            /// <summary>
            /// Hides the image, detaches it, removes the box from the parent and disposes it; the
            /// instance cannot be shown again afterwards.
            /// </summary>
            public void Dispose()
            {
                HideLoadingIndicator();
                Parent.SuspendLayout();
                LoadingIndicator.Image = null;
                Parent.Controls.Remove(LoadingIndicator);
                Parent.ResumeLayout();
                LoadingIndicator.Dispose();
            }
        }


        /// <summary>
        /// Visible ingest picker that shows ping times; it is filled from the hidden cboIngest.
        /// </summary>
        private XSplit.ControlLibrary.ComboBoxPing cboIngestWithPing;

        /// <summary>
        /// Base encoding controls are collapsed to zero size at one shared point, so the codec
        /// settings text box and reset button take their place; the sign-up link, password and
        /// ingest label are also repositioned or hidden.
        /// </summary>
        private void InitializeComponent()
        {
            pnlAuthorize = new Panel();
            lblAuthorize = new Label();
            lblServer = new Label();
            cboIngestWithPing = new ComboBoxPing();
            btnSetupWizard = new System.Windows.Forms.Button();
            this.chkFtl = new System.Windows.Forms.CheckBox();
            txtCodecSettings = new System.Windows.Forms.TextBox();
            this.lblExperimental = new System.Windows.Forms.Label();
            this.btnResetVcodecSettings = new System.Windows.Forms.Button();
            grpChannelCustom.SuspendLayout();
            grpChannel.SuspendLayout();
            grpVideoEncoding.SuspendLayout();
            grpAudioEncoding.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            pnlBwTest.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate)).BeginInit();
            pnlNConfigure.SuspendLayout();
            pnlNExtra.SuspendLayout();
            pnlNBuffer.SuspendLayout();
            pnlNResolution.SuspendLayout();
            pnlNPreset.SuspendLayout();
            pnlNMaxKeyint.SuspendLayout();
            pnlNQuality.SuspendLayout();
            pnlStrictCBR.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate2)).BeginInit();
            this.flpStreamDelay.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numStreamDelay)).BeginInit();
            pnlNFPS.SuspendLayout();
            grpNetworkConnection.SuspendLayout();
            pnlAuthorize.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpChannelCustom
            // 
            grpChannelCustom.Location = new System.Drawing.Point(71, 12);
            grpChannelCustom.Size = new System.Drawing.Size(601, 151);
            // 
            // txtName
            // 
            txtName.Size = new System.Drawing.Size(523, 20);
            // 
            // txtLink
            // 
            txtLink.Size = new System.Drawing.Size(523, 20);
            // 
            // txtDescription
            // 
            txtDescription.Size = new System.Drawing.Size(523, 20);
            // 
            // txtStreamName
            // 
            txtStreamName.Size = new System.Drawing.Size(368, 20);
            // 
            // txtRtmpUrl
            // 
            txtRtmpUrl.Size = new System.Drawing.Size(523, 20);
            // 
            // lblIngest
            // 
            lblIngest.Location = new System.Drawing.Point(7, -18);
            lblIngest.Visible = false;
            // 
            // cboIngest
            // 
            cboIngest.Location = new System.Drawing.Point(71, 67);
            cboIngest.Size = new System.Drawing.Size(350, 21);
            // 
            // grpChannel
            // 
            grpChannel.Controls.Add(lblServer);
            grpChannel.Controls.Add(cboIngestWithPing);
            grpChannel.Controls.Add(pnlAuthorize);
            grpChannel.Location = new System.Drawing.Point(71, 32);
            grpChannel.Size = new System.Drawing.Size(519, 93);
            grpChannel.Controls.SetChildIndex(pnlAuthorize, 0);
            grpChannel.Controls.SetChildIndex(cboIngestWithPing, 0);
            grpChannel.Controls.SetChildIndex(lblServer, 0);
            grpChannel.Controls.SetChildIndex(txtUsername, 0);
            grpChannel.Controls.SetChildIndex(lblIngest, 0);
            grpChannel.Controls.SetChildIndex(txtPassword, 0);
            grpChannel.Controls.SetChildIndex(lblLiveUsername, 0);
            grpChannel.Controls.SetChildIndex(lblStreamChannel, 0);
            grpChannel.Controls.SetChildIndex(lblLivePassword, 0);
            grpChannel.Controls.SetChildIndex(pnlBwTest, 0);
            grpChannel.Controls.SetChildIndex(lblChannel, 0);
            grpChannel.Controls.SetChildIndex(cboStreamChannel, 0);
            grpChannel.Controls.SetChildIndex(cboIngest, 0);
            // 
            // chkRecordStream
            // 
            chkRecordStream.Location = new System.Drawing.Point(71, 353);
            chkRecordStream.TabIndex = 6;
            // 
            // btnCancel
            // 
            btnCancel.Location = new System.Drawing.Point(517, 425);
            // 
            // btnOK
            // 
            btnOK.Location = new System.Drawing.Point(436, 425);
            // 
            // lblStreamChannel
            // 
            lblStreamChannel.Location = new System.Drawing.Point(5, 43);
            lblStreamChannel.TabIndex = 2;
            // 
            // txtUsername
            // 
            txtUsername.Enabled = false;
            txtUsername.ReadOnly = true;
            txtUsername.Size = new System.Drawing.Size(350, 21);
            // 
            // lblLiveUsername
            // 
            lblLiveUsername.Size = new System.Drawing.Size(66, 21);
            // 
            // txtPassword
            // 
            txtPassword.Location = new System.Drawing.Point(89, 192);
            txtPassword.Size = new System.Drawing.Size(561, 20);
            txtPassword.Visible = false;
            // 
            // lblLivePassword
            // 
            lblLivePassword.Location = new System.Drawing.Point(7, 195);
            lblLivePassword.Visible = false;
            // 
            // cboStreamChannel
            // 
            cboStreamChannel.Location = new System.Drawing.Point(71, 43);
            cboStreamChannel.Size = new System.Drawing.Size(444, 21);
            // 
            // grpVideoEncoding
            // 
            grpVideoEncoding.Controls.Add(this.btnResetVcodecSettings);
            grpVideoEncoding.Controls.Add(txtCodecSettings);
            grpVideoEncoding.Location = new System.Drawing.Point(71, 131);
            grpVideoEncoding.Size = new System.Drawing.Size(519, 88);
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
            grpVideoEncoding.Controls.SetChildIndex(numMaxBitrate2, 0);
            grpVideoEncoding.Controls.SetChildIndex(pnlNFPS, 0);
            grpVideoEncoding.Controls.SetChildIndex(txtCodecSettings, 0);
            grpVideoEncoding.Controls.SetChildIndex(this.btnResetVcodecSettings, 0);
            // 
            // grpAudioEncoding
            // 
            grpAudioEncoding.Location = new System.Drawing.Point(71, 222);
            // 
            // pictureBox1
            // 
#if BEAM
            pictureBox1.Image = global::Beam.Properties.Resources.plugin_properties_logo;
#else
            pictureBox1.Image = global::BeamFTL.Properties.Resources.plugin_properties_logo;
#endif
            pictureBox1.Location = new System.Drawing.Point(3, 30);
            pictureBox1.Size = new System.Drawing.Size(62, 62);
            // 
            // lnkSignUpHere
            // 
            lnkSignUpHere.LinkArea = new System.Windows.Forms.LinkArea(0, 30);
            lnkSignUpHere.Location = new System.Drawing.Point(71, 398);
            lnkSignUpHere.Size = new System.Drawing.Size(165, 13);
            lnkSignUpHere.Tag = "https://signup.example/beam";
            lnkSignUpHere.Text = "No Beam account? Sign up here.";
            // 
            // pnlBwTest
            // 
            pnlBwTest.Location = new System.Drawing.Point(424, 67);
            pnlBwTest.Size = new System.Drawing.Size(90, 21);
            pnlBwTest.TabIndex = 6;
            // 
            // lblTestBW
            // 
            lblTestBW.Size = new System.Drawing.Size(90, 21);
            // 
            // txtnumBitrate
            // 
            txtnumBitrate.Location = new System.Drawing.Point(306, 42);
            txtnumBitrate.Size = new System.Drawing.Size(0, 13);
            // 
            // cboMode
            // 
            cboMode.Location = new System.Drawing.Point(306, 42);
            cboMode.Size = new System.Drawing.Size(0, 21);
            // 
            // lblQMode
            // 
            lblQMode.Location = new System.Drawing.Point(213, 19);
            lblQMode.Size = new System.Drawing.Size(0, 0);
            // 
            // lblNMaxBitrate
            // 
            lblNMaxBitrate.Size = new System.Drawing.Size(0, 0);
            // 
            // pnlMainBorder
            // 
            pnlMainBorder.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            pnlMainBorder.Location = new System.Drawing.Point(68, 30);
            pnlMainBorder.Size = new System.Drawing.Size(525, 295);
            // 
            // numMaxBitrate
            // 
            numMaxBitrate.Location = new System.Drawing.Point(306, 42);
            numMaxBitrate.Size = new System.Drawing.Size(0, 20);
            // 
            // pnlNConfigure
            // 
            pnlNConfigure.Location = new System.Drawing.Point(306, 42);
            pnlNConfigure.Size = new System.Drawing.Size(0, 0);
            // 
            // pnlNExtra
            // 
            pnlNExtra.Location = new System.Drawing.Point(306, 42);
            pnlNExtra.Size = new System.Drawing.Size(0, 0);
            // 
            // pnlNBuffer
            // 
            pnlNBuffer.Location = new System.Drawing.Point(306, 42);
            pnlNBuffer.Size = new System.Drawing.Size(0, 0);
            // 
            // pnlNResolution
            // 
            pnlNResolution.Location = new System.Drawing.Point(306, 42);
            pnlNResolution.Size = new System.Drawing.Size(0, 0);
            // 
            // pnlNPreset
            // 
            pnlNPreset.Location = new System.Drawing.Point(306, 42);
            pnlNPreset.Size = new System.Drawing.Size(0, 0);
            // 
            // pnlNMaxKeyint
            // 
            pnlNMaxKeyint.Location = new System.Drawing.Point(306, 42);
            pnlNMaxKeyint.Size = new System.Drawing.Size(0, 0);
            // 
            // pnlNQuality
            // 
            pnlNQuality.Location = new System.Drawing.Point(306, 42);
            pnlNQuality.Size = new System.Drawing.Size(0, 0);
            // 
            // pnlStrictCBR
            // 
            pnlStrictCBR.Location = new System.Drawing.Point(306, 42);
            pnlStrictCBR.Size = new System.Drawing.Size(0, 0);
            // 
            // pictureBox2
            // 
            pictureBox2.Size = new System.Drawing.Size(0, 0);
            // 
            // lblVersion
            // 
            lblVersion.Location = new System.Drawing.Point(474, 332);
            // 
            // numMaxBitrate2
            // 
            numMaxBitrate2.Location = new System.Drawing.Point(306, 42);
            numMaxBitrate2.Size = new System.Drawing.Size(0, 20);
            // 
            // cboCodec1
            // 
            cboCodec1.Size = new System.Drawing.Size(331, 21);
            cboCodec1.SelectedIndexChanged += new System.EventHandler(this.cboCodec1_SelectedIndexChanged);
            // 
            // flpStreamDelay
            // 
            flpStreamDelay.Location = new System.Drawing.Point(68, 371);
            // 
            // pnlNFPS
            // 
            pnlNFPS.Size = new System.Drawing.Size(0, 0);
            // 
            // grpNetworkConnection
            // 
            grpNetworkConnection.Location = new System.Drawing.Point(71, 272);
            // 
            // btnDeleteChannel
            // 
            btnDeleteChannel.Location = new System.Drawing.Point(70, 425);
            // 
            // pnlAuthorize
            // 
            pnlAuthorize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            pnlAuthorize.BackColor = System.Drawing.Color.Transparent;
            pnlAuthorize.Controls.Add(lblAuthorize);
            pnlAuthorize.Location = new System.Drawing.Point(424, 18);
            pnlAuthorize.Margin = new System.Windows.Forms.Padding(0);
            pnlAuthorize.Name = "pnlAuthorize";
            pnlAuthorize.Size = new System.Drawing.Size(91, 21);
            pnlAuthorize.TabIndex = 49;
            // 
            // lblAuthorize
            // 
            lblAuthorize.Dock = System.Windows.Forms.DockStyle.Fill;
            lblAuthorize.ForeColor = System.Drawing.Color.White;
            lblAuthorize.Location = new System.Drawing.Point(0, 0);
            lblAuthorize.Name = "lblAuthorize";
            lblAuthorize.Size = new System.Drawing.Size(91, 21);
            lblAuthorize.TabIndex = 0;
            lblAuthorize.Text = "Authorize";
            lblAuthorize.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblServer
            // 
            lblServer.BackColor = System.Drawing.Color.Black;
            lblServer.ForeColor = System.Drawing.Color.White;
            lblServer.Location = new System.Drawing.Point(5, 67);
            lblServer.Name = "lblServer";
            lblServer.Size = new System.Drawing.Size(66, 21);
            lblServer.TabIndex = 50;
            lblServer.Text = "Server:";
            lblServer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboIngestWithPing
            // 
            cboIngestWithPing.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            cboIngestWithPing.AutoAdjustItemHeight = false;
            cboIngestWithPing.DrawMode = DrawMode.OwnerDrawVariable;
            cboIngestWithPing.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            cboIngestWithPing.FormattingEnabled = true;
            cboIngestWithPing.Location = new System.Drawing.Point(71, 67);
            cboIngestWithPing.Name = "cboIngestWithPing";
            cboIngestWithPing.PingInterval = ((ushort)(300));
            cboIngestWithPing.PingMaxSamples = ((ushort)(300));
            cboIngestWithPing.PingTimeout = ((ushort)(350));
            cboIngestWithPing.SelectedValue = "";
            cboIngestWithPing.SeparatorColor = System.Drawing.Color.Black;
            cboIngestWithPing.SeparatorMargin = 1;
            cboIngestWithPing.SeparatorStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            cboIngestWithPing.SeparatorWidth = 1;
            cboIngestWithPing.Size = new System.Drawing.Size(350, 21);
            cboIngestWithPing.TabIndex = 32;
            cboIngestWithPing.KeyPress += new System.Windows.Forms.KeyPressEventHandler(comboBoxPing1_KeyPress);
            // 
            // btnSetupWizard
            // 
            btnSetupWizard.Anchor = (((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
            btnSetupWizard.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            btnSetupWizard.Enabled = false;
            btnSetupWizard.ForeColor = System.Drawing.Color.White;
            btnSetupWizard.Location = new System.Drawing.Point(334, 425);
            btnSetupWizard.Name = "btnSetupWizard";
            btnSetupWizard.Size = new System.Drawing.Size(95, 23);
            btnSetupWizard.TabIndex = 33;
            btnSetupWizard.Text = "Setup wizard...";
            btnSetupWizard.UseVisualStyleBackColor = false;
            btnSetupWizard.Visible = false;
            // 
            // chkFtl
            // 
            this.chkFtl.AutoSize = true;
            this.chkFtl.Location = new System.Drawing.Point(71, 333);
            this.chkFtl.Name = "chkFtl";
            this.chkFtl.Size = new System.Drawing.Size(98, 17);
            this.chkFtl.TabIndex = 5;
            this.chkFtl.Text = "Use FTL (Beta)";
            this.chkFtl.UseVisualStyleBackColor = true;
            this.chkFtl.CheckedChanged += new System.EventHandler(this.chkFtl_CheckedChanged);
            // 
            // txtCodecSettings
            // 
            txtCodecSettings.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txtCodecSettings.Location = new System.Drawing.Point(52, 42);
            txtCodecSettings.Multiline = true;
            txtCodecSettings.Name = "txtCodecSettings";
            txtCodecSettings.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            txtCodecSettings.Size = new System.Drawing.Size(464, 43);
            txtCodecSettings.TabIndex = 49;
            // 
            // lblExperimental
            // 
            this.lblExperimental.AutoSize = true;
            this.lblExperimental.Location = new System.Drawing.Point(68, 10);
            this.lblExperimental.Name = "lblExperimental";
            this.lblExperimental.Size = new System.Drawing.Size(365, 13);
            this.lblExperimental.TabIndex = 34;
            this.lblExperimental.Text = "This plugin for Beam FTL is for experimental and development purposes only";
            // 
            // btnResetVcodecSettings
            // 
            this.btnResetVcodecSettings.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.btnResetVcodecSettings.ForeColor = System.Drawing.Color.White;
            this.btnResetVcodecSettings.Location = new System.Drawing.Point(386, 18);
            this.btnResetVcodecSettings.Name = "btnResetVcodecSettings";
            this.btnResetVcodecSettings.Size = new System.Drawing.Size(130, 23);
            this.btnResetVcodecSettings.TabIndex = 50;
            this.btnResetVcodecSettings.Text = "Reset codec settings";
            this.btnResetVcodecSettings.UseVisualStyleBackColor = false;
            this.btnResetVcodecSettings.Click += new System.EventHandler(this.btnResetVcodecSettings_Click);
            // 
            // BeamProps
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 456);
            this.Controls.Add(this.lblExperimental);
            this.Controls.Add(this.chkFtl);
            this.Controls.Add(btnSetupWizard);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "BeamProps";
            RequiresLogin = true;
            SelectFlashUserAgent = false;
            SignUpLinkText = "No Beam account? Sign up here.";
            SignUpLinkUrl = "https://signup.example/beam";
            this.Text = "Beam Properties";
            this.Controls.SetChildIndex(btnSetupWizard, 0);
            this.Controls.SetChildIndex(btnDeleteChannel, 0);
            this.Controls.SetChildIndex(pnlMainBorder, 0);
            this.Controls.SetChildIndex(grpNetworkConnection, 0);
            this.Controls.SetChildIndex(flpStreamDelay, 0);
            this.Controls.SetChildIndex(lblVersion, 0);
            this.Controls.SetChildIndex(pictureBox1, 0);
            this.Controls.SetChildIndex(chkRecordStream, 0);
            this.Controls.SetChildIndex(grpAudioEncoding, 0);
            this.Controls.SetChildIndex(btnCancel, 0);
            this.Controls.SetChildIndex(btnOK, 0);
            this.Controls.SetChildIndex(grpVideoEncoding, 0);
            this.Controls.SetChildIndex(lnkSignUpHere, 0);
            this.Controls.SetChildIndex(grpChannelCustom, 0);
            this.Controls.SetChildIndex(grpChannel, 0);
            this.Controls.SetChildIndex(this.chkFtl, 0);
            this.Controls.SetChildIndex(this.lblExperimental, 0);
            grpChannelCustom.ResumeLayout(false);
            grpChannelCustom.PerformLayout();
            grpChannel.ResumeLayout(false);
            grpChannel.PerformLayout();
            grpVideoEncoding.ResumeLayout(false);
            grpVideoEncoding.PerformLayout();
            grpAudioEncoding.ResumeLayout(false);
            grpAudioEncoding.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            pnlBwTest.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate)).EndInit();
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
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxBitrate2)).EndInit();
            this.flpStreamDelay.ResumeLayout(false);
            this.flpStreamDelay.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numStreamDelay)).EndInit();
            pnlNFPS.ResumeLayout(false);
            pnlNFPS.PerformLayout();
            grpNetworkConnection.ResumeLayout(false);
            grpNetworkConnection.PerformLayout();
            pnlAuthorize.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
