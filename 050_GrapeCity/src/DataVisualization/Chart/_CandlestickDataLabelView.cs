/*
 * Lays out the data label of a single candlestick point. _layoutContent hides the label when the
 * point lacks a top or bottom line start. Otherwise it measures the text and has _resolvePosition
 * turn the configured position and the sign of the offset into a concrete Inside, Outside or
 * Center choice. _layoutLabel then picks an anchor on the candle, pushes the label away from it by
 * the offset, clamps it to the data-label area and lays out the text view. The anchor and
 * pushed-off points are left in _startPoint and _endPoint.
 */
using GrapeCity.DataVisualization.Chart.Options;
using GrapeCity.DataVisualization.ComponentModel;
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Expression;
using GrapeCity.DataVisualization.Infrastructure;
using GrapeCity.DataVisualization.Internal;
using GrapeCity.DataVisualization.Layout;
using GrapeCity.DataVisualization.Toolkit;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CandlestickDataLabelView : _PointDataLabelView<ICandlestickPointView>
	{
		public _CandlestickDataLabelView(ICandlestickPointView pointView, IDataLabelContent model, IPlotConfigTextOption option) : base(pointView, model, option)
		{
		}

		public ICandlestickPointView _candlestickPointView()
		{
			return _ownerView;
		}
		
		/// <summary>
		/// Uses the point's legend color, falling back to the owning cartesian series view's color
		/// when the legend color is null.
		/// </summary>
		protected override IColor _defaultStrokeColor()
		{
			IColor color = _candlestickPointView()._legendColor;
			if (color == null)
			{
				color = _candlestickPointView()._getCartesianSeriesView().color;
			}
			return color;
		}
		
		private void _layoutLabel(IRender render, IRenderContext context, TextPosition position, Placement placement, double offset, ISize size, IRectangle bounds)
		{
			ICandlestickPointView candlestickPointView = _candlestickPointView();
			IRectangle rectangle = candlestickPointView._rectangle();
			IPoint point = candlestickPointView._getTopLineStart();
			IPoint point2 = candlestickPointView._getBottomLineStart();
			IPoint point3 = candlestickPointView._getTopLineEnd();
			IPoint point4 = candlestickPointView._getBottomLineEnd();
			// The midpoint of the two line ends is the default anchor; for Center the label stays
			// centred there with only x clamped to the bounds.
			IPoint point5 = new Point((point3.x + point4.x) / 2.0, (point3.y + point4.y) / 2.0);
			IPoint endPoint = point5.clone();
			IPoint startPoint = point5.clone();
			IPoint labelCenter = point5.clone();
			if (position == TextPosition.Center)
			{
				if (labelCenter.x + size.width / 2.0 > bounds.right)
				{
					labelCenter.x = bounds.right - size.width / 2.0;
				}
				else if (labelCenter.x - size.width / 2.0 < bounds.left)
				{
					labelCenter.x = bounds.left + size.width / 2.0;
				}
			}
			else
			{
				bool inside = position == TextPosition.Inside;
				// Only the magnitude is used from here on, because _resolvePosition has already
				// folded a negative sign into the Inside/Outside choice.
				if (offset < 0.0)
				{
					offset = -offset;
				}
				switch (placement)
				{
					case Placement.Auto:
					case Placement.Top:
					case Placement.Bottom:
						{
							// Auto is treated as Top; the anchor y is the start of the top line,
							// or of the bottom line for Bottom.
							bool top = placement == Placement.Auto || placement == Placement.Top;
							if (top)
							{
								startPoint.y = point.y;
								endPoint.y = point.y;
							}
							else
							{
								startPoint.y = point2.y;
								endPoint.y = point2.y;
							}
							// The label goes above endPoint for an outside-top or inside-bottom
							// label. Example: top line start y 100, offset 10, height 20, outside:
							// endPoint.y becomes 90 and the centre 80; if bounds.top is 75, 90 -
							// 20 < 75, so endPoint.y becomes 95 and the centre 85.
							if (top != inside)
							{
								endPoint.y -= offset;
								if (endPoint.y - size.height < bounds.top)
								{
									endPoint.y = bounds.top + size.height;
								}
								labelCenter.y = endPoint.y - size.height / 2.0;
							}
							else
							{
								// Mirror case: the label hangs below endPoint and its bottom edge
								// is clamped to bounds.bottom.
								endPoint.y += offset;
								if (endPoint.y + size.height > bounds.bottom)
								{
									endPoint.y = bounds.bottom - size.height;
								}
								labelCenter.y = endPoint.y + size.height / 2.0;
							}
							break;
						}
					case Placement.Left:
					case Placement.Right:
						{
							bool left = placement == Placement.Left;
							if (left)
							{
								// Left and Right anchor on the vertical edges of the point
								// rectangle, keeping the midpoint y.
								startPoint.x = point5.x - rectangle.width / 2.0;
							}
							else
							{
								startPoint.x = point5.x + rectangle.width / 2.0;
							}
							endPoint.x = startPoint.x;
							// The label extends left of endPoint for an outside-left or
							// inside-right label, otherwise to the right, clamped to the bounds
							// the same way as vertically.
							if (inside != left)
							{
								endPoint.x -= offset;
								if (endPoint.x - size.width < bounds.left)
								{
									endPoint.x = bounds.left + size.width;
								}
								labelCenter.x = endPoint.x - size.width / 2.0;
							}
							else
							{
								endPoint.x += offset;
								if (endPoint.x + size.width > bounds.right)
								{
									endPoint.x = bounds.right - size.width;
								}
								labelCenter.x = endPoint.x + size.width / 2.0;
							}
							break;
						}
				}
			}
			_startPoint = startPoint;
			_endPoint = endPoint;
			_textView()._layout(render, new Rect(labelCenter.x - size.width / 2.0, labelCenter.y - size.height / 2.0, size.width, size.height), context);
		}
		
		/// <summary>
		/// Center passes through, and an explicit Inside or Outside is swapped when the offset is
		/// negative. For Auto, the label flips to the other side when it would leave the plot
		/// rectangle on its own side; a negative offset reverses both the side tested and the
		/// result. Placements other than these four return Auto unchanged.
		/// </summary>
		private TextPosition _resolvePosition(TextPosition position, Placement placement, IRectangle rectangle, IRectangle plotRectangle, double offset, ISize size)
		{
			if (position == TextPosition.Center)
			{
				return TextPosition.Center;
			}
			if (position == TextPosition.Auto)
			{
				bool negative = offset < 0.0;
				if (negative)
				{
					offset = -offset;
				}
				IPoint point = _candlestickPointView()._getTopLineStart();
				IPoint center = rectangle.center;
				switch (placement)
				{
					case Placement.Auto:
					case Placement.Top:
						if (negative)
						{
							// Example: top line start y 50, offset 10 (given as -10), height 20,
							// plot bottom 70: 50 + 10 + 20 = 80 > 70, so the result is Outside.
							return point.y + offset + size.height > plotRectangle.bottom ? TextPosition.Outside : TextPosition.Inside;
						}
						return point.y - offset - size.height < plotRectangle.top ? TextPosition.Inside : TextPosition.Outside;
					case Placement.Left:
						if (negative)
						{
							return center.x + offset + size.width > plotRectangle.right ? TextPosition.Outside : TextPosition.Inside;
						}
						return center.x - offset - size.width < plotRectangle.left ? TextPosition.Inside : TextPosition.Outside;
					case Placement.Right:
						if (negative)
						{
							return center.x - offset - size.width < plotRectangle.left ? TextPosition.Outside : TextPosition.Inside;
						}
						return center.x + offset + size.width > plotRectangle.right ? TextPosition.Inside : TextPosition.Outside;
					case Placement.Bottom:
						if (negative)
						{
							return point.y - offset - size.height < plotRectangle.top ? TextPosition.Outside : TextPosition.Inside;
						}
						return point.y + offset + size.height > plotRectangle.bottom ? TextPosition.Inside : TextPosition.Outside;
					default:
						return TextPosition.Auto;
				}
			}
			if (position == TextPosition.Inside)
			{
				return offset < 0.0 ? TextPosition.Outside : TextPosition.Inside;
			}
			return offset < 0.0 ? TextPosition.Inside : TextPosition.Outside;
		}
		
		/// <summary>
		/// Labels are laid out only when both the top and bottom line start points exist.
		/// </summary>
		private bool _hasLines()
		{
			ICandlestickPointView candlestickPointView = _candlestickPointView();
			IPoint point = candlestickPointView._getTopLineStart();
			IPoint point2 = candlestickPointView._getBottomLineStart();
			return point != null && point2 != null;
		}
		
		protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			if (!_hasLines())
			{
				_visible = false;
				return;
			}
			ICartesianPlotView cartesianPlotView = _candlestickPointView()._getPlotView() as ICartesianPlotView;
			rectangle = _candlestickPointView()._rectangle();
			// Final placement is clamped to the layout view's data-labels rectangle, while Auto
			// resolution tests against the plot view's own rectangle.
			IRectangle rectangle2 = cartesianPlotView._getLayoutView()._dataLabelsRectangle();
			// The height is unbounded, so only maxWidth limits the measured size.
			ISize size = _measure(render, new Size(maxWidth, double.MaxValue))._size;
			double offset = __option.offset;
			TextPosition position = _position();
			Placement placement = __option.placement;
			TextPosition resolvedPosition = _resolvePosition(position, placement, rectangle, cartesianPlotView._rectangle(), offset, size);
			_layoutLabel(render, context, resolvedPosition, placement, offset, size, rectangle2);
		}
	}
}
