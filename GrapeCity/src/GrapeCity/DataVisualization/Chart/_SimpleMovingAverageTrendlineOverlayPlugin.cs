/*
 * Builds a simple moving average trendline overlay for the same four cartesian plot types, and
 * answers plugin lookups by interface name. _buildOverlayDefinition rejects other plot types with
 * null before looking at the option. A typed simple moving average option is wrapped directly. A
 * generic overlay option whose type is "MovingAverageTrendline" is first converted from its JSON
 * into a typed option.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SimpleMovingAverageTrendlineOverlayPlugin :
        IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Single shared instance; the constructor always assigns the same constant plugin
        /// metadata.
        /// </summary>
        public static readonly _SimpleMovingAverageTrendlineOverlayPlugin _defaultPlugin = new _SimpleMovingAverageTrendlineOverlayPlugin();

        public _SimpleMovingAverageTrendlineOverlayPlugin()
        {
            PluginName = "Overlay";
            PluginType = "Overlay";
            priority = 0;
        }

        public string PluginName { get; private set; }

        public string PluginType { get; private set; }

        public double priority { get; private set; }

        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            // A null plot definition or any other plot class yields null, so no overlay is
            // produced.
            if (!(plotDefinition is _BarCartesianPlotDefinition
                  || plotDefinition is _LineCartesianPlotDefinition
                  || plotDefinition is _ScatterCartesianPlotDefinition
                  || plotDefinition is _AreaCartesianPlotDefinition))
            {
                return null;
            }

            switch (option)
            {
                // Typed options are tested before the string tag, so an option matching both is
                // wrapped as is.
                case ISimpleMovingAverageTrendlineOverlayOption op:
                    return new _TrendlineDefinition(plotDefinition, op);
                // The match is exact and case-sensitive against this tag; a tagged option without
                // JSON falls through to null.
                case IOverlayOption overlayOption when overlayOption.type == "MovingAverageTrendline":
                    if (option is IJsonOption jsonOption)
                    {
                        return new _TrendlineDefinition(plotDefinition, new _SimpleMovingAverageTrendlineOverlayOption(
                                        jsonOption.json, false));
                    }
                    break;
                default:
                    break;
            }

            return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            // Lookups by any other name get null.
            if (name == "IOverlayPlugin" || name == "IPlugin")
            {
                return this;
            }

            return null;
        }
    }

}
