/*
 * Acts as a legend merge policy plugin that only applies when the given legends include both a
 * color legend and a shape legend. In that case _buildLegendMergePolicy returns this instance,
 * otherwise null. _merge then hands a slice of the legend list to _mergeColorShapeLegend and
 * returns its result.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;
    using GrapeCity.DataVisualization.Options;

    public class _ColorShapeLegendMergePolicy : _BaseLegendMergePolicy, IPlugin, IQueryInterface
    {
        /// <summary>
        /// Shared instance whose plugin name, type and priority are set by the constructor.
        /// </summary>
        public static readonly _ColorShapeLegendMergePolicy _defaultPlugin = new _ColorShapeLegendMergePolicy();
        #region IPlugin Members
        public string PluginName
        {
            get;
            private set;
        }
        public string PluginType
        {
            get;
            private set;
        }
        public double priority
        {
            get;
            private set;
        }
        #endregion
        public _ColorShapeLegendMergePolicy()
            : base()
        {
            this.PluginName = "ColorShapeLegendMergePolicy";
            this.PluginType = "LegendMergePolicy";
            this.priority = 0;
        }
        public override ILegendMergePolicy _buildLegendMergePolicy(List<ILegendDataModel> legends)
        {
            // Both kinds are required: a list holding only color legends, or only shape legends,
            // gives null, so this policy does not apply.
            if (this._containsLegendType(legends) && this._containsShape(legends))
            {
                return this;
            }
            return null;
        }
        bool _containsLegendType(List<ILegendDataModel> legends)
        {
            return ArrayExtension.some(legends, legend => _LegendUtility._isType(legend, LegendType.Color));
        }
        bool _containsShape(List<ILegendDataModel> legends)
        {
            return ArrayExtension.some(legends, legend => _LegendUtility._isType(legend, LegendType.Shape));
        }
        public override List<ILegendDataModel> _merge(List<ILegendDataModel> legends, _LegendOptionPickPolicy optionDispatcher)
        {
            // The merge works on a slice rather than on the list that was passed in.
            List<ILegendDataModel> clone = ArrayExtension.slice(legends);

            clone = _mergeColorShapeLegend(clone);
            return clone;
        }
    }
}
