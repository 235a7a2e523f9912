/*
 * STAND-IN for the Sina API (see README). The registered app, the accounts (uid, name, live
 * channels) and the game list come from accounts.json beside it; codes, tokens and live streams
 * live in memory. The authorize page stands for a browser signed in to one account: the first, or
 * the one _admin/sina/signin names (none: it shows its sign-in page).
 *   GET  sina/oauth2/authorize?response_type=code&client_id&redirect_uri   -> 302 redirect_uri?code
 *   POST sina/oauth2/access_token (grant_type=authorization_code, client_id, client_secret, code,
 *        redirect_uri)                                    -> access_token, uid
 *   GET  sina/2/users/show?access_token&uid               -> name, channel_page
 *   GET  sina/u/UID                                       -> the channel page: name, live stream ids
 *   GET  sina/2/live/channels?access_token                -> channels [{id, name}]
 *   GET  sina/2/live/games?q                              -> games [{id, name}] whose name holds q
 *   POST sina/2/live/create (access_token, game, description) -> id, rtmp_url, stream_key
 *   POST sina/2/live/end (access_token, id)               -> id, status
 *   GET  _admin/sina/live?stream_key                      (the stand-in's own: a live stream's state)
 *   POST _admin/sina/rename?uid&name                      (the stand-in's own: renames an account)
 *   POST _admin/sina/signin?uid                           (the stand-in's own: who the browser is)
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;

namespace Services
{
    public class SinaSite : Site
    {
        public class Client
        {
            public string id, secret, redirect_uri;
        }

        public class ChannelData
        {
            public string id, name;
        }

        public class Account
        {
            public string uid, name;
            public List<ChannelData> channels;
        }

        public class Data
        {
            public List<Client> clients;
            public List<Account> accounts;
            public List<string> games;
        }

        public class Live
        {
            public string id, uid, game, description, stream_key, status;
        }

        private readonly Data _data;
        /// <summary>Codes and tokens -> uid; live streams by id.</summary>
        private readonly Dictionary<string, string> _codes = new Dictionary<string, string>(), _tokens = new Dictionary<string, string>();
        private readonly Dictionary<string, Live> _lives = new Dictionary<string, Live>();
        /// <summary>The account the browser is signed in to; null: none.</summary>
        private string _signedIn;

        public SinaSite(string dataFile)
        {
            _data = new JavaScriptSerializer().Deserialize<Data>(File.ReadAllText(dataFile));
            _signedIn = _data.accounts.First().uid;
        }

        public override Reply Handle(string path, Request request)
        {
            switch (path)
            {
                case "oauth2/authorize":
                    return Authorize(request.Query);
                case "oauth2/access_token":
                    return AccessToken(request.Form);
                case "2/live/games":
                    var q = request.Query["q"] ?? "";
                    return Reply.Ok(new { games = _data.games.Where(g => g.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0).Select(g => new { id = g.ToLowerInvariant().Replace(' ', '-'), name = g }) });
            }
            if (path.StartsWith("u/"))
            {
                var owner = _data.accounts.FirstOrDefault(a => "u/" + a.uid == path);
                return owner == null ? Reply.Error(404, "not_found", "No such user.")
                    : Reply.Ok(new { owner.uid, owner.name, live = _lives.Values.Where(l => l.uid == owner.uid && l.status == "live").Select(l => l.id) });
            }

            var parameters = request.Method == "POST" ? request.Form : request.Query;
            string uid;
            var account = _tokens.TryGetValue(parameters["access_token"] ?? "", out uid) ? _data.accounts.First(a => a.uid == uid) : null;
            if (account == null)
                return Reply.Error(401, "invalid_access_token", "The access token is missing or not valid.");
            switch (path)
            {
                case "2/users/show":
                    var user = _data.accounts.FirstOrDefault(a => a.uid == parameters["uid"]);
                    return user == null ? Reply.Error(404, "user_not_found", "No such user.")
                        : Reply.Ok(new { id = user.uid, user.name, channel_page = request.Authority + "/sina/u/" + user.uid });
                case "2/live/channels":
                    return Reply.Ok(new { channels = account.channels });
                case "2/live/create":
                    var live = new Live { id = (_lives.Count + 1).ToString(), uid = account.uid, game = parameters["game"], description = parameters["description"], stream_key = account.uid + "-" + Guid.NewGuid().ToString("N"), status = "live" };
                    _lives[live.id] = live;
                    return Reply.Ok(new { live.id, rtmp_url = "rtmp://" + request.Host + "/sina/live", live.stream_key });
                case "2/live/end":
                    Live ended;
                    if (!_lives.TryGetValue(parameters["id"] ?? "", out ended) || ended.uid != account.uid)
                        return Reply.Error(404, "not_found", "This account has no such live stream.");
                    ended.status = "ended";
                    return Reply.Ok(new { ended.id, ended.status });
            }
            return Reply.Error(404, "not_found", "No such route.");
        }

        /// <summary>
        /// A signed-in browser allows the app at once: back to its redirect URI with a code. Else the
        /// sign-in page shows.
        /// </summary>
        private Reply Authorize(NameValueCollection query)
        {
            if (query["response_type"] != "code")
                return Reply.Error(400, "unsupported_response_type", "Only response_type=code is supported.");
            var client = _data.clients.FirstOrDefault(c => c.id == query["client_id"]);
            if (client == null)
                return Reply.Error(400, "invalid_client", "Unknown client.");
            if (client.redirect_uri != query["redirect_uri"])
                return Reply.Error(400, "redirect_uri_mismatch", "The redirect URI is not the one the app registered.");

            if (_signedIn == null)
                return Reply.Ok(new { page = "sign-in", message = "Sign in to Sina to allow the app." });
            var code = Guid.NewGuid().ToString("N");
            _codes[code] = _signedIn;
            return Reply.Redirect(client.redirect_uri + "?code=" + code);
        }

        /// <summary>A code, once, for the app and redirect URI it was given to: a token of its account.</summary>
        private Reply AccessToken(NameValueCollection form)
        {
            var client = _data.clients.FirstOrDefault(c => c.id == form["client_id"] && c.secret == form["client_secret"]);
            if (client == null)
                return Reply.Error(401, "invalid_client", "Unknown client.");
            string uid;
            if (form["grant_type"] != "authorization_code" || client.redirect_uri != form["redirect_uri"] || !_codes.TryGetValue(form["code"] ?? "", out uid))
                return Reply.Error(400, "invalid_grant", "The authorization code is not valid.");
            _codes.Remove(form["code"]);

            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = uid;
            return Reply.Ok(new { access_token = token, expires_in = 157679999, uid });
        }

        public override Reply Admin(string path, Request request)
        {
            if (path == "live" && request.Method == "GET")
            {
                var live = _lives.Values.FirstOrDefault(l => l.stream_key == request.Query["stream_key"]);
                return live == null ? Reply.Error(404, "not_found", "No live stream has this stream key.") : Reply.Ok(live);
            }
            if (path == "rename" && request.Method == "POST")
            {
                var account = _data.accounts.FirstOrDefault(a => a.uid == request.Query["uid"]);
                if (account == null || string.IsNullOrEmpty(request.Query["name"]))
                    return Reply.Error(404, "not_found", "No such account, or no name.");
                account.name = request.Query["name"];
                return Reply.Ok(new { account.uid, account.name });
            }
            if (path == "signin" && request.Method == "POST")
            {
                var account = _data.accounts.FirstOrDefault(a => a.uid == request.Query["uid"]);
                _signedIn = account != null ? account.uid : null;
                return Reply.Ok(new { signed_in = _signedIn });
            }
            return Reply.Error(400, "bad_request", "Use GET _admin/sina/live?stream_key=KEY, POST _admin/sina/rename?uid=UID&name=NAME or POST _admin/sina/signin?uid=UID.");
        }
    }
}
