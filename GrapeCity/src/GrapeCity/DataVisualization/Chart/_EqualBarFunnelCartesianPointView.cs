/*
 * Lays out one point of an equal-bar funnel chart as a four-cornered polygon. The point finds the
 * view just before it in the plot's point list and centres itself on its x domain. Its right edge
 * spans its own y extent and its left edge spans the previous point's y extent, both centred on
 * the middle of the y axis scale. Once laid out, the point is added to the plot's visual views.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _EqualBarFunnelCartesianPointView : _FunnelCartesianPointView
	{
		public _EqualBarFunnelCartesianPointView(
			ICartesianSeriesView ownreView
			, ICartesianPointDataModel data
			, int index, IPointStyleBuilder pointStyleBuilder
		) : base(ownreView, data, index, pointStyleBuilder)
		{

		}

		/// <summary>
		/// Every point shares the bar width reported by the plot view.
		/// </summary>
		protected override double _getBarWidth()
		{
			var plotView = this._getPlotView() as IBarCartesianPlotView;
			return plotView._barWidth();
		}

		protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			var plotView = this._getCartesianPlotView();
			IBarCartesianPointView pre_point = null;
			var cartesianPointViews = plotView._getCartesianPointViews();
			// The loop stops at this view, so pre_point is the view just before it. It is null for
			// the first point, or when that view is not an IBarCartesianPointView.
			foreach (var cartesianPointView in cartesianPointViews)
			{
				if (cartesianPointView == this)
				{
					break;
				}
				pre_point = cartesianPointView as IBarCartesianPointView;
			}


			//获取横轴数值上下限
			var xDomain = this._getXDomainValues();
			//获取纵轴数值上下限
			var yDomain = this._getYDomainValues();
			// If any domain bound is missing or NaN, the point is hidden and no layout is done.
			if (xDomain._min == null
				|| xDomain._max == null
				|| yDomain._min == null
				|| yDomain._max == null
				|| Functions.isNaN(xDomain._min)
				|| Functions.isNaN(xDomain._max)
				|| Functions.isNaN(yDomain._min)
				|| Functions.isNaN(yDomain._max)
			)
			{
				this._visible = false;
				return;
			}

			var min = _NativeExtension._toNonNullNumber(xDomain._min, 0d);
			var max = _NativeExtension._toNonNullNumber(xDomain._max, 0d);
			// The x position is the midpoint of the x domain. For example, min 2 and max 4 give 3.
			this._setXPos(min + (max - min) / 2);


			var cartesianGroupView = this._getCartesianGroupView();
			var caculteView = cartesianGroupView._xAxisView();
			var x = cartesianGroupView._yAxisView();

			//yAxisView 坐标
			var maxValue = x._scaleModel._maximum;
			double maxValueY = maxValue != null ? (double)(maxValue) : 0;
			var minValue = x._scaleModel._minimum;
			double minValueY = minValue != null ? (double)(minValue) : 0;

			var maxValue1 = yDomain._max;
			double maxValue2 = maxValue1 != null ? (double)(maxValue1) : 0;
			var minValue1 = yDomain._min;
			double minValue2 = minValue1 != null ? (double)(minValue1) : 0;
			// maxY is the centre of the y axis scale and deltaY is half of this point's y span.
			// For example, an axis of 0..100 and a domain of 10..50 give a centre of 50 and a
			// delta of 20, so the band runs from 30 to 70.
			var maxY = (maxValueY - minValueY) * 0.5 + minValueY;
			var deltaY = (maxValue2 - minValue2) * 0.5;

			// This also catches NaN, so points with zero, inverted or NaN height are hidden.
			if (!(deltaY > 0))
			{
				this._visible = false;
				return;
			}

			var AxisMaxY = maxY + deltaY;
			var AxisMinY = maxY - deltaY;

			// The upper data bound becomes minY and the lower bound becomes maxY1.
			var minY = (double)x._scaleModel._value(AxisMaxY);
			var maxY1 = (double)x._scaleModel._value(AxisMinY);

			var pre_minY = minY;
			var pre_maxY = maxY1;
			// With no previous point, both edges match and the shape is a rectangle. Otherwise the
			// left edge uses the previous point's half-span around the same centre.
			if (pre_point != null)
			{
				var pre_range = pre_point._getYDomainValues();
				double pre_max = pre_range._max != null ? (double)(pre_range._max) : 0;
				double pre_min = pre_range._min != null ? (double)(pre_range._min) : 0;
				var preAxisMaxY = maxY + (pre_max - pre_min) * 0.5;
				var preAxisMinY = maxY - (pre_max - pre_min) * 0.5;
				pre_minY = x._scaleModel._value(preAxisMaxY) ?? 0;
				pre_maxY = x._scaleModel._value(preAxisMinY) ?? 0;
			}

			var endX = (double)caculteView._scaleModel._value(xDomain._max);
			var startX = (double)caculteView._scaleModel._value(xDomain._min);
			// The offsets from the group view shift all four corners equally.
			var width = _getXOffset(cartesianGroupView, endX - startX);
			var height = _getYOffset(cartesianGroupView);

			IPoint point0;
			IPoint point1;
			IPoint point2;
			IPoint point3;
			// With swapped axes, each corner's two coordinates are exchanged.
			if (_swapAxes())
			{
				point0 = new Point(pre_minY + height, startX + width);
				point1 = new Point(minY + height, endX + width);
				point2 = new Point(pre_maxY + height, startX + width);
				point3 = new Point(maxY1 + height, endX + width);
			}
			else
			{
				point0 = new Point(startX + width, pre_minY + height);
				point1 = new Point(endX + width, minY + height);
				point2 = new Point(startX + width, pre_maxY + height);
				point3 = new Point(endX + width, maxY1 + height);
			}

			// The corners are passed in the order point0, point1, point1, point3, point2, point0,
			// so the outline closes back on point0.
			var funnelPolygon = new _FunnelPolygon(point0, point1, point1, point3, point2, point0);
			this._setFunnelPolygon(funnelPolygon);
			this._refresh();

			cartesianGroupView._getCartesianPlotView()._visualViews.push(this);
			this._visible = true;

		}

		/// <summary>
		/// Points of this view never count as base-line points.
		/// </summary>
		public override bool _isBaseLinePoint()
		{
			return false;
		}
	}
}
