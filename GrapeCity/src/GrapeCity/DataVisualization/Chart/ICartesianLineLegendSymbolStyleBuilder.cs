/*
 * Legend symbol style builder that also builds a line style for a legend symbol view in a render
 * context.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianLineLegendSymbolStyleBuilder : ILegendSymbolStyleBuilder
	{
		IStyle _buildLegendSymbolLineStyle(ILegendSymbolView legendSymbolView, IRenderContext context);
	}
}
