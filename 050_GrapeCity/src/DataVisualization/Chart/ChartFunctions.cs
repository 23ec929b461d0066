/*
 * Implements two chart plugins. The first is a linear axis scale policy that pads a data range to
 * Excel-like bounds and lists evenly spaced ticks. The second is a donut plot-layout builder that
 * only takes effect when it is named in the plugin options of a radial bar plot view. Each plugin
 * sets its name, type and priority in its constructor and exposes itself through queryInterface.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Attribute;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Excel LinearScalePolicy plugin
    ///</summary>
    public class ExcelLinearAxisScalePolicyPlugin : _BaseLinearAxisScalePolicy, IAxisScalePolicyBuilder
    {
        /// <summary>
        /// default plugin instance
        /// </summary>
        public static readonly ExcelLinearAxisScalePolicyPlugin defaultPlugin = new ExcelLinearAxisScalePolicyPlugin();

        /// <summary>
        /// ExcelLinearAxisScalePolicyPlugin constructor
        /// </summary>
        public ExcelLinearAxisScalePolicyPlugin()
        {
            this.name = "ExcelLinearScalePolicy";
            this.type = "ScalePolicy";
            this.priority = 0;
        }

        /// <summary>
        /// name of plugin
        /// </summary>
        public string name { get; private set; }
        /// <summary>
        /// type of plugin
        /// </summary>
        public string type { get; private set; }
        /// <summary>
        /// priority of plugin
        /// </summary>
        public double priority { get; private set; }

        /// <summary>
        /// build axis scale policy
        /// </summary>
        public IAxisScalePolicy buildAxisScalePolicy(IAxisModel owner, ValueScaleType scaleType)
        {
            // For a linear scale the instance returns itself, so one object serves as both the
            // builder and the policy. Any other scale type gets null.
            if (scaleType == ValueScaleType.Linear)
            {
                return this;
            }

            return null;
        }

        /// <summary>
        /// calculate minimum and maximum value of the domain
        /// </summary>
        public override IDataDomain calculateMinMax(double? min, double? max)
        {
            // A missing bound counts as 0.
            var minValue = min ?? 0;
            var maxValue = max ?? 0;
            var range = maxValue - minValue;

            if (maxValue >= 0 && minValue >= 0)
            {
                // If the range is more than one-sixth of max, zero becomes the baseline. For
                // example, data 10..100 has range 90, and 540 > 100, so min becomes 0 and max
                // becomes 104.5. Data 95..100 has range 5, and 30 is not above 100, so min drops
                // by half the range to 92.5 and max becomes 100.25.
                if (range * 6 > maxValue)
                {
                    minValue = 0;
                }
                else
                {
                    minValue -= 0.5 * range;
                }
                maxValue += 0.05 * range;
            }
            else if (maxValue <= 0 && minValue <= 0)
            {
                // This mirrors the positive case for all-negative data. For -100..-95, range 5
                // gives 30, which is not above 100, so max rises to -92.5 and min becomes -100.25.
                // For -100..-10, max becomes 0.
                if (range * 6 > -minValue)
                {
                    maxValue = 0;
                }
                else
                {
                    maxValue += 0.5 * range;
                }
                minValue -= 0.05 * range;
            }
            else
            {
                // Data that crosses zero is padded by 5% of the range at each end. For example,
                // -10..30 becomes -12..32.
                maxValue += 0.05 * range;
                minValue -= 0.05 * range;
            }

            return new _DataDomain(minValue, maxValue);
        }

        /// <summary>
        /// calculate ticks
        /// </summary>
        public override List<double> calculateTicks(double? min, double? max, double unit, double precision)
        {
            var ticks = new List<double>();
            // The result is an empty list when a bound is missing or NaN, or when the domain has
            // zero width.
            if (!min.HasValue || !max.HasValue || Functions.isNaN(min) || Functions.isNaN(max) || min == max)
            {
                return ticks;
            }

            var v = min.Value;
            // Precision lets a tick that lands just past max through floating-point drift still be
            // included. For example, 0..1 with unit 0.25 yields 0, 0.25, 0.5, 0.75 and 1.
            while (v - max.Value <= precision)
            {
                ticks.push(v);
                var next = v + unit;
                // This stops the loop when adding unit no longer changes v, as with a zero unit or
                // one too small for v's magnitude.
                if (next == v)
                {
                    break;
                }
                v = next;
            }
            return ticks;
        }

        /// <summary>
        /// queryInterface
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            // The plugin answers for its own two interfaces and leaves every other name to the
            // base policy.
            switch (name)
            {
                case "IPlugin":
                case "IAxisScalePolicyBuilder":
                    return this;
            }

            return base.queryInterface(name);
        }
    }

    /// <summary>
    /// Excel Donut plotLayout plugin
    ///</summary>
    public class DonutExcelPlotLayoutPlugin : ICartesianPlotLayoutBuilder
    {
        /// <summary>
        /// default plugin instance
        /// </summary>
        public static readonly DonutExcelPlotLayoutPlugin defaultPlugin = new DonutExcelPlotLayoutPlugin();

        /// <summary>
        /// DonutExcelPlotLayoutPlugin constructor
        /// </summary>
        public DonutExcelPlotLayoutPlugin()
        {
            this.name = "ExcelDonut";
            this.type = "PlotLayout";
            this.priority = 10;
        }

        /// <summary>
        /// name of plugin
        /// </summary>
        public string name { get; private set; }

        /// <summary>
        /// type of plugin
        /// </summary>
        public string type { get; private set; }

        /// <summary>
        /// priority of plugin
        /// </summary>
        public double priority { get; private set; }

        /// <summary>
        /// build plot layout
        /// </summary>
        public ICartesianPlotLayout buildPlotLayout(ICartesianPlotView plotView, List<IConfigPluginOption> pluginOptions)
        {
            // The builder returns null unless four things hold: options exist, one of them matches
            // this plugin's type and name, the view is a bar view, and its axis mode is radial.
            if ((pluginOptions == null)
                || (pluginOptions.Count <= 0)
                || (pluginOptions.filter(a=>(a.type == this.type && a.name == this.name)).Count <= 0)
                || !(plotView is IBarCartesianPlotView)
                || (plotView._getCartesianPlotDefinition()._getAxisMode() != AxisMode.Radial))
            {
                return null;
            }

            // Each qualifying call builds a fresh layout instance.
            return new _ExcelAbsoluteValuesPlotLayout();
        }

        /// <summary>
        /// queryInterface
        /// </summary>
		public IQueryInterface queryInterface(string name)
        {
            // There is no base to defer to, so names other than these two return null.
            switch (name)
            {
                case "IPlugin":
                case "ICartesianPlotLayoutBuilder":
                    return this;
            }

            return null;
        }
    }
}
