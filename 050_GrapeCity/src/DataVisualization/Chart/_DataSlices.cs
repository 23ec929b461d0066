/*
 * Represents a subset of a data source's rows as a list of row indexes, without copying the rows
 * themselves. `_items` turns the indexes into rows by looking each one up in the source's
 * `_items`, while `forEach` and `list` break the slice into one-row slices that share the same
 * source.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;
using System.Text.Encodings.Web;
using GrapeCity.DataVisualization.Infrastructure;
using GrapeCity.DataVisualization.Chart.Graphic;
using GrapeCity.DataVisualization.Chart.Geometry;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Mapper;
using GrapeCity.DataVisualization.Chart.Components.BooleanHandlers;
using GrapeCity.DataVisualization.Chart.Extenders;
using GrapeCity.DataVisualization.Chart.Components;
using GrapeCity.DataVisualization.Chart.Components.ColorPalette;
using GrapeCity.DataVisualization.Chart.Settings;
using GrapeCity.DataVisualization.Chart.Helpers;


namespace GrapeCity.DataVisualization.Chart
{
    public class _DataSlices : IDataSlices, ICloneable<IDataSlices>, IIterable<IDataSlices>
    {
        public IDataSource _dataSource { get; private set; }

        public List<int> _indexes { get; private set; }

        /// <summary>
        /// The index list is stored by reference, so later changes to the caller's list also change
        /// this slice.
        /// </summary>
        public _DataSlices(IDataSource dataSource, List<int> indexes)
        {
            this._dataSource = dataSource;
            this._indexes = indexes;
        }

        public double _length
        {
            get
            {
                return this._indexes.Count;
            }
        }

        public List<object> _items
        {
            get
            {
                // Output order follows `_indexes`, so indexes [4, 1] yield row 4 and then row 1.
                return this._indexes.map((i) => this._getDataRow(i));
            }
        }



        public void forEach(IIterableCallBackType<IDataSlices> callbackfn)
        {
            this._indexes.forEach((i) =>
            {
                // Each callback gets a new single-index slice, so three indexes mean three calls.
                callbackfn(new _DataSlices(this._dataSource, new List<int> { i }));
            });
        }

        public List<IDataSlices> list()
        {
            var results = new List<IDataSlices>();
            this._indexes.forEach((i) => results.push(new _DataSlices(this._dataSource, new List<int>() { i })));
            return results;
        }



        public IDataSlices clone()
        {
            // The clone shares `_dataSource` but is given `_indexes.slice()` rather than this
            // instance's list.
            return new _DataSlices(this._dataSource, this._indexes.slice());
        }



        private object _getDataRow(int rowIndex)
        {
            // The lookup goes through `ArrayExtension.@get` on the source's `_items`, using the
            // stored index as the position.
            return ArrayExtension.@get(this._dataSource._items, rowIndex);
        }
    }
}
