/*
 * Narrows a _DataSlices view to the item indexes that pass an IFilter for at least one of a list
 * of keys, returning a new view over the same data source. With no filter or no keys, the input
 * view itself is returned unchanged.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ItemsDataSlicesFilter
    {
        private List<string> keys;
        private IFilter filter;
        public _ItemsDataSlicesFilter(IFilter filter, List<string> keys)
        {
            this.filter = filter;
            this.keys = keys;
        }

        public _DataSlices _filter(_DataSlices dataSlices)
        {
            if (this.filter == null)
            {
                return dataSlices;
            }
            if (this.keys.Count == 0)
            {
                return dataSlices;
            }
            // Works on a copy of the index list. An index stays if filter.filter returns true for
            // any key, checking keys in order and stopping at the first match.
            var indexes = dataSlices._indexes.slice().filter((index) =>
            {
                var matched = false;
                foreach (var key in this.keys)
                {
                    matched = this.filter.filter(dataSlices._dataSource._items.get(index), key);
                    if (matched)
                    {
                        break;
                    }
                }
                return matched;
            });
            return new _DataSlices(dataSlices._dataSource, indexes);
        }
    }
}
