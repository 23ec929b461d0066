/*
 * Lays out the data label of a high-low-open-close point. _layoutContent hides the label when the
 * point lacks either high-low endpoint. Otherwise it measures the text, and _resolvePosition turns
 * the requested position into Center, Inside or Outside, taking the offset's sign and the plot
 * bounds into account. _layoutLabel then sets the leader start and end points and places the text,
 * clamped to the data-labels rectangle.
 */
using System;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _HlocDataLabelView : _PointDataLabelView<IHlocPointView>
	{
		public _HlocDataLabelView(IHlocPointView pointView, IDataLabelContent model, IPlotConfigTextOption option) : base(pointView, model, option) { }

		public IHlocPointView _hlocPointView()
		{
			return _ownerView;
		}

		/// <summary>
		/// Uses the point's legend color when it has one, otherwise the series color.
		/// </summary>
		override protected IColor _defaultStrokeColor()
		{
			IColor color = _hlocPointView()._legendColor;
			if (color != null)
			{
				return color;
			}
			return _hlocPointView()._getCartesianSeriesView().color;
		}
		/// <summary>
		/// Center only centers the text on the point rectangle, clamped horizontally. Other
		/// positions anchor at an end of the high-low line or at an open/close tick, then move the
		/// end point |offset| away.
		/// </summary>
		private void _layoutLabel(IRender render, IRenderContext context, TextPosition position, Placement placement, double offset, ISize size, IRectangle clip)
		{
			bool inside = false;
			bool left = false;
			IRectangle xy = _hlocPointView()._rectangle();
			IPoint highStart = _hlocPointView()._highLowStart();
			IPoint highEnd = _hlocPointView()._highLowEnd();
			IPoint end = xy.center;
			IPoint start = xy.center;
			IPoint centerPos = xy.center;
			if (position == TextPosition.Center)
			{
				if (centerPos.x + size.width / 2d > clip.right)
				{
					centerPos.x = clip.right - size.width / 2d;
				}
				else if (centerPos.x - size.width / 2d < clip.left)
				{
					centerPos.x = clip.left + size.width / 2d;
				}
			}
			else
			{
				inside = position == TextPosition.Inside;
				// The offset's sign was already folded into position by _resolvePosition, so only
				// its size is used here.
				if (offset < 0d)
				{
					offset = -offset;
				}
				switch (placement)
				{
					case Placement.Auto:
					case Placement.Top:
					case Placement.Bottom:
						// Auto is handled like Top.
						bool top = placement == Placement.Auto || placement == Placement.Top;
						start.y = end.y = top ? highStart.y : highEnd.y;
						// Top Outside and Bottom Inside both move the label upward. Example:
						// anchor y 100, offset 5, height 20, clip top 90 gives end y 95, but 75 <
						// 90, so end y becomes 110 and the center y 100.
						if (top != inside)
						{
							end.y -= offset;
							if (end.y - size.height < clip.top)
								end.y = clip.top + size.height;
							centerPos.y = end.y - size.height / 2d;
						}
						else
						{
							end.y += offset;
							if (end.y + size.height > clip.bottom)
								end.y = clip.bottom - size.height;
							centerPos.y = end.y + size.height / 2d;
						}
						break;
					case Placement.Left:
					case Placement.Right:
						left = placement == Placement.Left;
						if (left)
						{
							start.x = end.x = xy.left;
							// Without an open tick, the y stays at the rectangle center.
							if (_hlocPointView()._openStart() != null)
								start.y = end.y = centerPos.y = _hlocPointView()._openStart().y;
						}
						else
						{
							start.x = end.x = xy.right;
							if (_hlocPointView()._closeStart() != null)
								start.y = end.y = centerPos.y = _hlocPointView()._closeStart().y;
						}
						// Left Outside and Right Inside both move the label leftward, clamped so
						// the text stays within clip.
						if (inside != left)
						{
							end.x -= offset;
							if (end.x - size.width < clip.left)
								end.x = clip.left + size.width;
							centerPos.x = end.x - size.width / 2d;
						}
						else
						{
							end.x += offset;
							if (end.x + size.width > clip.right)
								end.x = clip.right - size.width;
							centerPos.x = end.x + size.width / 2d;
						}
						break;
				}
			}

			_startPoint = start;
			_endPoint = end;
			// The text rectangle is centered on centerPos with the measured size.
			this._textView()._layout(render, new Rect(centerPos.x - size.width / 2d, centerPos.y - size.height / 2d, size.width, size.height), context);
		}
		/// <summary>
		/// An explicit Inside or Outside is swapped when the offset is negative. Auto picks the
		/// default side (Outside for a positive offset, Inside for a negative one) unless the label
		/// would then cross the plot edge, in which case it picks the opposite side.
		/// </summary>
		private TextPosition _resolvePosition(TextPosition position, Placement placement, IRectangle pointRectangle, IRectangle plotRectangle, double offset, ISize size)
		{
			if (position == TextPosition.Center)
			{
				return TextPosition.Center;
			}
			if (position != TextPosition.Auto)
			{
				if (position == TextPosition.Inside)
				{
					return offset < 0d ? TextPosition.Outside : TextPosition.Inside;
				}
				return offset < 0d ? TextPosition.Inside : TextPosition.Outside;
			}
			bool negative = offset < 0d;
			if (negative)
			{
				offset = -offset;
			}
			IPoint highStart = _hlocPointView()._highLowStart();
			IPoint highEnd = _hlocPointView()._highLowEnd();
			IPoint centerPos = pointRectangle.center;
			switch (placement)
			{
				case Placement.Auto:
				case Placement.Top:
					if (negative)
					{
						// Example: highStart y 30, offset 10, height 25, plot top 0: 30-10-25 = -5
						// < 0, so Inside.
						return highStart.y + offset + size.height > plotRectangle.bottom ? TextPosition.Outside : TextPosition.Inside;
					}
					return highStart.y - offset - size.height < plotRectangle.top ? TextPosition.Inside : TextPosition.Outside;
				case Placement.Bottom:
					if (negative)
					{
						return highEnd.y - offset - size.height < plotRectangle.top ? TextPosition.Outside : TextPosition.Inside;
					}
					return highEnd.y + offset + size.height > plotRectangle.bottom ? TextPosition.Inside : TextPosition.Outside;
				case Placement.Left:
					if (negative)
					{
						return centerPos.x + offset + size.width > plotRectangle.right ? TextPosition.Outside : TextPosition.Inside;
					}
					return centerPos.x - offset - size.width < plotRectangle.left ? TextPosition.Inside : TextPosition.Outside;
				case Placement.Right:
					if (negative)
					{
						return centerPos.x - offset - size.width < plotRectangle.left ? TextPosition.Outside : TextPosition.Inside;
					}
					return centerPos.x + offset + size.width > plotRectangle.right ? TextPosition.Inside : TextPosition.Outside;
				default:
					// _layoutLabel has no case for an unlisted placement, so the label stays at
					// the rectangle center.
					return TextPosition.Auto;
			}
		}
		private bool _hasHighLow()
		{
			IHlocPointView pt = _hlocPointView();
			IPoint higStart = pt._highLowStart();
			IPoint highEnd = pt._highLowEnd();
			if (higStart!= null && highEnd != null)
				return true;
			return false;
		}
		/// <summary>
		/// The incoming rectangle is replaced by the point's own rectangle. Side choice uses the
		/// plot rectangle, while clamping uses the data-labels rectangle.
		/// </summary>
		override protected void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			if (!this._hasHighLow())
			{
				_visible = false;
				return;
			}
			var plotView = _hlocPointView()._getPlotView() as ICartesianPlotView;
			rectangle = _hlocPointView()._rectangle();
			var parent_reactangle = plotView._getLayoutView()._dataLabelsRectangle();
			// Width is limited to maxWidth and height is unbounded.
			var size = _measure(render, new Size(maxWidth, Double.MaxValue)).Size;
			var offset = __option.offset;
			var pos = _position();
			var placement = __option.placement;
			var nextPos = _resolvePosition(pos, placement, rectangle, plotView._rectangle(),offset,size);
			_layoutLabel(render, context, nextPos,placement, offset, size, parent_reactangle);
		}
	}
}
