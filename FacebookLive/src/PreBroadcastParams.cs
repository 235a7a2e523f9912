/*
 * What the pre-broadcast dialog shows and returns: the live video's settings, the target kind and
 * the lists the page fills its boxes from. It goes to the page as JSON, so the member names are
 * the page's.
 */
using System;
using System.Collections.Generic;
using FacebookLive.ApiBase;

namespace FacebookLive
{
    /// <summary>
    /// The kind of target a live video is posted on. The number is stored in the channel's
    /// "live_video_post_as"; 1 and 5 are read as EVENT (older values), so no member uses them.
    /// </summary>
    public enum PostOnEnum
    {
        UNKNONWN = -1,
        USER_WALL = 0,
        GROUP_WALL = 2,
        PAGE_WALL = 3,
        EVENT = 4
    }

    public enum PrivacyEnum
    {
        SELF,
        ALL_FRIENDS,
        FRIENDS_OF_FRIENDS,
        EVERYONE,
        CUSTOM
    }

    public class PreBroadcastParams : ICloneable
    {
        #region Fields
        /// <summary>"prestream" or "manage".</summary>
        public string mode;
        public string id;
        public string title;
        public string description;
        public string privacy;
        /// <summary>The place id.</summary>
        public string checkin;
        /// <summary>Comma-separated content tag ids.</summary>
        public string tags;
        public string age_minimum;
        public string age_maximum;
        /// <summary>Comma-separated country codes.</summary>
        public string locations;
        /// <summary>"scheduled" or "continuous".</summary>
        public string type;
        public string scheduledDate;
        public string scheduledTime;

        public bool restriction;
        public bool livesupport;
        public bool isUserWall;
        public bool isGroupWall;
        public bool isPageWall;
        public bool isEvent;
        public bool startBroadcast;
        public bool isManualMode;
        public bool isLiveNow;
        public bool saveLiveVideo;
        public bool isNew;

        /// <summary>0: everyone, 1: men, 2: women.</summary>
        public int gender;
        /// <summary>Whole hours of the local standard offset.</summary>
        public int timezone;
        /// <summary>Unix seconds.</summary>
        public int? planned_start_time;

        /// <summary>Labels of the target's continuous videos, by id.</summary>
        public Dictionary<string, string> livesupportObj;
        /// <summary>Labels of the target's scheduled and waiting videos, by id.</summary>
        public Dictionary<string, string> savedScheduledLive;
        /// <summary>Names of the chosen place, tags and countries, by id or code.</summary>
        public Dictionary<string, string> checkinObj;
        public Dictionary<string, string> tagsObj;
        public Dictionary<string, string> locationsObj;

        public LiveVideo selectedLive;
        public MultipartFormPost.FileParameter customProfileImage;
        #endregion

        #region Constructor
        public PreBroadcastParams()
        {
            checkinObj = new Dictionary<string, string>();
            tagsObj = new Dictionary<string, string>();
            locationsObj = new Dictionary<string, string>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// A copy with its own dictionaries; the selected video and the image are shared.
        /// </summary>
        public object Clone()
        {
            var clone = (PreBroadcastParams)MemberwiseClone();
            clone.livesupportObj = Copy(livesupportObj);
            clone.savedScheduledLive = Copy(savedScheduledLive);
            clone.checkinObj = Copy(checkinObj);
            clone.tagsObj = Copy(tagsObj);
            clone.locationsObj = Copy(locationsObj);
            return clone;
        }

        private static Dictionary<string, string> Copy(Dictionary<string, string> dictionary)
        {
            return dictionary == null ? null : new Dictionary<string, string>(dictionary);
        }
        #endregion
    }
}
