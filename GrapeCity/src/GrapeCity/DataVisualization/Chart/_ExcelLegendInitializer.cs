/*
 * Fills an Excel-style chart legend by grouping the plot's data points under keys. A new legend
 * item is made the first time each key appears. For cartesian points the key is the series index,
 * so one series gives one item, whatever its values. Other points are keyed by their legend value.
 * _setUp gets the points from the default legend data-points policy and formats each item's text
 * with the plugin collection's string formatter when one exists. It records every point under its
 * key in the legend's _dataPointKeysMap.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 在Excel图表中, ReportChart的图例以特殊的方式初始化(标签数据点不分类, 按照设置的字段顺序排列,字段重复时, 按顺序添加)
    /// initializer of legend.
    /// </summary>
    public class _ExcelLegendInitializer : _ValueLegendInitializer
    {
        /// <summary>
        /// All state (plot area, legend model, field definition) is kept by the base initializer.
        /// </summary>
        public _ExcelLegendInitializer(IPlotAreaView plotAreaView, _ValueDataPointItemizedLegendDataModel legend, _SingleDataFieldLegendEncodingDefinition definition) : base(plotAreaView, legend, definition)
        {
        }

        /// <summary>
        /// Cartesian points sharing a series map to the same key, such as index 0 for the first
        /// series. Non-cartesian points fall back to their formatted legend value.
        /// </summary>
        protected DataValueType _buildLegendKey(IPointView pointView, _SingleDataFieldLegendEncodingDefinition definition)
        {
            if (pointView is ICartesianPointView _pointView)
            {
                return _pointView._getCartesianSeriesView()._getCartesianSeriesDataModel()._index();
            }

            return this._buildLegendValue(pointView, definition);
        }

        protected override void _setUp()
        {
            var policyCollection = this._plotAreaView._getDefinition()._plotAreaOption.plugins;
            var pluginCollection = this._plotAreaView._getDefinition()._pluginCollection;
            // Points come from the plot area's plugin options and plugin collection through the
            // default legend data-points policy. Their order decides the legend order.
            List<IPointView> pointViews = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(this._legend, policyCollection, pluginCollection)._getPointViews(this._plotAreaView, this._legend);
            // No format name is passed, so the formatter comes only from the plugin collection and
            // may be null.
            var formater = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, this._plotAreaView._getDefinition()._pluginCollection);
            List<_ItemizedValuePointLegendItem> legendItemValueDics = new List<_ItemizedValuePointLegendItem>();
            foreach (var pointView in pointViews)
            {
                // Empty model points neither create a legend item nor join one.
                if (pointView._isEmptyModel())
                {
                    continue;
                }
                var key = this._buildLegendKey(pointView, this._definition);
                var itemValue = this._legend._dataPointKeysMap._get(key);
                // The first point with a new key sets the item's text and value. Later points with
                // that key are only appended to its list.
                if (itemValue == null)
                {
                    itemValue = new List<IPointView>();
                    this._legend._dataPointKeysMap._set(key, itemValue);
                    var value = this._buildLegendValue(pointView, this._definition);
                    // With no formatter, the raw value's toString becomes the label, and the
                    // field's format is ignored.
                    var text = formater != null ? formater.format(this._definition._fieldDefinition()._format, value, null) : value.toString();
                    var _item = new _ItemizedValuePointLegendItem(this._legend, text, key, value, formater);
                    _item._setSymbol(this._getLegendSymbol());
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(legendItemValueDics, _item);
                }
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(itemValue, pointView);
            }
            // Items are added to the legend only after all points are grouped, in the order their
            // keys were first seen.
            var items = this._legend.__items;
            var _array = GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray(legendItemValueDics);
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(items, _array);
            return;
        }
    }
}
