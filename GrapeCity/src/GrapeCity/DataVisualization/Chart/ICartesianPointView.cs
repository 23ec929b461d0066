/*
 * Cartesian point view that supplies a bounding rectangle, supports conditional formatting rules,
 * and links back to its point data model and series view. It carries settable layout state such as
 * x position, size, axis-range and data-scale filter flags, waterfall point type and display
 * values, and offers background rendering, tracker and related view model queries.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianPointView : IBoundRectangle, IPointView, ISupportConditionalFormattingRuleView
	{
		ICartesianPointDataModel _getCartesianPointDataModel();
		ICartesianSeriesView _getCartesianSeriesView();
		int _index();
		double _getXPos();
		void _setXPos(double value);
		List<IOverlayItemView> _overlayItemViews();
		bool _reversed();
		List<ITracker> _tracker();
		IShowTrackerViewModel _queryRelatedViewModel(double x, double y);
		void _renderBackground(IRender render, IRenderContext context);
		bool _isPositive();
		IBorderRadiusOption _getStyleBorderRadius();
		bool valueIsOutOfAxesRange { get; set; }
		bool showSymbol();
		double? size { get; set; }
		_DataScaleFilteredType? _dataScaleFilteredType { get; set; } 
		IRectangle _getOutlineRectangle();

		string _getWaterfallPointType();
		void _setWaterfallPointType(string type);
		void _resetLayout();
		/// <summary>
		/// Previous and current display values are set separately as nullable doubles, while
		/// _getDisplayValue returns an INumberStackValue.
		/// </summary>
		void _setPreviousDisplayValue(double? value);
		void _setDisplayValue(double? value);

		double? _value();
		double? _getXValueIndex();
		DataValueType _getXValue();
		void _setXDimensionValue(IDimensionValue dimensionValue);
		bool _isRangePointView();
		INumberStackValue _getDisplayValue();
		List<double?> _getYValues(bool isDisplayed);
		void _setFilter(bool filtered);
	}
}
