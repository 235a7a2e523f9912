/*
 * Authorization with an account's API key and access key and one of its transcoders. The keys and
 * the transcoder's id and name are the channel's profile data (under the form's ProfileId); the
 * transcoder's ingest URL and stream name go into the channel. A start starts the transcoder, the
 * stream stop stops it, and the monitor reads its state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.StreamingSdk;

namespace Wowza
{
    internal class WowzaAuth : StreamAuth
    {
        #region Declarations
        private readonly WowzaProps parent;
        private string apiKey, accessKey;
        private string checkedApiKey, checkedAccessKey;
        private Dictionary<string, string> transcoders;
        #endregion

        #region Constructor
        public WowzaAuth(WowzaProps parent)
        {
            this.parent = parent;
        }
        #endregion

        #region Properties
        /// <summary>The transcoder's id.</summary>
        public string ChannelId { get; private set; }
        /// <summary>The transcoder's name.</summary>
        public string Channelname { get; private set; }

        public bool HasSavedAuthentication
        {
            get { return !string.IsNullOrEmpty(apiKey) && !string.IsNullOrEmpty(accessKey) && !string.IsNullOrEmpty(ChannelId); }
        }
        #endregion

        #region Profile data
        public void LoadTokenCredentials()
        {
            var profile = ServicePropertiesList.Deserialize(parent.Host.LoadShareServiceData(parent.ProfileId)).FirstOrDefault() ?? new ServiceProperties();
            apiKey = profile.GetStringProperty("api_key");
            accessKey = profile.GetStringProperty("access_key");
            ChannelId = profile.GetStringProperty("transcoder_id");
            Channelname = profile.GetStringProperty("transcoder_name");
        }

        public void SaveProfileData()
        {
            var profile = new ServiceProperties();
            profile.SetStringProperty("api_key", apiKey);
            profile.SetStringProperty("access_key", accessKey);
            profile.SetStringProperty("transcoder_id", ChannelId);
            profile.SetStringProperty("transcoder_name", Channelname);
            parent.Host.StoreShareServiceData(parent.ProfileId, new ServicePropertiesList { profile }.Serialize());
        }
        #endregion

        #region Authorization
        /// <summary>
        /// Deauthorizes an authorized channel; else asks for the keys and a transcoder of the account.
        /// </summary>
        public void ToggleAuthentication()
        {
            if (HasSavedAuthentication)
            {
                Deauthorize();
                return;
            }

            using (var dialog = new WowzaAuthorizeForm(CheckCredentials, () => transcoders))
            {
                if (dialog.ShowDialog(parent) != DialogResult.OK)
                    return;
                apiKey = checkedApiKey;
                accessKey = checkedAccessKey;
                ChannelId = dialog.TranscoderId;
                Channelname = transcoders[ChannelId];
            }
        }

        /// <summary>
        /// The dialog's keys, "API key:access key": both must be given, and the site must list the
        /// account's transcoders with them. Shows why when not.
        /// </summary>
        private bool CheckCredentials(string credentials)
        {
            var keys = credentials.Split(new[] { ':' }, 2);
            if (keys[0].Length == 0 || keys[1].Length == 0)
            {
                parent.ShowError(StringKey.msgWowzaKeysEmpty);
                return false;
            }

            var answer = WowzaApi.Call<TranscoderList>("GET", "transcoders", keys[0], keys[1]);
            if (answer == null || !answer.IsSuccessful)
            {
                parent.ShowError(answer != null ? answer.ErrorMessage : parent.GetLocalizedText(StringKey.msgGeneralWebApiError));
                return false;
            }
            checkedApiKey = keys[0];
            checkedAccessKey = keys[1];
            transcoders = answer.transcoders.ToDictionary(t => t.id, t => t.name);
            return true;
        }

        /// <summary>Forgets the keys and the transcoder, also in the stored profile.</summary>
        public void Deauthorize()
        {
            apiKey = accessKey = ChannelId = Channelname = null;
            SaveProfileData();
        }

        public bool CheckAuthorizationState()
        {
            if (!HasSavedAuthentication)
                parent.ShowError(StringKey.msgAuthorizeRequired);
            return HasSavedAuthentication;
        }

        /// <summary>
        /// Checks the authorization at the site and takes the transcoder's name, ingest URL and stream
        /// name. A refusal gives ex with the site's message; an unreachable site gives false alone.
        /// </summary>
        public bool AuthenticateUser(out ShowMessageException ex)
        {
            ex = null;
            var answer = Call<TranscoderAnswer>("GET", "transcoders/" + ChannelId);
            if (answer == null)
                return false;
            if (!answer.IsSuccessful)
            {
                ex = new ShowMessageException(answer.ErrorMessage);
                return false;
            }
            Channelname = answer.transcoder.name;
            Channel.RtmpUrl = answer.transcoder.ingest_url;
            Channel.StreamName = answer.transcoder.stream_name;
            return true;
        }

        private T Call<T>(string method, string path) where T : Response, new()
        {
            return WowzaApi.Call<T>(method, path, apiKey, accessKey);
        }
        #endregion

        #region Stream
        /// <summary>The channel list is a placeholder: the transcoder stands for the channel.</summary>
        public override Dictionary<string, string> GetChannels()
        {
            return new Dictionary<string, string> { { Constants.NULL_PLACEHOLDER, Constants.NULL_PLACEHOLDER } };
        }

        /// <summary>A channel can start when its profile holds an authorization.</summary>
        public override bool CheckRtmp()
        {
            LoadTokenCredentials();
            return HasSavedAuthentication;
        }

        /// <summary>
        /// Starts the transcoder and hands over its ingest URL and stream name. A refusal or an
        /// unreachable site throws with the message to show.
        /// </summary>
        public override bool GetRtmp(out string rtmpUrl, out string streamName)
        {
            ShowMessageException ex = null;
            var started = Call<TranscoderAnswer>("PUT", "transcoders/" + ChannelId + "/start");
            if (started != null && !started.IsSuccessful)
                throw new ShowMessageException(started.ErrorMessage);
            if (started == null || !AuthenticateUser(out ex))
                throw ex ?? new ShowMessageException(parent.GetLocalizedText(StringKey.msgGeneralWebApiError));
            rtmpUrl = Channel.RtmpUrl;
            streamName = Channel.StreamName;
            return true;
        }

        public override void OnAfterStreamStop(StartStreamArgs args)
        {
            Call<TranscoderAnswer>("PUT", "transcoders/" + ChannelId + "/stop");
        }

        /// <summary>
        /// The transcoder's state ("started", "stopped", ...), "not-found" when the site no longer
        /// knows it, null when it cannot tell.
        /// </summary>
        public string GetState()
        {
            var answer = Call<TranscoderAnswer>("GET", "transcoders/" + ChannelId + "/state");
            if (answer == null)
                return null;
            if (answer.StatusCode == HttpStatusCode.NotFound)
                return "not-found";
            return answer.IsSuccessful ? answer.transcoder.state : null;
        }
        #endregion
    }
}
