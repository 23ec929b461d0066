/*
 * Holds a list of items plus an index list that picks and orders them, and hands out index ranges
 * as slices. The constructor stores the items and schema and then sets the indexes, building one
 * per item when none are given. _length counts indexes rather than items. _slice wraps a range of
 * those indexes in a _DataSlices that refers back to this source.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _DataSource : IDataSource, IEquatable<IDataSource>
    {
        public List<object> _items { get; private set; }

        public List<int> __indexes { get; set; }

        public _DataSource(List<object> items, List<int> indexes, IDataSchema schema)
        {
            _items = items;
            _schema = schema;
            // This must run after _items is set, because a null index list is built from _items.
            _reIndexes(indexes);
        }

        public IDataSource _dataSource
        {
            get
            {
                return (this);
            }
        }

        public double _length
        {
            get
            {
                return __indexes.Count;
            }
        }

        public List<int> _indexes
        {
            get
            {
                return ArrayExtension.slice(__indexes);
            }
        }

        public void _reIndexes(List<int> indexes)
        {
            if (indexes == null)
            {
                __indexes = ArrayExtension.map(_items, (a, b) => b);
            }
            else
            {
                __indexes = indexes;
            }
        }

        public IDataSlices _slice(int? start = null, int? end = null)
        {
            // Both bounds non-negative gives a range. A valid start alone gives the tail from
            // start. For example, start=2 and end=-1 takes the second branch. A missing or
            // negative start gives all indexes.
            if (start != null && end != null && start >= 0 && end >= 0)
            {
                return new _DataSlices(this, ArrayExtension.slice(__indexes, start.Value, end.Value));
            }
            else if (start != null && start >= 0)
            {
                return new _DataSlices(this, ArrayExtension.slice(__indexes, start.Value));
            }
            else
            {
                return new _DataSlices(this, ArrayExtension.slice(__indexes));
            }
        }

        public IDataSchema _schema { get; private set; }

        public bool equalsWith(IDataSource other)
        {
            // Equality is by reference, so two sources over the same items are not equal.
            return this == other;
        }
    }
}
