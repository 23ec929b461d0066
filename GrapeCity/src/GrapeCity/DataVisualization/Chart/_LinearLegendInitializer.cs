/*
 * Sets up a numeric color legend from the data being plotted. _setUp walks the point views picked
 * by the default data-points policy and records the smallest and largest aggregated value in the
 * legend model. _apply then builds a color gradient, but only for Color legends, and always runs
 * the adopter step. The gradient turns the palette into evenly spaced color stops. It then passes
 * the recorded bounds through a linear axis scale, which replaces them with rounded bounds and
 * yields ticks. Those ticks become the domain of the legend's color scale.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Initializes a linear color legend from the aggregated values of the plotted points.
    /// </summary>
    public class _LinearLegendInitializer : _LegendInitializer<_ColorLinearPointLegendDataModel, _NumbericLegendEncodingDefinition>
    {
        public _LinearLegendInitializer(IPlotAreaView plotAreaView, _ColorLinearPointLegendDataModel legend, _NumbericLegendEncodingDefinition definition) : base(plotAreaView, legend, definition)
        {

        }

        protected override void _setUp()
        {
            var aggregate = _plotAreaView._getDefinition()._plotAreaOption.plugins;
            var pluginCollection = this._plotAreaView._getDefinition()._pluginCollection;

            var dataPointsPolicy = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(_legend, aggregate, pluginCollection);
            var  pointViews = dataPointsPolicy._getPointViews(this._plotAreaView, this._legend);
            double? newValue;

            // Null and NaN aggregates are skipped. If no point has a valid value, the legend's
            // minimum and maximum keep their earlier values, which start as null.
            foreach (IPointView pointView in pointViews) {
                newValue = pointView._getAggregateValue(_definition._fieldDefinition()._dataField, this._definition._aggregate());

                if (newValue.HasValue && !Functions.isNaN(newValue))
                {
                    // When a bound is still null, Double.MinValue or Double.MaxValue is used as
                    // the seed, so the first valid value sets both bounds.
                    _legend.__maximum = System.Math.Max(this._legend.__maximum ?? Double.MinValue, newValue.Value);
                    _legend.__minimum = System.Math.Min(this._legend.__minimum ?? Double.MaxValue, newValue.Value);
                }
            }
        }

        protected override void _apply()
        {
            if (_LegendUtility._isType(this._legend, LegendType.Color)) {
                this._applyColorGradient(this._plotAreaView);
            }

            // Runs even when the legend is not a Color legend, or when the gradient is disabled.
            base._adopterApply(this._plotAreaView);
        }

        private void _applyColorGradient(IPlotAreaView plotAreaView)
        {
            var gradientOption = this._legend._option.gradient;
            if (!gradientOption.enabled)
            {
                return;
            }

            var colors = new List<IColorStop>();
            var palette1 = gradientOption.palette;
            // With no palette, both ends use the first CSS color from the color iterator. This
            // gives a flat gradient, and that color may be null if the iterator yields no CSS
            // color.
            if (palette1 == null || palette1.Count <= 0)
            {
                colors = new List<IColorStop>() {
                    (IColorStop)new _ColorStop(this._getAutoSingleColor(plotAreaView), 0.0),
                    (IColorStop)new _ColorStop(this._getAutoSingleColor(plotAreaView), 1.0)
                };
            }
            else
            {
                switch (palette1.Count)
                {
                    case 1:
                        colors = new List<IColorStop>(){
                            (IColorStop)new _ColorStop(palette1[0], 0.0),
                            (IColorStop)new _ColorStop(palette1[0], 1.0)
                        };
                        break;
                    default:
                        // Stops are spaced evenly from 0 to 1. For example, 3 colors get offsets
                        // 0/2, 1/2 and 2/2, which are 0, 0.5 and 1.
                        for (var ip1 = 0; ip1 < palette1.Count; ip1++)
                        {
                            ArrayExtension.push(colors, new _ColorStop(palette1[ip1], (double)ip1 / (double)(palette1.Count - 1)));
                        }
                        break;
                }
            }

            this._applyGradient(colors, gradientOption);
        }

        private string _getAutoSingleColor(IPlotAreaView plotAreaView)
        {
            var colorIterator = this._getColorIterator(plotAreaView);
            // Colors that are not _CssColor are skipped. The loop ends with null once the iterator
            // returns null.
            var color = colorIterator.NextColor(true);
            while (color != null)
            {
                if (color is _CssColor)
                {
                    return (color as _CssColor).color;
                }
                color = colorIterator.NextColor(true);
            }
            return null;
        }

        /// <summary>
        /// Reads the minimum and maximum collected by _setUp, so _setUp must fill them before this
        /// runs.
        /// </summary>
        private void _applyGradient(List<IColorStop> colorStopList, ILegendGradientOption gradientOption)
        {
            var scale = new _LinearAxisScale(_YLinearAxisScalePolicy._yLinearAxisScalePolicy, null);
            scale._setDomain(new List<double?>() {
                this._legend.__minimum,
                this._legend.__maximum
            });

            var runf = new List<double>() { 0.0 };
            scale._setRange(runf);

            var gradientUnit = gradientOption.unit;
            // An optional major unit from the gradient option sets the tick spacing; without one,
            // the axis scale uses its own default step.
            if (gradientUnit != null) scale._setMajorUnit(gradientOption.unit);

            // Overwrites the raw data bounds with the scale's rounded bounds, so the legend's
            // minimum and maximum no longer equal the exact data extremes.
            this._legend.__maximum = scale.niceMax();
            this._legend.__minimum = scale.niceMin();
            var colorStops = scale.ticks();
            this._legend.__ticks = colorStops;

            // With one tick, the upper bound of the domain is left null. With no ticks, the domain
            // is not updated, but the color stops below are still applied.
            if (colorStops.Count == 1) this._legend.__linearScale._updateDomain(colorStops[0], null);
            else if (colorStops.Count > 1) this._legend.__linearScale._updateDomain(colorStops[0], colorStops[colorStops.Count - 1]);

            this._legend.__linearScale._updateRange(colorStopList);
        }
    }
}
