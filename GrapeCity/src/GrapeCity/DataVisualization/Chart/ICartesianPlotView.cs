/*
 * Cartesian plot view that joins the plot definition and data model with its group and point
 * views, which it can list or walk with a typed callback. It exposes offsets, padding, axis swap
 * and reversal, axis direction and sign helpers, radial geometry such as inner radius, sweep,
 * start angle and center, its axis views, and the clipping region and outline rectangle.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianPlotView : IPlotView, IView, IQueryInterface, IIdentityView, IViewModel, IModel
	{
		List<IView> _visualViews { get; }
		ICartesianPlotDefinition _getCartesianPlotDefinition();
		ICartesianPlotDataModel _getCartesianPlotDataModel();
		void _traverseCartesianGroupView<TContext>(ITraverseViewCallBack<ICartesianGroupView, TContext> callback, TContext context);
		List<ICartesianGroupView> _getCartesianGroupViews();
		List<ICartesianPointView> _getCartesianPointViews();
		double? _getXOffset();
		double? _getYOffset();
		double _xMinPadding();
		double _xMaxPadding();
		bool _swapAxes();
		bool _reversed();
		double? _minDistanceInDimensionValues();
		double _getBaseLineValue();
		double _xAxisDirection(double value);
		/// <summary>
		/// The value argument is optional for _yAxisDirection and _yPositive, while _xAxisDirection
		/// requires one.
		/// </summary>
		double _yAxisDirection(double? value = null);
		bool _yPositive(double? value = null);
		List<_RectangleShape> _getLayoutShapes();
		/// <summary>
		/// Null handling and NaN handling are reported separately, each as a ShowNulls value.
		/// </summary>
		ShowNulls _showNulls();
		ShowNulls _showNaNs();
		double _innerRadius();
		double _sweep();
		double _startAngle();
		/// <summary>
		/// The center can be read and written as an IPoint, while _cx and GetCenterY only return
		/// doubles.
		/// </summary>
		IPoint _getCenter();
		void _setCenter(IPoint value);
		double _cx();
		double GetCenterY();
		void _initAxis();
		void _initAxisScale(IRender render);
		IRegion _getClippingRegion();
		IRectangle _getOutlineRectangle();
		bool _isPercentage();
		bool _isStack();
		IStringFormatting _stringFormatting();
		bool showSymbol();
		IAxisView _xAxisView();
		IAxisView _yAxisView();
		IAxisView _horizontalAxisView();
		IAxisView _verticalAxisView();
		ICartesianCoordinateSystemView _cartesianCoordinateSystemView();
		IQueryInterface _pointViewLayouter { get; }
	}
}
