/*
 * The Graph API calls of the add-in, and its OAuth dialog address. Every call goes to
 * GraphUrl + FacebookVersion + "/" + path (setting FBGRAPHURL, ending in "/"); the OAuth dialog is
 * the setting FBAUTHURL. A reply with an error object throws FacebookApiException with its
 * message; a failed transport throws ApiException with the WebException inside.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using BriviRa.Quamelix.AddinFramework;
using FacebookLive.ApiBase;

namespace FacebookLive
{
    static class Api
    {
        #region Fields
        /// <summary>
        /// The add-in's app at the site and the page its OAuth dialog sends the token to.
        /// </summary>
        private const string AppId = "1639410446343577";
        private const string RedirectUri = "https://www.facebook.com/connect/login_success.html";

        private const string LiveVideoFields = "id,title,description,status,stream_url,secure_stream_url,permalink_url,planned_start_time,creation_time,seconds_left,live_views,is_manual_mode,stream_type,video{id,content_tags,place,privacy}";

        internal static readonly string GraphUrl = StaticClass.CheckConfig("FBGRAPHURL", "fbgraphurl", "https://graph.facebook.com/");
        private static readonly string AuthUrl = StaticClass.CheckConfig("FBAUTHURL", "fbauthurl", "https://www.facebook.com/" + FacebookVersion + "/dialog/oauth");
        private static bool showDebugMessages;
        #endregion

        #region Properties
        /// <summary>Writes each request and reply to the debug view.</summary>
        public static bool ShowDebugMessages
        {
            set { showDebugMessages = value; }
        }

        public static string FacebookVersion
        {
            get { return "v2.8"; }
        }

        /// <summary>The permissions the add-in asks for.</summary>
        public static string FacebookOutputScope
        {
            get { return "publish_actions,user_managed_groups,manage_pages,publish_pages"; }
        }

        /// <summary>The OAuth dialog, answering with an access token in the redirect.</summary>
        public static string WebServerAuthUrl
        {
            get { return AuthUrl + "?client_id=" + AppId + "&redirect_uri=" + Uri.EscapeDataString(RedirectUri) + "&response_type=token&scope=" + Uri.EscapeDataString(FacebookOutputScope); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The user (uid empty: the token's own), with pages, groups and events when withTargets.
        /// </summary>
        public static FacebookUser GetUser(string uid, string accessToken, bool withTargets)
        {
            var fields = withTargets ? "id,name,accounts{id,name,access_token,events},groups,events{id,name,is_page_owned,parent_group}" : "id,name";
            return Get<FacebookUser>(Url(string.IsNullOrEmpty(uid) ? "me" : uid, accessToken, "fields=" + fields));
        }

        public static FacebookPermissions GetPermissions(string uid, string accessToken)
        {
            return Get<FacebookPermissions>(Url(uid + "/permissions", accessToken));
        }

        public static FacebookFriends GetFriendsCount(string uid, string accessToken)
        {
            return Get<FriendsResponse>(Url(uid + "/friends", accessToken, "limit=0")).summary;
        }

        public static LiveVideos GetLiveVideos(string accessToken, string targetId)
        {
            var videos = Get<LiveVideos>(Url(targetId + "/live_videos", accessToken, "fields=" + LiveVideoFields));
            videos.data.ForEach(SetContinuous);
            return videos;
        }

        public static LiveVideo GetLiveVideo(string accessToken, string id)
        {
            var video = Get<LiveVideo>(Url(id, accessToken, "fields=" + LiveVideoFields));
            SetContinuous(video);
            return video;
        }

        /// <summary>
        /// Creates a live video on the target; the reply holds its id and stream addresses.
        /// </summary>
        public static LiveVideo CreateLiveVideo(string accessToken, string targetId, Dictionary<string, object> parameters = null)
        {
            return Post<LiveVideo>(targetId + "/live_videos", accessToken, parameters ?? new Dictionary<string, object>());
        }

        /// <summary>
        /// Posts form fields ("&amp;name=value...", values already encoded) to an object.
        /// </summary>
        public static FacebookUpdateAction UpdateFacebookObject(string accessToken, string id, string form)
        {
            return Call<FacebookUpdateAction>("POST", Url(id, null), "access_token=" + Uri.EscapeDataString(accessToken) + form, "application/x-www-form-urlencoded");
        }

        /// <summary>
        /// Posts the fields, files among them, to an object as multipart form data.
        /// </summary>
        public static FacebookUpdateAction UpdateFacebookObject(string accessToken, string id, Dictionary<string, object> parameters)
        {
            return Post<FacebookUpdateAction>(id, accessToken, parameters);
        }

        public static bool DeleteFacebookObject(string accessToken, string id, string what)
        {
            Utility.WriteToDebugView(string.Format("Deleting {0} {1}", what, id));
            return Call<DeleteResponse>("DELETE", Url(id, accessToken), (byte[])null, null).success;
        }

        /// <summary>
        /// Countries whose name matches q; an empty q lists them all.
        /// </summary>
        public static FacebookCountries GetCountriesBySearch(string accessToken, string q)
        {
            return Get<FacebookCountries>(Url("search", accessToken, "type=adgeolocation&location_types=" + Uri.EscapeDataString("[\"country\"]") + "&limit=1000&q=" + Uri.EscapeDataString(q ?? "")));
        }

        /// <summary>
        /// Search results of a type (adinterest, place); q is URL-encoded already.
        /// </summary>
        public static FacebookSearchResults GetSearchResults(string accessToken, string type, string q)
        {
            return Get<FacebookSearchResults>(Url("search", accessToken, "type=" + type + "&q=" + q));
        }

        /// <summary>
        /// The id and name of one object (a tag or a place; type only names it in the debug view).
        /// </summary>
        public static FacebookSearchResult GetSearchResultsById(string accessToken, string id, string type)
        {
            Utility.WriteToDebugView(string.Format("Looking up {0} {1}", type, id));
            return Get<FacebookSearchResult>(Url(id, accessToken, "fields=id,name"));
        }

        public static FacebookAdBreak GetAdBreak(string accessToken, string id)
        {
            return Get<FacebookAdBreak>(Url(id, accessToken, "fields=ad_break_config,ad_break_failure_reason"));
        }

        /// <summary>
        /// The next page of a paged list: url is the absolute "next" link of the previous page.
        /// </summary>
        public static FacebookGroups FetchNextGroups(string url)
        {
            return Get<FacebookGroups>(url);
        }

        public static FacebookAccounts FetchNextAccounts(string url)
        {
            return Get<FacebookAccounts>(url);
        }

        public static FacebookEvents FetchNextEvents(string url)
        {
            return Get<FacebookEvents>(url);
        }

        /// <summary>
        /// Where the page at url redirects to, without following it (headers: "Name:value" lines);
        /// null when it answers without a redirect.
        /// </summary>
        public static string GetRedirectLocation(string url, string headers)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.AllowAutoRedirect = false;
            foreach (var header in (headers ?? "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var i = header.IndexOf(':');
                request.Headers[header.Substring(0, i).Trim()] = header.Substring(i + 1).Trim();
            }
            using (var response = (HttpWebResponse)Send(request, null))
                return (int)response.StatusCode / 100 == 3 ? response.Headers[HttpResponseHeader.Location] : null;
        }

        /// <summary>
        /// A continuous (AMBIENT) video has no time limit: its seconds_left is int.MaxValue.
        /// </summary>
        private static void SetContinuous(LiveVideo video)
        {
            if (video.stream_type == "AMBIENT")
                video.seconds_left = int.MaxValue;
        }

        private static string Url(string path, string accessToken, string query = null)
        {
            var url = GraphUrl + FacebookVersion + "/" + path;
            var parameters = new[] { accessToken == null ? null : "access_token=" + Uri.EscapeDataString(accessToken), query }.Where(p => p != null);
            return parameters.Any() ? url + "?" + string.Join("&", parameters) : url;
        }

        private static T Get<T>(string url) where T : class
        {
            return Call<T>("GET", url, (byte[])null, null);
        }

        /// <summary>
        /// Posts the parameters with the token: as multipart form data when a file is among them,
        /// else as a form.
        /// </summary>
        private static T Post<T>(string path, string accessToken, Dictionary<string, object> parameters) where T : class
        {
            var fields = new Dictionary<string, object> { { "access_token", accessToken } };
            Utility.AddRange(fields, parameters);
            if (fields.Values.Any(v => v is MultipartFormPost.FileParameter))
            {
                var boundary = "----------" + DateTime.Now.Ticks.ToString("x");
                return Call<T>("POST", Url(path, null), MultipartFormPost.GetMultipartFormData(fields, boundary), "multipart/form-data; boundary=" + boundary);
            }
            var form = string.Join("&", fields.Select(f => f.Key + "=" + Uri.EscapeDataString(Convert.ToString(f.Value, System.Globalization.CultureInfo.InvariantCulture))));
            return Call<T>("POST", Url(path, null), form, "application/x-www-form-urlencoded");
        }

        private static T Call<T>(string method, string url, string body, string contentType) where T : class
        {
            return Call<T>(method, url, body == null ? null : Encoding.UTF8.GetBytes(body), contentType);
        }

        private static T Call<T>(string method, string url, byte[] body, string contentType) where T : class
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.ContentType = contentType;
            using (var response = Send(request, body))
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                var text = reader.ReadToEnd();
                if (showDebugMessages)
                    Utility.WriteToDebugView(method + " " + url + " -> " + text);
                try
                {
                    return new JavaScriptSerializer().Deserialize<T>(text);
                }
                catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException)
                {
                    throw new ApiException("The reply of " + url + " is no JSON.", ex);
                }
            }
        }

        /// <summary>
        /// Sends the request; an error reply of the site throws FacebookApiException with its
        /// message, any other failure ApiException with the WebException inside.
        /// </summary>
        private static WebResponse Send(HttpWebRequest request, byte[] body)
        {
            try
            {
                if (body != null)
                {
                    request.ContentLength = body.Length;
                    using (var stream = request.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                }
                return request.GetResponse();
            }
            catch (WebException ex)
            {
                Response reply = null;
                if (ex.Response != null)
                {
                    using (ex.Response)
                    using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                    {
                        try
                        {
                            reply = new JavaScriptSerializer().Deserialize<Response>(reader.ReadToEnd());
                        }
                        catch (Exception ex2) when (ex2 is ArgumentException || ex2 is InvalidOperationException)
                        {
                        }
                    }
                }
                var message = ResponseHelper.GetErrorMessageOrDefault(reply, null);
                if (message != null)
                    throw new FacebookApiException(message, ex);
                throw new ApiException(ex.Message, ex);
            }
        }
        #endregion

        #region Replies
        private class FriendsResponse
        {
            public FacebookFriends summary;
        }

        private class DeleteResponse
        {
            public bool success;
        }
        #endregion
    }

    /// <summary>
    /// An error the Graph API answered; its message is the site's.
    /// </summary>
    public class FacebookApiException : ApiException
    {
        public FacebookApiException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
