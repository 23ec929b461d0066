/*
 * Extends Dictionary to also accept a null key, which Dictionary rejects, by keeping that key's
 * value in a separate field with a flag. GetValue, SetValue and HasKey send null keys to that
 * field and all other keys to the dictionary. EntryCount counts the null entry, but AllKeys lists
 * the dictionary keys only.
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    public class PathCommandWeightMap<TKey, TValue> : Dictionary<TKey, TValue>
    {
        TValue nullValue;
        bool hasNullKey;

        public TValue GetValue(TKey key)
        {
            if (key == null)
            {
                return nullValue;
            }
            else if (ContainsKey(key))
            {
                return this[key];
            }
            else
            {
                // A missing key yields the default value instead of throwing.
                return default(TValue);
            }
        }

        public void SetValue(TKey key, TValue value)
        {
            if (key == null)
            {
                nullValue = value;
                hasNullKey = true;
            }
            else
            {
                this[key] = value;
            }
        }
        public bool HasKey(TKey key)
        {
            if (key == null)
            {
                return hasNullKey;
            }
            else
            {
                return ContainsKey(key);
            }
        }

        public void _clear()
        {
            this.Clear();
            hasNullKey = false;
        }

        public int EntryCount
        {
            get
            {
                // For example, two ordinary keys plus a null-key entry gives 2 + 1 = 3.
                return this.Count + (hasNullKey ? 1 : 0);
            }
        }

        public List<TKey> AllKeys
        {
            get
            {
                return this.Keys.ToList();
            }
        }
    }
}
