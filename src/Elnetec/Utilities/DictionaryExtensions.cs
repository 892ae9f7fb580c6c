/*
 * Convenience lookups on dictionaries that return a fallback or null instead of throwing on a
 * missing key, plus a one-line dump of the contents.
 */
using System.Collections.Generic;
using System.Linq;

namespace Elnetec.Utilities
{
    public static class DictionaryExtensions
    {
        public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// For value types, a missing key returns null, which a caller can tell apart from a stored
        /// default such as 0.
        /// </summary>
        public static TValue? GetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) where TValue : struct
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : (TValue?)null;
        }

        public static string ToDebugString<TKey, TValue>(this Dictionary<TKey, TValue> dictionary)
        {
            // Entries appear in the dictionary's enumeration order, formatted like "{a: 1, b: 2}".
            // An empty dictionary gives "{}".
            return "{" + string.Join(", ", dictionary.Keys.Select(k => k + ": " + dictionary[k]).ToArray()) + "}";
        }
    }
}
