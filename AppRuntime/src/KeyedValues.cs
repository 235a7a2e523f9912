using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Runtime
{
    internal sealed class KeyedValues<T0>
    {
        public readonly ConfigKey[] Keys;

        private IDictionary<ConfigKey, T0> store;

        public KeyedValues(ConfigKey[] keys)
        {
            this.Keys = keys;
        }

        [System.Runtime.CompilerServices.IndexerName("I")]
        public T0 this[ConfigKey key]
        {
            get
            {
                if (this.Keys.Contains(key))
                {
                    return DictionaryExtensions.GetOrDefault<ConfigKey, T0>(Store, key, default(T0));
                }

                throw new NotSupportedException(ConfigKey.KeyName(key));
            }
            set
            {
                Store[key] = value;
            }
        }

        private IDictionary<ConfigKey, T0> Store
        {
            get
            {
                IDictionary<ConfigKey, T0> y;
                if ((y = store) == null)
                {
                    y = store = new Dictionary<ConfigKey, T0>();
                }

                return y;
            }
        }
    }
}
