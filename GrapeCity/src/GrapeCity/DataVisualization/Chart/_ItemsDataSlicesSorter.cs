/*
 * Reorders the index list of a _DataSlices by comparing the items those indexes point to with the
 * shared default data-object comparer, then returns a new _DataSlices over the same source with
 * the reordered indexes.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    //meta_transform::_ItemsDataSlicesSorter
    public class _ItemsDataSlicesSorter
    {
        ISortDefinition _sortDefinion;
        IDataFieldDefinition _dataFieldDefinition;

        public _ItemsDataSlicesSorter(ISortDefinition sortDefinion, IDataFieldDefinition dataFieldDefinition)
        {
            _sortDefinion = sortDefinion;
            _dataFieldDefinition = dataFieldDefinition;
        }

        public _DataSlices _sort(_DataSlices dataSlices)
        {
            // A null sort definition returns the incoming instance unchanged.
            if (_sortDefinion == null)
                return dataSlices;
            List<int> indexes = dataSlices._indexes.slice();
            // A field sort definition supplies its own field, and otherwise the separate data
            // field definition is used; if neither applies, the indexes keep their order but can
            // still be reversed below.
            IFieldSortDefinition isfsd = _sortDefinion as IFieldSortDefinition;
            if (isfsd != null)
            {
                indexes.sort((a, b) =>
                {
                    return _DataObjectComparer._defaultComparer._compare(dataSlices._dataSource._items.get(a), dataSlices._dataSource._items.get(b), isfsd._dataField);
                });
            }
            else if (_dataFieldDefinition != null)
            {
                indexes.sort((a, b) =>
                {
                    return _DataObjectComparer._defaultComparer._compare(dataSlices._dataSource._items.get(a), dataSlices._dataSource._items.get(b), _dataFieldDefinition._dataField);
                });
            }
            // Descending order comes from reversing the ascending result, e.g. indexes sorted to
            // [2,0,1] become [1,0,2].
            if (!_sortDefinion._isAscending)
                indexes.reverse();
            return new _DataSlices(dataSlices._dataSource, indexes);
        }
    }
}
