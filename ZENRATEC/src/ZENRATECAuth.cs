/*
 * Sign-in at a ZENRATEC DJ2 on the local network. The device's address and port and the last token
 * are kept in the channel's profile data; user name and password are the channel's. A start logs in
 * again and streams to the RTMP ingest the device names in its settings.
 */
using System.Collections.Generic;
using BriviRa.StreamingSdk;

namespace ZENRATEC
{
    public class ZENRATECAuth : StreamAuth
    {
        #region Declarations
        private readonly ZENRATECProps parent;
        #endregion

        #region Constructor
        public ZENRATECAuth(ZENRATECProps parent)
        {
            this.parent = parent;
        }
        #endregion

        #region Properties
        public string Address { get; set; }
        public string Port { get; set; }
        public string AccessToken { get; set; }

        private string Url
        {
            get { return string.Format("http://{0}:{1}", Address, Port); }
        }
        #endregion

        #region Profile data
        /// <summary>Reads address, port and token from the profile of the parent's channel.</summary>
        public void LoadTokenCredentials()
        {
            Address = parent.GetProfileData<string>(parent.ProfileId, "Address");
            Port = parent.GetProfileData<string>(parent.ProfileId, "Port");
            AccessToken = parent.GetProfileData<string>(parent.ProfileId, "AccessToken");
        }

        /// <summary>Writes address, port and token to the profile of the parent's channel.</summary>
        public void SaveUserData()
        {
            parent.SetProfileData(parent.ProfileId, "Address", Address);
            parent.SetProfileData(parent.ProfileId, "Port", Port);
            parent.SetProfileData(parent.ProfileId, "AccessToken", AccessToken);
        }

        public void Deauthorize()
        {
            AccessToken = null;
        }
        #endregion

        #region Stream
        /// <summary>The channel list is a placeholder: the device is the channel.</summary>
        public override Dictionary<string, string> GetChannels()
        {
            return new Dictionary<string, string> { { "0", "0" } };
        }

        /// <summary>A channel is ready when its device and login are known.</summary>
        public override bool CheckRtmp()
        {
            LoadTokenCredentials();
            return !string.IsNullOrEmpty(Address) && !string.IsNullOrEmpty(Port)
                && !string.IsNullOrEmpty(parent.Channel.Username) && !string.IsNullOrEmpty(parent.Channel.Password);
        }

        /// <summary>Logs in with the channel's user and password and asks the device for its ingest.</summary>
        public override bool GetRtmp(out string rtmpUrl, out string streamName)
        {
            LoadTokenCredentials();
            AccessToken = Api.GetAccessToken(Url, parent.Channel.Username, parent.Channel.Password).data.token;
            var setting = Api.GetSetting(AccessToken).data;
            rtmpUrl = setting.rtmp_url;
            streamName = setting.stream_name;
            return !string.IsNullOrEmpty(rtmpUrl) && !string.IsNullOrEmpty(streamName);
        }
        #endregion
    }
}
