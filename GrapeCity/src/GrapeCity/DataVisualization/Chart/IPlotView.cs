/*
 * Rendered view of one plot, linking its IPlotDefinition to the point and overlay views built from
 * it. It gives access to its layout view, coordinate system view and plot list view, and lets
 * callers walk, filter or query its point views by a condition string. Drawing goes through
 * _layout with a render, rectangle and render context, while _layoutData and _generateOverlays are
 * separate steps for data layout and overlays.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPlotView : IView, IQueryInterface, IIdentityView, IViewModel
	{
		IColorIterator _colorIterator { get; }

		IPlotDefinition _getDefinition();
		IPlotListLayoutView _getLayoutView();
		List<IPointView> _getPointViews();
		List<IOverlayView> _getOverlayViews();
		void _traversePointView<TContext>(ITraverseViewCallBack<IPointView, TContext> callback, TContext context);
		void _applyConditionFormattingRules();
		bool _hasSelectedPointView();
		List<IAdornerSelectingView> _getAdornerSelectingViews();
		ICoordinateSystemView _coordinateSystemView();
		IRectangle _rectangle();
		List<IPointView> _filterPointViews();
		IDataLabelOption _dataPointDataLabelOption();
		IPlotConfigTooltipOption _dataPointTooltipOption();
		IDataLabelDefinition _textDefinition();

		void _layoutData();
		void _generateOverlays();

		List<IPointView> _query(string condition);
		void _layout(IRender render, IRectangle rectangle, IRenderContext context);
		IPlotListView _plotListView();
		IDataLabelsRender _getDataLabelsRender();

	}

}
