/*
 * The site's web API. Its REST base is the setting SINAAPIURL and its OAuth base (authorize and
 * access_token) the setting SINAAUTHURL, both ending in "/"; the app's client id and secret are the
 * settings SINACLIENTID and SINACLIENTSECRET. A failed call that reached the site throws an
 * ApiException with the site's message; one that did not is tried MaxConnectionAttempts times,
 * then its WebException is thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using BriviRa.Quamelix.AddinFramework;

namespace Sina
{
    static class Api
    {
        #region Settings

        /// <summary>Milliseconds one request may take.</summary>
        public static int Timeout { private get; set; } = 6000;

        public static int MaxConnectionAttempts { private get; set; } = 1;

        /// <summary>The page the authorize page sends the code to; the app registered it with the site.</summary>
        public const string RedirectUri = "https://api.weibo.com/oauth2/default.html";

        private static string ApiUrl
        {
            get { return StaticClass.CheckConfig("SINAAPIURL", "sinaapiurl", "https://api.weibo.com/2/"); }
        }

        private static string AuthUrl
        {
            get { return StaticClass.CheckConfig("SINAAUTHURL", "sinaauthurl", "https://api.weibo.com/oauth2/"); }
        }

        private static string ClientId
        {
            get { return StaticClass.CheckConfig("SINACLIENTID", "sinaclientid", "YOUR_CLIENT_ID"); }
        }

        private static string ClientSecret
        {
            get { return StaticClass.CheckConfig("SINACLIENTSECRET", "sinaclientsecret", "YOUR_CLIENT_SECRET"); }
        }

        #endregion

        #region Calls

        public static string GetRegisterUrl()
        {
            return "https://weibo.com/signup/signup.php";
        }

        public static string GetAuthorizeUrl()
        {
            return AuthUrl + "authorize?response_type=code&client_id=" + Uri.EscapeDataString(ClientId) + "&redirect_uri=" + Uri.EscapeDataString(RedirectUri);
        }

        /// <summary>
        /// Where the authorize page sends a browser that is signed in to the site, without going
        /// there; null when it shows a page instead (sign-in, an error).
        /// </summary>
        public static string GetAuthorizeRedirect()
        {
            var request = (HttpWebRequest)WebRequest.Create(GetAuthorizeUrl());
            request.AllowAutoRedirect = false;
            request.Timeout = Timeout;
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                    return (int)response.StatusCode / 100 == 3 ? response.Headers["Location"] : null;
            }
            catch (WebException ex) when (ex.Response != null)
            {
                ex.Response.Close();
                return null;
            }
        }

        public static TokenJson GetAccessToken(string code)
        {
            return Call<TokenJson>("POST", AuthUrl + "access_token", "grant_type=authorization_code&client_id=" + Uri.EscapeDataString(ClientId)
                + "&client_secret=" + Uri.EscapeDataString(ClientSecret) + "&code=" + Uri.EscapeDataString(code) + "&redirect_uri=" + Uri.EscapeDataString(RedirectUri));
        }

        public static UserJson GetUser(string accessToken, string uid)
        {
            return Call<UserJson>("GET", ApiUrl + "users/show?access_token=" + Uri.EscapeDataString(accessToken) + "&uid=" + Uri.EscapeDataString(uid), null);
        }

        public static List<NamedJson> GetChannels(string accessToken)
        {
            return Call<ListJson>("GET", ApiUrl + "live/channels?access_token=" + Uri.EscapeDataString(accessToken), null).channels;
        }

        /// <summary>The games whose names hold the text.</summary>
        public static List<NamedJson> FindGames(string text)
        {
            return Call<ListJson>("GET", ApiUrl + "live/games?q=" + Uri.EscapeDataString(text), null).games;
        }

        public static LiveJson CreateLive(string accessToken, string game, string description)
        {
            return Call<LiveJson>("POST", ApiUrl + "live/create", "access_token=" + Uri.EscapeDataString(accessToken)
                + "&game=" + Uri.EscapeDataString(game ?? "") + "&description=" + Uri.EscapeDataString(description ?? ""));
        }

        public static void EndLive(string accessToken, string id)
        {
            Call<LiveJson>("POST", ApiUrl + "live/end", "access_token=" + Uri.EscapeDataString(accessToken) + "&id=" + Uri.EscapeDataString(id));
        }

        #endregion

        #region Requests

        /// <summary>A request with an optional form body; the JSON answer as T.</summary>
        private static T Call<T>(string method, string url, string form)
        {
            for (var attempt = 1; ; attempt++)
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                request.Timeout = Timeout;
                try
                {
                    if (form != null)
                    {
                        var body = Encoding.UTF8.GetBytes(form);
                        request.ContentType = "application/x-www-form-urlencoded";
                        request.ContentLength = body.Length;
                        using (var stream = request.GetRequestStream())
                            stream.Write(body, 0, body.Length);
                    }
                    using (var response = request.GetResponse())
                        return new JavaScriptSerializer().Deserialize<T>(ReadAll(response));
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    using (var response = ex.Response)
                        throw new ApiException((int)((HttpWebResponse)response).StatusCode, ErrorMessage(ReadAll(response)), ex);
                }
                catch (WebException) when (attempt < MaxConnectionAttempts)
                {
                }
            }
        }

        private static string ReadAll(WebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        /// <summary>The message of an error answer ({error, message} or {error, error_description}), else its text.</summary>
        private static string ErrorMessage(string body)
        {
            try
            {
                var error = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(body);
                object message;
                if (error != null && (error.TryGetValue("message", out message) || error.TryGetValue("error_description", out message) || error.TryGetValue("error", out message)))
                    return Convert.ToString(message);
            }
            catch (ArgumentException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            return body;
        }

        #endregion
    }

    /// <summary>An error answer of the site.</summary>
    public class ApiException : Exception
    {
        public ApiException(int status, string message, Exception innerException)
            : base(message, innerException)
        {
            Status = status;
        }

        public int Status { get; private set; }
    }

    #region Answers

    public class TokenJson
    {
        public string access_token;
        public string uid;
    }

    public class UserJson
    {
        public string name;
        public string channel_page;
    }

    public class NamedJson
    {
        public string id;
        public string name;
    }

    public class ListJson
    {
        public List<NamedJson> channels;
        public List<NamedJson> games;
    }

    public class LiveJson
    {
        public string id;
        public string rtmp_url;
        public string stream_key;
    }

    #endregion
}
