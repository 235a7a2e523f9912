/*
 * Holds values keyed by ConfigKey. Reads are limited to a fixed list of allowed keys, and allowed
 * keys that were never set read as the type's default.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Runtime
{
    internal sealed class KeyedValues<TValue>
    {
        public readonly ConfigKey[] Keys;

        private IDictionary<ConfigKey, TValue> store;

        public KeyedValues(ConfigKey[] keys)
        {
            this.Keys = keys;
        }

        /// <summary>
        /// Get checks the allowed list with ConfigKey.Equals and otherwise throws
        /// NotSupportedException carrying the key text. Set does no such check.
        /// </summary>
        public TValue this[ConfigKey key]
        {
            get
            {
                if (this.Keys.Contains(key))
                {
                    return DictionaryExtensions.GetOrDefault<ConfigKey, TValue>(Store, key, default(TValue));
                }

                throw new NotSupportedException(ConfigKey.KeyName(key));
            }
            set
            {
                Store[key] = value;
            }
        }

        private IDictionary<ConfigKey, TValue> Store
        {
            get
            {
                if (store == null)
                {
                    store = new Dictionary<ConfigKey, TValue>();
                }

                return store;
            }
        }
    }
}
