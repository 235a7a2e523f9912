/*
 * STAND-IN for the Facebook Graph API and its OAuth dialog (see README). The app, the users (token,
 * name, granted permissions, friend count, groups, events, and the pages they manage with the
 * pages' tokens, events and ad-break standing), the countries, interests and places that search
 * finds and the ad-break rules come from graph.json beside it; live videos and changed permissions
 * live in memory. Lists come in pages of page_size (live videos: video_page_size) with an absolute
 * "next" link to this server. A failed call answers {"error":{"message","type","code"}} with
 * status 400.
 *   GET    facebook/www/{ver}/dialog/oauth?client_id&redirect_uri&response_type=token&scope
 *            -> 302 to redirect_uri#access_token&expires_in of the account signed in (see below)
 *   GET    facebook/graph/{ver}/{id}?access_token&fields     me, a user, page, group, event, live video
 *   GET    facebook/graph/{ver}/{user}/accounts|groups|events|friends|permissions?access_token
 *   GET    facebook/graph/{ver}/{page}/events?access_token
 *   GET    facebook/graph/{ver}/{target}/live_videos?access_token, POST (form) creates one
 *   POST   facebook/graph/{ver}/{live video} (form or multipart) updates it, DELETE deletes it
 *   GET    facebook/graph/{ver}/search?type=adgeolocation|adinterest|place&q   by name ("" finds all)
 *   POST   _admin/facebook/signed-in?user=ID       the account the dialog signs in (else the first)
 *   POST   _admin/facebook/permissions?user=ID&permission=P&status=granted|declined
 *   GET|POST _admin/facebook/live_video?id=ID[&status=LIVE][&live_views=N][&seconds_left=S][&violations=true]
 *            a live video's state as stored (image, ad breaks); POST sets what is given
 *   POST   _admin/facebook/reset                   no live videos, permissions and sign-in as in graph.json
 * A user token reads its user, the user's pages, groups and events; a page token its page and the
 * page's events (and its user's permissions and friends). Live videos can be posted by a user on
 * the user's timeline, groups, events and the events of the user's pages, by a page on the page
 * and its events; a live video is changed only with the token that made it, read and deleted also
 * with the token of the user who manages the page that made it.
 * A published live video (LIVE_NOW) waits for its stream: no video arrives here, so the admin route
 * sets it LIVE. A LIVE video runs for live_video_seconds and then ends (VOD), as end_live_video ends
 * it; seconds_left counts down while it is LIVE. Ad breaks: a page "onboarded" for them may break a
 * LIVE video with enough viewers, far enough from its start and its last break, without violations.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;

namespace Services
{
    public class FacebookSite : Site
    {
        public class App
        {
            public string client_id, redirect_uri;
        }

        public class Node
        {
            public string id, name;
        }

        public class EventData : Node
        {
            public string parent_group;
        }

        public class PageData : Node
        {
            public string token;
            public List<EventData> events;
            /// <summary>"onboarded", "eligible" (may sign up) or null (not eligible).</summary>
            public string ad_breaks;
        }

        public class User : Node
        {
            public string token;
            public int friends;
            public List<string> permissions;
            public List<Node> groups;
            public List<EventData> events;
            public List<PageData> pages;
        }

        public class Country
        {
            public string country_code, name;
        }

        public class AdBreakRules
        {
            public int viewer_count_threshold, time_between_ad_breaks_secs, first_break_eligible_secs, preparing_duration, default_ad_break_duration;
            public string onboarding_url, guide_url;
        }

        public class Data
        {
            public List<App> apps;
            public int token_lifetime, page_size, video_page_size, live_video_seconds;
            public List<User> users;
            public List<Country> countries;
            public List<Node> interests, places;
            public AdBreakRules ad_breaks;
        }

        /// <summary>Who a token belongs to: a user, or one of the user's pages.</summary>
        private class Principal
        {
            public User User;
            public PageData Page;

            public string Id
            {
                get { return Page != null ? Page.id : User.id; }
            }

            /// <summary>The pages this token reads: its own page, or all pages of its user.</summary>
            public List<PageData> Pages
            {
                get { return Page != null ? new List<PageData> { Page } : User.pages; }
            }
        }

        private class LiveVideo
        {
            public string id, target, creator, key, title = "", description = "", status = "UNPUBLISHED", stream_type = "REGULAR", privacy = "SELF", place;
            public List<string> content_tags = new List<string>();
            public bool is_manual_mode, violations;
            public long? planned_start_time;
            public int live_views;
            public DateTime created = DateTime.UtcNow;
            /// <summary>While LIVE: when its time is up.</summary>
            public DateTime ends;
            public DateTime? lastBreak;
            public List<object> ad_breaks = new List<object>();
            public FilePart image;
        }

        private readonly Data _data;
        /// <summary>Per user: permission -> granted or declined.</summary>
        private Dictionary<string, Dictionary<string, string>> _permissions;
        private readonly List<LiveVideo> _videos = new List<LiveVideo>();
        private User _signedIn;
        private int _nextVideoId = 5001;

        public FacebookSite(string dataFile)
        {
            _data = new JavaScriptSerializer().Deserialize<Data>(File.ReadAllText(dataFile));
            Reset();
        }

        private void Reset()
        {
            _permissions = _data.users.ToDictionary(u => u.id, u => u.permissions.ToDictionary(p => p, p => "granted"));
            _signedIn = _data.users[0];
            _videos.Clear();
        }

        private static Reply Error(string message, string type, int code)
        {
            return new Reply { Status = 400, Body = new { error = new { message, type, code } } };
        }

        private static Reply NoSuchObject(string id)
        {
            return Error(string.Format("Unsupported get request. Object with ID '{0}' does not exist, cannot be loaded due to missing permissions, or does not support this operation", id), "GraphMethodException", 100);
        }

        public override Reply Handle(string path, Request request)
        {
            var parts = path.Split('/');
            if (parts.Length == 4 && parts[0] == "www" && parts[2] == "dialog" && parts[3] == "oauth")
                return Dialog(request.Query);
            if (parts[0] != "graph" || parts.Length < 3 || parts.Length > 4)
                return Error("Unknown path components: /" + path, "OAuthException", 2500);

            var who = Find(request.Query["access_token"] ?? request.Form["access_token"]);
            if (who == null)
                return Error("Invalid OAuth access token.", "OAuthException", 190);
            var id = parts[2] == "me" ? who.Id : parts[2];
            if (id == "search")
                return Search(request.Query);
            if (parts.Length == 3)
                return GraphObject(request, who, parts[1], id);

            var edge = parts[3];
            if (edge == "live_videos")
                return request.Method == "POST" ? CreateLiveVideo(request, who, id) : List(request, parts[1], id, edge, _videos.Where(v => v.target == id && v.creator == who.Id).Select(v => VideoJson(v, request, null)), _data.video_page_size);
            if (id == who.User.id)
            {
                var user = who.User;
                switch (edge)
                {
                    case "accounts": return List(request, parts[1], id, edge, user.pages.Select(p => PageJson(p, request, parts[1])));
                    case "groups": return List(request, parts[1], id, edge, user.groups.Select(g => new { g.id, g.name }));
                    case "events": return List(request, parts[1], id, edge, user.events.Select(e => EventJson(e, false)));
                    case "friends": return Reply.Ok(new { data = new object[0], summary = new { total_count = user.friends } });
                    case "permissions": return Reply.Ok(new { data = _permissions[user.id].Select(p => new { permission = p.Key, status = p.Value }) });
                }
            }
            var page = who.Pages.FirstOrDefault(p => p.id == id);
            if (page != null && edge == "events")
                return List(request, parts[1], id, edge, page.events.Select(e => EventJson(e, true)));
            return NoSuchObject(id + "/" + edge);
        }

        /// <summary>The user of a user token, or the page (and its user) of a page token.</summary>
        private Principal Find(string token)
        {
            if (string.IsNullOrEmpty(token))
                return null;
            foreach (var user in _data.users)
            {
                if (user.token == token)
                    return new Principal { User = user };
                var page = user.pages.FirstOrDefault(p => p.token == token);
                if (page != null)
                    return new Principal { User = user, Page = page };
            }
            return null;
        }

        /// <summary>The OAuth dialog as a browser signed in to _signedIn sees it: it redirects with the token.</summary>
        private Reply Dialog(NameValueCollection query)
        {
            var app = _data.apps.FirstOrDefault(a => a.client_id == query["client_id"]);
            if (app == null)
                return Error("Invalid App ID: " + query["client_id"], "OAuthException", 101);
            if (query["redirect_uri"] != app.redirect_uri)
                return Error("URL blocked: this redirect URI is not allowed for the app.", "OAuthException", 191);
            if (query["response_type"] != "token")
                return new Reply { Status = 302, Location = app.redirect_uri + "?error=unsupported_response_type&error_description=" + Uri.EscapeDataString("Only response_type=token is supported."), Body = new { } };
            return new Reply { Status = 302, Location = app.redirect_uri + "#access_token=" + Uri.EscapeDataString(_signedIn.token) + "&expires_in=" + _data.token_lifetime, Body = new { } };
        }

        #region Objects

        /// <summary>GET, POST (change) or DELETE of one object, its fields narrowed to "fields".</summary>
        private Reply GraphObject(Request request, Principal who, string version, string id)
        {
            var video = _videos.FirstOrDefault(v => v.id == id && (v.creator == who.Id || request.Method != "POST" && who.Pages.Any(p => p.id == v.creator)));
            if (request.Method == "POST" || request.Method == "DELETE")
            {
                if (video == null)
                    return NoSuchObject(id);
                if (request.Method == "DELETE")
                {
                    _videos.Remove(video);
                    return Reply.Ok(new { success = true });
                }
                var error = Apply(video, request);
                return error ?? Reply.Ok(new { video.id });
            }

            Dictionary<string, object> node = null;
            var user = who.User;
            var page = who.Pages.FirstOrDefault(p => p.id == id);
            var events = user.events.Concat(who.Pages.SelectMany(p => p.events));
            if (video != null)
                node = VideoJson(video, request, null);
            else if (id == user.id)
                node = new Dictionary<string, object>
                {
                    { "id", user.id }, { "name", user.name },
                    { "accounts", List(request, version, id, "accounts", user.pages.Select(p => PageJson(p, request, version))).Body },
                    { "groups", List(request, version, id, "groups", user.groups.Select(g => new { g.id, g.name })).Body },
                    { "events", List(request, version, id, "events", user.events.Select(e => EventJson(e, false))).Body }
                };
            else if (page != null)
                node = new Dictionary<string, object> { { "id", page.id }, { "name", page.name } };
            else if (user.groups.Concat(events).Concat(_data.interests).Concat(_data.places).Any(n => n.id == id))
                node = new Dictionary<string, object> { { "id", id }, { "name", user.groups.Concat(events).Concat(_data.interests).Concat(_data.places).First(n => n.id == id).name } };
            if (node == null)
                return NoSuchObject(id);

            var fields = TopFields(request.Query["fields"] ?? "id,name");
            return Reply.Ok(node.Where(f => f.Key == "id" || fields.Contains(f.Key)).ToDictionary(f => f.Key, f => f.Value));
        }

        /// <summary>The top-level names of a fields list: "id,accounts{id,events},groups" gives id, accounts, groups.</summary>
        private static HashSet<string> TopFields(string fields)
        {
            var names = new HashSet<string>();
            var depth = 0;
            var name = "";
            foreach (var c in fields + ",")
            {
                if (c == '{') depth++;
                else if (c == '}') depth--;
                else if (depth == 0 && c == ',') { names.Add(name.Trim()); name = ""; }
                else if (depth == 0) name += c;
            }
            return names;
        }

        /// <summary>
        /// One page of a list, offset "after", size "limit" (else pageSize, else page_size); when not
        /// empty, with paging and its "next" link to the following page (null on the last).
        /// </summary>
        private Reply List(Request request, string version, string id, string edge, IEnumerable<object> items, int pageSize = 0)
        {
            int after, limit;
            if (!int.TryParse(request.Query["after"], out after)) after = 0;
            if (!int.TryParse(request.Query["limit"], out limit) || limit <= 0) limit = pageSize > 0 ? pageSize : _data.page_size;
            var all = items.ToList();
            var next = after + limit < all.Count
                ? string.Format("{0}/facebook/graph/{1}/{2}/{3}?access_token={4}&limit={5}&after={6}", request.Url.GetLeftPart(UriPartial.Authority), version, id, edge,
                    Uri.EscapeDataString(request.Query["access_token"] ?? request.Form["access_token"]), limit, after + limit)
                : null;
            var page = all.Skip(after).Take(limit).ToList();
            return Reply.Ok(new { data = page, paging = page.Count == 0 ? null : new { next } });
        }

        private object PageJson(PageData page, Request request, string version)
        {
            return new { page.id, page.name, access_token = page.token, events = List(request, version, page.id, "events", page.events.Select(e => EventJson(e, true))).Body };
        }

        private object EventJson(EventData e, bool pageOwned)
        {
            var group = e.parent_group == null ? null : _data.users.SelectMany(u => u.groups).First(g => g.id == e.parent_group);
            return new { e.id, e.name, is_page_owned = pageOwned, parent_group = group == null ? null : new { group.id, group.name } };
        }

        #endregion

        #region Live videos

        /// <summary>POST {target}/live_videos: a new live video, if this token may post on the target.</summary>
        private Reply CreateLiveVideo(Request request, Principal who, string target)
        {
            var allowed = who.Page != null
                ? target == who.Page.id || who.Page.events.Any(e => e.id == target)
                : target == who.User.id || who.User.groups.Concat(who.User.events).Concat(who.User.pages.SelectMany(p => p.events)).Any(n => n.id == target);
            if (!allowed)
                return Error("(#200) Permissions error: this token cannot post live videos on " + target, "OAuthException", 200);

            var id = (_nextVideoId++).ToString(CultureInfo.InvariantCulture);
            var video = new LiveVideo { id = id, target = target, creator = who.Id, key = id + "?ds=1&a=" + Guid.NewGuid().ToString("N").Substring(0, 16) };
            var error = Apply(video, request);
            if (error != null)
                return error;
            _videos.Add(video);
            return Reply.Ok(VideoJson(video, request, "id,stream_url,secure_stream_url"));
        }

        /// <summary>
        /// Sets the posted fields of a live video (its image from a multipart file), ends it or
        /// records an ad break; an error reply for a value it cannot read or an ad break not allowed.
        /// </summary>
        private Reply Apply(LiveVideo video, Request request)
        {
            var form = request.Form;
            if (request.Files.ContainsKey("schedule_custom_profile_image")) video.image = request.Files["schedule_custom_profile_image"];
            if (form["end_live_video"] == "true")
            {
                video.status = "VOD";
                video.ends = DateTime.UtcNow;
            }
            if (form["ad_break_intent"] == "true" || form["ad_break_time_offset"] != null)
            {
                var reason = AdBreakFailure(video);
                if (reason != "NONE")
                    return Error("(#100) No ad break now: " + reason, "OAuthException", 100);
                if (form["ad_break_time_offset"] != null)
                {
                    video.lastBreak = DateTime.UtcNow;
                    video.ad_breaks.Add(new { time_offset = form["ad_break_time_offset"], encoder_drops_live_stream = form["ad_break_encoder_drops_live_stream"], posted = video.lastBreak.Value.ToString("yyyy-MM-dd'T'HH:mm:ss'+0000'", CultureInfo.InvariantCulture) });
                }
            }
            if (form["title"] != null) video.title = form["title"];
            if (form["description"] != null) video.description = form["description"];
            if (form["status"] != null) video.status = form["status"];
            if (form["stream_type"] != null) video.stream_type = form["stream_type"];
            if (form["place"] != null) video.place = form["place"] == "" ? null : form["place"];
            if (form["is_manual_mode"] != null) video.is_manual_mode = form["is_manual_mode"] == "true";
            if (form["content_tags"] != null)
                video.content_tags = form["content_tags"].Trim('[', ']').Split(',').Select(t => t.Trim(' ', '"')).Where(t => t != "").ToList();
            if (form["planned_start_time"] != null)
            {
                long time;
                if (!long.TryParse(form["planned_start_time"], out time))
                    return Error("(#100) planned_start_time must be a Unix time", "OAuthException", 100);
                video.planned_start_time = time;
            }
            if (form["privacy"] != null)
            {
                try
                {
                    video.privacy = (string)new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(form["privacy"])["value"];
                }
                catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException || ex is KeyNotFoundException)
                {
                    return Error("(#100) privacy must be {\"value\":...}", "OAuthException", 100);
                }
            }
            return null;
        }

        /// <summary>The live video's fields (only those of fields, when given).</summary>
        private Dictionary<string, object> VideoJson(LiveVideo video, Request request, string fields)
        {
            var place = _data.places.FirstOrDefault(p => p.id == video.place);
            var json = new Dictionary<string, object>
            {
                { "id", video.id }, { "title", video.title }, { "description", video.description }, { "status", video.status },
                { "stream_url", "rtmp://" + request.Host + "/rtmp/" + video.key },
                { "secure_stream_url", "rtmps://" + request.Host + ":443/rtmp/" + video.key },
                { "permalink_url", "/" + video.creator + "/videos/" + video.id + "/" },
                { "planned_start_time", video.planned_start_time.HasValue ? DateTimeOffset.FromUnixTimeSeconds(video.planned_start_time.Value).ToString("yyyy-MM-dd'T'HH:mm:ss'+0000'", CultureInfo.InvariantCulture) : null },
                { "creation_time", video.created.ToString("yyyy-MM-dd'T'HH:mm:ss'+0000'", CultureInfo.InvariantCulture) },
                { "seconds_left", SecondsLeft(video) }, { "live_views", video.live_views }, { "is_manual_mode", video.is_manual_mode }, { "stream_type", video.stream_type },
                { "video", new { id = video.id, video.content_tags, place = video.place == null ? null : new { id = video.place, name = place == null ? null : place.name }, privacy = new { value = video.privacy } } },
                { "ad_break_config", AdBreakConfig(video) }, { "ad_break_failure_reason", AdBreakFailure(video) }
            };
            if (fields == null)
                return json;
            var names = TopFields(fields);
            return json.Where(f => names.Contains(f.Key)).ToDictionary(f => f.Key, f => f.Value);
        }

        /// <summary>A LIVE video's seconds until its time is up (ending it then); all of them before it is live, none after.</summary>
        private int SecondsLeft(LiveVideo video)
        {
            if (video.status == "LIVE" && DateTime.UtcNow >= video.ends)
                video.status = "VOD";
            return video.status == "LIVE" ? (int)(video.ends - DateTime.UtcNow).TotalSeconds : video.status == "VOD" ? 0 : _data.live_video_seconds;
        }

        /// <summary>The ad-break standing of the page that made the video; null for a user's video.</summary>
        private string AdBreakStanding(LiveVideo video)
        {
            var page = _data.users.SelectMany(u => u.pages).FirstOrDefault(p => p.id == video.creator);
            return page == null ? null : page.ad_breaks;
        }

        private object AdBreakConfig(LiveVideo video)
        {
            var rules = _data.ad_breaks;
            return new
            {
                is_enabled = AdBreakStanding(video) == "onboarded", is_eligible_to_onboard = AdBreakStanding(video) != null, rules.onboarding_url, rules.guide_url, rules.viewer_count_threshold,
                rules.time_between_ad_breaks_secs, rules.first_break_eligible_secs, rules.preparing_duration, rules.default_ad_break_duration
            };
        }

        /// <summary>Why the video may not have an ad break now; NONE when it may.</summary>
        private string AdBreakFailure(LiveVideo video)
        {
            var rules = _data.ad_breaks;
            if (AdBreakStanding(video) != "onboarded")
                return "NOT_ONBOARDED";
            if (video.violations)
                return "BROADCASTER_VIOLATIONS";
            if (video.live_views < rules.viewer_count_threshold)
                return "HAS_NOT_REACHED_MIN_VIEWERS_FOR_AD_BREAK";
            if (_data.live_video_seconds - SecondsLeft(video) < rules.first_break_eligible_secs)
                return "NOT_ENOUGH_TIME_PAST_SINCE_BROADCAST_START";
            if (video.lastBreak.HasValue && (DateTime.UtcNow - video.lastBreak.Value).TotalSeconds < rules.time_between_ad_breaks_secs)
                return "NOT_ENOUGH_TIME_BETWEEN_LAST_AD_BREAK";
            return "NONE";
        }

        #endregion

        /// <summary>Countries (type adgeolocation), interests (adinterest) or places whose name holds q.</summary>
        private Reply Search(NameValueCollection query)
        {
            var q = query["q"] ?? "";
            Func<string, bool> match = name => name.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0;
            switch (query["type"])
            {
                case "adgeolocation":
                    return Reply.Ok(new { data = _data.countries.Where(c => match(c.name)).Select(c => new { key = c.country_code, c.name, type = "country", c.country_code }) });
                case "adinterest":
                    return Reply.Ok(new { data = _data.interests.Where(i => match(i.name)) });
                case "place":
                    return Reply.Ok(new { data = _data.places.Where(p => match(p.name)) });
            }
            return Error("(#100) Unsupported search type: " + query["type"], "OAuthException", 100);
        }

        public override Reply Admin(string path, Request request)
        {
            var user = _data.users.FirstOrDefault(u => u.id == request.Query["user"]);
            var status = request.Query["status"];
            var video = _videos.FirstOrDefault(v => v.id == request.Query["id"]);
            if (path == "live_video" && video != null)
                return AdminLiveVideo(video, request);
            if (request.Method == "POST" && path == "reset")
            {
                Reset();
                return Reply.Ok(new { reset = true });
            }
            if (request.Method == "POST" && user != null && path == "signed-in")
            {
                _signedIn = user;
                return Reply.Ok(new { signed_in = user.id });
            }
            if (request.Method == "POST" && user != null && path == "permissions" && request.Query["permission"] != null && (status == "granted" || status == "declined"))
            {
                _permissions[user.id][request.Query["permission"]] = status;
                return Reply.Ok(new { user = user.id, permission = request.Query["permission"], status });
            }
            return Reply.Error(400, "bad_request", "Use POST _admin/facebook/signed-in?user=ID, _admin/facebook/permissions?user=ID&permission=P&status=granted|declined, _admin/facebook/live_video?id=ID or _admin/facebook/reset.");
        }

        /// <summary>A live video's stored state; a POST first sets its status (LIVE starts its time), viewers, seconds left and violations.</summary>
        private Reply AdminLiveVideo(LiveVideo video, Request request)
        {
            var query = request.Query;
            int number;
            if (request.Method == "POST")
            {
                if (query["status"] != null)
                {
                    video.status = query["status"];
                    video.ends = DateTime.UtcNow.AddSeconds(_data.live_video_seconds);
                }
                if (int.TryParse(query["live_views"], out number)) video.live_views = number;
                if (int.TryParse(query["seconds_left"], out number)) video.ends = DateTime.UtcNow.AddSeconds(number);
                if (query["violations"] != null) video.violations = query["violations"] == "true";
            }
            return Reply.Ok(new
            {
                video.id, video.target, video.creator, video.title, video.description, seconds_left = SecondsLeft(video), video.status, video.live_views, video.stream_type, video.privacy,
                video.place, video.content_tags, video.planned_start_time, video.is_manual_mode, video.violations, video.ad_breaks,
                image = video.image == null ? null : new { file_name = video.image.FileName, content_type = video.image.ContentType, bytes = video.image.Data.Length }
            });
        }
    }
}
