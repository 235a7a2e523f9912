/*
 * The site's web API: sign-in with user name and password, the account's channels and a channel's
 * ingest. BaseUrl is the API's address (setting FENVOLORAPIURL, ending in "/"). A failed call
 * answers the site's error reply, or null when the site gives none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using BriviRa.Quamelix.AddinFramework;
using Fenvolor.ApiBase;

namespace Fenvolor
{
    static class Api
    {
        #region Fields
        private static readonly string BaseUrl = StaticClass.CheckConfig("FENVOLORAPIURL", "fenvolorapiurl", "https://api.fenvolor.com/v1/");
        private static int timeout = 100000;
        #endregion

        #region Properties
        /// <summary>Time limit of each call, in ms.</summary>
        public static int Timeout
        {
            set { timeout = value; }
        }

        public static string RegisterUrl
        {
            get { return "https://www.fenvolor.com/register"; }
        }
        #endregion

        #region Methods
        public static LoginResponse Login(string username, string password)
        {
            return Call<LoginResponse>("POST", "login", "username=" + Uri.EscapeDataString(username) + "&password=" + Uri.EscapeDataString(password));
        }

        public static ChannelsResponse GetChannels(string token)
        {
            return Call<ChannelsResponse>("GET", "channels?token=" + Uri.EscapeDataString(token), null);
        }

        public static IngestResponse GetIngest(string token, string channelId)
        {
            return Call<IngestResponse>("GET", "channels/" + Uri.EscapeDataString(channelId) + "/ingest?token=" + Uri.EscapeDataString(token), null);
        }

        /// <summary>
        /// Sends the form (if any) and reads the reply, an error reply too; null when the site
        /// cannot be reached or its reply is no JSON.
        /// </summary>
        private static T Call<T>(string method, string path, string form) where T : Response
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(BaseUrl + path);
                request.Method = method;
                request.Timeout = timeout;
                if (form != null)
                {
                    var body = Encoding.UTF8.GetBytes(form);
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.ContentLength = body.Length;
                    using (var stream = request.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                }
                using (var response = request.GetResponse())
                    return Read<T>(response);
            }
            catch (WebException ex)
            {
                Utils.LogException(ex);
                if (ex.Response == null)
                    return null;
                using (ex.Response)
                    return Read<T>(ex.Response);
            }
        }

        private static T Read<T>(WebResponse response) where T : Response
        {
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                try
                {
                    return new JavaScriptSerializer().Deserialize<T>(reader.ReadToEnd());
                }
                catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException)
                {
                    Utils.LogException(ex);
                    return null;
                }
            }
        }
        #endregion
    }

    /// <summary>The reply of login.</summary>
    public class LoginResponse : Response
    {
        public string token;
        public List<string> qualities;
    }

    /// <summary>The reply of channels.</summary>
    public class ChannelsResponse : Response
    {
        public List<ChannelJson> channels;
    }

    public class ChannelJson
    {
        public string id;
        public string name;
    }

    /// <summary>The reply of channels/{id}/ingest.</summary>
    public class IngestResponse : Response
    {
        public string rtmp_url;
        public string stream_key;
    }
}
