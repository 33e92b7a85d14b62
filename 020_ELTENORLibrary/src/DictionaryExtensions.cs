using System.Collections.Generic;

namespace ELTENOR.Library
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Value stored under key, or def when the key is missing (or null).
        /// </summary>
        public static TValue FindValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue def = default(TValue))
        {
            if (key == null)
                return def;
            return dictionary.TryGetValue(key, out TValue value) ? value : def;
        }

        /// <summary>
        /// Add the value only if the key is not present yet; true when it was added.
        /// </summary>
        public static bool TryInsert<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (dictionary.ContainsKey(key))
                return false;
            dictionary.Add(key, value);
            return true;
        }
    }
}
