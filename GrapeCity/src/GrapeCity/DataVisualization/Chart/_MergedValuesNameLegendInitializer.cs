/*
 * Builds the items of a merged legend that shows one entry per distinct series and
 * first-data-field value, then colours and orders them. _setUp walks every cartesian plot view
 * tied to each definition's plot definition, down through groups, series and non-empty points. It
 * buckets points under a key made from the series value definition and the point's aggregated
 * first-field value. The first point seen for a key creates a legend item. _apply then tints items
 * that share a values name from one palette colour, sorts them and runs the adopter. Both phases
 * share the merged legend's point-key map and item list.
 */
using GrapeCity.DataVisualization.Options;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// @internal
    public class _MergedValuesNameLegendInitializer : _MergedItemizedLegendInitializer<_MergedValuesNameLegendDataModel, _ValuesNameLegendEncodingDefinition, _ItemizedValuesNameLegendItem>
    {
        public _MergedValuesNameLegendInitializer(IPlotAreaView plotAreaView, _MergedValuesNameLegendDataModel legend, List<_ValuesNameLegendEncodingDefinition> definition) : base(plotAreaView, legend, definition) { }

        protected override void _setUp()
        {
            // One format builder is taken from the first definition's plot plugins and shared by
            // every item created below.
            var formatBuilder = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, TypeScript.ArrayExtension.@get(_definitions, 0)._plotDefinition._pluginCollection);
            List<_ItemizedValuesNameLegendItem> items = new List<_ItemizedValuesNameLegendItem>();
            foreach (var definition in _definitions)
            {
                foreach (var cartesianPlotView in _getCartesianPlotViews(_plotAreaView, definition))
                {
                    if (cartesianPlotView == null || definition == null)
                    {
                        continue;
                    }

                    cartesianPlotView._traverseCartesianGroupView(new ITraverseViewCallBack<ICartesianGroupView, ITraverseContext>((groupView, context) =>
                    {
                        string valueDefinition;
                        foreach (var seriesView in groupView._getCartesianSeriesViews())
                        {
                            valueDefinition = seriesView.valueDefinition;
                            foreach (var pointView in seriesView._getCartesianPointViews())
                            {
                                if (pointView._isEmptyModel())
                                {
                                    continue;
                                }

                                DataValueType valuesName = null;
                                string seriesName = null;
                                // Without data fields, valuesName and seriesName stay null, so the
                                // key depends on the series value definition alone.
                                if (definition._dataFieldDefinitions != null && definition._dataFieldDefinitions.Count > 0)
                                {
                                    valuesName = pointView._getAggregateValue(TypeScript.ArrayExtension.@get(definition._dataFieldDefinitions, 0)._dataField, Aggregate.List);
                                    // String concatenation turns a null aggregate into an empty
                                    // string rather than null.
                                    seriesName = "" + valuesName;
                                }

                                var key = _ItemizedValuesNameLegendItem._generateKey(valueDefinition, seriesName);
                                // The map outlives this loop, so later definitions or views that
                                // yield the same key add points to the existing entry. For
                                // example, points with first-field values "A", "B", "A" in one
                                // series give two items, and "A" holds two points.
                                List<IPointView> pointKeys = _mergedLegend._dataPointKeysMap._get(key);
                                if (pointKeys == null)
                                {
                                    pointKeys = new List<IPointView>();
                                    _mergedLegend._dataPointKeysMap._set(key, pointKeys);
                                    var name = _composeValuesName(valuesName, definition);
                                    var item = new _ItemizedValuesNameLegendItem(_mergedLegend, valueDefinition, seriesName, name, formatBuilder);
                                    items.Add(item);
                                    item._setSymbol(_getLegendSymbol());
                                }
                                pointKeys.Add(pointView);
                            }
                        }
                    }), null);
                }
            }
            // New items are appended after any items the merged legend already holds.
            TypeScript.ArrayExtension.push(_mergedLegend.__items, TypeScript.ArrayExtension.toArray(items));
        }
        protected override void _apply()
        {
            // Colours are assigned before sorting, so each tint follows the order in which items
            // were created, not the sorted order.
            _updateByColorPallete(_plotAreaView);
            _sortItemsBySorter(_plotAreaView);
            _adopterApply(_plotAreaView);
        }

        private List<ICartesianPlotView> _getCartesianPlotViews(IPlotAreaView plotAreaView, ILegendDefinition legendDefinition)
        {
            var views = new List<ICartesianPlotView>();
            foreach (var plotView in plotAreaView._getPlotViews())
            {
                if (!(plotView is ICartesianPlotView cartesianPlotView))
                {
                    continue;
                }

                // The cast to object makes this a reference comparison, so a view is kept only if
                // it uses the very same definition instance.
                if ((object)cartesianPlotView._getDefinition() != (object)legendDefinition._plotDefinition)
                {
                    continue;
                }

                TypeScript.ArrayExtension.push(views, new[] { cartesianPlotView });
            }

            return views;
        }

        private string _composeValuesName(DataValueType valueView, _ValuesNameLegendEncodingDefinition definition)
        {
            if (definition._dataFieldDefinitions != null && definition._dataFieldDefinitions.Count > 0)
            {
                var format = TypeScript.ArrayExtension.@get<IDataFieldDefinition>(definition._dataFieldDefinitions, 0)._format;
                return _applyFormat(valueView, format);
            }

            return null;
        }

        private string _applyFormat(DataValueType value, string format)
        {
            var formatBuilder = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, TypeScript.ArrayExtension.@get(_definitions, 0)._plotDefinition._pluginCollection);

            // A default format is filled in only when none was given and the value is a number or
            // a date. Other values are formatted with a null format.
            if (formatBuilder != null && format == null)
            {
                if (_DataValueTypeExtension._isNumber(value))
                {
                    format = formatBuilder.defaultFormat(Options.DataType.Number, false);
                }
                else if (_DataValueTypeExtension._isDate(value))
                {
                    format = formatBuilder.defaultFormat(Options.DataType.Date, false);
                }
            }

            return formatBuilder.format(format, value, null);
        }

        private void _updateByColorPallete(IPlotAreaView plotAreaView)
        {
            foreach (var items in _classifyByValuesName())
            {
                if (items.Count <= 0)
                {
                    continue;
                }

                // Each group asks the iterator for its own base colour, so separate groups take
                // successive palette colours.
                var color = _getBaseColor(plotAreaView);
                for (var i = 0; i < items.Count; i++)
                {
                    // Tint ratio i/count gives, for four items, 0, 0.25, 0.5 and 0.75, so the
                    // first item keeps the base colour's tint of zero.
                    TypeScript.ArrayExtension.@get(items, i)._updateColor(_getColorByIterator(color, i, items.Count));
                }
            }
        }

        /// <summary>
        /// Groups keep the order in which each values name first appears in the item list.
        /// </summary>
        private List<List<_ItemizedValuesNameLegendItem>> _classifyByValuesName()
        {
            var dict = new Dictionary<string, List<_ItemizedValuesNameLegendItem>>();
            var result = new List<List<_ItemizedValuesNameLegendItem>>();
            foreach (var item in _mergedLegend.__items)
            {
                // An item with a null key is never merged and forms a group of its own.
                if (item._key() == null)
                {
                    TypeScript.ArrayExtension.push(result, new[] { new List<_ItemizedValuesNameLegendItem> { item } });
                    continue;
                }

                var key = item._valuesName();
                if (TypeScript.DictionaryExtension.@get(dict, key) == null)
                {
                    TypeScript.DictionaryExtension.@set(dict, key, new List<_ItemizedValuesNameLegendItem>());
                    TypeScript.ArrayExtension.push(result, new[] { TypeScript.DictionaryExtension.@get(dict, key) });
                }

                TypeScript.ArrayExtension.push(TypeScript.DictionaryExtension.@get(dict, key), new[] { item });
            }

            return result;
        }

        private IColor _getColorByIterator(IColor baseColor, double i, double count)
        {
            // If no tinted colour can be built, the item falls back to the untinted base colour.
            var result = _ColorUtility._buildColorByTint(baseColor, i / count);
            if (result != null)
            {
                return result;
            }

            return baseColor;
        }

        private IColor _getBaseColor(IPlotAreaView plotAreaView)
        {
            return _getColorIterator(plotAreaView).NextColor(true);
        }
    }
}
