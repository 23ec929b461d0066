/*
 * Builds needle overlay definitions for supported Cartesian plots and presents itself to the
 * plugin system as an "Overlay" plugin. Callers hand it a plot definition and an option, and
 * receive either a _NeedleAnnotationOverlayDefinition or null when the plot kind or option does
 * not fit. A shared default instance is exposed, and queryInterface lets callers reach it through
 * string interface names.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _NeedleOverlayPlugin
    /// </summary>
    public class _NeedleOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// the default singleton plugin
        /// </summary>
        public static readonly _NeedleOverlayPlugin _defaultPlugin = new _NeedleOverlayPlugin();

        /// <summary>
        /// create a _NeedleOverlayPlugin
        /// </summary>
        public _NeedleOverlayPlugin()
        {
            // Name, type and priority are fixed here because their setters are private.
            this.PluginName = "Overlay";
            this.PluginType = "Overlay";
            this.priority = 1.0;
        }
        
        /// <summary>
        /// build overlay definition
        /// </summary>
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            // Only area, line, scatter and bar Cartesian plots qualify; any other plot returns
            // null even when the option describes a needle.
            if (!(plotDefinition is _AreaCartesianPlotDefinition || plotDefinition is _LineCartesianPlotDefinition || plotDefinition is _ScatterCartesianPlotDefinition || plotDefinition is _BarCartesianPlotDefinition))
            {
                return null;
            }

            // A typed needle option is passed through as is and takes precedence over the JSON
            // path below.
            if (option is INeedleOverlayOption)
            {
                var _option = option as INeedleOverlayOption;

                return new _NeedleAnnotationOverlayDefinition(plotDefinition, _option);
            }

            // Fallback for a generic overlay option whose type is exactly "Needle"
            // (case-sensitive) and that also carries JSON, which is wrapped in a new
            // _NeedleOverlayOption.
            if (option is IOverlayOption
                && (option as IOverlayOption).type == "Needle"
                && option is IJsonOption)
            {
                return new _NeedleAnnotationOverlayDefinition(plotDefinition, new _NeedleOverlayOption((option as IJsonOption).json, false));
            }

            return null;
        }
        private string _name;
        /// <summary>
        /// the name of Overlay plugin
        /// </summary>
        public string PluginName
        {
            get { return _name; }
            private set { _name = value; }
        }
        private string _type;
        /// <summary>
        /// the type of Overlay plugin
        /// </summary>
        public string PluginType
        {
            get { return _type; }
            private set { _type = value; }
        }
        private double _priority;
        /// <summary>
        /// the priority of Overlay plugin
        /// </summary>
        public double priority
        {
            get { return _priority; }
            private set { _priority = value; }
        }
        /// <summary>
        /// query interface
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            // Only these two names return this instance; any other name, including null, returns
            // null.
            if (name == "IOverlayPlugin" || name == "IPlugin")
            {
                return this;
            }
            return null;
        }
    }
}
