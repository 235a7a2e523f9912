/*
 * Holds the response_type value that asks for a token.
 */
namespace QuabeTo
{
    public static class ResponseTypes
    {
        public const string Token = "token";
    }
}
