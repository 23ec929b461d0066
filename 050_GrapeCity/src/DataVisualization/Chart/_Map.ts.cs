/*
 * Extends a dictionary so a null key can hold a value too, kept in two fields beside the base
 * storage. The underscore methods send null keys to those fields and other keys to the dictionary;
 * _size and _clear cover both.
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    public class _Map<TKey, TValue> : Dictionary<TKey, TValue>
    {
        private TValue _defaultValue = default!;
        private bool _hasDefaultValue;

        public TValue _get(TKey key)
        {
            if (key == null)
            {
                return _defaultValue;
            }
            else if (this.ContainsKey(key))
            {
                return this[key];
            }
            else
            {
                // A missing key yields default(TValue) instead of the exception the indexer would
                // throw.
                return default(TValue)!;
            }
        }

        public void _set(TKey key, TValue value)
        {
            if (key == null)
            {
                _defaultValue = value;
                _hasDefaultValue = true;
            }
            else
            {
                this[key] = value;
            }
        }

        public bool _has(TKey key)
        {
            if (key == null)
            {
                return _hasDefaultValue;
            }
            else
            {
                return this.ContainsKey(key);
            }
        }

        public void _clear()
        {
            this.Clear();
            _hasDefaultValue = false;
        }

        public int _size => this.Count + ((_hasDefaultValue) ? 1 : 0);

        public List<TKey> _keys
        {
            get
            {
                // Copies only the dictionary keys, so a null-key entry counted in _size never
                // appears here.
                return this.Keys.ToList();
            }
        }
    }
}
