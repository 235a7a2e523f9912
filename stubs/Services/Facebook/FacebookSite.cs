/*
 * STAND-IN for the Facebook Graph API and its OAuth dialog (see README). The app, the users (token,
 * name, granted permissions, friend count, groups, events, and the pages they manage with the
 * pages' tokens and events) come from graph.json beside it; live videos and changed permissions
 * live in memory. Lists come in pages of page_size with an absolute "next" link to this server. A
 * failed call answers {"error":{"message","type","code"}} with status 400.
 *   GET    facebook/www/{ver}/dialog/oauth?client_id&redirect_uri&response_type=token&scope
 *            -> 302 to redirect_uri#access_token&expires_in of the account signed in (see below)
 *   GET    facebook/graph/{ver}/{id}?access_token&fields     me, a user, page, group, event, live video
 *   GET    facebook/graph/{ver}/{user}/accounts|groups|events|friends|permissions?access_token
 *   GET    facebook/graph/{ver}/{page}/events?access_token
 *   GET    facebook/graph/{ver}/{target}/live_videos?access_token, POST (form) creates one
 *   POST   facebook/graph/{ver}/{live video} (form) updates it, DELETE deletes it
 *   POST   _admin/facebook/signed-in?user=ID       the account the dialog signs in (else the first)
 *   POST   _admin/facebook/permissions?user=ID&permission=P&status=granted|declined
 * A user token reads its user, the user's pages, groups and events; a page token its page and the
 * page's events (and its user's permissions and friends). Live videos can be posted by a user on
 * the user's timeline, groups, events and the events of the user's pages, by a page on the page
 * and its events; a live video is read, changed and deleted only with the token that made it.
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

        public class Data
        {
            public List<App> apps;
            public int token_lifetime, page_size;
            public List<User> users;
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
            public bool is_manual_mode;
            public long? planned_start_time;
            public int live_views;
            public DateTime created = DateTime.UtcNow;
        }

        private readonly Data _data;
        /// <summary>Per user: permission -> granted or declined.</summary>
        private readonly Dictionary<string, Dictionary<string, string>> _permissions;
        private readonly List<LiveVideo> _videos = new List<LiveVideo>();
        private User _signedIn;
        private int _nextVideoId = 5001;

        public FacebookSite(string dataFile)
        {
            _data = new JavaScriptSerializer().Deserialize<Data>(File.ReadAllText(dataFile));
            _permissions = _data.users.ToDictionary(u => u.id, u => u.permissions.ToDictionary(p => p, p => "granted"));
            _signedIn = _data.users[0];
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
            if (parts.Length == 3)
                return GraphObject(request, who, parts[1], id);

            var edge = parts[3];
            if (edge == "live_videos")
                return request.Method == "POST" ? CreateLiveVideo(request, who, id) : List(request, parts[1], id, edge, _videos.Where(v => v.target == id && v.creator == who.Id).Select(v => VideoJson(v, request, null)));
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
            var video = _videos.FirstOrDefault(v => v.id == id && v.creator == who.Id);
            if (request.Method == "POST" || request.Method == "DELETE")
            {
                if (video == null)
                    return NoSuchObject(id);
                if (request.Method == "DELETE")
                {
                    _videos.Remove(video);
                    return Reply.Ok(new { success = true });
                }
                var error = Apply(video, request.Form);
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
            else if (user.groups.Concat(events).Any(n => n.id == id))
                node = new Dictionary<string, object> { { "id", id }, { "name", user.groups.Concat(events).First(n => n.id == id).name } };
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
        /// One page of a list, offset "after", size "limit"; when not empty, with paging and its "next"
        /// link to the following page (null on the last).
        /// </summary>
        private Reply List(Request request, string version, string id, string edge, IEnumerable<object> items)
        {
            int after, limit;
            if (!int.TryParse(request.Query["after"], out after)) after = 0;
            if (!int.TryParse(request.Query["limit"], out limit) || limit <= 0) limit = _data.page_size;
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
            var error = Apply(video, request.Form);
            if (error != null)
                return error;
            _videos.Add(video);
            return Reply.Ok(VideoJson(video, request, "id,stream_url,secure_stream_url"));
        }

        /// <summary>Sets the posted fields of a live video; an error reply for a value it cannot read.</summary>
        private static Reply Apply(LiveVideo video, NameValueCollection form)
        {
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
        private static Dictionary<string, object> VideoJson(LiveVideo video, Request request, string fields)
        {
            var json = new Dictionary<string, object>
            {
                { "id", video.id }, { "title", video.title }, { "description", video.description }, { "status", video.status },
                { "stream_url", "rtmp://" + request.Host + "/rtmp/" + video.key },
                { "secure_stream_url", "rtmps://" + request.Host + ":443/rtmp/" + video.key },
                { "permalink_url", "/" + video.creator + "/videos/" + video.id + "/" },
                { "planned_start_time", video.planned_start_time.HasValue ? DateTimeOffset.FromUnixTimeSeconds(video.planned_start_time.Value).ToString("yyyy-MM-dd'T'HH:mm:ss'+0000'", CultureInfo.InvariantCulture) : null },
                { "creation_time", video.created.ToString("yyyy-MM-dd'T'HH:mm:ss'+0000'", CultureInfo.InvariantCulture) },
                { "seconds_left", 4 * 3600 }, { "live_views", video.live_views }, { "is_manual_mode", video.is_manual_mode }, { "stream_type", video.stream_type },
                { "video", new { id = video.id, video.content_tags, place = video.place == null ? null : new { id = video.place }, privacy = new { value = video.privacy } } }
            };
            if (fields == null)
                return json;
            var names = TopFields(fields);
            return json.Where(f => names.Contains(f.Key)).ToDictionary(f => f.Key, f => f.Value);
        }

        #endregion

        public override Reply Admin(string path, Request request)
        {
            var user = _data.users.FirstOrDefault(u => u.id == request.Query["user"]);
            var status = request.Query["status"];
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
            return Reply.Error(400, "bad_request", "Use POST _admin/facebook/signed-in?user=ID or _admin/facebook/permissions?user=ID&permission=P&status=granted|declined.");
        }
    }
}
