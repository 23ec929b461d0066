/*
 * Computes the value range of a lightness legend. _setUp collects the legend's point views through
 * the default built-in data points policy and finds the smallest and largest aggregated values. It
 * widens them outward to multiples of a rounded step and stores the result as the model's _minimum
 * and _maximum, which the model then uses to map values to lightness. _apply passes the plot area
 * to the base class's adopter step.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart.Options;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 明度图例初始化表达式。
    /// </summary>
    public class _LightnessLegendInitializer : _LegendInitializer<_LightnessLegendDataModel, _NumbericLegendEncodingDefinition>
    {
        /// <summary>
        /// 初始化LightnessLegendInitializer。
        /// </summary>
        /// <param name="plotAreaView">绘图区。</param>
        /// <param name="legend">图例数据模型。</param>
        /// <param name="definition">图例编码定义。</param>
        public _LightnessLegendInitializer(IPlotAreaView plotAreaView, _LightnessLegendDataModel legend, _NumbericLegendEncodingDefinition definition) : base(plotAreaView, legend, definition)
        {
        }

        /// <summary>
        /// 预处理。
        /// </summary>
        protected override void _setUp()
        {
            double? dataValue;

            var plugins = _plotAreaView._getDefinition()._plotAreaOption.plugins;
            var pluginCollection = _plotAreaView._getDefinition()._pluginCollection;

            // The point views come from the policy that the default builder collection selects for
            // this legend and the plot area's plugins.
            var pointViews = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(_legend, plugins, pluginCollection)._getPointViews(_plotAreaView, _legend);

            // The two variables are used the other way round: minimum starts at the lowest double
            // and climbs to the largest value, while maximum starts at the highest double and
            // falls to the smallest. That is why the call below passes them swapped.
            double minimum = double.MinValue;
            double maximum = double.MaxValue;

            foreach (var pointView in pointViews)
            {
                dataValue = pointView._getAggregateValue(_definition._fieldDefinition()._dataField, _definition._aggregate());
                // Missing and NaN aggregates are skipped and have no effect on the range.
                if (dataValue == null || Functions.isNaN(dataValue))
                {
                    continue;
                }
                if (minimum < dataValue)
                {
                    minimum = dataValue.Value;
                }
                if (maximum > dataValue)
                {
                    maximum = dataValue.Value;
                }
            }

            // The number of point views serves as the tick count when the step is computed.
            var endpoints = _minMaxToEndpoints(maximum, minimum, pointViews.Count);

            _legend._minimum = endpoints[0];
            _legend._maximum = endpoints[1];
        }

        List<double> _minMaxToEndpoints(double min, double max, double tickCount)
        {
            var step = _getTickStep(min, max, tickCount);
            // Rounds outward to multiples of the step. For example, min 3 and max 97 with 4 points
            // give a raw step of 23.5, rounded to 20, so start is 0 and end is 100.
            var start = Math.floor(min / step) * step;
            var end = Math.ceil(max / step) * step;
            // When every value is equal, for example all 5 with 3 points, the step is 5 and start
            // and end are both 5. The range then becomes 0 to 10, one step on each side.
            if (start == end)
            {
                var end2 = start + step;
                var start2 = start - step;
                return new List<double>() { start2, end2 };
            }
            return new List<double>() { start, end };
        }

        double _getTickStep(double minimum, double maximum, double tickCount)
        {
            // When every value is equal, the raw step is zero, so the size of the value itself is
            // used to pick a magnitude, or a unit step when that value is zero.
            double step = (maximum - minimum) / tickCount;
            if (step == 0d)
            {
                step = maximum < 0d ? -maximum : maximum;
                if (step == 0d)
                {
                    step = 1d;
                }
            }
            double upow;
            double upower;
            // Splits the step into a power of ten and a mantissa, then picks 10, 5 or 2 times that
            // power by comparing the mantissa with the square roots of 50, 10 and 1. For example,
            // 23.5 gives power 10 and mantissa 2.35, so the step is 20.
            upow = Math.pow(10d, Math.floor(Math.log(step) / Math.LN10));
            upower = step / upow;
            if (upower >= Math.sqrt(50))
            {
                upow *= 10;
            }
            else if (upower >= Math.sqrt(10))
            {
                upow *= 5;
            }
            else if (upower >= Math.sqrt(1))
            {
                upow *= 2;
            }
            return upow;
        }

        /// <summary>
        /// 应用。
        /// </summary>
        protected override void _apply()
        {
            _adopterApply(_plotAreaView);
        }
    }
}
