/*
 * Typed keys for the localized UI text of the Ustream form, its authorization and its setup wizard.
 */
namespace UStreamAddIn
{
    internal class StringKey : TypeSafeStringEnum
    {
        #region Fields
        public static readonly StringKey lblAuthorize = new StringKey("lblAuthorize");
        public static readonly StringKey lblDeauthorize = new StringKey("lblDeauthorize");
        public static readonly StringKey lblClickAuthorize = new StringKey("lblClickAuthorize");
        public static readonly StringKey lblAutoIngestName = new StringKey("lblAutoIngestName");
        public static readonly StringKey msgAuthorizationRequired = new StringKey("msgAuthorizationRequired");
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
