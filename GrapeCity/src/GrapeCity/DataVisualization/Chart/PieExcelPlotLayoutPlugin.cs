/*
 * Enables an absolute-value stacking layout for bar views drawn as pies. The plugin options must
 * contain an entry with type "PlotLayout" and name "ExcelPie". Otherwise, or when the view is not
 * a pie bar view, it returns null. queryInterface answers with this instance for the builder and
 * plugin interface names and null for any other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class PieExcelPlotLayoutPlugin : ICartesianPlotLayoutBuilder, IPlugin
    {
        public static readonly PieExcelPlotLayoutPlugin defaultPlugin = new PieExcelPlotLayoutPlugin();

        public PieExcelPlotLayoutPlugin()
        {
            PluginName = "ExcelPie";
            PluginType = "PlotLayout";
            priority = 10;
        }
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
            // Matching is by exact type and name strings, so an option named differently is
            // ignored.
            var list = pluginOptions.filter((option) =>
                {
                    return option.type == this.PluginType && option.name == this.PluginName;
                });
            if (list.Count == 0)
            {
                return null;
            }
            // The type check comes first so that the cast and the _isPie call only run on bar
            // views.
            if (!(plotView is IBarCartesianPlotView) || !(plotView as IBarCartesianPlotView)._isPie())
            {
                return null;
            }
            // Each call builds a new layout instance rather than sharing one.
            return new _ExcelAbsoluteValuesPlotLayout();
        }

        #region IConfigPlugin
        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        public double priority { get; private set; }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "ICartesianPlotLayoutBuilder" || name == nameof(IPlugin))
            {
                return this;
            }

            return null;
        }
        #endregion
    }
}
