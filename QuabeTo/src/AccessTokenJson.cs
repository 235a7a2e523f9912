/*
 * The token route's answer; username is filled in by the form after a sign-in.
 */
namespace QuabeTo
{
    public class AccessTokenJson
    {
        public string access_token;
        public string refresh_token;
        public int expires_in;
        public string username;
    }
}
