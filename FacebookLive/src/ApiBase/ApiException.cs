/*
 * A failed web API call: the site's error message, or the transport failure (a WebException) as
 * the inner exception.
 */
using System;

namespace FacebookLive.ApiBase
{
    public class ApiException : Exception
    {
        #region Constructor
        public ApiException(string message) : base(message)
        {
        }

        public ApiException(string message, Exception innerException) : base(message, innerException)
        {
        }
        #endregion
    }
}
