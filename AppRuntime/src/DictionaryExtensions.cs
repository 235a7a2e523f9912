/*
 * Adds a lookup that returns the stored value, or defaultValue (the type's default unless given)
 * when the key is absent, without throwing.
 */
namespace App.Runtime
{
    using System.Collections.Generic;

    public static class DictionaryExtensions
    {
        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
        {
            TValue result;
            if (!dictionary.TryGetValue(key, out result))
            {
                result = defaultValue;
            }
            return result;
        }
    }
}
