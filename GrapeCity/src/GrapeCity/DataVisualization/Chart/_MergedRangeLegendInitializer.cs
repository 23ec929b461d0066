/*
 * Builds a numeric range legend by splitting the span of one aggregated field into consecutive
 * ranges and filing every data point under the range that holds its value. _setUp first scans the
 * point views for the minimum and maximum value, then builds the ranges and fills
 * _mergedLegend._dataPointKeysMap and _mergedLegend.__items. The ranges come from the legend
 * option's ranges if any are set, otherwise from a bin field's steps, otherwise from generated
 * number ticks. _apply then sizes, sorts, colors and finishes the items, in that order.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public class _MergedRangeLegendInitializer : _MergedItemizedLegendInitializer<_MergedRangeLegendDataModel, _NumbericBaseLegendEncodingDefinition, _ItemizedRangePointLegendItem>
	{
		public _MergedRangeLegendInitializer(IPlotAreaView plotAreaView, _MergedRangeLegendDataModel legend, List<_NumbericBaseLegendEncodingDefinition> definition) : base(plotAreaView, legend, definition)
		{
		}
		/// <summary>
		/// Aggregates the point's values of the definition's data field with the definition's
		/// aggregate; null or NaN values are skipped by both loops in _setUp.
		/// </summary>
		double? _getValue(IPointView pointView, _NumbericBaseLegendEncodingDefinition definition)
		{
			return pointView._getAggregateValue((definition._fieldDefinition())._dataField, new GrapeCity.DataVisualization.Options.Aggregate?(definition._aggregate()), null);
		}
		protected override void _setUp()
		{
			List<IConfigPluginOption> plugins = _plotAreaView._getDefinition()._plotAreaOption.plugins;
			PluginCollection pluginCollection = _plotAreaView._getDefinition()._pluginCollection;
			List<IPointView> pointViews = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(_mergedLegend, plugins, pluginCollection)._getPointViews(_plotAreaView, _mergedLegend);
			// Only the first definition decides the field, the plot and the formatting for the
			// whole legend.
			_NumbericBaseLegendEncodingDefinition definition = ArrayExtension.get(_definitions, 0);
			IPlotDefinition plotDefinition = definition._plotDefinition;
			double? min = null;
			double? max = null;
			foreach (var pointView in pointViews)
			{
				// Points from other plots are left out of the min/max scan.
				if (pointView._getPlotView()._getDefinition() != plotDefinition)
				{
					continue;
				}
				double? value = _getValue(pointView, definition);
				if (value == null || Functions.isNaN(value))
				{
					continue;
				}
				// A null or NaN bound is replaced by the first usable value, so min and max stay
				// null only when no point of this plot has a usable value.
				if (max == null || Functions.isNaN(max) || max < value)
				{
					max = value;
				}
				if (min == null || Functions.isNaN(min) || min > value)
				{
					min = value;
				}
			}
			var ranges = _getRanges(min, max);
			foreach (var pointView in pointViews)
			{
				double? value = _getValue(pointView, definition);
				if (value == null || Functions.isNaN(value))
				{
					continue;
				}
				// Ranges are half-open [start, end) except the last, which also takes its end. For
				// ranges 0-10 and 10-20, a value of 10 goes to the second range and a value of 20
				// still goes to the last one. A value outside every range is not filed.
				for (var i = 0; i < ranges.Count; i++)
				{
					_ItemizedRangePointLegendItem range = ArrayExtension.get(ranges, i);
					if (!(range.start <= value))
					{
						continue;
					}
					bool inRange = i == ranges.Count - 1 ? value <= range.end : value < range.end;
					if (!inRange)
					{
						continue;
					}
					var key = range._dataPointKey();
					var points = _mergedLegend._dataPointKeysMap._get(key);
					if (points == null)
					{
						points = new List<IPointView>();
						_mergedLegend._dataPointKeysMap._set(key, points);
					}
					ArrayExtension.push(points, new IPointView[] { pointView });
					break;
				}
			}
			ArrayExtension.push(_mergedLegend.__items, ArrayExtension.toArray(ranges));
		}
		/// <summary>
		/// Sizes are set before sorting, so each size follows the order the ranges were built in.
		/// Colors are set after the value sort, so they follow the sorted order.
		/// </summary>
		protected override void _apply()
		{
			if (_LegendUtility._isType(_mergedLegend, LegendType.Size))
			{
				_applySize();
			}
			_sortItemsByValue();
			if (_LegendUtility._isType(_mergedLegend, LegendType.Color))
			{
				_applyColor(_plotAreaView);
			}
			_sortItemsBySorter(_plotAreaView);
			_adopterApply(_plotAreaView);
		}
		/// <summary>
		/// Returns an empty list when no usable value was found. Explicit legend ranges take
		/// priority over bin steps, which take priority over generated ticks.
		/// </summary>
		List<_ItemizedRangePointLegendItem> _getRanges(double? min, double? max)
		{
			ILegendOption option = _mergedLegend._option;
			if (min == null || max == null)
			{
				return new List<_ItemizedRangePointLegendItem>();
			}
			double start = _NativeExtension._toNonNullNumber(min, 0);
			double end = _NativeExtension._toNonNullNumber(max, 0);
			if (option != null && option.ranges != null && option.ranges.Count > 0)
			{
				return _getRanges(start, end, option.ranges);
			}
			_NumbericBaseLegendEncodingDefinition definition = ArrayExtension.get(_definitions, 0);
			if (definition is _BinItemizedRangeLegendEncodingDefinition)
			{
				List<double> steps = ((definition as _BinItemizedRangeLegendEncodingDefinition)._binFieldDefinition()).binDataField().toSteps(start, end);
				return _getRanges(start, end, steps);
			}
			return _getRanges(start, end);
		}
		/// <summary>
		/// Works on a sorted copy of the options, ordered by ascending "to", with ranges that have
		/// no "to" placed last. Each range runs from the previous boundary up to its "to". For
		/// example, with start 5, end 50 and ranges 10 "Low", 30 "Mid" and an open "High", the
		/// items are Low 5-10, Mid 10-30 and High 30-50.
		/// </summary>
		List<_ItemizedRangePointLegendItem> _getRanges(double start, double end, List<ILegendRangeOption> rangeOptions)
		{
			List<_ItemizedRangePointLegendItem> items = new List<_ItemizedRangePointLegendItem>();
			List<ILegendRangeOption> sortedRanges = ArrayExtension.sort<ILegendRangeOption>(ArrayExtension.concat<ILegendRangeOption>(new List<ILegendRangeOption>(), rangeOptions), (x, y) =>
			{
				var first = x.to;
				var second = y.to;
				if (first == null)
				{
					return 1;
				}
				if (second == null)
				{
					return -1;
				}
				if (first > second)
				{
					return 1;
				}
				if (first < second)
				{
					return -1;
				}
				return 0;
			});
			double current = start;
			foreach (var range in sortedRanges)
			{
				double? to = range.to;
				// An open range takes whatever is left up to end. It still makes one item when the
				// span is empty and no items exist yet, so the legend is not left blank.
				if (to == null)
				{
					if (current < end || items.Count == 0)
					{
						ArrayExtension.push(items, new _ItemizedRangePointLegendItem[] { _createItem(range.title, current, end) });
						current = end;
						continue;
					}
					break;
				}
				// A range ending at or below start is skipped. For example, with start 5, "to" 3
				// is dropped and the next range begins at 5.
				if (to <= start || current > end)
				{
					continue;
				}
				ArrayExtension.push(items, new _ItemizedRangePointLegendItem[] { _createItem(range.title, current, to.Value) });
				current = to.Value;
			}
			// Any part of the span not covered by the options becomes an untitled range that ends
			// at end.
			if (current < end)
			{
				ArrayExtension.push(items, new _ItemizedRangePointLegendItem[] { _createItem(null, current, end) });
			}
			return items;
		}
		List<_ItemizedRangePointLegendItem> _getRanges(double start, double end, List<double> steps)
		{
			List<_ItemizedRangePointLegendItem> items = new List<_ItemizedRangePointLegendItem>();
			// The first range starts at the lower of start and the first step. For example, with
			// start 3, end 27 and steps 0, 10, 20, the ranges are 0-10, 10-20 and then 20-27 from
			// the trailing check.
			double current = GrapeCity.DataVisualization.TypeScript.Math.Min(start, ArrayExtension.get(steps, 0));
			foreach (var step in steps)
			{
				// Steps at or below the current boundary are skipped, so no empty or backward
				// range is made.
				if (step <= current)
				{
					continue;
				}
				ArrayExtension.push(items, new _ItemizedRangePointLegendItem[] { _createItem(null, current, step) });
				current = step;
			}
			if (current < end)
			{
				ArrayExtension.push(items, new _ItemizedRangePointLegendItem[] { _createItem(null, current, end) });
			}
			return items;
		}
		List<_ItemizedRangePointLegendItem> _getRanges(double start, double end)
		{
			List<_ItemizedRangePointLegendItem> items = new List<_ItemizedRangePointLegendItem>();
			// Each pair of adjacent ticks becomes one range. A single tick gives one zero-width
			// range, and no ticks gives an empty list.
			var ticks = new _NumberTicksGenerator(start, end, 4)._ticks();
			if (ticks.Count > 0)
			{
				var previous = ArrayExtension.get(ticks, 0);
				if (ticks.Count <= 1)
				{
					ArrayExtension.push(items, new _ItemizedRangePointLegendItem[] { _createItem(null, previous, previous) });
				}
				else
				{
					for (var i = 1; i < ticks.Count; i++)
					{
						var tick = ArrayExtension.get(ticks, i);
						ArrayExtension.push(items, new _ItemizedRangePointLegendItem[] { _createItem(null, previous, tick) });
						previous = tick;
					}
				}
			}
			return items;
		}
		_ItemizedRangePointLegendItem _createItem(string title, double start, double end)
		{
			_NumbericBaseLegendEncodingDefinition definition = ArrayExtension.get(_definitions, 0);
			var formatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, (ArrayExtension.get(_definitions, 0))._plotDefinition._pluginCollection);
			// A missing title is built as "start-end", using the plugin string formatter with the
			// field's format when one is available.
			if (title == null)
			{
				if (formatting == null)
				{
					title = NumberExtension.toString(start) + "-" + NumberExtension.toString(end);
				}
				else
				{
					title = formatting.format((definition._fieldDefinition())._format, (GrapeCity.DataVisualization.Options.DataValueType)start, null) + "-" + formatting.format((definition._fieldDefinition())._format, (GrapeCity.DataVisualization.Options.DataValueType)end, null);
				}
			}
			var item = new _ItemizedRangePointLegendItem(_mergedLegend, title, start, end, formatting);
			(item)._setSymbol(_getLegendSymbol());
			return item;
		}
		public void _applySize()
		{
			// Gives the items sizes 1, 2, 3, … by their current position.
			var a = _mergedLegend.__items;
			for (var b = 0; b < a.Count; ++b)
			{
				(ArrayExtension.get(a, b))._size = new double?(b + 1);
			}
		}
		void _sortItemsByValue()
		{
			var items = _mergedLegend.__items;
			var sortDefinition = ArrayExtension.get(_definitions, 0)._sortDefinition();
			if (sortDefinition == null)
			{
				return;
			}
			if (sortDefinition is IFieldSortDefinition)
			{
				IFieldSortDefinition fieldSortDefinition = sortDefinition as IFieldSortDefinition;
				// Ranges are compared by the merged data slices of the points filed under them. A
				// range with no points compares as an empty set of slices.
				ArrayExtension.sort<_ItemizedRangePointLegendItem>(items, (first, second) =>
				{
					List<IPointView> firstPoints = _mergedLegend._dataPointKeysMap._get(first._dataPointKey()) ?? new List<IPointView>();
					List<IPointView> secondPoints = _mergedLegend._dataPointKeysMap._get(second._dataPointKey()) ?? new List<IPointView>();
					return _DataSlicesComparer._defaultComparer._compare(_DataSlicesUtility._merge(ArrayExtension.map(firstPoints, p => p._dataSlices)), _DataSlicesUtility._merge(ArrayExtension.map(secondPoints, p => p._dataSlices)), fieldSortDefinition);
				});
			}
			// Reversal also applies when the sort definition is not a field sort, in which case it
			// simply flips the order the ranges were built in.
			if (!sortDefinition._isAscending)
			{
				ArrayExtension.reverse(items);
			}
		}
		void _applyColor(IPlotAreaView plotAreaView)
		{
			// Each item asks for the next color in turn, so the colors follow the current item
			// order.
			foreach (var item in _mergedLegend.__items)
			{
				item._updateColor(_getColor(plotAreaView));
			}
		}
		IColor _getColor(IPlotAreaView plotAreaView)
		{
			return _getColorIterator(plotAreaView).NextColor(true);
		}
	}
}
