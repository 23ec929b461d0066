/*
 * Builds weighted-moving-average trendline overlays for bar, line, scatter and area cartesian
 * plots. It accepts either an option already typed as a weighted-moving-average trendline, or a
 * generic overlay option whose type is "WeightedMovingAverageTrendline" and which also carries
 * JSON. In the second case the JSON is first wrapped in a typed option. Any other plot kind or
 * option yields null. The plugin always reports "Overlay" as its name and type and has priority 0.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _WeightedMovingAverageTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance, so callers need not create their own plugin.
        /// </summary>
        public static readonly _WeightedMovingAverageTrendlineOverlayPlugin _defaultPlugin = new _WeightedMovingAverageTrendlineOverlayPlugin();

        public _WeightedMovingAverageTrendlineOverlayPlugin()
        {
            PluginName = "Overlay";
            PluginType = "Overlay";
            priority = 0;
        }
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            // These cases match on the plot's runtime type only; any other plot type goes straight
            // to the final return null.
            switch ((plotDefinition))
            {
                case _BarCartesianPlotDefinition _:
                case _LineCartesianPlotDefinition _:
                case _ScatterCartesianPlotDefinition _:
                case _AreaCartesianPlotDefinition _:
                    if (option is IWeightedMovingAverageTrendlineOverlayOption)
                    {
                        var overlayOption = ((IWeightedMovingAverageTrendlineOverlayOption)option);
                        return new _TrendlineDefinition(plotDefinition, overlayOption);
                    }
                    else if (option is IOverlayOption && (option as IOverlayOption).type == "WeightedMovingAverageTrendline" && option is IJsonOption)
                    {
                        return new _TrendlineDefinition(plotDefinition, new _WeightedMovingAverageTrendlineOverlayOption((option as IJsonOption).json, false));
                    }
                    break;
            }
            return null;
        }

        private string _pluginName;

        public string PluginName
        {
            get { return _pluginName; }
            private set { _pluginName = value; }
        }

        private string _pluginType;

        public string PluginType
        {
            get { return _pluginType; }
            private set { _pluginType = value; }
        }

        private double _priority;

        public double priority
        {
            get { return this._priority; }
            private set { this._priority = value; }
        }

        /// <summary>
        /// Answers only to "IOverlayPlugin" and "IPlugin"; every other name returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IOverlayPlugin" || name == "IPlugin")
            {
                return this;
            }
            return null;
        }
    }
}
