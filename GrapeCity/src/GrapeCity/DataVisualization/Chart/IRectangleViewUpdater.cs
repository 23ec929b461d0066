/*
 * Bounded view whose rectangle is updated by passing a new IRectangle to _update.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IRectangleViewUpdater : IView, IBoundRectangle
	{
		void _update(IRectangle rectangle);
	}
}
