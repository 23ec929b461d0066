/*
 * Plugin that builds the sunburst plot view layout and identifies itself by name, type and
 * priority. A shared default instance is created once. Its build method reads plugin options to
 * get a radius for a new layout. Its queryInterface method hands the instance back for the builder
 * and plugin interface names.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    public class _SunburstPlotViewLayoutPlugin : ISunburstPlotViewLayoutBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Created once in the static constructor, so every caller shares the same instance.
        /// </summary>
        public static readonly _SunburstPlotViewLayoutPlugin _defaultPlugin;

        static _SunburstPlotViewLayoutPlugin()
        {
            _defaultPlugin = new _SunburstPlotViewLayoutPlugin();
        }

        public _SunburstPlotViewLayoutPlugin()
        {
            name = "SunburstPlotViewLayout";
            type = "SunburstPlotViewLayout";
            priority = 10;
        }

        public string name { get; private set; }

        public string type { get; private set; }

        public double priority { get; private set; }

        public ISunburstPlotViewLayout _buildPlotViewLayout(ISunburstPlotView plotView, IConfigPluginOption option)
        {
            // Without a plot view nothing is built, and null is returned.
            if (plotView == null)
            {
                return null;
            }
            IOption arguments = option != null ? option.arguments : null;
            ISunburstPlotViewLayoutPluginArgumentsOption layoutArguments;
            // Arguments that already have the sunburst layout type are used as they are. Any other
            // value, including null, is wrapped into a new arguments option, and only its radius
            // is passed to the layout.
            if (arguments is ISunburstPlotViewLayoutPluginArgumentsOption)
            {
                layoutArguments = (ISunburstPlotViewLayoutPluginArgumentsOption)arguments;
            }
            else
            {
                layoutArguments = new _SunburstPlotViewLayoutPluginArgumentsOption(arguments != null ? arguments.option() : null, false);
            }
            return new _SunburstPlotViewLayout(layoutArguments.radius);
        }

        /// <summary>
        /// Returns this object for the two supported interface names and null for any other name,
        /// matched exactly.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "ISunburstPlotViewLayoutBuilder")
            {
                return this;
            }
            if (name == "IPlugin")
            {
                return this;
            }
            return null;
        }
    }
}
