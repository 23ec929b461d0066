/*
 * Builds Fourier trendline overlays for bar, line, area and scatter Cartesian plots and returns
 * null for any other plot. A typed IFourierTrendlineOverlayOption is wrapped directly. An overlay
 * option whose type is "FourierTrendline" and which exposes JSON is rebuilt as a
 * _FourierTrendlineOverlayOption first. Either way the result is a _TrendlineDefinition, and
 * queryInterface exposes the instance under plugin names.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    ///  _FourierTrendlineOverlayPlugin
    /// </summary>
    public class _FourierTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// One instance, shared through this static field.
        /// </summary>
        public static readonly _FourierTrendlineOverlayPlugin _defaultPlugin = new _FourierTrendlineOverlayPlugin();

        public _FourierTrendlineOverlayPlugin()
        {
            this.name = "Overlay";
            this.type = "Overlay";
            this.priority = 0;
        }

        /// <summary>
        /// pluginOption plays no part in choosing or building the definition.
        /// </summary>
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IOption option, GrapeCity.DataVisualization.Options.IConfigPluginOption pluginOption)
        {
            if (!(plotDefinition is _BarCartesianPlotDefinition) &&
                !(plotDefinition is _LineCartesianPlotDefinition) &&
                !(plotDefinition is _AreaCartesianPlotDefinition) &&
                !(plotDefinition is _ScatterCartesianPlotDefinition))
                return null;

            // The typed check comes before the string tag, so a typed option never goes through
            // the JSON path.
            if (option is IFourierTrendlineOverlayOption)
            {
                IFourierTrendlineOverlayOption fourierTrendline = option as IFourierTrendlineOverlayOption;
                return new _TrendlineDefinition(plotDefinition, fourierTrendline);
            }

            // The tag must equal "FourierTrendline" exactly. A matching option without IJsonOption
            // still returns null.
            if (option is IOverlayOption && (option as IOverlayOption).type == "FourierTrendline")
            {
                if (option is IJsonOption)
                {
                    return new _TrendlineDefinition(plotDefinition, new _FourierTrendlineOverlayOption((option as IJsonOption).json, false));
                }
            }
            
            return null;
        }

        public string name { get; private set; }

        public string type { get; private set; }

        public double priority { get; private set; }


        public IQueryInterface queryInterface(string name)
        {
            // Exact-name lookup. "IPlugin" or "IOverlayPlugin" returns this instance, and anything
            // else, including a different letter case, returns null.
            if (name == "IPlugin" || name == "IOverlayPlugin")
                return this;

            return null;
        }
    }
}
