/*
 * Defines configuration keys whose identity is their text alone, so keys created separately with
 * the same text match in lists and work as dictionary keys.
 */
using System;

namespace App.Runtime
{
    internal sealed class ConfigKey : NamedText
    {
        public static readonly ConfigKey SaveCopy = ConfigKey.Create(StringTable.GetString(2023));

        public static readonly ConfigKey SaveOnly = ConfigKey.Create(StringTable.GetString(2034));

        public static readonly ConfigKey LocalesPath = ConfigKey.Create(StringTable.GetString(2049));

        public static readonly ConfigKey CefArgument = ConfigKey.Create(StringTable.GetString(2054));

        public ConfigKey(String name) : base(name) { }

        public static ConfigKey Create(String name)
        {
            return new ConfigKey(name);
        }

        public static String KeyName(ConfigKey key)
        {
            return key.text;
        }

        /// <summary>
        /// Another ConfigKey is equal only when both texts match ordinally, which is
        /// case-sensitive. For any other object, the base comparison decides.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            var equals = base.Equals(obj);
            var other = obj as ConfigKey;
            if (other != null)
            {
                return String.Equals(ConfigKey.KeyName(this), ConfigKey.KeyName(other), StringComparison.Ordinal);
            }

            return equals;
        }

        /// <summary>
        /// Hashes the type name plus the text, so keys that Equals calls equal also hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return (GetType() + ConfigKey.KeyName(this)).GetHashCode();
        }
    }
}
