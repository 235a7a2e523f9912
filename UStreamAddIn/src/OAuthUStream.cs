/*
 * Authorization of the add-in with a Ustream account (OAuth 2 authorization code) and the account's
 * channels, ingest and viewer count. The token, its refresh token, its expiry and the account name
 * are kept in the form's profile data under the service id: read on first use, written by
 * SaveUserData (that is, only when the form is saved). An expired token is refreshed before a call.
 * A stream channel is named by its title, as the form's channel box shows it; the calls for one
 * channel take its id from the account's channel list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;

namespace UStreamAddIn
{
    internal class OAuthUStream : OAuth
    {
        #region Declarations
        private readonly UStreamProps parent;
        private string accessToken;
        private string refreshToken;
        private DateTime expires;
        private bool loaded;
        private readonly Dictionary<string, string> channelIds = new Dictionary<string, string>();
        #endregion

        #region Constructor
        public OAuthUStream(UStreamProps parent)
        {
            this.parent = parent;
            ApiInstance = new Api();
        }
        #endregion

        #region Properties
        public Api ApiInstance { get; private set; }

        /// <summary>The authorized account's name (the base Username is the host's copy of the channel's).</summary>
        public new string Username { get; set; }

        /// <summary>The title of the account's default channel, from the last channel list.</summary>
        public string DefaultChannel { get; private set; }

        public bool HasSavedAuthentication
        {
            get
            {
                LoadUserData();
                return !String.IsNullOrEmpty(accessToken);
            }
        }

        private string ProfileId
        {
            get { return parent.ServiceId.ToString(); }
        }
        #endregion

        #region Authorization
        /// <summary>
        /// Deauthorizes when authorized (the token is forgotten here, not at the site); otherwise
        /// gets a code from the authorize page, or from the user when the page gives none, and
        /// trades it for a token. A refused code is shown and leaves the add-in unauthorized.
        /// </summary>
        public void ToggleAuthentication(IWin32Window owner)
        {
            if (HasSavedAuthentication)
            {
                accessToken = refreshToken = Username = DefaultChannel = null;
                return;
            }

            string error;
            var code = ApiInstance.RequestAuthorizationCode(out error) ?? oAuth2.AskForCode(owner, ApiInstance.AuthorizeUrl, error);
            if (String.IsNullOrEmpty(code))
                return;
            try
            {
                TakeToken(ApiInstance.GetToken(code));
                Username = ApiInstance.GetUser(accessToken).username;
            }
            catch (Exception ex) when (ex is ApiException || ex is WebException)
            {
                Utils.LogException(ex);
                accessToken = refreshToken = Username = null;
                parent.ShowError(ex.Message);
            }
        }

        /// <summary>True when a token is held and the site still takes it; else shows why not.</summary>
        public bool CheckAuthorizationState()
        {
            if (HasSavedAuthentication)
            {
                try
                {
                    Username = ApiInstance.GetUser(Token()).username;
                    return true;
                }
                catch (Exception ex) when (ex is ApiException || ex is WebException)
                {
                    Utils.LogException(ex);
                }
            }
            parent.ShowError(StringKey.msgAuthorizationRequired);
            return false;
        }

        /// <summary>Stores the authorization in the profile data; an unauthorized add-in erases it.</summary>
        public void SaveUserData()
        {
            parent.SetProfileData(ProfileId, "access_token", accessToken);
            parent.SetProfileData(ProfileId, "refresh_token", refreshToken);
            parent.SetProfileData(ProfileId, "expires", accessToken == null ? (object)null : expires.Ticks);
            parent.SetProfileData(ProfileId, "username", accessToken == null ? null : Username);
        }

        private void LoadUserData()
        {
            if (loaded || parent.Host == null)
                return;
            loaded = true;
            accessToken = parent.GetProfileDataUpdatable<string>(ProfileId, "access_token");
            refreshToken = parent.GetProfileDataUpdatable<string>(ProfileId, "refresh_token");
            expires = new DateTime(parent.GetProfileDataUpdatable<long>(ProfileId, "expires"), DateTimeKind.Utc);
            Username = parent.GetProfileDataUpdatable<string>(ProfileId, "username");
        }

        private void TakeToken(TokenJson token)
        {
            accessToken = token.access_token;
            refreshToken = token.refresh_token ?? refreshToken;
            expires = DateTime.UtcNow.AddSeconds(token.expires_in);
        }

        /// <summary>The access token, refreshed first when it has expired.</summary>
        private string Token()
        {
            if (HasSavedAuthentication && DateTime.UtcNow >= expires && !String.IsNullOrEmpty(refreshToken))
                TakeToken(ApiInstance.RefreshToken(refreshToken));
            return accessToken;
        }
        #endregion

        #region Channels and stream
        /// <summary>The titles of the account's channels; none, without a call, when unauthorized.</summary>
        public override Dictionary<string, string> GetChannels()
        {
            DefaultChannel = null;
            channelIds.Clear();
            if (HasSavedAuthentication)
            {
                try
                {
                    foreach (var channel in ApiInstance.GetChannels(Token()).channels.Values)
                    {
                        channelIds[channel.title] = channel.id;
                        if (channel.@default)
                            DefaultChannel = channel.title;
                    }
                }
                catch (Exception ex) when (ex is ApiException || ex is WebException)
                {
                    Utils.LogException(ex);
                    parent.ShowError(ex.Message);
                }
            }
            return channelIds.Keys.ToDictionary(title => title);
        }

        /// <summary>The id of the channel with this title (the title itself when the account has none such).</summary>
        private string ChannelId(string title)
        {
            string id;
            if (!channelIds.TryGetValue(title, out id))
            {
                foreach (var channel in ApiInstance.GetChannels(Token()).channels.Values)
                    channelIds[channel.title] = channel.id;
                channelIds.TryGetValue(title, out id);
            }
            return id ?? title;
        }

        /// <summary>The automatic entry, then the site's ingest servers for the channel.</summary>
        public override Dictionary<string, string> GetRtmpTargets()
        {
            var targets = new Dictionary<string, string> { { parent.GetLocalizedText(StringKey.lblAutoIngestName), "" } };
            if (!HasSavedAuthentication || Channel == null || String.IsNullOrEmpty(Channel.StreamChannel))
                return targets;
            try
            {
                foreach (var server in ApiInstance.GetIngest(Token(), ChannelId(Channel.StreamChannel)).ingest.servers)
                    targets[server.Key] = server.Value;
            }
            catch (Exception ex) when (ex is ApiException || ex is WebException)
            {
                Utils.LogException(ex);
            }
            return targets;
        }

        public override bool CheckRtmp()
        {
            return HasSavedAuthentication && Channel != null && !String.IsNullOrEmpty(Channel.StreamChannel);
        }

        /// <summary>The ingest URL and stream key the site gives the channel.</summary>
        public override bool GetRtmp(out string rtmpUrl, out string streamName)
        {
            var ingest = ApiInstance.GetIngest(Token(), ChannelId(Channel.StreamChannel)).ingest;
            rtmpUrl = ingest.rtmp_url;
            streamName = ingest.streaming_key;
            return !String.IsNullOrEmpty(rtmpUrl) && !String.IsNullOrEmpty(streamName);
        }

        /// <summary>The site hands each channel its best ingest; a server picked in the list is used as it is.</summary>
        public override bool IsAutoSelectLocation(StartStreamArgs args)
        {
            return false;
        }

        public int GetViewerCount()
        {
            return ApiInstance.GetChannel(Token(), ChannelId(Channel.StreamChannel)).channel.stats.viewer;
        }
        #endregion
    }
}
