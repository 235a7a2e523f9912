/*
 * The service's web API. Its base address is the setting TALKTVAPIURL (ending in "/"), read on every
 * call. Every answer is a JSON object with "success" and, on failure, "msg"; a refusal is such an
 * answer, not an HTTP error. Only WebException (no answer, or an HTTP error) and HttpParseException
 * (an answer that is not the expected JSON) leave this class, and no method returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

using BriviRa.Quamelix.AddinFramework;

namespace TalkTV
{
    static class Api
    {
        public const string REGISTER_URL = "https://www.talktv.vn/register";

        static string BaseUrl
        {
            get { return StaticClass.CheckConfig("TALKTVAPIURL", "talktvapiurl", "https://api.talktv.vn/"); }
        }

        #region Calls
        public static RProviderSettings GetProviderSettings()
        {
            return Call<RProviderSettings>("GET", "settings", null);
        }

        /// <summary>On success games is never null.</summary>
        public static RGameList GetGameList()
        {
            RGameList response = Call<RGameList>("GET", "games", null);
            if (response.success && response.games == null)
                response.games = new List<string>();
            return response;
        }

        /// <summary>Sets the game of the account's channel; a wrong user name or password is refused.</summary>
        public static Response UpdateChannel(string user, string pass, string game)
        {
            return Call<Response>("POST", "channel/update", Form("user", user, "pass", pass, "game", game));
        }

        public static RLogin Login(string user, string pass)
        {
            return Call<RLogin>("POST", "login", Form("user", user, "pass", pass));
        }

        /// <summary>The channels of the account the token was given to.</summary>
        public static RChannelList GetChannels(string token)
        {
            return Call<RChannelList>("GET", "channels?token=" + Uri.EscapeDataString(token), null);
        }

        public static RIngest GetIngest(string token, string channelId)
        {
            return Call<RIngest>("GET", "channels/" + Uri.EscapeDataString(channelId) + "/ingest?token=" + Uri.EscapeDataString(token), null);
        }

        /// <summary>The public viewer count and live state of a channel.</summary>
        public static RStats GetStats(string channelId)
        {
            return Call<RStats>("GET", "channels/" + Uri.EscapeDataString(channelId) + "/stats", null);
        }
        #endregion

        #region Web
        static string Form(params string[] namesAndValues)
        {
            StringBuilder form = new StringBuilder();
            for (int i = 0; i < namesAndValues.Length; i += 2)
                form.Append(i == 0 ? "" : "&").Append(namesAndValues[i]).Append('=').Append(HttpUtility.UrlEncode(namesAndValues[i + 1] ?? string.Empty));
            return form.ToString();
        }

        /// <summary>Sends the request (a form body when given) and reads the answer as T.</summary>
        static T Call<T>(string method, string path, string form) where T : Response
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(BaseUrl + path);
            request.Method = method;
            if (form != null)
            {
                byte[] body = Encoding.UTF8.GetBytes(form);
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
            }

            string text;
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                text = reader.ReadToEnd();

            T answer;
            try
            {
                answer = new JavaScriptSerializer().Deserialize<T>(text);
            }
            catch (ArgumentException ex)
            {
                throw new HttpParseException(ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                throw new HttpParseException(ex.Message);
            }
            if (answer == null)
                throw new HttpParseException("The answer of " + path + " is empty.");
            return answer;
        }
        #endregion
    }

    #region Answers
    public class Response
    {
        public bool success;
        public string msg;
    }

    public class RProviderSettings : Response
    {
        public ProviderSettings settings;
    }

    public class ProviderSettings
    {
        public string register_url;
    }

    public class RGameList : Response
    {
        public List<string> games;
    }

    public class RLogin : Response
    {
        public string token;
    }

    public class RChannelList : Response
    {
        public List<RChannel> channels;
    }

    public class RChannel
    {
        public string id;
        public string name;
    }

    public class RIngest : Response
    {
        public string rtmp_url;
        public string stream_key;
    }

    public class RStats : Response
    {
        public bool live;
        public int viewers;
    }
    #endregion
}
