/*
 * Builds a line overlay definition when it is asked for one on an area, bar, scatter or line
 * cartesian plot. It accepts either a typed line overlay option or a generic overlay option whose
 * type is "Line" and that carries JSON. Through queryInterface, the same object answers as a
 * plugin.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        public _LineOverlayPlugin()
        {
            this.PluginName = "Overlay";
            this.PluginType = "Overlay";
            this.priority = 0;
        }

        public string PluginName
        {
            get;
            private set;
        }

        public string PluginType
        {
            get;
            private set;
        }

        public double priority
        {
            get;
            private set;
        }

        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            // Only these four cartesian plot kinds get a line overlay. Any other plot definition
            // falls through to the null return.
            if (plotDefinition is _AreaCartesianPlotDefinition ||
                plotDefinition is _BarCartesianPlotDefinition ||
                plotDefinition is _ScatterCartesianPlotDefinition ||
                plotDefinition is _LineCartesianPlotDefinition)
            {
                if (option is ILineOverlayOption)
                {
                    var options = option as ILineOverlayOption;

                    return new _LineAnnotationDefinition(plotDefinition, options);
                }
                else if (option is IOverlayOption && (option as IOverlayOption).type == "Line" && option is IJsonOption)
                {
                    return new _LineAnnotationDefinition(plotDefinition, new _LineOverlayOption((option as IJsonOption).json, false));
                }
            }

            // Returning null tells the caller that this plugin does not handle the given plot and
            // option pair.
            return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            // The names are matched exactly and case-sensitively, and any other name yields null.
            if (name == "IPlugin" || name == "IOverlayPlugin")
            {
                return this;
            }
            return null;
        }

        /// <summary>
        /// All callers share this one instance, with name and type "Overlay" and priority 0.
        /// </summary>
        public static readonly _LineOverlayPlugin _defaultPlugin = new _LineOverlayPlugin();
    }
}
