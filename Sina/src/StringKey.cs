/*
 * Typed keys for localized UI text, each wrapping a fixed string.
 */
namespace Sina
{
    internal class StringKey : TypeSafeStringEnum
    {
        #region Fields
        public static readonly StringKey lblAuthorize = new StringKey("lblAuthorize");
        public static readonly StringKey lblDeauthorize = new StringKey("lblDeauthorize");
        public static readonly StringKey lblClickAuthorize = new StringKey("lblClickAuthorize");
        public static readonly StringKey lblSignUpLink = new StringKey("lblSignUpLink");
        public static readonly StringKey lblChannelPageLink = new StringKey("lblChannelPageLink");
        public static readonly StringKey lblAuthorizeCode = new StringKey("lblAuthorizeCode");
        public static readonly StringKey msgAuthorizationRequired = new StringKey("msgAuthorizationRequired");
        public static readonly StringKey msgUnknownGame = new StringKey("msgUnknownGame");
        /// <summary>The host's own text.</summary>
        public static readonly StringKey msgGeneralWebApiError = new StringKey("msgGeneralWebApiError");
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
