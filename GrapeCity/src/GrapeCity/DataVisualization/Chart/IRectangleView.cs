/*
 * View with a rectangle that can be read and replaced through _updateRectangle.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IRectangleView : IView
	{
		IRectangle _getRectangle();
		void _updateRectangle(IRectangle rectangle);
	}
}
