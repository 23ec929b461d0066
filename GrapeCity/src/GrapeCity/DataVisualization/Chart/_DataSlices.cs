/*
 * Represents a selection of a data source's items as a list of positions into its _items, without
 * copying the items. _items resolves each position through ArrayExtension.get on every read, so it
 * reflects the source at that time. clone passes the index list through slice before wrapping it
 * with the same source.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataSlices : IDataSlices, ICloneable<IDataSlices>, IIterable<IDataSlices>
    {
        public IDataSource _dataSource { get; private set; }
        public List<int> _indexes { get; private set; }

        public _DataSlices(IDataSource dataSource, List<int> indexes)
        {
            this._dataSource = dataSource;
            this._indexes = indexes;
        }

        public double _length => this._indexes.Count;

        public List<object> _items => _indexes.map(this._item);

        object _item(int arg1)
        {
            return ArrayExtension.get(this._dataSource._items, arg1);
        }

        public void forEach(IIterableCallBackType<IDataSlices> callbackfn)
        {
            // Each position becomes its own one-item slice that shares this data source; list
            // builds the same slices up front.
            this._indexes.forEach((int arg1) => callbackfn(new _DataSlices(_dataSource, new List<int>() { arg1 })));
        }

        public List<IDataSlices> list()
        {
            List<IDataSlices> list = new List<IDataSlices>();
            _indexes.forEach((int arg1) => list.push(new _DataSlices(_dataSource, new List<int>() { arg1 })));
            return list;
        }

        public IDataSlices clone()
        {
            return new _DataSlices(_dataSource, _indexes.slice());
        }
    }
}
