/*
 * Builds ellipse overlay definitions for cartesian line, area, bar and scatter plots, and
 * registers as a plugin that answers interface queries. _buildOverlayDefinition only acts on an
 * overlay option whose type is "Ellipse". A typed ellipse option is used directly, while a raw
 * JSON option is first wrapped in an _EllipseOverlayOption. Any other plot kind, option kind or
 * overlay type yields null.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _EllipseOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        public _EllipseOverlayPlugin()
        {
            PluginName = "Overlay";
            PluginType = "Overlay";
            priority = 0;
        }

        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            if (option is IOverlayOption overlayOption && overlayOption.type == "Ellipse")
            {
                if (plotDefinition is _LineCartesianPlotDefinition ||
                plotDefinition is _AreaCartesianPlotDefinition ||
                plotDefinition is _BarCartesianPlotDefinition ||
                plotDefinition is _ScatterCartesianPlotDefinition)
                {
                    // An option that is neither a typed ellipse option nor a JSON option falls
                    // through to the null return.
                    if (option is IEllipseOverlayOption co)
                    {
                        return new _EllipseAnnotationDefinition(plotDefinition, co);
                    }
                    else if (option is IJsonOption jo)
                    {
                        return new _EllipseAnnotationDefinition(plotDefinition, new _EllipseOverlayOption(jo.json, false));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// This shared instance is set up by the constructor, which is the only code that sets the
        /// properties: name and type "Overlay", priority 0.
        /// </summary>
        public static readonly _EllipseOverlayPlugin _defaultPlugin = new _EllipseOverlayPlugin();

        public string PluginName {
            get;
            private set;
        }

        public string PluginType {
            get;
            private set;
        }

        public double priority {
            get;
            private set;
        }

        /// <summary>
        /// Returns this plugin for exactly the names "IPlugin" and "IOverlayPlugin", matched
        /// case-sensitively, and null for any other name.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == nameof(IPlugin) ||
                name == "IOverlayPlugin"
            )
                return this;
            return null;
        }
    }
}
