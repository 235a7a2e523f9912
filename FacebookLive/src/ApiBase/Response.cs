/*
 * The base of the API server's JSON replies: a reply that carries an error object did not succeed.
 */
namespace FacebookLive.ApiBase
{
    /// <summary>
    /// A response from API server
    /// </summary>
    public interface IResponse
    {
        bool IsSuccessful { get; }
    }

    public class Response : IResponse
    {
        #region Fields
        public ResponseError error;
        #endregion

        #region Properties
        public bool IsSuccessful
        {
            get { return error == null; }
        }
        #endregion
    }

    /// <summary>
    /// The error object of a failed reply, e.g. {"error":{"message":"...","type":"OAuthException","code":190}}.
    /// </summary>
    public class ResponseError
    {
        public string message;
        public string type;
        public int code;
    }

    public static class ResponseHelper
    {
        /// <summary>
        /// The reply's error message; defaultMessage when there is no reply, no error or no message.
        /// </summary>
        public static string GetErrorMessageOrDefault(Response response, string defaultMessage)
        {
            return response != null && response.error != null && !string.IsNullOrEmpty(response.error.message) ? response.error.message : defaultMessage;
        }
    }
}
