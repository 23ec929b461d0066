/*
 * Builds a values-name legend for cartesian plots and colors its entries. _setUp walks every
 * non-empty point of the matching plot views and groups the points by series name plus the text of
 * the first data field's aggregated value. Each distinct key gets one legend item and a point list
 * in _legend._dataPointKeysMap. _apply then sorts those items and groups them by values name. Each
 * group takes one base color and tints it from item to item. The items are then re-sorted by the
 * sorter and handed to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Items are _ItemizedValuesNameLegendItem instances, and their point lists live in
    /// _legend._dataPointKeysMap under the key each item was created with.
    /// </summary>
    public class _ValuesNameLegendInitializer : _ItemizedLegendInitializer<_ValuesNameDataPointItemizedLegendDataModel, _ValuesNameLegendEncodingDefinition>
    {
        public _ValuesNameLegendInitializer(IPlotAreaView plotAreaView, _ValuesNameDataPointItemizedLegendDataModel legend, _ValuesNameLegendEncodingDefinition definition) :base(plotAreaView, legend, definition)
        {

        }

        protected override void _setUp()
        {
            var self = this;

            // Only cartesian plot views built from this legend's own plot definition take part.
            var plotViews = this._plotViews(_plotAreaView, _definition);
            var stringFormatBuilder = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, _definition._plotDefinition._pluginCollection); // no culture here
            var itemizedLegendItems = new List<_ItemizedValuesNameLegendItem>();

            foreach (var pv in plotViews)
            {
                if (pv == null || _definition == null) continue;
                pv._traverseCartesianGroupView<ITraverseContext>((cgv, context) =>
                {
                    foreach (var csv in cgv._getCartesianSeriesViews())
                    {
                        // The series' value definition serves as the series name in both the key
                        // and the item.
                        var name = csv.valueDefinition;
                        foreach (var cpv in csv._getCartesianPointViews())
                        {
                            if (cpv._isEmptyModel())
                            {
                                continue;
                            }

                            string valuesName = null;
                            DataValueType value = null;
                            // A null or empty field list still creates entries, with a null
                            // values name, so the legend lists the series names alone.
                            if (self._definition._dataFieldDefinitions != null && self._definition._dataFieldDefinitions.Count > 0)
                            {
                                var dataField = self._definition._dataFieldDefinitions[0]._dataField;
                                // Only the first data field definition is read; any further
                                // definitions are ignored here.
                                value = cpv._getAggregateValue(dataField, Aggregate.List);
                                // The key uses the value's text, so two points in the same series
                                // whose aggregates print the same text share one legend item.
                                valuesName = "" + value;
                            }

                            var key = _ItemizedValuesNameLegendItem._generateKey(name, valuesName);
                            var points = _legend._dataPointKeysMap._get(key);
                            // The first point seen for a key creates the item, so items keep the
                            // order in which traversal first meets each key.
                            if (points == null)
                            {
                                points = new List<IPointView>();

                                // The displayed text is formatted separately from the raw
                                // valuesName kept in the key and used for sorting and grouping.
                                var valuesNameString = self.seriesValuesName(value, self._definition);
                                var item = new _ItemizedValuesNameLegendItem(_legend, name, valuesName, valuesNameString, stringFormatBuilder);
                                itemizedLegendItems.push(item);
                                item._setSymbol(_getLegendSymbol());

                                // Storing the list before the push below means later points with
                                // the same key append to this same list.
                                _legend._dataPointKeysMap._set(key, points);
                            }
                            points.push(cpv);
                        }
                    }
                }, null);
            }
            // All items are added to the legend in one step, after every plot view has been
            // traversed.
            _legend.__items.push(itemizedLegendItems.toArray());
        }

        protected override void _apply()
        {
            // Sorting before tinting makes the tint steps inside each group follow the sorted
            // order.
            this._sort();

            var plotAreaView = _plotAreaView;
            this._tintMode(plotAreaView);

            // This runs after tinting, so items keep the colors already assigned even if this
            // reorders them.
            _sortItemsBySorter(plotAreaView);

            base._adopterApply(plotAreaView);

        }

        private List<ICartesianPlotView> _plotViews(IPlotAreaView plotAreaView, ILegendDefinition definition)
        {
            var plotViews = new List<ICartesianPlotView>();
            foreach (var pv in plotAreaView._getPlotViews())
            {
                if (!(pv is ICartesianPlotView)) continue;
                var cpv = pv as ICartesianPlotView;

                if (cpv._getDefinition() != definition._plotDefinition) continue;
                plotViews.push(cpv);
            }
            return plotViews;
        }

        /// <summary>
        /// Returns null when there is no data field definition, matching the null valuesName that
        /// _setUp uses in that case.
        /// </summary>
        private string seriesValuesName(DataValueType valueType, _ValuesNameLegendEncodingDefinition definition)
        {
            if(definition._dataFieldDefinitions != null && definition._dataFieldDefinitions.Count > 0)
            {
                var format = definition._dataFieldDefinitions[0]._format;
                return valueName(valueType, format);
            }
            return null;
        }

        private string valueName(DataValueType valueType, string format)// no culture here
        {
            var stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, _definition._plotDefinition._pluginCollection);
            // A missing format is filled with the default for numbers or dates; other value types
            // are formatted with a null format.
            if (format == null)
            {
                if (_DataValueTypeExtension._isNumber(valueType))
                {
                    format = stringFormatting.defaultFormat(DataType.Number, false);
                }
                else
                {
                    if (_DataValueTypeExtension._isDate(valueType))
                    {
                        format = stringFormatting.defaultFormat(DataType.Date, false);
                    }
                }
            }
            return stringFormatting.format(format, valueType);
        }

        private void _sort()
        {
            var items = _legend.__items;

            var sortDefinition = _definition._sortDefinition;
            // Without a sort definition, items stay in traversal order and the ascending flag is
            // never read.
            if (sortDefinition == null)
            {
                return;
            }
            var fieldSortDefinition = sortDefinition as IFieldSortDefinition;
            if (fieldSortDefinition != null)
            {
                // A field sort merges the data slices of every point stored under each item's key
                // and compares the merged slices; a key with no stored list counts as having no
                // points.
                items.sort((a, b) =>
                {
                    var ai = (_ItemizedPointLegendItemDataModel)a;
                    var bi = (_ItemizedPointLegendItemDataModel)b;

                    var aPoints = _legend._dataPointKeysMap._get(ai._dataPointKey()) ?? new List<IPointView>();
                    var bPoints = _legend._dataPointKeysMap._get(bi._dataPointKey()) ?? new List<IPointView>();
                    var aSlices = _DataSlicesUtility._merge(aPoints.map(p => p._dataSlices));
                    var bSlices = _DataSlicesUtility._merge(bPoints.map(p => p._dataSlices));

                    return _DataSlicesComparer._defaultComparer._compare(aSlices, bSlices, fieldSortDefinition);
                });
            }
            else
            {
                // Any other sort definition compares the items' values names as data values.
                items.sort((a, b) =>
                {
                    var ai = (_ItemizedValuesNameLegendItem)a;
                    var bi = (_ItemizedValuesNameLegendItem)b;

                    return _DataValueTypeComparer._defaultDataValueTypeComparer._compare(ai._valuesName(), bi._valuesName());
                });
            }
            // Descending order is produced by reversing the ascending result.
            if (!sortDefinition._isAscending)
            {
                items.reverse();
            }
        }

        private void _tintMode(IPlotAreaView plotAreaView)
        {
            // Each non-empty group takes its own color from the iterator, so the number of colors
            // used equals the number of groups.
            foreach (var line in this._lines())
            {
                if (line.Count <= 0)
                {
                    continue;
                }
                var startColor = colorIterator(plotAreaView);
                int count = line.Count;
                for (var i = 0; i < count; i++)
                {
                    // For a group of 4 items the tints are 0, 0.25, 0.5 and 0.75, so the first
                    // item gets tint 0 and the tint never reaches 1.
                    line.get(i)._updateColor(colorByIndex(startColor, i, count));
                }
            }
        }

        /// <summary>
        /// Groups follow the order of each values name's first appearance in the sorted items, and
        /// their members keep their relative order.
        /// </summary>
        private List<List<_ItemizedValuesNameLegendItem>> _lines()
        {
            var lines = new Dictionary<string, List<_ItemizedValuesNameLegendItem>>();
            var newLines = new List<List<_ItemizedValuesNameLegendItem>>();
            foreach (var item in _legend.__items)
            {
                var line = (_ItemizedValuesNameLegendItem)item;
                // An item with a null key is never grouped and forms a line of its own.
                if (line._key() == null)
                {
                    newLines.push(new List<_ItemizedValuesNameLegendItem> { line });
                }
                else
                {
                    // Items from different series that share a values name fall into one group and
                    // so share a base color.
                    var key = line._valuesName();
                    if (lines.get(key) == null)
                    {
                        lines.set(key, new List<_ItemizedValuesNameLegendItem>());
                        newLines.push(lines.get(key));
                    }
                    lines.get(key).push(line);
                }
            }
            return newLines;
        }

        private IColor colorIterator(IPlotAreaView plotAreaView)
        {
            // Each call moves the plot area's color iterator forward, so calling it again gives
            // the next color.
            return this._getColorIterator(plotAreaView).NextColor(true);
        }

        private IColor colorByIndex(IColor startColor,int index,int count)
        {
            var color = _ColorUtility._buildColorByTint(startColor, ((double)index) / count);
            // If no tinted color can be built, the item falls back to the untinted base color.
            return color != null ? color : startColor;
        }
    }
}
