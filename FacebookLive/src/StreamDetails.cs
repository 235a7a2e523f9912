/*
 * Where a new live video is streamed to and shared: it creates the video on the target and
 * reads it back.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FacebookLive.ApiBase;

namespace FacebookLive
{
    public class StreamDetails
    {
        #region Fields
        public string RtmpUrl;
        public string StreamName;
        public string ShareLink;
        /// <summary>Seconds the video may run; int.MaxValue without a limit.</summary>
        public int TimeLimit;
        #endregion

        #region Methods
        /// <summary>
        /// Creates a live video on the target and returns it as the site then reads it. Planned for
        /// later it is saved unpublished; else published when the stream starts (isPublish) or
        /// left unpublished. Empty values are not sent; genders "0" means both, targeting (ages,
        /// genders, countries) is sent when any is given, and the image as multipart form data.
        /// </summary>
        public void Fill(string token, string target, bool isPublish, string title, string description, string privacy, string livesupport, string age_min, string age_max, string genders, string countries, string tags, string checkin, out LiveVideo lv, int? planned_start_time, MultipartFormPost.FileParameter image)
        {
            var parameters = new Dictionary<string, object>
            {
                { "title", title },
                { "description", description },
                { "privacy", "{\"value\":\"" + privacy + "\"}" },
                { "stream_type", livesupport },
                { "content_tags", string.IsNullOrEmpty(tags) ? null : "[" + tags + "]" },
                { "place", checkin },
                { "schedule_custom_profile_image", image },
                { "status", planned_start_time.HasValue ? "SCHEDULED_UNPUBLISHED" : isPublish ? "LIVE_NOW" : "UNPUBLISHED" }
            };
            if (planned_start_time.HasValue)
                parameters["planned_start_time"] = planned_start_time.Value;

            var targeting = new List<string>();
            if (!string.IsNullOrEmpty(age_min)) targeting.Add("\"age_min\":" + age_min);
            if (!string.IsNullOrEmpty(age_max)) targeting.Add("\"age_max\":" + age_max);
            if (!string.IsNullOrEmpty(genders)) targeting.Add("\"genders\":[" + (genders == "0" ? "1,2" : genders) + "]");
            if (!string.IsNullOrEmpty(countries))
            {
                var list = "[\"" + countries.Replace(",", "\",\"") + "\"]";
                targeting.Add(Api.FacebookVersion == "v2.7" ? "\"countries\":" + list : "\"geo_locations\":{\"countries\":" + list + "}");
            }
            if (targeting.Count > 0)
                parameters["targeting"] = "{" + string.Join(",", targeting) + "}";

            var created = Api.CreateLiveVideo(token, target, parameters.Where(p => p.Value != null && !"".Equals(p.Value)).ToDictionary(p => p.Key, p => p.Value));
            lv = Api.GetLiveVideo(token, created.id);

            ShareLink = "https://www.facebook.com" + lv.permalink_url;
            TimeLimit = lv.is_manual_mode ? int.MaxValue : lv.seconds_left;
        }
        #endregion
    }
}
