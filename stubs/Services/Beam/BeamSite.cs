/*
 * STAND-IN for the Beam web API (see README); one instance can serve any number of site paths.
 * Clients, accounts with their channel, ingests and the key that signs tokens come from
 * accounts.json beside it, so tokens and stream keys stay good when the stand-in restarts; codes,
 * used refresh tokens and expiries live in memory. The authorize route stands for a browser signed
 * in to the account the setting BEAMSTANDINUSER names (unset: the first account; a name no account
 * has: none, so it answers with a sign-in page instead of the redirect).
 *   GET  beam/oauth/authorize?client_id&redirect_uri&response_type=code&scope -> 302 redirect_uri?code
 *   POST beam/oauth/token  grant_type=authorization_code (code, redirect_uri) or refresh_token
 *        (refresh_token), client_id -> access_token (expires in an hour), refresh_token (one use)
 *   GET  beam/api/v1/users/current, users/{id}, channels/{id or name} (stream key for its owner
 *        only), ingests; a Bearer token is optional but must be good when sent
 *   POST _admin/beam/expire?username   (the stand-in's own: the account's access tokens expire now)
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;

namespace Services
{
    /// <summary>
    /// Routes each request path to the authorize, token or API handler and keeps no table of issued
    /// tokens. Issue builds a token from its kind, user name, issue ticks and a nonce, then appends
    /// an HMAC-SHA256 of that text keyed with token_key. CheckToken accepts a token only when that
    /// signature, recomputed over everything before the last dot, matches, and the token has five
    /// parts of the wanted kind. Expired reads the issue ticks back out of the token, so an access
    /// token lapses an hour after issue, or once the admin route stores a cutoff for its user at or
    /// after that time. Authorization codes last ten minutes and are removed once exchanged. A
    /// refresh token is refused on its second use through _usedRefreshTokens. A channel's stream
    /// key is the first 32 hex characters of the signature of "streamkey." and the channel id, so
    /// it stays the same as long as token_key does.
    /// </summary>
    public class BeamSite : Site
    {
        public class Client
        {
            public string id;
            public List<string> redirect_uris;
        }

        public class ChannelData
        {
            public int id;
            public string name;
        }

        public class Account
        {
            public int id;
            public string username, email;
            public ChannelData channel;
        }

        public class Ingest
        {
            public string name, host;
            public List<string> protocols;
        }

        public class Data
        {
            public string token_key;
            public List<Client> clients;
            public List<Account> accounts;
            public List<Ingest> ingests;
        }

        private class Grant
        {
            public string username, clientId, redirectUri;
            public DateTime expires;
        }

        private const int TokenLifetime = 3600;
        private readonly Data _data;
        private readonly Dictionary<string, Grant> _codes = new Dictionary<string, Grant>();
        private readonly HashSet<string> _usedRefreshTokens = new HashSet<string>();
        private readonly Dictionary<string, long> _expiredBefore = new Dictionary<string, long>();

        public BeamSite(string dataFile)
        {
            _data = new JavaScriptSerializer().Deserialize<Data>(File.ReadAllText(dataFile));
        }

        public override Reply Handle(string path, Request request)
        {
            switch (path)
            {
                case "oauth/authorize":
                    return Authorize(request.Query);
                case "oauth/token":
                    return Token(request.Form);
            }
            return path.StartsWith("api/v1/") ? Api(path.Substring(7), request) : Reply.Error(404, "not_found", "No such route.");
        }

        #region OAuth

        private Reply Authorize(NameValueCollection query)
        {
            var client = _data.clients.FirstOrDefault(c => c.id == query["client_id"]);
            if (client == null)
                return OAuthError(400, "invalid_client", "Unknown client.");
            var redirectUri = query["redirect_uri"];
            if (!client.redirect_uris.Contains(redirectUri))
                return OAuthError(400, "invalid_request", "The redirect URI is not registered for this client.");
            var separator = redirectUri.Contains("?") ? "&" : "?";
            if (query["response_type"] != "code")
                return Reply.Redirect(redirectUri + separator + "error=unsupported_response_type");

            var signedIn = Environment.GetEnvironmentVariable("BEAMSTANDINUSER");
            var account = signedIn == null ? _data.accounts[0] : _data.accounts.FirstOrDefault(a => a.username == signedIn);
            if (account == null)
                return Reply.Ok(new { page = "sign-in", client_id = client.id });
            var code = Guid.NewGuid().ToString("N");
            _codes[code] = new Grant { username = account.username, clientId = client.id, redirectUri = redirectUri, expires = DateTime.UtcNow.AddMinutes(10) };
            return Reply.Redirect(redirectUri + separator + "code=" + code);
        }

        private Reply Token(NameValueCollection form)
        {
            if (!_data.clients.Any(c => c.id == form["client_id"]))
                return OAuthError(401, "invalid_client", "Unknown client.");
            string username;
            switch (form["grant_type"])
            {
                case "authorization_code":
                    Grant grant;
                    if (!_codes.TryGetValue(form["code"] ?? "", out grant) || grant.expires < DateTime.UtcNow || grant.clientId != form["client_id"] || grant.redirectUri != form["redirect_uri"])
                        return OAuthError(400, "invalid_grant", "The code is not valid.");
                    _codes.Remove(form["code"]);
                    username = grant.username;
                    break;
                case "refresh_token":
                    username = CheckToken(form["refresh_token"], "r");
                    if (username == null || !_usedRefreshTokens.Add(form["refresh_token"]))
                        return OAuthError(400, "invalid_grant", "The refresh token is not valid.");
                    break;
                default:
                    return OAuthError(400, "unsupported_grant_type", "Use authorization_code or refresh_token.");
            }
            return Reply.Ok(new { access_token = Issue("a", username), refresh_token = Issue("r", username), expires_in = TokenLifetime, token_type = "Bearer" });
        }

        private static Reply OAuthError(int status, string error, string description)
        {
            return new Reply { Status = status, Body = new { error, error_description = description } };
        }

        /// <summary>"kind.username.issued.nonce.signature": "a" access, "r" refresh.</summary>
        private string Issue(string kind, string username)
        {
            var payload = kind + "." + username + "." + DateTime.UtcNow.Ticks + "." + Guid.NewGuid().ToString("N");
            return payload + "." + Sign(payload);
        }

        /// <summary>The user name of a token of that kind this site signed (expired or not), else null.</summary>
        private string CheckToken(string token, string kind)
        {
            var i = token == null ? -1 : token.LastIndexOf('.');
            if (i < 0 || Sign(token.Substring(0, i)) != token.Substring(i + 1))
                return null;
            var parts = token.Split('.');
            return parts.Length == 5 && parts[0] == kind ? parts[1] : null;
        }

        private bool Expired(string accessToken)
        {
            var parts = accessToken.Split('.');
            var issued = long.Parse(parts[2]);
            long expiredBefore;
            return issued + TimeSpan.FromSeconds(TokenLifetime).Ticks < DateTime.UtcNow.Ticks
                || _expiredBefore.TryGetValue(parts[1], out expiredBefore) && issued <= expiredBefore;
        }

        private string Sign(string payload)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(_data.token_key)))
                return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(payload))).Replace("-", "").ToLowerInvariant();
        }

        #endregion

        #region API

        private Reply Api(string path, Request request)
        {
            if (path == "ingests")
                return Reply.Ok(_data.ingests.Select(i => new { i.name, i.host, pingTest = "wss://" + i.host + "/pingtest", protocols = i.protocols.Select(p => new { type = p }) }));

            Account caller = null;
            if (request.Authorization != null)
            {
                var token = request.Authorization.StartsWith("Bearer ") ? request.Authorization.Substring(7) : null;
                var username = CheckToken(token, "a");
                if (username == null)
                    return ApiError(401, "InvalidToken", "The access token is not valid.");
                if (Expired(token))
                    return ApiError(401, "AccessTokenExpired", "The access token has expired.");
                caller = _data.accounts.First(a => a.username == username);
            }

            Account account;
            if (path == "users/current")
                account = caller;
            else if (path.StartsWith("users/"))
                account = _data.accounts.FirstOrDefault(a => a.id.ToString() == path.Substring(6));
            else if (path.StartsWith("channels/"))
                account = _data.accounts.FirstOrDefault(a => a.channel.id.ToString() == path.Substring(9) || string.Equals(a.username, path.Substring(9), StringComparison.OrdinalIgnoreCase));
            else
                return Reply.Error(404, "not_found", "No such route.");

            if (account == null)
                return path == "users/current" ? ApiError(401, "InvalidToken", "Sign in first.") : ApiError(404, "NotFound", "No such user or channel.");
            var channel = new
            {
                account.channel.id,
                userId = account.id,
                token = account.username,
                account.channel.name,
                streamKey = account == caller ? Sign("streamkey." + account.channel.id).Substring(0, 32) : null
            };
            if (path.StartsWith("channels/"))
                return Reply.Ok(channel);
            return Reply.Ok(new { account.id, account.username, email = account == caller ? account.email : null, verified = true, channel });
        }

        private static Reply ApiError(int status, string code, string message)
        {
            return new Reply { Status = status, Body = new { error = new { code, message, type = status == 401 ? "Unauthorized" : "NotFound" } } };
        }

        #endregion

        public override Reply Admin(string path, Request request)
        {
            var username = request.Query["username"];
            if (path != "expire" || request.Method != "POST")
                return Reply.Error(400, "bad_request", "Use POST _admin/beam/expire?username=NAME.");
            if (!_data.accounts.Any(a => a.username == username))
                return Reply.Error(404, "not_found", "No such account.");
            _expiredBefore[username] = DateTime.UtcNow.Ticks;
            return Reply.Ok(new { username, expired = true });
        }
    }
}
