/*
 * Sets up one streaming channel inside the host's channel settings dialog. When the dialog opens,
 * OnBeforeFixChannelSettings either clones ChannelDefaultsInt for a new channel or caps an
 * existing channel to the defaults' pixel count; those defaults come from ChannelDefaults2,
 * already capped to the host's resolution:maxallowed property. During validation the static key is
 * passed to the shared EvdenexAuth instance and authenticated, and a maximum bitrate below
 * EvdenexAuth.GetNewMaxBitrate's figure must be confirmed by the user. Save then names and links
 * the channel from the authenticated account. The frame-rate tables and factor are static, filled
 * on first read and shared by every dialog instance.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;
using XSplit.ControlLibrary;
using Evdenex.Properties;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ChannelPropsForm1 = BriviRa.StreamingSdk.ChannelPropsForm1;

namespace Evdenex
{
    public partial class EvdenexProps : ChannelPropsForm1
    {
        public static string ServiceName = "Evdenex";
        public static string MenuName = ServiceName;
        public static System.Drawing.Bitmap ServiceIcon = Resources._16x16_Evdenex;

        private EvdenexAuth auth;
        private float kbitAudioRateRounded;
        private int mixerWidth;
        private int mixerHeight;
        private decimal mixerFps = 0;
        private decimal closestFps;
        /// <summary>
        /// A null value marks each of these three caches as not yet computed; the matching property
        /// getters fill them on first read.
        /// </summary>
        private static bool? allow60Fps = null;
        private static List<decimal> supportedFps = null;
        private static decimal? fpsFactor = null;

        public override Guid _serviceId
        {
            get { return new Guid("9c02ba01-f5b0-43b3-96f1-557542b32b27"); }
        }

        protected override bool UseKbitAudioRate
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Rows run from the smallest to the largest vertical size, and each row's first value is
        /// also a key in ResListByFps.
        /// </summary>
        internal static List<List<int>> ResList = new List<List<int>>
			{ //[0]=>psize, [1]=>x, [2]=>y, [3]=>maxlimitrate, [4]=>maxlimitmax, [5]=>minlimit
				new List<int>{270,480,270,570,750,300},
				new List<int>{360,640,360,750,1000,400},
				new List<int>{480,854,480,1000,2000,500},
				new List<int>{540,960,540,1880,3000,1130},
				new List<int>{720,1280,720,2500,4000,1500},
				new List<int>{1080,1920,1080,4500,6000,3000}
			};

        /// <summary>
        /// ChannelIsValid2 reads the frame rate for its warning text through this dictionary's
        /// indexer, which throws for a key that has no entry.
        /// </summary>
        internal static Dictionary<int, decimal> ResListByFps = new Dictionary<int, decimal>
		{
			{270, 30},
			{360, 30},
			{480, 30},
			{540, 30},
			{720, 30},
			{1080, 30}
		};

        internal static bool Allow60Fps
        {
            get
            {
                if (!allow60Fps.HasValue)
                {
                    // Nothing shown ever sets it to false, so this property always returns true.
                    allow60Fps = true;
                }
                return allow60Fps.Value;
            }
        }

        internal static List<decimal> SupportedFps
        {
            get
            {
                if (supportedFps == null)
                {
                    // Built once and returned as the same mutable instance each time; with
                    // Allow60Fps true it holds 30 and 60.
                    supportedFps = new List<decimal> { 30 };
                    if (Allow60Fps)
                    {
						supportedFps.Add(60);
                    }
                }
                return supportedFps;
            }
        }

        public static decimal FpsFactor
        {
            get
            {
                if (!fpsFactor.HasValue)
                {
                    // The fallback is 0.5. The result is
                    // cached, so the config lookup runs once per process.
                    fpsFactor = StaticClass.CheckConfig<decimal>("AZUBUFPSFACTOR", "azubufpsfactor", 0.5m);
                }
                return fpsFactor.Value;
            }
        }

        private Channel channelDefaultsInt = null;
        internal Channel ChannelDefaultsInt
        {
            get
            {
                if (channelDefaultsInt == null)
                {
                    // The forced audio values are written to the shared ChannelDefaults2 object
                    // before it is cached, so later clones inherit them.
                    if (Host == null || !Host.HasLicense())
					{
						//Force changes if no xsplit license
						ChannelDefaults2.AudioFormat = "18";
						ChannelDefaults2.AudioFormat2 = "44100/1";
					}
					channelDefaultsInt = ChannelDefaults2; //maybe we retrieved a cloned object that is not permanent yet, so must re-retrieve that object that might be already permanent
                }
                return channelDefaultsInt;
            }
        }

        protected override void OnBeforeFixChannelSettings(bool isEditing)
        {
            base.OnBeforeFixChannelSettings(isEditing);
            if (Channel == null) //adding
            {
                // A null Channel means the dialog is adding rather than editing; the new channel
                // starts as a clone so edits never touch the defaults.
                isAdding = true;
                if (Channel == null) Channel = ChannelDefaultsInt.Clone();
            }
            else
            {
				if (isEditing && Channel.IsPreInstalled)
				{
					Channel.CopyFrom2(ChannelDefaultsInt); //apply any updates to default channel if they have been updated
				}
				//if previous quality is higher than the default, cap it to the default
				if (Channel.VideoWidth * Channel.VideoHeight > ChannelDefaults2.VideoWidth * ChannelDefaults2.VideoHeight)
				{
					// Only total pixel count is compared. With 1280x720 defaults (921600 pixels),
					// 1920x1080 (2073600) becomes 1280x720, but 1600x500 (800000) is kept even
					// though it is wider.
					Channel.VideoWidth = ChannelDefaults2.VideoWidth;
					Channel.VideoHeight = ChannelDefaults2.VideoHeight;
				}
            }
        }

        VideoEncodingConfig custVec;

        protected override void OnVideoEncodingConfigBeforeShowDialog(VideoEncodingConfig vec)
        {
            base.OnVideoEncodingConfigBeforeShowDialog(vec);
            // custVec is stored because the callback runs later, when the encoding dialog
            // initialises its fields, and needs that dialog's controls.
            vec.AfterInitFields = (reset) => OnAfterInitFields(reset);
            custVec = vec;
        }

        void OnAfterInitFields(bool reset)
        {
			if (reset)
			{
				// On reset both buffer fields follow the current maximum bitrate; with a bitrate
				// of 2500 and a multiplier of 2, both become 5000.
				custVec.numBuffer.Value = custVec.numBuffer2.Value = numMaxBitrate2.Value * MaxBitrateToBufferSizeMultiplier;
			}
        }

        private Channel channelDefaults2 = null; //this is for initialization, backup default, so that the defaults retrieved from Host (if any) will not override the standard backup default
		protected override Channel ChannelDefaults2
		{
			get
			{
				// The cap runs once per instance and only when a host exists; without one the base
				// defaults are returned unchanged.
				if (channelDefaults2 == null && Host != null)
				{
					channelDefaults2 = base.ChannelDefaults2;
					var maxallowed = Host.GetProperty(string.Format("resolution:maxallowed({0})", ServiceName));
					if (!string.IsNullOrEmpty(maxallowed))
					{
						// Expects "width,height"; splitting into at most two parts keeps any
						// further commas in the height text, which then fails to parse.
						var xy = maxallowed.Split(new char[] {','}, 2);
						if (xy.Length > 1)
						{
							int maxX;
							// A failed parse leaves 0, and the positive checks below then skip the
							// cap.
							int.TryParse(xy[0], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out maxX);
							int maxY;
							int.TryParse(xy[1], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out maxY);
							// Both products are computed in decimal so they cannot overflow int.
							// Defaults of 1920x1080 with "1280,720" give 2073600 > 921600, so the
							// defaults become 1280x720.
							if (maxX > 0 && maxY > 0 && ((decimal)channelDefaults2.VideoHeight * (decimal)channelDefaults2.VideoWidth) > ((decimal)maxX * (decimal)maxY))
							{
								channelDefaults2.VideoWidth = maxX;
								channelDefaults2.VideoHeight = maxY;
								base.ChannelDefaults2 = channelDefaults2; //re-set back to the reference variable
							}
						}
					}
				}
				// Returns the base property rather than the field, so a value later assigned
				// through the setter wins.
				return base.ChannelDefaults2;
			}
			set
			{
				base.ChannelDefaults2 = value;
			}
		}

        public EvdenexProps()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

			_serviceName = ServiceName;

            // The same EvdenexAuth object serves as the form's StreamAuth and as auth, which
            // validation and Save use.
            if (!DesignMode) StreamAuth = auth = new EvdenexAuth(this);
            auth.MaxBitrateToBufferSizeMultiplier = MaxBitrateToBufferSizeMultiplier;
			//new: from 2.3.1508.2501+ xsplit no longer pass on all the values so the authenticator need to retrieve this value from the props instead of the authenticator
            auth.UseKbitAudioRate = UseKbitAudioRate;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            txtPassword.Text = "0";
            // The designer hides txtPassword and cboStreamChannel; DataSource must be cleared
            // before Items.Add can change a ComboBox, and both get the fixed value "0".
            cboStreamChannel.DataSource = null;
            cboStreamChannel.Items.Add("0");
            cboStreamChannel.SelectedItem = "0";
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        internal bool CheckPort443Int(bool showPromptIfClosed)
        {
            return CheckPort443(showPromptIfClosed);
        }

        protected override bool OnBeforeValidate()
        {
            if (txtUsername.Text.Trim().Length == 0)
            {
                frmMessageBox.Show(this, "Static Key must be specified", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtUsername.Focus();
                return false;
            }

            try
            {
                auth.StaticKey = txtUsername.Text;
                auth.AuthenticateUser();
            }
            catch (Exception)
            {
                // Any exception from AuthenticateUser fails validation without a message from this
                // method.
                return false;
            }

            // The && short-circuits, so the port check and its prompt run only after the base
            // validation passes.
            return (base.OnBeforeValidate() && CheckPort443Int(true));
        }

        protected override bool ChannelIsValid2(bool isBwTesting)
        {
            bool isValid = base.ChannelIsValid2(isBwTesting);

            if (isValid)
            {
                // An empty RtmpUrl fails the channel even when the base checks pass.
                isValid = !string.IsNullOrEmpty(Channel.RtmpUrl);
            }

            // Bandwidth tests skip the bitrate check, so no confirmation prompt appears during a
            // test.
            if (isValid && !isBwTesting)
            {
                //Match sure we are using the right desired source value
                numMaxBitrate2.AutoInput = true;
                numMaxBitrate.Value = numMaxBitrate2.Value;

                // The rule compares with the mixer's size and nearest supported frame rate and the
                // audio rate rounded up to ten.
                var outRes = Host.GetProperty("resolution").Split(',');
                mixerWidth = Convert.ToInt32(outRes[0]);
                mixerHeight = Convert.ToInt32(outRes[1]);
                mixerFps = Convert.ToDecimal(Host.GetProperty("framerate"), CultureInfo.InvariantCulture);
                closestFps = SupportedFps.Aggregate((n1, n2) => Math.Abs(n1 - mixerFps) < Math.Abs(n2 - mixerFps) ? n1 : n2);
                float kbitAudioRate;
                float.TryParse(cboAudioBitrate.Text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out kbitAudioRate);
                if (kbitAudioRate > 1000 && UseKbitAudioRate) kbitAudioRate /= 1000;
                kbitAudioRateRounded = (float)Math.Ceiling(kbitAudioRate / 10d) * 10;

                int[] maxiValues;
                decimal newBitrate = EvdenexAuth.GetNewMaxBitrate(mixerWidth, mixerHeight, numMaxBitrate2.Value, (decimal)kbitAudioRateRounded, false, true, closestFps, out maxiValues);
                if (numMaxBitrate2.Value < newBitrate)
                {
                    //bitrate lower than the minimum checks out, ask if they really want this level
                    DialogResult confirmRes = frmMessageBox.Show(this, string.Format(GetLocalizedText("msgBelowMinBitrate"), numMaxBitrate2.Value, newBitrate, String.Format("{0}p @ {1}", maxiValues[2], ResListByFps[maxiValues[0]])), Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    // OK keeps the low bitrate; Cancel returns false and puts focus back on the
                    // bitrate field.
                    isValid = (confirmRes == System.Windows.Forms.DialogResult.OK);
                    if (!isValid)
                    {
                        numMaxBitrate2.Focus();
                    }
                }
            }

            return isValid;
        }

        protected override bool OnAfterValidate()
        {
            return true;
        }

        /// <summary>
        /// The key is copied again because the text box may have changed after validation.
        /// </summary>
        protected override void OnBeforeSave()
        {
            //set internal static key
            auth.StaticKey = txtUsername.Text;
        }

        protected override void Save()
        {
            base.Save();

            //static variables used in several authentication methods:
            Channel.Name = MenuName + " - " + auth.Username;
            // Channel.Name becomes, for example, "Evdenex - " followed by the authenticated
            // username.
            Channel.Link = Api.HOST_URL + auth.Channelname;
        }

        /// <summary>
        /// The display name is copied from Name, as set by Save.
        /// </summary>
        public static void SetChannelDisplayName(string menuName, Channel channel, bool escapeAmpersand)
        {
            channel.DisplayName = channel.Name;
        }
    }
}
