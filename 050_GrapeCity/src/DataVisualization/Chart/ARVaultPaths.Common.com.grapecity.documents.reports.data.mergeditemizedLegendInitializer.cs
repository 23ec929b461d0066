/*
 * Shared base for merged legends whose items are itemized point entries, adding a sort step driven
 * by a plugin-chosen sorting policy; the custom legend initializer calls it during apply. The data
 * model class merges two legend data models into one itemized custom legend.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _MergedItemizedLegendInitializer<T, U, R>: _MergedLegendInitializer < T, U > where T: _MergedItemizedLegendDataModel<R> where U: ILegendDefinition where R: _ItemizedPointLegendItemDataModel {
        public
        _MergedItemizedLegendInitializer(IPlotAreaView plotAreaView, T mergedLegend, List <U> definitions): base(plotAreaView, mergedLegend, definitions)
        {
        }
        protected void
        _sortItemsBySorter(IPlotAreaView plotAreaView)
        {
            var plugins = plotAreaView._getDefinition()._plotAreaOption.plugins;
            var def = ArrayExtension.get(this._definitions, 0);
            var pluginCollection = def._plotDefinition._pluginCollection;
            // The sorter is built from the plot area's plugin options and the first definition's
            // plugin collection; when none is returned, the items keep their current order.
            var sorter = _BuildInLegendItemSortingPolicyBuilderCollection._defaultBuildInLegendItemSortingPolicyBuilders().itemziedLegednSorter(this._mergedLegend, this._mergedLegend._option, plugins, pluginCollection);
            if (sorter != null) {
                this._mergedLegend.__items = sorter.sort<R>(plotAreaView, this._mergedLegend.__items, this._mergedLegend._option);
            }
        }
    }

    public class _MergedCustomLegendDataModel : _MergedItemizedLegendDataModel<_CustomItemizedValuePointLegendItem> {
        public
        _MergedCustomLegendDataModel(ILegendDataModel first, ILegendDataModel second): base(first, second)
        {
        }
    }
}
