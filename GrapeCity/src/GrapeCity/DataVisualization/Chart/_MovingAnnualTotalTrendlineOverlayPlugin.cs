/*
 * Builds a moving annual total trendline overlay for bar, line, scatter and area cartesian plots,
 * and answers plugin lookups by interface name. _buildOverlayDefinition checks the plot type first
 * and returns null for any other type. A typed moving annual total option is wrapped as it is. A
 * generic overlay option tagged "MovingAnnualTotalTrendline" is first rebuilt from its JSON.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MovingAnnualTotalTrendlineOverlayPlugin :
        IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance; every instance carries the same fixed name, type and priority set by
        /// the constructor.
        /// </summary>
        public static readonly _MovingAnnualTotalTrendlineOverlayPlugin _defaultPlugin = new _MovingAnnualTotalTrendlineOverlayPlugin();

        public _MovingAnnualTotalTrendlineOverlayPlugin()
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
            // A null plot definition fails every type test, so it also returns null here.
            if (!(plotDefinition is _BarCartesianPlotDefinition
                  || plotDefinition is _LineCartesianPlotDefinition
                  || plotDefinition is _ScatterCartesianPlotDefinition
                  || plotDefinition is _AreaCartesianPlotDefinition))
            {
                return null;
            }

            switch (option)
            {
                // The typed case comes first, so an option that matches both cases is wrapped
                // directly and never rebuilt from JSON.
                case IMovingAnnualTotalTrendlineOverlayOption op:
                    return new _TrendlineDefinition(plotDefinition, op);
                // The type string must match exactly, including case; a matching option that is
                // not JSON-backed breaks out to the null return.
                case IOverlayOption overlayOption when overlayOption.type == "MovingAnnualTotalTrendline":
                    if (option is IJsonOption jsonOption)
                    {
                        return new _TrendlineDefinition(plotDefinition, new _MovingAnnualTotalTrendlineOverlayOption(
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
            // Only these two exact names return this instance; any other name, including the
            // builder interface's own name, gives null.
            if (name == "IOverlayPlugin" || name == "IPlugin")
            {
                return this;
            }

            return null;
        }
    }

}
