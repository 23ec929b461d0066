/*
 * Creates Fourier trendline overlays for scatter, line, area and bar cartesian plots.
 * _buildOverlayDefinition handles an option that already implements
 * IFourierTrendlineOverlayOption. It also handles a generic overlay option with type
 * "FourierTrendline" that carries JSON, which it rebuilds as a _FourierTrendlineOverlayOption.
 * Either way, the result is a _TrendlineDefinition for the plot, and any other input yields null.
 * queryInterface returns this instance for "IOverlayPlugin" or "IPlugin".
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <exclude />
    public class _FourierTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <exclude />
        public static readonly _FourierTrendlineOverlayPlugin _defaultPlugin = new _FourierTrendlineOverlayPlugin();
        
        /// <exclude />
        public _FourierTrendlineOverlayPlugin()
        {
            // The fixed name, type and zero priority are set once here, because the setters are
            // private.
            PluginName = "Overlay";
            PluginType = "Overlay";
            priority = 0;
        }
        /// <exclude />
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            // Typed options win over the JSON route, and their type value is not examined.
            if ((plotDefinition is _ScatterCartesianPlotDefinition || plotDefinition is _LineCartesianPlotDefinition || plotDefinition is _AreaCartesianPlotDefinition || plotDefinition is _BarCartesianPlotDefinition) && option is IFourierTrendlineOverlayOption)
            {
                return new _TrendlineDefinition(plotDefinition, (IFourierTrendlineOverlayOption)option);
            }
            else if ((plotDefinition is _ScatterCartesianPlotDefinition || plotDefinition is _LineCartesianPlotDefinition || plotDefinition is _AreaCartesianPlotDefinition || plotDefinition is _BarCartesianPlotDefinition) && (option is IOverlayOption && ((IOverlayOption)option).type == "FourierTrendline") && option is IJsonOption)
            {
                // The json of an untyped overlay option is wrapped in a new Fourier option object,
                // which is cast to the typed interface.
                return new _TrendlineDefinition(plotDefinition, (IFourierTrendlineOverlayOption)new _FourierTrendlineOverlayOption(((IJsonOption)option).json, false));
            }

            // Null tells the caller this plugin declined, for example for a plot type not listed
            // above or a differently typed overlay.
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
            // Lookup is an exact string comparison, so "IOverlayPlugin" and "IPlugin" are the only
            // names that find this object.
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
