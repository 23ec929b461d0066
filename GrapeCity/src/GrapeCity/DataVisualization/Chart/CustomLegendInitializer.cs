/*
 * Builds a legend whose entries are defined by rules rather than by distinct data values. Setup
 * turns each configured custom entry into a legend item holding a rule. It then walks the plot's
 * data point views and files each point under the first item whose rule accepts it, in the
 * legend's key-to-points map. Apply colors a color-type legend by ordering the items and then
 * giving each one either a provider color for its key or the next iterator color. The plugin
 * sorter and the adopter run after that. Apply reads the items and the key map that setup fills,
 * so setup has to run first.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class CustomLegendInitializer : _ItemizedLegendInitializer<_CustomValueDataPointItemizedLegendDataModel, _CustomLegendEncodingDefinition>
    {
        public CustomLegendInitializer(IPlotAreaView plotAreaView, _CustomValueDataPointItemizedLegendDataModel legend, _CustomLegendEncodingDefinition definition)
            : base(plotAreaView, legend, definition)
        {

        }
        /// <summary>
        /// The name is the title and the rule type joined by an underscore: title "High" with rule
        /// type "gt" gives "High_gt". Two entries with the same title and rule type get the same
        /// name.
        /// </summary>
        private string _toName(string title, string ruleType)
        {
            return title + "_" + ruleType;
        }
        protected override void _setUp()
        {
            var legendItems = new List<_CustomItemizedValuePointLegendItem>();
            var configPluginOptions = this._plotAreaView._getDefinition()._plotAreaOption.plugins;
            var pluginCollection = this._plotAreaView._getDefinition()._pluginCollection;

            var legendItemEncodingOptions = this._definition._getCustomLegendItems();
            // One string formatter is built here, with no format passed, and every item created
            // below shares it.
            var stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, this._definition._plotDefinition._pluginCollection);
            foreach (var legendItemEncodingOption in legendItemEncodingOptions)
            {
                var name = this._toName(legendItemEncodingOption.title, legendItemEncodingOption.ruleType);
                // The rule is picked from the built-in rule builders by the entry's rule type. The
                // builders also receive the plot definition and the plugin settings.
                var customLegendItemRule = _BuildInCustomLegendItemRuleBuilderCollection._defaultBuildInCustomLegendItemRuleBuilders()._rule(this._definition._plotDefinition, legendItemEncodingOption.ruleType, configPluginOptions, pluginCollection);
                var item = new _CustomItemizedValuePointLegendItem(
                    this._legend,
                    legendItemEncodingOption.title,
                    customLegendItemRule,
                    name,
                    stringFormatting);
                // Every item gets the same symbol from the base class.
                item._setSymbol(this._getLegendSymbol());
                ArrayExtension.push(legendItems, 
                    item);
            }

            // The data-points policy for this legend supplies the point views. Each point is
            // matched against the items in their configured order.
            foreach (var dataPointView in _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(this._legend, configPluginOptions, pluginCollection)._getPointViews(this._plotAreaView, this._legend))
            {
                foreach (var legendItem in legendItems)
                {
                    var rule = (legendItem as _CustomItemizedValuePointLegendItem).rule;
                    var satisfied = rule.conformity(dataPointView);
                    // A point that fails this rule is tried against the next item. A point that no
                    // rule accepts is left out of the map entirely.
                    if (!satisfied)
                    {
                        continue;
                    }
                    var key = legendItem._dataPointKey();
                    // The list for a key is created on first use, so items with equal keys share
                    // one list.
                    var dataPoints = this._legend._dataPointKeysMap._get(key);
                    if (dataPoints == null)
                    {
                        dataPoints = new List<IPointView>();
                        this._legend._dataPointKeysMap._set(key, dataPoints);
                    }
                    ArrayExtension.push(dataPoints, dataPointView);
                    // Stopping at the first match files each point under one item only, so earlier
                    // entries win when rules overlap.
                    break;
                }
            }

            var items = this._legend.__items;
            // Items are added to the legend's own list only after every point has been matched.
            _ItemizedLegendItemDataModel[] itemArray = ArrayExtension.toArray(legendItems);
            ArrayExtension.push(items, itemArray);
        }
        protected override void _apply()
        {
            // Colors are assigned only for a color-type legend. Other legend types go straight to
            // sorting.
            if (_LegendUtility._isType(this._legend, LegendType.Color))
            {
                this._updateColor(this._plotAreaView);
            }

            // The plugin sorter runs after coloring, so it can reorder items without changing the
            // colors they were already given.
            this._sortItemsBySorter(this._plotAreaView);

            this._adopterApply(this._plotAreaView);
        }
        private void _updateColor(IPlotAreaView plotAreaView)
        {
            // Items are ordered before coloring so that colors taken from the iterator follow the
            // sorted order.
            this._sortGroup();
            foreach (var item in this._legend.__items)
            {
                IColor color;
                // Items that are not custom value items simply take the next iterator color.
                if (!(item is _CustomItemizedValuePointLegendItem))
                {
                    item._updateColor(this._getNextColor(plotAreaView));
                    continue;
                }
                // A color the provider maps to the item's key is used first. When the provider
                // returns null, the next iterator color is used instead, which advances the
                // iterator.
                var dataPointColor = this._getColorProvider()._colorWithValue((item as _CustomItemizedValuePointLegendItem).key);
                if (dataPointColor != null)
                {
                    color = dataPointColor;
                }
                else
                {
                    color = this._getNextColor(plotAreaView);
                }
                (item as _CustomItemizedValuePointLegendItem)._updateColor(color);
            }
        }
        private void _sortGroup()
        {
            var sortDefinition = this._definition._sortDefinition;
            // Without a sort definition the items keep their setup order.
            if (sortDefinition == null)
            {
                return;
            }
            var items = this._legend.__items;
            if (!(sortDefinition is IFieldSortDefinition))
            {
                // Items are sorted by key with a case-insensitive locale compare. A null key sorts
                // after any non-null key, and equal keys, including two nulls, compare as zero.
                ArrayExtension.sort(items, (a, b) =>
                {
                    var aItem = a as _CustomItemizedValuePointLegendItem;
                    var bItem = b as _CustomItemizedValuePointLegendItem;
                    if (aItem.key == bItem.key)
                    {
                        return 0;
                    }
                    if (aItem.key == null)
                    {
                        return 1;
                    }
                    if (bItem.key == null)
                    {
                        return -1;
                    }
                    return StringExtension.localeCompare(StringExtension.toLowerCase(aItem.key), StringExtension.toLowerCase(bItem.key));
                });
            }
            else
            {
                var fieldSortDefinition = sortDefinition as IFieldSortDefinition;
                ArrayExtension.sort(items,
                    (a, b) =>
                    {

                        // Items are compared by the merged data slices of the points filed under
                        // each one. An item with no entry in the map is treated as having no
                        // points.
                        var aItemDataPoints = this._legend._dataPointKeysMap._get((a as _ItemizedPointLegendItemDataModel)._dataPointKey());
                        var bItemDataPoints = this._legend._dataPointKeysMap._get((b as _ItemizedPointLegendItemDataModel)._dataPointKey());
                        if (aItemDataPoints == null)
                        {
                            aItemDataPoints = new List<IPointView>();
                        }
                        if (bItemDataPoints == null)
                        {
                            bItemDataPoints = new List<IPointView>();
                        }

                        return _DataSlicesComparer._defaultComparer._compare(_DataSlicesUtility._merge(ArrayExtension.map(aItemDataPoints, (tier) =>
                        {
                            return tier._dataSlices;
                        })),
                         _DataSlicesUtility._merge(ArrayExtension.map(bItemDataPoints,
                         (tier) => { return tier._dataSlices; })),
                            fieldSortDefinition);
                    });
            }
            // Both comparers yield ascending order, so descending order is made by reversing
            // afterwards. The reversal also moves null keys to the front.
            if (!sortDefinition._isAscending)
            {
                ArrayExtension.reverse(items);
            }
        }
        /// <summary>
        /// Each call advances the color iterator by one color, so the order of calls decides which
        /// item gets which color.
        /// </summary>
        private IColor _getNextColor(IPlotAreaView plotAreaView)
        {
            return this._getColorIterator(plotAreaView).NextColor(true);
        }
    }
}
