/*
 * Provides a legend item sorting plugin for itemized color legends that mimics Excel's legend
 * ordering. The builder hands back the single shared instance, and the sort method first reorders
 * items, then applies the legend option's sort order on top. During reordering, items whose first
 * related plot is a Cartesian stacked or clustered chart of the matching orientation are grouped
 * per plot and reversed in place. All other items keep their relative order. The legend position
 * used in that decision falls back from the legend's own option, to the plot area, to the chart
 * config, and finally to Right.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _ExcelLegendItemSortingPolicyPlugin : ILegendItemSortingPolicy, IQueryInterface, ILegendItemSortingPolicyBuilder, IPlugin {
        /// <summary>
        /// Shared instance; build returns the instance it is called on, so using this one avoids
        /// allocating a plugin per legend.
        /// </summary>
        public static readonly _ExcelLegendItemSortingPolicyPlugin _defaultPlugin = new _ExcelLegendItemSortingPolicyPlugin();

        public _ExcelLegendItemSortingPolicyPlugin() {
            PluginName = "ExcelLegendItemSortingPolicy";
            PluginType = "LegendItemSortingPolicy";
            priority = 10;
        }
        
        /// <summary>
        /// Any option that is not a _LegendOption yields None, which leaves the Excel reordering as
        /// the final order.
        /// </summary>
        private SortOrder? _sortOrderFromOption(IOption option) {
            if(option is _LegendOption) {
                return (option as _LegendOption).sortOrder;
            }
            return SortOrder.None;
        }

        /// <summary>
        /// Returns null for non-itemized or non-color legends, meaning this policy does not apply
        /// to them.
        /// </summary>
        public ILegendItemSortingPolicy build(ILegendDataModel model, IOption option) {
            if(model is IItemizedLegendDataModel && _LegendUtility._isType(model, LegendType.Color)) {
                return this;
            }
            return null;
        }

        /// <summary>
        /// Each group records newItems.Count when its first item appears, then is reinserted
        /// reversed at that position plus the items already inserted. Example: A(P), X, B(P), C(Q),
        /// Y with X and Y unsorted gives groups P@0 [A,B] and Q@1 [C], producing B, A, X, C, Y.
        /// </summary>
        private List<T> _reorderItemizedItemsBasedOnSortingPolicyExcelSortingPolicy<T>(IPlotAreaView plotAreaView, List<T> items) where T : IItemizedLegendItemDataModel {
            List<ItemizedLegendData<T>> tuples = new List<ItemizedLegendData<T>>();
            List<T> newItems = new List<T>();
            int offset = 0;
            for(var i = 0; i < items.Count; i++) {
                var item = items[i];
                if(!this._isExcelAutoSortRequired(plotAreaView, item)) {
                    newItems.push(item);
                    continue;
                }
                bool found = false;
                // Grouping uses only the first related plot definition, compared by reference.
                var plotDefinition = item._relatedPlotDefinition(plotAreaView).get(0);
                foreach(var tuple in tuples) {
                    if(tuple.GetPlotDefinition() == plotDefinition) {
                        tuple.GetItems().push(item);
                        found = true;
                        break;
                    }
                }
                if(!found) {
                    var tupleItems = new List<T>();
                    tupleItems.push(item);
                    tuples.push(new ItemizedLegendData<T>(plotDefinition, newItems.Count, tupleItems));
                }
            }
            // The offset counts every item already spliced in from earlier groups, so later group
            // positions shift by that amount.
            offset = 0;
            foreach(var tuple in tuples) {
                tuple.GetItems().reverse();
                foreach(var item in tuple.GetItems()) {
                    newItems.splice(tuple.GetCount() + offset, 0, item);
                    offset++;
                }
            }
            return newItems;
        }

        /// <summary>
        /// Items with no related plot definition, or a null first one, are never reordered.
        /// </summary>
        private bool _isExcelAutoSortRequired<T>(IPlotAreaView plotAreaView, T item) where T : IItemizedLegendItemDataModel {
            var plotDefinitions = item._relatedPlotDefinition(plotAreaView);
            if(plotDefinitions.Count != 0) {
                var plotDefinition = plotDefinitions.get(0);
                if(plotDefinition != null) {
                    return this._isExcelAutoSortRequired(plotDefinition, this._legendPosition(plotAreaView, item._legend));
                }
            }
            return false;
        }

        private LegendPosition _legendPosition(IPlotAreaView plotAreaView, ILegendDataModel model) {
            var legendPosition = model._option.position;
            if (legendPosition == null) {
                legendPosition = plotAreaView._getDefinition()._plotAreaOption.legend.position;
                if (legendPosition == null) {
                    legendPosition = plotAreaView._getDefinition()._dvConfigOption.legend.position;
                }
            }
            // Right is the default when no level sets a position.
            return _NativeExtension._toNonNullEnum(legendPosition, LegendPosition.Right);
        }
        
        private bool _isExcelAutoSortRequired(IPlotDefinition plotDefinition, LegendPosition legendPosition) {
            if(plotDefinition._plotConfigOption.axisMode != AxisMode.Cartesian) {
                return false;
            }
            bool swapAxes = plotDefinition._plotConfigOption.swapAxes;
            bool isVerticalLegend = legendPosition == LegendPosition.Left || legendPosition == LegendPosition.Right;
            
            // Without a first detail encoding there is no grouping to reverse.
            if(plotDefinition._plotOption.encodings.details.Count == 0 || plotDefinition._plotOption.encodings.details.get(0) == null) {
                return false;
            }

            var group = plotDefinition._plotOption.encodings.details.get(0).group;
            switch(plotDefinition._getType()) {
                case "Bar":
                    // With swapped axes, clustered bars qualify regardless of legend position;
                    // otherwise only stacked bars with a left or right legend qualify.
                    return swapAxes ? group == Group.Cluster : (group == Group.Stack && isVerticalLegend);
                case "Line":
                case "Area":
                    // Line and area charts qualify only when they are unswapped and stacked, and
                    // the legend is vertical.
                    return !swapAxes && group == Group.Stack && isVerticalLegend;
                default: return false;
            }
        }

        /// <summary>
        /// The reordering runs on every call, before and independent of the option's sort order, so
        /// Reversed reverses the Excel-adjusted order.
        /// </summary>
        public List<T> sort<T>(IPlotAreaView plotAreaView, List<T> items, IOption option) where T : IItemizedLegendItemDataModel {
            items = this._reorderItemizedItemsBasedOnSortingPolicyExcelSortingPolicy(plotAreaView, items);
            SortOrder? sortOrder = this._sortOrderFromOption(option);
            if(sortOrder == null) {
                return items;
            }

            switch(sortOrder.Value) {
                case SortOrder.Reversed:
                    items.reverse();
                    break;
                case SortOrder.Ascending:
                    // Ascending and descending compare titles with locale-aware string comparison,
                    // discarding the earlier reordering.
                    items.sort((a, b) => a._title().localeCompare(b._title()));
                    break;
                case SortOrder.Descending:
                    items.sort((a, b) => a._title().localeCompare(b._title()) * -1);
                    break;
                case SortOrder.None:
                default:
                    break;
            }
            
            return items;
        }

        private string _name;
        private string _type;
        private double _priority;

        public string PluginName {
            get { 
                return this._name;
            }
            private set {
                this._name = value;
            }
        }

        public string PluginType {
            get { 
                return this._type;
            }
            private set {
                this._type = value;
            }
        }

        public double priority {
            get { 
                return this._priority;
            }
            private set {
                this._priority = value;
            }
        }

        /// <summary>
        /// Answers only the sorting policy and builder interface names; any other name yields null.
        /// </summary>
        public IQueryInterface queryInterface(string name) {
            switch(name) {
                case "ILegendItemSortingPolicy":
                case "ILegendItemSortingPolicyBuilder":
                    return this;
            }
            return null;
        }
    }
}
