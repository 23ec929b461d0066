/*
 * Returns a reordered copy of a data slice's row indexes. The sort key is the sort definition's
 * own field when it is a field sort, and otherwise the data field definition's field. Each index
 * is resolved against the shared data source's items before comparing. A descending sort reverses
 * the finished order.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataSlicesSorter : IDataSlicesSorter
    {
        private ISortDefinition _sortDefinion;

        private IDataFieldDefinition _dataFieldDefinition;

        public _DataSlicesSorter(ISortDefinition sortDefinion, IDataFieldDefinition dataFieldDefinition)
        {
            this._sortDefinion = sortDefinion;
            this._dataFieldDefinition = dataFieldDefinition;
        }

        /// <summary>
        /// With no sort definition, the same instance is returned unchanged. For items 30, 10, 20
        /// at indexes 0, 1, 2, ascending gives 1, 2, 0 and descending gives 0, 2, 1.
        /// </summary>
        public IDataSlices _sort(IDataSlices dataSlices)
        {
            if (this._sortDefinion == null)
            {
                return dataSlices;
            }

            List<int> indexes;

            if (this._sortDefinion is IFieldSortDefinition)
            {
                // Sorting works on a copy, so the input slices keep their order.
                indexes = dataSlices._indexes.slice();

                indexes.sort((a, b) => _DataObjectComparer._defaultComparer._compare(dataSlices._dataSource._items[a], dataSlices._dataSource._items[b], (this._sortDefinion as IFieldSortDefinition)._dataField));
            }
            else if(this._dataFieldDefinition != null)
            {
                indexes = dataSlices._indexes.slice();

                indexes.sort((a, b) => _DataObjectComparer._defaultComparer._compare(dataSlices._dataSource._items[a], dataSlices._dataSource._items[b], this._dataFieldDefinition._dataField));
            }
            else
            {
                // With no field to compare, the original order is kept; a descending definition
                // still reverses it.
                indexes = dataSlices._indexes.slice();
            }

            if (!this._sortDefinion._isAscending)
            {
                indexes.reverse();
            }

            // The result shares the input's data source.
            return new _DataSlices(dataSlices._dataSource, indexes);
        }
    }
}
