/*
 * Finds the value range of a size legend and stores its minimum and maximum on the legend model.
 * _setUp gets the legend's points through the default built-in data-points policy, using the plot
 * area's plugin options and plugin collection. It then aggregates each point's value on the
 * definition's field. _apply delegates to _adopterApply for the plot area.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BelrovanSizeLegendInitializer : _LegendInitializer<_BelrovanSizeLegendDataModel, _BelrovanSizeLegendEncodingDefinition>
    {
        /// <summary>
        /// Constructor for _BelrovanSizeLegendInitializer
        /// </summary>
        public _BelrovanSizeLegendInitializer(IPlotAreaView plotAreaView, _BelrovanSizeLegendDataModel legend, _BelrovanSizeLegendEncodingDefinition definition) : base(plotAreaView, legend, definition)
        {
        }

        protected override void _setUp()
        {
            var plugins = _plotAreaView._getDefinition()._plotAreaOption.plugins;
            var pluginCollection = _plotAreaView._getDefinition()._pluginCollection;
            List<IPointView> pointViews = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()
                ._dataPointsPolicy(_legend, plugins, pluginCollection)
                ._getPointViews(_plotAreaView, _legend);

            // These seeds mean that when no point yields a value, min stays at double.MaxValue and
            // max at double.MinValue, leaving min above max. For values 3, NaN and 7, the range is
            // min 3, max 7.
            double maxValue = double.MinValue;
            double minValue = double.MaxValue;
            foreach (var pointView in pointViews)
            {
                double? value = pointView._getAggregateValue(_definition._fieldDefinition()._dataField, _definition._aggregate(), null);
                // Missing and NaN aggregates are skipped so they cannot widen the range.
                if (!value.HasValue || TypeScript.Functions.isNaN(value))
                {
                    continue;
                }
                if (maxValue < value)
                {
                    maxValue = value.Value;
                }
                if (minValue > value)
                {
                    minValue = value.Value;
                }
            }
            _legend._minValue = minValue;
            _legend._maxValue = maxValue;
        }

        protected override void _apply()
        {
            _adopterApply(_plotAreaView);
        }
    }
}
