/*
 * Computes chart aggregates over lists of data items, and filters and sorts data slices and
 * groupings. The slice aggregator returns the raw items for List; for other aggregates it binds
 * the field name and passes the items to the shared value builder, returning null or NaN early for
 * Sum and Average. Variance reuses the numeric count and the population variance. The keys filter
 * keeps slice indexes whose source item matches any key. The groupings sorter sorts an array of
 * groupings by a sort definition and reverses it for descending order.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public class _SumSquareAggregate : IAggregate
	{
		public static readonly _SumSquareAggregate _defaultAggregate = new _SumSquareAggregate();

		public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
		{
			// Folds from 0.0: a number adds its square, true adds 1, and any other value leaves
			// the total unchanged, so values 2, true and "x" give 4 + 1 = 5.
			return (DataValueType)_AggregateUtility._reduce<double?>(items, binding, (double? a, DataValueType b) =>
			{
				if (GrapeCity.DataVisualization.TypeScript.Functions.TypeOf(b) == "number")
				{
					return a.Value + (double)b * (double)b;
				}
				if (GrapeCity.DataVisualization.TypeScript.Functions.TypeOf(b) == "boolean" && _DataValueTypeExtension._toBool(b))
				{
					return a.Value + 1.0;
				}
				return a;
			}, 0.0);
		}
	}
}
namespace GrapeCity.DataVisualization.Chart
{
	public class _VarianceAggregate : IAggregate
	{
		public static readonly _VarianceAggregate _defaultAggregate = new _VarianceAggregate();

		public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
		{
			double num = (double)_CountNumberAggregate._defaultAggregate._aggregate(items, binding);
			double result;
			// With zero or one numeric value the divisor num - 1 would be zero or negative, so the
			// result is 0.
			if (num <= 1.0)
			{
				result = 0.0;
			}
			else
			{
				// Scales population variance to sample variance: population variance 2 over 3
				// numbers gives 2 * 3 / 2 = 3.
				result = (double)_PopulationVarianceAggregate._defaultAggregate._aggregate(items, binding) * num / (num - 1.0);
			}
			return (DataValueType)result;
		}
	}
}
namespace GrapeCity.DataVisualization.Chart
{
	public class _DataSlicesAggregate : IDataSlicesAggregate
	{
		public static readonly IDataSlicesAggregate _defaultAggregate = new _DataSlicesAggregate();

		public DataValueType _aggregate(IDataSlices dataSlices, IDataField dataField, Aggregate? aggregate, int? limit = default(int?))
		{
			// A missing aggregate yields null before the items are read.
			if (!aggregate.HasValue)
			{
				return null;
			}
			List<object> items = (dataSlices != null) ? dataSlices._items : new List<object>();
			if (aggregate == Aggregate.List)
			{
				// The limit applies only when it does not exceed the item count; limit 5 with 3
				// items returns all 3.
				if (limit.HasValue && limit.Value <= items.Count)
				{
					return _DataItemExtension._toItem(dataField, GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice<object>(items, 0, limit.Value));
				}
				return _DataItemExtension._toItem(dataField, items);
			}
			// The field is resolved only after the List branch, so List uses the field exactly as
			// passed.
			dataField = _DataItemExtension._getDataField(dataField);
			_DataItemBinding binding = new _DataItemBinding(dataField._name);
			if (aggregate == Aggregate.Sum || aggregate == Aggregate.Average)
			{
				// An empty list or all-null values makes Sum and Average return null rather than a
				// computed value.
				bool isAllItemNull = true;
				foreach (object current in items)
				{
					if (binding._getValue(current) != (DataValueType)null)
					{
						isAllItemNull = false;
						break;
					}
				}
				if (isAllItemNull)
				{
					return null;
				}
				// The flag survives only if every bound value is a number that is NaN; any null,
				// non-number or real number clears it.
				bool isAllItemNaN = true;
				foreach (object current in items)
				{
					object element = binding._getValue(current);
					if (element == null || GrapeCity.DataVisualization.TypeScript.Functions.TypeOf(element) != "number" || !GrapeCity.DataVisualization.TypeScript.Functions.isNaN(element))
					{
						isAllItemNaN = false;
						break;
					}
				}
				if (isAllItemNaN)
				{
					return (DataValueType)double.NaN;
				}
			}
			return _AggregateValueBuilder._defaultAggregateValueBuilder._build(aggregate.Value, items, binding);
		}
	}
}
namespace GrapeCity.DataVisualization.Chart
{
	public class _DataSlicesKeysFilter : IDataSlicesFilter
	{
		private List<string> _keys;

		private IFilter _itemFilter;

		public _DataSlicesKeysFilter(IFilter filter, List<string> keys)
		{
			this._itemFilter = filter;
			this._keys = keys;
		}

		public IDataSlices _filter(IDataSlices dataSlices)
		{
			if (this._itemFilter == null)
			{
				return dataSlices;
			}
			// With no filter or no keys, the slices come back unchanged rather than being emptied.
			if (this._keys.Count == 0)
			{
				return dataSlices;
			}
			// Filters a copy of the indexes; after one key matches, the filter is not called for
			// the remaining keys.
			List<int> indexes = GrapeCity.DataVisualization.TypeScript.ArrayExtension.filter<int>(GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice<int>(dataSlices._indexes), (int index) =>
			{
				bool matched = false;
				foreach (string key in this._keys)
				{
					if (!matched)
					{
						matched = this._itemFilter.filter(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<object>(dataSlices._dataSource._items, index), key);
					}
				}
				return matched;
			});
			// The result shares the original data source and holds only the kept indexes.
			return new _DataSlices(dataSlices._dataSource, indexes);
		}
	}
}
namespace GrapeCity.DataVisualization.Chart
{
	public class _DefaultGroupingsSorter<TKey, TGrouping> : _GroupingsSorter<TKey, TGrouping> where TKey : DataValueType where TGrouping : IGrouping<TKey>
	{
		private readonly ISortDefinition _definition;

		public _DefaultGroupingsSorter(ISortDefinition sortDefinition)
		{
			this._definition = sortDefinition;
		}

		protected override List<TGrouping> _sortGroupings(List<TGrouping> groups)
		{
			ISortDefinition definition = this._definition;
			if (definition == null)
			{
				return groups;
			}
			// The comparer always sorts ascending; descending order comes from the reverse that
			// follows.
			GrapeCity.DataVisualization.TypeScript.ArrayExtension.sort<TGrouping>(groups, (TGrouping a, TGrouping b) => _SortGroups._compareGroup<TKey, TGrouping>(a, b, definition));
			if (!definition._isAscending)
			{
				GrapeCity.DataVisualization.TypeScript.ArrayExtension.reverse<TGrouping>(groups);
			}
			return groups;
		}
	}
}
namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _GroupingsSorter<TKey, TGrouping> : ISorter where TGrouping : IGrouping<TKey>
	{
		protected abstract List<TGrouping> _sortGroupings(List<TGrouping> groups);

		protected _GroupingsSorter()
		{
		}

		public object _sort(object obj)
		{
			// Values that are not arrays pass through unsorted.
			if (GrapeCity.DataVisualization.TypeScript.Array.isArray(obj))
			{
				List<TGrouping> groups = GrapeCity.DataVisualization.TypeScript.Extensions.asArray<TGrouping>(obj);
				return _sortGroupings(groups);
			}
			return obj;
		}
	}
}
