/*
 * Builds a legend with one item per distinct aggregated value of a single data field, then sorts,
 * colors and shapes those items. _setUp groups the non-empty point views by their aggregate value
 * in the legend's key map, and formats a label for each new value. _apply sorts the items using
 * the sort definition, assigns colors or shapes depending on the legend type, and finally runs the
 * sorter and adopter steps. The field-based sort reads the key map that _setUp fills. Shapes come
 * from a symbol iterator cached on the legend and reset after each shape pass.
 */
using GrapeCity.DataVisualization.Components;
using GrapeCity.DataVisualization.Infrastructure;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ValueLegendInitializer :_ItemizedLegendInitializer<_ValueDataPointItemizedLegendDataModel, _SingleDataFieldLegendEncodingDefinition>
    {
        public _ValueLegendInitializer(IPlotAreaView plotAreaView, _ValueDataPointItemizedLegendDataModel legend, _SingleDataFieldLegendEncodingDefinition definition) : base(plotAreaView, legend, definition)
        { }

        /// <summary>
        /// The result is the point's aggregate of the definition's data field under the
        /// definition's aggregate, and it is the key that points are grouped by.
        /// </summary>
        protected DataValueType _buildLegendValue(IPointView pointView, _SingleDataFieldLegendEncodingDefinition definition)
        {
            return pointView._getAggregateValue(definition._fieldDefinition()._dataField, definition._aggregate());
        }

        protected override void _setUp()
        {
            var pluginOptions = _plotAreaView._getDefinition()._plotAreaOption.plugins;
            var pluginCollection = _plotAreaView._getDefinition()._pluginCollection;
            // The point views come from the default data-points policy chosen for this legend and
            // the plot area's plugin options and plugin collection.
            var pointViews = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(_legend, pluginOptions, pluginCollection)._getPointViews(_plotAreaView, _legend);
            // When no formatter is produced, labels fall back to the value's toString below.
            IStringFormatting valueFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, _plotAreaView._getDefinition()._pluginCollection);
            var valuePointItems = new List<_ItemizedValuePointLegendItem>();
            foreach (var pointView in pointViews)
            {
                if (!(pointView._isEmptyModel()))
                {
                    var value = _buildLegendValue(pointView, _definition);
                    // A null result means this value has not been seen yet in this pass.
                    var pointViewsOfLegendItem = _legend._dataPointKeysMap._get(value);
                    var isNewValue = pointViewsOfLegendItem == null;
                    if (pointViewsOfLegendItem == null)
                    {
                        pointViewsOfLegendItem = new List<IPointView>();
                        _legend._dataPointKeysMap._set(value, pointViewsOfLegendItem);
                    }
                    // Every non-empty point is recorded under its value, including points whose
                    // value repeats, so the field sort can later merge all of their data slices.
                    pointViewsOfLegendItem.push(pointView);
                    String legenedValue;
                    if (valueFormatting == null)
                    {
                        legenedValue = value.toString();
                    }
                    else
                    {
                        legenedValue = valueFormatting.format(_definition._fieldDefinition()._format, value, null);
                    }
                    // A new item is created only for the first point of each value, so repeated
                    // values share one item and a single map entry.
                    if (isNewValue)
                    {
                        // The value serves as both the item's key and its value, and the key is
                        // what color and symbol lookups use later.
                        var item = new _ItemizedValuePointLegendItem(_legend, legenedValue, value, value, valueFormatting);
                        item._setSymbol(_getLegendSymbol());
                        valuePointItems.push(item);
                    }
                }
            }
            
            // Items are in first-seen order here, and _apply may reorder them.
            _legend.__items.push(valuePointItems.toArray());
        }

        protected override void _apply()
        {
            _sortItems();
            // Color and background-color legends use the same color assignment.
            if (_LegendUtility._isType(_legend, LegendType.Color))
            {
                _updateItemColor(_plotAreaView);
            }
            if (_LegendUtility._isType(_legend, LegendType.BackgroundColor))
            {
                _updateItemColor(_plotAreaView);
            }
            if (_LegendUtility._isType(_legend, LegendType.Shape))
            {
                _updateLegendShape();
            }
            // The sorter and adopter run after this class's own sort, so they see the
            // already-sorted items.
            _sortItemsBySorter(_plotAreaView);
            _adopterApply(_plotAreaView);
        }

        void _sortItems()
        {
            var sortDefinition = _definition._sortDefinition();
            if (sortDefinition == null)
            {
                return;
            }
            var items = _legend.__items;
            // A field sort compares the merged data slices of all points that each item groups. An
            // item with no map entry compares as an empty list.
            if (sortDefinition is IFieldSortDefinition fieldSortDefinition)
            {
                items.sort((a, b) =>
                {
                    var alc = _legend._dataPointKeysMap._get(((_ItemizedPointLegendItemDataModel)a)._dataPointKey());
                    var blc = _legend._dataPointKeysMap._get(((_ItemizedPointLegendItemDataModel)b)._dataPointKey());
                    var list1 = alc != null ? alc : new List<IPointView>();
                    var list2 = blc != null ? blc : new List<IPointView>();
                    return _DataSlicesComparer._defaultComparer._compare(_DataSlicesUtility._merge(list1.map(p => p._dataSlices)), _DataSlicesUtility._merge(list2.map(p => p._dataSlices)), fieldSortDefinition);
                });
            }
            else
            {
                items.sort((a, b) => _compareValues(a, b));
            }
            // A descending order is produced by reversing the ascending result.
            if (!sortDefinition._isAscending)
            {
                items.reverse();
            }
        }

        /// <summary>
        /// Returns a negative, zero or positive number. Null values sort after non-null values.
        /// Dates compare by valueOf difference. Numbers compare by subtraction, so 3 against 5
        /// gives -2. Strings compare case-insensitively with localeCompare. When one boolean is
        /// true and the other false, true comes first. Values of mixed types compare as equal.
        /// </summary>
        static double _compareValues(_ItemizedLegendItemDataModel a, _ItemizedLegendItemDataModel b)
        {
            var first = (_ItemizedValuePointLegendItem)a;
            var second = (_ItemizedValuePointLegendItem)b;
            // Equal values, including two nulls, return 0 before any type check runs.
            if (first.value == second.value)
            {
                return 0;
            }
            if (first.value == null)
            {
                return 1;
            }
            if (second.value == null)
            {
                return -1;
            }
            if (first.value.Value is Date && second.value.Value is Date)
            {
                return first.value.valueOf() - second.value.valueOf();
            }
            if (Functions.TypeOf(first.value) == "number" && Functions.TypeOf(second.value) == "number")
            {
                return (double)(first.value - second.value);
            }
            if (Functions.TypeOf(first.value) == "string" && Functions.TypeOf(second.value) == "string")
            {
                return first.value.toLowerCase().localeCompare(second.value.toLowerCase());
            }
            if (Functions.TypeOf(first.value) == "boolean" && Functions.TypeOf(second.value) == "boolean")
            {
                return _DataValueTypeExtension._toBool(first.value) ? -1 : 1;
            }
            return 0;
        }

        void _updateItemColor(IPlotAreaView plotAreaView)
        {
            foreach (_ItemizedValuePointLegendItem item in _legend.__items)
            {
                // A color mapped to the item's key wins. Otherwise the next iterator color is
                // used, so unmapped values take successive colors in item order.
                IColor color = _getColorProvider()._colorWithValue(item.key);
                if (color == null)
                {
                    color = _nextItemColor(plotAreaView);
                }
                item._updateColor(color);
            }
        }

        IColor _nextItemColor(IPlotAreaView _)
        {
            var iterator = _getColorIterator(_);
            return iterator._next(true);
        }

        void _updateLegendShape()
        {
            foreach (_ItemizedValuePointLegendItem item in _legend.__items)
            {
                // A symbol definition that matches the item's key wins. Otherwise the next shape
                // from the iterator is used.
                ISymbolDefinition symbolDefinition = SymbolDefinitionGetPolicy.defaultSymbolDefinitionGetPolicy().getSymbolDefinitionWithValue(_definition._plotDefinition._getSymbolDefinitionProviderList(), item.key);
                if (symbolDefinition != null)
                {
                    item._shape = symbolDefinition.type;
                }
                else
                {
                    item._shape = _nextItemShape();
                }
            }
            // Resetting lets the next shape pass start again from the first shape.
            _resetSymbolDefinitionIterator();
        }

        string _nextItemShape()
        {
            return _symbolDefinitionIterator().next(true).type;
        }

        void _resetSymbolDefinitionIterator()
        {
            _symbolDefinitionIterator().reset();
        }

        /// <summary>
        /// The iterator is created lazily from the first provider that has at least one symbol
        /// definition, and it is cached on the legend. If no provider has any definitions, it stays
        /// null.
        /// </summary>
        ISymbolDefinitionIterator _symbolDefinitionIterator()
        {
            if (_legend.__symbolDefinitionIterator == null)
            {
                foreach (var provider in _definition._plotDefinition._getSymbolDefinitionProviderList())
                {
                    if (provider.symbolDefinitions.Count > 0)
                    {
                        _legend.__symbolDefinitionIterator = new SymbolDefinitionIterator(provider);
                        break;
                    }
                }
            }
            return _legend.__symbolDefinitionIterator;
        }
    }
}
