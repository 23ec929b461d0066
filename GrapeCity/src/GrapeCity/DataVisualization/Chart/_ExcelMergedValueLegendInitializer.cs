/*
 * Builds the items of a merged value legend in Excel style, where a cartesian point is keyed by
 * its series index rather than by its value. _setUp gathers the point views chosen by the built-in
 * data-points policy and checks each definition against those points. Points that share a key are
 * grouped into one legend item, and each group is recorded in the merged legend's key map. The new
 * items are appended to the legend's item list in one step at the end.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ExcelMergedValueLegendInitializer : _MergedValueLegendInitializer
    {
        public _ExcelMergedValueLegendInitializer(IPlotAreaView plotAreaView, _MergedValueLegendDataModel legend, List<_SingleDataFieldLegendEncodingDefinition> definition) : base(plotAreaView, legend, definition)
        {

        }
        /// <summary>
        /// For cartesian points the key is the series index cast to double. All points of series 2,
        /// for example, share key 2.0 and fall into one item. Other points are keyed by their own
        /// legend value.
        /// </summary>
        protected DataValueType _buildLegendKey(IPointView pointView, _SingleDataFieldLegendEncodingDefinition definition)
        {
            if (pointView is ICartesianPointView)
            {
                return (DataValueType)(double)(pointView as ICartesianPointView)._getCartesianSeriesView()._getCartesianSeriesDataModel()._index();
            }
            return this._buildLegendValue(pointView, definition);
        }
        protected override void _setUp()
        {
            var groupDefinitions = (this._plotAreaView)._getDefinition()._plotAreaOption.plugins;
            var groupPlugins = (this._plotAreaView)._getDefinition()._pluginCollection;
            var points = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(this._mergedLegend, groupDefinitions, groupPlugins)._getPointViews(this._plotAreaView, this._mergedLegend);
            // If no formatter is found this is null, and the labels then fall back to the value's
            // own string form.
            var fe = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null,(this._plotAreaView)._getDefinition()._pluginCollection);
            var currentValues = this._definitions;
            var items = new List<_ItemizedValuePointLegendItem>();
            foreach (var definition in currentValues)
            {
                foreach (var point in points)
                {
                    // Only points whose plot definition matches this definition's plot are taken.
                    // Empty points are skipped, so they neither create items nor join groups.
                    if (point._getPlotView()._getDefinition() == definition._plotDefinition)
                    {
                        if (point._isEmptyModel()) continue;
                        DataValueType legendKey = this._buildLegendKey(point, definition);
                        // The first point seen for a key creates the item, taking that point's
                        // value and formatted text. Later points with the same key, even points
                        // from a later definition, only join that item's point list.
                        var relatedPoints = this._mergedLegend._dataPointKeysMap._get(legendKey);
                        if (!(relatedPoints != null))
                        {
                            relatedPoints = new List<IPointView>();
                            this._mergedLegend._dataPointKeysMap._set(legendKey, relatedPoints);
                            var value = this._buildLegendValue(point, definition);
                            var text = (fe != null) ? fe.format(definition._fieldDefinition()._format, value, null) : value.toString();
                            var itemizedValuePointLegendItem = new _ItemizedValuePointLegendItem(this._mergedLegend, text, legendKey, value, fe);
                            itemizedValuePointLegendItem._setSymbol(this._getLegendSymbol());
                            items.push(new _ItemizedValuePointLegendItem[] { itemizedValuePointLegendItem });
                        }
                        relatedPoints.push(new IPointView[] { point });
                    }
                }
            }
            // Items are pushed only after both loops finish, so their order follows definition
            // order first and then point order.
            this._mergedLegend.__items.push(items.toArray());
        }
    }
}
