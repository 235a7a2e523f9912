/*
 * Typed keys for localized UI text, each wrapping a fixed string, plus a helper that maps an API
 * response to the message key for its failure.
 */
using Fenvolor.ApiBase;

namespace Fenvolor
{
	internal class StringKey : TypeSafeStringEnum
	{
		#region Fields
		public static readonly StringKey lblChannelPageLink = new StringKey("lblChannelPageLink");
		public static readonly StringKey msgAPIError = new StringKey("msgAPIError");
		public static readonly StringKey msgInvalidPasswordError = new StringKey("msgInvalidPasswordError");
		public static readonly StringKey msgOtherAuthenticationError = new StringKey("msgOtherAuthenticationError");
		public static readonly StringKey msgPasswordEmpty = new StringKey("msgPasswordEmpty");
		public static readonly StringKey msgUnregisteredError = new StringKey("msgUnregisteredError");
		public static readonly StringKey msgUsernameEmpty = new StringKey("msgUsernameEmpty");
		#endregion

		#region Methods
		/// <summary>
		/// Returns null for a successful response, msgAPIError when there is no response at all,
		/// and msgOtherAuthenticationError for any other failed response.
		/// </summary>
		public static StringKey GetErrorKey(Response response)
		{
            StringKey errorKey = null;
			if (ResponseHelper.IsNullOrUnsuccessful(response))
			{
				errorKey = response == null ? msgAPIError : msgOtherAuthenticationError;
			}
			return errorKey;
		}

	    #endregion

		/// <summary>
		/// Private, so the static fields are the only instances.
		/// </summary>
		private StringKey(string key)
			: base(key)
		{
		}
	}
}
