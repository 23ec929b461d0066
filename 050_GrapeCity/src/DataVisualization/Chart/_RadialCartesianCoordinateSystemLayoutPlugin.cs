/*
 * Plugin that supplies the layout policy for radial Cartesian views.
 * `_buildCoordinateSystemViewLayoutPolicy` accepts only views that have both Cartesian and radial
 * interfaces and whose definition type is "CartesianRadial" or "CartesianPolygonal". It then reads
 * the radius from the plugin arguments and builds a radial layout policy. `queryInterface` exposes
 * the builder and plugin roles, and `_defaultPlugin` holds one shared instance.
 */
using GcCore = GrapeCity.DataVisualization.Core;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RadialCartesianCoordinateSystemLayoutPlugin : ICoordinateSystemViewLayoutPolicyBuilder, IQueryInterface, IPlugin
    {
        public static readonly _RadialCartesianCoordinateSystemLayoutPlugin _defaultPlugin = new _RadialCartesianCoordinateSystemLayoutPlugin();
        public _RadialCartesianCoordinateSystemLayoutPlugin()
        {
            name = "RadialCartesian";
            type = "CoordinateSystemLayout";
            priority = 10d;
        }

        public ICoordinateSystemViewLayoutPolicy _buildCoordinateSystemViewLayoutPolicy(ICoordinateSystemView view, GrapeCity.DataVisualization.Options.IConfigPluginOption option)
        {
            Options.IOption args;
            string viewType;
            Options.IRadialCartesianCoordinateSystemLayoutPluginArgumentsOption radialArgument;
            viewType = view._getDefinition()._type;
            // The interface check comes first; a view that fails it returns null before its type
            // string is looked at.
            if (!(view is ICartesianCoordinateSystemView) || !(view is IRadialCartesianCoordinateSystemView))
                return null;
            // Polygonal views take the same radial layout path as round ones.
            if (viewType != "CartesianRadial" && viewType != "CartesianPolygonal")
                return null;
            if (option != null)
            {
                args = option.arguments;
            }
            else
            {
                args = null;
            }
            // A typed argument object is used directly; otherwise its JSON is parsed into a new
            // arguments option.
            if (args is GrapeCity.DataVisualization.Options.IRadialCartesianCoordinateSystemLayoutPluginArgumentsOption)
            {
                radialArgument = (GrapeCity.DataVisualization.Options.IRadialCartesianCoordinateSystemLayoutPluginArgumentsOption)args;
            }
            else
            {
                // A missing option gives null JSON, and the new arguments option is built from
                // that.
                System.Text.Json.JsonElement? arguments = args != null ? args.option() : null;
                radialArgument = new Options._RadialCartesianCoordinateSystemLayoutPluginArgumentsOption(arguments, false);
            }

            // Only the radius from the arguments reaches the policy; any other argument values are
            // not passed on.
            return new _EChartRadialCartesianCoordinateSystemViewLayoutPolicy(radialArgument.radius);
        }

        public string name { get; private set; }
        public string type { get; private set; }
        public double priority { get; private set; }

        /// <summary>
        /// Returns this for the builder or plugin role name; any other name gives null.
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
