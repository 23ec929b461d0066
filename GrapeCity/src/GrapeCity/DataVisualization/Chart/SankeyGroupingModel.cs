/*
 * Groups data slices into Sankey groupings keyed by a pair of from and to values. _build makes a
 * key builder from the definition's from and to data fields and hands it, with the shared key
 * comparer, to BuildGroupings. BuildGroupings filters the slices, looks up each slice's key among
 * the groups found so far and merges the slice into the match or a new group. Each group then goes
 * to the supplied grouping builder, and the optional sorter reorders the result. Definitions
 * compare equal by their from and to field definitions only.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _SankeyGroupingModelBuilder
	{
		/// <summary>
		/// Shared instance; the builder holds no fields, so callers can reuse it.
		/// </summary>
		public static readonly _SankeyGroupingModelBuilder _defaultGroupingModelBuilder = new _SankeyGroupingModelBuilder();

		private List<TGrouping> BuildGroupings<TKey, TGrouping>(IGroupingBuilder<TKey, TGrouping> groupingBuilder, IGroupingKeyBuilder<TKey> keyBuilder, IEqualityComparer<TKey> groupingKeyEqualityComparer, TGrouping defaultParentGrouping, IDataSlices dataSlices, ISankeyGroupingDefinition groupingDefinition) where TGrouping : IGrouping<TKey>
		{
			List<_GroupingInfo<TKey>> groupingInfos = new List<_GroupingInfo<TKey>>();
			List<TGrouping> groupings = new List<TGrouping>();
			// The definition's filter is wrapped together with the names of the from and to fields
			// before any slice is grouped.
			var filter = new _DataSlicesKeysFilter(groupingDefinition._filter, new List<string>{groupingDefinition._fromFieldDefinition._dataField._name,groupingDefinition._toFieldDefinition._dataField._name});
			var filteredDataSlices = filter._filter(dataSlices);
			filteredDataSlices.forEach(slices => {
				var groupingKey = keyBuilder._buildGroupingKey(slices);
				_GroupingInfo<TKey> info = null;
				// A linear search with the custom comparer rather than a dictionary, so cost grows
				// with slices times distinct keys. Keys stay in first-seen order, which is the
				// output order when no sorter is set.
				foreach (var existing in groupingInfos)
				{
					if (groupingKeyEqualityComparer._equalsWith(groupingKey, existing._key))
					{
						info = existing;
						break;
					}
				}

				if (info == null)
				{
					info = new _GroupingInfo<TKey>(groupingKey);
					groupingInfos.push(info);
				}

				info._mergeDataSlices(slices);
			});
			foreach (var groupingInfo in groupingInfos)
			{
				// The parent is whatever the caller passed in (null from _build), and the last
				// argument is always null here.
				var grouping = groupingBuilder._buildGrouping(groupingInfo._key, groupingInfo._dataSlices, defaultParentGrouping, null);
				// A null result drops that key, so fewer groupings than distinct keys can come
				// back.
				if (grouping != null)
				{
					groupings.push(grouping);

				}
			}
			var sorter = groupingDefinition._sorter;
			if (sorter != null)
			{
				// Sorts the list in place; nothing is reassigned.
				sorter._sort(groupings);
			}

			return groupings;
		}

		public List<ISankeyGrouping> _build(IGroupingBuilder<ISankeyGroupingKey, ISankeyGrouping> groupingBuilder, IDataSlices dataSlices, ISankeyGroupingDefinition groupingDefinition)
		{
			var keyBuilder = new _SankeyGroupingKeyBuilder(groupingDefinition._fromFieldDefinition._dataField,groupingDefinition._toFieldDefinition._dataField);
			var groupingKeyEqualityComparer = _SankeyGroupingKeyEqualityComparer._sankeyGroupingKeyEqualityComparer;
			ISankeyGrouping defaultParentGrouping = null;
			return this.BuildGroupings(groupingBuilder, keyBuilder, groupingKeyEqualityComparer, defaultParentGrouping, dataSlices, groupingDefinition);
		}
	}

	public class _SankeyGroupingKey : ISankeyGroupingKey
	{
		public _SankeyGroupingKey(DataValueType from,DataValueType to)
		{
			_from = from;
			_to = to;
		}

		public DataValueType _from { get; private set; }
		public DataValueType _to { get; private set; }
	}

	public class _SankeyGroupingKeyBuilder: IGroupingKeyBuilder<ISankeyGroupingKey>
	{
		private readonly IDataField from_field;
		private readonly IDataField to_field;

		public _SankeyGroupingKeyBuilder(IDataField fromField,IDataField toField)
		{
			from_field = fromField;
			to_field = toField;
		}
		
		public ISankeyGroupingKey _buildGroupingKey(IDataSlices dataSlices)
		{
			List<object> items = new List<object>();
			// With null slices the key is built from an empty item list instead of failing.
			if (dataSlices != null)
			{
				items = dataSlices._items;
			}
			var from = _DataItemExtension._toItem(from_field, items);
			var to = _DataItemExtension._toItem(to_field, items);
			var key = new _SankeyGroupingKey(from,to);
			return key;
		}
	}

	public class _SankeyGroupingKeyEqualityComparer : IEqualityComparer<ISankeyGroupingKey>
	{
		public static readonly _SankeyGroupingKeyEqualityComparer _sankeyGroupingKeyEqualityComparer = new _SankeyGroupingKeyEqualityComparer();

		public bool _equalsWith(ISankeyGroupingKey a, ISankeyGroupingKey b)
		{
			var _dataValueTypeEqualityComparer= GrapeCity.DataVisualization.Chart._DataValueTypeEqualityComparer._dataValueTypeEqualityComparer;
			// Two null keys count as equal, while one null key never matches a non-null one.
			if (a == null && b == null)
			{
				return true;
			}

			if (a == null || b == null)
			{
				return false;
			}

			// The from values are compared first, and a mismatch skips the to comparison.
			if (!_dataValueTypeEqualityComparer._equalsWith(a._from, b._from))
			{
				return false;
			}

			return _dataValueTypeEqualityComparer._equalsWith(a._to, b._to);
		}
	}

	public class _SankeyGroupingDefinition : ISankeyGroupingDefinition
	{

		public _SankeyGroupingDefinition(
			IDataFieldDefinition fromFieldDefinition,
			IDataFieldDefinition toFieldDefinition,
			_GroupingsSorter<ISankeyGroupingKey, ISankeyGrouping> sorter = null,
			IFilter filter = null)
		{
			_fromFieldDefinition = fromFieldDefinition;
			_toFieldDefinition = toFieldDefinition;
			_sorter = sorter;
			_filter = filter;
		}

		public IDataFieldDefinition _fromFieldDefinition { get; private set; }
		public IDataFieldDefinition _toFieldDefinition { get; private set; }
		/// <summary>
		/// Holds the sorter given to the constructor, which may be null; BuildGroupings then keeps
		/// first-seen order.
		/// </summary>
		public ISorter _sorter { get; private set; }
		public IFilter _filter { get; private set; }
		public string _getLabel()
		{
			// No label is given for this grouping definition.
			return null;
		}

		/// <summary>
		/// Sorter and filter are ignored, so definitions differing only in those compare equal.
		/// </summary>
		public bool equalsWith(IGroupingDefinition definition)
		{
			if (this == definition)
			{
				return true;
			}

			if (definition is ISankeyGroupingDefinition g)
			{
				if (!this._fromFieldDefinition.equalsWith(g._fromFieldDefinition))
				{
					return false;
				}
				return this._toFieldDefinition.equalsWith(g._toFieldDefinition);
			}

			return false;
		}

		public IQueryInterface queryInterface(string name)
		{
			// No extra interfaces are exposed through this lookup.
			return null;
		}
	}
}
