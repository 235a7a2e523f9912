/*
 * Typed keys for localized UI text, each wrapping a fixed string.
 */
namespace Wowza
{
    internal class StringKey : TypeSafeStringEnum
    {
        #region Fields
        public static readonly StringKey lblAuthorize = new StringKey("lblAuthorize");
        public static readonly StringKey lblClickAuthorize = new StringKey("lblClickAuthorize");
        public static readonly StringKey lblDeauthorize = new StringKey("lblDeauthorize");
        public static readonly StringKey msgAuthorizeRequired = new StringKey("msgAuthorizeRequired");
        public static readonly StringKey msgGeneralWebApiError = new StringKey("msgGeneralWebApiError");
        public static readonly StringKey msgWowzaKeysEmpty = new StringKey("msgWowzaKeysEmpty");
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
