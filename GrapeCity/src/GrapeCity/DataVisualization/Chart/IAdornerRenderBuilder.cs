/*
 * Builds an IAdornerRender for an adorner type given as a string.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAdornerRenderBuilder : IQueryInterface
	{
		IAdornerRender buildAdornerRender(string type);
	}
}
