/*
 * Axis title view that is measured against a suggested size, laid out into a rectangle, then
 * reports its rectangle and rotated rectangle shape.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisTitleView : IView, IQueryInterface, ILabelView, IHoverView, IViewModel, IModel
	{
		IRectangle _rectangle();
		void _layout(IRender render, IRectangle rectangle, IRenderContext context);
		IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize);
		_RectangleShape _rotatedRectangle();
	}
}
