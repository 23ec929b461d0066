using GrapeCity.DataVisualization.TypeScript;

using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _WaterfallPlotDefinition : _BarCartesianPlotDefinition, IWaterfallPlotDefinition
    {
        /// <summary>
        /// A null view builder takes the waterfall one, so the plot is drawn as a waterfall view.
        /// </summary>
        public _WaterfallPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, IPlotOption option, IPlotViewBuilder plotViewBuilder = null, IPlotDataBuilder plotDataBuilder = null)
            : base(layoutDefinition, schema, option, plotViewBuilder ?? new PlotViewFactory(), plotDataBuilder)
        {
        }

        public IWaterfallOption _getWaterfallOption()
        {
            // Returns the waterfall setting of the bar config; the plugin builds this definition
            // only when it is non-null.
            return _plotOption.config.bar.waterfall;
        }
    }
}
