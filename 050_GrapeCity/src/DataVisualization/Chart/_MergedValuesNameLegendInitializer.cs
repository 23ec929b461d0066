/*
 * Builds and colors the items of a merged legend that lists series value names, optionally split
 * by the value of one data field. _setUp finds the Cartesian plots that match each definition's
 * plot. It walks their groups, series and point views and files every point under a key built from
 * the series value definition and the point's first data field value. The first point seen for a
 * key creates one legend item, and later points only join that key's list in the merged legend's
 * key map. _apply reads the items that _setUp pushed, tints them per value-name group, sorts them
 * and runs the adopter.
 */
using System.Collections.Generic;

using GrapeCity.DataVisualization.TypeScript;

using _MergedItemizedLegendDataModel = GrapeCity.DataVisualization.Chart._MergedItemizedLegendDataModel;
using _ItemizedMergedLegendItem = GrapeCity.DataVisualization.Chart._ItemizedMergedLegendItem;
using _ItemizedLegendDefinition = GrapeCity.DataVisualization.Chart._ItemizedLegendDefinition;
using IPlotAreaView = GrapeCity.DataVisualization.Chart.IPlotAreaView;
using ITraverseViewCallBack = GrapeCity.DataVisualization.Chart.ITraverseViewCallBack<GrapeCity.DataVisualization.Chart.ICartesianGroupView, GrapeCity.DataVisualization.Chart.ITraverseContext>;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MergedValuesNameLegendInitializer : _MergedItemizedLegendInitializer<_MergedValuesNameLegendDataModel, _ValuesNameLegendEncodingDefinition, _ItemizedValuesNameLegendItem>
    {
        public _MergedValuesNameLegendInitializer(IPlotAreaView plotAreaView, _MergedValuesNameLegendDataModel legend, List<_ValuesNameLegendEncodingDefinition> definition) : base(plotAreaView, legend, definition) { }
        protected override void _setUp()
        {
            // One formatter, built from the first definition's plot plugins, is shared by every
            // item created below, whichever definition produced it.
            var formatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()
                ._stringFormating(null, ArrayExtension.get(_definitions, 0)._plotDefinition._pluginCollection);

            var items = new List<_ItemizedValuesNameLegendItem>();

            foreach (var def in _definitions)
            {
                var plots = this._getPlots(_plotAreaView, def);
                foreach (var plot in plots)
                {
                    ITraverseViewCallBack groupCall = (g, c) =>
                    {
                        foreach (var series in g._getCartesianSeriesViews())
                        {
                            var valueName = series.valueDefinition;
                            foreach (var p in series._getCartesianPointViews())
                            {
                                string dataFieldValue = null;
                                // An empty-model point is keyed with a null data field value and
                                // only joins an existing item's point list; it never creates a
                                // legend item of its own.
                                if (p._isEmptyModel())
                                {
                                    var emptyKey = _ItemizedValuesNameLegendItem._generateKey(valueName, dataFieldValue);
                                    var point = _mergedLegend._dataPointKeysMap._get(emptyKey);
                                    if (point != null)
                                    {
                                        ArrayExtension.push(point, new IPointView[] { p });
                                    }
                                    continue;
                                }
                                Options.DataValueType dataValue = null;
                                // Only the first data field definition is used; its value is
                                // aggregated as a list. Concatenating with an empty string turns a
                                // null aggregate into an empty string rather than null.
                                if (def._dataFieldDefinitions != null && def._dataFieldDefinitions.Count > 0)
                                {
                                    var dataField = ArrayExtension.get(def._dataFieldDefinitions, 0)._dataField;
                                    dataValue = p._getAggregateValue(dataField, Options.Aggregate.List);
                                    dataFieldValue = "" + dataValue;
                                }

                                var key = _ItemizedValuesNameLegendItem._generateKey(valueName, dataFieldValue);
                                var points = _mergedLegend._dataPointKeysMap._get(key);
                                // A repeated key adds the point to the existing list, so several
                                // points can share one legend item.
                                if (points != null)
                                {
                                    ArrayExtension.push(points, new IPointView[] { p });
                                    continue;
                                }
                                // The list is registered in the map before the item is built, so
                                // later points with the same key take the branch above.
                                points = new List<IPointView>();
                                _mergedLegend._dataPointKeysMap._set(key, points);

                                var dataText = _generateDataText(dataValue, def);

                                var item = new _ItemizedValuesNameLegendItem(
                                        _mergedLegend,
                                        valueName,
                                        dataFieldValue,
                                        dataText,
                                        formatting
                                    );
                                ArrayExtension.push(items, item);
                                item._setSymbol(_getLegendSymbol());
                                ArrayExtension.push(points, new IPointView[] { p });
                            }
                        }
                    };
                    plot._traverseCartesianGroupView(new ITraverseViewCallBack(groupCall), null);
                }
            }
            // All new items are appended to the merged legend in one push, in the order their keys
            // were first met.
            ArrayExtension.push(_mergedLegend.__items, items.ToArray());
        }

        protected override void _apply()
        {
            // Colors are assigned in discovery order before sorting, so a group's tint gradient
            // follows the order in which its items were found, not the sorted order.
            _setUpColorSpan(_plotAreaView);
            _sortItemsBySorter(_plotAreaView);
            _adopterApply(_plotAreaView);
        }
        private List<ICartesianPlotView> _getPlots(IPlotAreaView plotAreaView, ILegendDefinition legend)
        {
            var list = new List<ICartesianPlotView>();

            foreach (var view in plotAreaView._getPlotViews())
            {
                if (!(view is ICartesianPlotView)) continue;
                var plot = view as ICartesianPlotView;
                // Plots are matched by comparing their definition with the legend definition's
                // plot definition; plots from other definitions are skipped.
                if (plot._getDefinition() != legend._plotDefinition) continue;
                ArrayExtension.push(list, new ICartesianPlotView[] { plot });
            }

            return list;
        }

        private string _generateDataText(Options.DataValueType value, _ValuesNameLegendEncodingDefinition def)
        {
            // Without data field definitions the item gets no data text.
            if (def._dataFieldDefinitions == null) return null;
            if (def._dataFieldDefinitions.Count <= 0) return null;
            var format = ArrayExtension.get(def._dataFieldDefinitions, 0)._format;
            return this._format(value, format);
        }
        private string _format(Options.DataValueType value, string format)
        {
            var formatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()
                ._stringFormating(null, ArrayExtension.get(this._definitions, 0)._plotDefinition._pluginCollection);

            // When no explicit format is given, a default number or date format is chosen from the
            // value's type; values of other types keep a null format.
            if (formatting != null && format == null)
            {
                if (_DataValueTypeExtension._isNumber(value))
                {
                    format = formatting.defaultFormat(Options.DataType.Number, false);
                }
                else if (_DataValueTypeExtension._isDate(value))
                {
                    format = formatting.defaultFormat(Options.DataType.Date, false);
                }
            }
            return formatting.format(format, value, null);
        }
        private void _setUpColorSpan(IPlotAreaView plotAreaView)
        {
            // Each non-empty group takes its own base color from the iterator, one group after
            // another.
            var itemGroups = _getItemGroups();

            foreach (var group in itemGroups)
            {
                if (group.Count <= 0)
                {
                    continue;
                }
                var originColor = _getOriginColor(plotAreaView);
                // Item i of num gets tint ratio i/num; for a group of four the ratios are 0, 0.25,
                // 0.5 and 0.75.
                for (int i = 0, num = group.Count; i < num; i++)
                {
                    ArrayExtension.get(group, i)._updateColor(_getSpan(originColor, i, num));
                }
            }
        }
        /// <summary>
        /// Items whose key is null form single-item groups. The rest are grouped by value name, and
        /// each group sits at the point where its value name first appeared.
        /// </summary>
        private List<List<_ItemizedValuesNameLegendItem>> _getItemGroups()
        {
            var map = new Dictionary<string, List<_ItemizedValuesNameLegendItem>>();
            var itemGroups = new List<List<_ItemizedValuesNameLegendItem>>();

            foreach (var item in _mergedLegend.__items)
            {
                if (item._key() == null)
                {
                    ArrayExtension.push(itemGroups, new List<_ItemizedValuesNameLegendItem> { item });
                    continue;
                }
                var valueName = item._valuesName();
                // A list is created and placed in the group list only when the value name has no
                // entry yet, so each name yields exactly one group.
                if (DictionaryExtension.get(map, valueName) == null)
                {
                    DictionaryExtension.set(map, valueName, new List<_ItemizedValuesNameLegendItem>());
                    ArrayExtension.push(itemGroups, DictionaryExtension.get(map, valueName));
                }
                ArrayExtension.push(DictionaryExtension.get(map, valueName), item);
            }
            return itemGroups;
        }

        private IColor _getSpan(IColor originColor, double current, double max)
        {
            IColor result;
            // If tinting yields no color, the base color is used unchanged.
            if ((result = _ColorUtility._buildColorByTint(originColor, current / max)) != null)
            {
                return result;
            }
            return originColor;
        }
        private IColor _getOriginColor(IPlotAreaView plotAreaView)
        {
            // Each call asks the plot area's color iterator for its next color, so successive
            // groups receive different base colors.
            return _getColorIterator(plotAreaView)._next(true);
        }
    }
}
