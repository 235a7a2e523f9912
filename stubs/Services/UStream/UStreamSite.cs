/*
 * STAND-IN for the Ustream API and its OAuth 2 pages (see README). The registered client, the
 * ingest servers and the accounts with their channels come from accounts.json beside it. The
 * authorize page stands for a browser already signed in to one account: USTREAM_SIGNEDIN, else the
 * first account of the file, or none after POST _admin/ustream/signin without a username. Codes,
 * tokens, stream keys and viewer counts live in memory.
 *   GET  ustream/oauth2/authorize?response_type=code&client_id&redirect_uri -> 302 to redirect_uri?code (or ?error)
 *   POST ustream/oauth2/token  grant_type=authorization_code&code&redirect_uri | grant_type=refresh_token&refresh_token,
 *                              client_id, client_secret -> access_token, refresh_token, expires_in
 *   GET  ustream/users/self.json?access_token                -> id, username
 *   GET  ustream/users/self/channels.json?access_token       -> channels{id: {id, title, default}}
 *   GET  ustream/channels/ID/ingest.json?access_token        -> ingest{rtmp_url, streaming_key, servers{name: url}}
 *   GET  ustream/channels/ID.json?access_token               -> channel{id, title, stats{viewer}}
 *   POST _admin/ustream/viewers?channel_id&count   (the stand-in's own: sets a channel's viewer count)
 *   POST _admin/ustream/signin?username            (the stand-in's own: the account the authorize page signs in; empty: none)
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;

namespace Services
{
    /// <summary>
    /// Flow starts at the authorize page, which maps a fresh one-use code to the account named by
    /// _signedIn; the token endpoint trades that code, or a known refresh token, for an access
    /// token that expires 3600 seconds later, and hands back any refresh_token field sent with the
    /// request unchanged, otherwise a new one. Every other route needs an unexpired access_token
    /// query value and reaches only that token's own account and channels. A channel's stream key
    /// is made on its first ingest request and then kept, and its viewer count reads zero until the
    /// admin route sets one.
    /// </summary>
    public class UStreamSite : Site
    {
        public class Client
        {
            public string id, secret, redirect_uri;
        }

        public class Ingest
        {
            public string name, path;
        }

        public class ChannelData
        {
            public string id, title, ingest;
            public bool @default;
        }

        public class Account
        {
            public string id, username;
            public List<ChannelData> channels;
        }

        public class Data
        {
            public List<Client> clients;
            public List<Ingest> ingests;
            public List<Account> accounts;
        }

        private const int TokenLifetime = 3600;
        private readonly Data _data;
        private string _signedIn;
        private readonly Dictionary<string, Account> _codes = new Dictionary<string, Account>();
        private readonly Dictionary<string, Tuple<Account, DateTime>> _accessTokens = new Dictionary<string, Tuple<Account, DateTime>>();
        private readonly Dictionary<string, Account> _refreshTokens = new Dictionary<string, Account>();
        private readonly Dictionary<string, string> _streamKeys = new Dictionary<string, string>();
        private readonly Dictionary<string, int> _viewers = new Dictionary<string, int>();

        public UStreamSite(string dataFile)
        {
            _data = new JavaScriptSerializer().Deserialize<Data>(File.ReadAllText(dataFile));
            _signedIn = Environment.GetEnvironmentVariable("USTREAM_SIGNEDIN") ?? _data.accounts[0].username;
        }

        public override Reply Handle(string path, Request request)
        {
            if (path == "oauth2/authorize")
                return Authorize(request.Query);
            if (path == "oauth2/token")
                return Token(request.Form);

            Tuple<Account, DateTime> token;
            if (!_accessTokens.TryGetValue(request.Query["access_token"] ?? "", out token) || token.Item2 < DateTime.UtcNow)
                return Reply.Error(401, "invalid_token", "The access token is missing, expired or not valid.");
            var account = token.Item1;
            if (path == "users/self.json")
                return Reply.Ok(new { account.id, account.username });
            if (path == "users/self/channels.json")
                return Reply.Ok(new { channels = account.channels.ToDictionary(c => c.id, c => new { c.id, c.title, c.@default }) });

            var segments = path.Split('/');
            var channel = segments[0] == "channels" && segments.Length > 1 ? account.channels.FirstOrDefault(c => c.id + ".json" == segments[1] || c.id == segments[1]) : null;
            if (channel == null)
                return Reply.Error(404, "not_found", "This account has no such channel.");
            if (path == "channels/" + channel.id + "/ingest.json")
            {
                string key;
                if (!_streamKeys.TryGetValue(channel.id, out key))
                    _streamKeys[channel.id] = key = channel.id + "-" + Guid.NewGuid().ToString("N");
                var servers = _data.ingests.ToDictionary(i => i.name, i => "rtmp://" + request.Host + "/ustream/" + i.path);
                return Reply.Ok(new { ingest = new { rtmp_url = "rtmp://" + request.Host + "/ustream/" + channel.ingest, streaming_key = key, servers } });
            }
            if (path == "channels/" + channel.id + ".json")
            {
                int viewers;
                _viewers.TryGetValue(channel.id, out viewers);
                return Reply.Ok(new { channel = new { channel.id, channel.title, stats = new { viewer = viewers } } });
            }
            return Reply.Error(404, "not_found", "No such route.");
        }

        /// <summary>Like the real page: an unknown client or redirect URI is an error page, anything else a redirect.</summary>
        private Reply Authorize(NameValueCollection query)
        {
            var client = _data.clients.FirstOrDefault(c => c.id == query["client_id"]);
            if (client == null)
                return Reply.Error(400, "invalid_client", "Unknown client.");
            if (query["redirect_uri"] != client.redirect_uri)
                return Reply.Error(400, "redirect_uri_mismatch", "The redirect URI is not the client's.");
            var redirect = client.redirect_uri + "?";
            if (query["response_type"] != "code")
                return Reply.Redirect(redirect + "error=unsupported_response_type");
            var account = _data.accounts.FirstOrDefault(a => a.username == _signedIn);
            if (account == null)
                return Reply.Redirect(redirect + "error=access_denied&error_description=" + Uri.EscapeDataString("Nobody is signed in to Ustream."));
            var code = Guid.NewGuid().ToString("N");
            _codes[code] = account;
            return Reply.Redirect(redirect + "code=" + code);
        }

        private Reply Token(NameValueCollection form)
        {
            var client = _data.clients.FirstOrDefault(c => c.id == form["client_id"] && c.secret == form["client_secret"]);
            if (client == null)
                return Reply.Error(401, "invalid_client", "Unknown client.");
            Account account;
            switch (form["grant_type"])
            {
                case "authorization_code":
                    if (!_codes.TryGetValue(form["code"] ?? "", out account) || form["redirect_uri"] != client.redirect_uri)
                        return Reply.Error(400, "invalid_grant", "The authorization code is not valid.");
                    _codes.Remove(form["code"]);
                    break;
                case "refresh_token":
                    if (!_refreshTokens.TryGetValue(form["refresh_token"] ?? "", out account))
                        return Reply.Error(400, "invalid_grant", "The refresh token is not valid.");
                    break;
                default:
                    return Reply.Error(400, "unsupported_grant_type", "Use authorization_code or refresh_token.");
            }

            var accessToken = Guid.NewGuid().ToString("N");
            _accessTokens[accessToken] = Tuple.Create(account, DateTime.UtcNow.AddSeconds(TokenLifetime));
            var refreshToken = form["refresh_token"] ?? Guid.NewGuid().ToString("N");
            _refreshTokens[refreshToken] = account;
            return Reply.Ok(new { access_token = accessToken, token_type = "bearer", refresh_token = refreshToken, expires_in = TokenLifetime });
        }

        public override Reply Admin(string path, Request request)
        {
            if (path == "signin" && request.Method == "POST")
            {
                _signedIn = request.Query["username"];
                return Reply.Ok(new { signed_in = _signedIn });
            }
            int count;
            var channelId = request.Query["channel_id"];
            if (path != "viewers" || request.Method != "POST" || !int.TryParse(request.Query["count"], out count))
                return Reply.Error(400, "bad_request", "Use POST _admin/ustream/viewers?channel_id=ID&count=N or _admin/ustream/signin?username=NAME.");
            if (!_data.accounts.Any(a => a.channels.Any(c => c.id == channelId)))
                return Reply.Error(404, "not_found", "No such channel.");
            _viewers[channelId] = count;
            return Reply.Ok(new { channel_id = channelId, viewers = count });
        }
    }
}
