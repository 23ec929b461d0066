/*
 * Scrollable plot list view that renders the cartesian system, reports whether it can scroll, and
 * gives a logical size.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianPlotListView : IPlotListView, IScrollableView
	{
		void _renderCartesianSystem(IRender render, IRenderContext context);
		bool _canScroll();
		ISize _getLogicSize();
	}
}
