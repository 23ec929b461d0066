/*
 * Adds item sorting for itemized legends. A policy is chosen from the plot area's plugins and the
 * plot definition's plugin collection, and it replaces the legend's item list with its sorted
 * result.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _ItemizedLegendInitializer<T, U> : _LegendInitializer<T, U> where T : _ItemizedLegendDataModel where U : ILegendDefinition
    {
        public _ItemizedLegendInitializer(IPlotAreaView plotAreaView, T legend, U definition) : base(plotAreaView, legend, definition) { }

        protected void _sortItemsBySorter(IPlotAreaView plotAreaView)
        {
            var plugins = plotAreaView._getDefinition()._plotAreaOption.plugins;
            var def = _definition;
            var provider = def._plotDefinition._pluginCollection;
            var policy = _BuildInLegendItemSortingPolicyBuilderCollection._defaultBuildInLegendItemSortingPolicyBuilders().itemziedLegednSorter(_legend, _legend._option, plugins, provider);
            // When no policy is returned, the current item order is kept.
            if (policy != null)
            {
                _legend.__items = policy.sort(plotAreaView, _legend.__items, _legend._option);
            }
        }
    }
}
