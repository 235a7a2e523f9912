/*
 * STAND-IN for a ZENRATEC DJ2 device on the local network (see README). It answers at the root of
 * its own port (StandInServer.DevicePort), as the device does at http://ip:port. Its model, stream
 * name and users (user name, password, scope: 0 and 1 are administrators) come from device.json
 * beside it; tokens are issued at login and live in memory.
 *   GET  /                    -> model
 *   POST /api/login           (form: user, pass) -> token
 *   GET  /api/user?token      -> scope
 *   GET  /api/setting?token   -> rtmp_url, stream_name (what the device's settings page shows; the
 *                                page itself, a web app of the device, is not rebuilt)
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;

namespace Services
{
    public class ZENRATECDevice : Site
    {
        public class User
        {
            public string username, password;
            public int scope;
        }

        public class Data
        {
            public string model, stream_name;
            public List<User> users;
        }

        private readonly Data _data;
        private readonly Dictionary<string, User> _tokens = new Dictionary<string, User>();

        public ZENRATECDevice(string dataFile)
        {
            _data = new JavaScriptSerializer().Deserialize<Data>(File.ReadAllText(dataFile));
        }

        public override Reply Handle(string path, Request request)
        {
            if (path == "")
                return Reply.Ok(new { data = new { _data.model } });
            if (path == "api/login" && request.Method == "POST")
            {
                var user = _data.users.FirstOrDefault(u => u.username == request.Form["user"] && u.password == request.Form["pass"]);
                if (user == null)
                    return Reply.Error(401, "invalid_login", "Wrong user name or password.");
                var token = Guid.NewGuid().ToString("N");
                _tokens[token] = user;
                return Reply.Ok(new { data = new { token } });
            }

            if (path != "api/user" && path != "api/setting")
                return Reply.Error(404, "not_found", "No such route.");
            User owner;
            if (!_tokens.TryGetValue(request.Query["token"] ?? "", out owner))
                return Reply.Error(401, "invalid_token", "The token is missing or not valid.");
            if (path == "api/user")
                return Reply.Ok(new { data = new { owner.username, owner.scope } });
            return Reply.Ok(new { data = new { rtmp_url = "rtmp://" + request.Host + "/live", _data.stream_name } });
        }

        public override Reply Admin(string path, Request request)
        {
            return Reply.Error(404, "not_found", "The ZENRATEC device has no admin routes.");
        }
    }
}
