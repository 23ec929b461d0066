/*
 * Declares an axis view that is at once an axis model and the builder of its tick value models, so
 * the view can be passed wherever an ITickValueModelBuilder is expected. It holds a settable
 * _scaleModel, can create an IAxisScale, measures into an IAxisViewMetricsResult, lays out into a
 * rectangle, and exposes its title, grid line, label, tick label and category value child views.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisView : IView, IQueryInterface, IIdentityView, IAxisModel, ITickValueModelBuilder
	{
		IAxisDefinition _getDefinition();
		ICoordinateSystemView _getCoordinateSystemView();
		IAxisViewMetricsResult _measure(IRender render, ISize suggestedSize);
		IAxisScaleModel _scaleModel { get; set; }
		double? _autoAngle { get; set; }
		TextOverflow? _autoOverflow { get; set; }
		IRectangle _rectangle();
		/// <summary>
		/// Takes another axis's option and view, so adjusting this axis's origin can draw on a
		/// second axis.
		/// </summary>
		void _adjustOrigin(IAxisOption otherOption, IAxisView otherAxisView);
		void _applyDimension(IView view, IDimension dimension);
		List<IDimension> _getDimensions();
		IViewDimension[] _getViewDimensions();
		ValueScaleType _getScaleType();
		DataValueType _itemValue(double value);
		IAxisScale _createAxisScale();
		bool _getExpand();
		void _setExpand(bool value);
		IAxisTitleView _titleView();
		List<IGridLineView> _majorGridLineViews();
		List<IGridLineView> _minorGridLineViews();
		List<IAxisLabelView> _labelViews();
		List<ICategoryValueView> _categoryValueViews();
		void _layout(IRender render, IRectangle rectangle, IRenderContext context);
		List<_RectangleShape> _getLayoutShapes(bool containTitle);
		List<_RectangleShape> _getLayoutLabelShapes();
		string _title();
		/// <summary>
		/// Direction is a nullable bool with a setter, matching the optional isForwardDirection
		/// argument of ICartesianCoordinateSystemView._attachAxisView.
		/// </summary>
		bool? _getIsForwardDirection();
		void _setIsForwardDirection(bool? value);
		bool _isMirror();
		double? _getAcutalOrigin();
		IRectangle _getLabelViewRectangle(IAxisLabelView labelView);
		AxisPosition _position();
		AxisPosition? _labels();
		double? _getCorrectAngle();
		List<IAxisTickLabelView> _majorTickLabelViews();
	}
}
