/*
 * Creates exponential trendline overlays for scatter, line, area and bar cartesian plots.
 * _buildOverlayDefinition accepts either an option that already implements
 * IExponentialTrendlineOverlayOption or a generic overlay option that has type
 * "ExponentialTrendline" and carries JSON. Both paths return a _TrendlineDefinition bound to the
 * plot definition. queryInterface exposes the same instance under "IOverlayPlugin" and "IPlugin",
 * and _defaultPlugin is a shared static instance.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <exclude />
    public class _ExponentialTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <exclude />
        public static readonly _ExponentialTrendlineOverlayPlugin _defaultPlugin = new _ExponentialTrendlineOverlayPlugin();
        
        /// <exclude />
        public _ExponentialTrendlineOverlayPlugin()
        {
            // Name, type and priority are set only here, because their setters are private.
            PluginName = "Overlay";
            PluginType = "Overlay";
            priority = 0;
        }
        /// <exclude />
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            // A typed option is checked first and used as it is, so its type string is never
            // compared.
            if ((plotDefinition is _ScatterCartesianPlotDefinition || plotDefinition is _LineCartesianPlotDefinition || plotDefinition is _AreaCartesianPlotDefinition || plotDefinition is _BarCartesianPlotDefinition) && option is IExponentialTrendlineOverlayOption)
            {
                return new _TrendlineDefinition(plotDefinition, (IExponentialTrendlineOverlayOption)option);
            }
            else if ((plotDefinition is _ScatterCartesianPlotDefinition || plotDefinition is _LineCartesianPlotDefinition || plotDefinition is _AreaCartesianPlotDefinition || plotDefinition is _BarCartesianPlotDefinition) && (option is IOverlayOption && ((IOverlayOption)option).type == "ExponentialTrendline") && option is IJsonOption)
            {
                // Fallback path: the generic option's json is wrapped in a new
                // _ExponentialTrendlineOverlayOption before it builds the same definition.
                return new _TrendlineDefinition(plotDefinition, (IExponentialTrendlineOverlayOption)new _ExponentialTrendlineOverlayOption(((IJsonOption)option).json, false));
            }

            // Null means this builder does not handle the pair, such as a plot of another kind or
            // an overlay type other than "ExponentialTrendline".
            return null;
        }


        /// <exclude />
        public string PluginName { get; private set; }
        /// <exclude />
        public string PluginType { get; private set; }


        /// <exclude />
        public double priority { get; private set; }
        /// <exclude />
        public IQueryInterface queryInterface(string name)
        {
            // Only these two names match, and both return this same object; any other name gives
            // null.
            if (name == "IOverlayPlugin")
            {
                return this;
            }
            else if (name == "IPlugin")
            {
                return this;
            }

            return null;
        }
    }
}
