/*
 * Reorders the entries of an itemized color legend. The class is both the builder and the sorting
 * policy it builds: build returns the same instance only for itemized color legends, and
 * queryInterface returns it under both interface names. sort first rearranges items that belong to
 * certain stacked or clustered plots. It groups them by their first related plot definition,
 * reverses each group, and reinserts the group where its first member stood among the other items.
 * It then applies the legend option's sort order to that arrangement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Core;
using GrapeCity.DataVisualization.Core.Findable;
using GrapeCity.DataVisualization.Core.Data;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// <para>[Design Mode Models] Plugin that sorts legend items the way Excel does.</para>
    /// <para>[跳板模型] 按照 Excel 方式排序图例项目的插件。</para>
    /// </summary>
    public class _ExcelLegendItemSortingPolicyPlugin : ILegendItemSortingPolicy, IQueryInterface, ILegendItemSortingPolicyBuilder, IPlugin
    {
        /// <summary>
        /// <para>[Design Mode Models] Default legend item sorting strategy.</para>
        /// <para>[跳板模型] 默认的图例项目排序策略。</para>
        /// </summary>
        public static readonly _ExcelLegendItemSortingPolicyPlugin _defaultPlugin = new _ExcelLegendItemSortingPolicyPlugin();
        /// <summary>
        /// <para>[Design Mode Models] Excel legend item sorting strategy builder.</para>
        /// <para>[跳板模型] Excel图例项目排序策略构建器。</para>
        /// </summary>
        public _ExcelLegendItemSortingPolicyPlugin()
        {
            this.name = "ExcelLegendItemSortingPolicy";
            this.type = "LegendItemSortingPolicy";
            this.priority = 10;
        }
        /// <summary>
        /// Only a _LegendOption carries a sort order, and any other option yields None. A
        /// _LegendOption whose sortOrder is unset yields null, which matches no case in sort, so
        /// the items are left as they are.
        /// </summary>
        private SortOrder? _getSortOrder(IOption option)
        {
            switch (option)
            {
                case _LegendOption _: return (option as _LegendOption).sortOrder;
                default: return SortOrder.None;
            }
        }
        /// <summary>
        /// <para>[Design Mode Models] Returns the legend item sort strategy.</para>
        /// <para>[跳板模型] 返回图例项目排序策略。</para>
        /// </summary>
        public ILegendItemSortingPolicy build(ILegendDataModel model, IOption option)
        {
            // Both checks must hold: the model must be itemized, and _LegendUtility must report it
            // as a Color legend. Otherwise null is returned, meaning this policy does not apply to
            // the model.
            if (model is IItemizedLegendDataModel && _LegendUtility._isType(model, LegendType.Color))
            {
                return this;
            }

            return null;
        }
        /// <summary>
        /// Keeps non-categorical items in their relative order and reinserts each plot's
        /// categorical items, reversed, where that plot's first item appeared. Example: for [A,
        /// B(P), C, D(P)] with P qualifying, last becomes [A, C] and group P gets index 1 and items
        /// [B, D]. Reversed to [D, B], D is spliced in at 1 and B at 2, giving [A, D, B, C].
        /// </summary>
        internal List<T> _sortCategoricalLegends<T>(IPlotAreaView plotAreaView, List<T> items) where T : IItemizedLegendItemDataModel
        {
            var groupByPlots = new List<_PlotLegendGroup<T>>();
            var last = new List<T>();
            for (var idx = 0; idx < items.Count; idx++)
            {
                var legend = ArrayExtension.@get<T>(items, idx);
                if (!this._isCategoricalLegend(plotAreaView, legend))
                {
                    ArrayExtension.push<T>(last, new T[] { legend });
                    continue;
                }

                var groupPlotAdded = false;
                // _isCategoricalLegend has already confirmed that this list is non-empty and its
                // first entry is non-null. Groups are matched by reference equality on that first
                // definition.
                var plotDefinition = ArrayExtension.@get<IPlotDefinition>(legend._relatedPlotDefinition(plotAreaView), 0);
                foreach (var g in groupByPlots)
                {
                    if (g.plotDefinition == plotDefinition)
                    {
                        ArrayExtension.push<T>(g.items, new T[] { legend });
                        groupPlotAdded = true;
                        break;
                    }
                }
                if (!groupPlotAdded)
                {
                    var tmpGroup = new List<T>();
                    ArrayExtension.push<T>(tmpGroup, new T[] { legend });
                    // index records how many non-categorical items came before this group's first
                    // member, which fixes where the group will be reinserted.
                    ArrayExtension.push<_PlotLegendGroup<T>>(groupByPlots, new _PlotLegendGroup<T>[] { new _PlotLegendGroup<T>(plotDefinition, last.Count, tmpGroup) });
                }
            }
            // i counts the items already spliced in, so each later insertion point is shifted past
            // earlier groups. Groups sharing the same index therefore end up in the order they
            // were created.
            var i = 0;
            foreach (var g in groupByPlots)
            {
                // The group's own list is reversed in place before insertion, so its items appear
                // in the opposite order to the input.
                ArrayExtension.reverse<T>(g.items);
                foreach (var x in g.items)
                {
                    ArrayExtension.splice<T>(last, g.index + i, 0, new T[] { x });
                    i++;
                }
            }

            return last;
        }
        private bool _isCategoricalLegend<T>(IPlotAreaView plotAreaView, T legend) where T : IItemizedLegendItemDataModel
        {
            var definitions = legend._relatedPlotDefinition(plotAreaView);
            if (definitions.Count == 0)
                return false;
            var definition = ArrayExtension.@get<IPlotDefinition>(definitions, 0);
            if (definition == null)
                return false;
            // An item counts as categorical only when its first related plot definition passes
            // _needToSort for the legend's effective position.
            return this._needToSort(definition, this._legendPosition(plotAreaView, legend._legend));
        }
        private LegendPosition _legendPosition(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            // The position falls back from the legend's own option to the plot area's legend
            // option, and then to the config-level legend option. If all three are null, Right is
            // used.
            var position = legend._option.position ?? plotAreaView._getDefinition()._plotAreaOption.legend.position ?? plotAreaView._getDefinition()._dvConfigOption.legend.position;
            return _NativeExtension._toNonNullEnum<LegendPosition>(position, LegendPosition.Right);
        }
        private bool _needToSort(IPlotDefinition definition, LegendPosition position)
        {
            var type = definition._getType();
            var axisMode = definition._plotConfigOption.axisMode;
            var swapAxes = definition._plotConfigOption.swapAxes;
            var details = definition._plotOption.encodings.details;
            // Only the first detail encoding's group is considered. If there are no details or the
            // first entry is null, group is null, which equals neither Cluster nor Stack, so no
            // reordering follows.
            Nullable<Group> group = details.Count == 0 || ArrayExtension.@get<IDetailEncodingOption>(details, 0) == null
                ? new Nullable<Group>()
                : new Nullable<Group>(ArrayExtension.@get<IDetailEncodingOption>(details, 0).group);
            // Any non-default axis mode disables the reordering for every plot type.
            if (axisMode != AxisMode.Default)
                return false;
            // Auto is treated the same as Right.
            var onRight = position == LegendPosition.Auto || position == LegendPosition.Right;
            switch (type)
            {
                case "Bar":
                    {
                        // With swapped axes, a Bar plot is reordered when clustered, whatever the
                        // legend position. Unswapped, it needs stacking and a right or auto
                        // legend.
                        if (swapAxes)
                            return group == Group.Cluster;
                        return group == Group.Stack && onRight;
                    }
                case "Line":
                case "Area":
                    // Line and Area plots need unswapped axes, stacking and a right or auto
                    // legend. Every other plot type returns false.
                    return !swapAxes && group == Group.Stack && onRight;
                default: return false;
            }
        }
        /// <summary>
        /// <para>[Design Mode Models] Returns the sorted legend item.</para>
        /// <para>[跳板模型] 返回已分类的图例项目。</para>
        /// </summary>
        public List<T> sort<T>(IPlotAreaView plotAreaView, List<T> items, IOption option) where T : IItemizedLegendItemDataModel
        {
            // The categorical reordering runs first. Reversed then flips that arranged list,
            // whereas Ascending and Descending reorder the whole list by title using
            // localeCompare.
            items = this._sortCategoricalLegends(plotAreaView, items);
            var sortOrder = this._getSortOrder(option);
            switch (sortOrder)
            {
                case SortOrder.Reversed: ArrayExtension.reverse<T>(items); break;
                case SortOrder.Ascending: ArrayExtension.sort<T>(items, (a, b) => StringExtension.localeCompare(a._title(), b._title())); break;
                case SortOrder.Descending: ArrayExtension.sort<T>(items, (a, b) => StringExtension.localeCompare(a._title(), b._title()) * -1); break;
            }
            return items;
        }
        /// <summary>
        /// <para>[Design Mode Models] Name of the plugin.</para>
        /// <para>[跳板模型] 插件的名称。</para>
        /// </summary>
        /// <returns>[Design Mode Models] Name of the plugin. / [跳板模型] 插件的名称。</returns>
        public string name { get; private set; }
        /// <summary>
        /// <para>[Design Mode Models] Type of the plugin.</para>
        /// <para>[跳板模型] 插件的类型。</para>
        /// </summary>
        /// <returns>[Design Mode Models] Type of the plugin. / [跳板模型] 插件的类型。</returns>
        public string type { get; private set; }
        /// <summary>
        /// <para>[Design Mode Models] Priority of the plugin to load and activate in runtime.</para>
        /// <para>[跳板模型] 在运行时加载和激活的插件的优先级。</para>
        /// </summary>
        /// <returns>[Design Mode Models] Priority of the plugin to load and activate in runtime. / [跳板模型] 在运行时加载和激活的插件的优先级。</returns>
        public double priority { get; private set; }
        /// <summary>
        /// Returns this instance for either of the two interface names handled here. Any other
        /// name, including one differing only in case, yields null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "ILegendItemSortingPolicy")
                return this;
            if (name == "ILegendItemSortingPolicyBuilder")
                return this;
            return null;
        }
        /// <summary>
        /// Holds one plot definition's categorical legend items together with the insertion index
        /// computed in _sortCategoricalLegends.
        /// </summary>
        private sealed class _PlotLegendGroup<T>
        {
            public _PlotLegendGroup(IPlotDefinition plotDefinition, int index, List<T> items)
            {
                this.plotDefinition = plotDefinition;
                this.index = index;
                this.items = items;
            }
            public IPlotDefinition plotDefinition { get; }
            public int index { get; }
            public List<T> items { get; }
        }
    }
}
