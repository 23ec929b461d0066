/*
 * Cartesian area series view that keeps its shape point views as a list of point-view lists and
 * its area shapes, each through get/set pairs, renders a given list of area shapes, and finds the
 * shape segment at a point.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAreaCartesianSeriesView : ICartesianSeriesView, ISeriesView, IView, IQueryInterface, IHoverView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel
	{
		List<IShape> _shapes();
		List<List<ICartesianPointView>> _getShapePointViews();
		void _setShapePointViews(List<List<ICartesianPointView>> value);
		List<IAreaShape> _getSeriesShapes();
		void _setSeriesShapes(List<IAreaShape> value);
		void _renderAreaShapes(IRender render, IRenderContext context, List<IAreaShape> shapes);
		IShapeSegment _findSegment(IPoint point);
	}
}
