/*
 * Reorders the indexes of a _DataSlices view by comparing the items they point to on one data
 * field with _DataObjectComparer's default comparer, then returns a new view over the same data
 * source. The field comes from the sort definition when it is a field sort, and otherwise from the
 * separate field definition. Direction is applied afterwards by reversal.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ItemsDataSlicesSorter
    {
        private ISortDefinition sortDefinition;
        private IDataFieldDefinition dataFieldDefinition;
        public _ItemsDataSlicesSorter(ISortDefinition sortDefinion, IDataFieldDefinition dataFieldDefinition)
        {
            this.sortDefinition = sortDefinion;
            this.dataFieldDefinition = dataFieldDefinition;
        }

        public _DataSlices _sort(_DataSlices dataSlices)
        {
            if (this.sortDefinition == null)
            {
                return dataSlices;
            }

            var indexes = dataSlices._indexes.slice();

            if (this.sortDefinition is IFieldSortDefinition)
            {
                var fieldSortDefinition = this.sortDefinition as IFieldSortDefinition;
                indexes.sort((left, right) =>
                {
                    return _DataObjectComparer._defaultComparer._compare(dataSlices._dataSource._items.get(left), dataSlices._dataSource._items.get(right), fieldSortDefinition._dataField);
                });
            }
            else if (this.dataFieldDefinition != null)
            {
                indexes.sort((left, right) =>
                {
                    return _DataObjectComparer._defaultComparer._compare(dataSlices._dataSource._items.get(left), dataSlices._dataSource._items.get(right), this.dataFieldDefinition._dataField);
                });
            }

            // Descending order comes from reversing the finished list. Items that compare equal
            // therefore also end up in reverse order, and when neither branch above sorted, the
            // unsorted copy is simply reversed.
            if (sortDefinition._isAscending == false)
            {
                indexes.reverse();
            }

            return new _DataSlices(dataSlices._dataSource, indexes);
        }
    }
}
