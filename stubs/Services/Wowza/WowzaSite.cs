/*
 * STAND-IN for the Wowza Streaming Cloud API (see README). The accounts (API key, access key) and
 * their transcoders (id, name, ingest URL, stream name) come from accounts.json beside it; each
 * transcoder's state ("stopped" at first) and its deletion live in memory. Every API call carries
 * the account's keys in the headers wsc-api-key and wsc-access-key.
 *   GET  wowza/api/v1/transcoders              -> transcoders: id, name, state
 *   GET  wowza/api/v1/transcoders/ID           -> transcoder: id, name, state, ingest_url, stream_name
 *   GET  wowza/api/v1/transcoders/ID/state     -> transcoder: state
 *   PUT  wowza/api/v1/transcoders/ID/start     -> transcoder: state ("started")
 *   PUT  wowza/api/v1/transcoders/ID/stop      -> transcoder: state ("stopped")
 *   POST _admin/wowza/transcoders/ID/stop      (the stand-in's own: stops a transcoder)
 *   POST _admin/wowza/transcoders/ID/delete    (the stand-in's own: deletes a transcoder)
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;

namespace Services
{
    public class WowzaSite : Site
    {
        public class Transcoder
        {
            public string id, name, ingest_url, stream_name;
        }

        public class Account
        {
            public string api_key, access_key;
            public List<Transcoder> transcoders;
        }

        public class Data
        {
            public List<Account> accounts;
        }

        private readonly Data _data;
        private readonly Dictionary<string, string> _states = new Dictionary<string, string>();
        private readonly HashSet<string> _deleted = new HashSet<string>();

        public WowzaSite(string dataFile)
        {
            _data = new JavaScriptSerializer().Deserialize<Data>(File.ReadAllText(dataFile));
        }

        private IEnumerable<Transcoder> Transcoders(Account account)
        {
            return account.transcoders.Where(t => !_deleted.Contains(t.id));
        }

        private string State(Transcoder transcoder)
        {
            string state;
            return _states.TryGetValue(transcoder.id, out state) ? state : "stopped";
        }

        public override Reply Handle(string path, Request request)
        {
            var account = _data.accounts.FirstOrDefault(a => a.api_key == request.Headers["wsc-api-key"] && a.access_key == request.Headers["wsc-access-key"]);
            if (account == null)
                return Reply.Error(401, "invalid_keys", "The API key or access key is not valid.");

            // api/v1/transcoders[/ID[/action]]
            var parts = path.Split('/');
            if (parts.Length < 3 || parts.Length > 5 || parts[0] != "api" || parts[1] != "v1" || parts[2] != "transcoders")
                return Reply.Error(404, "not_found", "No such route.");
            if (parts.Length == 3 && request.Method == "GET")
                return Reply.Ok(new { transcoders = Transcoders(account).Select(t => new { t.id, t.name, state = State(t) }) });

            var transcoder = parts.Length > 3 ? Transcoders(account).FirstOrDefault(t => t.id == parts[3]) : null;
            if (transcoder == null)
                return Reply.Error(404, "not_found", "This account has no such transcoder.");
            switch (request.Method + " " + (parts.Length > 4 ? parts[4] : ""))
            {
                case "GET ":
                    return Reply.Ok(new { transcoder = new { transcoder.id, transcoder.name, state = State(transcoder), transcoder.ingest_url, transcoder.stream_name } });
                case "GET state":
                    break;
                case "PUT start":
                    _states[transcoder.id] = "started";
                    break;
                case "PUT stop":
                    _states[transcoder.id] = "stopped";
                    break;
                default:
                    return Reply.Error(404, "not_found", "No such route.");
            }
            return Reply.Ok(new { transcoder = new { state = State(transcoder) } });
        }

        public override Reply Admin(string path, Request request)
        {
            var parts = path.Split('/');
            var transcoder = parts.Length == 3 && parts[0] == "transcoders" && request.Method == "POST"
                ? _data.accounts.SelectMany(Transcoders).FirstOrDefault(t => t.id == parts[1]) : null;
            if (transcoder == null || (parts[2] != "stop" && parts[2] != "delete"))
                return Reply.Error(404, "not_found", "Use POST _admin/wowza/transcoders/ID/stop or .../delete with a known transcoder.");
            if (parts[2] == "stop")
                _states[transcoder.id] = "stopped";
            else
                _deleted.Add(transcoder.id);
            return Reply.Ok(new { transcoder.id, state = parts[2] == "stop" ? "stopped" : "deleted" });
        }
    }
}
