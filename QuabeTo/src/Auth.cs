/*
 * Sign-in and API calls for the site. One object is both the form's oauth and its StreamAuth: it
 * gets a token for a username and password, keeps it in the host's account profiles, lists the
 * account's channels, hands the host a channel's publish URL and stream key, and reads the live
 * viewer count. The client id comes from the QUABETOCLIENTID setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.StreamingSdk;
using XSplit.ControlLibrary;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;

namespace QuabeTo
{
    public class Auth : StreamAuth
    {
        #region Declarations
        private static readonly string ClientId = StaticClass.CheckConfig("QUABETOCLIENTID", "quabetoclientid", "YOUR_CLIENT_ID");

        private readonly frmQuabeTo parent;
        private AccessTokenJson accessTokenJson;
        #endregion

        #region Constructor
        public Auth(frmQuabeTo parent)
        {
            this.parent = parent;
        }
        #endregion

        #region Token
        /// <summary>
        /// Setting a token also sets Username from it, so the form saves it under the same key it
        /// later loads it from.
        /// </summary>
        public AccessTokenJson AccessTokenJson
        {
            get { return accessTokenJson; }
            set
            {
                accessTokenJson = value;
                if (value != null)
                    Username = value.username;
            }
        }

        public bool IsAuthorized
        {
            get { return AccessTokenJson != null && !string.IsNullOrEmpty(AccessTokenJson.access_token); }
        }

        public void LoadToken(ServiceProperties data)
        {
            AccessTokenJson = new AccessTokenJson
            {
                username = data.GetStringProperty("username"),
                access_token = data.GetStringProperty("access_token"),
                refresh_token = data.GetStringProperty("refresh_token")
            };
        }

        public ServiceProperties CreateNewAccount()
        {
            var data = new ServiceProperties();
            data.SetStringProperty("username", Username);
            data.SetStringProperty("access_token", AccessTokenJson.access_token);
            data.SetStringProperty("refresh_token", AccessTokenJson.refresh_token);
            return data;
        }

        /// <summary>
        /// Never null and never throws: when the site refuses or cannot be reached, the reason is
        /// shown and an empty token is returned.
        /// </summary>
        public AccessTokenJson GetNewToken(string user, string pass)
        {
            Password = pass;
            var url = Urls.TokenUrl
                + "&" + UrlParams.Username + "=" + Uri.EscapeDataString(user)
                + "&" + UrlParams.Password + "=" + Uri.EscapeDataString(pass)
                + "&" + UrlParams.ClientID + "=" + Uri.EscapeDataString(ClientId)
                + "&" + UrlParams.Scope + "=" + Uri.EscapeDataString(Scopes.UserRead + " " + Scopes.ChannelRead)
                + "&" + UrlParams.ResponseType + "=" + ResponseTypes.Token;
            try
            {
                return Get<AccessTokenJson>(url);
            }
            catch (ShowMessageException ex)
            {
                frmMessageBox.Show(ex.Message, parent.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch (Exception ex) when (ex is WebException || ex is ArgumentException || ex is InvalidOperationException)
            {
                Utils.LogException(ex);
                frmMessageBox.Show(parent.GetLocalizedText("msgGeneralWebApiError"), parent.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            return new AccessTokenJson();
        }
        #endregion

        #region Channels and stream
        /// <summary>The account's channels, name -> id; none without a token.</summary>
        public override Dictionary<string, string> GetChannels()
        {
            var channels = new Dictionary<string, string>();
            if (!IsAuthorized)
                return channels;

            var json = Get<ChannelsJson>(Urls.GetChannelsUrl + "?" + UrlParams.OauthToken + "=" + Uri.EscapeDataString(AccessTokenJson.access_token));
            foreach (var channel in json.channels)
                channels[channel.name] = channel.id;
            return channels;
        }

        /// <summary>A hidden form never loaded its token: the stored one is loaded here.</summary>
        public override bool CheckRtmp()
        {
            if (!IsAuthorized)
                parent.LoadTokenCredentials();
            return IsAuthorized;
        }

        public override bool GetRtmp(out string rtmpUrl, out string streamName)
        {
            rtmpUrl = streamName = null;
            if (!IsAuthorized)
                return false;

            var json = Get<PublishUrlJson>(Urls.GetPublishUrl + "?" + TokenAndChannelId);
            rtmpUrl = json.rtmp_url;
            streamName = json.stream_key;
            return !string.IsNullOrEmpty(rtmpUrl) && !string.IsNullOrEmpty(streamName);
        }

        /// <summary>The live channel with its viewer count; null when it cannot be read.</summary>
        public ChannelJson GetChannelInfo()
        {
            if (!IsAuthorized || Channel == null)
                return null;
            try
            {
                return Get<ChannelJson>(Urls.GetLiveChannelUrl + "?" + TokenAndChannelId);
            }
            catch (Exception ex) when (ex is WebException || ex is ArgumentException || ex is InvalidOperationException)
            {
                Utils.LogException(ex);
                return null;
            }
        }

        private string TokenAndChannelId
        {
            get { return string.Format(UrlParams.TokenAndChannelId, Uri.EscapeDataString(AccessTokenJson.access_token), Uri.EscapeDataString(Channel.StreamChannel)); }
        }
        #endregion

        #region Web
        /// <summary>
        /// GET and read the JSON answer. A refusal that carries a message throws a
        /// ShowMessageException with it; other failures throw their WebException.
        /// </summary>
        private static T Get<T>(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            try
            {
                using (var response = request.GetResponse())
                    return new JavaScriptSerializer().Deserialize<T>(ReadBody(response));
            }
            catch (WebException ex) when (ex.Response != null)
            {
                ErrorJson error = null;
                try
                {
                    error = new JavaScriptSerializer().Deserialize<ErrorJson>(ReadBody(ex.Response));
                }
                catch (ArgumentException)
                {
                }
                if (error == null || string.IsNullOrEmpty(error.message))
                    throw;
                throw new ShowMessageException(error.message, ex);
            }
        }

        private static string ReadBody(WebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }
        #endregion
    }
}
