/*
 * Represents one row of Variant values whose columns can be reached by position or by name through
 * a shared name-to-position map. The Index value is separate from the data, so the internal
 * constructor can give the same map and values a new index without copying them. Unknown names
 * read as Variant.Null rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Data.DataEngine.Functions2;

namespace GrapeCity.Enterprise.Data.DataEngine
{

    public sealed class Record : IEnumerable<KeyValuePair<string, Variant>>
    {
        /// <summary>
        /// A shared row with no fields and index 0.
        /// </summary>
        public static readonly Record Empty = new Record(0, EmptyDictionaries.Empty<string, int>(), new Variant[0]);
        public readonly int Index;

        private readonly IDictionary<string, int> _fieldNames;
        private readonly IList<Variant> _data;

        public Record(int index, IDictionary<string, int> fieldNames, IList<Variant> data)
        {
            if (fieldNames == null) { throw new ArgumentNullException(nameof(fieldNames)); }
            if (data == null) { throw new ArgumentNullException(nameof(data)); }
            Index = index;
            _fieldNames = fieldNames;
            _data = data;
        }

        /// <summary>
        /// Reuses the source row's map and value list by reference; only Index differs.
        /// </summary>
        internal Record(int index, Record source)
        {
            Index = index;
            _fieldNames = source._fieldNames;
            _data = source._data;
        }

        public int Count => _data.Count;

        public Variant this[int index] => _data[index];

        /// <summary>
        /// A name missing from the map yields Variant.Null, so a missing field and a null value
        /// look the same here; TryGetValue tells them apart.
        /// </summary>
        public Variant this[string name]
        {
            get
            {
                if (!_fieldNames.TryGetValue(name, out var idx)) { return Variant.Null; }
                return _data[idx];
            }
        }

        internal bool TryGetValue(string name, out Variant value)
        {
            if (_fieldNames.TryGetValue(name, out var idx))
            {
                value = _data[idx];
                return true;
            }
            else
            {
                value = Variant.Null;
                return false;
            }
        }

        internal IDictionary<string, int> FieldNameIndex => _fieldNames;

        /// <summary>
        /// For each position, the map is scanned for the name pointing to it, so enumeration costs
        /// map size times field count; a position no name points to is paired with a null key.
        /// </summary>
        IEnumerator<KeyValuePair<string, Variant>> IEnumerable<KeyValuePair<string, Variant>>.GetEnumerator()
        {
            for (var i = 0; i < _data.Count; ++i)
            {
                var keyValue = _fieldNames.FirstOrDefault(t => t.Value == i);
                yield return new KeyValuePair<string, Variant>(keyValue.Key, _data[i]);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<string, Variant>>)this).GetEnumerator();
        }
    }
}
