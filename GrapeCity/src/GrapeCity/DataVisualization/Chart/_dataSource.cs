/*
 * Holds a list of items, a list of positions into those items and a schema, so the same items can
 * be viewed in a chosen order or subset. The position list drives the rest: _length counts it,
 * _indexes returns it through slice(), and _slice wraps part of it in a _DataSlices that points
 * back to this source.
 */
using System;
using System.Collections.Generic;

using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataSource : IDataSource
    {
        List<object> itemsValue;
        public List<object> _items
        {
            get
            {
                return itemsValue;
            }
            private set
            {
                itemsValue = value;
            }
        }

        List<int> indexesValue;
        public List<int> __indexes
        {
            get
            {
                return indexesValue;
            }
            set
            {
                indexesValue = value;
            }
        }

        /// <summary>
        /// _items must be assigned before _reIndexes runs, because a null indexes argument is
        /// turned into positions by mapping over _items.
        /// </summary>
        public _DataSource(List<object> items, List<int> indexes, IDataSchema schema)
        {
            _items = items;
            _schema = schema;
            _reIndexes(indexes);
        }

        public IDataSource _dataSource => this;

        public double _length => __indexes.Count;

        public List<Int32> _indexes => __indexes.slice();

        /// <summary>
        /// A null list gives one position per item, in item order; for example, three items give
        /// [0, 1, 2]. A non-null list is stored as given.
        /// </summary>
        public void _reIndexes(List<Int32> indexes)
        {
            if (indexes == null)
            {
                __indexes = _items.map((item, index) => index);
            }
            else
            {
                __indexes = indexes;
            }
        }

        /// <summary>
        /// end is used only when start is also non-null and non-negative. A missing or negative
        /// start gives a slice over every index, whatever end is.
        /// </summary>
        public IDataSlices _slice(int? start = null, int? end = null)
        {
            if (start != null && start >= 0 && end != null && end >= 0)
            {
                return new _DataSlices(this, __indexes.slice<int>(start.Value, end.Value));
            }
            else if (start != null && start >= 0)
            {
                return new _DataSlices(this, __indexes.slice<int>(start.Value));
            }
            else
            {
                return new _DataSlices(this, __indexes.slice<int>());
            }
        }

        IDataSchema schemaValue;
        public IDataSchema _schema
        {
            get
            {
                return schemaValue;
            }
            private set
            {
                schemaValue = value;
            }
        }

        /// <summary>
        /// Compares by reference, so two sources holding the same items are still not equal.
        /// </summary>
        public Boolean equalsWith(IDataSource other)
        {
            return this == other;
        }
    }
}
