/*
 * Narrows a _DataSlices to the indexes whose item passes the wrapped IFilter for at least one of
 * the stored keys, and returns a new _DataSlices over the same data source.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    //meta_transform::_ItemsDataSlicesFilter
    public class _ItemsDataSlicesFilter
    {
        List<string> _keys;
        IFilter _itemFilter;

        public _ItemsDataSlicesFilter(IFilter filter, List<string> keys)
        {
            _itemFilter = filter;
            _keys = keys;
        }

        public _DataSlices _filter(_DataSlices dataSlices)
        {
            // With no filter or no keys, the incoming instance itself is returned rather than a
            // new one.
            if (_itemFilter == null)
                return dataSlices;
            if (_keys.Count == 0)
                return dataSlices;
            List<int> indexes = dataSlices._indexes.slice().filter(a =>
              {
                  string f = default(string);
                  bool result = false;
                  foreach (var k in _keys)
                  {
                      f = k;
                      // The || short-circuits, so once one key matches, the filter is not called
                      // for the remaining keys of that item.
                      result = result || _itemFilter.filter(dataSlices._dataSource._items.get(a), f);
                  }
                  return result;
              });
            return new _DataSlices(dataSlices._dataSource, indexes);
        }
    }
}
