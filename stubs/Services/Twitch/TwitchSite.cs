/*
 * STAND-IN for the Twitch API (see README). The registered client (id, secret, redirect URI), the
 * accounts (user name, password, channel: id, display name, status, game, stream key, partner), the
 * games and the ingest servers come from accounts.json beside it; codes, tokens, changed statuses and
 * games, live streams with their viewers and running commercials live in memory. Every API call
 * carries the client id in the header Client-ID, a signed-in one its token as "Authorization: OAuth
 * TOKEN"; bodies are form fields. A refusal is {error, message, status}; a refused grant comes in
 * the token endpoint's body.
 *   GET  twitch/kraken/                          -> token: valid, user_name, authorization.scopes
 *   GET  twitch/kraken/oauth2/authorize?response_type=code&client_id&scope&redirect_uri
 *                                                -> 302 to redirect_uri?code=... (or ?error=...)
 *   POST twitch/kraken/oauth2/token  client_id, client_secret, grant_type=authorization_code, code,
 *                                    redirect_uri | grant_type=password, username, password, scope
 *                                                -> access_token, refresh_token, scope
 *   GET  twitch/kraken/channel                   -> the token's channel with its stream_key
 *   GET  twitch/kraken/channels/NAME-OR-ID       -> the channel
 *   PUT  twitch/kraken/channels/NAME-OR-ID  channel[status], channel[game] -> the channel
 *   POST twitch/kraken/channels/NAME-OR-ID/commercial  length -> Length, Message, RetryAfter
 *   GET  twitch/kraken/ingests                   -> ingests: _id, name, url_template
 *   GET  twitch/kraken/search/games?q&type=suggest -> games: _id, name
 *   GET  twitch/kraken/streams/NAME-OR-ID        -> stream (null while offline): viewers, channel
 *   POST _admin/twitch/stream?channel=NAME&viewers=N[&live=0]  (the stand-in's own: goes live with
 *                                                               N viewers, or offline)
 *   POST _admin/twitch/authorize?user=NAME | ?deny=1  (the stand-in's own: the account the
 *                                                      authorize page is signed in to, first by
 *                                                      default, or the user turns the request down)
 *   POST _admin/twitch/revoke?user=NAME          (the stand-in's own: the account's tokens stop working)
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;

namespace Services
{
    public class TwitchSite : Site
    {
        public class Client
        {
            public string id, secret, redirect_uri;
        }

        public class ChannelData
        {
            public string _id, display_name, status, game, stream_key;
            public bool partner;
        }

        public class Account
        {
            public string username, password;
            public ChannelData channel;
        }

        public class Game
        {
            public int _id;
            public string name;
        }

        public class Ingest
        {
            public int _id;
            public string name, path;
        }

        public class Data
        {
            public Client client;
            public List<Account> accounts;
            public List<Game> games;
            public List<Ingest> ingests;
        }

        private class Grant
        {
            public Account account;
            public string[] scopes;
        }

        private readonly Data _data;
        private readonly Dictionary<string, Grant> _codes = new Dictionary<string, Grant>();
        private readonly Dictionary<string, Grant> _tokens = new Dictionary<string, Grant>();
        private readonly Dictionary<Account, int> _viewers = new Dictionary<Account, int>();
        private readonly Dictionary<Account, DateTime> _commercialEnds = new Dictionary<Account, DateTime>();
        private Account _browserAccount;
        private bool _deny;

        public TwitchSite(string dataFile)
        {
            _data = new JavaScriptSerializer().Deserialize<Data>(File.ReadAllText(dataFile));
            _browserAccount = _data.accounts[0];
        }

        private static Reply Refused(int status, string error, string message)
        {
            return new Reply { Status = status, Body = new { error, status, message } };
        }

        private static object Channel(Account account, bool withKey)
        {
            var c = account.channel;
            var url = "https://www.twitch.tv/" + account.username;
            if (withKey)
                return new { c._id, name = account.username, c.display_name, c.status, c.game, url, logo = (string)null, c.partner, c.stream_key };
            return new { c._id, name = account.username, c.display_name, c.status, c.game, url, logo = (string)null, c.partner };
        }

        private Account Find(string nameOrId)
        {
            return _data.accounts.FirstOrDefault(a => a.username == nameOrId || a.channel._id == nameOrId);
        }

        /// <summary>The grant of the request's token, or null.</summary>
        private Grant Token(Request request)
        {
            var header = request.Headers["Authorization"] ?? "";
            Grant grant;
            return header.StartsWith("OAuth ") && _tokens.TryGetValue(header.Substring(6), out grant) ? grant : null;
        }

        private Reply NewToken(Account account, string scope)
        {
            var grant = new Grant { account = account, scopes = (scope ?? "").Split(new[] { ' ', '+' }, StringSplitOptions.RemoveEmptyEntries) };
            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = grant;
            return Reply.Ok(new { access_token = token, refresh_token = Guid.NewGuid().ToString("N"), scope = grant.scopes });
        }

        public override Reply Handle(string path, Request request)
        {
            var form = request.Form;
            if (path == "kraken/oauth2/authorize")
                return Authorize(request.Query);
            if (request.Headers["Client-ID"] != _data.client.id && path != "kraken/oauth2/token")
                return Refused(400, "Bad Request", "No client id specified");

            var grant = Token(request);
            switch (path)
            {
                case "kraken":
                    return Reply.Ok(new { token = grant == null ? (object)new { valid = false } : new { valid = true, user_name = grant.account.username, authorization = new { grant.scopes } } });
                case "kraken/oauth2/token":
                    return TokenGrant(form);
                case "kraken/channel":
                    return grant == null ? Refused(401, "Unauthorized", "invalid oauth token") : Reply.Ok(Channel(grant.account, true));
                case "kraken/ingests":
                    return Reply.Ok(new { ingests = _data.ingests.Select(i => new { i._id, i.name, url_template = "rtmp://" + request.Host + "/" + i.path + "/{stream_key}" }) });
                case "kraken/search/games":
                    var q = request.Query["q"] ?? "";
                    return Reply.Ok(new { games = _data.games.Where(g => g.name.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0) });
            }

            var segments = path.Split('/');
            var account = segments.Length >= 3 ? Find(segments[2]) : null;
            if (account == null || segments.Length > 4 || (segments[1] != "channels" && segments[1] != "streams"))
                return Refused(404, "Not Found", "Channel does not exist");
            if (segments[1] == "streams")
                return Reply.Ok(new { stream = _viewers.ContainsKey(account) ? new { viewers = _viewers[account], channel = Channel(account, false) } : null });
            if (request.Method == "GET" && segments.Length == 3)
                return Reply.Ok(Channel(account, false));

            // Changes: only the channel's own account, with the scope for it.
            var scope = segments.Length == 4 ? "channel_commercial" : "channel_editor";
            if (grant == null || grant.account != account || !grant.scopes.Contains(scope))
                return Refused(401, "Unauthorized", "Token invalid or missing required scope");
            if (segments.Length == 3 && request.Method == "PUT")
            {
                // A field sent empty leaves its value.
                account.channel.status = string.IsNullOrEmpty(form["channel[status]"]) ? account.channel.status : form["channel[status]"];
                account.channel.game = string.IsNullOrEmpty(form["channel[game]"]) ? account.channel.game : form["channel[game]"];
                return Reply.Ok(Channel(account, false));
            }
            if (segments.Length == 4 && segments[3] == "commercial" && request.Method == "POST")
                return Commercial(account, form["length"]);
            return Refused(404, "Not Found", "No such route.");
        }

        /// <summary>As a browser signed in to _browserAccount: sends it back to the client with a code.</summary>
        private Reply Authorize(System.Collections.Specialized.NameValueCollection query)
        {
            if (query["client_id"] != _data.client.id || query["redirect_uri"] != _data.client.redirect_uri)
                return Refused(400, "Bad Request", "Parameter redirect_uri does not match registered URI");
            if (_deny)
                return new Reply { Status = 302, Location = query["redirect_uri"] + "?error=access_denied&error_description=" + HttpUtility.UrlEncode("The user denied you access") };
            var code = Guid.NewGuid().ToString("N");
            _codes[code] = new Grant { account = _browserAccount, scopes = (query["scope"] ?? "").Split(' ') };
            return new Reply { Status = 302, Location = query["redirect_uri"] + "?code=" + code + "&scope=" + HttpUtility.UrlEncode(query["scope"]) };
        }

        private Reply TokenGrant(System.Collections.Specialized.NameValueCollection form)
        {
            if (form["client_id"] != _data.client.id || form["client_secret"] != _data.client.secret)
                return Reply.Ok(new { error = "Bad Request", status = 400, message = "Invalid client credentials" });
            Grant code;
            switch (form["grant_type"])
            {
                case "authorization_code":
                    if (form["redirect_uri"] != _data.client.redirect_uri || !_codes.TryGetValue(form["code"] ?? "", out code))
                        return Reply.Ok(new { error = "Bad Request", status = 400, message = "Invalid authorization code" });
                    _codes.Remove(form["code"]);
                    return NewToken(code.account, string.Join(" ", code.scopes));
                case "password":
                    var account = _data.accounts.FirstOrDefault(a => a.username == form["username"] && a.password == form["password"]);
                    if (account == null)
                        return Reply.Ok(new { error = "Bad Request", status = 400, message = "Invalid login credentials" });
                    return NewToken(account, form["scope"]);
            }
            return Reply.Ok(new { error = "Bad Request", status = 400, message = "Unsupported grant type" });
        }

        /// <summary>A partner's live channel runs one commercial at a time.</summary>
        private Reply Commercial(Account account, string lengthText)
        {
            int length;
            if (!int.TryParse(lengthText ?? "30", out length))
                return Refused(400, "Bad Request", "Length must be a number of seconds");
            if (!account.channel.partner)
                return Refused(422, "Unprocessable Entity", account.username + " is not a partner");
            if (!_viewers.ContainsKey(account))
                return Refused(422, "Unprocessable Entity", account.username + " is not live");
            DateTime end;
            if (_commercialEnds.TryGetValue(account, out end) && end > DateTime.UtcNow)
                return Refused(400, "Bad Request", "A commercial is already running");
            _commercialEnds[account] = DateTime.UtcNow.AddSeconds(length);
            return Reply.Ok(new { Length = length, Message = "A " + length + " s commercial is running.", RetryAfter = length });
        }

        public override Reply Admin(string path, Request request)
        {
            var query = request.Query;
            if (request.Method != "POST")
                return Reply.Error(405, "method_not_allowed", "Use POST.");
            var account = _data.accounts.FirstOrDefault(a => a.username == (query["channel"] ?? query["user"]));
            int viewers;
            switch (path)
            {
                case "stream":
                    if (account == null || !int.TryParse(query["viewers"] ?? "0", out viewers))
                        return Reply.Error(400, "bad_request", "Use POST _admin/twitch/stream?channel=NAME&viewers=N (&live=0: offline).");
                    if (query["live"] == "0")
                        _viewers.Remove(account);
                    else
                        _viewers[account] = viewers;
                    return Reply.Ok(new { channel = account.username, live = _viewers.ContainsKey(account), viewers });
                case "authorize":
                    _deny = query["deny"] == "1";
                    _browserAccount = account ?? _data.accounts[0];
                    return Reply.Ok(new { user = _browserAccount.username, deny = _deny });
                case "revoke":
                    if (account == null)
                        return Reply.Error(400, "bad_request", "Use POST _admin/twitch/revoke?user=NAME.");
                    foreach (var token in _tokens.Where(t => t.Value.account == account).Select(t => t.Key).ToList())
                        _tokens.Remove(token);
                    return Reply.Ok(new { user = account.username });
            }
            return Reply.Error(404, "not_found", "No such route.");
        }
    }
}
