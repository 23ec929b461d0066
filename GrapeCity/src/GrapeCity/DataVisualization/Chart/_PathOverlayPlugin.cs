/*
 * Builds path annotation overlay definitions for bar, line, scatter and area cartesian plots, and
 * answers plugin interface queries. The build method first filters by plot kind, then accepts
 * either a typed path annotation option or a generic overlay option of type "Path" that carries
 * JSON. Name, type and priority are fixed in the constructor.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PathOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance with the same fixed name, type and priority as any newly built one.
        /// </summary>
        public static readonly _PathOverlayPlugin _defaultPlugin = new _PathOverlayPlugin();

        public _PathOverlayPlugin()
        {
            PluginName = "Overlay";
            PluginType = "Overlay";
            priority = 0;
        }

        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IOption option, IConfigPluginOption pluginOption)
        {
            // Only these four plot kinds get an overlay; any other plot, including null, falls to
            // default and yields null.
            switch (plotDefinition)
            {
                case _BarCartesianPlotDefinition plot: break;
                case _LineCartesianPlotDefinition plot: break;
                case _ScatterCartesianPlotDefinition plot: break;
                case _AreaCartesianPlotDefinition plot: break;
                default: return null;
            }
            // A typed path option is checked first, so an option that also matches the JSON branch
            // is used directly.
            if (option is IPathAnnotationOption)
            {
                IPathAnnotationOption pathAnnotationOption = option as IPathAnnotationOption;
                return new _PathAnnotationDefinition(plotDefinition, pathAnnotationOption);
            }
            else if (option is IOverlayOption && ((IOverlayOption)option).type == "Path" && option is IJsonOption)
            {
                // The raw JSON is wrapped in a new path annotation option before building the
                // definition.
                return new _PathAnnotationDefinition(plotDefinition, new _PathAnnotationOption(((IJsonOption)option).json, false));
            }
            // Any other option kind, or an overlay whose type is not exactly "Path", gives null.
            return null;
        }

        #region IPlugin 实现

        string _name;
        public string PluginName
        {
            get
            {
                return _name;
            }
            private set
            {
                _name = value;
            }
        }

        string _type;
        public string PluginType
        {
            get
            {
                return _type;
            }
            private set
            {
                _type = value;
            }
        }

        double _priority;
        public double priority
        {
            get
            {
                return _priority;
            }
            private set
            {
                _priority = value;
            }
        }

        /// <summary>
        /// Matching is case-sensitive; both known names return this same instance, and any other
        /// name, including null, returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                    return this;
                case "IOverlayPlugin":
                    return this;
                default:
                    return null;
            }
        }
        #endregion
    }
}
