/*
 * Builds and colours the items of a merged custom legend. During set-up, each custom legend rule
 * from the first legend definition becomes one legend item. Every point view supplied by the
 * data-points policy is then filed, in the legend's data-point key map, under the first item whose
 * rule it matches. When applied, a colour legend is first sorted by its own sort definition and
 * coloured, and then the items pass through the plugin sorter and the adopter step. The field sort
 * reads the point groups built in set-up, so set-up must run before apply.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MergedCustomLegendInitializer: _MergedItemizedLegendInitializer < _MergedCustomLegendDataModel, _CustomLegendEncodingDefinition, _CustomItemizedValuePointLegendItem > {
        public
        _MergedCustomLegendInitializer(IPlotAreaView plotAreaView, _MergedCustomLegendDataModel legend, List <_CustomLegendEncodingDefinition> definition): base(plotAreaView, legend, definition)
        {
        }
        /// <summary>
        /// The item key joins title and rule type with an underscore, so "Sales" and "High" give
        /// "Sales_High"; two rule items with the same title and type get the same key.
        /// </summary>
        private string
        _itemKey(string title, string ruleType)
        {
            return (title + '_' + ruleType);
        }
        protected override void
        _setUp()
        {
            var merged = new List <_CustomItemizedValuePointLegendItem>();
            var plugins = this._plotAreaView._getDefinition()._plotAreaOption.plugins;
            var pluginCollection = this._plotAreaView._getDefinition()._pluginCollection;
            // Only the first definition is read; its rule items and plot plugin collection drive
            // every item built here.
            var def = ArrayExtension.get(this._definitions, 0);
            var legends = def._getCustomLegendItems();
            var stringFormattingBuilder = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, def._plotDefinition._pluginCollection);
            foreach (var ruleItem in legends) {
                var key = this._itemKey(ruleItem.title, ruleItem.ruleType);
                var rule = _BuildInCustomLegendItemRuleBuilderCollection._defaultBuildInCustomLegendItemRuleBuilders()._rule(def._plotDefinition, ruleItem.ruleType, plugins, pluginCollection);
                var customLegend = new _CustomItemizedValuePointLegendItem(this._mergedLegend, ruleItem.title, rule, key, stringFormattingBuilder);
                customLegend._setSymbol(this._getLegendSymbol());
                // Items keep the order of the rule items; _sortItems and the plugin sorter may
                // reorder them later.
                ArrayExtension.push(merged, new[] { customLegend });
            }
            var policyBuildert = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(this._mergedLegend, plugins, pluginCollection);
            var view = policyBuildert._getPointViews(this._plotAreaView, this._mergedLegend);
            foreach (var item in view) {
                var ruleTypes = merged;
                // Rules are tried in item order and the loop stops at the first match, so a point
                // that fits several rules counts only for the earliest one, and a point that fits
                // none is left out of the map.
                foreach (var ruleType in ruleTypes) {
                    if (ruleType.rule.conformity(item)) {
                        var dataPointKey = ruleType._dataPointKey();
                        var dataSlices = this._mergedLegend._dataPointKeysMap._get(dataPointKey);
                        // Point lists are created lazily, so an item whose rule matched no point
                        // has no entry in the map.
                        if (dataSlices == null) {
                            dataSlices = new List <IPointView>();
                            this._mergedLegend._dataPointKeysMap._set(dataPointKey, dataSlices);
                        }
                        ArrayExtension.push(dataSlices, new[] { item });
                        break;
                    }
                }
            }
            // Items are appended only once the map is filled, after every point has been tested.
            ArrayExtension.push(this._mergedLegend.__items, ArrayExtension.toArray(merged));
        }
        protected override void
        _apply()
        {
            // Only colour legends sort and recolour here; other legend types go straight to the
            // plugin sorter.
            if (_LegendUtility._isType(this._mergedLegend, LegendType.Color)) {
                this._updateItemColors(this._plotAreaView);
            }
            this._sortItemsBySorter(this._plotAreaView);
            this._adopterApply(this._plotAreaView);
        }
        private void
        _updateItemColors(IPlotAreaView plotAreaView)
        {
            // Sorting first makes colours taken from the iterator fall to items in sorted order.
            this._sortItems();
            foreach (var i in this._mergedLegend.__items) {
                var color = this._getColorProvider()._colorWithValue((DataValueType)i.key);
                if (color == null) {
                    // An item with no colour from the provider takes the next colour from the
                    // iterator, so fallback colours depend on item order.
                    color = this._nextColor(plotAreaView);
                }
                i._updateColor(color);
            }
        }
        private void
        _sortItems()
        {
            var items = this._mergedLegend.__items;
            var sortDefinition = ArrayExtension.get(this._definitions, 0)._sortDefinition;
            if (sortDefinition != null) {
                if (sortDefinition is IFieldSortDefinition) {
                    var axis = sortDefinition as IFieldSortDefinition;
                    // For a field sort, each item's matched points are merged into one data-slice
                    // set and compared on the sort axis; an item with no map entry compares as an
                    // empty list.
                    ArrayExtension.sort(items, new Func<_CustomItemizedValuePointLegendItem, _CustomItemizedValuePointLegendItem, double>((a, b) => {
                        var first = this._mergedLegend._dataPointKeysMap._get(a._dataPointKey()) ?? new List <IPointView>();
                        var second = this._mergedLegend._dataPointKeysMap._get(b._dataPointKey()) ?? new List <IPointView>();
                        var dataSlices = _DataSlicesUtility._merge(ArrayExtension.map<IDataSlices, IPointView>(first, p => p._dataSlices));
                        var dataSlices2 = _DataSlicesUtility._merge(ArrayExtension.map<IDataSlices, IPointView>(second, p => p._dataSlices));
                        return _DataSlicesComparer._defaultComparer._compare(dataSlices, dataSlices2, axis);
                    }));
                }
                else {
                    ArrayExtension.sort(items, new Comparison<_CustomItemizedValuePointLegendItem>((a, b) => {
                        // Otherwise keys compare case-insensitively by locale, with null keys
                        // placed last: "b", null, "A" sorts to "A", "b", null.
                        if (a.key == b.key) return 0;
                        if (a.key == null) return 1;
                        if (b.key == null) return -1;
                        return StringExtension.localeCompare(StringExtension.toLowerCase(a.key), StringExtension.toLowerCase(b.key));
                    }));
                }
                // Descending order reverses the ascending result, which also moves null keys to
                // the front: null, "b", "A".
                if (!sortDefinition._isAscending) {
                    ArrayExtension.reverse(items);
                }
            }
        }
        private IColor
        _nextColor(IPlotAreaView plotAreaView)
        {
            return this._getColorIterator(plotAreaView)._next(true);
        }
    }
}
