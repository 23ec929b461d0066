/*
 * Gives itemized legend initializers a shared step that reorders a legend's items with a sorting
 * policy. The policy is picked from the built-in builders using the legend, its option, and the
 * plot's plugin settings and plugin collection.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _ItemizedLegendInitializer<T, U>
    : _LegendInitializer<T, U>
    where T : _ItemizedLegendDataModel
    where U : ILegendDefinition
    {
        public _ItemizedLegendInitializer(
            IPlotAreaView plotAreaView,
            T legend,
            U definition) 
            : base(plotAreaView, legend, definition)
        {

        }

        protected void _sortItemsBySorter(IPlotAreaView plotAreaView)
        {
            ILegendItemSortingPolicy legendItemSorter = null;

            var configPluginOptions = plotAreaView._getDefinition()._plotAreaOption.plugins;
            var plotDefinition = this._definition;
            var pluginCollection = plotDefinition._plotDefinition._pluginCollection;
            legendItemSorter = _BuildInLegendItemSortingPolicyBuilderCollection._defaultBuildInLegendItemSortingPolicyBuilders().itemziedLegednSorter(this._legend, this._legend._option, configPluginOptions, pluginCollection);
            // When no policy is built, the items keep their current order. Otherwise the legend's
            // list is replaced by the list the policy returns.
            if (legendItemSorter != null)
            {
                this._legend.__items = legendItemSorter.sort(plotAreaView, this._legend.__items, this._legend._option);
            }

        }
    }
}
