/*
 * Plugin that builds the layout for a sunburst plot view and answers to "IPlugin" and
 * "ISunburstPlotViewLayoutBuilder" through queryInterface. _buildPlotViewLayout takes the option's
 * arguments as they are when they already have the typed form. Otherwise it reads them from their
 * JSON and passes only the radius on to the new layout. A single shared instance is created by the
 * static constructor.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SunburstPlotViewLayoutPlugin : ISunburstPlotViewLayoutBuilder, IQueryInterface, IPlugin
    {
        public static readonly _SunburstPlotViewLayoutPlugin _defaultPlugin;

        private string pluginName;
        private string pluginType;
        private double pluginPriority;

        public _SunburstPlotViewLayoutPlugin()
        {
            this.PluginName = "SunburstPlotViewLayout";
            this.PluginType = "SunburstPlotViewLayout";
            // These are the fixed name, type and priority 10 that the plugin reports through its
            // properties.
            this.priority = 10;
        }

        public ISunburstPlotViewLayout _buildPlotViewLayout(ISunburstPlotView plotView, IConfigPluginOption option)
        {
            if (plotView == null)
            {
                // Without a plot view, no layout is built.
                return null;
            }
            IOption arguments = option != null ? option.arguments : null;
            ISunburstPlotViewLayoutPluginArgumentsOption layoutArguments;
            if (arguments is ISunburstPlotViewLayoutPluginArgumentsOption)
            {
                layoutArguments = (ISunburstPlotViewLayoutPluginArgumentsOption)arguments;
            }
            else
            {
                // With no arguments the JSON stays null, and the arguments object is built from
                // that null value.
                System.Text.Json.JsonElement? json = default;
                if (arguments != null)
                {
                    json = arguments.option();
                }
                layoutArguments = new _SunburstPlotViewLayoutPluginArgumentsOption(json, false);
            }
            return new _SunburstPlotViewLayout(layoutArguments.radius);
        }

        public string PluginName { get { return this.pluginName; } private set { this.pluginName = value; } }
        public string PluginType { get { return this.pluginType; } private set { this.pluginType = value; } }
        public double priority { get { return this.pluginPriority; } private set { this.pluginPriority = value; } }
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "ISunburstPlotViewLayoutBuilder":
                    return this;
            }
            // Any other interface name yields null.
            return null;
        }

        static _SunburstPlotViewLayoutPlugin()
        {
            _defaultPlugin = new _SunburstPlotViewLayoutPlugin();
        }
    }

}
