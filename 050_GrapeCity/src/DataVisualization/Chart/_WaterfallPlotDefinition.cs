/*
 * Exposes a bar plot's waterfall settings by reading them from the bar section of the plot option
 * config that the definition holds.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /**
     * @internal
     */
    public partial class _WaterfallPlotDefinition : _BarCartesianPlotDefinition, IWaterfallPlotDefinition
    {
        /**
         * @internal
         */
        public IWaterfallOption _getWaterfallOption()
        {
            return this._plotOption.config.bar.waterfall;
        }
    }
}
