/*
 * Orders the item indexes of an IDataSlices by a field value, then reverses them for a descending
 * sort. The field comes from a field sort definition when there is one, otherwise from the data
 * field definition; with neither, the order is left as it is. Without a sort definition the input
 * slices are returned as they are, otherwise a new _DataSlices over the same data source.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {

    public class _DataSlicesSorter : IDataSlicesSorter {
        private ISortDefinition _sortDefinion;
        private IDataFieldDefinition _dataFieldDefinition;

        public _DataSlicesSorter(ISortDefinition sortDefinion, IDataFieldDefinition dataFieldDefinition) {
            _sortDefinion = sortDefinion;
            _dataFieldDefinition = dataFieldDefinition;
        }

        public IDataSlices _sort(IDataSlices dataSlices) {
            if (_sortDefinion == null) {
                return dataSlices;
            }
            // The sorted list is a separate one from the input's, which goes on into the new
            // slices.
            List<int> indexes = ArrayExtension.slice(dataSlices._indexes);
            IFieldSortDefinition fieldSort = _sortDefinion as IFieldSortDefinition;
            if (fieldSort != null) {
                // Comparisons look up the items behind each index, so values [30,10,20] at indexes
                // [0,1,2] sort to [1,2,0].
                ArrayExtension.sort(indexes, (a, b) => _DataObjectComparer._defaultComparer._compare(
                    ArrayExtension.@get(dataSlices._dataSource._items, a),
                    ArrayExtension.@get(dataSlices._dataSource._items, b),
                    fieldSort._dataField));
            }
            else if (_dataFieldDefinition != null) {
                ArrayExtension.sort(indexes, (a, b) => _DataObjectComparer._defaultComparer._compare(
                    ArrayExtension.@get(dataSlices._dataSource._items, a),
                    ArrayExtension.@get(dataSlices._dataSource._items, b),
                    _dataFieldDefinition._dataField));
            }
            // Descending order comes from reversing the ascending result, so the example above
            // becomes [0,2,1].
            if (!_sortDefinion._isAscending) {
                ArrayExtension.reverse(indexes);
            }
            return new _DataSlices(dataSlices._dataSource, indexes);
        }
    }
}
