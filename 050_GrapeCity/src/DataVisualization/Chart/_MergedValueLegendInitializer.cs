/*
 * Builds a merged legend with one item for each distinct aggregated data value, then orders,
 * colors and shapes those items. _setUp matches every definition against every point view and
 * groups point views by their aggregate value in the legend's _dataPointKeysMap. It creates an
 * item the first time a value appears. _apply sorts the items by the first definition's sort rule,
 * then assigns colors and/or shapes according to the legend type, and finally runs the sorter and
 * adopter steps. The field-based sort reads the map that _setUp fills, so it depends on _setUp
 * having run first.
 */
namespace GrapeCity.DataVisualization.Chart {
    using GrapeCity.DataVisualization.TypeScript;
    public class _MergedValueLegendInitializer : _MergedItemizedLegendInitializer<_MergedValueLegendDataModel, _SingleDataFieldLegendEncodingDefinition, _ItemizedValuePointLegendItem> {
        public _MergedValueLegendInitializer(IPlotAreaView plotAreaView, _MergedValueLegendDataModel legend, System.Collections.Generic.List<_SingleDataFieldLegendEncodingDefinition> definition) : base(plotAreaView, legend, definition) {}
        /// <summary>
        /// The aggregate of the definition's data field over this point serves as both the grouping
        /// key and the displayed value.
        /// </summary>
        protected GrapeCity.DataVisualization.Options.DataValueType _buildLegendValue(IPointView pointView, _SingleDataFieldLegendEncodingDefinition definition) {
            return pointView._getAggregateValue(definition._fieldDefinition()._dataField, definition._aggregate());
        }
        protected override void _setUp() {
            var plugins = _plotAreaView._getDefinition()._plotAreaOption.plugins;
            var pluginCollection = _plotAreaView._getDefinition()._pluginCollection;
            var pointViews = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(_mergedLegend, plugins, pluginCollection)._getPointViews(_plotAreaView, _mergedLegend);
            // The formatter can be null, in which case item text falls back to the value's
            // toString.
            var stringFormatter = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, _plotAreaView._getDefinition()._pluginCollection);
            var dataPoints = new System.Collections.Generic.List<_ItemizedValuePointLegendItem>();
            foreach (var definition in _definitions) {
                foreach (var pointView in pointViews) {
                    GrapeCity.DataVisualization.Options.DataValueType dataValue;
                    // Empty models are skipped, and so are points from other plots, so each
                    // definition only contributes values from its own plot.
                    if (pointView._isEmptyModel()) {
                        continue;
                    }
                    if (pointView._getPlotView()._getDefinition() != definition._plotDefinition) {
                        continue;
                    }
                    dataValue = _buildLegendValue(pointView, definition);
                    // Example: three points aggregating to 5, 5 and 7 yield two items, with key 5
                    // holding two point views and key 7 holding one. The map is shared across
                    // definitions, so a value already added by an earlier definition creates no
                    // new item and only gains this point view.
                    var pointViewsInLegend = _mergedLegend._dataPointKeysMap._get(dataValue);
                    if (pointViewsInLegend == null) {
                        pointViewsInLegend = new System.Collections.Generic.List<IPointView>();
                        _mergedLegend._dataPointKeysMap._set(dataValue, pointViewsInLegend);
                        var text = stringFormatter != null ? stringFormatter.format(definition._fieldDefinition()._format, dataValue, null) : dataValue.toString();
                        // The value is passed as both the item's key and its value, which is why
                        // color and shape lookups later use item.key.
                        var item = new _ItemizedValuePointLegendItem(_mergedLegend, text, dataValue, dataValue, stringFormatter);
                        item._setSymbol(_getLegendSymbol());
                        dataPoints.push(item);
                    }
                    pointViewsInLegend.push(pointView);
                }
            }
            _mergedLegend.__items.push(dataPoints.toArray());
        }
        protected override void _apply() {
            _ApplyInItemizedLegend();
            // Color and BackgroundColor share the color path. A legend matching several types can
            // receive both colors and shapes.
            if (_LegendUtility._isType(_mergedLegend, GrapeCity.DataVisualization.Options.LegendType.Color)) {
                _ApplyColorInItemizedLegend(_plotAreaView);
            }
            if (_LegendUtility._isType(_mergedLegend, GrapeCity.DataVisualization.Options.LegendType.BackgroundColor)) {
                _ApplyColorInItemizedLegend(_plotAreaView);
            }
            if (_LegendUtility._isType(_mergedLegend, GrapeCity.DataVisualization.Options.LegendType.Shape)) {
                _ApplyShapeInItemizedLegend();
            }
            _sortItemsBySorter(_plotAreaView);
            _adopterApply(_plotAreaView);
        }
        void _ApplyInItemizedLegend() {
            // Only the first definition's sort rule is used, so _definitions must hold at least
            // one entry. Without a sort definition, items keep the order in which _setUp created
            // them.
            var sortDefinition = _definitions[0]._sortDefinition();
            if (sortDefinition == null) {
                return;
            }
            var sortableItems = _mergedLegend.__items;
            if (sortDefinition is IFieldSortDefinition fieldSortDefinition) {
                // Each item is compared by merging the data slices of all point views under its
                // key. A key missing from the map compares as an empty list.
                sortableItems.sort((a, b) => {
                    var aPointViews = _mergedLegend._dataPointKeysMap._get(a._dataPointKey()) ?? new System.Collections.Generic.List<IPointView>();
                    var bPointViews = _mergedLegend._dataPointKeysMap._get(b._dataPointKey()) ?? new System.Collections.Generic.List<IPointView>();
                    var aData = aPointViews.map((pointView) => pointView._dataSlices);
                    var bData = bPointViews.map((pointView) => pointView._dataSlices);
                    return _DataSlicesComparer._defaultComparer._compare(_DataSlicesUtility._merge(aData), _DataSlicesUtility._merge(bData), fieldSortDefinition);
                });
            } else {
                sortableItems.sort(_compareLegendItemValues);
            }
            // Descending order is produced by reversing the ascending result.
            if (!sortDefinition._isAscending) {
                sortableItems.reverse();
            }
        }
        /// <summary>
        /// Puts null values last and orders dates by valueOf difference and numbers by plain
        /// difference; for example, 3 vs 10 gives -7, so 3 comes first. Strings compare
        /// case-insensitively by locale, booleans put true before false, and mixed types compare as
        /// equal.
        /// </summary>
        static double _compareLegendItemValues(_ItemizedValuePointLegendItem a, _ItemizedValuePointLegendItem b) {
            if (a.value == b.value) {
                return 0d;
            }
            if (a.value == (GrapeCity.DataVisualization.Options.DataValueType)null) {
                return 1d;
            }
            if (b.value == (GrapeCity.DataVisualization.Options.DataValueType)null) {
                return -1d;
            }
            if (a.value.Value is Date && b.value.Value is Date) {
                return a.value.valueOf() - b.value.valueOf();
            }
            if (Functions.TypeOf(a.value) == "number" && Functions.TypeOf(b.value) == "number") {
                return (double)(a.value - b.value);
            }
            if (Functions.TypeOf(a.value) == "string" && Functions.TypeOf(b.value) == "string") {
                return StringExtension.localeCompare(a.value.toLowerCase(), b.value.toLowerCase());
            }
            if (Functions.TypeOf(a.value) == "boolean" && Functions.TypeOf(b.value) == "boolean") {
                return _DataValueTypeExtension._toBool(a.value) ? -1d : 1d;
            }
            return 0d;
        }
        void _ApplyColorInItemizedLegend(IPlotAreaView plotAreaView) {
            foreach (var item in _mergedLegend.__items) {
                // A value with no color from the provider takes the next color from the iterator,
                // so unmatched values receive successive palette colors.
                IColor color = _getColorProvider()._colorWithValue(item.key);
                if (color == null) {
                    color = _ApplyColorIterator(plotAreaView);
                }
                item._updateColor(color);
            }
        }
        IColor _ApplyColorIterator(IPlotAreaView plotAreaView) {
            return _getColorIterator(plotAreaView)._next(true);
        }
        void _ApplyShapeInItemizedLegend() {
            foreach (var item in _mergedLegend.__items) {
                // Symbol lookup relies on the first definition's plot providers, regardless of
                // which definition produced the item.
                ISymbolDefinition definition = SymbolDefinitionGetPolicy.defaultSymbolDefinitionGetPolicy().getSymbolDefinitionWithValue(_definitions[0]._plotDefinition._getSymbolDefinitionProviderList(), item.key);
                if (definition != null) {
                    item._shape = definition.type;
                } else {
                    item._shape = _ApplyShapeIterator();
                }
            }
            // Resetting after the loop makes the next apply hand out fallback shapes from the
            // first symbol again.
            _ResetSymbolIterator();
        }
        string _ApplyShapeIterator() {
            return _getSymbolIterator().next(true).type;
        }
        void _ResetSymbolIterator() {
            _getSymbolIterator().reset();
        }
        ISymbolDefinitionIterator _getSymbolIterator() {
            // The iterator is created lazily from the first provider that has any symbol
            // definitions and is cached on the legend. If no provider has one, it stays null.
            if (_mergedLegend.__symbolDefinitionIterator == null) {
                foreach (var provider in _definitions[0]._plotDefinition._getSymbolDefinitionProviderList()) {
                    if (provider.symbolDefinitions.Count > 0) {
                        _mergedLegend.__symbolDefinitionIterator = new SymbolDefinitionIterator(provider);
                        break;
                    }
                }
            }
            return _mergedLegend.__symbolDefinitionIterator;
        }
    }
}
