/*
 * Narrows a data slice set to the rows whose source item matches at least one of the configured
 * keys under the given filter. A null filter or an empty key list returns the same slice set
 * unchanged. Otherwise a new slice set is built over the same data source with only the surviving
 * indexes.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataSlicesKeysFilter : IDataSlicesFilter
    {
        private List<string> _keys;
        private IFilter _keyFilter;

        public _DataSlicesKeysFilter(IFilter filter, List<string> keys)
        {
            _keyFilter = filter;
            _keys = keys;
        }

        public IDataSlices _filter(IDataSlices dataSlices)
        {
            if (_keyFilter == null)
                return dataSlices;

            if (_keys.Count == 0)
            {
                return dataSlices;
            }

            // The index list is copied before filtering, so the input slice set keeps its own
            // indexes.
            var indexes = dataSlices._indexes.slice().filter(a =>
            {
                var checkFilter = false;
                foreach (var item in _keys)
                {
                    // Each index is looked up in the data source, and the key loop stops at the
                    // first match.
                    if (_keyFilter.filter(dataSlices._dataSource._items.get(a), item))
                    {
                        checkFilter = true;
                        break;
                    }
                }
                return checkFilter;
            });
            return new _DataSlices(dataSlices._dataSource, indexes);
        }
    }
}
