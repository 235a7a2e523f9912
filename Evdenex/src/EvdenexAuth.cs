/*
 * Sign-in with the static key of an account. Authenticating learns the account's user name, its
 * channel name and its ingest (RTMP URL and stream key), which go into the form's channel; a start
 * authenticates again with the channel's key. GetNewMaxBitrate gives the bitrate range of a
 * resolution from the form's tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.StreamingSdk;
using XSplit.ControlLibrary;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;

namespace Evdenex
{
    public class EvdenexAuth : StreamAuth
    {
        #region Declarations
        private readonly EvdenexProps parent;
        #endregion

        #region Constructor
        public EvdenexAuth(EvdenexProps parent)
        {
            this.parent = parent;
        }
        #endregion

        #region Properties
        public decimal MaxBitrateToBufferSizeMultiplier { get; set; }
        public bool UseKbitAudioRate { get; set; }
        public string StaticKey { get; set; }
        public string Channelname { get; private set; }
        #endregion

        #region Authentication
        /// <summary>
        /// Checks StaticKey at the site and takes over the account's user name, channel name and
        /// ingest. On failure it shows why, then throws.
        /// </summary>
        public void AuthenticateUser()
        {
            try
            {
                Authenticate();
            }
            catch (Exception ex) when (ex is WebException || ex is ArgumentException || ex is InvalidOperationException)
            {
                Utils.LogException(ex);
                var response = ex is WebException ? ((WebException)ex).Response as HttpWebResponse : null;
                var key = response != null && (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.NotFound) ? "msgEvdenexInvalidStaticKey" : "msgEvdenexAuthFailed";
                frmMessageBox.Show(parent, parent.GetLocalizedText(key), parent.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                throw;
            }
        }

        private void Authenticate()
        {
            var json = Api.Authenticate(StaticKey);
            Username = json.username;
            Channelname = json.channel;
            if (Channel != null)
            {
                Channel.RtmpUrl = json.rtmp_url;
                Channel.StreamName = json.stream_key;
            }
        }
        #endregion

        #region Stream
        /// <summary>The channel list is a placeholder: the key stands for one channel.</summary>
        public override Dictionary<string, string> GetChannels()
        {
            return new Dictionary<string, string> { { "0", "0" } };
        }

        /// <summary>A channel is ready when it has a key and was authenticated with it.</summary>
        public override bool CheckRtmp()
        {
            return Channel != null && !string.IsNullOrEmpty(Channel.Username) && !string.IsNullOrEmpty(Channel.RtmpUrl);
        }

        /// <summary>The ingest of the channel's key, as the site gives it now.</summary>
        public override bool GetRtmp(out string rtmpUrl, out string streamName)
        {
            StaticKey = Channel.Username;
            Authenticate();
            rtmpUrl = Channel.RtmpUrl;
            streamName = Channel.StreamName;
            return !string.IsNullOrEmpty(rtmpUrl) && !string.IsNullOrEmpty(streamName);
        }
        #endregion

        #region Bitrate
        /// <summary>
        /// Picks a bitrate from EvdenexProps.ResList, whose rows are [vertical size, width, height,
        /// suggested, max, min]. The loop goes from the last row down and stops at the first row
        /// whose pixel area is at or below width*height, or at row 0, and whose fps threshold is
        /// met. It returns the suggested value, the minimum, or maxBitrate clamped to that row's
        /// range, each minus the audio rate. If no row fits, maxBitrate is returned unchanged and
        /// ares stays all zeros.
        /// </summary>
        internal static decimal GetNewMaxBitrate(int width, int height, decimal maxBitrate, decimal kbitAudioRateRounded, bool getSuggested, bool getMinimum, decimal closestFps, out int[] ares)
        {
            var r = maxBitrate;
            var resArray = EvdenexProps.ResList.Select(a => a.ToArray()).ToArray();
            ares = new int[EvdenexProps.ResList[0].Count];
            int res = width * height;

            // adjust kbps according to actual resolution
            for (int i = resArray.Length - 1; i >= 0; i--)
            {
                var a = resArray[i];
                var a1 = a[2] * a[1];
                if (res >= a1 || i == 0)
                {
                    if (closestFps >= EvdenexProps.ResListByFps[a[0]])
                    {
                        if (getSuggested) r = a[3] - kbitAudioRateRounded; // suggest
                        else if (getMinimum) r = a[5] - kbitAudioRateRounded;
                        else
                        {
                            // adjust according to new res
                            if (maxBitrate > a[4] - kbitAudioRateRounded) r = a[4] - kbitAudioRateRounded;
                            else if (maxBitrate < a[5] - kbitAudioRateRounded) r = a[5] - kbitAudioRateRounded;
                        }
                        ares = a;
                        break;
                    }
                }
            }

            return r;
        }
        #endregion
    }
}
