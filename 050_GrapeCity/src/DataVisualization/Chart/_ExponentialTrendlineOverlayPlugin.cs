/*
 * Builds exponential trendline overlays, but only for bar, line, area and scatter Cartesian plots.
 * _buildOverlayDefinition checks the plot kind first and then the option. An option that already
 * implements IExponentialTrendlineOverlayOption is used as is. A generic overlay option tagged
 * "ExponentialTrendline" has its JSON rewrapped. Both paths yield a _TrendlineDefinition, and any
 * other input yields null.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    ///  _ExponentialTrendlineOverlayPlugin
    /// </summary>
    public class _ExponentialTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance, created once when the class is first used.
        /// </summary>
        public static readonly _ExponentialTrendlineOverlayPlugin _defaultPlugin = new _ExponentialTrendlineOverlayPlugin();

        public _ExponentialTrendlineOverlayPlugin()
        {
            this.name = "Overlay";
            this.type = "Overlay";
            this.priority = 0;
        }

        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IOption option, GrapeCity.DataVisualization.Options.IConfigPluginOption pluginOption)
        {
            // Any other plot kind returns null before the option is looked at.
            if (!(plotDefinition is _BarCartesianPlotDefinition) &&
                !(plotDefinition is _LineCartesianPlotDefinition) &&
                !(plotDefinition is _AreaCartesianPlotDefinition) &&
                !(plotDefinition is _ScatterCartesianPlotDefinition))
                return null;

            if (option is IExponentialTrendlineOverlayOption)
            {
                IExponentialTrendlineOverlayOption exponentialTrendline = option as IExponentialTrendlineOverlayOption;
                return new _TrendlineDefinition(plotDefinition, exponentialTrendline);
            }

            // The type match is an exact, case-sensitive string comparison, so
            // "exponentialTrendline" falls through to null.
            if (option is IOverlayOption && (option as IOverlayOption).type == "ExponentialTrendline")
            {
                // A matching overlay option that carries no JSON also ends in null.
                if (option is IJsonOption)
                {
                    return new _TrendlineDefinition(plotDefinition, new _ExponentialTrendlineOverlayOption((option as IJsonOption).json, false));
                }
            }

            return null;
        }

        public string name { get; private set; }

        public string type { get; private set; }

        public double priority { get; private set; }


        public IQueryInterface queryInterface(string name)
        {
            // Only these two exact names return this instance, so callers can reach the IPlugin
            // and overlay builder members; every other name gets null.
            if (name == "IPlugin" || name == "IOverlayPlugin")
                return this;

            return null;
        }
    }
}
