/*
 * Signs a user in to the Graph API and sets up each live stream for one channel. The access token
 * and user id are kept in profile data. ShowPreBroadcastDialog collects title, tags, place,
 * privacy and audience targeting, and PostLiveVideo then creates or updates a live video and
 * splits its stream URL into a server address and a stream name. The host's call to
 * GetRtmp(StartStreamArgs) runs LoadTokenCredentials, then the dialog, then PostLiveVideo, and the
 * results go into FbStreamDetails, LiveVideoId and liveVideo. UpdateMonitor, the ad-break state
 * machine in ShowAds and OnAfterStreamStop all read that same state. Live videos and search
 * results are cached per "userId|targetId" pair, and video lists are cached per pair plus dialog
 * mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Windows.Forms;
using FacebookLive.ApiBase;
using BriviRa.StreamingSdk;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;
using XSplit.ControlLibrary;
using XSplit.ControlLibrary.Extensions;
using XSplit.Localization;
using BriviRa.StreamingSdk.FacebookLiveIngestor;
using System.Globalization;
using System.Net;
using System.Threading;
using Timer = System.Threading.Timer;

namespace FacebookLive
{
    /// <summary>
    /// Holds per-channel sign-in state, the current live video and the ad-break state for the Graph
    /// API. Many members go through Parent, so Parent must be set; the constructor sets it and
    /// Dispose and the finalizer clear it.
    /// </summary>
    internal class FacebookLiveAuth : StreamAuth
    {
        /// <summary>
        /// Builds a UriBuilder from the Graph URL setting on first read and keeps only its host part,
        /// so callers get a bare host name with no scheme or path.
        /// </summary>
        public override string ApiDomain
        {
            get
            {
                if (string.IsNullOrEmpty(_apiDomain))
                {
                    var builder = new UriBuilder(Api.GraphUrl);
                    _apiDomain = builder.Host;
                }
                return _apiDomain;
            }
        }

        /// <summary>
        /// Two profile keys share the ServiceId prefix: ProfileId adds the display name and
        /// ProfileId2 adds the numeric user id. A null Username or UserId adds an empty string, so
        /// the key is then just the prefix.
        /// </summary>
        private string ProfileId { get { return FacebookLiveProps.ServiceId + (Username ?? ""); } }
        private string ProfileId2 { get { return FacebookLiveProps.ServiceId + (UserId ?? ""); } }

        /// <summary>
        /// Content tag ids handled by value. The first is stripped from the tags shown in the
        /// dialog. The second is added when the host reports game XML.
        /// </summary>
        public const string XSPLIT_BROADCASTER_CONTENT_TAG = "6014257998345";
        public const string VIDEO_GAMES_CONTENT_TAG = "6003940339466";

        private string _apiDomain;

        protected internal FacebookLiveProps Parent;

        /// <summary>
        /// Written both on the calling thread and inside the UI-thread lambda that shows the
        /// dialog. It is reset to None before each dialog run.
        /// </summary>
        private DialogResult _popupResult;
        /// <summary>
        /// Holds what GetResourceFileContent returned for prestream_dialog.html. It is loaded once
        /// and passed to every StreamPopup.
        /// </summary>
        private string popupUrl;
        /// <summary>
        /// Set from the fetched live video after posting and cleared in GetRtmp before each post.
        /// While it is true, the update request leaves out stream_type.
        /// </summary>
        private bool isContinuous;

        public FacebookLiveAuth(FacebookLiveProps parent)
        {
            this.Parent = parent;
            AccessTokenJson = new AuthToken();
        }

        /// <summary>
        /// The finalizer and Dispose only drop the Parent reference. Any later call that reaches
        /// Parent will then throw.
        /// </summary>
        ~FacebookLiveAuth()
        {
            this.Parent = null;
        }

        public void Dispose()
        {
            this.Parent = null;
        }

        /// <summary>
        /// The constructor and Deauthorize replace this with an empty AuthToken instead of null, so
        /// HasSavedAuthorization reads false rather than throwing after sign-out.
        /// </summary>
        protected internal AuthToken AccessTokenJson { get; set; }
        public string UserId { get; private set; }

        /// <summary>
        /// Fetched live videos, keyed by the "userId|targetId" string, for example "111|222". An
        /// entry can hold null, which makes the next dialog fetch again.
        /// </summary>
        private Dictionary<string, LiveVideos> cachedLiveVideos = new Dictionary<string, LiveVideos>();
        /// <summary>
        /// Video lists prepared for the dialog, keyed by the pair plus the mode, for example
        /// "111|222prestream". Each mode keeps its own filtered, ordered list.
        /// </summary>
        private Dictionary<string, List<LiveVideo>> cachedLiveVideoList = new Dictionary<string, List<LiveVideo>>();

        /// <summary>
        /// Reports only whether a token is held. It does not contact the API, so an expired token
        /// still counts as valid here.
        /// </summary>
        public override bool CheckRtmp()
        {
            // A form the host did not load has not restored the stored token yet.
            if (!HasSavedAuthorization && !string.IsNullOrEmpty(Username)) LoadTokenCredentials();
            return HasSavedAuthorization;
        }

        private StreamDetails _fbStreamDetails = null;

        /// <summary>
        /// Makes sure the onboarding notice in UpdateMonitor is shown at most once per instance.
        /// Nothing in this class sets it back to false.
        /// </summary>
        private bool AdBreakOnboardRequiredFlag = false;

        internal bool HasSavedAuthorization
        {
            get
            {
                return this.AccessTokenJson != null && !string.IsNullOrEmpty(this.AccessTokenJson.access_token);
            }
        }

        /// <summary>
        /// Shows the localized "authorization required" error and returns false when no token is
        /// held. Callers use it as a guard before API work.
        /// </summary>
        internal bool CheckAuthorizationState()
        {
            if (!this.HasSavedAuthorization)
            {
                Parent.ShowError(Parent.GetLocalizedText("msgAuthorizeRequired"), null, null);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Disables the host's main menu unless this is a bandwidth test.
        /// OnAfterGetBestLocationAsync re-enables it in a finally block, so the two calls must
        /// always run as a pair.
        /// </summary>
        public override void OnBeforeGetBestLocationAsync(StartStreamArgs streamArgs)
        {
            base.OnBeforeGetBestLocationAsync(streamArgs);
            if (!streamArgs.xsplitbwtest)
            {
                Parent.Host.CallFunction2("disable-mainmenu");
            }
            // The automatic ingest entry is always removed. The default entry is dropped when no
            // RTMP URL is known, or else pointed at that URL, so the location test only probes
            // real addresses.
            streamArgs.IngestsRemove(Parent.AutoIngestLabel);

            if (string.IsNullOrEmpty(streamArgs.RtmpUrl))
            {
                streamArgs.IngestsRemove(Parent.DefaultIngestLabel);
            }
            else
            {
                streamArgs.Ingests[Parent.DefaultIngestLabel] = streamArgs.RtmpUrl;
            }
            Parent.WriteLogLine(null);
            Parent.WriteLogLine(string.Format("Ingest Test - {0}", FacebookLiveProps.MenuName));
            Parent.WriteLogLine(Parent.GetLocalizedText("BwTester_Autosel"));
        }

        /// <summary>
        /// Loads the dialog HTML from the assembly's embedded resources on the first call. Later
        /// calls keep the cached value, so a failed first load is retried on the next call.
        /// </summary>
        public void GetPopupUrl(StartStreamArgs streamArgs)
        {
            if (string.IsNullOrEmpty(popupUrl))
            {
                popupUrl = (XSplit.ControlLibrary.CefControl.GetResourceFileContent(Assembly.GetAssembly(GetType()), "prestream_dialog.html", true));
            }
        }

        /// <summary>
        /// Shows the pre-broadcast dialog and returns the chosen settings, or null. It returns null
        /// when no user can be loaded, the dialog HTML is missing, a page token is missing, or
        /// fetching videos fails; in that last case args.Exception is set. With
        /// SuppressPrestreamDialog it skips fetching and the dialog and returns the profile
        /// defaults with startBroadcast set. If the dialog closes with Cancel, args.Cancel is also
        /// set.
        /// </summary>
        protected internal PreBroadcastParams ShowPreBroadcastDialog(StartStreamArgs args, string mode = "prestream", string postAs2 = null, Form parentWindow = null, PreBroadcastParams pbparams = null, string userId = null, PostOnEnum postOn = PostOnEnum.UNKNONWN, string targetId = null, StreamPopup.LiveVideoEventHandler idSavedAction = null, StreamPopup.LiveVideoEventHandler idDeletedAction = null)
        {
            if (CurrentUser == null) return null;
            var mainWindow = parentWindow;
            List<LiveVideo> liveVideoList = null;
            StreamPopup popup = null;

            using (new WaitCursorBackground())
            {
                _popupResult = System.Windows.Forms.DialogResult.None;

                // A suppressed dialog needs no HTML, so a missing resource only stops the method
                // when the dialog will actually be shown.
                if (!args.SuppressPrestreamDialog)
                {
                    GetPopupUrl(args);
                    if (string.IsNullOrEmpty(popupUrl)) return null;
                }

                if (mainWindow == null)
                    mainWindow = (Form)Parent.Host.CallFunction2("getmainform");

                // The target is worked out from the "userId|targetId|postOn" string, read from the
                // caller's postAs2 or the channel's live_video_post_as setting, unless the caller
                // gave all three parts. In that case only the pair is rebuilt as the cache key.
                if (string.IsNullOrEmpty(userId) || postOn == PostOnEnum.UNKNONWN || string.IsNullOrEmpty(targetId))
                {
                    var v = string.IsNullOrEmpty(postAs2) ? args.Channel.GetRtmpConfig("live_video_post_as") : postAs2;
                    postAs2 = ReadPostAsValues(v, out userId, out postOn, out targetId);
                }
                else
                {
                    postAs2 = userId + "|" + targetId;
                }
                // A list already prepared for this pair and mode is reused, so the video filtering
                // below adds nothing new to it.
                liveVideoList = cachedLiveVideoList.ContainsKey(postAs2 + mode) ? cachedLiveVideoList[postAs2 + mode] : null;

                // Defaults come from saved profile data only when the caller passes no parameters.
                // Each value is read under the user-id key first and the name key second.
                if (pbparams == null)
                {
                    pbparams = new PreBroadcastParams
                    {
                        mode = mode,
                        title = GetProfileData<string>("fblive_title") ?? "",
                        description = GetProfileData<string>("fblive_description") ?? "",
                        privacy = GetProfileData<string>("fblive_privacy") ?? "",
                        checkin = GetProfileData<string>("fblive_place"),
                        age_minimum = GetProfileData<string>("fblive_age_minimum"),
                        age_maximum = GetProfileData<string>("fblive_age_maximum"),
                        locations = GetProfileData<string>("fblive_included_countries")
                    };
                    // Age restriction counts as on only when both the minimum and the maximum age
                    // were saved.
                    pbparams.restriction = !string.IsNullOrEmpty(pbparams.age_maximum) && !string.IsNullOrEmpty(pbparams.age_minimum);
                    if (!args.SuppressPrestreamDialog)
                        pbparams.livesupport = GetProfileData<string>("fblive_livesupport") == "AMBIENT";
                    // A missing or non-numeric gender becomes 0. PostLiveVideo later sends 0 as
                    // both genders, "1,2".
                    pbparams.gender = int.TryParse(GetProfileData<string>("fblive_gender"), out int g) ? g : 0;

                    //Iterate content tags
                    var val = GetProfileData<string>("fblive_content_tags") ?? "";
                    // Splits on commas and spaces and drops empty pieces. For example, "a, b,,c"
                    // gives a, b and c.
                    var tl = new List<string>();
                    if (!string.IsNullOrEmpty(val))
                        tl.AddRange(val.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
                    if (tl.Count > 0 && tl.Contains(XSPLIT_BROADCASTER_CONTENT_TAG))
                        tl.Remove(XSPLIT_BROADCASTER_CONTENT_TAG);

                    // Any non-empty game XML from the host adds the video games tag, at most once.
                    var xml = (string)Parent.Host.CallFunction2("getgamexml", 0);
                    if (!string.IsNullOrEmpty(xml) && !tl.Contains(VIDEO_GAMES_CONTENT_TAG))
                        tl.Add(VIDEO_GAMES_CONTENT_TAG);
                    pbparams.tags = string.Join(",", tl.ToArray());

                    // Exactly one wall flag is set from postOn. UNKNONWN leaves them all false.
                    switch (postOn)
                    {
                        case PostOnEnum.USER_WALL: pbparams.isUserWall = true; break;
                        case PostOnEnum.GROUP_WALL: pbparams.isGroupWall = true; break;
                        case PostOnEnum.PAGE_WALL: pbparams.isPageWall = true; break;
                        case PostOnEnum.EVENT: pbparams.isEvent = true; break;
                    }

                    var u = CurrentUser;

                    // Whole hours of the standard offset, truncated. For example, +5:30 gives 5.
                    // BaseUtcOffset does not include daylight saving.
                    pbparams.timezone = (int)TimeZoneInfo.Local.BaseUtcOffset.TotalHours;
                    string pageToken = null;

                    // Videos are fetched only when the pair has no cached entry or the entry is
                    // null.
                    var videos = cachedLiveVideos.ContainsKey(postAs2) ? cachedLiveVideos[postAs2] : null;
                    if (videos == null)
                    {
                        var accessToken = AccessTokenJson.access_token;

                        // Posting as a page or an event needs that page's token, and a missing
                        // token ends the dialog with null. A user-wall post under a different id
                        // is switched to the signed-in user, and the setting is saved back as
                        // "uid|uid|n", where n is the enum's number.
                        if (userId != UserId)
                        {
                            if (postOn == PostOnEnum.PAGE_WALL)
                            {
                                pageToken = u.GetTokenFromPageId(userId);
                                if (string.IsNullOrEmpty(pageToken))
                                {
                                    //permission
                                    return null;
                                }

                                accessToken = pageToken;
                            }
                            else if (postOn == PostOnEnum.USER_WALL)
                            {
                                userId = targetId = UserId;
                                postAs2 = string.Format("{0}|{1}", userId, targetId);
                                args.Channel.SetRtmpConfig("live_video_post_as", string.Format("{0}|{1}", postAs2, (int)postOn));
                            }
                            else if (postOn == PostOnEnum.EVENT)
                            {
                                pageToken = u.GetTokenFromPageId(userId);
                                if (string.IsNullOrEmpty(pageToken))
                                {
                                    //permission
                                    return null;
                                }

                                accessToken = pageToken;
                            }
                        }

                        try
                        {
                            // In suppressed mode null is cached and no request is made, so the
                            // next unsuppressed dialog fetches again.
                            cachedLiveVideos[postAs2] = videos = args.SuppressPrestreamDialog ? null : Api.GetLiveVideos(accessToken, targetId);
                        }
                        catch (FacebookLive.ApiBase.ApiException apiex)
                        {
                            BriviRa.Quamelix.AddinFramework.Utils.WriteToDebugView(apiex.ToString(), "devdebug");
                            args.Exception = apiex;
                            return null;
                        }
                    }

                    if (videos != null)
                    {
                        // d is the fresh API list unless a prepared list was cached. In that case
                        // liveVideoList and d are the same object, and the ReferenceEquals checks
                        // stop items from being added to the list being read.
                        var d = videos.data;
                        if (liveVideoList != null) d = liveVideoList;
                        else liveVideoList = new List<LiveVideo>();

                        IEnumerable<LiveVideo> vs = null;
                        var summary_prepared = new Dictionary<string, string>();
                        var summary_live = new Dictionary<string, string>();

                        // Only prestream mode lists continuous videos that are still live, in
                        // livesupportObj, and live videos waiting to start, in savedScheduledLive.
                        // Every group is sorted by planned start and then by creation time.
                        if (mode == "prestream")
                        {
                            vs = d.FindAll(v => v.IsContinuousAndLive).OrderBy(v => v.PlannedStartDateTime).ThenBy(v => v.CreationDateTime);
                            foreach (var v in vs)
                            {
                                // Each label is a localized template filled with a date and an
                                // optional " - title". It is then JavaScript-string encoded and
                                // escaped so it can be embedded in the dialog page. Keys are video
                                // ids.
                                summary_prepared.Add(v.id, BriviRa.Quamelix.AddinFramework.Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(string.Format(Parent.GetLocalizedText("ContinuousLiveTextTemplate"), v.CreationDateTime.ToString("G"), (string.IsNullOrEmpty(v.title) ? string.Empty : " - " + v.title)))));
                                {
                                    if (!object.ReferenceEquals(liveVideoList, d))
                                        liveVideoList.Add(v);
                                }
                            }
                            pbparams.livesupportObj = summary_prepared;

                            vs = d.FindAll(v => v.IsLiveButWaiting && !v.is_manual_mode).OrderBy(v => v.PlannedStartDateTime).ThenBy(v => v.CreationDateTime);
                            foreach (var v in vs)
                            {
                                summary_live.Add(v.id, BriviRa.Quamelix.AddinFramework.Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(string.Format(Parent.GetLocalizedText("LiveTextTemplate"), v.PlannedStartDateTime.ToString("G"), (string.IsNullOrEmpty(v.title) ? string.Empty : " - " + v.title)))));
                                if (!object.ReferenceEquals(liveVideoList, d))
                                    liveVideoList.Add(v);
                            }
                        }
                        // The scheduled and waiting filters both exclude manual-mode videos, which
                        // get their own group below. A repeated id in summary_live would make
                        // Dictionary.Add throw.
                        vs = d.FindAll(v => v.IsScheduled && !v.is_manual_mode).OrderBy(v => v.PlannedStartDateTime).ThenBy(v => v.CreationDateTime);
                        foreach (var v in vs)
                        {
                            summary_live.Add(v.id, BriviRa.Quamelix.AddinFramework.Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(string.Format(Parent.GetLocalizedText("ScheduledLiveTextTemplate"), v.PlannedStartDateTime.ToString("G"), (string.IsNullOrEmpty(v.title) ? string.Empty : " - " + v.title)))));
                            if (!object.ReferenceEquals(liveVideoList, d))
                                liveVideoList.Add(v);
                        }

                        vs = d.FindAll(v => v.is_manual_mode).OrderBy(v => v.PlannedStartDateTime).ThenBy(v => v.CreationDateTime);
                        foreach (var v in vs)
                        {
                            summary_live.Add(v.id, BriviRa.Quamelix.AddinFramework.Utils.SafeEscapeDataString(HttpUtility.JavaScriptStringEncode(string.Format(Parent.GetLocalizedText("ManualLiveTextTemplate"), v.PlannedStartDateTime.ToString("G"), (string.IsNullOrEmpty(v.title) ? string.Empty : " - " + v.title)))));
                            if (!object.ReferenceEquals(liveVideoList, d))
                                liveVideoList.Add(v);
                        }

                        pbparams.savedScheduledLive = summary_live;
                        // Stores the combined, ordered list so the next dialog for the same pair
                        // and mode skips the filtering.
                        cachedLiveVideoList[postAs2 + mode] = liveVideoList;
                    }
                }

                if (!args.SuppressPrestreamDialog)
                {
                    // The popup is built on Parent's UI thread. A minimized main window is
                    // restored first because it will own the modal dialog, and top-most state is
                    // copied from the main window.
                    Utility.InvokeIfRequired(Parent, () =>
                    {
                        if (mainWindow.WindowState == FormWindowState.Minimized) mainWindow.WindowState = FormWindowState.Normal;
                        popup = new StreamPopup(popupUrl, Parent, pbparams, liveVideoList, postAs2);
                        if (Win32.IsWindowTopMost(mainWindow.Handle)) popup.TopMost = true;
                        popup.Init(args);

                        // hook in event for intercepting live link visits
                        if (idSavedAction != null) popup.LiveVideoSaved += idSavedAction;
                        if (idDeletedAction != null) popup.LiveVideoDeleted += idDeletedAction;
                    });

                    // Waits while popup.firstLoadEnd is true. On the UI thread it pumps messages
                    // with DoEvents each pass and stops early when DoEvents returns true. Off the
                    // UI thread it only polls the flag.
                    bool invokeRequired = Parent.InvokeRequired;
                    while (popup.firstLoadEnd)
                    {
                        if (!invokeRequired && XSplit.ControlLibrary.Utils.DoEvents())
                        {
                            break;
                        }
                    }
                }
            }

            if (args.SuppressPrestreamDialog)
            {
                _popupResult = DialogResult.OK;
            }
            else
            {
                // Shows the popup modally on the UI thread, owned by the main window. A disabled
                // owner is enabled first, and a message is sent to the main window afterwards.
                Utility.InvokeIfRequired(Parent, () =>
                {
                    if (!mainWindow.Enabled) mainWindow.Enabled = true;
                    _popupResult = popup.ShowDialog(mainWindow);
                    if (mainWindow != null) WinApi.SendMessage(mainWindow.Handle, 6u, (IntPtr)XSplit.ControlLibrary.Utils.MakeDWord(1, 0), mainWindow.Handle);
                });
            }

            // In suppressed mode the stored defaults are returned with startBroadcast set.
            // Otherwise the old fblive_ keys are cleared and replaced by what the dialog returned.
            if (_popupResult == DialogResult.OK)
            {
                if (args.SuppressPrestreamDialog)
                {
                    pbparams.startBroadcast = true;
                }
                else
                {
                    // clean up from old version
                    ClearFBLiveProfileData();

                    // returnParams is a URL query string. Missing keys become empty strings,
                    // except type, which can stay null.
                    var qs = HttpUtility.ParseQueryString(popup.returnParams);
                    var title = qs["title"] ?? string.Empty;
                    pbparams.title = title;

                    var description = qs["description"] ?? string.Empty;
                    pbparams.description = description;

                    var tags = pbparams.tags = qs["tags"] ?? string.Empty;
                    var tl = new List<string>();
                    tl.Clear();
                    if (!string.IsNullOrEmpty(tags))
                        tl.AddRange(tags.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
                    if (tl.Count == 0 || !tl.Contains(XSPLIT_BROADCASTER_CONTENT_TAG))
                        tl.Add(XSPLIT_BROADCASTER_CONTENT_TAG);
                    pbparams.tags = string.Join(",", tl.ToArray());

                    var checkin = qs["checkin"] ?? string.Empty;
                    pbparams.checkin = checkin;

                    pbparams.livesupport = qs["livesupport"] == "true";

                    pbparams.type = qs["type"];
                    var privacy = qs["privacy"] ?? string.Empty;
                    pbparams.privacy = privacy;

                    // bool.Parse throws when restriction is missing or not "true"/"false" (case
                    // ignored), so the dialog must always send it.
                    var restriction = bool.Parse(qs["restriction"]);
                    pbparams.restriction = restriction;
                    string age_minimum, age_maximum;
                    // Ages are kept only when restriction is on. Otherwise both are saved empty,
                    // so the next dialog opens without restriction.
                    if (restriction)
                    {
                        age_minimum = qs["age_minimum"] ?? string.Empty;
                        age_maximum = qs["age_maximum"] ?? string.Empty;
                    }
                    else
                    {
                        age_minimum = string.Empty;
                        age_maximum = string.Empty;
                    }
                    pbparams.age_minimum = age_minimum;
                    pbparams.age_maximum = age_maximum;

                    int gender;
                    // Parsed with invariant culture so the saved value does not depend on the
                    // user's locale. Bad input gives 0.
                    pbparams.gender = int.TryParse(qs["gender"], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out gender) ? gender : 0;

                    var locations = qs["locations"] ?? string.Empty;
                    pbparams.locations = locations;

                    // Saves the dialog values as the next defaults. skipTokenData leaves the
                    // stored token, expiry and uid untouched.
                    SaveUserData(pbparams, true);
                }
                return pbparams;
            }
            else if (_popupResult == DialogResult.Cancel) args.Cancel = true;
            return null;
        }

        /// <summary>
        /// With an explicit profileId only that profile is read. Otherwise the user-id profile is
        /// read first and the name profile is the fallback when the value is null. For a
        /// non-nullable T such as int the null test is never true, so only the user-id profile is
        /// read.
        /// </summary>
        private T GetProfileData<T>(string name, string profileId = null)
        {
            if (!string.IsNullOrEmpty(profileId))
                return Parent.GetProfileData<T>(profileId, name);

            var v = Parent.GetProfileData<T>(ProfileId2, name);
            if (v == null)
                v = Parent.GetProfileData<T>(ProfileId, name);
            return v;
        }

        /// <summary>
        /// Writes go to the user-id profile unless a profile is given.
        /// </summary>
        private void SetProfileData(string name, object value, string profileId = null)
        {
            if (string.IsNullOrEmpty(profileId))
                profileId = ProfileId2;
            Parent.SetProfileData(profileId, name, value);
        }

        /// <summary>
        /// Sets every dialog default to null in the user-id profile, so only the values saved right
        /// after are kept.
        /// </summary>
        private void ClearFBLiveProfileData()
        {
            this.SetProfileData("fblive_title", null);
            this.SetProfileData("fblive_description", null);
            this.SetProfileData("fblive_content_tags", null);
            this.SetProfileData("fblive_place", null);
            this.SetProfileData("fblive_livesupport", null);
            this.SetProfileData("fblive_privacy", null);
            this.SetProfileData("fblive_age_minimum", null);
            this.SetProfileData("fblive_age_maximum", null);
            this.SetProfileData("fblive_gender", null);
            this.SetProfileData("fblive_included_countries", null);
        }

        /// <summary>
        /// The finally block re-enables the main menu even when the base call throws. This mirrors
        /// the disable step in OnBeforeGetBestLocationAsync.
        /// </summary>
        public override void OnAfterGetBestLocationAsync(ref StartStreamArgs streamArgs)
        {
            try
            {
                base.OnAfterGetBestLocationAsync(ref streamArgs);
            }
            finally
            {
                if (!streamArgs.xsplitbwtest)
                {
                    Parent.Host.CallFunction2("enable-mainmenu");
                }
            }
        }

        /// <summary>
        /// Clears the in-memory sign-in and then saves. Because Username is now null, SaveUserData
        /// writes null for the token, expiry and uid.
        /// </summary>
        internal void DeauthorizeAndSave()
        {
            Deauthorize();
            SaveUserData();
        }

        /// <summary>
        /// Resets every identity field. Setting CurrentUser to null makes its getter fetch again
        /// once a token exists.
        /// </summary>
        internal void Deauthorize()
        {
            AccessTokenJson = new AuthToken();
            Username = null;
            UserId = null;
            CurrentUser = null;
        }

        /// <summary>
        /// Acts as a sign-in/sign-out switch: signs out and saves when a token is held, otherwise
        /// starts the interactive sign-in.
        /// </summary>
        internal void ToggleAuthorization()
        {
            if (this.HasSavedAuthorization)
            {
                this.DeauthorizeAndSave();
            }
            else
            {
                this.AuthorizeAndSave();
            }
        }

        /// <summary>
        /// Runs the OAuth dialog. The error callback is posted to Parent's UI thread and shows a
        /// message box only when CheckPort443Int(true) returns true.
        /// </summary>
        private void AuthorizeAndSave()
        {
            Action<Form, string, string, MessageBoxIcon?> showError = (parent, message, title, icon) => Parent.BeginInvoke((Action)(() =>
            {
                if (Parent.CheckPort443Int(true))
                    frmMessageBox.Show(parent, message, title ?? parent.Text, null, icon);
            }));
            // The host's comma-separated social tokens are read by position. Element 1 goes into
            // the service auth URL and element 2 is compared with the returned social id.
            var tokens = Parent.Host.GetProperty("sociallogintokens").Split(',');
            string headers = null;
            // With UseFbXsAuthUrl on, sign-in goes through the service API URL and may need extra
            // headers. The dialog then also exposes SetDialogResult and opens at a fixed size.
            var url = StaticClass.UseFbXsAuthUrl ? GetServiceAPIAuthUri(Api.WebServerAuthUrl, tokens.Length > 1 ? tokens[1] : null, out headers) : Api.WebServerAuthUrl;

            using (var oAuth2 = new oAuth2(url, showError, Parent.GetLocalizedText("msgAPIError"), this, headers))
            {
                if (StaticClass.UseFbXsAuthUrl)
                {
                    oAuth2.ExternalFunctions += ",SetDialogResult";
                    oAuth2.SetInitSize(792, 544);
                }

                if (Win32.IsWindowTopMost(Parent.Handle)) oAuth2.TopMost = true;
                var dr = oAuth2.ShowDialog(Parent);

                if (dr == DialogResult.OK)
                {
                    // On success the token, user object, name and id are copied in, and fb-uid is
                    // stored on the channel so LoadTokenCredentials later picks the user-id
                    // profile.
                    this.AccessTokenJson = oAuth2.AccessTokenJson;

                    this.CurrentUser = oAuth2.CurrentUser;
                    Username = CurrentUser.name;
                    UserId = CurrentUser.id;

                    Channel.SetRtmpConfig("fb-uid", UserId);
                    SaveUserData();

                    // The host's social token is replaced only when a third token exists and
                    // matches the id of the returned social info.
                    if (tokens.Length > 2 && oAuth2.SocialInfo != null && tokens[2] == oAuth2.SocialInfo.id)
                    {
                        Parent.Host.CallFunction2("setsocialtoken", BriviRa.Quamelix.AddinFramework.Utils.ToJson<SocialInfo>(oAuth2.SocialInfo));
                    }
                }
                else
                {
                    // Any result other than OK, including Cancel, signs out and clears the saved
                    // token.
                    DeauthorizeAndSave();
                }
            }
        }

        /// <summary>
        /// Returns the address and key prepared by PostLiveVideo from FbStreamDetails. It also
        /// copies the share link and passes the video's time limit to the monitor. It returns true
        /// only when both the address and the key are non-empty.
        /// </summary>
        public override bool GetRtmp(out string rtmpUrl, out string streamName)
        {
            rtmpUrl = null;
            streamName = null;
            try
            {
                rtmpUrl = FbStreamDetails.RtmpUrl;
                streamName = FbStreamDetails.StreamName;

				ShareLink = FbStreamDetails.ShareLink;
				if (Parent != null && Parent.monitor != null)
                {
                    Parent.monitor.FacebookLiveTimeLimit = FbStreamDetails.TimeLimit;
                }
            }
            catch (ApiBase.ApiException fbex)
            {
                // Only the message of a FacebookApiException is shown. Other ApiExceptions, and
                // empty messages, get the generic text, and the error reaches the caller as a
                // ShowMessageException.
                string msg = null;
                if (fbex is FacebookApiException)
                {
                    msg = fbex.Message;
                }

                if (string.IsNullOrEmpty(msg))
                {
                    msg = "Error getting video";
                }
                throw new ShowMessageException(msg);
            }
            return !string.IsNullOrEmpty(rtmpUrl) && !string.IsNullOrEmpty(streamName);
        }

        /// <summary>
        /// Created on first read, so callers never see null. Reading it before any post gives empty
        /// details.
        /// </summary>
        protected StreamDetails FbStreamDetails
        {
            get
            {
                if (_fbStreamDetails == null)
                {
                    _fbStreamDetails = new StreamDetails();
                }
                return _fbStreamDetails;
            }
            set
            {
                _fbStreamDetails = value;
            }
        }

        /// <summary>
        /// Main stream-start path: load saved credentials, require a token, show the dialog, post
        /// the video, then let the base class finish. On any false return streamArgs.Exception is
        /// set.
        /// </summary>
        public override bool GetRtmp(StartStreamArgs streamArgs)
        {
            LoadTokenCredentials();

            if (!HasSavedAuthorization)
            {
                streamArgs.Exception = new ShowMessageException(Parent.GetLocalizedText("msgAuthExpiredOrInvalid"));
                return false;
            }

            var r = true;
            bool hasError = false;
            PreBroadcastParams pbparams = null;
            if (!streamArgs.xsplitbwtest)
            {
                // During a bandwidth test the dialog is not shown and pbparams stays null.
                pbparams = ShowPreBroadcastDialog(streamArgs);
            }
            if (streamArgs.Cancel || pbparams == null && !streamArgs.xsplitbwtest)
            {
                return false;
            }

            // Clears the previous stream's video state so a failed post cannot reuse an older id
            // or address.
            LiveVideoId = null;
            liveVideo = null;
            isContinuous = false;
            bool isPublish = !streamArgs.xsplitbwtest;
            if (isPublish)
            {
                try
                {
                    // API errors become user-facing messages, and hasError marks that the channel
                    // password must be cleared below.
                    r = PostLiveVideo(streamArgs, pbparams, isPublish);
                }
                catch (FacebookLive.ApiBase.ApiException fbex)
                {
                    streamArgs.Exception = new ShowMessageException(fbex.Message);
                    r = false;
                    hasError = true;
                }
            }
            else
            {
                FbStreamDetails.RtmpUrl = Channel.RtmpUrl;
                FbStreamDetails.StreamName = Channel.StreamName;
                FbStreamDetails.ShareLink = null;
            }

            // The base step runs only after a successful post.
            if (r && !base.GetRtmp(streamArgs))
            {
                r = false;
            }

            streamArgs.ShareLink = FbStreamDetails.ShareLink;

            // The token is checked again after posting; if it is gone, the start fails with the
            // expired-authorization message.
            if (r && !HasSavedAuthorization)
            {
                streamArgs.Exception = new ShowMessageException(Parent.GetLocalizedText("msgAuthExpiredOrInvalid"));
                r = false;
                hasError = true;
            }

            // The password is cleared only for API or authorization errors. A blank
            // HandledException makes sure a caller always finds an exception when false is
            // returned.
            if (!r)
            {
                if (hasError)
                {
                    streamArgs.Channel.Password = null;
                }

                if (streamArgs.Exception == null)
                {
                    streamArgs.Exception = new HandledException("");
                }
            }

            return r;
        }

        /// <summary>
        /// Creates or updates the live video and fills FbStreamDetails. It returns false when a
        /// page token is missing, or when the video was only saved or scheduled in prestream mode.
        /// In that case streamArgs.Cancel is also set, so the stream does not start.
        /// </summary>
        internal bool PostLiveVideo(StartStreamArgs streamArgs, PreBroadcastParams pbparams, bool isPublish, string postAs2 = null)
        {
            bool r = true;

            var title = pbparams.title;
            var description = pbparams.description;
            var tags = pbparams.tags;
            var checkin = pbparams.checkin;
            // The dialog's checkbox maps to AMBIENT when checked and REGULAR when not. The same
            // mapping is used when the value is saved.
            var livesupport = pbparams.livesupport ? "AMBIENT" : "REGULAR";

            var _postAs = string.IsNullOrEmpty(postAs2) ? streamArgs.Channel.GetRtmpConfig("live_video_post_as") : postAs2;
            postAs2 = ReadPostAsValues(_postAs, out string userId, out PostOnEnum postOn, out string target);

            // The user's token is the default. Pages and events switch to the page token, which is
            // later also used for the ad-break calls.
            LiveVideoToken = AccessTokenJson.access_token;

            if (userId != UserId)
            {
                var user = CurrentUser;
                if (postOn == PostOnEnum.PAGE_WALL)
                {
                    var pageToken = user.GetTokenFromPageId(userId);
                    if (string.IsNullOrEmpty(pageToken))
                    {
                        return false;
                    }
                    LiveVideoToken = pageToken;
                }
                else if (postOn == PostOnEnum.USER_WALL)
                {
                    userId = target = UserId;
                    postAs2 = string.Format("{0}|{1}", userId, target);
                    streamArgs.Channel.SetRtmpConfig("live_video_post_as", string.Format("{0}|{1}", postAs2, (int)postOn));
                }
                else if (postOn == PostOnEnum.EVENT)
                {
                    var pageToken = user.GetTokenFromPageId(userId);
                    if (string.IsNullOrEmpty(pageToken))
                    {
                        return false;
                    }
                    LiveVideoToken = pageToken;
                }
            }

            // Only a user-wall post keeps the chosen privacy, and even then CUSTOM becomes SELF.
            // For example, a group post with EVERYONE is sent as SELF.
            var privacy = postOn == PostOnEnum.USER_WALL && pbparams.privacy != "CUSTOM" ? pbparams.privacy : "SELF";
            string age_minimum = null, age_maximum = null, genders = null, countries = null;
            // Audience targeting is sent only for page posts. Ages are included only under
            // restriction, while gender and countries are always included there.
            if (postOn == PostOnEnum.PAGE_WALL)
            {
                if (pbparams.restriction)
                {
                    age_minimum = pbparams.age_minimum;
                    age_maximum = pbparams.age_maximum;
                }
                genders = pbparams.gender.ToString(NumberFormatInfo.InvariantInfo);
                countries = pbparams.locations;
            }

            // An id chosen in the dialog means an existing video is updated. An empty id means
            // StreamDetails.Fill creates a new video below.
            LiveVideoId = pbparams.id;
            if (!string.IsNullOrEmpty(LiveVideoId))
            {
                var scheduled = pbparams.type == "scheduled";
                FacebookUpdateAction updateResult = null;

                // Saving a scheduled video with a custom image needs a multipart request, so the
                // fields go into a dictionary instead of a query string.
                if ((pbparams.saveLiveVideo && scheduled) && pbparams.customProfileImage != null)
                {
                    //multipart
                    var param = new Dictionary<string, object>
                    {
                        {"privacy", "{\"value\":\"" + privacy + "\"}"},
                    };

                    if (!string.IsNullOrEmpty(title))
                    {
                        param["title"] = title;
                    }
                    if (!string.IsNullOrEmpty(description))
                    {
                        param["description"] = description;
                    }
                    if (!string.IsNullOrEmpty(checkin))
                    {
                        param["place"] = checkin;
                    }
                    if (!string.IsNullOrEmpty(livesupport))
                    {
                        param["stream_type"] = livesupport;
                    }
                    if (!string.IsNullOrEmpty(tags))
                    {
                        // The comma list is wrapped as a JSON array. For example, "1,2" is sent as
                        // "[1,2]".
                        param["content_tags"] = "[" + tags + "]";
                    }

                    // Targeting is sent only when the selected video's status ends with
                    // UNPUBLISHED.
                    if (pbparams.selectedLive != null && (pbparams.selectedLive.status ?? "").EndsWith("UNPUBLISHED"))
                    {
                        if (!string.IsNullOrEmpty(age_minimum) || !string.IsNullOrEmpty(age_maximum) || !string.IsNullOrEmpty(genders) || !string.IsNullOrEmpty(countries))
                        {
                            // Builds a JSON object by hand. Ages are inserted unquoted, so they
                            // must be numeric text. For example, min 18 with gender "0" gives
                            // {"age_min":18,"genders":[1,2]}. Countries "US,CA" give
                            // "countries":["US","CA"] for v2.7, the same list nested in
                            // geo_locations for v2.8, and nothing for other versions.
                            var sb = new StringBuilder();
                            if (!string.IsNullOrEmpty(age_minimum))
                            {
                                sb.AppendFormat("{0}\"age_min\":{1}", sb.Length > 0 ? "," : string.Empty, age_minimum);
                            }
                            if (!string.IsNullOrEmpty(age_maximum))
                            {
                                sb.AppendFormat("{0}\"age_max\":{1}", sb.Length > 0 ? "," : string.Empty, age_maximum);
                            }
                            if (!string.IsNullOrEmpty(genders))
                            {
                                sb.AppendFormat("{0}\"genders\":[{1}]", sb.Length > 0 ? "," : string.Empty, (genders == "0" ? "1,2" : genders));
                            }
                            if (!string.IsNullOrEmpty(countries))
                            {
                                if (Api.FacebookVersion == "v2.7")
                                {
                                    sb.AppendFormat("{0}\"countries\":[\"{1}\"]", sb.Length > 0 ? "," : string.Empty, countries.Replace(",", "\",\""));
                                }
                                else if (Api.FacebookVersion == "v2.8")
                                {
                                    sb.AppendFormat("{0}\"geo_locations\":{{\"countries\":[\"{1}\"]}}", sb.Length > 0 ? "," : string.Empty, countries.Replace(",", "\",\""));
                                }
                            }
                            param["targeting"] = "{" + sb.ToString() + "}";
                        }
                    }

                    if (pbparams.planned_start_time.HasValue)
                        param.Add("planned_start_time", pbparams.planned_start_time.Value);

                    param.Add("schedule_custom_profile_image", pbparams.customProfileImage);
                    updateResult = Api.UpdateFacebookObject(LiveVideoToken, LiveVideoId, param);
                }
                else
                {
                    // The plain update is a form string. Title and description are URL-encoded and
                    // the other values are inserted as they are. When starting, manual mode adds
                    // is_manual_mode=true, otherwise isLiveNow adds status=LIVE_NOW. A planned
                    // start time is sent only for scheduled videos.
                    updateResult = Api.UpdateFacebookObject(LiveVideoToken, LiveVideoId, string.Format("&title={0}&description={1}&place={2}&content_tags={3}&privacy={{\"value\":\"{4}\"}}{5}{6}{7}",
                        UrlEncode(title),
                        UrlEncode(description),
                        checkin,
                        tags,
                        privacy,
                        pbparams.startBroadcast ? (pbparams.isManualMode ? "&is_manual_mode=true" : pbparams.isLiveNow ? "&status=LIVE_NOW" : "") : "",
                        !isContinuous ? "&stream_type=" + livesupport : "",
                        (scheduled && pbparams.planned_start_time.HasValue) ? "&planned_start_time=" + pbparams.planned_start_time.Value : ""));
                }

                // GetLiveVideo is called with the id returned by the update and returns the held
                // object when it already has that id. The place name is filled in before
                // isContinuous is taken from the video.
                if (pbparams.startBroadcast)
                {
                    liveVideo = GetLiveVideo(updateResult.id, false);
                    SetPlaceOfVideo(liveVideo, checkin);

                    isContinuous = liveVideo.IsContinuous;

                    const string _pattern = "/rtmp/";
                    var urlParts = (UseRtmps ? liveVideo.secure_stream_url : liveVideo.stream_url).Split(new string[] { _pattern }, StringSplitOptions.None);

                    if (urlParts.Length == 2)
                    {
                        FbStreamDetails.RtmpUrl = urlParts[0] + _pattern;
                        FbStreamDetails.StreamName = urlParts[1];
                        FbStreamDetails.ShareLink = "https://www.facebook.com" + liveVideo.permalink_url;
                        FbStreamDetails.TimeLimit = liveVideo.is_manual_mode ? int.MaxValue : liveVideo.seconds_left;
                    }
                }
                else
                {
                    liveVideo = GetLiveVideo(updateResult.id, false);
                    // Saving without starting cancels a prestream start. The updated video then
                    // replaces the cached entry with the same id, or is appended, so the next
                    // dialog shows the new values without fetching.
                    if (pbparams.mode == "prestream")
                    {
                        streamArgs.Cancel = true;
                        r = false;
                    }

                    var videos = cachedLiveVideos.ContainsKey(postAs2) ? cachedLiveVideos[postAs2] : null;
                    if (videos == null)
                    {
                        cachedLiveVideos[postAs2] = videos = new LiveVideos { data = new List<LiveVideo> { this.liveVideo } };
                        cachedLiveVideoList[postAs2 + pbparams.mode] = videos.data;
                    }
                    else
                    {
                        var i = videos.data.FindIndex(v => v.id == this.liveVideo.id);
                        if (i >= 0) videos.data[i] = this.liveVideo;
                        else videos.data.Add(this.liveVideo);

                        var infos = cachedLiveVideoList.ContainsKey(postAs2 + pbparams.mode) ? cachedLiveVideoList[postAs2 + pbparams.mode] : null;
                        if (infos == null) cachedLiveVideoList[postAs2 + pbparams.mode] = infos = new List<LiveVideo> { this.liveVideo };
                        else
                        {
                            i = infos.FindIndex(v => v.id == this.liveVideo.id);
                            if (i >= 0) infos[i] = this.liveVideo;
                            else infos.Add(this.liveVideo);
                        }
                    }
                    var mainWindow = (Form)Parent.Host.CallFunction2("getmainform");
                    var titleText = streamArgs.Channel.DisplayName ?? "XSplit Broadcaster";
                    // The confirmation is posted to the UI thread without waiting and titled with
                    // the channel name, or a fixed product title when the channel has none.
                    Utility.BeginInvokeIfRequired(Parent, () => frmMessageBox.Show(mainWindow, Parent.GetLocalizedText("msgScheduledLiveUpdated"), titleText, MessageBoxButtons.OK, MessageBoxIcon.Asterisk));
                }
            }
            else
            {
                // Fill creates the video and returns it through liveVideo. The stream URL is then
                // split the same way as in the update path.
                this.FbStreamDetails.Fill(LiveVideoToken, target, isPublish, title, description, privacy, livesupport, age_minimum, age_maximum, genders, countries, tags, checkin, out liveVideo, pbparams.planned_start_time, pbparams.customProfileImage);
                const string _pattern = "/rtmp/";

                var urlParts = (UseRtmps ? liveVideo.secure_stream_url : liveVideo.stream_url).Split(new string[] { _pattern }, StringSplitOptions.None);

                if (urlParts.Length == 2)
                {
                    FbStreamDetails.RtmpUrl = urlParts[0] + _pattern;
                    FbStreamDetails.StreamName = urlParts[1];
                }

                LiveVideoId = liveVideo.id;
                SetPlaceOfVideo(liveVideo, checkin);

                this.isContinuous = liveVideo.IsContinuous;

                // A video created for later is not streamed. A prestream start is cancelled, and
                // the new video is appended to both caches, with no id check because it was just
                // created.
                if (liveVideo.status == "SCHEDULED_UNPUBLISHED")
                {
                    if (pbparams.mode == "prestream")
                    {
                        streamArgs.Cancel = true;
                        r = false;
                    }

                    var videos = cachedLiveVideos.ContainsKey(postAs2) ? cachedLiveVideos[postAs2] : null;

                    if (videos == null)
                    {
                        cachedLiveVideos[postAs2] = videos = new LiveVideos { data = new List<LiveVideo> { this.liveVideo } };
                        cachedLiveVideoList[postAs2 + pbparams.mode] = videos.data;
                    }
                    else
                    {
                        videos.data.Add(this.liveVideo);
                        var infos = cachedLiveVideoList.ContainsKey(postAs2 + pbparams.mode) ? cachedLiveVideoList[postAs2 + pbparams.mode] : null;
                        if (infos == null) cachedLiveVideoList[postAs2 + pbparams.mode] = infos = new List<LiveVideo> { this.liveVideo };
                        else infos.Add(this.liveVideo);
                    }
                    var mainWindow = (Form)Parent.Host.CallFunction2("getmainform");
                    var titleText = streamArgs.Channel.DisplayName ?? "XSplit Broadcaster";
                    Utility.BeginInvokeIfRequired(Parent, () => frmMessageBox.Show(mainWindow, Parent.GetLocalizedText("msgScheduledLiveCreated"), titleText, MessageBoxButtons.OK, MessageBoxIcon.Asterisk));
                }
            }

            return r;
        }

        /// <summary>
        /// Does nothing for an empty place id. When the video's place has no name, the name is
        /// taken from SearchById, which answers from the lookup cache before calling the API.
        /// </summary>
        private void SetPlaceOfVideo(LiveVideo liveVideo, string placeId)
        {
            if (string.IsNullOrEmpty(placeId)) return;
            liveVideo.SetPlace(placeId);
            if (string.IsNullOrEmpty(liveVideo.video.place.name))
            {
                var searchResultFromCache = this.SearchById(placeId, "checkin");
                if (searchResultFromCache != null)
                    liveVideo.video.place.name = searchResultFromCache.name;
            }
        }

        /// <summary>
        /// Without a display name the saved sign-in cannot be located, so it is cleared. The
        /// channel's fb-uid decides whether the token is read from the user-id profile or, when it
        /// is missing, from the name profile, which also supplies the uid.
        /// </summary>
        internal void LoadTokenCredentials()
        {
            if (string.IsNullOrEmpty(Username))
            {
                this.DeauthorizeAndSave();
                return;
            }

            Utility.WriteToDebugView(String.Format("Loading {0} profile for user: {1}", FacebookLiveProps.ServiceName, Username));

            string uid = Channel.GetRtmpConfig("fb-uid");
            if (string.IsNullOrEmpty(uid))
            {
                // forcefully load cookie from old profile if user id is not loaded yet
                this.UserId = this.GetProfileData<string>("uid", this.ProfileId);
                this.AccessTokenJson.access_token = this.GetProfileData<string>("access_token", this.ProfileId);

                this.AccessTokenJson.expires_in = this.GetProfileData<int>("expires_in", this.ProfileId);
            }
            else
            {
                this.UserId = uid;
                this.AccessTokenJson.access_token = this.GetProfileData<string>("access_token", this.ProfileId2);

                this.AccessTokenJson.expires_in = this.GetProfileData<int>("expires_in", this.ProfileId2);
            }
        }

        /// <summary>
        /// When no display name is set, null is written for the token, expiry and uid, which erases
        /// them. When pbparams is given, the dialog values are stored in the same format
        /// ShowPreBroadcastDialog reads back.
        /// </summary>
        internal void SaveUserData(PreBroadcastParams pbparams = null, bool skipTokenData = false)
        {
            if (!skipTokenData)
            {
                object accToken = null, expires_in = null, uid = null;

                if (!string.IsNullOrEmpty(Username))
                {
                    accToken = AccessTokenJson.access_token;
                    expires_in = AccessTokenJson.expires_in;
                    uid = UserId;
                }
                Utility.WriteToDebugView(string.Format("Saving {0} profile for user: {1}", FacebookLiveProps.ServiceName, Username));

                this.SetProfileData("access_token", accToken);
                this.SetProfileData("expires_in", expires_in);
                this.SetProfileData("uid", uid);
            }

            if (pbparams != null)
            {
                this.SetProfileData("fblive_title", pbparams.title);
                this.SetProfileData("fblive_description", pbparams.description);
                this.SetProfileData("fblive_content_tags", pbparams.tags);
                this.SetProfileData("fblive_place", pbparams.checkin);
                this.SetProfileData("fblive_livesupport", pbparams.livesupport ? "AMBIENT" : "REGULAR");
                this.SetProfileData("fblive_privacy", pbparams.privacy);
                this.SetProfileData("fblive_age_minimum", pbparams.age_minimum);
                this.SetProfileData("fblive_age_maximum", pbparams.age_maximum);
                this.SetProfileData("fblive_gender", pbparams.gender.ToString(NumberFormatInfo.InvariantInfo));
                this.SetProfileData("fblive_included_countries", pbparams.locations);
            }
        }

		/// <summary>
		/// The most recently fetched live video. It is shared by the monitor poll, the stop
		/// handler, PostLiveVideo and the fallback in GetLiveVideo.
		/// </summary>
		internal LiveVideo liveVideo;

		/// <summary>
		/// Polls the live video, always bypassing the held copy, and reports viewers, seconds left
		/// and status. A manual-mode video reports int.MaxValue seconds. It returns true only when
		/// a video came back, and it also refreshes the ad-break text on the monitor.
		/// </summary>
		internal bool UpdateMonitor(out int viewers, out int secondsLeft, out string status, out string adBreakStatus)
		{
            bool r = false;
			viewers = 0;
			secondsLeft = 0;
			status = null;
			adBreakStatus = null;
			if (!string.IsNullOrEmpty(AccessTokenJson.access_token) && !string.IsNullOrEmpty(LiveVideoId))
			{
				LiveVideo v = liveVideo = GetLiveVideo(LiveVideoId, true);
				if (v != null)
				{
					viewers = v.live_views;                 
					secondsLeft = v.is_manual_mode ? int.MaxValue : v.seconds_left;
                    status = v.status;

                    string reason = null;
                    FacebookAdBreakConfig config = null;

                    if (AdBreakExists(out config, out reason))
                    {

                        BriviRa.Quamelix.AddinFramework.Utils.WriteToDebugView(string.Format("Ad Break Reason: {0}, AdStatus: {1}", reason, AdStatus));

                        // Enabled with reason NONE moves NOT_READY to READY and refreshes the
                        // READY or PREPARED text. Not enabled but eligible shows the onboarding
                        // notice once. Any other case clears the text and resets the state to
                        // NOT_READY.
                        if (config.is_enabled)
                        {
                            if (reason == "NONE")
                            {
                                if (AdStatus == AdBreakStatus.NOT_READY) AdStatus = AdBreakStatus.READY;
                                if (AdStatus == AdBreakStatus.READY)
                                {
                                    var monitor = Parent.monitor;
                                    if (monitor != null)
                                    {
                                        if (!string.IsNullOrEmpty(this.AdBreakHotkeyString))
                                        {
                                            monitor.SetProperty<string>("PropAdsStatus", string.Format(Parent.GetLocalizedText("msgAdBreakReady"), this.AdBreakHotkeyString));
                                        }
                                        else
                                        {
                                            monitor.SetProperty<string>("PropAdsStatus", Parent.GetLocalizedText("msgAdBreakReadyNoHotkey"));
                                        }
                                        // The countdown is the monitor interval divided by 1000,
                                        // integer division; for example, 5000 gives 5. The start
                                        // time is stamped in UTC.
                                        monitor.Properties.SetIntegerProperty("PropAdsStatusCountdown", monitor.Interval / 1000);
                                        monitor.Properties.SetDateTimeProperty("PropAdsStatusStartTime", DateTime.UtcNow);
                                    }
                                }
                                else if (AdStatus == AdBreakStatus.PREPARED)
                                {
                                    var monitor = Parent.monitor;
                                    if (monitor != null)
                                    {
                                        monitor.SetProperty<string>("PropAdsStatus", String.IsNullOrEmpty(this.AdBreakHotkeyString) ? Parent.GetLocalizedText("msgAdBreakPreparedNoHotkey") : string.Format(Parent.GetLocalizedText("msgAdBreakPrepared"), this.AdBreakHotkeyString));
                                        monitor.Properties.SetIntegerProperty("PropAdsStatusCountdown", monitor.Interval / 1000);
                                        monitor.Properties.SetDateTimeProperty("PropAdsStatusStartTime", DateTime.UtcNow);
                                    }
                                }
                            }
                        }
                        else if (config.is_eligible_to_onboard && !AdBreakOnboardRequiredFlag)
                        {
                            ShowGrowl(string.Format(Parent.GetLocalizedText("msgAdBreakFailNotOnboard"), Channel.DisplayName, config.onboarding_url, config.guide_url), Parent.GetLocalizedText("msgAdBreakOnboardRequiredTitle"), "info");
                            AdBreakOnboardRequiredFlag = true;
                        }
                        else
                        {
                            Parent.monitor.SetProperty<string>("PropAdsStatus", string.Empty);
                            AdStatus = AdBreakStatus.NOT_READY;
                        }
                    }
                    r = true;
				}
			}
            return r;
		}

		private bool endPromptTriggered = false;
		/// <summary>
		/// Ends the live video after the encoder stops, unless no token or video is held or the
		/// monitor reports StopStream. Errors are only logged, so a failed end request never blocks
		/// the stop.
		/// </summary>
		public override void OnAfterStreamStop(StartStreamArgs streamArgs)
		{
			base.OnAfterStreamStop(streamArgs);
			if (AccessTokenJson == null || String.IsNullOrEmpty(AccessTokenJson.access_token)) return;
			if (liveVideo == null && String.IsNullOrEmpty(LiveVideoId)) return;
            if (Parent.monitor != null && Parent.monitor.StopStream)
            {
                return;
            }

			// ask if the user wants to end the video if monitor isn't running
			bool shouldRun = true;
			// Continuous, unscheduled videos are ended only when the user answers Yes. The default
			// button is No, so pressing Enter keeps the video running.
			if (liveVideo != null && liveVideo.IsContinuous && !liveVideo.IsScheduled)
			{
				if (!endPromptTriggered) // prevent prompt overlaps when it takes time to get response from the user
				{
					endPromptTriggered = true;
					var mainWindow = (Form)Parent.Host.CallFunction2("getmainform");
                    shouldRun = DialogResult.Yes == frmMessageBox.Show(mainWindow, Parent.GetLocalizedText("msgEndContinuousLiveVideo"), streamArgs.Channel.DisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                    endPromptTriggered = false;
				}
			}
			if (!shouldRun) return;

			try
			{
				// The video is fetched fresh, and the end request is sent only when the status is
				// exactly LIVE. It uses the token that made the video.
				liveVideo = GetLiveVideo(LiveVideoId, true);
				if (liveVideo != null && liveVideo.status == "LIVE")
                    Api.UpdateFacebookObject(LiveVideoToken, LiveVideoId, "&end_live_video=true");
			}
			catch (Exception ex)
			{
				BriviRa.Quamelix.AddinFramework.Utils.WriteToDebugView(ex.ToString(), "devdebug");
			}
        }

		/// <summary>
		/// Returns null on any error, so callers must treat null as no results.
		/// </summary>
		protected internal FacebookCountries CountryLookup(string q)
		{
			try
			{
				return Api.GetCountriesBySearch(AccessTokenJson.access_token, q);
			}
			catch (Exception ex)
			{
				return null;
			}
		}

		/// <summary>
		/// Results are cached by the raw query, and each hit is also indexed by id so SearchById
		/// can answer without a request. A failed lookup caches nothing, so the next call for the
		/// same query tries again.
		/// </summary>
		protected internal FacebookSearchResults ContentTagLookup(string q)
		{
			FacebookSearchResults r;
			if (!cachedSearchTags.TryGetValue(q, out r)) r = null;

			if (r == null)
			{
				try
				{
					cachedSearchTags[q] = r = Api.GetSearchResults(AccessTokenJson.access_token, "adinterest", HttpUtility.UrlEncode(q));
					var list = r.data;
					if (list != null && list.Count > 0)
					{
						foreach (var result in list)
						{
							cachedSearchIds[result.id] = result;
						}
					}
				}
				catch
				{
					r = null;
				}
			}

			return r;
		}

		/// <summary>
		/// Same caching as ContentTagLookup, but for places. The place results land in the same id
		/// index that SetPlaceOfVideo relies on.
		/// </summary>
		protected internal FacebookSearchResults PlaceTagLookup(string q)
		{
			FacebookSearchResults r;
			if (!cachedSearchPlaces.TryGetValue(q, out r)) r = null;

			if (r == null)
			{
				try
				{
					cachedSearchPlaces[q] = r = Api.GetSearchResults(AccessTokenJson.access_token, "place", HttpUtility.UrlEncode(q));

					var list = r.data;
					if (list != null && list.Count > 0)
					{
						foreach (var result in list)
						{
							cachedSearchIds[result.id] = result;
						}
					}
				}
				catch
				{
					r = null;
				}
			}

			return r;
		}

		/// <summary>
		/// Query caches for tags and places, plus one id index filled by both lookups and by
		/// SearchById.
		/// </summary>
		private Dictionary<string, FacebookSearchResults> cachedSearchTags = new Dictionary<string, FacebookSearchResults>();
		private Dictionary<string, FacebookSearchResults> cachedSearchPlaces = new Dictionary<string, FacebookSearchResults>();
		private Dictionary<string, FacebookSearchResult> cachedSearchIds = new Dictionary<string, FacebookSearchResult>();

		/// <summary>
		/// A cached id is returned as stored, even when null. On a miss the API is asked and the
		/// result is cached. A "does not exist" error caches null so the id is not requested again,
		/// while other errors cache nothing and return null.
		/// </summary>
		protected internal FacebookSearchResult SearchById(string id, string type = null)
		{
			FacebookSearchResult r;
			if (!cachedSearchIds.TryGetValue(id, out r))
			{
				if (r == null)
				{
					try
					{
						r = Api.GetSearchResultsById(AccessTokenJson.access_token, id, type);
						cachedSearchIds.Add(id, r);
					}
					catch (FacebookLive.ApiBase.ApiException apiex)
					{
						if (!String.IsNullOrEmpty(apiex.Message) && apiex.Message.Contains(String.Format("Object with ID '{0}' does not exist", id)))
							cachedSearchIds.Add(id, r); // permission for specific ID not given, don't recheck
						r = null;
					}
					catch
					{
						r = null;
					}
				}
			}

			return r;
		}

		/// <summary>
		/// Returns the held liveVideo when it has this id and forceGet is false. Otherwise the API
		/// is asked, with the token that made the current video (the user's before any). On
		/// failure the inner exceptions are searched for the first WebException: Pending, Success
		/// or Timeout return the held object, which can be stale or have another id, and anything
		/// else returns null. The held field is not updated here.
		/// </summary>
		protected internal LiveVideo GetLiveVideo(string id, bool forceGet = false)
		{
			if (liveVideo == null || liveVideo.id != id || forceGet)
			{
				try
				{
					return Api.GetLiveVideo(LiveVideoToken ?? AccessTokenJson.access_token, id);
				}
				catch (Exception we)
				{
					for (Exception ex = we.InnerException; ex != null; ex=ex.InnerException)
					{
						var webEx = ex as WebException;
                        if (webEx != null)
                        {
                            var status = webEx.Status;
                            Utility.WriteToDebugView(String.Format("WebException encountered (Status={0})", status));
                            if (status == WebExceptionStatus.Pending || webEx.Status == WebExceptionStatus.Success || webEx.Status == WebExceptionStatus.Timeout)
                            {
                                Utility.WriteToDebugView("Reusing cached video object.");
                                return liveVideo;
                            }
                            break;
                        }
                    }
					return null;
				}
			}

			return liveVideo;
		}

		/// <summary>
		/// Fetched once from the API when a token exists and kept until set to null. Without a
		/// token it returns null and fetches nothing.
		/// </summary>
		protected internal FacebookUser CurrentUser
		{
			get
			{
				if (currentUser == null)
				{
					if (HasSavedAuthorization)
					{
                        currentUser = Api.GetUser(UserId, AccessTokenJson.access_token, true);
                    }
					else
					{
						return null;
					}
				}
				return currentUser;
			}
			set
			{
				currentUser = value;
			}
		}

		FacebookUser currentUser;
		/// <summary>
		/// One-second ad-break timers owned by ShowAds. Each callback disposes its own timer and
		/// sets the field to null when its phase ends.
		/// </summary>
		private Timer prepTimer;
        private Timer waitTimer;

        /// <summary>
        /// Token and id of the current live video, set by PostLiveVideo. The ad-break calls use
        /// them, so they must point to the same video.
        /// </summary>
        public string LiveVideoToken;
        public string LiveVideoId;

		/// <summary>
		/// Cached for the whole process after the first read of the configuration.
		/// </summary>
		static bool? useRtmps;

		/// <summary>
		/// Picks a bitrate from FacebookLiveProps.ResList, whose rows are read as [fps key,
		/// width-or-height, height-or-width, suggested, max, min]. The loop goes from the last row
		/// down and stops at the first row whose pixel area is at or below width*height, or at row
		/// 0, and whose fps threshold is met. It returns the suggested value, the minimum, or
		/// maxBitrate clamped to that row's range, each minus the audio rate. For example, max
		/// 4000, min 1000, audio 128: 5000 becomes 3872 and 500 becomes 872. If no row fits,
		/// maxBitrate is returned unchanged and ares stays all zeros.
		/// </summary>
		internal static decimal GetNewMaxBitrate(int width, int height, decimal maxBitrate, decimal kbitAudioRateRounded, bool getSuggested, bool getMinimum, decimal closestFps, out int[] ares)
		{
			var r = maxBitrate;
			var resArray = FacebookLiveProps.ResList.Select(a => a.ToArray()).ToArray();
			ares = new int[FacebookLiveProps.ResList[0].Count];
			int res = width * height;

			// adjust kbps according to actual resolution
			for (int i = resArray.Length - 1; i >= 0; i--)
			{
				var a = resArray[i];
				var a1 = a[2] * a[1];
				if (res >= a1 || i == 0)
				{
					if (closestFps >= FacebookLiveProps.ResListByFps[a[0]])
					{
						if (getSuggested) r = a[3] - kbitAudioRateRounded; // suggest
						else if (getMinimum) r = a[5] - kbitAudioRateRounded;
						else
						{
							// adjust according to new res
							if (maxBitrate > a[4] - kbitAudioRateRounded) r = a[4] - kbitAudioRateRounded;
							else if (maxBitrate < a[5] - kbitAudioRateRounded) r = a[5] - kbitAudioRateRounded;
						}
						ares = a;
						break;
					}
				}
			}

			return r;
		}

		/// <summary>
		/// Returns false on any error as well as on an API refusal.
		/// </summary>
		internal bool DeleteLiveVideo(string id)
		{
			bool r = false;
			try
			{
                r = Api.DeleteFacebookObject(AccessTokenJson.access_token, id, "live video");
            }
			catch
			{
			}
			return r;
		}

		/// <summary>
		/// Parses "userId|target|postOn" and returns "userId|target" as the cache key; a null postAs
		/// (a new channel has none) reads as empty. For example, "111|222|PAGE_WALL" gives PAGE_WALL. The third field "1" or
		/// "5" means EVENT, and any other enum name or number is parsed. A failed TryParse leaves
		/// the enum's default value, which stands when either id is empty. When both ids are
		/// present and the third field is missing or unreadable, the kind is worked out from the
		/// user's groups, pages and events.
		/// </summary>
		internal string ReadPostAsValues(string postAs, out string userId, out PostOnEnum postOn, out string target)
		{
			string ids = null;
			var sp = (postAs ?? "").Split('|');
			userId = sp.Length > 0 ? sp[0] : "";
			target = sp.Length > 1 ? sp[1] : "";
			ids = userId + "|" + target;

			postOn = PostOnEnum.USER_WALL;
			bool forceCheck = !String.IsNullOrEmpty(userId) && !String.IsNullOrEmpty(target);

			if (sp.Length > 2)
			{
				if (sp[2] == "1" || sp[2] == "5") // old LIVE_EVENT & SILENT_LIVE_EVENT
				{
					postOn = PostOnEnum.EVENT;
                    forceCheck = false;
				}
				else if (Enum.TryParse(sp[2], out postOn))
				{
					forceCheck = false;
				}
			}

			if (forceCheck)
			{
				postOn = ReadPostOnFromTargetValue(userId, target);
			}

			return ids;
		}

        /// <summary>
        /// Finds the post kind from the user's loaded data. When posting as the signed-in user: own
        /// id gives USER_WALL, an own event gives EVENT, a listed group gives GROUP_WALL, and an
        /// event of one of the user's pages gives EVENT. When posting as another identity: a
        /// matching page gives PAGE_WALL and that page's event gives EVENT. Anything else gives
        /// UNKNONWN.
        /// </summary>
        internal PostOnEnum ReadPostOnFromTargetValue(string identity, string target)
        {
			PostOnEnum postOn = PostOnEnum.UNKNONWN;
			bool isUser = identity == UserId;
			var u = CurrentUser;

			if (u != null)
            {
				if (isUser)
				{
					if (target == UserId)
					{
						postOn = PostOnEnum.USER_WALL;
					}
					else
					{
						if (u.events != null)
						{
							var e = u.events.data.Find(evnt => evnt.id == target);

							if (e != null)
							{
								if (!e.is_page_owned && e.parent_group == null) postOn = PostOnEnum.EVENT; // USER
                                else if (e.parent_group != null) postOn = PostOnEnum.EVENT; // GROUP
							}
						}

						if (postOn == PostOnEnum.UNKNONWN)
						{
							// groupResult is true when there are no groups or the target is not
							// among them, so GROUP_WALL is chosen only on a match.
							bool groupResult = u.groups == null || u.groups.data.Find(g => g.id == target) == null;
							if (!groupResult)
							{
								postOn = PostOnEnum.GROUP_WALL;
							}

							if (postOn == PostOnEnum.UNKNONWN && u.accounts != null)
							{
								var accounts = u.accounts.data;
								if (accounts.Find(a => a.events != null && a.events.data.Find(e => e.id == target) != null) != null)
								{
									postOn = PostOnEnum.EVENT; // Event Page
								}
							}
						}
					}
				}
                else if (u.accounts != null && u.accounts.data != null && u.accounts.data.Count > 0)
				{
					var accounts = u.accounts.data;
					if (accounts.Find(a => a.id == target) != null) // page match
					{
						postOn = PostOnEnum.PAGE_WALL;
					}

					if (postOn == PostOnEnum.UNKNONWN)
					{
						if (accounts.Find(a => a.events != null && a.events.data.Find(e => e.id == target) != null) != null)
						{
							postOn = PostOnEnum.EVENT; // Event Page
						}
					}
				}
			}

			return postOn;
        }

		/// <summary>
		/// Moves the OAuth request onto the service API host at a fixed path, keeping the original
		/// query parameters and adding socialToken and graph_version. The scope goes either into a
		/// "Permission:" header built from FacebookOutputScope, or into a permission parameter
		/// copied from scope, and scope is then set to null.
		/// </summary>
		internal string GetServiceAPIAuthUri(string fbUrl, string socialToken, out string headers)
		{
			var ub = new UriBuilder(OAuthBase.GetServiceAPIAuthUri());
			var newUrl = new Uri(fbUrl);
			ub.Path = "serviceapi/auth/facebook/permission";

			var qs = HttpUtility.ParseQueryString(newUrl.Query);

			qs["socialToken"] = socialToken;
			qs["graph_version"] = Api.FacebookVersion;

			headers = null;

			if (StaticClass.FacebookScopeAsHeader)
				headers = string.Format("Permission:{0}", Api.FacebookOutputScope);
			else
				qs["permission"] = qs["scope"];
			qs["scope"] = null;

			ub.Query = "?" + FacebookLive.ApiBase.Utility.ToDictionary(qs).ToString("&", "=");
			return ub.ToString();
		}

		/// <summary>
		/// Both overloads turn any error into null. The parameterless one uses the current video's
		/// token and id.
		/// </summary>
		internal FacebookAdBreak GetAdBreak()
		{
			try
			{
				return GetAdBreak(LiveVideoToken, LiveVideoId);
			}
			catch (Exception ex)
			{
				return null;
			}
		}

		internal FacebookAdBreak GetAdBreak(string pageToken, string id)
		{
			try
			{
				return Api.GetAdBreak(pageToken, id);
			}
			catch (Exception ex)
			{
				return null;
			}
		}

		/// <summary>
		/// The ad-break cycle driven by ShowAds: NOT_READY, READY (break allowed), PREPARING
		/// (intent posted, progress timer), PREPARED (progress reached 100%), WAITING (countdown),
		/// PLAYING (break posted), then back to NOT_READY. A call during PREPARING or WAITING
		/// cancels back one step.
		/// </summary>
		internal enum AdBreakStatus
		{
			NOT_READY, READY, PREPARING, PREPARED, WAITING, PLAYING
		}

		internal AdBreakStatus AdStatus = AdBreakStatus.NOT_READY;

		internal bool PostAdBreakIntent()
		{
			try
			{
				return PostAdBreakIntent(LiveVideoToken, LiveVideoId);
			}
			catch (Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// Sends ad_break_intent=true. It succeeds only when the id returned equals the LiveVideoId
		/// field, not the id argument.
		/// </summary>
		internal bool PostAdBreakIntent(string accessToken, string id)
		{
			string intent = "&ad_break_intent=true";

			FacebookUpdateAction r = Api.UpdateFacebookObject(accessToken, id, intent);

			if (r != null)
			{
				return r.id == LiveVideoId;
            }
			else
			{
				return false;
			}			
		}

		/// <summary>
		/// Sends the current stream time and whether the encoder drops the stream, and
		/// string.Format writes the bool as True or False. For example,
		/// "&amp;ad_break_time_offset=1234&amp;ad_break_encoder_drops_live_stream=True".
		/// </summary>
		internal bool PostAdBreak(string accessToken, string id, bool isStreamPaused)
		{
			var param = string.Format("&ad_break_time_offset={0}&ad_break_encoder_drops_live_stream={1}", StreamDuration, isStreamPaused);
			FacebookUpdateAction r = Api.UpdateFacebookObject(accessToken, id, param);
			if (r != null)
			{
				return r.id == LiveVideoId;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Shared between ShowAds and the timer callbacks. When ShowAds sets it, the running timer
		/// stops itself on its next tick and clears the flag.
		/// </summary>
		private bool abortAdProcess = false;

        internal void ShowGrowl(string message, string title, string icon)
        {
            Parent.Host.CallFunction2("showgrowlnotice", message, title, icon);
        }

        /// <summary>
        /// Each known failure reason shows its localized message with the matching setting from
        /// config. Any other reason, such as NOT_ELIGIBLE, shows nothing.
        /// </summary>
        internal void ShowAdBreakGrowl(string title, string reason, FacebookAdBreakConfig config)
        {

            switch (reason)
            {
                case "BROADCASTER_VIOLATIONS":

                    ShowGrowl(string.Format(Parent.GetLocalizedText("msgAdBreakFailBroadcasterViolations"), Channel.DisplayName, config.guide_url), title, "stop");
                    break;
                case "HAS_NOT_REACHED_MIN_VIEWERS_FOR_AD_BREAK":
                    ShowGrowl(string.Format(Parent.GetLocalizedText("msgAdBreakFailMinimumViewers"), Channel.DisplayName, config.viewer_count_threshold), title, "stop");
                    break;
                case "NOT_ENOUGH_TIME_BETWEEN_LAST_AD_BREAK":
                    ShowGrowl(string.Format(Parent.GetLocalizedText("msgAdBreakFailTimeBetweenLastBreak"), Channel.DisplayName, config.time_between_ad_breaks_secs), title, "stop");
                    break;
                case "NOT_ENOUGH_TIME_PAST_SINCE_BROADCAST_START":
                    ShowGrowl(string.Format(Parent.GetLocalizedText("msgAdBreakFailTimeSinceStart"), Channel.DisplayName, config.first_break_eligible_secs), title, "stop");
                    break;
                case "NOT_ONBOARDED":
                    ShowGrowl(string.Format(Parent.GetLocalizedText("msgAdBreakFailNotOnboard"), this.Channel.DisplayName, config.onboarding_url, config.guide_url), title, "stop");
                    break;
            }

        }

		/// <summary>
		/// Reads the host's stream time for this channel. A value that parses as an unsigned
		/// integer is divided by 10000 with integer division; for example, "12345678" becomes
		/// "1234". Other values, including empty or null, are returned as they are.
		/// </summary>
		internal string StreamDuration
		{
			get
			{
				var r = Parent.Host.GetProperty("broadcaster:streamtime:" + Channel.Name);
				if (!String.IsNullOrEmpty(r))
				{
					uint value;
					if (uint.TryParse(r, out value))
					{
						r = (value / 10000).ToString();
					}
				}
				return r;
			}
		}

		/// <summary>
		/// Each call moves the ad-break cycle one step on and sets length to the countdown for the
		/// monitor. The work of each phase continues in one-second timers after this method
		/// returns.
		/// </summary>
		public override bool ShowAds(Channel channel, ref ushort length, IStreamStat streamStat)
		{
			bool result = false;
			BriviRa.StreamingSdk.StreamMonitor monitor;
			monitor = (streamStat as BriviRa.StreamingSdk.StreamMonitor);

			if (!monitor.IsAdsRunning)
			{
				FacebookAdBreakConfig config = null;
				string reason = null;

				bool onBreak = AdBreakExists(out config, out reason);

				if (onBreak)
				{
					// Only an enabled config with reason NONE moves the cycle on. Otherwise a
					// failure notice is shown and the state is left unchanged.
					if (config.is_enabled && reason == "NONE")
                    {
                        if (AdStatus == AdBreakStatus.NOT_READY)
                        {
                            AdStatus = AdBreakStatus.READY;
                        }

                        switch (AdStatus)
                        {
                            case AdBreakStatus.READY:
                                AdStatus = AdBreakStatus.PREPARING;
                                PostAdBreakIntent();
                                float prepTimeElapsedSec = 0;
                                // The prep duration in milliseconds is divided by 1000; for
                                // example, 5000 gives 5 seconds. The progress then reads 20, 40,
                                // 60, 80 and 100 on successive ticks.
                                float prepTimeDurationSec = config.preparing_duration / 1000;
                                int percentProgress = 0;
                                length = (ushort)prepTimeDurationSec;
                                monitor.Properties.SetIntegerProperty("PropAdsStatusCountdown", length);
                                monitor.Properties.SetDateTimeProperty("PropAdsStatusStartTime", DateTime.UtcNow);

                                monitor.IsAdsRunning = false; // temporarily unsets flag

                                abortAdProcess = false;

                                // The first tick fires at once and then every second. The elapsed
                                // count goes up before the progress is computed, so the first
                                // update already shows one step.
                                prepTimer = new Timer(delegate (object param)
                                {
                                    prepTimeElapsedSec++;
                                    if (!abortAdProcess)
                                    {
                                        percentProgress = (int)(prepTimeElapsedSec / prepTimeDurationSec * 100);
                                        monitor.SetProperty<string>("PropAdsStatus", string.IsNullOrEmpty(AdBreakHotkeyString) ? string.Format(Parent.GetLocalizedText("msgAdBreakPreparingNoHotkey"), percentProgress) : string.Format(Parent.GetLocalizedText("msgAdBreakPreparing"), percentProgress, AdBreakHotkeyString));

                                        if (percentProgress >= 100)
                                        {
                                            AdStatus = AdBreakStatus.PREPARED;
                                            monitor.Properties.SetIntegerProperty("PropAdsStatusCountdown", monitor.Interval / 1000);
                                            monitor.Properties.SetDateTimeProperty("PropAdsStatusStartTime", DateTime.UtcNow);
                                            monitor.SetProperty<string>("PropAdsStatus", string.IsNullOrEmpty(AdBreakHotkeyString) ? Parent.GetLocalizedText("msgAdBreakPreparedNoHotkey") : string.Format(Parent.GetLocalizedText("msgAdBreakPrepared"), AdBreakHotkeyString));
                                        }
                                    }
                                    // Stops and disposes the prep timer after an abort or once
                                    // progress reaches 100%, and resets the abort flag for the
                                    // next phase.
                                    if (abortAdProcess || percentProgress >= 100)
                                    {
                                        monitor.IsAdsRunning = false;

                                        if (prepTimer != null)
                                        {
                                            prepTimer.Change(0, Timeout.Infinite);
                                            prepTimer.Dispose();
                                        }
                                        prepTimer = null;
                                        abortAdProcess = false;
                                    }
                                }, null, 0, 1000);

                                break;

                            // A call during preparation sets the abort flag, which stops the prep
                            // timer on its next tick, and goes back to READY.
                            case AdBreakStatus.PREPARING:
                                abortAdProcess = true;

                                AdStatus = AdBreakStatus.READY;
                                length = (ushort)(monitor.Interval / 1000);
                                monitor.Properties.SetIntegerProperty("PropAdsStatusCountdown", length);
                                monitor.Properties.SetDateTimeProperty("PropAdsStatusStartTime", DateTime.UtcNow);
                                monitor.SetProperty<string>("PropAdsStatus", string.Format(Parent.GetLocalizedText("msgAdBreakReady"), AdBreakHotkeyString));

                                monitor.IsAdsRunning = false; // resets flag

                                break;

                            case AdBreakStatus.PREPARED:
                                AdStatus = AdBreakStatus.WAITING;

                                // Both countdowns are converted from milliseconds to whole
                                // seconds. With the default 5000 and a 15000 break, the countdown
                                // shows 5 and the break shows 15.
                                int waitTimeRemainingSec = AdBreakCountdown / 1000;
                                int adPlayTimeRemainingSec = config.default_ad_break_duration / 1000;
                                var isStreamPaused = false;

                                length = (ushort)waitTimeRemainingSec;
                                monitor.Properties.SetIntegerProperty("PropAdsStatusCountdown", length);
                                monitor.Properties.SetDateTimeProperty("PropAdsStatusStartTime", DateTime.UtcNow);
                                monitor.SetProperty<string>("PropAdsStatus", String.IsNullOrEmpty(AdBreakHotkeyString) ? string.Format(Parent.GetLocalizedText("msgAdBreakWaitingNoHotkey"), waitTimeRemainingSec) : string.Format(Parent.GetLocalizedText("msgAdBreakWaiting"), waitTimeRemainingSec, AdBreakHotkeyString));

                                monitor.IsAdsRunning = false; // temporarily unsets flag

                                abortAdProcess = false;

                                // Starts after one second and ticks every second. The tick that
                                // brings the countdown to 0 also switches to PLAYING and posts the
                                // break. Later ticks count the break time down to 0, resume the
                                // stream if it was paused, return to NOT_READY and stop the timer.
                                // With 5 and 15, this is tick 5 and ticks 6 to 20.
                                waitTimer = new Timer(delegate (object param)
                                {
                                    if (!abortAdProcess && waitTimeRemainingSec > 0)
                                    {
                                        waitTimeRemainingSec--;
                                        monitor.SetProperty<string>("PropAdsStatus", String.IsNullOrEmpty(AdBreakHotkeyString) ? string.Format(Parent.GetLocalizedText("msgAdBreakWaitingNoHotkey"), waitTimeRemainingSec) : string.Format(Parent.GetLocalizedText("msgAdBreakWaiting"), waitTimeRemainingSec, AdBreakHotkeyString));
                                    }

                                    if (!abortAdProcess && waitTimeRemainingSec <= 0 && AdStatus == AdBreakStatus.WAITING)
                                    {
                                        AdStatus = AdBreakStatus.PLAYING;
                                        PostAdBreak(LiveVideoToken, LiveVideoId, AdBreakPauseStream);
                                        if (AdBreakPauseStream)
                                        {
                                            // The host's return value is recorded as
                                            // isStreamPaused. The stream is resumed at the end
                                            // only when that value is true.
                                            Action pauseStreamAction = () => isStreamPaused = (bool)Parent.Host.CallFunction2("togglepausestream", channel.Name);

                                            if (AdBreakPauseStreamDelayMs == 0) pauseStreamAction.Invoke();
                                            if (AdBreakPauseStreamDelayMs > 0)
                                            {
                                                // A one-shot timer (period -1) that pauses the
                                                // stream after the configured delay and then
                                                // disposes itself.
                                                Timer delayTimer = null;
                                                delayTimer = new Timer(delegate (object param1)
                                                {
                                                    pauseStreamAction.Invoke();
                                                    delayTimer.Dispose();
                                                    delayTimer = null;

                                                }, null, AdBreakPauseStreamDelayMs, -1);
                                            }
                                        }
                                        monitor.Properties.SetIntegerProperty("PropAdsStatusCountdown", adPlayTimeRemainingSec);
                                        monitor.Properties.SetDateTimeProperty("PropAdsStatusStartTime", DateTime.UtcNow);
                                        monitor.SetProperty<string>("PropAdsStatus", string.Format(Parent.GetLocalizedText("msgAdBreakPlaying"), adPlayTimeRemainingSec));

                                        monitor.IsAdsRunning = true; // re-sets flag
                                    }
                                    else
                                    {
                                        if (adPlayTimeRemainingSec > 0 && AdStatus == AdBreakStatus.PLAYING)
                                        {
                                            adPlayTimeRemainingSec--;
                                            monitor.SetProperty<string>("PropAdsStatus", string.Format(Parent.GetLocalizedText("msgAdBreakPlaying"), adPlayTimeRemainingSec));

                                            if (adPlayTimeRemainingSec <= 0)
                                            {
                                                if (isStreamPaused) Parent.Host.CallFunction2("togglepausestream", channel.Name);
                                                AdStatus = AdBreakStatus.NOT_READY;
                                                monitor.SetProperty<string>("PropAdsStatus", string.Empty);
                                            }
                                        }

                                        if (abortAdProcess || adPlayTimeRemainingSec <= 0)
                                        {
                                            monitor.IsAdsRunning = false;

                                            if (waitTimer != null)
                                            {
                                                waitTimer.Change(0, Timeout.Infinite);
                                                waitTimer.Dispose();
                                            }
                                            waitTimer = null;
                                            abortAdProcess = false;
                                        }
                                    }
                                }, null, 1000, 1000);

                                break;

                            // A call during the countdown sets the abort flag, which stops the
                            // wait timer on its next tick, and goes back to PREPARED without
                            // posting a break.
                            case AdBreakStatus.WAITING:
                                abortAdProcess = true;

                                AdStatus = AdBreakStatus.PREPARED;
                                length = (ushort)(monitor.Interval / 1000);
                                monitor.Properties.SetIntegerProperty("PropAdsStatusCountdown", length);
                                monitor.Properties.SetDateTimeProperty("PropAdsStatusStartTime", DateTime.UtcNow);
                                monitor.SetProperty<string>("PropAdsStatus", String.IsNullOrEmpty(AdBreakHotkeyString) ? Parent.GetLocalizedText("msgAdBreakPreparedNoHotkey") : string.Format(Parent.GetLocalizedText("msgAdBreakPrepared"), AdBreakHotkeyString));

                                monitor.IsAdsRunning = false; // resets flag

                                break;

                            // Calls while a break is playing are ignored.
                            case AdBreakStatus.PLAYING:
                                break;
                        }
                    }
                    else
                    {
                        if (!config.is_eligible_to_onboard) reason = "NOT_ELIGIBLE"; // convert this reason so we can adjust later
                        else if (!config.is_enabled) reason = "NOT_ONBOARDED"; // convert this reason so we can adjust later
                        ShowAdBreakGrowl(Parent.GetLocalizedText("msgAdBreakFailTitle"), reason, config);
                    }
				}
			}

			return result;
		}

		/// <summary>
		/// The host's hotkey for this channel as display text, or null when none is set. Null
		/// selects the "NoHotkey" message variants.
		/// </summary>
		internal string AdBreakHotkeyString
		{
			get
			{
				var keys = Parent.Host.CallFunction2("getchannelhotkey", Parent.Channel.Name) as HotKey;
				return (keys == null? null: keys.ToDisplayString());
			}
		}

		/// <summary>
		/// Ad-break settings read from configuration: a countdown defaulting to 5000, stream
		/// pausing defaulting to on, and a pause delay defaulting to 0.
		/// </summary>
		internal int AdBreakCountdown
		{
			get
			{
				return StaticClass.CheckConfig<int>("FBLIVEADBREAKCOUNTDOWN", "fbliveadbreakcountdown", 5000);
			}
		}

		internal bool AdBreakPauseStream
		{
			get
			{
				return StaticClass.CheckConfig<bool>("FBLIVEADBREAKPAUSESTREAM", "fbliveadbreakpausestream", true);
            }
        }

		internal int AdBreakPauseStreamDelayMs
		{
			get
			{
				return StaticClass.CheckConfig<int>("FBLIVEADBREAKPAUSESTREAMDELAY", "fbliveadbreakpausestreamdelay", 0);
			}
		}

		/// <summary>
		/// Returns true whenever an ad-break object came back, even a disabled one, with config and
		/// reason filled in. A null result or any error returns false and leaves both null.
		/// </summary>
		internal bool AdBreakExists(out FacebookAdBreakConfig config, out string reason)
		{
			config = null;
            reason = null;
			try
			{
				var adBreak = GetAdBreak();
				if (adBreak != null)
				{
                    config = adBreak.ad_break_config;
                    reason = adBreak.ad_break_failure_reason;
				}
				else
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				return false;
			}

			return true;
        }

		public static bool UseRtmps
		{
			get
			{
                if (useRtmps == null)
                {
                    useRtmps = StaticClass.CheckConfig<bool>("FBUSERTMPS", "fbusertmps", false);
                }
                return useRtmps.Value;
			}
		}

		/// <summary>
		/// Loads the next page of groups and appends it to CurrentUser, moving the next link on. An
		/// error returns null and leaves the list unchanged. The following methods do the same for
		/// pages, user events and one page's events.
		/// </summary>
		internal FacebookGroups FetchNextGroups(string nextUrl)
		{
			FacebookGroups groups = null;
			try { groups = Api.FetchNextGroups(nextUrl); }
			catch { }

			if (groups != null)
			{
				CurrentUser.groups.data.AddRange(groups.data);
				CurrentUser.groups.paging.next = groups.paging.next;
			}

			return groups;
		}

		internal FacebookAccounts FetchNextAccounts(string nextUrl)
		{
			FacebookAccounts accounts = null;
			try { accounts = Api.FetchNextAccounts(nextUrl); }
			catch { }

			if (accounts != null)
			{
				CurrentUser.accounts.data.AddRange(accounts.data);
				CurrentUser.accounts.paging.next = accounts.paging.next;
			}

			return accounts;
		}

		internal FacebookEvents FetchNextUserEvents(string nextUrl)
		{
			FacebookEvents events = null;
			try { events = Api.FetchNextEvents(nextUrl); }
			catch { }

			if (events != null)
			{
				CurrentUser.events.data.AddRange(events.data);
				CurrentUser.events.paging.next = events.paging.next;
			}

			return events;
		}

		/// <summary>
		/// The page is found by accountId in CurrentUser's accounts, so that id must already be
		/// loaded there.
		/// </summary>
		internal FacebookEvents FetchNextPageEvents(string accountId, string nextUrl)
		{
			FacebookEvents events = null;
			try { events = Api.FetchNextEvents(nextUrl); }
			catch { }

			if (events != null)
			{
				var account = CurrentUser.accounts.data.Find(a => a.id == accountId);
				account.events.data.AddRange(events.data);
				account.events.paging.next = events.paging.next;
			}

			return events;
		}
	}
}
