/*
 * Supplies the mirrored XY layout policy as a plugin. The builder returns a policy only for an XY
 * cartesian view whose definition type is "MirrorCartesianXy" and whose layout type is "MirrorXy";
 * every other view gets null. The plugin exposes itself through queryInterface under the builder
 * and plugin interface names. Its name, type and priority are fixed in the constructor, and a
 * shared default instance is created once by the static constructor.
 */
using GrapeCity.DataVisualization.Options;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MirrorLineCartesianCoordinateSystemLayoutPlugin : ICoordinateSystemViewLayoutPolicyBuilder, IQueryInterface, IPlugin
    {
        #region ICoordinateSystemViewLayoutPolicyBuilder 成员

        /// <summary>
        /// Uses option.arguments directly when it already implements ICoordinateSystemLayoutOption.
        /// Otherwise its raw JSON is wrapped in a new _CoordinateSystemLayoutOption with a false
        /// flag.
        /// </summary>
        public ICoordinateSystemViewLayoutPolicy _buildCoordinateSystemViewLayoutPolicy(ICoordinateSystemView view, IConfigPluginOption option)
        {
            if (view is ICartesianCoordinateSystemView)
            {
                if (view is IXyCartesianCoordinateSystemView xyCartesianView)
                {
                    if (xyCartesianView._getDefinition()._type == "MirrorCartesianXy")
                    {
                        if (xyCartesianView._getLayoutType() == "MirrorXy")
                        {
                            IOption layoutOption = option != null ? option.arguments : null;
                            ICoordinateSystemLayoutOption coordinateSystemLayoutOption;
                            if (layoutOption is ICoordinateSystemLayoutOption typedLayoutOption)
                            {
                                coordinateSystemLayoutOption = typedLayoutOption;
                            }
                            else
                            {
                                // When the option or its arguments are absent, a null JSON value
                                // is passed instead.
                                JsonElement? optionValue = layoutOption != null ? layoutOption.option() : default(JsonElement?);
                                coordinateSystemLayoutOption = new _CoordinateSystemLayoutOption(optionValue, false);
                            }
                            return new _EChartMirrorXyCartesianCoordinateSystemViewLayoutPolicy(coordinateSystemLayoutOption);
                        }
                    }
                }
            }
            // Any view that fails one of the checks above gets null rather than a policy.
            return null;
        }

        #endregion

        #region IPlugin 成员

        string pluginName;

        public string PluginName 
        {
            get { return this.pluginName; }
            private set { this.pluginName = value; }
        }

        string pluginType;

        public string PluginType 
        {
            get { return this.pluginType; }
            private set { this.pluginType = value; }
        }

        double pluginPriority;

        public double priority 
        {
            get { return this.pluginPriority; }
            private set { this.pluginPriority = value; }
        }

        /// <summary>
        /// Names are compared against the interfaces' simple names, so only those exact strings
        /// match. Every other name returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == nameof(ICoordinateSystemViewLayoutPolicyBuilder)) return this;
            if (name == nameof(IPlugin)) return this;
            return null;
        }

        #endregion

        /// <summary>
        /// Shared instance, built once by the static constructor below.
        /// </summary>
        public static readonly _MirrorLineCartesianCoordinateSystemLayoutPlugin _defaultPlugin;

        static _MirrorLineCartesianCoordinateSystemLayoutPlugin()
        {
            _defaultPlugin = new _MirrorLineCartesianCoordinateSystemLayoutPlugin();
        }

        public _MirrorLineCartesianCoordinateSystemLayoutPlugin()
        {
            this.PluginName = "MirrorLineCartesian";
            this.PluginType = "CoordinateSystemLayout";
            this.priority = 11;
        }
    }
}
