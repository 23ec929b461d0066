/*
 * Builds the items of a legend that shows one entry per aggregated field value and then orders,
 * colors and shapes those entries. _setUp gets the candidate point views from the default
 * data-points policy. For each encoding definition it computes the aggregate value of each point
 * that belongs to that definition's plot. It makes an item the first time a value is seen and
 * records every point under its value in the legend's _dataPointKeysMap. _apply then sorts the
 * items, assigns colors or shapes by legend type, and runs the sorter and adopter steps. The
 * field-based sort reads _dataPointKeysMap, so _setUp must run before _apply.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MergedValueLegendInitializer : _MergedItemizedLegendInitializer<_MergedValueLegendDataModel, _SingleDataFieldLegendEncodingDefinition, _ItemizedValuePointLegendItem>
    {
        public _MergedValueLegendInitializer(IPlotAreaView plotAreaView, _MergedValueLegendDataModel legend, System.Collections.Generic.List<_SingleDataFieldLegendEncodingDefinition> definition) : base(plotAreaView, legend, definition)
        {
        }

        /// <summary>
        /// Returns the point's aggregate of the definition's data field, using the definition's own
        /// aggregate; this value is both the grouping key and the item value.
        /// </summary>
        protected GrapeCity.DataVisualization.Options.DataValueType _buildLegendValue(IPointView pointView, _SingleDataFieldLegendEncodingDefinition definition)
        {
            return pointView._getAggregateValue(definition._fieldDefinition()._dataField, definition._aggregate(), null);
        }

        protected override void _setUp()
        {
            var plugins = _plotAreaView._getDefinition()._plotAreaOption.plugins;
            var pulginCollection = _plotAreaView._getDefinition()._pluginCollection;
            var dataPoints = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(_mergedLegend, plugins, pulginCollection)._getPointViews(_plotAreaView, _mergedLegend);
            // The formatter may be null, in which case labels fall back to the value's toString.
            var stringFormat = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, _plotAreaView._getDefinition()._pluginCollection);

            var items = new System.Collections.Generic.List<_ItemizedValuePointLegendItem>();
            foreach (var definition in _definitions)
            {
                foreach (var pointView in dataPoints)
                {
                    // Points without a model, or from a plot other than this definition's, add
                    // nothing to the legend.
                    if (pointView._isEmptyModel() || pointView._getPlotView()._getDefinition() != definition._plotDefinition)
                    {
                        continue;
                    }
                    DataValueType dataValue = _buildLegendValue(pointView, definition);
                    // The map is shared across all definitions, so a value met again, even under
                    // another definition, reuses the existing list instead of creating a second
                    // item.
                    System.Collections.Generic.List<IPointView> keys = _mergedLegend._dataPointKeysMap._get(dataValue);
                    if (keys == null)
                    {
                        keys = new System.Collections.Generic.List<IPointView>();
                        _mergedLegend._dataPointKeysMap._set(dataValue, keys);
                        string label;
                        if (stringFormat != null)
                        {
                            label = stringFormat.format(definition._fieldDefinition()._format, dataValue, null);
                        }
                        else
                        {
                            label = dataValue.toString();
                        }
                        // The aggregate value is passed as both key and value, so the color and
                        // shape lookups by key and the value sort see the same thing.
                        var item = new _ItemizedValuePointLegendItem(_mergedLegend, label, dataValue, dataValue, stringFormat);
                        item._setSymbol(_getLegendSymbol());
                        items.push(item);
                    }
                    keys.push(pointView);
                }
            }

            // Items are added only after both loops, in the order their values were first met.
            _mergedLegend.__items.push(items.toArray());
        }

        protected override void _apply()
        {
            _sortItems();
            if (_LegendUtility._isType(_mergedLegend, LegendType.Color))
            {
                _fixColors(_plotAreaView);
            }
            if (_LegendUtility._isType(_mergedLegend, LegendType.BackgroundColor))
            {
                _fixColors(_plotAreaView);
            }
            if (_LegendUtility._isType(_mergedLegend, LegendType.Shape))
            {
                _fixSymbols();
            }
            _sortItemsBySorter(_plotAreaView);
            _adopterApply(_plotAreaView);
        }

        void _sortItems()
        {
            // Only the first definition's sort setting is used for the whole merged legend.
            var sortDefinition = _definitions.get(0)._sortDefinition();
            if (sortDefinition == null)
            {
                return;
            }
            var items = _mergedLegend.__items;
            if (sortDefinition is IFieldSortDefinition)
            {
                IFieldSortDefinition sortByValue = sortDefinition as IFieldSortDefinition;
                // A field sort merges the data slices of every point recorded under each item and
                // compares the two merged sets with the default comparer. An item with no recorded
                // points compares as an empty set.
                items.sort((a, b) =>
                {
                    var aDataPointKeySet = _mergedLegend._dataPointKeysMap._get(a._dataPointKey()) ?? new System.Collections.Generic.List<IPointView>();
                    var bDataPointKeySet = _mergedLegend._dataPointKeysMap._get(b._dataPointKey()) ?? new System.Collections.Generic.List<IPointView>();
                    _DataSlicesComparer dataChange = _DataSlicesComparer._defaultComparer;
                    var cscret = dataChange._compare(_DataSlicesUtility._merge(aDataPointKeySet.map<IDataSlices, IPointView>((p1) =>
                    {
                        return p1._dataSlices;
                    })), _DataSlicesUtility._merge(bDataPointKeySet.map<IDataSlices, IPointView>((p2) =>
                    {
                        return p2._dataSlices;
                    })), sortByValue);
                    return cscret;
                });
            }
            else
            {
                // Nulls sort last, dates by time value, numbers by difference, strings
                // case-insensitively by locale, and true before false. Any other pair, such as a
                // number and a string, compares as equal.
                items.sort((a, b) =>
                {
                    if (a.value == b.value)
                    {
                        return 0;
                    }
                    if (a.value == (DataValueType)null)
                    {
                        return 1;
                    }
                    if (b.value == (DataValueType)null)
                    {
                        return -1;
                    }
                    if (a.value.Value is Date && b.value.Value is Date)
                    {
                        return a.value.valueOf() - b.value.valueOf();
                    }
                    if (Functions.TypeOf(a.value) == "number" && Functions.TypeOf(b.value) == "number")
                    {
                        return (double)(a.value - b.value);
                    }
                    if (Functions.TypeOf(a.value) == "string" && Functions.TypeOf(b.value) == "string")
                    {
                        return StringExtension.localeCompare(a.value.toLowerCase(), b.value.toLowerCase());
                    }
                    if (Functions.TypeOf(a.value) == "boolean" && Functions.TypeOf(b.value) == "boolean")
                    {
                        return _DataValueTypeExtension._toBool(a.value) ? -1 : 1;
                    }
                    return 0;
                });
            }
            // Descending order reverses the whole ascending result, nulls included. For example,
            // values 3, null, 1 sort to 1, 3, null and then become null, 3, 1.
            if (!sortDefinition._isAscending)
            {
                items.reverse();
            }
        }

        void _fixSymbols()
        {
            foreach (var item in _mergedLegend.__items)
            {
                // A symbol defined for the item's key wins; otherwise the next shape from the
                // shared iterator is used.
                var symbolDefinition = SymbolDefinitionGetPolicy.defaultSymbolDefinitionGetPolicy().getSymbolDefinitionWithValue(_definitions.get(0)._plotDefinition._getSymbolDefinitionProviderList(), item.key);
                if (symbolDefinition != null)
                {
                    item._shape = symbolDefinition.type;
                }
                else
                {
                    item._shape = _nextShape();
                }
            }
            // The iterator is rewound afterwards, so the next pass hands out shapes from the start
            // again.
            _resetSymbolIterator();
        }

        void _fixColors(IPlotAreaView plotAreaView)
        {
            foreach (var item in _mergedLegend.__items)
            {
                // A color defined for the item's key wins; otherwise the plot area's color
                // iterator supplies the next color. Because the iterator advances once per
                // unmatched item, the colors those items get follow their sorted order.
                IColor color = _getColorProvider()._colorWithValue(item.key);
                if (color != null)
                {
                    item._updateColor(color);
                }
                else
                {
                    item._updateColor(_nextColor(plotAreaView));
                }
            }
        }

        IColor _nextColor(IPlotAreaView plotAreaView)
        {
            return _getColorIterator(plotAreaView).NextColor(true);
        }

        void _resetSymbolIterator()
        {
            _getSymbolIterator()?.reset();
        }

        string _nextShape()
        {
            // Returns null when no symbol provider has any definitions, because no iterator exists
            // then.
            return _getSymbolIterator()?.next(true).type;
        }

        /// <summary>
        /// Lazily builds the iterator from the first provider with at least one symbol definition
        /// and caches it on the legend, so successive calls share one position. If no provider
        /// qualifies, the field stays null and the search runs again on the next call.
        /// </summary>
        ISymbolDefinitionIterator _getSymbolIterator()
        {
            if (_mergedLegend.__symbolDefinitionIterator == null)
            {
                foreach (var provider in _definitions.get(0)._plotDefinition._getSymbolDefinitionProviderList())
                {
                    if (provider.symbolDefinitions.Count > 0)
                    {
                        _mergedLegend.__symbolDefinitionIterator = new SymbolDefinitionIterator(provider);
                        break;
                    }
                }
            }
            return _mergedLegend.__symbolDefinitionIterator;
        }
    }
}
