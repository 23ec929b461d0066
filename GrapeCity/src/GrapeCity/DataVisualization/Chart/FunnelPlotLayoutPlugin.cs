/*
 * Supplies a reversed stacked bar layout to the chart's plot-layout plugin mechanism. It does so
 * only when the plugin options contain an entry whose type and name match this plugin's own. The
 * plot view must also be a bar view that is both funnel and stacked; in every other case it
 * returns null. queryInterface exposes the instance under the builder and plugin interface names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class FunnelPlotLayoutPlugin : ICartesianPlotLayoutBuilder, IPlugin
    {
        /// <summary>
        /// Shared instance; its name, type and priority are fixed by the constructor.
        /// </summary>
        public static readonly FunnelPlotLayoutPlugin defaultPlugin = new FunnelPlotLayoutPlugin();

        public FunnelPlotLayoutPlugin()
        {
            PluginName = "FunnelReverse";
            PluginType = "PlotLayout";
            priority = 10;
        }

        public ICartesianPlotLayout buildPlotLayout(ICartesianPlotView plotView, List<IConfigPluginOption> pluginOptions)
        {
            // A null or empty option list means no plugin was configured, so no layout is built.
            if (pluginOptions == null)
            {
                return null;
            }
            if (pluginOptions.Count <= 0)
            {
                return null;
            }
            // Any single option with type "PlotLayout" and name "FunnelReverse" enables the
            // plugin; duplicates change nothing.
            var list = pluginOptions.filter((option) =>
            {
                return option.type == this.PluginType && option.name == this.PluginName;
            });
            if (list.Count == 0 || !(plotView is IBarCartesianPlotView))
            {
                return null;
            }
            IBarCartesianPlotView barCartesianPlotView = plotView as IBarCartesianPlotView;
            // Both flags are required, so a funnel that is not stacked, or a stacked bar that is
            // not a funnel, gets null.
            if (barCartesianPlotView._isFunnel() && barCartesianPlotView._isStack())
            {
                return new StackReversedBarPlotLayout();
            }
            return null;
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
