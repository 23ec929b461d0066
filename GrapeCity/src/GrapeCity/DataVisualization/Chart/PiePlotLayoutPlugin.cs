/*
 * Supplies the plot layout for pie charts, which reuse the cartesian bar layout. buildPlotLayout
 * runs a chain of guards and returns null as soon as any fails: options must be present, one must
 * name this plugin, and the view must be a bar view in pie mode. A shared default instance is
 * created once by the static constructor, and queryInterface exposes the builder and plugin roles.
 */
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using System;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
    public class PiePlotLayoutPlugin : ICartesianPlotLayoutBuilder, IQueryInterface, IPlugin
    {
        private string pluginName;

        private string pluginType;
        private double pluginPriority;
        public static readonly PiePlotLayoutPlugin defaultPlugin;
        public ICartesianPlotLayout buildPlotLayout(ICartesianPlotView plotView, List<IConfigPluginOption> pluginOptions)
        {
            if (pluginOptions == null)
            {
                return null;
            }
            if (pluginOptions.Count <= 0)
            {
                return null;
            }
            // Both type and name must match, for example type "PlotLayout" with name "Pie"; an
            // option matching only the name is ignored.
            if (ArrayExtension.filter<IConfigPluginOption>(pluginOptions, (Func<IConfigPluginOption, bool>)(option => option.type == PluginType && option.name == PluginName)).Count <= 0)
            {
                return null;
            }
            // Views that are not bar views, and bar views that are not pies, both yield null.
            IBarCartesianPlotView barPlotView = plotView as IBarCartesianPlotView;
            if (barPlotView == null)
            {
                return null;
            }
            if (!barPlotView._isPie())
            {
                return null;
            }
            // Each successful call returns a new layout object.
            return new CartesianBarPlotLayout();
        }

        public string PluginName
        {
            get => pluginName;
            private set => pluginName = value;
        }

        public string PluginType
        {
            get => pluginType;
            private set => pluginType = value;
        }

        public double priority
        {
            get => pluginPriority;
            private set => pluginPriority = value;
        }

        /// <summary>
        /// Only these two exact names return this instance; any other name, including a differently
        /// cased one, returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "ICartesianPlotLayoutBuilder")
            {
                return this;
            }
            if (name == "IPlugin")
            {
                return this;
            }
            return null;
        }

        static PiePlotLayoutPlugin() => PiePlotLayoutPlugin.defaultPlugin = new PiePlotLayoutPlugin();

        /// <summary>
        /// The setters are private, so these values stay fixed after construction.
        /// </summary>
        public PiePlotLayoutPlugin()
        {
            this.PluginName = "Pie";
            this.PluginType = "PlotLayout";
            this.priority = 10d;
        }
    }
}
