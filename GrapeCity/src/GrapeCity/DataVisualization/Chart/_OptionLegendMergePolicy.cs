/*
 * Merges groups of legends that chart options name together, one merge option after another. Each
 * pass builds on the list the previous pass produced. In each pass, the first legend found in a
 * group marks where the merged result goes. The group's linear-scale legends are merged through
 * the base class's linear merge. Its other legends go through three base-class merges and are
 * wrapped in one combined legend.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{

    public class _OptionLegendMergePolicy : _BaseLegendMergePolicy, IPlugin, IQueryInterface
    {
        public _OptionLegendMergePolicy()
        {
            PluginName = "OptionLegendMergePolicy";
            PluginType = "LegendMergePolicy";
            priority = 1;
        }
        /// <summary>
        /// Needs no setup from the legends, so the same instance serves as the policy.
        /// </summary>
        public override ILegendMergePolicy _buildLegendMergePolicy(List<ILegendDataModel> legends)
        {
            return this;
        }
        public override System.Collections.Generic.List<ILegendDataModel> _merge(System.Collections.Generic.List<ILegendDataModel> legends, _LegendOptionPickPolicy optionDispatcher)
        {
            // Works on a copy so the caller's list is not changed, even when there are no merge
            // options.
            var result = ArrayExtension.slice(legends);
            foreach (var option in optionDispatcher.mergeOptions)
            {
                result = _mergeLegend(result, option);
            }
            return result;
        }

        System.Collections.Generic.List<ILegendDataModel> _mergeLegend(System.Collections.Generic.List<ILegendDataModel> legends, ILegendOption option)
        {
            ILegendDataModel anchor = null;
            var result = ArrayExtension.slice(legends);
            var linearLegends = new System.Collections.Generic.List<ILegendDataModel>();
            var otherLegends = new System.Collections.Generic.List<ILegendDataModel>();
            foreach (var typeOption in option.merge)
            {
                // Finds only the first matching single legend for each entry, so one entry pulls
                // in at most one legend.
                var index = _NativeExtension._findIndex(result, legend => legend is ISingleLegendDataModel && legend._getDefinition()._plotDefinition._plotOption.name == typeOption.plotName && typeOption.type != null && _LegendUtility._isType(legend, typeOption.type.Value));
                if (index == -1)
                {
                    continue;
                }
                var found = ArrayExtension.get(result, index);
                // Empty color legends match but are skipped: they neither become the anchor nor
                // join a merge group, and stay in the list. The anchor found again is skipped too.
                if (found is _EmptyColorLegendDataModel || found == anchor)
                {
                    continue;
                }
                if (anchor == null)
                {
                    anchor = found;
                }
                else
                {
                    // Only the anchor stays in the list, to keep its position; every later member
                    // is removed at once.
                    ArrayExtension.splice(result, index, 1, System.Array.Empty<ILegendDataModel>());
                }
                if (found is ILinearLegendDataModel || found is ILinearSizeLegendDataModel || found is ILinearLightnessLegendDataModel)
                {
                    ArrayExtension.push(linearLegends, new ILegendDataModel[] { found });
                }
                else
                {
                    ArrayExtension.push(otherLegends, new ILegendDataModel[] { found });
                }
            }
            if (anchor == null)
            {
                return result;
            }
            // Looked up again because members removed earlier may have sat before the anchor and
            // shifted it. Example: [X, A, B, C] with anchor A, where B and C are removed, leaves A
            // at index 1 before the anchor itself is removed.
            var anchorIndex = ArrayExtension.indexOf(result, anchor);
            var mergedLinear = _mergeLinearLegend(linearLegends);
            var mergedOther = _mergeSingleLegend(otherLegends);
            ArrayExtension.splice(result, anchorIndex, 1, System.Array.Empty<ILegendDataModel>());
            // Each insert goes in at the same index, so the group inserted second ends up first.
            // The group matching the anchor's kind leads: [X, A, C, B] with B linear becomes [X,
            // Combined(A, C), merged B].
            if (anchor is ILinearLegendDataModel)
            {
                if (mergedOther.Count > 0)
                {
                    ArrayExtension.splice(result, anchorIndex, 0, new ILegendDataModel[] { new _CombinedLegendDataModel(mergedOther) });
                }
                if (mergedLinear.Count > 0)
                {
                    ArrayExtension.splice(result, anchorIndex, 0, ArrayExtension.toArray(mergedLinear));
                }
            }
            else
            {
                if (mergedLinear.Count > 0)
                {
                    ArrayExtension.splice(result, anchorIndex, 0, ArrayExtension.toArray(mergedLinear));
                }
                if (mergedOther.Count > 0)
                {
                    ArrayExtension.splice(result, anchorIndex, 0, new ILegendDataModel[] { new _CombinedLegendDataModel(mergedOther) });
                }
            }
            return result;
        }

        List<ILegendDataModel> _mergeSingleLegend(List<ILegendDataModel> legends)
        {
            // These three merges run in this order, each on the previous one's output.
            var result = ArrayExtension.slice(legends);
            result = _mergeColorShapeLegend(result);
            result = _mergeValuesNameLegend(result);
            result = _mergeSameTypeLegend(result);
            return result;
        }

        /// <summary>
        /// Shared instance for callers that do not need their own policy.
        /// </summary>
        public static readonly _OptionLegendMergePolicy _defaultPlugin = new _OptionLegendMergePolicy();

        private string _pluginName;
        public string PluginName { get => _pluginName; private set => _pluginName = value; }
        private string _pluginType;
        public string PluginType { get => _pluginType; private set => _pluginType = value; }
        /// <summary>
        /// Set to 1 by the constructor and not changed afterwards, since the setter is private.
        /// </summary>
        private double _priority;
        public double priority
        {
            get => _priority;
            private set => _priority = value;
        }
    }
}
