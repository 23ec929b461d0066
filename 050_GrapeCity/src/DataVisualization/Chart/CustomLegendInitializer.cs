/*
 * Builds a legend whose items come from the definition's custom legend items, and colors and
 * orders those items. _setUp creates one item per custom entry, each with a rule from the built-in
 * rule builders. It then files every point view under the data point key of the first item whose
 * rule accepts it, in the legend's _dataPointKeysMap, and appends the items to the legend. _apply
 * reads that map when it sorts, so _setUp must run first. For a Color legend, _apply sorts and
 * colors the items, then applies the configured sorter policy and the adopter.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.Chart._DataSlicesComparer;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Initializer for custome legend.
    /// </summary>
    public class CustomLegendInitializer : _ItemizedLegendInitializer<_CustomValueDataPointItemizedLegendDataModel, _CustomLegendEncodingDefinition>
    {
        /// <summary>
        /// CustomLegendInitializer constructor.
        /// </summary>
        /// <param name="plotAreaView"></param>
        /// <param name="legend"></param>
        /// <param name="definition"></param>
        public CustomLegendInitializer(IPlotAreaView plotAreaView, _CustomValueDataPointItemizedLegendDataModel legend, _CustomLegendEncodingDefinition definition)
        : base(plotAreaView, legend, definition)
        {
        }

        /// <summary>
        /// Joins the two parts with an underscore, e.g. title "A" and rule type "B" give "A_B".
        /// </summary>
        private string _itemKey(string itemName, string colorIndex)
        {
            return itemName + "_" + colorIndex;
        }

        protected override void _setUp()
        {
            var valuePointlItemMap = new List<_CustomItemizedValuePointLegendItem>();

            var plugins = _plotAreaView._getDefinition()._plotAreaOption.plugins;
            var provider = _plotAreaView._getDefinition()._pluginCollection;

            var customLegendItems = _definition._getCustomLegendItems();
            // One format builder is made here and shared by every item created in the loop.
            var stringFormatBuilder = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, _definition._plotDefinition._pluginCollection);
            foreach (var item in customLegendItems)
            {
                // Two entries with the same title and rule type get the same key.
                var key = _itemKey(item.title, item.ruleType);

                var rule = _BuildInCustomLegendItemRuleBuilderCollection._defaultBuildInCustomLegendItemRuleBuilders()._rule(_definition._plotDefinition, item.ruleType, plugins, provider);
                var l = new _CustomItemizedValuePointLegendItem(_legend, item.title, rule, key, stringFormatBuilder);
                l._setSymbol(_getLegendSymbol());
                valuePointlItemMap.push(l);
            }

            var pointViews = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(_legend, plugins, provider)._getPointViews(_plotAreaView, _legend);
            foreach (var pointView in pointViews)
            {
                foreach (var legendItem in valuePointlItemMap)
                {
                    // The break below means a point belongs only to the first item, in definition
                    // order, whose rule accepts it. Points that no rule accepts are not recorded
                    // in the map.
                    if (legendItem.rule.conformity(pointView))
                    {
                        var dataPointKey = legendItem._dataPointKey();
                        var points = _legend._dataPointKeysMap._get(dataPointKey);
                        // The list for a key is created only when its first point arrives, so
                        // items that no point matched have no entry in the map.
                        if (points == null)
                        {
                            points = new List<IPointView>();
                            _legend._dataPointKeysMap._set(dataPointKey, points);
                        }
                        points.push(pointView);
                        break;
                    }
                }
            }

            // Items are added only after all points are assigned, so the map is complete when
            // _apply later reads it.
            _legend.__items.push(valuePointlItemMap.toArray<_CustomItemizedValuePointLegendItem>());
        }

        protected override void _apply()
        {
            // Only Color legends get the definition-based sort and recoloring; other legend types
            // keep the order and colors they already have, apart from the sorter policy.
            if (_LegendUtility._isType(_legend, LegendType.Color))
            {
                _updateItemsColor(_plotAreaView);
            }

            _sortItemsBySorter(_plotAreaView);
            _adopterApply(_plotAreaView);
        }

        private void _updateItemsColor(IPlotAreaView plotAreaView)
        {
            // Sorting happens first so that fallback colors from the iterator are handed out in
            // the sorted order.
            _sortItemsDataPointOrder();
            foreach (var item in _legend.__items)
            {
                var customItem = item as _CustomItemizedValuePointLegendItem;
                if (customItem != null)
                {
                    // The item's key is used as the value to look up, and a null result means the
                    // provider has no color for it.
                    var color = _getColorProvider()._colorWithValue((DataValueType)customItem.key);
                    if (color == null)
                    {
                        color = _getColorKeepAsIs(plotAreaView);
                    }
                    customItem._updateColor(color);
                }
                else
                {
                    var color = _getColorKeepAsIs(plotAreaView);
                    item._updateColor(color);
                }
            }
        }

        /// <summary>
        /// Reorders the items in place. A field sort definition compares the data of each item's
        /// points; any other sort definition compares the item keys.
        /// </summary>
        private void _sortItemsDataPointOrder()
        {
            var sortDefinition = _definition._sortDefinition;
            if (sortDefinition == null)
            {
                return;
            }

            var items = _legend.__items;
            var fieldSortDefinition = sortDefinition as IFieldSortDefinition;
            if (fieldSortDefinition != null)
            {
                // For each item, it gathers the points filed under that item's data point key and
                // merges their data slices, then compares the two merged results using the field
                // sort definition. An item with no recorded points is compared as an empty list.
                Func<_ItemizedLegendItemDataModel, _ItemizedLegendItemDataModel, double> sortByDataPoints = (a, b) =>
                {
                    _ItemizedPointLegendItemDataModel vpa = (_ItemizedPointLegendItemDataModel)a;
                    _ItemizedPointLegendItemDataModel vpb = (_ItemizedPointLegendItemDataModel)b;

                    var ps1 = _legend._dataPointKeysMap._get(vpa._dataPointKey());
                    var ps2 = _legend._dataPointKeysMap._get(vpb._dataPointKey());
                    List<IPointView> pointView1 = null;
                    List<IPointView> pointView2 = null;
                    if (ps1 != null)
                    {
                        pointView1 = ps1;
                    }
                    else
                    {
                        pointView1 = new List<IPointView>();
                    }
                    if (ps2 != null)
                    {
                        pointView2 = ps2;
                    }
                    else
                    {
                        pointView2 = new List<IPointView>();
                    }

                    var compareByDataPoints = _DataSlicesComparer._defaultComparer;
                    var merged1 = _DataSlicesUtility._merge(pointView1.map(pv => pv._dataSlices));
                    var merged2 = _DataSlicesUtility._merge(pointView2.map(pv => pv._dataSlices));
                    return compareByDataPoints._compare(merged1, merged2, fieldSortDefinition);
                };
                items.sort(sortByDataPoints);
            }
            else
            {
                // Compares keys without regard to case. Null keys sort after non-null keys, and
                // two equal keys, including two nulls, compare as 0.
                Comparison<_ItemizedLegendItemDataModel> sortByKey = (a, b) =>
                {
                    var itemA = (_CustomItemizedValuePointLegendItem)a;
                    var itemB = (_CustomItemizedValuePointLegendItem)b;
                    if (itemA.key == itemB.key)
                    {
                        return 0;
                    }
                    if (itemA.key == null)
                    {
                        return 1;
                    }
                    if (itemB.key == null)
                    {
                        return -1;
                    }
                    return itemA.key.toLowerCase().localeCompare(itemB.key.toLowerCase());
                };
                items.sort(sortByKey);
            }

            // Both comparers produce ascending order, so a descending definition is handled by
            // reversing the sorted list.
            if (!sortDefinition._isAscending)
            {
                items.reverse();
            }
        }

        private IColor _getColorKeepAsIs(IPlotAreaView plotAreaView)
        {
            // Each call advances the shared color iterator, so items that fall back get successive
            // colors in item order.
            return _getColorIterator(plotAreaView)._next(true);
        }
    }
}
