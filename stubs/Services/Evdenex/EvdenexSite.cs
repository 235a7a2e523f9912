/*
 * STAND-IN for the Evdenex API (see README). The accounts (static key, user name, channel name)
 * come from accounts.json beside it; each account's stream key is made on first use and lives in
 * memory.
 *   GET  evdenex/api/authenticate?static_key   -> username, channel, rtmp_url, stream_key
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;

namespace Services
{
    public class EvdenexSite : Site
    {
        public class Account
        {
            public string static_key, username, channel;
        }

        public class Data
        {
            public List<Account> accounts;
        }

        private readonly Data _data;
        private readonly Dictionary<string, string> _streamKeys = new Dictionary<string, string>();

        public EvdenexSite(string dataFile)
        {
            _data = new JavaScriptSerializer().Deserialize<Data>(File.ReadAllText(dataFile));
        }

        public override Reply Handle(string path, Request request)
        {
            if (path != "api/authenticate")
                return Reply.Error(404, "not_found", "No such route.");
            var account = _data.accounts.FirstOrDefault(a => a.static_key == request.Query["static_key"]);
            if (account == null)
                return Reply.Error(401, "invalid_key", "Unknown static key.");

            string key;
            if (!_streamKeys.TryGetValue(account.username, out key))
                _streamKeys[account.username] = key = account.username + "-" + Guid.NewGuid().ToString("N");
            return Reply.Ok(new { account.username, account.channel, rtmp_url = "rtmp://" + request.Host + "/evdenex", stream_key = key });
        }

        public override Reply Admin(string path, Request request)
        {
            return Reply.Error(404, "not_found", "Evdenex has no admin routes.");
        }
    }
}
