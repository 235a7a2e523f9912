/*
 * Customises the base channel properties form for this service. Construction hides the stream
 * delay, sets the API timeout and installs a FenvolorAuth as the stream authenticator,
 * whose allowed qualities later trim the video encoding dialog. When that dialog opens, it is kept
 * in custVec for OnAfterInitFields, which sizes the buffer. Validation and bandwidth testing run a
 * port check first.
 */
#region

using System;
using System.Collections.Generic;
using Fenvolor.ApiBase;
using BriviRa.StreamingSdk;
using XSplit.ControlLibrary;

#endregion

namespace Fenvolor
{
    public partial class FenvolorProps : ChannelPropsForm1
    {
        #region Fields

        /// <summary>
        /// Also handed to the base form as StreamAuth; its AllowedQualities drives
        /// RemoveDisallowedQualities.
        /// </summary>
        private FenvolorAuth OAuth;
        private VideoEncodingConfig custVec;

        #endregion

        #region Constructors

        public FenvolorProps()
        {
            InitializeComponent();

            // In the designer the form stops here, with no authenticator or defaults.
            if (IsDesignerHosted)
            {
                return;
            }
            DisableStreamDelay(true);
            Refresh();
            _serviceName = ServiceName;

            SetPluginDefaults();

            OAuth = new FenvolorAuth(this);
            if (!DesignMode)
                base.StreamAuth = OAuth;
        }

        private void SetPluginDefaults()
        {
            Api.Timeout = 6000;
        }

        #endregion

        #region Properties

        public override Guid _serviceId
        {
            // A new Guid is built on every read, always with the same value.
            get { return new Guid("4da163f1-d0fd-48a5-bc3b-1232f8b6a073"); }
        }

        protected override bool UseKbitAudioRate
        {
            get { return true; }
        }

        #endregion



        public Guid mServiceId
        {
            get { return this.ServiceId; }
        }

        public string mServiceName
        {

            get { return ServiceName; }
        }

        #region Methods

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (IsDesignerHosted)
            {
                return;
            }

            DisableStreamDelay(true);

            Refresh();

            if (string.IsNullOrEmpty(SignUpLinkUrl))
            {
                BeginInvoke(
                    new Action(() => { SignUpLinkUrl = Api.RegisterUrl; }));
            }
        }

        protected override VideoEncodingConfig GetVideoEncodingConfigDialog()
        {
            var vec = base.GetVideoEncodingConfigDialog();
            OverrideDefaultValues(vec);

            return vec;
        }

        private void OverrideDefaultValues(VideoEncodingConfig vec)
        {
            vec.d_param = ChannelDefaults2.CodecCommands;
        }

        protected override void OnVideoEncodingConfigBeforeShowDialog(VideoEncodingConfig vec)
        {
            RemoveDisallowedQualities(vec);

            vec.AfterInitFields = OnAfterInitFields;

            custVec = vec;
        }

        private void RemoveDisallowedQualities(VideoEncodingConfig vec)
        {
            IList<string> allowedQualities = OAuth.AllowedQualities;

            // Items are copied so removals touch only the copy; iterating ToArray() avoids
            // changing the list being enumerated.
            var qualities = new System.Collections.ArrayList(vec.cboQuality.Items);

            // Filtering happens whenever the account lists qualities: with 5 items and 3 allowed,
            // at most 3 remain; an account that lists none keeps all 5.
            if (allowedQualities != null && allowedQualities.Count > 0)
            {
                foreach (var obj in qualities.ToArray())
                {
                    if (!allowedQualities.Contains((string)obj))
                    {
                        qualities.Remove(obj);
                    }
                }

                // If nothing matched, the combo keeps its full list instead of being emptied.
                if (qualities.Count > 0)
                {
                    vec.cboQuality.Items.Clear();
                    vec.cboQuality.Items.AddRange(qualities.ToArray());
                }
            }
        }

        protected override void OnBeforeFixChannelSettings(bool isEditing)
        {
            base.OnBeforeFixChannelSettings(isEditing);

            // A missing channel starts as a clone of ChannelDefaults2; a pre-installed channel
            // being edited is overwritten from the defaults; any other channel is kept.
            if (Channel == null)
            {
                Channel = ChannelDefaults2.Clone();
            }
            else if (isEditing && Channel.IsPreInstalled)
            {
                Channel.CopyFrom2(ChannelDefaults2);
            }
        }

        private void DisableStreamDelay(bool isEditing)
        {
            // The panel is hidden only when editing, but the delay is forced to 0 whenever a
            // channel exists.
            if (isEditing)
            {
                flpStreamDelay.Visible = false;
            }

            if (Channel != null)
                Channel.Delay = 0;
        }

        internal string GetLocalizedText(StringKey key)
        {
            return base.GetLocalizedText(key.Value);
        }

        internal void ShowError(StringKey key)
        {
            frmMessageBox.Show(GetLocalizedText(key), Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
        }

        internal void ShowError(string message)
        {
            frmMessageBox.Show(message, Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
        }

        internal bool CheckPort443Int(bool showPromptIfClosed)
        {
            return CheckPort443(showPromptIfClosed);
        }

        protected override bool OnBeforeValidate()
        {
            // Short-circuit: if the port check fails, base validation never runs and false is
            // returned.
            return CheckPort443Int(true) && base.OnBeforeValidate();
        }

        protected override bool OnBeforeTestBandwidth2()
        {
            return CheckPort443Int(true) && base.OnBeforeTestBandwidth2();
        }

        private void OnAfterInitFields(bool reset)
        {
            if (reset)
            {
                // Only on reset do both buffer fields get max bitrate times the multiplier, e.g.
                // 3000 with a multiplier of 2 gives 6000; custVec must already be set by
                // OnVideoEncodingConfigBeforeShowDialog.
                custVec.numBuffer.Value = custVec.numBuffer2.Value = numMaxBitrate2.Value * this.MaxBitrateToBufferSizeMultiplier; 
            }
        }

        #endregion
    }
}
