/*
 * Legend symbol view that reports an IColor through _sameColor.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianLegendSymbolView : ILegendSymbolView
	{
		IColor _sameColor();
	}
}
