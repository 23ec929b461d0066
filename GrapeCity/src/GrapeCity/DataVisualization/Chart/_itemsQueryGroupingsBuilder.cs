/*
 * Builds a tree of query groupings from data slices, one tree level per group-by option.
 * _buildGroupings takes the first option and passes it to _buildOptionGroupings. That method
 * filters the slices, buckets them by a key aggregated from the grouping field, turns each bucket
 * into an _ItemsQueryGrouping and sorts the result. _buildGroupings then attaches these groupings
 * to the parent and recurses into each one with the remaining options.
 */
using System;
using System.Collections.Generic;

using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ItemsQueryGroupingsSorter<TKey, TGrouping>
        where TGrouping : IGrouping<TKey>
    {
        private ISorter sorter;
        public _ItemsQueryGroupingsSorter(ISorter sorter)
        {
            this.sorter = sorter;
        }

        /// <summary>
        /// A null sorter leaves the list as it is. Otherwise the sorter works on the passed list,
        /// since nothing is returned.
        /// </summary>
        public void _sort(List<TGrouping> groupings)
        {
            if (sorter != null)
            {
                sorter._sort(groupings);
            }
        }
    }

    public class _ItemsQueryGroupingBuilder : IGroupingBuilder<DataValueType, IQueryGrouping>
    {
        public IQueryGrouping _buildGrouping(DataValueType key, IDataSlices dataSlices, IQueryGrouping parent, IDataFieldDefinition definition)
        {
            return new _ItemsQueryGrouping(key, dataSlices, parent, definition);
        }
    }

    public class _ItemsQueryGroupingKeyBuilder : IDataSlicesGroupingKeyBuilder<DataValueType>
    {
        private readonly IDataField dataField;
        public _ItemsQueryGroupingKeyBuilder(IDataField dataField)
        {
            this.dataField = dataField;
        }

        /// <summary>
        /// The key is the grouping field's values across the slices, collected with the List
        /// aggregate of the default aggregator.
        /// </summary>
        public DataValueType _buildGroupingKey(_DataSlices dataSlices)
        {
            return _DataSlicesAggregate._defaultAggregate._aggregate(dataSlices, dataField, Aggregate.List);
        }
    }

    public class _ItemsQueryGroupingsBuilder
    {
        List<TGrouping> _buildOptionGroupings<TKey, TGrouping>(IGroupingBuilder<TKey, TGrouping> groupingBuilder, IDataSlicesGroupingKeyBuilder<TKey> keyBuilder, TGrouping parent, _DataSlices dataSlices, QueryGroupByOption groupByOption)
            where TKey : DataValueType
            where TGrouping : IGrouping<TKey>
        {
            var grouping = default(TGrouping);

            var groupings = new List<TGrouping>();

            // The filter is built from the grouping definition's filter and is given only the
            // grouping field's name.
            var filter = new _ItemsDataSlicesFilter(groupByOption.groupingDefinition._filter, new List<string> { groupByOption.groupingDefinition._groupingFieldDefinition._dataField._name });

            dataSlices = filter._filter(dataSlices);

            // groupMap maps each key to its position in groups, so groups keep the order in which
            // keys are first seen. For keys A, B, A: the first A creates group 0 and maps A to 0,
            // B creates group 1, and the second A is added to group 0.
            var groupMap = new _Map<TKey, Int32?>();
            var groups = new List<DataSliceGroup<TKey>>();

            dataSlices.forEach(slices =>
            {
                var key = keyBuilder._buildGroupingKey(slices as _DataSlices);
                var index = groupMap._get(key);

                if (index != null)
                {
                    groups.get(index.Value).AddSlice(slices);
                }
                else
                {
                    var group = new DataSliceGroup<TKey>(key, slices);
                    groups.push(group);
                    groupMap._set(key, groups.Count - 1);
                }
            });

            foreach (var group in groups)
            {
                grouping = groupingBuilder._buildGrouping(group.Key, group.BuildDataSlices(), parent, groupByOption.groupingDefinition._groupingFieldDefinition);

                // A builder may return null for a group; such groups are dropped rather than
                // added.
                if (grouping != null)
                {
                    groupings.push(grouping);
                }
            }

            // Sorting follows the grouping definition's sort definition and runs only after every
            // grouping has been built.
            var sorter = new _ItemsQueryGroupingsSorter<TKey, TGrouping>(new _DefaultGroupingsSorter<TKey, TGrouping>(groupByOption.groupingDefinition._sortDefinition));

            sorter._sort(groupings);

            return groupings;
        }

        public static readonly _ItemsQueryGroupingsBuilder _defaultGroupingsBuilder;
        static _ItemsQueryGroupingsBuilder()
        {
            _defaultGroupingsBuilder = new _ItemsQueryGroupingsBuilder();
        }

        public List<IQueryGrouping> _buildGroupings(_DataSlices dataSlices, List<QueryGroupByOption> groupByOptions, IQueryGrouping parent)
        {
            // Ends the recursion: with no options left, no further level is built.
            if (groupByOptions.Count == 0)
            {
                return new List<IQueryGrouping>();
            }

            var groupByOption = groupByOptions.shift();

            var groupingBuilder = new _ItemsQueryGroupingBuilder();

            var keyBuilder = new _ItemsQueryGroupingKeyBuilder(groupByOption.groupingDefinition._groupingFieldDefinition._dataField);

            var groupings = _buildOptionGroupings<DataValueType, IQueryGrouping>(groupingBuilder, keyBuilder, parent, dataSlices, groupByOption);

            // Attaching to the parent is what makes deeper levels reachable, because the recursive
            // calls below throw away their return values. A top-level call with a null parent gets
            // back only the first level.
            if (parent != null)
            {
                var children = parent.children;

                groupings.forEach(grouping =>
                {
                    children.push(grouping);
                });
            }

            if (groupByOptions.Count > 0)
            {
                foreach (var grouping in groupings)
                {
                    // Each grouping becomes the parent of the next level, which is built from that
                    // grouping's own slices. Each call receives its own slice() of the remaining
                    // options.
                    _defaultGroupingsBuilder._buildGroupings(((object)grouping._dataSlices) as _DataSlices, groupByOptions.slice(), grouping);
                }
            }

            return groupings;
        }
    }
}
