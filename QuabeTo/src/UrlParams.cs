/*
 * Parameter names used in requests to the site's API.
 */
namespace QuabeTo
{
    static class UrlParams
    {
        public const string ResponseType = "response_type";
        public const string RedirectUri = "redirect_uri";
        public const string OauthToken = "oauth_token";
        public const string Username = "username";
        public const string Password = "password";
        public const string ClientID = "client_id";
        public const string ClientSecret = "client_secret";
        public const string Scope = "scope";
        public const string RefreshToken = "refresh_token";
        /// <summary>
        /// Format string where {0} takes the token and {1} the channel id, for example
        /// oauth_token=abc&amp;channel_id=42.
        /// </summary>
        public const string TokenAndChannelId = "oauth_token={0}&channel_id={1}";
    }
}
