/*
 * STAND-IN for the QuabeTo.ru API (see README). Accounts, their channels, the registered client and
 * the key that signs tokens come from accounts.json beside it, so a token stays good when the
 * stand-in restarts; stream keys and viewer counts live in memory.
 *   GET  quabeto/api/token?client_secret&username&password&client_id&scope&response_type=token
 *   GET  quabeto/api/getchannels?oauth_token
 *   GET  quabeto/api/getpublishurl?oauth_token&channel_id
 *   GET  quabeto/api/getlivechannel?oauth_token&channel_id
 *   POST _admin/quabeto/viewers?channel_id&count   (the stand-in's own: sets a channel's viewer count)
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;

namespace Services
{
    public class QuabeToSite : Site
    {
        public class Client
        {
            public string id, secret;
        }

        public class ChannelData
        {
            public string id, name;
        }

        public class Account
        {
            public string username, password;
            public List<ChannelData> channels;
        }

        public class Data
        {
            public List<Client> clients;
            public List<Account> accounts;
            public string token_key;
        }

        private readonly Data _data;
        private readonly Dictionary<string, string> _streamKeys = new Dictionary<string, string>();
        private readonly Dictionary<string, int> _viewers = new Dictionary<string, int>();

        public QuabeToSite(string dataFile)
        {
            _data = new JavaScriptSerializer().Deserialize<Data>(File.ReadAllText(dataFile));
        }

        public override Reply Handle(string path, Request request)
        {
            var query = request.Query;
            if (path == "api/token")
                return Token(query["client_id"], query["client_secret"], query["username"], query["password"], query["response_type"]);

            var account = CheckToken(query["oauth_token"]);
            if (account == null)
                return Reply.Error(401, "invalid_token", "The access token is missing or not valid.");
            if (path == "api/getchannels")
                return Reply.Ok(new { channels = account.channels.Select(c => new { c.id, c.name }) });

            var channel = account.channels.FirstOrDefault(c => c.id == query["channel_id"]);
            if (channel == null)
                return Reply.Error(404, "not_found", "This account has no such channel.");
            switch (path)
            {
                case "api/getpublishurl":
                    string key;
                    if (!_streamKeys.TryGetValue(channel.id, out key))
                        _streamKeys[channel.id] = key = channel.id + "-" + Guid.NewGuid().ToString("N");
                    return Reply.Ok(new { rtmp_url = "rtmp://" + request.Host + "/live", stream_key = key });
                case "api/getlivechannel":
                    int viewers;
                    _viewers.TryGetValue(channel.id, out viewers);
                    return Reply.Ok(new { channel.id, channel.name, viewers });
            }
            return Reply.Error(404, "not_found", "No such route.");
        }

        private Reply Token(string clientId, string clientSecret, string username, string password, string responseType)
        {
            if (!_data.clients.Any(c => c.id == clientId && c.secret == clientSecret))
                return Reply.Error(401, "invalid_client", "Unknown client.");
            if (responseType != "token")
                return Reply.Error(400, "unsupported_response_type", "Only response_type=token is supported.");
            var account = _data.accounts.FirstOrDefault(a => a.username == username && a.password == password);
            if (account == null)
                return Reply.Error(401, "invalid_grant", "Wrong username or password.");

            var payload = Guid.NewGuid().ToString("N") + "." + account.username;
            // expires_in gives a one-hour lifetime in seconds, as OAuth 2.0 defines it, but the
            // token carries no time, so CheckToken keeps accepting it for as long as token_key in
            // accounts.json stays the same.
            return Reply.Ok(new { access_token = payload + "." + Sign(payload), refresh_token = Guid.NewGuid().ToString("N"), expires_in = 3600 });
        }

        /// <summary>The account of a token "nonce.username.signature" that this site signed, else null.</summary>
        private Account CheckToken(string token)
        {
            var i = token == null ? -1 : token.LastIndexOf('.');
            if (i < 0 || Sign(token.Substring(0, i)) != token.Substring(i + 1))
                return null;
            var username = token.Substring(0, i).Substring(token.IndexOf('.') + 1);
            return _data.accounts.FirstOrDefault(a => a.username == username);
        }

        private string Sign(string payload)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(_data.token_key)))
                return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(payload))).Replace("-", "");
        }

        public override Reply Admin(string path, Request request)
        {
            int count;
            var channelId = request.Query["channel_id"];
            if (path != "viewers" || request.Method != "POST" || !int.TryParse(request.Query["count"], out count))
                return Reply.Error(400, "bad_request", "Use POST _admin/quabeto/viewers?channel_id=ID&count=N.");
            if (!_data.accounts.Any(a => a.channels.Any(c => c.id == channelId)))
                return Reply.Error(404, "not_found", "No such channel.");
            _viewers[channelId] = count;
            return Reply.Ok(new { channel_id = channelId, viewers = count });
        }
    }
}
