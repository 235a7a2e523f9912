/*
 * The Graph API's JSON objects as the add-in reads them (field names as the site sends them), and
 * the add-in's caches on the user (permissions, friends).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace FacebookLive
{
    public class AuthToken
    {
        public string access_token;
        public int expires_in;
    }

    #region User and targets

    public class FacebookUser
    {
        public string id;
        public string name;
        public FacebookAccounts accounts;
        public FacebookGroups groups;
        public FacebookEvents events;

        /// <summary>Cached by the add-in once fetched; not part of the user's JSON.</summary>
        public FacebookPermissions permissions;
        public FacebookFriends friends;

        /// <summary>
        /// The access token of one of the user's pages; null when the user manages no such page.
        /// </summary>
        public string GetTokenFromPageId(string pageId)
        {
            var account = accounts == null ? null : accounts.data.Find(a => a.id == pageId);
            return account == null ? null : account.access_token;
        }
    }

    public class Paging
    {
        /// <summary>The absolute address of the next page; null on the last one.</summary>
        public string next;
    }

    /// <summary>The pages the user manages.</summary>
    public class FacebookAccounts
    {
        public List<FacebookAccount> data = new List<FacebookAccount>();
        public Paging paging;
    }

    public class FacebookAccount
    {
        public string id;
        public string name;
        public string access_token;
        public FacebookEvents events;
    }

    public class FacebookGroups
    {
        public List<FacebookGroup> data = new List<FacebookGroup>();
        public Paging paging;
    }

    public class FacebookGroup
    {
        public string id;
        public string name;
    }

    public class FacebookEvents
    {
        public List<FacebookEvent> data = new List<FacebookEvent>();
        public Paging paging;
    }

    public class FacebookEvent
    {
        public string id;
        public string name;
        public bool is_page_owned;
        public FacebookGroup parent_group;
    }

    public class FacebookPermissions
    {
        public List<FacebookPermission> data = new List<FacebookPermission>();

        /// <summary>
        /// True when every permission of the comma-separated list is granted.
        /// </summary>
        public bool HasPermissions(string permissions)
        {
            return permissions.Split(',').All(p => data.Any(d => d.permission == p.Trim() && d.status == "granted"));
        }
    }

    public class FacebookPermission
    {
        public string permission;
        public string status;
    }

    public class FacebookFriends
    {
        public int total_count;
    }

    #endregion

    #region Live videos

    public class LiveVideos
    {
        public List<LiveVideo> data = new List<LiveVideo>();
    }

    public class LiveVideo
    {
        public string id;
        public string title;
        public string description;
        public string status;
        public string stream_url;
        public string secure_stream_url;
        /// <summary>The path of the video's page on the site, e.g. "/1001/videos/5001/".</summary>
        public string permalink_url;
        /// <summary>"yyyy-MM-ddTHH:mm:ss+0000".</summary>
        public string planned_start_time;
        public string creation_time;
        /// <summary>REGULAR, or AMBIENT for a continuous video.</summary>
        public string stream_type;
        /// <summary>int.MaxValue for a continuous video.</summary>
        public int seconds_left;
        public int live_views;
        public bool is_manual_mode;
        public Video video;

        public bool IsContinuous
        {
            get { return seconds_left == int.MaxValue; }
        }

        public bool IsContinuousAndLive
        {
            get { return IsContinuous && (status == "LIVE" || IsLiveButWaiting); }
        }

        /// <summary>Published as soon as the stream arrives, or a preview.</summary>
        public bool IsLiveButWaiting
        {
            get { return status == "LIVE_NOW" || status == "UNPUBLISHED"; }
        }

        public bool IsScheduled
        {
            get { return status != null && status.StartsWith("SCHEDULED"); }
        }

        public DateTime PlannedStartDateTime
        {
            get { return ToLocalTime(planned_start_time); }
        }

        public DateTime CreationDateTime
        {
            get { return ToLocalTime(creation_time); }
        }

        public TimeSpan PlannedStartFromNow
        {
            get { return PlannedStartDateTime - DateTime.Now; }
        }

        public void SetPlace(string id)
        {
            if (video == null)
                video = new Video();
            if (video.place == null || video.place.id != id)
                video.place = new VideoPlace { id = id };
        }

        /// <summary>
        /// A time such as "2017-01-10T18:00:00+0000" in local time; DateTime.MinValue when missing.
        /// </summary>
        private static DateTime ToLocalTime(string time)
        {
            DateTimeOffset value;
            if (string.IsNullOrEmpty(time) || !DateTimeOffset.TryParseExact(time, "yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture, DateTimeStyles.None, out value)
                && !DateTimeOffset.TryParseExact(time.Insert(time.Length - 2, ":"), "yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
                return DateTime.MinValue;
            return value.LocalDateTime;
        }
    }

    public class Video
    {
        public string id;
        public List<string> content_tags;
        public VideoPlace place;
        public VideoPrivacy privacy;
    }

    public class VideoPlace
    {
        public string id;
        public string name;
    }

    public class VideoPrivacy
    {
        /// <summary>SELF, ALL_FRIENDS, FRIENDS_OF_FRIENDS, EVERYONE or CUSTOM.</summary>
        public string value;
    }

    public class FacebookUpdateAction
    {
        public string id;
    }

    #endregion

    #region Lookups and ad breaks

    public class FacebookCountries
    {
        public List<FacebookCountry> data = new List<FacebookCountry>();
    }

    public class FacebookCountry
    {
        public string country_code;
        public string name;
    }

    public class FacebookSearchResults
    {
        public List<FacebookSearchResult> data = new List<FacebookSearchResult>();
    }

    public class FacebookSearchResult
    {
        public string id;
        public string name;
    }

    public class FacebookAdBreak
    {
        public FacebookAdBreakConfig ad_break_config;
        public string ad_break_failure_reason;
    }

    /// <summary>Durations ending in _secs are seconds, the others milliseconds.</summary>
    public class FacebookAdBreakConfig
    {
        public bool is_enabled;
        public bool is_eligible_to_onboard;
        public string onboarding_url;
        public string guide_url;
        public int viewer_count_threshold;
        public int time_between_ad_breaks_secs;
        public int first_break_eligible_secs;
        public int preparing_duration;
        public int default_ad_break_duration;
    }

    #endregion
}
