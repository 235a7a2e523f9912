/*
 * The form's Sina account. It is authorized through the site's authorize page (OAuth authorization
 * code) and kept, with the user's name, channel page and the "details before every broadcast" flag,
 * in the host's profile data of the service. A start creates the live stream at the site, asking
 * for game and description first when the flag is set, and hands the host its RTMP URL and key; the
 * stop ends the live stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.StreamingSdk;

namespace Sina
{
    public class SinaAuth : StreamAuth
    {
        #region Declarations
        private const string AccessTokenKey = "access_token";
        private const string UidKey = "uid";
        private const string UsernameKey = "username";
        private const string ChannelPageKey = "channel_page";
        private const string SetDetailsKey = "SetDetailsBeforeStreaming";

        private readonly SinaProps parent;
        /// <summary>The profile data is read once, when first needed (the host is set by then).</summary>
        private bool loaded;
        private string accessToken, uid, username, channelPageUrl;
        private bool hasSavedProfile, setDetailsBeforeStreaming;
        /// <summary>What the current start announces, and the live stream it created.</summary>
        private StreamDetails details;
        private string liveId;
        #endregion

        #region Constructor
        public SinaAuth(SinaProps parent)
        {
            this.parent = parent;
        }
        #endregion

        #region Properties
        /// <summary>One Sina account serves all the host's Sina channels.</summary>
        private string ProfileId
        {
            get { return parent.mServiceId.ToString(); }
        }

        /// <summary>True once the form was saved with OK.</summary>
        public bool HasSavedProfile
        {
            get { Load(); return hasSavedProfile; }
        }

        public bool HasSavedAuthentication
        {
            get { Load(); return !string.IsNullOrEmpty(accessToken); }
        }

        public bool SetDetailsBeforeStreaming
        {
            get { Load(); return setDetailsBeforeStreaming; }
            set { Load(); setDetailsBeforeStreaming = value; }
        }

        public new string Username
        {
            get { Load(); return username; }
        }

        /// <summary>The account's channel page; null when unknown.</summary>
        public string ChannelPageUrl
        {
            get { Load(); return channelPageUrl; }
        }
        #endregion

        #region Profile
        private void Load()
        {
            if (loaded) return;
            loaded = true;
            accessToken = parent.GetProfileDataUpdatable<string>(ProfileId, AccessTokenKey);
            uid = parent.GetProfileDataUpdatable<string>(ProfileId, UidKey);
            username = parent.GetProfileDataUpdatable<string>(ProfileId, UsernameKey);
            channelPageUrl = parent.GetProfileDataUpdatable<string>(ProfileId, ChannelPageKey);
            var setDetails = parent.GetProfileDataUpdatable<object>(ProfileId, SetDetailsKey);
            hasSavedProfile = setDetails != null;
            setDetailsBeforeStreaming = setDetails is bool && (bool)setDetails;
        }

        public void SaveProfileData()
        {
            parent.SetProfileData(ProfileId, SetDetailsKey, SetDetailsBeforeStreaming);
            hasSavedProfile = true;
            SaveAuthentication();
        }

        /// <summary>An authorization is kept at once; a cleared one is erased.</summary>
        private void SaveAuthentication()
        {
            parent.SetProfileData(ProfileId, AccessTokenKey, accessToken);
            parent.SetProfileData(ProfileId, UidKey, uid);
            parent.SetProfileData(ProfileId, UsernameKey, username);
            parent.SetProfileData(ProfileId, ChannelPageKey, channelPageUrl);
        }

        /// <summary>The user's name and channel page as the site has them now; unchanged when it cannot tell.</summary>
        public void RefreshProfileData()
        {
            try
            {
                LoadUser();
            }
            catch (Exception ex) when (ex is ApiException || ex is WebException)
            {
                Utils.LogException(ex);
            }
        }

        private void LoadUser()
        {
            var user = Api.GetUser(accessToken, uid);
            username = user.name;
            channelPageUrl = user.channel_page;
        }
        #endregion

        #region Authorization
        /// <summary>
        /// Deauthorizes an authorized account, else authorizes one through the site's authorize
        /// page. A refusal or failure is shown and leaves the account unauthorized.
        /// </summary>
        public void ToggleAuthentication()
        {
            if (HasSavedAuthentication)
            {
                accessToken = uid = username = channelPageUrl = null;
            }
            else
            {
                if (!parent.CheckPort443Int(false))
                {
                    parent.ShowPrompt_Port443BlockedInt(parent.GetFormHandle());
                    return;
                }
                try
                {
                    var code = GetAuthorizationCode();
                    if (string.IsNullOrEmpty(code)) return;
                    var token = Api.GetAccessToken(code);
                    accessToken = token.access_token;
                    uid = token.uid;
                    LoadUser();
                }
                catch (Exception ex) when (ex is ApiException || ex is WebException)
                {
                    accessToken = uid = null;
                    ShowApiError(ex);
                    return;
                }
            }
            SaveAuthentication();
        }

        /// <summary>
        /// The code the authorize page gives a browser that is signed in to the site. When the page
        /// shows itself instead (sign-in), the user opens it and pastes the code or the address it
        /// led to. Null when the user cancels or the page answers with an error, which is shown.
        /// </summary>
        private string GetAuthorizationCode()
        {
            var address = Api.GetAuthorizeRedirect();
            if (address == null)
            {
                using (var prompt = new PromptDialog(parent.GetLocalizedText(StringKey.lblAuthorizeCode), new[] { "Authorize page:", "Code:" }, new[] { Api.GetAuthorizeUrl(), "" }))
                {
                    if (prompt.ShowDialog(parent.GetFormHandle()) != DialogResult.OK) return null;
                    address = prompt.Values[1];
                }
            }
            var query = HttpUtility.ParseQueryString(address.Contains("?") ? address.Substring(address.IndexOf('?') + 1) : "code=" + address);
            if (query["error"] != null)
            {
                parent.ShowError(query["error_description"] ?? query["error"]);
                return null;
            }
            return query["code"];
        }

        /// <summary>True when the site accepts the held token; else it says why and answers false.</summary>
        public bool CheckAuthorizationState()
        {
            if (HasSavedAuthentication)
            {
                try
                {
                    LoadUser();
                    return true;
                }
                catch (Exception ex) when (ex is ApiException || ex is WebException)
                {
                    if (!(ex is ApiException) || ((ApiException)ex).Status != 401)
                    {
                        ShowApiError(ex);
                        return false;
                    }
                }
            }
            parent.ShowError(StringKey.msgAuthorizationRequired);
            return false;
        }

        /// <summary>The site's message, or the host's text when the site was not reached.</summary>
        private void ShowApiError(Exception ex)
        {
            Utils.LogException(ex);
            if (ex is ApiException)
                parent.ShowError(ex.Message);
            else
                parent.ShowError(StringKey.msgGeneralWebApiError);
        }
        #endregion

        #region Stream
        /// <summary>The account's live channels (name -> id); none without authorization or an answer.</summary>
        public override Dictionary<string, string> GetChannels()
        {
            var channels = new Dictionary<string, string>();
            if (!HasSavedAuthentication) return channels;
            try
            {
                foreach (var channel in Api.GetChannels(accessToken))
                    channels[channel.name] = channel.id;
            }
            catch (Exception ex) when (ex is ApiException || ex is WebException)
            {
                Utils.LogException(ex);
            }
            return channels;
        }

        /// <summary>An empty game is fine; any other must be in the site's game list.</summary>
        public bool CheckStreamDetails(StreamDetails streamDetails)
        {
            if (string.IsNullOrEmpty(streamDetails.GameName)) return true;
            try
            {
                if (Api.FindGames(streamDetails.GameName).Any(g => string.Equals(g.name, streamDetails.GameName, StringComparison.OrdinalIgnoreCase)))
                    return true;
                parent.ShowError(string.Format(parent.GetLocalizedText(StringKey.msgUnknownGame), streamDetails.GameName));
            }
            catch (Exception ex) when (ex is ApiException || ex is WebException)
            {
                ShowApiError(ex);
            }
            return false;
        }

        /// <summary>A start needs an authorized account; the stream itself is made by GetRtmp.</summary>
        public override bool CheckRtmp()
        {
            return HasSavedAuthentication;
        }

        /// <summary>
        /// Announces the channel's game and description, or those the user gives now when they are
        /// set before every broadcast (a bandwidth test asks nothing); cancelling that cancels the
        /// start. A failure at the site goes to args.Exception.
        /// </summary>
        public override bool GetRtmp(StartStreamArgs args)
        {
            if (args.Channel != null) Channel = args.Channel;
            details = new StreamDetails { GameName = Channel.StreamChannel, Description = Channel.Description };
            if (SetDetailsBeforeStreaming && !args.xsplitbwtest && !AskStreamDetails(details))
            {
                args.Cancel = true;
                args.Exception = new HandledException("No broadcast details were given.");
                return false;
            }
            try
            {
                return base.GetRtmp(args);
            }
            catch (Exception ex) when (ex is ApiException || ex is WebException)
            {
                Utils.LogException(ex);
                args.Exception = new ShowMessageException(ex is ApiException ? ex.Message : parent.GetLocalizedText(StringKey.msgGeneralWebApiError), ex);
                return false;
            }
        }

        /// <summary>Creates the live stream of the details GetRtmp(args) set: its RTMP URL and key.</summary>
        public override bool GetRtmp(out string rtmpUrl, out string streamName)
        {
            var live = Api.CreateLive(accessToken, details.GameName, details.Description);
            liveId = live.id;
            rtmpUrl = live.rtmp_url;
            streamName = live.stream_key;
            return !string.IsNullOrEmpty(rtmpUrl) && !string.IsNullOrEmpty(streamName);
        }

        /// <summary>Ends the live stream the start created.</summary>
        public override void OnAfterStreamStop(StartStreamArgs args)
        {
            if (liveId == null) return;
            try
            {
                Api.EndLive(accessToken, liveId);
            }
            catch (Exception ex) when (ex is ApiException || ex is WebException)
            {
                Utils.LogException(ex);
            }
            liveId = null;
        }

        /// <summary>
        /// Asks for game and description over the host's main window, on its thread, until the
        /// site knows the game; false when the user cancels.
        /// </summary>
        private bool AskStreamDetails(StreamDetails streamDetails)
        {
            var owner = parent.GetMainForm();
            var given = false;
            Action ask = () =>
            {
                do
                {
                    using (var prompt = new PromptDialog(parent.Text, new[] { "Game Name:", "Description:" }, new[] { streamDetails.GameName, streamDetails.Description }))
                    {
                        if (prompt.ShowDialog(owner) != DialogResult.OK) return;
                        streamDetails.GameName = prompt.Values[0];
                        streamDetails.Description = prompt.Values[1];
                    }
                } while (!CheckStreamDetails(streamDetails));
                given = true;
            };
            if (owner.InvokeRequired)
                owner.Invoke(ask);
            else
                ask();
            return given;
        }
        #endregion
    }
}
