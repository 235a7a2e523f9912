/*
 * Talks to the service's API for the properties form: every call signs in with Username and
 * Password first and uses the token it gets. It lists the account's channels (name -> id), gets the
 * publish URL and stream name of StreamChannel with the Flash buffer time, the resolution and the
 * channel's auto on-demand flag, and posts status texts to StreamChannel. The API's address is the
 * setting LIVESTREAMAPIURL. A refusal of the service becomes a ShowMessageException with its text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using BriviRa.Quamelix.AddinFramework;

namespace BriviRa.Quamelix.AddIn
{
    public class OAuthLivestream : OAuth
    {
        #region Constructor
        /// <summary>
        /// The form keeps this object in step with its channel; nothing of the form is needed here.
        /// </summary>
        public OAuthLivestream(frmLivestreamProps parent)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// The API's base address, ending in "/".
        /// </summary>
        internal static string ApiUrl
        {
            get { return StaticClass.CheckConfig("LIVESTREAMAPIURL", "livestreamapiurl", "https://livestreamapis.com/v3/"); }
        }

        public int VideoWidth { get; set; }
        public int VideoHeight { get; set; }
        public string BufferTime { get; set; }
        #endregion

        #region Channels
        /// <summary>
        /// The account's channels, name -> id; nothing without a user name and password.
        /// </summary>
        public override Dictionary<string, string> GetChannels()
        {
            var list = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password))
                return list;
            foreach (var channel in Send<ChannelsJson>("GET", "channels?token=" + Login(), null).channels)
                list[channel.name] = channel.id;
            return list;
        }

        /// <summary>
        /// A start needs a chosen channel and a sign-in the service accepts.
        /// </summary>
        public override bool CheckRtmp()
        {
            if (string.IsNullOrEmpty(StreamChannel))
                return false;
            try
            {
                Login();
                return true;
            }
            catch (ShowMessageException ex)
            {
                Utils.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// The publish URL and stream name of StreamChannel for the current buffer time,
        /// resolution and auto on-demand flag.
        /// </summary>
        public override bool GetRtmp(out string rtmpUrl, out string streamName)
        {
            string path = string.Format("channels/{0}/publish?token={1}&bufferTime={2}&width={3}&height={4}&autoVOD={5}",
                Escape(StreamChannel), Login(), Escape(BufferTime), VideoWidth, VideoHeight, Escape(Channel.GetRtmpConfig("autoVOD")));
            var publish = Send<PublishJson>("GET", path, null);
            rtmpUrl = publish.rtmpUrl;
            streamName = publish.streamName;
            return !string.IsNullOrEmpty(rtmpUrl) && !string.IsNullOrEmpty(streamName);
        }
        #endregion

        #region Status
        /// <summary>
        /// Posts statusText to StreamChannel; false when the service refuses it or cannot be
        /// reached.
        /// </summary>
        public bool UpdateChannel(string statusText)
        {
            try
            {
                Send<object>("POST", string.Format("channels/{0}/status?token={1}", Escape(StreamChannel), Login()), "status=" + Escape(statusText));
                return true;
            }
            catch (Exception ex) when (ex is WebException || ex is ShowMessageException)
            {
                Utils.LogException(ex);
                return false;
            }
        }
        #endregion

        #region Requests
        /// <summary>
        /// Signs in with Username and Password and gives the token.
        /// </summary>
        private string Login()
        {
            return Send<LoginJson>("POST", "login", "username=" + Escape(Username) + "&password=" + Escape(Password)).token;
        }

        private static string Escape(string value)
        {
            return Uri.EscapeDataString(value ?? "");
        }

        /// <summary>
        /// Sends a request (a form body when given) and reads the JSON answer. An answer with an
        /// error status throws a ShowMessageException with the service's message; no answer at all
        /// throws the WebException.
        /// </summary>
        private static T Send<T>(string method, string path, string form)
        {
            var request = (HttpWebRequest)System.Net.WebRequest.Create(ApiUrl + path);
            request.Method = method;
            try
            {
                if (form != null)
                {
                    byte[] body = Encoding.UTF8.GetBytes(form);
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.ContentLength = body.Length;
                    using (var stream = request.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                }
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return new JavaScriptSerializer().Deserialize<T>(reader.ReadToEnd());
            }
            catch (WebException ex) when (ex.Response != null)
            {
                ErrorJson error = null;
                using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                {
                    try
                    {
                        error = new JavaScriptSerializer().Deserialize<ErrorJson>(reader.ReadToEnd());
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                // An answer that is not the service's {error, message} keeps the original failure.
                if (error == null || string.IsNullOrEmpty(error.message))
                    throw;
                throw new ShowMessageException(error.message, ex);
            }
        }
        #endregion

        #region Answers
        public class LoginJson
        {
            public string token;
        }

        public class ChannelJson
        {
            public string id;
            public string name;
        }

        public class ChannelsJson
        {
            public List<ChannelJson> channels;
        }

        public class PublishJson
        {
            public string rtmpUrl;
            public string streamName;
        }

        public class ErrorJson
        {
            public string message;
        }
        #endregion
    }
}
