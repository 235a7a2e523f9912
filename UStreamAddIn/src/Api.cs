/*
 * The site's web API, one instance per OAuthUStream. The REST base (setting USTREAMAPIURL, ending
 * in "/") serves the token route and the user, channel and ingest routes; the authorize page is the
 * setting USTREAMAUTHURL. The add-in's client id and secret are the settings USTREAMCLIENTID and
 * USTREAMCLIENTSECRET. A refused call throws an ApiException with the site's message; an
 * unreachable site throws the WebException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using BriviRa.Quamelix.AddinFramework;

namespace UStreamAddIn
{
    internal class Api
    {
        #region Declarations
        /// <summary>The RTMP user agent the host connects with.</summary>
        public static string FlashVer = "FMLE/3.0 (compatible; FMSc/1.0)";

        /// <summary>Where the authorize page sends the browser; never loaded, its query carries the code.</summary>
        public const string REDIRECT_URI = "http://localhost/ustream/authorized";

        private readonly string apiUrl = StaticClass.CheckConfig("USTREAMAPIURL", "ustreamapiurl", "https://api.ustream.tv/");
        private readonly string authUrl = StaticClass.CheckConfig("USTREAMAUTHURL", "ustreamauthurl", "https://www.ustream.tv/oauth2/authorize");
        private readonly string clientId = StaticClass.CheckConfig("USTREAMCLIENTID", "ustreamclientid", "");
        private readonly string clientSecret = StaticClass.CheckConfig("USTREAMCLIENTSECRET", "ustreamclientsecret", "");
        #endregion

        #region Authorization
        public string AuthorizeUrl
        {
            get
            {
                return authUrl + "?response_type=code&client_id=" + Uri.EscapeDataString(clientId) + "&redirect_uri=" + Uri.EscapeDataString(REDIRECT_URI);
            }
        }

        /// <summary>
        /// Requests the authorize page without following its redirect and takes the code from the
        /// redirect. Null when there is none; error then tells why.
        /// </summary>
        public string RequestAuthorizationCode(out string error)
        {
            var request = (HttpWebRequest)WebRequest.Create(AuthorizeUrl);
            request.AllowAutoRedirect = false;
            try
            {
                using (var response = request.GetResponse())
                {
                    var location = response.Headers[HttpResponseHeader.Location];
                    var query = HttpUtility.ParseQueryString(location == null ? "" : new Uri(location).Query);
                    error = query["error_description"] ?? query["error"] ?? (query["code"] == null ? "The authorize page did not redirect." : null);
                    return query["code"];
                }
            }
            catch (WebException ex)
            {
                error = ErrorOf(ex);
                return null;
            }
        }

        public TokenJson GetToken(string code)
        {
            return Call<TokenJson>("oauth2/token", "grant_type=authorization_code&code=" + Uri.EscapeDataString(code) + "&redirect_uri=" + Uri.EscapeDataString(REDIRECT_URI));
        }

        public TokenJson RefreshToken(string refreshToken)
        {
            return Call<TokenJson>("oauth2/token", "grant_type=refresh_token&refresh_token=" + Uri.EscapeDataString(refreshToken));
        }
        #endregion

        #region User and channels
        public UserJson GetUser(string accessToken)
        {
            return Call<UserJson>("users/self.json?access_token=" + Uri.EscapeDataString(accessToken), null);
        }

        public ChannelsJson GetChannels(string accessToken)
        {
            return Call<ChannelsJson>("users/self/channels.json?access_token=" + Uri.EscapeDataString(accessToken), null);
        }

        public IngestJson GetIngest(string accessToken, string channelId)
        {
            return Call<IngestJson>("channels/" + Uri.EscapeDataString(channelId) + "/ingest.json?access_token=" + Uri.EscapeDataString(accessToken), null);
        }

        public ChannelJson GetChannel(string accessToken, string channelId)
        {
            return Call<ChannelJson>("channels/" + Uri.EscapeDataString(channelId) + ".json?access_token=" + Uri.EscapeDataString(accessToken), null);
        }
        #endregion

        #region Requests
        /// <summary>GET the route, or POST the form with the client's credentials when form is set.</summary>
        private T Call<T>(string route, string form)
        {
            var request = (HttpWebRequest)WebRequest.Create(apiUrl + route);
            try
            {
                if (form != null)
                {
                    var body = Encoding.UTF8.GetBytes(form + "&client_id=" + Uri.EscapeDataString(clientId) + "&client_secret=" + Uri.EscapeDataString(clientSecret));
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    using (var stream = request.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                }
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return new JavaScriptSerializer().Deserialize<T>(reader.ReadToEnd());
            }
            catch (WebException ex)
            {
                if (ex.Response == null)
                    throw;
                throw new ApiException(ErrorOf(ex), ex);
            }
        }

        /// <summary>The message of the site's error answer, else the exception's.</summary>
        private static string ErrorOf(WebException ex)
        {
            if (ex.Response == null)
                return ex.Message;
            try
            {
                using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                {
                    var error = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(reader.ReadToEnd());
                    object message;
                    if (error != null && (error.TryGetValue("message", out message) || error.TryGetValue("error", out message)) && message is string)
                        return (string)message;
                    return ex.Message;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is InvalidOperationException)
            {
                return ex.Message;
            }
        }
        #endregion
    }

    /// <summary>A call the site refused; the host shows its message as it is.</summary>
    internal class ApiException : ShowMessageException
    {
        public ApiException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    #region Responses
    internal class TokenJson
    {
        public string access_token;
        public string refresh_token;
        public int expires_in;
    }

    internal class UserJson
    {
        public string id;
        public string username;
    }

    internal class ChannelsJson
    {
        public Dictionary<string, ChannelJson.Item> channels;
    }

    internal class ChannelJson
    {
        public class Item
        {
            public string id;
            public string title;
            public bool @default;
            public Stats stats;
        }

        public class Stats
        {
            public int viewer;
            public int viewer_total;
        }

        public Item channel;
    }

    internal class IngestJson
    {
        public class Item
        {
            public string rtmp_url;
            public string streaming_key;
            public Dictionary<string, string> servers;
        }

        public Item ingest;
    }
    #endregion
}
