/*
 * Splits data slices into nested query groupings, with one level per group-by option. The public
 * _buildGroupings takes the first option, filters the slices, buckets them by key in first-seen
 * order, and builds and sorts one grouping per key. It then attaches the groupings to the parent's
 * children and recurses on each grouping's slices with the remaining options.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ItemsQueryGroupingsBuilder
	{
		public static readonly _ItemsQueryGroupingsBuilder _defaultGroupingsBuilder = new _ItemsQueryGroupingsBuilder();
		private List<TGrouping> _buildGroupings<TKey, TGrouping>(IGroupingBuilder<TKey, TGrouping> groupingBuilder, IDataSlicesGroupingKeyBuilder<TKey> groupingKeyBuilder, TGrouping parent, _DataSlices dataSlices, QueryGroupByOption groupByOption)
			where TKey : DataValueType
			where TGrouping : IGrouping<TKey>
		{
			TGrouping grouping;
			var groupings = new List<TGrouping>();

			var filter = new _ItemsDataSlicesFilter(groupByOption.groupingDefinition._filter, new List<String> { groupByOption.groupingDefinition._groupingFieldDefinition._dataField._name });
			dataSlices = filter._filter(dataSlices);

			// Maps each key to its pair's position in slicesArray, so that slices with the same
			// key join one pair. For example, keys A, B, A give two pairs, with A holding two
			// slices.
			var indexes = new _Map<TKey, int?>();
			var slicesArray = new List<_Pair<TKey>>();
			dataSlices.forEach(dataSlice =>
			{
				var key = groupingKeyBuilder._buildGroupingKey(dataSlice as _DataSlices);
				var index = indexes._get(key);
				if (index != null)
				{
					ArrayExtension.get(slicesArray, index.Value)._push(dataSlice);
				}
				else
				{
					var _pair = new _Pair<TKey>(key, dataSlice);
					ArrayExtension.push(slicesArray, new[] { _pair });
					indexes._set(key, slicesArray.Count - 1);
				}
			});

			foreach (var item in slicesArray)
			{
				grouping = groupingBuilder._buildGrouping(item._first(), item._second(), parent, groupByOption.groupingDefinition._groupingFieldDefinition);

				// A builder may return null, and such keys are dropped.
				if (grouping != null)
				{
					ArrayExtension.push(groupings, new[] { grouping });
				}
			}
			// Sorting runs only after every grouping of this level exists, using the level's sort
			// definition.
			var sorter = new _ItemsQueryGroupingsSorter<TKey, TGrouping>(new _DefaultGroupingsSorter<TKey, TGrouping>(groupByOption.groupingDefinition._sortDefinition));
			sorter._sort(groupings);
			return groupings;
		}

		public List<IQueryGrouping> _buildGroupings(_DataSlices dataSlices, List<QueryGroupByOption> groupByOptions, IQueryGrouping parent)
		{
			// An empty option list ends the recursion with no groupings.
			if (groupByOptions.Count <= 0)
			{
				return new List<IQueryGrouping>();
			}

			var groupByOption = ArrayExtension.shift(groupByOptions);

			var groupingBuilder = new _ItemsQueryGroupingBuilder();
			var groupingKeyBuilder = new _ItemsQueryGroupingKeyBuilder(groupByOption.groupingDefinition._groupingFieldDefinition._dataField);
			var groupings = _buildGroupings(groupingBuilder, groupingKeyBuilder, parent, dataSlices, groupByOption);

			// With a null parent, as at the top level, the groupings are only returned.
			if (parent != null)
			{
				var children = parent.children;
				ArrayExtension.forEach(groupings, (grouping) =>
				{
					children.Add(grouping);
				});
			}

			if (groupByOptions.Count > 0)
			{
				foreach (var grouping in groupings)
				{
					// The recursive result is not used, because each child level is attached
					// through the grouping passed in as its parent.
					_defaultGroupingsBuilder._buildGroupings(grouping._dataSlices as _DataSlices, ArrayExtension.slice(groupByOptions), grouping);
				}
			}

			return groupings;
		}
	}
}
