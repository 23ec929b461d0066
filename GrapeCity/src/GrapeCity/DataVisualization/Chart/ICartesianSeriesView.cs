/*
 * Cartesian series view that ties its series data model to a group view and point views, with
 * hover, selection, identity and conditional formatting support. It owns a settable background
 * shape, renders the background, and returns filtered and viewport subsets of its point views.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianSeriesView : ISeriesView, IView, IQueryInterface, IHoverView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView
	{
		ICartesianSeriesDataModel _getCartesianSeriesDataModel();
		ICartesianGroupView _getCartesianGroupView();
		List<ICartesianPointView> _getCartesianPointViews();
		bool _hasSelectedPointView();
		IDataPointStyleOption _internalStyle();
		string valueDefinition { get; }
		IShape _getBackgroundShape();
		void _setBackgroundShape(IShape value);
		void _renderBackground(IRender render, IRenderContext context);
		IColorOption _getStyleBackgroundColor();
		List<ICartesianPointView> _filterPointViews();
		List<ICartesianPointView> _viewportPointViews();
		bool _canAppendPointView();
		/// <summary>
		/// Takes a point view and the point view after it and returns a bool for their connected
		/// status.
		/// </summary>
		bool _getConnectedStatus(ICartesianPointView pointView, ICartesianPointView nextPointView); 
		string _getIdentityContent();
		int _index();
	}
}
