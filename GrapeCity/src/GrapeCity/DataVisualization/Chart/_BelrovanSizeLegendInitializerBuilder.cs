/*
 * Sets up a size legend by finding the smallest and largest aggregated values among the legend's
 * data points and storing them on the legend model. The builder makes an initializer only when
 * both the legend model and its definition are the size legend types. The initializer's _setUp
 * does the scan and writes the range, and _apply passes the plot area view to _adopterApply.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Legend initializer for size legend.
    /// </summary>
    public class _BelrovanSizeLegendInitializer : _LegendInitializer<_BelrovanSizeLegendDataModel, _BelrovanSizeLegendEncodingDefinition>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="plotAreaView">Plot area view.</param>
        /// <param name="legend">Size legend data model.</param>
        /// <param name="definition">Size legend definition.</param>
        public _BelrovanSizeLegendInitializer(IPlotAreaView plotAreaView, _BelrovanSizeLegendDataModel legend, _BelrovanSizeLegendEncodingDefinition definition) 
            : base(plotAreaView, legend, definition)
        {
        }

        /// <summary>
        /// The legend's points come from the default legend data point policy builders, chosen with
        /// the plot area's plugin options and plugin collection. Each point is then aggregated on
        /// the definition's data field with the definition's aggregate.
        /// </summary>
        protected override void _setUp()
        {
            double? value;
            List<Options.IConfigPluginOption> plugins = _plotAreaView._getDefinition()._plotAreaOption.plugins;
            PluginCollection pluginCollection = _plotAreaView._getDefinition()._pluginCollection;
            List<IPointView> pointViews = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(_legend as ILegendDataModel, plugins, pluginCollection)._getPointViews(_plotAreaView, _legend);
            // These start as opposite sentinels. If no point gives a usable value, the legend gets
            // minValue double.MaxValue and maxValue double.MinValue, so min is larger than max.
            double maxValue = double.MinValue;
            double minValue = double.MaxValue;

            foreach (IPointView pointView in pointViews)
            {
                value = pointView._getAggregateValue(_definition._fieldDefinition()._dataField, _definition._aggregate(), null);
                // Points whose aggregate is null or NaN are left out of the range entirely.
                if (value == null || double.IsNaN(value.Value))
                {
                    continue;
                }

                // The max and min checks are separate, not else-if, so a single value can update
                // both. For values 5, NaN, 2, the first sets max 5 and min 5, NaN is skipped, and
                // 2 lowers min to 2.
                if (maxValue < value)
                {
                    maxValue = (double)value;
                }

                if (minValue > value)
                {
                    minValue = (double)value;
                }
            }

            _legend._minValue = minValue;
            _legend._maxValue = maxValue;
        }

        /// <summary>
        /// Applying is handed to _adopterApply with the same plot area view used in _setUp.
        /// </summary>
        protected override void _apply()
        {
            _adopterApply(_plotAreaView);
        }
    }

    /// <summary>
    /// Class for builder of Legend initializer for size legend.
    /// </summary>
    public class _BelrovanSizeLegendInitializerBuilder : ILegendInitializerBuilder, IPlugin
    {
        /// <summary>
        /// This is a shared instance that can be registered without building a new one.
        /// </summary>
        public static readonly _BelrovanSizeLegendInitializerBuilder _defaultPlugin = new _BelrovanSizeLegendInitializerBuilder();

        /// <summary>
        /// Constructor.
        /// </summary>
        public _BelrovanSizeLegendInitializerBuilder()
        {
            PluginName = "BelrovanSizeLegendInitializer";
            PluginType = "LegendInitializerBuilder";
            priority = 0;
        }

        /// <summary>
        /// Builds legend initializer.
        /// </summary>
        /// <param name="plotAreaView">Plot area view.</param>
        /// <param name="legend">Legend data model.</param>
        /// <returns>Legend initializer.</returns>
        public ILegendInitializer _buildLegendInitializer(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            ILegendDefinition definition = legend._getDefinition();
            // Both the legend data model and its definition must be the size legend types. If
            // either differs, null is returned so another initializer builder can handle the
            // legend.
            if (legend is _BelrovanSizeLegendDataModel && definition is _BelrovanSizeLegendEncodingDefinition)
            {
                return new _BelrovanSizeLegendInitializer(plotAreaView, legend as _BelrovanSizeLegendDataModel, definition as _BelrovanSizeLegendEncodingDefinition);
            }

            return null;
        }

        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        public double priority { get; private set; }

        /// <summary>
        /// Returns this instance for "ILegendInitializerBuilder" or "IPlugin", and null for any
        /// other name.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ILegendInitializerBuilder":
                case "IPlugin":
                    return this;
                default:
                    return null;
            }
        }
    }
}
