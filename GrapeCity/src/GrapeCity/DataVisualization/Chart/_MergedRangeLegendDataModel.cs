using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _MergedRangeLegendDataModel class
    /// </summary>
    public class _MergedRangeLegendDataModel : _MergedItemizedLegendDataModel<_ItemizedRangePointLegendItem>
    {
        /// <summary>
        /// constructor of _MergedRangeLegendDataModel
        /// </summary>
        public _MergedRangeLegendDataModel(ILegendDataModel first, ILegendDataModel second) : base(first, second)
        {
        }

    }
}
