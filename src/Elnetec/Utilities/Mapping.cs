/*
 * Key-value pairs held in arrays, with lookups done by linear scan. The concrete subclasses close
 * the generic type and carry [Serializable]; arrays of them still match the extension methods
 * through array covariance, e.g. a StringStringMapping[] passed as BaseMapping<string, string>[].
 */
using System;
using System.Linq;
using UnityEngine;

namespace Elnetec.Utilities
{
    public class BaseMapping<T1, T2>
    {
        public T1 Key;
        public T2 Value;
    }

    [Serializable]
    public class GameObjectFloatMapping : BaseMapping<GameObject, float> { }

    [Serializable]
    public class StringGameObjectMapping : BaseMapping<string, GameObject> { }

    [Serializable]
    public class StringStringMapping : BaseMapping<string, string> { }

    public static class MappingExtensions
    {
        /// <summary>
        /// Chosen over the generic overload for string keys because it is more specific, so string
        /// lookups ignore case and surrounding spaces; with no match it returns the first entry's
        /// value, and an empty array throws.
        /// </summary>
        public static T ValueForKey<T>(this BaseMapping<string, T>[] mappings, string variant)
        {
            foreach (var mapping in mappings)
            {
                if (mapping.Key.RoughlyEquals(variant))
                {
                    return mapping.Value;
                }
            }

            return mappings[0].Value;
        }

        public static T[] ValuesForKey<T>(this BaseMapping<string, T>[] variants, string key)
        {
            return variants.Where(m => m.Key.RoughlyEquals(key)).Select(m => m.Value).ToArray();
        }

        public static T2 ValueForKey<T1, T2>(this BaseMapping<T1, T2>[] mappings, T1 key)
        {
            foreach (var mapping in mappings)
            {
                if (mapping.Key.Equals(key))
                {
                    return mapping.Value;
                }
            }

            return mappings[0].Value;
        }

        public static T2[] ValuesForKey<T1, T2>(this BaseMapping<T1, T2>[] mappings, T1 key)
        {
            return mappings.Where(m => m.Key.Equals(key)).Select(m => m.Value).ToArray();
        }
    }
}
