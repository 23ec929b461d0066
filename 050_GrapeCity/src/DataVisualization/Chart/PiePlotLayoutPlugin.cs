/*
 * Supplies a pie layout for a cartesian plot view, identified as the "Pie" plugin of type
 * "PlotLayout". The layout is built only when the config options name this plugin and the view is
 * a bar view that reports itself as pie. queryInterface exposes the plugin under two interface
 * names.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class PiePlotLayoutPlugin : ICartesianPlotLayoutBuilder, IQueryInterface, IPlugin
    {
        public static readonly PiePlotLayoutPlugin defaultPlugin = new PiePlotLayoutPlugin();

        public PiePlotLayoutPlugin()
        {
            this.name = "Pie";
            this.type = "PlotLayout";
            this.priority = 10;
        }

        public ICartesianPlotLayout buildPlotLayout(
            ICartesianPlotView plotView,
            List<IConfigPluginOption> pluginOptions)
        {
            // The null and empty checks come first so filter never runs on a null list. A null
            // result means this builder declines the view.
            return pluginOptions != null
                && pluginOptions.Count > 0
                && ArrayExtension.filter<IConfigPluginOption>(pluginOptions, this.isOwnOption).Count > 0
                && plotView is IBarCartesianPlotView barCartesianPlotView && barCartesianPlotView._isPie() ? (ICartesianPlotLayout)new PiePlotLayout() : (ICartesianPlotLayout)null;
        }

        public string name { get; private set; }

        public string type { get; private set; }

        public double priority { get; private set; }

        public IQueryInterface queryInterface(string name)
        {
            return name == "IPlugin" || name == "ICartesianPlotLayoutBuilder" ? (IQueryInterface)this : (IQueryInterface)null;
        }

        private bool isOwnOption(IConfigPluginOption option)
        {
            // Type and name must both match, so an option named "Pie" with another type is
            // ignored.
            return option.type == this.type && option.name == this.name;
        }
    }
}
