/*
 * Initializes a merged linear legend in two steps. _setUp scans the chart's point views and widens
 * a minimum and maximum stored on the merged legend over every definition's aggregated values.
 * _apply then, for color legends with a gradient, rounds those bounds through a linear axis scale,
 * stores the ticks, and sets the legend's linear scale domain from the ticks and its range from
 * color stops. _getColorByPoint maps a point's aggregated value through that scale to a CSS color,
 * so it depends on the scale having been set up first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MergedLinearLegendInitializer : _MergedLegendInitializer<_MergedLinearLegendDataModel, _NumbericBaseLegendEncodingDefinition>
    {
        public _MergedLinearLegendInitializer(IPlotAreaView plotAreaView, _MergedLinearLegendDataModel legend, List<_NumbericBaseLegendEncodingDefinition> definition)
            : base(plotAreaView, legend, definition)
        {
        }

        protected override void _setUp()
        {
            var plugins = _plotAreaView._getDefinition()._plotAreaOption.plugins;
            var pluginCollection = _plotAreaView._getDefinition()._pluginCollection;
            var pointViews = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(this._mergedLegend, plugins, pluginCollection)._getPointViews(this._plotAreaView, this._mergedLegend);
            foreach (var definition in _definitions)
            {
                foreach (var pointView in pointViews)
                {
                    // Only points drawn by the definition's own plot contribute to that
                    // definition's bounds.
                    if (pointView._getPlotView()._getDefinition() == definition._plotDefinition)
                    {
                        double? cur = pointView._getAggregateValue(definition._fieldDefinition()._dataField, definition._aggregate(), null);
                        // Null and NaN aggregates are skipped, so they never become bounds.
                        if (cur != null && !Functions.isNaN(cur))
                        {
                            // The bounds are not reset first; existing values are kept and only
                            // widened. For a fresh legend, values 5, 2, 9 give 5..5, then 2..5,
                            // then 2..9.
                            if (this._mergedLegend.__minimum == null)
                            {
                                this._mergedLegend.__minimum = cur;
                            }
                            if (this._mergedLegend.__maximum == null)
                            {
                                this._mergedLegend.__maximum = cur;
                            }
                            double? min = this._mergedLegend.__minimum;
                            double? max = this._mergedLegend.__maximum;
                            if (max < cur)
                            {
                                this._mergedLegend.__maximum = cur;
                            }
                            if (min > cur)
                            {
                                this._mergedLegend.__minimum = cur;
                            }
                        }
                    }
                }
            }
        }
  
        protected override void _apply()
        {
            // Gradient colors are set only for color-type legends, but the adopter is applied in
            // every case.
            if (_LegendUtility._isType(_mergedLegend, GrapeCity.DataVisualization.Options.LegendType.Color))
            {
                _applyColor(_plotAreaView);
            }
            _adopterApply(_plotAreaView);
        }

        public void _applyColor(IPlotAreaView plotAreaView)
        {
            var gradient = this._mergedLegend._option.gradient;
            if (gradient.enabled)
            {
                List<IColorStop> _colorStops = new List<IColorStop>();
                var palette = gradient.palette;
                // With no palette, both ends of the gradient use the first CSS color from the
                // color iterator, which gives a flat gradient.
                if (palette == null || palette.Count <= 0)
                {
                    _colorStops = new List<IColorStop>() { new _ColorStop(_getColor(plotAreaView), 0d), new _ColorStop(_getColor(plotAreaView), 1d) };
                }
                else if (palette.Count == 1)
                {
                    _colorStops = new List<IColorStop>() { new _ColorStop(palette.@get(0), 0d), new _ColorStop(palette.@get(0), 1d) };
                }
                else
                {
                    // Stops are spaced evenly from 0 to 1; for example, three palette colors get
                    // offsets 0, 0.5 and 1.
                    for (var i = 0; i < palette.Count; i++)
                    {
                        _colorStops.push(new _ColorStop(palette.@get(i), (double)i / (double)(palette.Count - 1)));
                    }
                }
                _initGradient(_colorStops, gradient);
            }
        }

        /// <summary>
        /// Returns the first color the iterator yields that is a _CssColor, skipping other color
        /// kinds. It returns null once the iterator yields null.
        /// </summary>
        private string _getColor(IPlotAreaView plotAreaView)
        {
            var iterator = _getColorIterator(plotAreaView);
            var cur = iterator.NextColor(true);
            while (cur != null)
            {
                if (cur is _CssColor)
                {
                    return (cur as _CssColor).color;
                }
                cur = iterator.NextColor(true);
            }
            return null;
        }

        private void _initGradient(List<IColorStop> _colorStops, GrapeCity.DataVisualization.Options.ILegendGradientOption gradient)
        {
            var axis = new _LinearAxisScale(_YLinearAxisScalePolicy._yLinearAxisScalePolicy, null);
            axis._setDomain(new List<double?> { this._mergedLegend.__minimum, this._mergedLegend.__maximum });
            axis._setRange(new List<double>() { 0.0d });
            if (gradient.unit != null)
            {
                // An explicit gradient unit sets the major tick spacing; otherwise the axis scale
                // chooses it.
                axis._setMajorUnit(gradient.unit);
            }
            // The stored bounds are overwritten with the axis scale's rounded niceMax and niceMin,
            // replacing the raw data extremes collected in _setUp.
            this._mergedLegend.__maximum = axis.niceMax();
            this._mergedLegend.__minimum = axis.niceMin();
            var ticks = axis.ticks();
            this._mergedLegend.__ticks = ticks;
            // One tick sets only the start of the scale domain, and two or more span from the
            // first tick to the last. With no ticks, the domain is left unchanged.
            if (ticks.Count == 1)
            {
                _mergedLegend._linearScale()._updateDomain(ticks.@get(0), null);
            }
            else if (ticks.Count > 1)
            {
                _mergedLegend._linearScale()._updateDomain(ticks.@get(0), ticks.@get(ticks.Count - 1));
            }
            this._mergedLegend._linearScale()._updateRange(_colorStops);
        }

        public IColor _getColorByPoint(IPointView pointView)
        {
            // Only the first definition colors a point. Null is returned when that definition is
            // not a _NumbericLegendEncodingDefinition or when the point has no aggregate value.
            var definition = _definitions.@get(0);
            if (definition is _NumbericLegendEncodingDefinition)
            {
                double? value = pointView._getAggregateValue((definition as _NumbericLegendEncodingDefinition)._fieldDefinition()._dataField, (definition as _NumbericLegendEncodingDefinition)._aggregate(), null);
                if (value != null)
                {
                    return new _CssColor(this._mergedLegend._linearScale()._scaleValue((double)value).color);
                }
                else
                {
                    return null;
                }
            }
            return null;
        }
    }
}
