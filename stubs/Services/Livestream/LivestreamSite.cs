/*
 * STAND-IN for the Livestream API (see README). Accounts (user name, password, channels) come from
 * accounts.json beside it; tokens, stream keys and the status each channel was last given live in
 * memory.
 *   POST livestream/login                   form: username, password -> token
 *   GET  livestream/channels?token          -> channels [{id, name}]
 *   GET  livestream/channels/ID/publish?token&bufferTime&width&height&autoVOD -> rtmpUrl, streamName
 *   POST livestream/channels/ID/status?token   form: status -> id, status
 *   GET  _admin/livestream/status?channel=ID   (the stand-in's own: the status a channel was last given)
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;

namespace Services
{
    public class LivestreamSite : Site
    {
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
            public List<Account> accounts;
        }

        private readonly Data _data;
        private readonly Dictionary<string, Account> _tokens = new Dictionary<string, Account>();
        private readonly Dictionary<string, string> _streamKeys = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _statuses = new Dictionary<string, string>();

        public LivestreamSite(string dataFile)
        {
            _data = new JavaScriptSerializer().Deserialize<Data>(File.ReadAllText(dataFile));
        }

        public override Reply Handle(string path, Request request)
        {
            Account account;
            if (path == "login" && request.Method == "POST")
            {
                account = _data.accounts.FirstOrDefault(a => a.username == request.Form["username"] && a.password == request.Form["password"]);
                if (account == null)
                    return Reply.Error(401, "invalid_login", "Wrong user name or password.");
                var token = Guid.NewGuid().ToString("N");
                _tokens[token] = account;
                return Reply.Ok(new { token });
            }

            if (!_tokens.TryGetValue(request.Query["token"] ?? "", out account))
                return Reply.Error(401, "invalid_token", "The token is missing or not valid.");
            if (path == "channels")
                return Reply.Ok(new { channels = account.channels.Select(c => new { c.id, c.name }) });

            var parts = path.Split('/');
            var channel = parts.Length == 3 && parts[0] == "channels" ? account.channels.FirstOrDefault(c => c.id == parts[1]) : null;
            if (channel == null)
                return Reply.Error(404, "not_found", "This account has no such channel.");
            switch (parts[2])
            {
                case "publish":
                    string key;
                    if (!_streamKeys.TryGetValue(channel.id, out key))
                        _streamKeys[channel.id] = key = channel.id + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
                    var query = request.Query;
                    return Reply.Ok(new
                    {
                        rtmpUrl = "rtmp://" + request.Host + "/livestream/" + channel.id,
                        streamName = key + "?bufferTime=" + query["bufferTime"] + "&resolution=" + query["width"] + "x" + query["height"] + "&autoVOD=" + query["autoVOD"]
                    });
                case "status" when request.Method == "POST":
                    _statuses[channel.id] = request.Form["status"];
                    return Reply.Ok(new { channel.id, status = _statuses[channel.id] });
            }
            return Reply.Error(404, "not_found", "No such route.");
        }

        public override Reply Admin(string path, Request request)
        {
            var channelId = request.Query["channel"];
            if (path != "status")
                return Reply.Error(400, "bad_request", "Use GET _admin/livestream/status?channel=ID.");
            if (!_data.accounts.Any(a => a.channels.Any(c => c.id == channelId)))
                return Reply.Error(404, "not_found", "No such channel.");
            string status;
            _statuses.TryGetValue(channelId, out status);
            return Reply.Ok(new { channel = channelId, status });
        }
    }
}
