/*
 * Cartesian group view that links its group data model to the owning plot view and to its series
 * views, which it can list, count or walk with a typed callback and context. It attaches to the
 * coordinate system from axis options, sets up axes, lays out, clips point views to optional
 * bounds, and applies conditional formatting rules.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianGroupView : IView
	{
		ICartesianGroupDataModel _getCartesianGroupDataModel();
		ICartesianPlotView _getCartesianPlotView();
		int _getCartesianSeriesViewCount();
		void _traverseCartesianSeriesView<TContext>(ITraverseViewCallBack<ICartesianSeriesView, TContext> callback, TContext context);
		bool _hasSelectedPointView();
		List<ICartesianSeriesView> _getCartesianSeriesViews();
		IPoint _getDataPointAxisValue(double? dataPointXValue, double? dataPointYValue);
		void _layout(IRender render, IRectangle rectangle, IRenderContext context);
		double? _getXOffset();
		double? _getYOffset();
		bool _reversed();
		double _cx();
		double _cy();
		bool _isPercentage();
		bool _isStack();
		IAxisView _xAxisView();
		IAxisView _yAxisView();
		void _attachCoordinateSystem(List<IAxisOption> axisOptions);
		/// <summary>
		/// The y scale value comes back as a _YValueRange, while the x scale value is a single
		/// nullable double.
		/// </summary>
		_YValueRange _getYScaleValue(ICartesianPointView pointView);
		double? _getXScaleValue(ICartesianPointView pointView);
		void _initAxis();
		void _clippingPointViews(double? xMin, double? xMax, double? yMin, double? yMax);
		IAxisView _horizontalAxisView();
		IAxisView _verticalAxisView();
		void _apply(IConditionalFormattingRule rule);
		void _internalAfterApplyConditionFormattingRules();
	}
}
