/*
 * Plugin that supplies the layout policy for XY Cartesian views. A caller checks `queryInterface`
 * for the builder role, then calls `_buildCoordinateSystemViewLayoutPolicy`. That method rejects
 * unsuitable views with null, turns the plugin's arguments into a layout option, and wraps that
 * option in an XY layout policy. One shared instance is kept in `_defaultPlugin`.
 */
using GcCore = GrapeCity.DataVisualization.Core;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LineCartesianCoordinateSystemLayoutPlugin : ICoordinateSystemViewLayoutPolicyBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance; it holds no per-call state, so it can be reused.
        /// </summary>
        public static readonly _LineCartesianCoordinateSystemLayoutPlugin _defaultPlugin = new _LineCartesianCoordinateSystemLayoutPlugin();
        public _LineCartesianCoordinateSystemLayoutPlugin()
        {
            name = "LineCartesian";
            type = "CoordinateSystemLayout";
            priority = 10d;
        }

        public ICoordinateSystemViewLayoutPolicy _buildCoordinateSystemViewLayoutPolicy(ICoordinateSystemView view, GrapeCity.DataVisualization.Options.IConfigPluginOption option)
        {
            Options.IOption args;
            string viewType;
            Options.ICoordinateSystemLayoutOption lineLayoutOption;
            viewType = view._getDefinition()._type;
            // All three checks must pass: both interfaces and the definition type "CartesianXy";
            // otherwise no policy is built.
            if (!(view is ICartesianCoordinateSystemView) || !(view is IXyCartesianCoordinateSystemView) || viewType != "CartesianXy")
                return null;
            if (option != null)
            {
                args = option.arguments;
            }
            else
            {
                args = null;
            }
            // A ready typed option is used as is; anything else, including no option at all, is
            // rebuilt from its JSON.
            if (args is GrapeCity.DataVisualization.Options.ICoordinateSystemLayoutOption)
            {
                lineLayoutOption = (GrapeCity.DataVisualization.Options.ICoordinateSystemLayoutOption)args;
            }
            else
            {
                // With no plugin option the JSON is null, so `_CoordinateSystemLayoutOption` gets
                // null.
                System.Text.Json.JsonElement? arguments = args != null ? args.option() : null;
                lineLayoutOption = new Options._CoordinateSystemLayoutOption(arguments, false);
            }
            return new _EChartXyCartesianCoordinateSystemViewLayoutPolicy(lineLayoutOption);
        }    
        
        public string name { get; private set; }            
        public string type { get; private set; }            
        public double priority { get; private set; }
        /// <summary>
        /// Answers only for the two role names listed below; every other name gives null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ICoordinateSystemViewLayoutPolicyBuilder":
                case "IPlugin":
                    return this;
            }
            return null;
        }
    }
}
