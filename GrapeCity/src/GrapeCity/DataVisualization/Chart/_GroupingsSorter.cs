/*
 * Adapts the untyped sorter interface to typed groupings. Array input is read as a list of
 * groupings and passed to the subclass sort, while any other value is returned as is.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _GroupingsSorter<TKey, TGrouping> : ISorter
        where TGrouping : IGrouping<TKey>
    {
        protected abstract List<TGrouping> _sortGroupings(List<TGrouping> groups);

        public object _sort(object obj)
        {
            if (Array.isArray(obj))
            {
                var groups = obj.asArray<TGrouping>();
                return _sortGroupings(groups);
            }
            else
                return obj;
        }
    }
}
