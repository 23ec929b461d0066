/*
 * Extension lookups on Dictionary: get returns the value type's default for a missing key instead
 * of throwing, and set adds or overwrites.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.TypeScript
{
    public static class DictionaryExtension
    {
        public static TValue get<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key)
        {
            if (dic.ContainsKey(key))
            {
                return dic[key];
            }
            // A missing key and a stored default value look the same to callers.
            return default(TValue);
        }

        public static void set<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key, TValue value)
        {
            dic[key] = value;
        }
    }
}
