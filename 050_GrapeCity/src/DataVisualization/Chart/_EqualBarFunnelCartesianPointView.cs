/*
 * Lays out one funnel point as a quadrilateral centred on the middle of the value axis. Its left
 * edge uses the y span of the preceding bar point and its right edge uses its own span, so
 * neighbouring shapes join. Layout finds the previous point, checks both domains, sets the centred
 * x position, converts values to pixels through the axis scale models, stores the polygon and
 * registers the view; otherwise the point is hidden.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _EqualBarFunnelCartesianPointView : _FunnelCartesianPointView
	{
		public _EqualBarFunnelCartesianPointView(ICartesianSeriesView ownreView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder): base(ownreView, data, index, pointStyleBuilder) {}

		/// <summary>
		/// The width comes from the owning plot view, not from this point's data.
		/// </summary>
		protected override double _getBarWidth()
		{
			var plotView = _getPlotView() as IBarCartesianPlotView;
			return plotView._barWidth();
		}

		protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			// Stays null for the first point, so both edges then use this point's own span.
			IBarCartesianPointView preView = null!;

			var plotView = _getCartesianPlotView();
			// Walks the plot's points until reaching this view, leaving preView as the last one
			// before it.
			foreach (var index in plotView._getCartesianPointViews())
			{
				var pointView = index;
				if (pointView == this)
				{
					break;
				}
				else
				{
					preView = pointView as IBarCartesianPointView;
				}
			}

			var xDomain = this._getXDomainValues();
			var yDomain = this._getYDomainValues();
			if(xDomain._min != null 
				&& xDomain._max != null
				&& yDomain._min != null && yDomain._max != null
				&& !double.IsNaN(xDomain._min!.Value) && !double.IsNaN(xDomain._max!.Value)
				&& !double.IsNaN(yDomain._min!.Value) && !double.IsNaN(yDomain._max!.Value))
			{
				var xMin = _NativeExtension._toNonNullNumber(xDomain._min, 0);
				var xMax = _NativeExtension._toNonNullNumber(xDomain._max, 0);
				// The x position is the domain midpoint; for a domain of 2 to 4 it is 3.
				var xValue = xMin + (xMax - xMin) / 2;

				this._setXPos(xValue);
			
				var groupView = this._getCartesianGroupView();

				var xAxisView = groupView._xAxisView();
				var yAxisView = groupView._yAxisView();

				double height = 0;

				var max = yAxisView._scaleModel._maximum;
				if (max != null) {
					max = yAxisView._scaleModel._maximum;
					height = max!.Value;
				}

				double base_ = 0;

				var min = yAxisView._scaleModel._minimum;
				if (min != null) {
					min = yAxisView._scaleModel._minimum;
					base_ = min!.Value;
				}

				var yMax = yDomain._max != null ? yDomain._max!.Value : 0;
				var yMin = yDomain._min != null ? yDomain._min!.Value : 0;

				// The shape is centred on the axis middle; for a scale of 0 to 100 with a span of
				// 20, baseValue is 50, length is 10, y1 is 60 and y2 is 40.
				var baseValue = (height - base_) * 0.5 + base_;

				var length = (yMax - yMin) * 0.5;

				// A zero or negative span hides the point.
				if (length > 0)
				{
					var y1 = baseValue + length;
					var y2 = baseValue - length;

					var y1_ = yAxisView._scaleModel._value(y1)!.Value;
					var y2_ = yAxisView._scaleModel._value(y2)!.Value;

					var preTop = y1_;
					var preBottom = y2_;

					if (preView != null)
					{
						var preDomain = preView._getYDomainValues();
						var preMax = preDomain._max != null ? preDomain._max!.Value : 0;
						var preMin = preDomain._min != null ? preDomain._min!.Value : 0;

						var preY1 = baseValue + (preMax - preMin) * 0.5;
						var preY2 = baseValue - (preMax - preMin) * 0.5;

						var preY1_ = yAxisView._scaleModel._value(preY1);
						var preY2_ = yAxisView._scaleModel._value(preY2);

						// A null pixel value from the scale falls back to 0.
						preTop = preY1_ != null ? preY1_!.Value : 0;
						preBottom = preY2_ != null ? preY2_!.Value : 0;
					}

					var x = xAxisView._scaleModel._value(xDomain._max)!.Value;
					var x_ = xAxisView._scaleModel._value(xDomain._min)!.Value;

					var offsetX = this._getXOffset(groupView, x - x_);
					var offsetY = this._getYOffset(groupView);

					// With swapped axes each point's coordinates are exchanged, giving a
					// horizontal funnel.
					var p0 = this._swapAxes() ? new Point(preTop + offsetY, x_ + offsetX) : new Point(x_ + offsetX, preTop + offsetY);
					var p1 = this._swapAxes() ? new Point(y1_ + offsetY, x + offsetX) : new Point(x + offsetX, y1_ + offsetY);
					var p3 = this._swapAxes() ? new Point(preBottom + offsetY, x_ + offsetX) : new Point(x_ + offsetX, preBottom + offsetY);
					var p2 = this._swapAxes() ? new Point(y2_ + offsetY, x + offsetX) : new Point(x + offsetX, y2_ + offsetY);

					var polygon = new _FunnelPolygon(p0, p1, p1, p2, p3, p0);

					this._setFunnelPolygon(polygon);

					this._refresh();

					// Only a laid-out point is added to the plot's visual views.
					groupView._getCartesianPlotView()._visualViews.push(this);

					this._visible = true;
					return;
				}
			}

			this._visible = false;
		}
		public override bool _isBaseLinePoint()
		{
			return false;
		}
	}
}
