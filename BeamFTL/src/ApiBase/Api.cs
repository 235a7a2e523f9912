/*
 * The service's web API under one base address (setting BEAMFTLURL): api/v1/... sends the current
 * access token as a Bearer header, oauth/token answers the token grants. Api keeps the access token
 * of the last sign-in, refresh or CallAuthorizedMethod and sends it with every API call. Every
 * failure reaches the caller as an ApiException: a refused call whose answer names an error code as
 * a BeamApiException, a network failure with its WebException inside.
 * Shared with Beam, which compiles this folder with the symbol BEAM (namespace Beam.ApiBase,
 * setting BEAMURL).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using BriviRa.Quamelix.AddinFramework;

#if BEAM
namespace Beam.ApiBase
#else
namespace BeamFTL.ApiBase
#endif
{
    internal static class Api
    {
#if BEAM
        internal static readonly string BaseUrl = StaticClass.CheckConfig("BEAMURL", "beamurl", "https://mixer.com").TrimEnd('/');
#else
        internal static readonly string BaseUrl = StaticClass.CheckConfig("BEAMFTLURL", "beamftlurl", "https://beam.pro").TrimEnd('/');
#endif

        /// <summary>The client id the service knows this program by.</summary>
        internal static string ClientId
        {
            get { return StaticClass.CheckConfig("BEAMCLIENTID", "beamclientid", "YOUR_CLIENT_ID"); }
        }

        /// <summary>Writes every request and API answer to the debug log; token answers are not logged.</summary>
        internal static bool ShowDebugMessages { private get; set; }

        private static string accessToken;

        #region Calls

        /// <summary>
        /// Calls api/v1/{resourceUri} with the given token, which becomes the current one; the
        /// arguments (a name -> value dictionary) go into the query for GET, else into a JSON body.
        /// </summary>
        internal static T CallAuthorizedMethod<T>(string resourceUri, object arguments, string method, string accessToken)
        {
            Api.accessToken = accessToken;
            var values = arguments as IDictionary<string, object> ?? new Dictionary<string, object>();
            if (string.Equals(method, "GET", StringComparison.OrdinalIgnoreCase))
            {
                var query = new List<string>();
                foreach (var pair in values)
                    query.Add(Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(Convert.ToString(pair.Value)));
                return Call<T>(BaseUrl + "/api/v1/" + resourceUri + (query.Count > 0 ? "?" + string.Join("&", query) : ""), method, null, null, true);
            }
            return Call<T>(BaseUrl + "/api/v1/" + resourceUri, method, new JavaScriptSerializer().Serialize(values), "application/json", true);
        }

        internal static AuthToken GetAccessTokenFromRefreshToken(string refreshToken)
        {
            return RequestToken("grant_type=refresh_token&refresh_token=" + Uri.EscapeDataString(refreshToken ?? ""));
        }

        /// <summary>Exchanges the code the authorize page handed the redirect URI for tokens.</summary>
        internal static AuthToken GetAccessTokenFromCode(string code, string redirectUri)
        {
            return RequestToken("grant_type=authorization_code&code=" + Uri.EscapeDataString(code) + "&redirect_uri=" + Uri.EscapeDataString(redirectUri ?? ""));
        }

        internal static BeamUser GetUserById(string id)
        {
            return Get<BeamUserJson, BeamUser>("users/" + Uri.EscapeDataString(id ?? ""), BeamUser.FromJsonToken);
        }

        internal static BeamUser GetCurrentUser()
        {
            return Get<BeamUserJson, BeamUser>("users/current", BeamUser.FromJsonToken);
        }

        /// <summary>A channel by id or name; its stream key only comes with its owner's token.</summary>
        internal static BeamChannel GetChannelFromId(string id)
        {
            return Get<BeamChannelJson, BeamChannel>("channels/" + Uri.EscapeDataString(id ?? ""), BeamChannel.FromJsonToken);
        }

        /// <summary>The token grant; the new access token becomes the current one.</summary>
        private static AuthToken RequestToken(string form)
        {
            var json = Call<AuthTokenJson>(BaseUrl + "/oauth/token", "POST", form + "&client_id=" + Uri.EscapeDataString(ClientId), "application/x-www-form-urlencoded", false);
            if (ResponseHelper.IsNullOrUnsuccessful(json) || string.IsNullOrEmpty(json.access_token))
                throw new ApiException(ResponseHelper.GetErrorMessageOrDefault(json, "The service gave no access token."));
            var token = AuthToken.FromJsonToken(json);
            accessToken = token.access_token;
            return token;
        }

        /// <summary>GET api/v1/{resourceUri}; an answer the holder cannot take becomes an ApiException.</summary>
        private static TResult Get<TJson, TResult>(string resourceUri, Func<TJson, TResult> fromJson) where TJson : Response
        {
            var json = Call<TJson>(BaseUrl + "/api/v1/" + resourceUri, "GET", null, null, true);
            try
            {
                return fromJson(json);
            }
            catch (ArgumentException e)
            {
                throw new ApiException(ResponseHelper.GetErrorMessageOrDefault(json, "The service's answer is incomplete."), e);
            }
        }

        private static T Call<T>(string url, string method, string body, string contentType, bool authorized)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Accept = "application/json";
            if (authorized && !string.IsNullOrEmpty(accessToken))
                request.Headers[HttpRequestHeader.Authorization] = "Bearer " + accessToken;
            if (ShowDebugMessages)
                Utility.WriteToDebugView(method + " " + url, "api");

            string answer;
            try
            {
                if (body != null)
                {
                    request.ContentType = contentType;
                    var bytes = Encoding.UTF8.GetBytes(body);
                    using (var stream = request.GetRequestStream())
                        stream.Write(bytes, 0, bytes.Length);
                }
                using (var response = request.GetResponse())
                    answer = Read(response);
            }
            catch (WebException e)
            {
                throw ToApiException(e);
            }
            if (ShowDebugMessages && authorized)
                Utility.WriteToDebugView(answer, "api");

            try
            {
                return new JavaScriptSerializer().Deserialize<T>(answer);
            }
            catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is InvalidCastException)
            {
                throw new ApiException("The service's answer could not be read.", e);
            }
        }

        /// <summary>
        /// The failure as the caller gets it: an answer {"error":{"code",...}} gives a
        /// BeamApiException, an OAuth answer {"error","error_description"} its description.
        /// </summary>
        internal static ApiException ToApiException(WebException e)
        {
            var message = e.Message;
            try
            {
                var answer = e.Response != null ? new JavaScriptSerializer().DeserializeObject(Read(e.Response)) as IDictionary<string, object> : null;
                object error = null;
                if (answer != null && answer.TryGetValue("error", out error) && error is IDictionary<string, object>)
                    return new BeamApiException(new JavaScriptSerializer().ConvertToType<ErrorResponse>(answer), e);
                if (error is string)
                    message = ResponseHelper.GetErrorMessageOrDefault(new JavaScriptSerializer().ConvertToType<Response>(answer), message);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException || ex is InvalidCastException)
            {
            }
            return new ApiException(message, e);
        }

        private static string Read(WebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        #endregion
    }

    #region Errors

    public class ApiException : Exception
    {
        public ApiException(string message) : base(message) { }
        public ApiException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>A call the service refused with an error code, e.g. for an expired access token.</summary>
    public class BeamApiException : ApiException
    {
        public BeamApiException(ErrorResponse errorResponse, Exception innerException)
            : base(errorResponse.error.message, innerException)
        {
            ErrorResponse = errorResponse;
        }

        public ErrorResponse ErrorResponse { get; private set; }
    }

    public class ErrorResponse
    {
        public ErrorDetails error;
    }

    public class ErrorDetails
    {
        public ErrorCode? code;
        public string message;
        public string type;
    }

    public enum ErrorCode
    {
        InvalidToken,
        NotFound,
        AccessTokenExpired
    }

    #endregion

    /// <summary>One page of a list answer.</summary>
    public class ListObject<T>
    {
        public IList<T> list;
        public bool has_more;
        public int page;
    }
}
