/*
 * Groups a numeric legend's data points into value ranges and builds one legend item per range.
 * _setUp finds the smallest and largest valid aggregate value among the legend's points. It splits
 * that span using configured range options, then bin steps, then generated ticks, in that order of
 * preference. It files each point under the key of the range that holds it and appends the items
 * to the legend. _apply then works on those appended items, so it depends on _setUp having run
 * first; it sizes, sorts and colors them and finishes with the adopter step.
 */
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RangeLegendInitializer : _ItemizedLegendInitializer<_RangeDataPointItemizedLegendDataModel, _NumbericBaseLegendEncodingDefinition>
    {
        public _RangeLegendInitializer(IPlotAreaView plotAreaView, _RangeDataPointItemizedLegendDataModel legend, _NumbericBaseLegendEncodingDefinition definition) : base(plotAreaView, legend, definition)
        {
        }
        /// <summary>
        /// Returns the point's aggregate of the definition's data field; the result can be null or
        /// NaN, and both callers skip such points.
        /// </summary>
        private Nullable<double> _value(IPointView pointView,_NumbericBaseLegendEncodingDefinition legendEncodingDefinition)
        {
            return pointView._getAggregateValue(legendEncodingDefinition._fieldDefinition()._dataField, legendEncodingDefinition._aggregate(), null);
        }

        protected override void _setUp()
        {
            var pluginOptions = _plotAreaView._getDefinition()._plotAreaOption.plugins;
            var pluginCollection = _plotAreaView._getDefinition()._pluginCollection;
            var pointViews = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(_legend, pluginOptions, pluginCollection)._getPointViews(_plotAreaView, _legend);

            // start and end hold the running minimum and maximum, and stay null until a valid
            // value is seen. For example, values 3, NaN, 10 and 7 give start 3 and end 10.
            Nullable<double> start = null;
            Nullable<double> end = null;
            foreach (var pointView in pointViews)
            {
                var pointValue = _value(pointView,this._definition);
                if (pointValue == null || double.IsNaN(pointValue.Value))
                {
                    continue;
                }
                if (start == null || double.IsNaN(start.Value) || start > pointValue)
                {
                    start = pointValue;
                }
                if (end == null || double.IsNaN(end.Value) || end < pointValue)
                {
                    end = pointValue;
                }
            }
            // If no point had a valid value, start and end are still null and this returns an
            // empty list, so the next loop files nothing.
            var itemizedRangePointLegendItems = _items(start, end);

            foreach (var pointView in pointViews)
            {
                var pointValue = _value(pointView,this._definition);
                if (pointValue == null || double.IsNaN(pointValue.Value))
                {
                    continue;
                }
                for (int index = 0; index < itemizedRangePointLegendItems.Count; index++)
                {
                    _ItemizedRangePointLegendItem itemizedRangePointLegendItem = itemizedRangePointLegendItems[index];
                    // Every range holds its start but not its end, except the last one, which also
                    // holds its end so the largest value can still be placed. With ranges 0-5 and
                    // 5-10, the value 5 goes to the second range and the value 10 goes to the last
                    // one.
                    bool belowEnd = index == itemizedRangePointLegendItems.Count - 1
                        ? pointValue <= itemizedRangePointLegendItem.end
                        : pointValue < itemizedRangePointLegendItem.end;
                    if (itemizedRangePointLegendItem.start <= pointValue && belowEnd)
                    {
                        DataValueType dataValueType = itemizedRangePointLegendItem._dataPointKey();
                        // Points are grouped in lists keyed by the item's data point key, and each
                        // list is created the first time it is needed.
                        List<IPointView> pointViews2 = _legend._dataPointKeysMap._get(dataValueType);
                        if (pointViews2 == null)
                        {
                            pointViews2 = new List<IPointView>();
                            _legend._dataPointKeysMap._set(dataValueType, pointViews2);
                        }
                        ArrayExtension.push(pointViews2, pointView);
                        // Stopping at the first matching range puts each point in at most one
                        // item.
                        break;
                    }
                }
            }
            // All range items are added, including any that received no points.
            _legend.__items.AddRange(itemizedRangePointLegendItems.ToArray());
        }

        protected override void _apply()
        {
            // Sizes are given by position before any sorting, so they follow ascending range
            // order.
            if (_LegendUtility._isType(_legend, LegendType.Size))
            {
                _assignSize();
            }
            _sortItems();
            // Colors are assigned after the field sort but before _sortItemsBySorter, so the color
            // order matches the field-sorted order.
            if (_LegendUtility._isType(_legend, LegendType.Color))
            {
                this._assginColor(_plotAreaView);
            }
            _sortItemsBySorter(_plotAreaView);

            _adopterApply(_plotAreaView);
        }

        /// <summary>
        /// Option ranges take priority over a bin definition, and a bin definition takes priority
        /// over automatic ticks.
        /// </summary>
        private List<_ItemizedRangePointLegendItem> _items(Nullable<double> start, Nullable<double> end)
        {
            var itemOption = _legend._option;
            double start2, end2;
            if (start == null || end == null)
            {
                return new List<_ItemizedRangePointLegendItem>();
            }
            start2 = _NativeExtension._toNonNullNumber(start, 0);
            end2 = _NativeExtension._toNonNullNumber(end, 0);

            if (itemOption != null && itemOption.ranges != null && itemOption.ranges.Count > 0)
            {
                return _items(start2, end2, itemOption.ranges);
            }

            if (this._definition is _BinItemizedRangeLegendEncodingDefinition)
            {
                List<double> binSteps;
                binSteps = ((_BinItemizedRangeLegendEncodingDefinition)this._definition)._binFieldDefinition().binDataField().toSteps(start2, end2);

                return _items(start2, end2, binSteps);
            }

            return _items(start2, end2);
        }

        /// <summary>
        /// The options are sorted by their to value in ascending order, and options without a to go
        /// last. Each bounded option covers the span from the current start up to its to, and an
        /// option without a to covers the span up to end. For example, start 2, end 20 and options
        /// low (to 5), mid (to 10) and high (no to) give low 2-5, mid 5-10 and high 10-20. Without
        /// the high option, an untitled item 10-20 is added at the end.
        /// </summary>
        private List<_ItemizedRangePointLegendItem> _items(double start, double end, List<ILegendRangeOption> segments)

        {
            List<_ItemizedRangePointLegendItem> _items = new List<_ItemizedRangePointLegendItem>();
            // lowerBound keeps the data minimum after start begins to move, so options whose to
            // lies at or below the minimum are skipped.
            double lowerBound = start;

            foreach (var rangeOption in ArrayExtension.sort(ArrayExtension.concat(new List<ILegendRangeOption>(), segments), (a, b) =>
            {

                if (ReferenceEquals(a.to, null))
                {
                    return 1;
                }

                if (ReferenceEquals(b.to, null))
                {
                    return -1;
                }

                if (a.to > b.to)
                {
                    return 1;
                }
                else if (a.to < b.to)
                {
                    return -1;
                }

                return 0;
            }) )
            {
                if (rangeOption.to == null)
                {
                    // Once start has reached end, any further unbounded option is dropped, unless
                    // it would be the first item.
                    if (start >= end && _items.Count != 0)
                    {
                        break;
                    }
                    ArrayExtension.push(_items, _item(rangeOption.title, start, end));
                    start = end;
                    continue;
                }
                // A to value above end still produces a range reaching past end; start then
                // exceeds end, so every later bounded option is skipped.
                if (rangeOption.to <= lowerBound || start > end)
                {
                    continue;
                }
                ArrayExtension.push(_items, _item(rangeOption.title, start, rangeOption.to.Value));
                start = rangeOption.to.Value;
            }
            // This covers whatever part of the span is left after the last bounded option.
            if (start < end)
            {
                ArrayExtension.push(_items, _item(null, start, end));
            }
            return _items;
        }

        private List<_ItemizedRangePointLegendItem> _items(double start, double end, List<double> segments)
        {
            List<_ItemizedRangePointLegendItem> _items = new List<_ItemizedRangePointLegendItem>();

            // The first range starts at the first step when that step is lower than the data
            // minimum. For example, start 3, steps 0, 5 and 10, and end 12 give 0-5, 5-10 and then
            // 10-12 from the trailing check.
            start = TypeScript.Math.Min(start, ArrayExtension.get(segments, 0));
            foreach (var v in segments)
            {
                // Steps at or below the current start would make empty or backward ranges, so they
                // are skipped.
                if (v <= start)
                {
                    continue;
                }

                ArrayExtension.push(_items, _item(null, start, v));
                start = v;
            }
            if (start < end)
            {
                ArrayExtension.push(_items, _item(null, start, end));
            }

            return _items;
        }

        private List<_ItemizedRangePointLegendItem> _items(double start, double end)
        {
            List<_ItemizedRangePointLegendItem> _items;

            _items = new List<_ItemizedRangePointLegendItem>();
            // Each pair of neighbouring ticks becomes one range; ticks 0, 5 and 10 give 0-5 and
            // 5-10.
            List<double> ticks = (new _NumberTicksGenerator(start, end, 4)._ticks());
            if (ticks.Count > 0)
            {
                // The first range starts at the first tick, not at the data minimum.
                start = ticks[0];
            }
            switch (ticks.Count)
            {
                case 0:
                    break;
                case 1:
                    {
                        // A single tick produces one item that starts and ends at the same value.
                        ArrayExtension.push(_items, _item(null, start, start));
                        break;
                    }
                default:
                    {
                        int i = 1;
                        while (i < ticks.Count)
                        {
                            var v = ticks[i];
                            ArrayExtension.push(_items, _item(null, start, v));
                            start = v;
                            i++;
                        }
                        break;
                    }
            }

            return _items;
        }

        /// <summary>
        /// When no title is given, the label is start and end joined by a hyphen, such as 0-5. Each
        /// end is formatted with the field's format if a string formatter was found, and with plain
        /// number conversion otherwise.
        /// </summary>
        private _ItemizedRangePointLegendItem _item(string text, double start, double end)
        {
            IStringFormatting stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, this._definition._plotDefinition._pluginCollection);
            if (text == null)
            {
                if (stringFormatting == null)
                {
                    text = NumberExtension.toString(start) + "-" + NumberExtension.toString(end);
                }
                else
                {
                    text = stringFormatting.format(this._definition._fieldDefinition()._format, (DataValueType)start, null) + "-" + stringFormatting.format(this._definition._fieldDefinition()._format, (DataValueType)end, null);
                }
            }
            _ItemizedRangePointLegendItem _itemizedRangePointLegendItem = new _ItemizedRangePointLegendItem(this._legend, text, start, end, stringFormatting);
            _itemizedRangePointLegendItem._setSymbol(this._getLegendSymbol());
            return _itemizedRangePointLegendItem;
        }

        private void _assignSize()
        {
            // Items get sizes 1 to n in their current list order.
            for (int i = 0; i < this._legend.__items.Count; i++)
            {
                this._legend.__items[i]._size = i + 1;
            }
        }

        private void _sortItems()

        {
            List<_ItemizedLegendItemDataModel> items = this._legend.__items;
            ISortDefinition sortDefinition = _definition._sortDefinition();
            if (sortDefinition == null)
            {
                return;
            }
            if (sortDefinition is IFieldSortDefinition fieldSortDefinition)
            {
                // Two items are compared by merging the data slices of all points filed under each
                // item's key; an item with no points is compared as an empty list.
                ArrayExtension.sort(items, (_ItemizedLegendItemDataModel a, _ItemizedLegendItemDataModel b) =>

                {
                    _ItemizedPointLegendItemDataModel firstItem =  (_ItemizedPointLegendItemDataModel)(a);
                    _ItemizedPointLegendItemDataModel secondItem = (_ItemizedPointLegendItemDataModel)(b);
                    var firstPoints = this._legend._dataPointKeysMap._get(firstItem._dataPointKey());
                    var secondPoints = this._legend._dataPointKeysMap._get(secondItem._dataPointKey());
                    var sortingFirstList = firstPoints ?? new List<IPointView>();
                    var sortingSecondList = secondPoints ?? new List<IPointView>();
                    _DataSlicesComparer defaultComparer = _DataSlicesComparer._defaultComparer;
                    IDataSlices first = _DataSlicesUtility._merge(ArrayExtension.map(sortingFirstList, (pointView) => { return pointView._dataSlices; }));
                    IDataSlices second = _DataSlicesUtility._merge(ArrayExtension.map(sortingSecondList, (pointView) => { return pointView._dataSlices; }));
                    return defaultComparer._compare(first, second, fieldSortDefinition);
                });
            }
            // A descending sort reverses the list even when the definition is not a field sort,
            // which then reverses the range order.
            if (!sortDefinition._isAscending)
            {
                ArrayExtension.reverse(items);
            }
        }

        private void _assginColor(IPlotAreaView plotAreaView)

        {
            IColor IPointView;
            // Each item takes the next color from the iterator, so the colors follow the current
            // item order.
            foreach (_ItemizedLegendItemDataModel _ItemizedLegendItemDataModel in _legend.__items)
            {
                IPointView = this._iteratorColor(plotAreaView);
                _ItemizedLegendItemDataModel._updateColor(IPointView);
            }

        }

        private IColor _iteratorColor(IPlotAreaView plotAreaView)
        {
            var colorIterator = _getColorIterator(plotAreaView);
            return colorIterator.NextColor(true);
        }
    }
}
