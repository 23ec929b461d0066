/*
 * Builds a custom legend from the first custom legend definition. _setUp turns each configured
 * legend item into an entry with its own rule, then files each plot point under the first entry
 * whose rule accepts it. _apply reorders entries and assigns colors for color legends, then runs
 * the shared sorter and adopter steps. The field-based color sort reads the point map filled in
 * _setUp, so that map must be filled before colors are adjusted.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _MergedCustomLegendInitializer : _MergedItemizedLegendInitializer<_MergedCustomLegendDataModel, _CustomLegendEncodingDefinition, _CustomItemizedValuePointLegendItem>
    {
		public _MergedCustomLegendInitializer(IPlotAreaView plotAreaView, _MergedCustomLegendDataModel legend, List<_CustomLegendEncodingDefinition> definition) : base(plotAreaView, legend, definition)
        {
        }

        /// <summary>
        /// For example, title "High" with rule type "range" gives "High_range", so two items with
        /// the same title and rule type share a key.
        /// </summary>
        private string __key(string title,string ruleType)
        {
            return title + "_" + ruleType;
        }

        protected override void _setUp()
        {
            List<_CustomItemizedValuePointLegendItem> items = new List<_CustomItemizedValuePointLegendItem>();
            List<IConfigPluginOption> plugins = _plotAreaView._getDefinition()._plotAreaOption.plugins;
            PluginCollection pluginCollection = _plotAreaView._getDefinition()._pluginCollection;
            // Only the first definition is read, so further definitions in the list do not shape
            // the items.
            _CustomLegendEncodingDefinition definition = _definitions.get(0);
            List<ILegendItemEncodingOption> legendItems = definition._getCustomLegendItems();
            // One string formatter is built before the loop and shared by every item created
            // below.
            IStringFormatting stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, definition._plotDefinition._pluginCollection);
            foreach (var item in legendItems)
            {
                string key = __key(item.title, item.ruleType);
                ICustomLegendItemRule rule = _BuildInCustomLegendItemRuleBuilderCollection._defaultBuildInCustomLegendItemRuleBuilders()._rule(
                    definition._plotDefinition,
                    item.ruleType,
                    plugins,
                    pluginCollection
                );

                _CustomItemizedValuePointLegendItem legend = new _CustomItemizedValuePointLegendItem(
                    _mergedLegend,
                    item.title,
                    rule,
                    key,
                    stringFormatting
                );

                legend._setSymbol(_getLegendSymbol());
                items.push(legend);
            }
            // Each point from the data-points policy is tested against the items in their
            // configured order.
            foreach (var p in _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(_mergedLegend,
                       plugins,
                       pluginCollection)._getPointViews(_plotAreaView, _mergedLegend))
            {
                foreach (var item in items)
                {
                    if (item.rule.conformity(p))
                    {
                        var key = item._dataPointKey();
                        var _item = _mergedLegend._dataPointKeysMap._get(key);
                        if (_item == null)
                        {
                            _item = new List<IPointView>();
                            _mergedLegend._dataPointKeysMap._set(key, _item);
                        }
                        _item.push(p);
                        // Stopping at the first match files a point under at most one item, and
                        // points that no rule accepts are left out of the map.
                        break;
                    }
                }
            }
            // The items reach the merged legend only after every point has been mapped.
            _mergedLegend.__items.push(items.toArray());
        }

        protected override void _apply()
        {
            // Colors are handed out before the sorter runs, so the sorter's later reordering does
            // not change which color an item holds.
            if (_LegendUtility._isType(_mergedLegend, LegendType.Color))
            {
                adjustColor(_plotAreaView);
            }
            _sortItemsBySorter(_plotAreaView);
            _adopterApply(_plotAreaView);
        }

        private void adjustColor(IPlotAreaView plotAreaView)
        {
            // Sorting first makes fallback colors from the iterator follow the sorted order.
            sortColor();

            foreach (var item in _mergedLegend.__items)
            {
                IColor color = _getColorProvider()._colorWithValue(item.key);
                // An item whose key has a provider color keeps that color, so only unmatched items
                // draw from the iterator.
                if (color == null)
                {
                    color = nextColor(plotAreaView);
                }

                item._updateColor(color);
            }
        }

        private void sortColor()
        {
            ISortDefinition sortDefinition = _definitions.get(0)._sortDefinition;
            // Without a sort definition the items keep the order they had after setup.
            if (sortDefinition == null)
            {
                return;
            }

            List<_CustomItemizedValuePointLegendItem> _sortedItems = _mergedLegend.__items;
            // A field sort compares the merged data slices of each item's mapped points, and any
            // other sort definition compares the item keys.
            var sortField = sortDefinition as IFieldSortDefinition;

            if (sortField != null)
            {
                _sortedItems.sort((a, b) =>
                {
                    // An item with no mapped points is compared as if it had an empty point list.
                    var rowA = _mergedLegend._dataPointKeysMap._get(a._dataPointKey()) ?? new List<IPointView>();
                    var rowB = _mergedLegend._dataPointKeysMap._get(b._dataPointKey()) ?? new List<IPointView>();
                    return _DataSlicesComparer._defaultComparer._compare(_DataSlicesUtility._merge(rowA.map(point => point._dataSlices)), _DataSlicesUtility._merge(rowB.map(point => point._dataSlices)), sortField);
                });
            }
            else
            {
                _sortedItems.sort((a, b) =>
                {
                    // Null keys come first, and other keys compare case-insensitively, so "apple"
                    // sorts before "Banana".
                    if (a.key == b.key) return 0;
                    if (a.key == null) return -1;
                    if (b.key == null) return 1;
                    return a.key.toLowerCase().localeCompare(b.key.toLowerCase());
                });
            }

            // Descending order comes from reversing the ascending result, which also moves null
            // keys to the end.
            if (!sortDefinition._isAscending)
            {
                _sortedItems.reverse();
            }
        }

        private IColor nextColor(IPlotAreaView plotAreaView)
        {
            return _getColorIterator(plotAreaView).NextColor(true);
        }
    }
}
