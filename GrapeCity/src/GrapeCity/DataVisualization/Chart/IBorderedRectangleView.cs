/*
 * Rectangle view that can be laid out into a rectangle with a render and a render context.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IBorderedRectangleView : IRectangleView, IView, IQueryInterface
	{
		void _layout(IRender render, IRectangle rectangle, IRenderContext context);
	}
}
