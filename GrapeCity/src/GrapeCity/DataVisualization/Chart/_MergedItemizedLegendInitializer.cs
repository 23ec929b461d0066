/*
 * Base for merged legend initializers whose legends hold itemized point items. It adds a step that
 * reorders the merged legend's items with a sorting policy built from the plot area's plugins and
 * the first definition's plugin collection.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _MergedItemizedLegendInitializer<T, U,R> : _MergedLegendInitializer<T, U>
        where T : _MergedItemizedLegendDataModel<R>
        where U : ILegendDefinition
        where R : _ItemizedPointLegendItemDataModel
    {
		public _MergedItemizedLegendInitializer(IPlotAreaView plotAreaView, T mergedLegend, List<U> definitions) : base(plotAreaView, mergedLegend, definitions)
        {
        }

        protected void _sortItemsBySorter(IPlotAreaView plotAreaView)
        {
            var plugins = plotAreaView._getDefinition()._plotAreaOption.plugins;
            var definition = _definitions.get(0);
            var pluginCollection = definition._plotDefinition._pluginCollection;
            var sorter = _BuildInLegendItemSortingPolicyBuilderCollection._defaultBuildInLegendItemSortingPolicyBuilders().itemziedLegednSorter(_mergedLegend, _mergedLegend._option, plugins, pluginCollection);
            // When no sorter is built, the items keep their current order, and otherwise the list
            // is replaced by the sorter's result.
            if (sorter == null) return;
            _mergedLegend.__items = sorter.sort(plotAreaView, _mergedLegend.__items, _mergedLegend._option);
        }
    }
}
