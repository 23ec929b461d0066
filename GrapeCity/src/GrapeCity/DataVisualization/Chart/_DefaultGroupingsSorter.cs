/*
 * Sorts groupings with the group comparison for the configured sort definition, and reverses the
 * result for descending order. The list is sorted in place and the same list is returned. A null
 * definition leaves the order as it is.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultGroupingsSorter<TKey, TGrouping> : _GroupingsSorter<TKey, TGrouping>
        where TKey : DataValueType
        where TGrouping : IGrouping<TKey>
    {
        private readonly ISortDefinition sortDefinition;

        public _DefaultGroupingsSorter(ISortDefinition sortDefinition)
        {
            this.sortDefinition = sortDefinition;
        }

        protected override List<TGrouping> _sortGroupings(List<TGrouping> groups)
        {
            if (sortDefinition == null)
                return groups;

            groups.sort((a, b) => {
                return _SortGroups._compareGroup<TKey, TGrouping>(a, b, sortDefinition);
            });

            // The comparison sorts ascending, so descending order comes from reversing the fully
            // sorted list afterwards.
            if (!sortDefinition._isAscending)
                groups.reverse();

            return groups;
        }
    }
}
