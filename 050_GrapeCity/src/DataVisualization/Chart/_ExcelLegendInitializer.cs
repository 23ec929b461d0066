/*
 * Builds the itemized legend for a value-encoded chart by grouping point views under a key and
 * creating one legend item for each distinct key. For cartesian points the key is the series
 * index, so each series gets a single entry; other points are keyed by their legend value. _setUp
 * gathers point views through the legend data-points policy, formats the text of each new item,
 * and appends the items in first-seen order.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Components;
using System.Numerics;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ExcelLegendInitializer : _ValueLegendInitializer
    {
        public _ExcelLegendInitializer(IPlotAreaView plotAreaView, _ValueDataPointItemizedLegendDataModel legend,
            _SingleDataFieldLegendEncodingDefinition definition)
            : base(plotAreaView, legend, definition)
        {
        }
        protected DataValueType _buildLegendKey(IPointView pointView, _SingleDataFieldLegendEncodingDefinition definition)
        {
		// The series index is cast through double to DataValueType, so cartesian keys are numeric,
		// while the value an item shows still comes from _buildLegendValue.
		if (pointView is ICartesianPointView)
		{
			return (DataValueType)(double)((ICartesianPointView)pointView)._getCartesianSeriesView()._getCartesianSeriesDataModel()._index();
		}
		return _buildLegendValue(pointView, definition);
        }
        protected override void _setUp()
        {
            var itemizedLegend = _legend;
            var pvs = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()
                ._dataPointsPolicy(this._legend, this._plotAreaView._getDefinition()._plotAreaOption.plugins, this._plotAreaView._getDefinition()._pluginCollection)
                ._getPointViews(this._plotAreaView, this._legend);
            var stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null,
                this._plotAreaView._getDefinition()._pluginCollection);
            var legendItems = new List<_ItemizedValuePointLegendItem> { };

            foreach (var pv in pvs)
            {
                // Points with an empty model get no key and no legend item.
                if (pv._isEmptyModel())
                {
                    continue;
                }

		var key = _buildLegendKey(pv, this._definition);
		var pointViews = itemizedLegend._dataPointKeysMap._get(key);
		// Only the first point with a given key creates the map entry and the legend item, so the
		// label uses that first point's value. Later points with the same key are only added to
		// its list.
		if (pointViews == null)
		{
			pointViews = new List<IPointView> { };
			itemizedLegend._dataPointKeysMap._set(key, pointViews);
			var value = _buildLegendValue(pv, this._definition);
			string text;
			if (stringFormatting != null)
			{
				text = stringFormatting.format(this._definition._fieldDefinition()._format, value, null);
			}
			else
			{
				// Without a formatter, the label is the raw value's toString().
				text = value.toString();
			}
			var it_text = text;
			var legendItem = new _ItemizedValuePointLegendItem(itemizedLegend, it_text, key, value, stringFormatting);
			legendItem._setSymbol(_getLegendSymbol());
			legendItems.push(new _ItemizedValuePointLegendItem[]{legendItem});
		}
		pointViews.push(new IPointView[]{pv});
            }
            itemizedLegend.__items.push(legendItems.toArray());
        }
    }
}
