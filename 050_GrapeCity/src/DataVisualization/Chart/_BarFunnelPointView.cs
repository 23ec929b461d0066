/*
 * Lays out one bar-style funnel point as a rectangle centred on the value axis. The Y domain comes
 * from the group view's scale value, with a missing lower bound filled in. Every point's Y extent
 * is scaled by the axis span divided by the widest extent among the series' bar points, so the
 * widest bar fills the axis and the others shrink around its middle. Points with incomplete
 * domains or a non-positive scaled height are hidden; the rest get a funnel polygon and join the
 * plot's visual views.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BarFunnelPointView : _FunnelCartesianPointView, IBarFunnelPointView
	{
		public _BarFunnelPointView(ICartesianSeriesView ownerView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder)
			: base(ownerView, data, index, pointStyleBuilder)
		{ }

		protected override double _getBarWidth()
		{
			return ((IBarCartesianPlotView)_getPlotView())._barWidth();
		}

		public override IDataDomain _getYDomainValues()
		{
			var data = _getCartesianPointDataModel();
			var groupView = _getCartesianGroupView();
			_YValueRange range = groupView._getYScaleValue(this);
			// Only XY-valued points get a default baseline: a missing or NaN lower Y becomes 0, or
			// the axis minimum when that is above zero, e.g. a minimum of 5 gives 5 and a minimum
			// of -3 gives 0.
			if (data is IXyValuePointDataModel)
			{
				if (!range.lowerY.HasValue || Functions.isNaN(range.lowerY))
				{
					range.lowerY = Math.max(0, groupView._yAxisView()._scaleModel._minimum);
				}
			}
			return new _DataDomain(range.lowerY, range.upperY);
		}

		protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			var dataX = _getXDomainValues(null);
			var dataY = _getYDomainValues();

			// A missing or NaN bound in either domain hides the point and skips layout, so the
			// conversions below never see null.
			if (!dataX._min.HasValue || Functions.isNaN(dataX._min))
			{
				_visible = false;
				return;
			}
			if (!dataX._max.HasValue || Functions.isNaN(dataX._max))
			{
				_visible = false;
				return;
			}
			if (!dataY._min.HasValue || Functions.isNaN(dataY._min))
			{
				_visible = false;
				return;
			}
			if (!dataY._max.HasValue || Functions.isNaN(dataY._max))
			{
				_visible = false;
				return;
			}

			var xMin = _NativeExtension._toNonNullNumber(dataX._min, 0d);
			var xMax = _NativeExtension._toNonNullNumber(dataX._max, 0d);
			var yMin = _NativeExtension._toNonNullNumber(dataY._min, 0d);
			var yMax = _NativeExtension._toNonNullNumber(dataY._max, 0d);

			_setXPos(xMin + (xMax - xMin) / 2d);

			var groupView = _getCartesianGroupView();
			var xAxisView = groupView._xAxisView();
			var yAxisView = groupView._yAxisView();
			var bar = _getCartesianSeriesView();

			// Widest Y extent among the series' bar points; other point kinds are skipped and
			// missing bounds count as 0.
			double maxRange = 0d;
			foreach (var pointView in bar._getCartesianPointViews())
			{
				var barPoint = pointView as IBarCartesianPointView;
				if (barPoint == null)
					continue;
				var domain = barPoint._getYDomainValues();
				var upper = domain._max.GetValueOrDefault(0);
				var lower = domain._min.GetValueOrDefault(0);
				if (upper - lower > maxRange)
					maxRange = upper - lower;
			}

			var valueRange = yAxisView._scaleModel._scale._valueRange();
			var rangeMax = valueRange._max.GetValueOrDefault(0);
			var rangeMin = valueRange._min.GetValueOrDefault(0);

			// Example: axis range 0..100, widest extent 50, and this point 10..30 give ratio 2,
			// center 50 and halfWidth 20, so the bar spans 30..70 in axis values; a zero widest
			// extent leaves the ratio at 1.
			var ratio = maxRange != 0d ? (rangeMax - rangeMin) / maxRange : 1d;
			var center = (rangeMax - rangeMin) * 0.5 + rangeMin;
			var halfWidth = (yMax - yMin) * 0.5 * ratio;
			// The negated test also hides the point when halfWidth is NaN.
			if (!(halfWidth > 0))
			{
				_visible = false;
				return;
			}

			var top = yAxisView._scaleModel._value(center + halfWidth).Value;
			var bottom = yAxisView._scaleModel._value(center - halfWidth).Value;
			var right = xAxisView._scaleModel._value(xMax).Value;
			var left = xAxisView._scaleModel._value(xMin).Value;
			var xOffset = _getXOffset(groupView, right - left);
			var yOffset = _getYOffset(groupView);

			IPoint sp, s2, s3, s4;
			// With swapped axes, Y-axis pixel values become horizontal coordinates and X-axis
			// values become vertical ones.
			if (_swapAxes())
			{
				sp = new Point(top + yOffset, left + xOffset);
				s2 = new Point(top + yOffset, right + xOffset);
				s3 = new Point(bottom + yOffset, right + xOffset);
				s4 = new Point(bottom + yOffset, left + xOffset);
			}
			else
			{
				sp = new Point(left + xOffset, top + yOffset);
				s2 = new Point(right + xOffset, top + yOffset);
				s3 = new Point(right + xOffset, bottom + yOffset);
				s4 = new Point(left + xOffset, bottom + yOffset);
			}

			var polygon = new _FunnelPolygon(sp, s2, s2, s3, s4, sp);

			// set/update 'polygon' as funnel polygon
			_setFunnelPolygon(polygon);
			_refresh();

			// ensure the point is visible again
			ArrayExtension.push<IView>(groupView._getCartesianPlotView()._visualViews, this);
			this._visible = true;
		}
	}
}
