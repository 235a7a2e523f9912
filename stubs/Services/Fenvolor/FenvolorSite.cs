/*
 * STAND-IN for the Fenvolor Sports Network API (see README). The accounts (user name, password,
 * whether registered for streaming, allowed qualities, channels) come from accounts.json beside
 * it; tokens and each channel's stream key are made on use and live in memory. Every reply says
 * "success"; a failed one names its "error".
 *   POST fenvolor/api/login  (form: username, password)  -> token, qualities
 *   GET  fenvolor/api/channels?token                      -> channels (id, name)
 *   GET  fenvolor/api/channels/{id}/ingest?token          -> rtmp_url, stream_key
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;

namespace Services
{
    public class FenvolorSite : Site
    {
        public class ChannelData
        {
            public string id, name;
        }

        public class Account
        {
            public string username, password;
            public bool registered;
            public List<string> qualities;
            public List<ChannelData> channels;
        }

        public class Data
        {
            public List<Account> accounts;
        }

        private readonly Data _data;
        private readonly Dictionary<string, Account> _tokens = new Dictionary<string, Account>();
        private readonly Dictionary<string, string> _streamKeys = new Dictionary<string, string>();

        public FenvolorSite(string dataFile)
        {
            _data = new JavaScriptSerializer().Deserialize<Data>(File.ReadAllText(dataFile));
        }

        private static Reply Failed(int status, string error)
        {
            return new Reply { Status = status, Body = new { success = false, error } };
        }

        public override Reply Handle(string path, Request request)
        {
            if (path == "api/login" && request.Method == "POST")
                return Login(request.Form["username"], request.Form["password"]);

            Account account;
            if (!_tokens.TryGetValue(request.Query["token"] ?? "", out account))
                return Failed(401, "invalid_token");
            if (path == "api/channels")
                return Reply.Ok(new { success = true, channels = account.channels });

            var parts = path.Split('/');
            var channel = parts.Length == 4 && parts[1] == "channels" && parts[3] == "ingest" ? account.channels.FirstOrDefault(c => c.id == parts[2]) : null;
            if (channel == null)
                return Failed(404, "not_found");
            string key;
            if (!_streamKeys.TryGetValue(channel.id, out key))
                _streamKeys[channel.id] = key = channel.id + "-" + Guid.NewGuid().ToString("N");
            return Reply.Ok(new { success = true, rtmp_url = "rtmp://" + request.Host + "/fenvolor", stream_key = key });
        }

        /// <summary>A wrong password and an unknown user are both "wrong_password".</summary>
        private Reply Login(string username, string password)
        {
            var account = _data.accounts.FirstOrDefault(a => a.username == username && a.password == password);
            if (account == null)
                return Failed(401, "wrong_password");
            if (!account.registered)
                return Failed(403, "unregistered");

            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = account;
            return Reply.Ok(new { success = true, token, account.qualities });
        }

        public override Reply Admin(string path, Request request)
        {
            return Reply.Error(404, "not_found", "Fenvolor has no admin routes.");
        }
    }
}
