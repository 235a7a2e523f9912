/*
 * STAND-IN for the TalkTV API (see README). The sign-up address, the game list and the accounts
 * (user name, password, channels) come from accounts.json beside it; tokens, stream keys, each
 * account's game and each channel's viewer count and live state live in memory. A refusal is
 * answered with success false and msg.
 *   GET  talktv/settings                    -> success, settings.register_url
 *   GET  talktv/games                       -> success, games (msg while the list is out)
 *   POST talktv/login          user, pass   -> success, token
 *   GET  talktv/channels?token              -> success, channels [id, name]
 *   GET  talktv/channels/ID/ingest?token    -> success, rtmp_url, stream_key
 *   GET  talktv/channels/ID/stats           -> success, live, viewers, game
 *   POST talktv/channel/update user, pass, game -> success
 *   POST _admin/talktv/stats?channel_id&viewers&live   (the stand-in's own: a channel's audience)
 *   POST _admin/talktv/password?user&password          (the stand-in's own: a changed password)
 *   POST _admin/talktv/games?outage=MESSAGE            (the stand-in's own: the game list fails
 *                                                       with MESSAGE; without it, it works again)
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using Account = Services.QuabeToSite.Account;

namespace Services
{
    public class TalkTVSite : Site
    {
        /// <summary>The accounts have QuabeTo's shape: user name, password, channels (id, name).</summary>
        public class Data
        {
            public string register_url;
            public List<string> games;
            public List<Account> accounts;
        }

        private readonly Data _data;
        private readonly Dictionary<string, Account> _tokens = new Dictionary<string, Account>();
        private readonly Dictionary<string, string> _streamKeys = new Dictionary<string, string>();
        private readonly Dictionary<Account, string> _games = new Dictionary<Account, string>();
        private readonly Dictionary<string, int> _viewers = new Dictionary<string, int>();
        private readonly HashSet<string> _live = new HashSet<string>();
        private string _gamesOutage;

        public TalkTVSite(string dataFile)
        {
            _data = new JavaScriptSerializer().Deserialize<Data>(File.ReadAllText(dataFile));
        }

        private static Reply Refused(string msg)
        {
            return Reply.Ok(new { success = false, msg });
        }

        public override Reply Handle(string path, Request request)
        {
            if (request.Method == "POST")
            {
                if (path != "login" && path != "channel/update")
                    return Reply.Error(404, "not_found", "No such route.");
                var account = _data.accounts.FirstOrDefault(a => a.username == request.Form["user"] && a.password == request.Form["pass"]);
                if (account == null)
                    return Refused("Wrong user name or password.");
                if (path == "channel/update")
                {
                    _games[account] = request.Form["game"] ?? "";
                    return Reply.Ok(new { success = true });
                }
                var token = Guid.NewGuid().ToString("N");
                _tokens[token] = account;
                return Reply.Ok(new { success = true, token });
            }

            if (path == "settings")
                return Reply.Ok(new { success = true, settings = new { _data.register_url } });
            if (path == "games")
                return _gamesOutage != null ? Refused(_gamesOutage) : Reply.Ok(new { success = true, _data.games });

            var segments = path.Split('/');
            var action = segments.Length == 3 ? segments[2] : null;
            if (segments[0] != "channels" || segments.Length == 2 || segments.Length > 3)
                return Reply.Error(404, "not_found", "No such route.");
            if (action == "stats")
            {
                var channelOwner = _data.accounts.FirstOrDefault(a => a.channels.Any(c => c.id == segments[1]));
                if (channelOwner == null)
                    return Refused("No such channel.");
                int viewers;
                _viewers.TryGetValue(segments[1], out viewers);
                string game;
                _games.TryGetValue(channelOwner, out game);
                return Reply.Ok(new { success = true, live = _live.Contains(segments[1]), viewers, game });
            }

            Account owner;
            if (request.Query["token"] == null || !_tokens.TryGetValue(request.Query["token"], out owner))
                return Refused("Please sign in again.");
            if (segments.Length == 1)
                return Reply.Ok(new { success = true, channels = owner.channels.Select(c => new { c.id, c.name }) });
            if (action != "ingest")
                return Reply.Error(404, "not_found", "No such route.");
            if (!owner.channels.Any(c => c.id == segments[1]))
                return Refused("This account has no such channel.");
            string key;
            if (!_streamKeys.TryGetValue(segments[1], out key))
                _streamKeys[segments[1]] = key = "live_" + segments[1] + "_" + Guid.NewGuid().ToString("N");
            return Reply.Ok(new { success = true, rtmp_url = "rtmp://" + request.Host + "/talktv", stream_key = key });
        }

        public override Reply Admin(string path, Request request)
        {
            var query = request.Query;
            if (request.Method != "POST")
                return Reply.Error(405, "method_not_allowed", "Use POST.");
            switch (path)
            {
                case "stats":
                    int viewers;
                    var channelId = query["channel_id"];
                    if (!int.TryParse(query["viewers"] ?? "0", out viewers) || !_data.accounts.Any(a => a.channels.Any(c => c.id == channelId)))
                        return Reply.Error(400, "bad_request", "Use POST _admin/talktv/stats?channel_id=ID&viewers=N&live=1.");
                    _viewers[channelId] = viewers;
                    if (query["live"] == "1")
                        _live.Add(channelId);
                    else
                        _live.Remove(channelId);
                    return Reply.Ok(new { channel_id = channelId, viewers, live = _live.Contains(channelId) });
                case "password":
                    var account = _data.accounts.FirstOrDefault(a => a.username == query["user"]);
                    if (account == null || string.IsNullOrEmpty(query["password"]))
                        return Reply.Error(400, "bad_request", "Use POST _admin/talktv/password?user=NAME&password=NEW.");
                    account.password = query["password"];
                    return Reply.Ok(new { user = account.username });
                case "games":
                    _gamesOutage = string.IsNullOrEmpty(query["outage"]) ? null : query["outage"];
                    return Reply.Ok(new { outage = _gamesOutage });
            }
            return Reply.Error(404, "not_found", "No such route.");
        }
    }
}
