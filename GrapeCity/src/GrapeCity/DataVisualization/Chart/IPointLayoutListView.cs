/*
 * Bordered layout list view for points, bound to an inner plot area definition and with its own
 * _layoutData step.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IPointLayoutListView : ILayoutListView, IBorderedRectangleView
	{
		IInnerPlotAreaDefinition _definition { get; }
		void _layoutData();
	}
}
