/*
 * Merges two legend data models whose items are range entries, using the generic merged base.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _MergedRangeLegendDataModel : _MergedItemizedLegendDataModel<_ItemizedRangePointLegendItem>
    {
        public _MergedRangeLegendDataModel(ILegendDataModel a, ILegendDataModel b) : base(a, b)
        {
        }
    }
}
