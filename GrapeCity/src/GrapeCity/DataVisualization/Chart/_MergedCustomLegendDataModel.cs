/*
 * Merges two legend data models into one itemized legend whose entries are custom value-point
 * legend items.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _MergedCustomLegendDataModel : _MergedItemizedLegendDataModel<_CustomItemizedValuePointLegendItem>
    {
		public _MergedCustomLegendDataModel(ILegendDataModel a, ILegendDataModel b) : base(a, b)
        {
        }
    }
}
