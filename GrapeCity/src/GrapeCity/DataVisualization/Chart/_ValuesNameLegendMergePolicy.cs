/*
 * Merges chart legends as a legend-merge plugin: when a legend list holds any
 * _ValuesNameDataPointItemizedLegendDataModel items, it pulls them out, passes them to
 * _mergeValuesNameLegend and inserts the result where the first of them stood. Other legends keep
 * their relative order.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ValuesNameLegendMergePolicy : _BaseLegendMergePolicy, IPlugin, IQueryInterface
    {
        /// <summary>
        /// Shared instance, built with the plugin name, type and priority set in the constructor.
        /// </summary>
        public static readonly _ValuesNameLegendMergePolicy _defaultPlugin = new _ValuesNameLegendMergePolicy();

        public _ValuesNameLegendMergePolicy()
        {
            this.PluginName = "ValuesNameLegendMergePolicy";
            this.PluginType = "LegendMergePolicy";
            this.priority = 0.0d;
        }
        /// <summary>
        /// Returns this policy when at least one legend is a values-name itemized model and null
        /// otherwise, so a null result signals that this policy does not apply.
        /// </summary>
        public override ILegendMergePolicy _buildLegendMergePolicy(System.Collections.Generic.List<ILegendDataModel> legends)
        {
            if (GrapeCity.DataVisualization.TypeScript.ArrayExtension.some(legends, legend => legend is _ValuesNameDataPointItemizedLegendDataModel))
            {
                return this;
            }

            return null;
        }
        public override System.Collections.Generic.List<ILegendDataModel> _merge(System.Collections.Generic.List<ILegendDataModel> legends, _LegendOptionPickPolicy optionDispatcher)
        {
            System.Collections.Generic.List<ILegendDataModel> valuesNameDataPointItemizedLegendDataModels = default;
            ILegendDataModel m = default;
            // Position in the input of the first values-name legend; it stays -1 when there is
            // none.
            int index = -1;
            System.Collections.Generic.List<ILegendDataModel> combinedLegends = new System.Collections.Generic.List<ILegendDataModel>();
            System.Collections.Generic.List<ILegendDataModel> valuesNameDataPointItemizedLegendDataModels2 = new System.Collections.Generic.List<ILegendDataModel>();
            int i = 0;
            while (i < legends.Count)
            {
                m = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(legends, i);
                if (m is _ValuesNameDataPointItemizedLegendDataModel valuesNameDataPointItemizedLegendDataModel2)
                {
                    // Only the first match sets the position. For input [A, V1, B, V2],
                    // combinedLegends becomes [A, B] with index 1, and the merged result is
                    // spliced in at 1, giving [A, merged, B].
                    if (index == -1)
                    {
                        index = i;
                    }
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(valuesNameDataPointItemizedLegendDataModels2, valuesNameDataPointItemizedLegendDataModel2);
                }
                else
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(combinedLegends, m);
                }

                ++i;
            }
            // With no values-name legends, a new list holding the same legends in the same order
            // is returned.
            if (index == -1)
            {
                return combinedLegends;
            }

            valuesNameDataPointItemizedLegendDataModels = this._mergeValuesNameLegend(valuesNameDataPointItemizedLegendDataModels2);
            // One merged legend is inserted as it is, and several are wrapped in one
            // _CombinedLegendDataModel. An empty merge result inserts nothing, so the values-name
            // legends are left out.
            if (valuesNameDataPointItemizedLegendDataModels.Count == 1)
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.splice(combinedLegends, index, 0, GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(valuesNameDataPointItemizedLegendDataModels, 0));
            }
            else if (valuesNameDataPointItemizedLegendDataModels.Count > 1)
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.splice(combinedLegends, index, 0, new _CombinedLegendDataModel(valuesNameDataPointItemizedLegendDataModels));
            }

            return combinedLegends;
        }
        public string PluginName { get; private set; }
        public string PluginType { get; private set; }

        public double priority { get; private set; }
    }
}
