/*
 * Turns one numeric encoding into a range legend. _setUp first takes the aggregated value of every
 * point view that belongs to the first definition's plot and finds their min and max. It cuts that
 * span into consecutive range items, using the legend's configured ranges, bin steps or generated
 * ticks. It then files each point view under the first item whose range holds its value, in the
 * legend's _dataPointKeysMap, and appends the items to __items. _apply must run afterwards because
 * it sizes, sorts and colors the items that _setUp stored.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _MergedRangeLegendInitializer : _MergedItemizedLegendInitializer<_MergedRangeLegendDataModel, _NumbericBaseLegendEncodingDefinition, _ItemizedRangePointLegendItem>
    {
        public _MergedRangeLegendInitializer(IPlotAreaView plotAreaView, _MergedRangeLegendDataModel legend, System.Collections.Generic.List<_NumbericBaseLegendEncodingDefinition> definition) : base(plotAreaView, legend, definition)
        {

        }

        /// <summary>
        /// Aggregates the definition's data field with the definition's aggregate and passes null
        /// for the last argument; both passes in _setUp read values through this method.
        /// </summary>
        private System.Nullable<double> GetValue(IPointView pointView, _NumbericBaseLegendEncodingDefinition definition)
        {
            return pointView._getAggregateValue(definition._fieldDefinition()._dataField, new System.Nullable<GrapeCity.DataVisualization.Options.Aggregate>(definition._aggregate()), default(System.Nullable<int>));
        }

        protected override void _setUp()
        {
            System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> plugins = _plotAreaView._getDefinition()._plotAreaOption.plugins;
            PluginCollection pluginCollection = _plotAreaView._getDefinition()._pluginCollection;
            // The built-in points policy chosen for this legend, its plugins and its plugin
            // collection supply the candidate point views.
            System.Collections.Generic.List<IPointView> pointViews = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(_mergedLegend, plugins, pluginCollection)._getPointViews(_plotAreaView, _mergedLegend);
            // Only the first encoding definition drives the min/max, the bucketing and the item
            // titles.
            _NumbericBaseLegendEncodingDefinition definition = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<_NumbericBaseLegendEncodingDefinition>(_definitions, 0);
            IPlotDefinition plotDefinition = definition._plotDefinition;
            System.Nullable<double> min = default(System.Nullable<double>);
            System.Nullable<double> max = default(System.Nullable<double>);

            foreach (IPointView pointView in pointViews)
            {
                // Points drawn by another plot are left out, so they don't widen the span.
                if (pointView._getPlotView()._getDefinition() != plotDefinition)
                    continue;

                System.Nullable<double> value = this.GetValue(pointView, definition);
                // Missing and NaN values are skipped, so for the values 3, NaN and 7 the span is
                // min 3 and max 7.
                if (!value.HasValue || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(value))
                    continue;

                if (!max.HasValue || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(max) || max < value)
                    max = value;

                if (!min.HasValue || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(min) || min > value)
                    min = value;
            }

            // If no point had a usable value, min and max stay null and BuildItems returns no
            // items, so the loop below records nothing.
            System.Collections.Generic.List<_ItemizedRangePointLegendItem> items = this.BuildItems(min, max);

            foreach (IPointView pointView in pointViews)
            {
                System.Nullable<double> value = this.GetValue(pointView, definition);
                if (!value.HasValue || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(value))
                    continue;

                // Buckets are half-open, start <= value < end, except the last one, which also
                // includes its end. With [0,10) and [10,20], the value 10 falls in the second item
                // and 20 falls in the last.
                for (int index = 0; index < items.Count; index++)
                {
                    _ItemizedRangePointLegendItem itemizedRangePointLegendItem = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<_ItemizedRangePointLegendItem>(items, index);
                    if (!(itemizedRangePointLegendItem.start <= value))
                        continue;

                    bool isInRange = index == items.Count - 1 ? value <= itemizedRangePointLegendItem.end : value < itemizedRangePointLegendItem.end;
                    if (!isInRange)
                        continue;

                    GrapeCity.DataVisualization.Options.DataValueType key = itemizedRangePointLegendItem._dataPointKey();
                    // The item's data point key maps to the list of point views it covers; the
                    // list is created the first time a point lands in that item.
                    System.Collections.Generic.List<IPointView> keyedPointViews = _mergedLegend._dataPointKeysMap._get(key);
                    if (keyedPointViews == null)
                    {
                        keyedPointViews = new System.Collections.Generic.List<IPointView>();
                        _mergedLegend._dataPointKeysMap._set(key, keyedPointViews);
                    }

                    keyedPointViews.Add(pointView);
                    // The break stops at the first matching item, so each point view is recorded
                    // under at most one key.
                    break;
                }
            }

            // Items are appended to __items rather than replacing it; _applySize, SortItems and
            // ApplyColors all work on that list.
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<_ItemizedRangePointLegendItem>(_mergedLegend.__items, GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray<_ItemizedRangePointLegendItem>(items));
        }

        /// <summary>
        /// The order of steps matters: sizes are set while the items are still in build order,
        /// colors are handed out after SortItems, and then the sorter and the adopter run last.
        /// </summary>
        protected override void _apply()
        {
            if (_LegendUtility._isType(_mergedLegend, new System.Nullable<GrapeCity.DataVisualization.Options.LegendType>(GrapeCity.DataVisualization.Options.LegendType.Size)))
                this._applySize();

            this.SortItems();

            if (_LegendUtility._isType(_mergedLegend, new System.Nullable<GrapeCity.DataVisualization.Options.LegendType>(GrapeCity.DataVisualization.Options.LegendType.Color)))
                this.ApplyColors(_plotAreaView);

            this._sortItemsBySorter(_plotAreaView);
            this._adopterApply(_plotAreaView);
        }

        /// <summary>
        /// Chooses how to split [min, max]. Configured ranges win, then a bin encoding's steps, and
        /// otherwise generated ticks.
        /// </summary>
        private System.Collections.Generic.List<_ItemizedRangePointLegendItem> BuildItems(System.Nullable<double> min, System.Nullable<double> max)
        {
            GrapeCity.DataVisualization.Options.ILegendOption legendOption = _mergedLegend._option;
            // With no data there is nothing to split, so the result is an empty list.
            if (!min.HasValue || !max.HasValue)
                return new System.Collections.Generic.List<_ItemizedRangePointLegendItem>();

            double start = _NativeExtension._toNonNullNumber(min, 0.0d);
            double end = _NativeExtension._toNonNullNumber(max, 0.0d);

            if (legendOption != null && legendOption.ranges != null && legendOption.ranges.Count > 0)
                return this.BuildItemsFromRanges(start, end, legendOption.ranges);

            _NumbericBaseLegendEncodingDefinition encodingDefinition = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<_NumbericBaseLegendEncodingDefinition>(_definitions, 0);
            if (encodingDefinition is _BinItemizedRangeLegendEncodingDefinition binDefinition)
            {
                System.Collections.Generic.List<double> steps = binDefinition._binFieldDefinition().binDataField().toSteps(start, end);
                return this.BuildItemsFromSteps(start, end, steps);
            }

            return this.BuildItemsFromTicks(start, end);
        }

        /// <summary>
        /// Walks the ranges in ascending "to" order while current holds the start of the next item.
        /// With min 5, max 50 and ranges to=10, to=30 and an open range titled High, the items are
        /// [5,10], [10,30] and High [30,50].
        /// </summary>
        private System.Collections.Generic.List<_ItemizedRangePointLegendItem> BuildItemsFromRanges(double min, double max, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.ILegendRangeOption> ranges)
        {
            System.Collections.Generic.List<_ItemizedRangePointLegendItem> itemizedRangePointLegendItemList = new System.Collections.Generic.List<_ItemizedRangePointLegendItem>();
            System.Collections.Generic.List<GrapeCity.DataVisualization.Options.ILegendRangeOption> copiedRanges = GrapeCity.DataVisualization.TypeScript.ArrayExtension.concat<GrapeCity.DataVisualization.Options.ILegendRangeOption>(new System.Collections.Generic.List<GrapeCity.DataVisualization.Options.ILegendRangeOption>(), ranges);
            System.Collections.Generic.List<GrapeCity.DataVisualization.Options.ILegendRangeOption> sortedRanges = GrapeCity.DataVisualization.TypeScript.ArrayExtension.sort<GrapeCity.DataVisualization.Options.ILegendRangeOption>(copiedRanges, new System.Comparison<GrapeCity.DataVisualization.Options.ILegendRangeOption>(CompareRangeOptions));
            double current = min;

            foreach (GrapeCity.DataVisualization.Options.ILegendRangeOption legendRangeOption in sortedRanges)
            {
                double? to = legendRangeOption.to;
                if (to.HasValue)
                {
                    // A range ending at or below min adds no item. Once current has moved past
                    // max, every later bounded range is skipped too.
                    if (to.Value <= min || current > max)
                        continue;

                    // A bounded range always starts at current, not at any lower bound of its own,
                    // so the items touch without gaps.
                    itemizedRangePointLegendItemList.Add(this.CreateItem(legendRangeOption.title, current, to.Value));
                    current = to.Value;
                }
                else
                {
                    // An open-ended range fills from current up to max. It adds nothing once max
                    // is reached, unless it would be the only item.
                    if (!(current < max) && itemizedRangePointLegendItemList.Count != 0)
                        break;

                    itemizedRangePointLegendItemList.Add(this.CreateItem(legendRangeOption.title, current, max));
                    current = max;
                }
            }

            // Values above the last configured bound still get an untitled item reaching up to
            // max.
            if (current < max)
                itemizedRangePointLegendItemList.Add(this.CreateItem((string) null, current, max));

            return itemizedRangePointLegendItemList;
        }

        /// <summary>
        /// Sorts ranges without a "to" after all bounded ones, and bounded ones in ascending "to"
        /// order.
        /// </summary>
        private static int CompareRangeOptions(GrapeCity.DataVisualization.Options.ILegendRangeOption left, GrapeCity.DataVisualization.Options.ILegendRangeOption right)
        {
            if (!left.to.HasValue)
                return 1;
            if (!right.to.HasValue)
                return -1;
            if (left.to.Value > right.to.Value)
                return 1;
            return left.to.Value < right.to.Value ? -1 : 0;
        }

        /// <summary>
        /// Each step above the running start closes an item, and steps at or below it are skipped.
        /// With start 0, steps 0, 10 and 20, and max 25, the items are [0,10], [10,20] and [20,25].
        /// </summary>
        private System.Collections.Generic.List<_ItemizedRangePointLegendItem> BuildItemsFromSteps(double min, double max, System.Collections.Generic.List<double> steps)
        {
            System.Collections.Generic.List<_ItemizedRangePointLegendItem> itemizedRangePointLegendItemList = new System.Collections.Generic.List<_ItemizedRangePointLegendItem>();
            double start = GrapeCity.DataVisualization.TypeScript.Math.a(min, GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(steps, 0));
            using (System.Collections.Generic.List<double>.Enumerator enumerator = steps.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    double current = enumerator.Current;
                    if (current > start)
                    {
                        itemizedRangePointLegendItemList.Add(this.CreateItem((string) null, start, current));
                        start = current;
                    }
                }
            }
            // Adds a final item when the last step stops short of max.
            if (start < max)
                itemizedRangePointLegendItemList.Add(this.CreateItem((string) null, start, max));
            return itemizedRangePointLegendItemList;
        }

        private System.Collections.Generic.List<_ItemizedRangePointLegendItem> BuildItemsFromTicks(double min, double max)
        {
            System.Collections.Generic.List<_ItemizedRangePointLegendItem> itemizedRangePointLegendItemList = new System.Collections.Generic.List<_ItemizedRangePointLegendItem>();
            // The tick generator gets min, max and 4.0, and each pair of neighbouring ticks
            // becomes one item.
            System.Collections.Generic.List<double> doubleList = new _NumberTicksGenerator(min, max, 4.0d)._ticks();
            if (doubleList.Count > 1)
            {
                double start = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(doubleList, 0);
                // The ticks 0, 5 and 10 give the items [0,5] and [5,10].
                for (int index = 1; index < doubleList.Count; ++index)
                {
                    double end = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(doubleList, index);
                    itemizedRangePointLegendItemList.Add(this.CreateItem((string) null, start, end));
                    start = end;
                }
            }
            else if (doubleList.Count > 0)
            {
                itemizedRangePointLegendItemList.Add(this.CreateItem((string) null, GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(doubleList, 0), GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(doubleList, 0)));
            }
            return itemizedRangePointLegendItemList;
        }

        private _ItemizedRangePointLegendItem CreateItem(string title, double start, double end)
        {
            _NumbericBaseLegendEncodingDefinition encodingDefinition = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<_NumbericBaseLegendEncodingDefinition>(_definitions, 0);
            IStringFormatting stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating((string) null, GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<_NumbericBaseLegendEncodingDefinition>(_definitions, 0)._plotDefinition._pluginCollection);
            // An untitled item is named "start-end". When a string formatting is found, both
            // bounds go through the field's format; otherwise plain number text is used, so 0 and
            // 10 become "0-10".
            if (title == null)
            {
                title = stringFormatting == null ? (GrapeCity.DataVisualization.TypeScript.NumberExtension.toString(start) + "-" + GrapeCity.DataVisualization.TypeScript.NumberExtension.toString(end)) : (stringFormatting.format(encodingDefinition._fieldDefinition()._format, (GrapeCity.DataVisualization.Options.DataValueType) start, (System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption>) null) + "-" + stringFormatting.format(encodingDefinition._fieldDefinition()._format, (GrapeCity.DataVisualization.Options.DataValueType) end, (System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption>) null));
            }
            // The same string formatting is passed to the item, and every item gets the legend's
            // shared symbol.
            _ItemizedRangePointLegendItem itemizedRangePointLegendItem = new _ItemizedRangePointLegendItem(_mergedLegend, title, start, end, stringFormatting);
            itemizedRangePointLegendItem._setSymbol(_getLegendSymbol());
            return itemizedRangePointLegendItem;
        }

        /// <summary>
        /// Sets sizes 1, 2, 3 and so on in the current list order. _apply calls this before
        /// sorting, so each size stays with its range while the items are reordered.
        /// </summary>
        public void _applySize()
        {
            System.Collections.Generic.List<_ItemizedRangePointLegendItem> list = _mergedLegend.__items;
            int index = 0;
            while (index < list.Count)
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<_ItemizedRangePointLegendItem>(list, index)._size = new System.Nullable<double>(index + 1.0d);
                ++index;
            }
        }

        /// <summary>
        /// With no sort definition, the build order (ascending ranges) is kept.
        /// </summary>
        private void SortItems()
        {
            System.Collections.Generic.List<_ItemizedRangePointLegendItem> list = _mergedLegend.__items;
            ISortDefinition sortDefinition = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<_NumbericBaseLegendEncodingDefinition>(_definitions, 0)._sortDefinition();
            if (sortDefinition == null)
                return;

            if (sortDefinition is IFieldSortDefinition fieldSortDefinition)
            {
                // A field sort compares the merged data slices of the points filed under each
                // item; an item with no recorded points is compared using an empty list.
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.sort<_ItemizedRangePointLegendItem>(list, (System.Func<_ItemizedRangePointLegendItem, _ItemizedRangePointLegendItem, double>) ((left, right) =>
                {
                    System.Collections.Generic.List<IPointView> leftPoints = this._mergedLegend._dataPointKeysMap._get(left._dataPointKey());
                    System.Collections.Generic.List<IPointView> rightPoints = this._mergedLegend._dataPointKeysMap._get(right._dataPointKey());
                    return _DataSlicesComparer._defaultComparer._compare(_DataSlicesUtility._merge(GrapeCity.DataVisualization.TypeScript.ArrayExtension.map<IDataSlices, IPointView>(leftPoints == null ? (System.Collections.Generic.List<IPointView>) new System.Collections.Generic.List<IPointView>() : leftPoints, (System.Func<IPointView, IDataSlices>) (pointView => pointView._dataSlices))), _DataSlicesUtility._merge(GrapeCity.DataVisualization.TypeScript.ArrayExtension.map<IDataSlices, IPointView>(rightPoints == null ? (System.Collections.Generic.List<IPointView>) new System.Collections.Generic.List<IPointView>() : rightPoints, (System.Func<IPointView, IDataSlices>) (pointView => pointView._dataSlices))), fieldSortDefinition);
                }));
            }

            // Descending order is produced by reversing whatever order came before, whether or not
            // a field sort ran.
            if (!sortDefinition._isAscending)
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.reverse<_ItemizedRangePointLegendItem>(list);
        }

        /// <summary>
        /// Colors are taken one per item, in the order left by SortItems.
        /// </summary>
        private void ApplyColors(IPlotAreaView plotAreaView)
        {
            using (System.Collections.Generic.List<_ItemizedRangePointLegendItem>.Enumerator enumerator = _mergedLegend.__items.GetEnumerator())
            {
                while (enumerator.MoveNext())
                    enumerator.Current._updateColor(this.NextColor(plotAreaView));
            }
        }

        private IColor NextColor(IPlotAreaView plotAreaView)
        {
            // Passes true to _next on the area's color iterator for each color requested.
            return this._getColorIterator(plotAreaView)._next(true);
        }
    }
}
