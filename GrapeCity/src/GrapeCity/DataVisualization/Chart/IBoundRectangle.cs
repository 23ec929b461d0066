/*
 * Exposes one method, _boundRectangle, which returns an IRectangle.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IBoundRectangle
	{
		IRectangle _boundRectangle();
	}
}
