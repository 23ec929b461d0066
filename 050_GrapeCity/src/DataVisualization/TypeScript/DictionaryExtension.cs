/*
 * Adds JavaScript-style get and set to Dictionary: get returns the type's default for a missing
 * key instead of throwing, and set adds or overwrites.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.TypeScript
{
    public static class DictionaryExtension
    {
        public static TValue get<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key)
        {
            return dic.ContainsKey(key) ? dic[key] : default;
        }
        public static void set<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key, TValue value)
        {
            dic[key] = value;
        }
    }
}
