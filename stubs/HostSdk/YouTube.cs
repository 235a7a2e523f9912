/*
 * STAND-IN for the outside Google client library that YouTubeLive names (see README): no
 * package of it is served. YouTubeClient is a small working client of the YouTube Data API v3, the
 * OAuth 2.0 token endpoint and the profile API (HttpWebRequest, JavaScriptSerializer, Bearer
 * token), with the bases of the settings YTAPIURL, YTTOKENURL, YTAUTHURL and YTPLUSURL. It holds
 * the members YouTubeLive calls and no more. A failed call leaves its exception in LastException and gives
 * null or false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using BriviRa.Quamelix.AddinFramework;
using Google.Apis.Plus.v1.Data;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;

namespace GoogleServicesAPI.YouTube
{
    /// <summary>What UpdateLiveBroadcast writes to a broadcast and its video.</summary>
    public class LiveBroadcastProperties
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public bool? EnableDvr { get; set; }
        public bool? EnableEmbed { get; set; }
        public bool? EnableLowLatency { get; set; }
        public string[] Tags { get; set; }
        public YouTubeClient.YouTubeVideoPrivacy PrivacyStatus { get; set; }
    }

    public class YouTubeClient
    {
        public enum YouTubeVideoPrivacy { Public, Unlisted, Private }

        /// <summary>The stream formats by height; the 60 fps (_hfr) ones on the height plus one.</summary>
        public enum LiveStreamCdnFormat
        {
            Format_240p = 240, Format_360p = 360, Format_480p = 480, Format_720p = 720, Format_720p_hfr = 721,
            Format_1080p = 1080, Format_1080p_hfr = 1081, Format_1440p = 1440, Format_1440p_hfr = 1441, Format_2160p = 2160, Format_2160p_hfr = 2161
        }

        public enum LiveStreamCdnResolution
        {
            Resolution_240p = 240, Resolution_360p = 360, Resolution_480p = 480, Resolution_720p = 720,
            Resolution_1080p = 1080, Resolution_1440p = 1440, Resolution_2160p = 2160
        }

        public enum LiveStreamCdnFrameRate { Fps_30, Fps_60 }

        /// <summary>Where the authorization page sends its code: this machine (the installed-app flow).</summary>
        public const string RedirectUri = "http://localhost";
        private const string Scope = "https://www.googleapis.com/auth/youtube https://www.googleapis.com/auth/userinfo.profile";

        private readonly string clientId, clientSecret;
        private IDictionary<string, string> categories;

        /// <summary>
        /// The app name, the service-API relay (serviceName, serviceHash, serviceAuthUri: the way
        /// around certificate errors, which plain http addresses never have) and the API key are
        /// not needed by these calls.
        /// </summary>
        public YouTubeClient(string appName, string clientId, string clientSecret, string accessToken, string refreshToken, DateTime? issued, DateTime? expires,
                             string serviceName, string serviceHash, Uri serviceAuthUri, string apiKey = null)
        {
            this.clientId = clientId;
            this.clientSecret = clientSecret;
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            Issued = issued;
            Expires = expires;
        }

        #region Settings

        private static string ApiUrl
        {
            get { return StaticClass.CheckConfig("YTAPIURL", "ytapiurl", "https://www.googleapis.com/youtube/v3/"); }
        }

        private static string TokenUrl
        {
            get { return StaticClass.CheckConfig("YTTOKENURL", "yttokenurl", "https://accounts.google.com/o/oauth2/token"); }
        }

        private static string AuthUrl
        {
            get { return StaticClass.CheckConfig("YTAUTHURL", "ytauthurl", "https://accounts.google.com/o/oauth2/auth"); }
        }

        private static string PlusUrl
        {
            get { return StaticClass.CheckConfig("YTPLUSURL", "ytplusurl", "https://www.googleapis.com/plus/v1/"); }
        }

        #endregion

        #region Sign-in

        public string AccessToken { get; private set; }
        public string RefreshToken { get; private set; }
        public DateTime? Issued { get; private set; }
        public DateTime? Expires { get; private set; }
        public string ChannelId { get; set; }
        public Exception LastException { get; set; }

        public string GetAuthorizationUri()
        {
            return AuthUrl + "?client_id=" + Uri.EscapeDataString(clientId) + "&redirect_uri=" + Uri.EscapeDataString(RedirectUri)
                   + "&scope=" + Uri.EscapeDataString(Scope) + "&response_type=code&access_type=offline";
        }

        /// <summary>Trades the code of the authorization page for the tokens.</summary>
        public bool AuthorizeWithCode(string code)
        {
            return RequestToken("grant_type=authorization_code&code=" + Uri.EscapeDataString(code) + "&redirect_uri=" + Uri.EscapeDataString(RedirectUri));
        }

        /// <summary>True with an access token that has not expired; an expired one is refreshed first.</summary>
        public bool Authorized
        {
            get
            {
                RefreshIfExpired();
                return !string.IsNullOrEmpty(AccessToken) && !Expired;
            }
        }

        private bool Expired
        {
            get { return Expires.HasValue && Expires.Value.ToUniversalTime() <= DateTime.UtcNow; }
        }

        private void RefreshIfExpired()
        {
            if ((Expired || string.IsNullOrEmpty(AccessToken)) && !string.IsNullOrEmpty(RefreshToken))
                RequestToken("grant_type=refresh_token&refresh_token=" + Uri.EscapeDataString(RefreshToken));
        }

        private bool RequestToken(string grant)
        {
            try
            {
                var form = grant + "&client_id=" + Uri.EscapeDataString(clientId) + "&client_secret=" + Uri.EscapeDataString(clientSecret);
                var token = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(Send("POST", TokenUrl, form, "application/x-www-form-urlencoded"));
                AccessToken = (string)token["access_token"];
                object refreshToken;
                if (token.TryGetValue("refresh_token", out refreshToken))
                    RefreshToken = (string)refreshToken;
                Issued = DateTime.UtcNow;
                Expires = Issued.Value.AddSeconds(Convert.ToDouble(token["expires_in"]));
                return true;
            }
            catch (Exception ex)
            {
                LastException = ex;
                return false;
            }
        }

        /// <summary>The account's channel: its id into ChannelId.</summary>
        public bool LoadChannelDetails()
        {
            var channels = Call<ListOf<Identified>>("GET", ApiUrl + "channels?part=id&mine=true", null);
            if (channels == null || channels.Items == null || channels.Items.Count == 0)
                return false;
            ChannelId = channels.Items[0].Id;
            return true;
        }

        public Person GetDefaultGoogleProfile()
        {
            return Call<Person>("GET", PlusUrl + "people/me", null);
        }

        /// <summary>The assignable video categories, title -> id; loaded once.</summary>
        public IDictionary<string, string> Categories
        {
            get
            {
                if (categories == null)
                {
                    var list = Call<ListOf<VideoCategory>>("GET", ApiUrl + "videoCategories?part=snippet&regionCode=US", null);
                    if (list != null)
                        categories = list.Items.Where(c => c.Snippet.Assignable).ToDictionary(c => c.Snippet.Title, c => c.Id);
                }
                return categories;
            }
        }

        #endregion

        #region Broadcasts and streams

        /// <summary>The account's "Stream Now" broadcast; null when it has none.</summary>
        public LiveBroadcast GetDefaultLiveBroadcast()
        {
            var list = Call<LiveBroadcastListResponse>("GET", ApiUrl + "liveBroadcasts?part=id,snippet,contentDetails,status&mine=true&broadcastType=persistent", null);
            return list == null ? null : list.Items.FirstOrDefault(b => b.Snippet != null && b.Snippet.IsDefaultBroadcast == true);
        }

        /// <summary>One broadcast by id, else the account's broadcasts of a status.</summary>
        public LiveBroadcastListResponse ListLiveBroadcasts(string id, LiveBroadcastsResource.ListRequest.BroadcastStatusEnum? status = null, long? maxResults = null, string pageToken = null)
        {
            var query = "liveBroadcasts?part=id,snippet,contentDetails,status"
                        + (id != null ? "&id=" + Uri.EscapeDataString(id) : "&broadcastStatus=" + (status ?? LiveBroadcastsResource.ListRequest.BroadcastStatusEnum.All).ToString().ToLowerInvariant())
                        + (maxResults.HasValue ? "&maxResults=" + maxResults : "") + (pageToken != null ? "&pageToken=" + Uri.EscapeDataString(pageToken) : "");
            return Call<LiveBroadcastListResponse>("GET", ApiUrl + query, null);
        }

        public LiveBroadcast InsertLiveBroadcast(string title, string description, DateTime start, DateTime end, YouTubeVideoPrivacy privacy, string categoryId, string tags,
                                                 bool? enableMonitorStream = null, long? broadcastStreamDelayMs = null, bool? enableDvr = null, bool? recordFromStart = null,
                                                 bool? enableContentEncryption = null, bool? enableEmbed = null, bool? enableClosedCaptions = null, bool? enableLowLatency = null)
        {
            var body = new
            {
                snippet = new { title, description, scheduledStartTime = Time(start), scheduledEndTime = Time(end) },
                status = new { privacyStatus = privacy.ToString().ToLowerInvariant() },
                contentDetails = new { monitorStream = new { enableMonitorStream }, enableDvr, recordFromStart, enableEmbed, enableLowLatency }
            };
            var broadcast = Call<LiveBroadcast>("POST", ApiUrl + "liveBroadcasts?part=snippet,status,contentDetails", body);
            if (broadcast == null || !UpdateVideo(broadcast.Id, title, description, categoryId, (tags ?? "").Split(',')))
                return null;
            return broadcast;
        }

        public LiveBroadcast UpdateLiveBroadcast(LiveBroadcast broadcast, LiveBroadcastProperties properties)
        {
            var snippet = broadcast.Snippet;
            var body = new
            {
                id = broadcast.Id,
                snippet = new { title = properties.Title, description = properties.Description, scheduledStartTime = snippet.ScheduledStartTimeRaw, scheduledEndTime = snippet.ScheduledEndTimeRaw },
                status = new { privacyStatus = properties.PrivacyStatus.ToString().ToLowerInvariant() },
                contentDetails = new { monitorStream = new { enableMonitorStream = broadcast.ContentDetails.MonitorStream.EnableMonitorStream }, enableDvr = properties.EnableDvr, enableEmbed = properties.EnableEmbed, enableLowLatency = properties.EnableLowLatency }
            };
            var updated = Call<LiveBroadcast>("PUT", ApiUrl + "liveBroadcasts?part=snippet,status,contentDetails", body);
            if (updated == null || !UpdateVideo(broadcast.Id, properties.Title, properties.Description, properties.Category, properties.Tags ?? new string[0]))
                return null;
            return updated;
        }

        /// <summary>The video of a broadcast gets its category and tags (blank tags dropped).</summary>
        private bool UpdateVideo(string id, string title, string description, string categoryId, string[] tags)
        {
            var snippet = new { title, description, categoryId, tags = tags.Select(t => t.Trim()).Where(t => t.Length > 0).ToArray() };
            return Call<Video>("PUT", ApiUrl + "videos?part=snippet", new { id, snippet }) != null;
        }

        /// <summary>Non-null when the stream is bound to the broadcast.</summary>
        public LiveBroadcast BindLiveBroadcast(string broadcastId, string streamId)
        {
            return Call<LiveBroadcast>("POST", ApiUrl + "liveBroadcasts/bind?id=" + Uri.EscapeDataString(broadcastId) + "&streamId=" + Uri.EscapeDataString(streamId) + "&part=id,contentDetails", "");
        }

        public LiveBroadcast TransitionLiveBroadcast(string id, LiveBroadcastsResource.TransitionRequest.BroadcastStatusEnum status)
        {
            return Call<LiveBroadcast>("POST", ApiUrl + "liveBroadcasts/transition?broadcastStatus=" + status.ToString().ToLowerInvariant() + "&id=" + Uri.EscapeDataString(id) + "&part=status", "");
        }

        public LiveStreamListResponse ListLiveStreams(string id)
        {
            return Call<LiveStreamListResponse>("GET", ApiUrl + "liveStreams?part=id,snippet,cdn&id=" + Uri.EscapeDataString(id ?? ""), null);
        }

        public LiveStreamListResponse ListLiveStreams(bool mine, uint maxResults)
        {
            return Call<LiveStreamListResponse>("GET", ApiUrl + "liveStreams?part=id,snippet,cdn&mine=" + mine.ToString().ToLowerInvariant() + "&maxResults=" + maxResults, null);
        }

        /// <summary>A stream of one format, e.g. "720p_hfr".</summary>
        public LiveStream InsertLiveStream(string title, string description, LiveStreamCdnFormat format)
        {
            return InsertLiveStream(title, description, new { format = format.ToString().Replace("Format_", ""), ingestionType = "rtmp" });
        }

        /// <summary>A stream of a resolution ("720p") and a frame rate ("60fps").</summary>
        public LiveStream InsertLiveStream(string title, string description, LiveStreamCdnResolution resolution, LiveStreamCdnFrameRate frameRate)
        {
            return InsertLiveStream(title, description, new { resolution = resolution.ToString().Replace("Resolution_", ""), frameRate = frameRate.ToString().Replace("Fps_", "") + "fps", ingestionType = "rtmp" });
        }

        private LiveStream InsertLiveStream(string title, string description, object cdn)
        {
            return Call<LiveStream>("POST", ApiUrl + "liveStreams?part=snippet,cdn", new { snippet = new { title, description }, cdn });
        }

        public void DeleteLiveStream(string id)
        {
            Call("DELETE", ApiUrl + "liveStreams?id=" + Uri.EscapeDataString(id), null);
        }

        /// <summary>The viewers of a live broadcast; null when not live or on failure.</summary>
        public ulong? GetConcurrentViewers(string id)
        {
            var video = GetVideo(id, "liveStreamingDetails");
            return video == null || video.LiveStreamingDetails == null ? null : video.LiveStreamingDetails.ConcurrentViewers;
        }

        /// <summary>The video of a broadcast with its snippet (title, category, tags).</summary>
        public Video GetVideo(string id)
        {
            return GetVideo(id, "snippet");
        }

        private Video GetVideo(string id, string part)
        {
            var list = Call<ListOf<Video>>("GET", ApiUrl + "videos?part=" + part + "&id=" + Uri.EscapeDataString(id), null);
            return list == null ? null : list.Items.FirstOrDefault();
        }

        #endregion

        #region Requests

        private class ListOf<T>
        {
            public List<T> Items { get; set; }
        }

        private class Identified
        {
            public string Id { get; set; }
        }

        private static string Time(DateTime time)
        {
            return time.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The answer of Call read as T. The raw times keep the API's text: scheduledStartTime and
        /// scheduledEndTime are read into the ...Raw members.
        /// </summary>
        private T Call<T>(string method, string url, object body) where T : class
        {
            var text = Call(method, url, body);
            try
            {
                return text == null ? null : new JavaScriptSerializer().Deserialize<T>(text.Replace("\"scheduledStartTime\":", "\"scheduledStartTimeRaw\":").Replace("\"scheduledEndTime\":", "\"scheduledEndTimeRaw\":"));
            }
            catch (Exception ex)
            {
                LastException = ex;
                return null;
            }
        }

        /// <summary>A call with the access token (refreshed first when it has expired) and a JSON body (a string as it is).</summary>
        private string Call(string method, string url, object body)
        {
            try
            {
                RefreshIfExpired();
                return Send(method, url, body == null ? null : body as string ?? new JavaScriptSerializer().Serialize(body), "application/json");
            }
            catch (Exception ex)
            {
                LastException = ex;
                return null;
            }
        }

        /// <summary>One request; the answer's text. An HTTP error throws a WebException with the API's message.</summary>
        private string Send(string method, string url, string body, string contentType)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            // A connection kept for the next of the monitor's polls, 15 s apart, may be closed by the server meanwhile.
            request.KeepAlive = false;
            if (!string.IsNullOrEmpty(AccessToken))
                request.Headers[HttpRequestHeader.Authorization] = "Bearer " + AccessToken;
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                request.ContentType = contentType;
                request.ContentLength = bytes.Length;
                using (var stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            try
            {
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    return reader.ReadToEnd();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                string text;
                using (var reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                    text = reader.ReadToEnd();
                throw new WebException(ErrorMessage(text) ?? ex.Message, ex, ex.Status, ex.Response);
            }
        }

        /// <summary>The message of an API error ({"error":{"message"}}) or a token error ({"error","error_description"}).</summary>
        private static string ErrorMessage(string text)
        {
            try
            {
                var answer = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(text);
                object error, description;
                var apiError = answer["error"] as Dictionary<string, object>;
                if (apiError != null)
                    return apiError["message"] as string;
                return answer.TryGetValue("error_description", out description) ? description as string : answer.TryGetValue("error", out error) ? error as string : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion
    }
}

namespace Google.Apis.YouTube.v3
{
    /// <summary>
    /// Holds only the two status enums; the Google client library's LiveBroadcastsResource also
    /// builds the broadcast requests (list, insert, bind, transition and more) against a
    /// YouTubeService.
    /// </summary>
    public class LiveBroadcastsResource
    {
        public class ListRequest
        {
            public enum BroadcastStatusEnum { Active, All, Completed, Upcoming }
        }

        public class TransitionRequest
        {
            public enum BroadcastStatusEnum { Complete, Live, Testing }
        }
    }
}

namespace Google.Apis.YouTube.v3.Data
{
    public class LiveBroadcast
    {
        public string Id { get; set; }
        public LiveBroadcastSnippet Snippet { get; set; }
        public LiveBroadcastStatus Status { get; set; }
        public LiveBroadcastContentDetails ContentDetails { get; set; }
    }

    public class LiveBroadcastSnippet
    {
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>The API's ISO 8601 texts.</summary>
        public string ScheduledStartTimeRaw { get; set; }
        public string ScheduledEndTimeRaw { get; set; }
        public bool? IsDefaultBroadcast { get; set; }

        /// <summary>
        /// Read-only here, worked out from ScheduledStartTimeRaw and then turned to local time; the
        /// Google client library's property also has a setter that writes the raw text, and that
        /// library has a matching ScheduledEndTime, which this class lacks.
        /// </summary>
        public DateTime? ScheduledStartTime
        {
            get
            {
                DateTime time;
                return DateTime.TryParse(ScheduledStartTimeRaw, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out time) ? time.ToLocalTime() : (DateTime?)null;
            }
        }
    }

    public class LiveBroadcastStatus
    {
        public string LifeCycleStatus { get; set; }
        public string PrivacyStatus { get; set; }
    }

    public class LiveBroadcastContentDetails
    {
        public string BoundStreamId { get; set; }
        public bool? EnableDvr { get; set; }
        public bool? EnableEmbed { get; set; }
        public bool? EnableLowLatency { get; set; }
        public bool? RecordFromStart { get; set; }
        public MonitorStreamInfo MonitorStream { get; set; }
    }

    public class MonitorStreamInfo
    {
        public bool? EnableMonitorStream { get; set; }
    }

    public class LiveBroadcastListResponse
    {
        public List<LiveBroadcast> Items { get; set; }
    }

    public class LiveStream
    {
        public string Id { get; set; }
        public LiveStreamSnippet Snippet { get; set; }
        public CdnSettings Cdn { get; set; }
    }

    public class LiveStreamSnippet
    {
        public string Title { get; set; }
    }

    public class CdnSettings
    {
        public string Format { get; set; }
        public IngestionInfo IngestionInfo { get; set; }
    }

    public class IngestionInfo
    {
        public string IngestionAddress { get; set; }
        public string BackupIngestionAddress { get; set; }
        public string StreamName { get; set; }
    }

    public class LiveStreamListResponse
    {
        public List<LiveStream> Items { get; set; }
    }

    public class Video
    {
        public string Id { get; set; }
        public VideoSnippet Snippet { get; set; }
        public VideoLiveStreamingDetails LiveStreamingDetails { get; set; }
    }

    public class VideoSnippet
    {
        public string CategoryId { get; set; }
        public List<string> Tags { get; set; }
    }

    public class VideoLiveStreamingDetails
    {
        public ulong? ConcurrentViewers { get; set; }
    }

    public class VideoCategory
    {
        public string Id { get; set; }
        public VideoCategorySnippet Snippet { get; set; }
    }

    public class VideoCategorySnippet
    {
        public string Title { get; set; }
        /// <summary>
        /// A plain bool here, so a category whose answer lacks the field reads as false; the Google
        /// client library declares it bool?, which leaves null in that case.
        /// </summary>
        public bool Assignable { get; set; }
    }
}

namespace Google.Apis.Plus.v1.Data
{
    public class Person
    {
        public string DisplayName { get; set; }
        public List<EmailsData> Emails { get; set; }

        public class EmailsData
        {
            public string Value { get; set; }
        }
    }
}
