using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.TypeScript;

using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _WaterfallPlotDefinition : _BarCartesianPlotDefinition, IWaterfallPlotDefinition
    {
        public IWaterfallOption _getWaterfallOption()
        {
            // Returns the waterfall setting of the bar config; the plugin builds this definition
            // only when it is non-null.
            return _plotOption.config.bar.waterfall;
        }
    }
}
