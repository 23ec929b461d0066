/*
 * Scrollable, bordered view holding a plot list's plot views; they are added one at a time with
 * _addPlotView and read back together as an array.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IPlotListView : IScrollableView, IBorderedRectangleView
	{
		ICoordinateSystemView _getCoordinateSystemView();
		IPlotView[] _getPlotViews();
		void _addPlotView(IPlotView plotView);
	}
}
