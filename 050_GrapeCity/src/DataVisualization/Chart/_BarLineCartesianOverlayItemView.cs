/*
 * Draws connector lines between consecutive data points of each series in a cartesian group,
 * joining adjacent bars, radial bar segments or funnel polygons. _drawView clips drawing to the
 * plot region, applies a cloned bar-line style, and walks each series' viewport point views in
 * pairs. _drawConnectedLine chooses the two endpoints from the point-view type, whether the axes
 * are swapped and whether each axis is reversed. It uses _isNegativeValue and _xor to decide which
 * edge holds a bar's value end. A pair of mixed or unrecognised point-view types draws nothing.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
	public class _BarLineCartesianOverlayItemView : _CartesianOverlayItemView<IBarLineCartesianOverlayView>
	{
		public _BarLineCartesianOverlayItemView(IBarLineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView)
			: base(overlayView, overlayGroupView)
		{
		}
		/// <summary>
		/// Nothing is laid out here; all geometry is read from the point views at draw time.
		/// </summary>
		protected override void _layoutContent(IRender render, IRenderContext context)
		{
		}
		protected override void _drawView(IRender render, IRenderContext context)
		{
			var svo = this;
			var cartesianGroupView = _overlayGroupView._getCartesianGroupView();
			// Connector lines are not labels, so the label render pass skips this view entirely.
			if (context._renderLabel)
			{
				return;
			}
			// The transform begun here is restored only after the whole clipped group has been
			// drawn.
			render.beginTransform();
			var clippingRegion = cartesianGroupView._getCartesianPlotView()._getClippingRegion();
			render.drawGroup(null, clippingRegion, null, new CallbackGroupContentDraw((groupRender) =>
			{
				#region set style
				{
					// A clone of the owner view's bar-line style is applied once to the group
					// render, so every connector in the group shares that style.
					var style = _StyleCloneMaker._styleCloneMaker._cloneOf(svo._ownerView._getBarLineStyle());
					_StyleUtility._applyStyle(groupRender, style);
				}
				#endregion
				#region draw connected lines
				foreach (var cartesianSeriesView in cartesianGroupView._getCartesianSeriesViews())
				{
					var pointViews = cartesianSeriesView._viewportPointViews();
					var len = pointViews.Count;
					// Pairs run (0,1), (1,2) and so on up to (len-2, len-1); a series with zero or
					// one point view yields no pair.
					for (var i = 0; i < len - 1; ++i)
					{
						var prePointView = pointViews.get(i);
						var curPointView = pointViews.get(i + 1);
						// Pairs that the series reports as not connected get no line.
						if (!cartesianSeriesView._getConnectedStatus(prePointView, curPointView))
						{
							continue;
						}
						svo._drawConnectedLine(groupRender, prePointView, curPointView);
					}
				}
				#endregion
			}));
			render.restoreTransform();
		}
		private void _drawConnectedLine(IRender render, IPointView prePointView, IPointView curPointView)
		{
			var cartesianGroupView = _overlayGroupView._getCartesianGroupView();
			var horizontalAxisView = cartesianGroupView._horizontalAxisView();
			var verticalAxisView = cartesianGroupView._verticalAxisView();
			var horizontalAxisScaleModel = horizontalAxisView._scaleModel;
			var verticalAxisScaleModel = verticalAxisView._scaleModel;
			var horizontalIsReversed = horizontalAxisScaleModel._getReversed();
			var verticalIsReversed = verticalAxisScaleModel._getReversed();
			IPoint p1 = null;
			IPoint p2 = null;
			// Funnel pairs take their endpoints from polygons rather than rectangles or angles, so
			// they are handled separately and return early.
			if (prePointView is _FunnelCartesianPointView
				&& curPointView is _FunnelCartesianPointView)
			{
				this._drawFunnelConnectedLine(render, (_FunnelCartesianPointView)prePointView, (_FunnelCartesianPointView)curPointView);
				return;
			}
			if (prePointView is _BarXyCartesianPointView
				&& curPointView is _BarXyCartesianPointView)
			{
				var preBarView = (_BarXyCartesianPointView)prePointView;
				var curBarView = (_BarXyCartesianPointView)curPointView;
				// With swapped axes the bars run horizontally, so the value end is a left or right
				// edge and the step between categories runs vertically.
				if (_swapAxes())
				{
					double x;
					// The value end is the left edge when exactly one of axis reversal and
					// negative value holds; a positive bar on an unreversed axis gives false, so
					// the right edge is used.
					if (this._xor(horizontalIsReversed, this._isNegativeValue((ICartesianPointView)preBarView)))
					{
						x = preBarView._rectangle().left;
					}
					else
					{
						x = preBarView._rectangle().right;
					}
					// The previous bar uses its top edge and the current bar uses its bottom edge,
					// with both flipped on a reversed vertical axis, so the line crosses the gap
					// between the bars.
					p1 = new Point(x, verticalIsReversed ? preBarView._rectangle().bottom : preBarView._rectangle().top);
					if (this._xor(horizontalIsReversed, this._isNegativeValue((ICartesianPointView)curBarView)))
					{
						x = curBarView._rectangle().left;
					}
					else
					{
						x = curBarView._rectangle().right;
					}
					p2 = new Point(x, verticalIsReversed ? curBarView._rectangle().top : curBarView._rectangle().bottom);
				}
				else
				{
					double y;
					// A bar's value end is its top unless exactly one of vertical reversal and
					// negative value holds. For example, unreversed axes with positive values 4
					// and 6 put p1 at the previous bar's top-right corner and p2 at the current
					// bar's top-left corner.
					if (this._xor(verticalIsReversed, this._isNegativeValue((ICartesianPointView)preBarView)))
					{
						y = preBarView._rectangle().bottom;
					}
					else
					{
						y = preBarView._rectangle().top;
					}
					p1 = new Point(horizontalIsReversed ? preBarView._rectangle().left : preBarView._rectangle().right, y);
					if (this._xor(verticalIsReversed, this._isNegativeValue((ICartesianPointView)curBarView)))
					{
						y = curBarView._rectangle().bottom;
					}
					else
					{
						y = curBarView._rectangle().top;
					}
					p2 = new Point(horizontalIsReversed ? curBarView._rectangle().right : curBarView._rectangle().left, y);
				}
			}
			else if (prePointView is IBarRadialCartesianPointView
				&& curPointView is IBarRadialCartesianPointView)
			{
				var prePointViewRadial = (IBarRadialCartesianPointView)prePointView;
				var curPointViewRadial = (IBarRadialCartesianPointView)curPointView;
				// Radial bars follow the same rules with angles in place of value edges. The start
				// angle, or the start angle plus the sweep, marks the value end, and the inner or
				// outer radius stands in for the facing category edges.
				if (_swapAxes())
				{
					double startAngle;
					if (this._xor(horizontalIsReversed, this._isNegativeValue((ICartesianPointView)prePointViewRadial)))
					{
						startAngle = prePointViewRadial._getStartAngle();
					}
					else
					{
						startAngle = prePointViewRadial._getStartAngle() + prePointViewRadial._getSweep();
					}
					double radius;
					{
						// Without reversal the previous segment uses its outer radius and the
						// current segment its inner radius; a reversed axis swaps the two.
						if (verticalIsReversed)
						{
							radius = prePointViewRadial._getInnerRadius();
						}
						else
						{
							radius = prePointViewRadial._getRadius();
						}
						p1 = prePointViewRadial._getPointCoordOnDonutShape(startAngle, radius);
					}
					if (this._xor(horizontalIsReversed, this._isNegativeValue((ICartesianPointView)curPointViewRadial)))
					{
						startAngle = curPointViewRadial._getStartAngle();
					}
					else
					{
						startAngle = curPointViewRadial._getStartAngle() + curPointViewRadial._getSweep();
					}
					{
						if (verticalIsReversed)
						{
							radius = curPointViewRadial._getRadius();
						}
						else
						{
							radius = curPointViewRadial._getInnerRadius();
						}
						p2 = curPointViewRadial._getPointCoordOnDonutShape(startAngle, radius);
					}
				}
				else
				{
					double startAngle;
					if (this._xor(verticalIsReversed, this._isNegativeValue((ICartesianPointView)prePointViewRadial)))
					{
						startAngle = prePointViewRadial._getStartAngle();
					}
					else
					{
						startAngle = prePointViewRadial._getStartAngle() + prePointViewRadial._getSweep();
					}
					double radius;
					{
						if (horizontalIsReversed)
						{
							radius = prePointViewRadial._getInnerRadius();
						}
						else
						{
							radius = prePointViewRadial._getRadius();
						}
						p1 = prePointViewRadial._getPointCoordOnDonutShape(startAngle, radius);
					}
					if (this._xor(verticalIsReversed, this._isNegativeValue((ICartesianPointView)curPointViewRadial)))
					{
						startAngle = curPointViewRadial._getStartAngle();
					}
					else
					{
						startAngle = curPointViewRadial._getStartAngle() + curPointViewRadial._getSweep();
					}
					{
						if (horizontalIsReversed)
						{
							radius = curPointViewRadial._getRadius();
						}
						else
						{
							radius = curPointViewRadial._getInnerRadius();
						}
						p2 = curPointViewRadial._getPointCoordOnDonutShape(startAngle, radius);
					}
				}
			}
			// Only matching bar or radial pairs set both endpoints; any other pairing leaves them
			// null, so nothing is drawn.
			if (p1 != null
				&& p2 != null)
			{
				render.drawLine(p1.x, p1.y, p2.x, p2.y, null, null);
			}
		}
		private void _drawFunnelConnectedLine(IRender render, _FunnelCartesianPointView prePointView, _FunnelCartesianPointView curPointView)
		{
			IPoint p1 = null;
			IPoint p2 = null;
			// A point view without a funnel polygon contributes no endpoint, and the line is then
			// skipped.
			if (prePointView._getFunnelPolygon() != null)
			{
				// The line runs from the previous polygon's top-right corner to the current
				// polygon's top-left corner.
				p1 = prePointView._getFunnelPolygon().rightTop;
			}
			if (curPointView._getFunnelPolygon() != null)
			{
				p2 = curPointView._getFunnelPolygon().leftTop;
			}
			if (p1 != null
				&& p2 != null)
			{
				render.drawLine(p1.x, p1.y, p2.x, p2.y, null, null);
			}
		}
		private bool _isNegativeValue(ICartesianPointView pointView)
		{
			// A range point counts as negative when its value falls below the previous value, with
			// missing values read as 0. For example, 3 after 5 is negative, while a null value
			// after -2 reads as 0 < -2 and is not.
			if (pointView._isRangePointView())
			{
				var displayValue = pointView._getDisplayValue();
				if (displayValue != null)
				{
					double currentValue;
					{
						var value = displayValue.value;
						if (value.HasValue)
						{
							currentValue = value.Value;
						}
						else
						{
							currentValue = 0;
						}
					}
					double previousValue;
					{
						var previous = displayValue.previous;
						if (previous.HasValue)
						{
							previousValue = previous.Value;
						}
						else
						{
							previousValue = 0;
						}
					}
					return currentValue < previousValue;
				}
			}
			// Range points without a display value, and all other points, fall back to the view's
			// own positive flag.
			return !pointView._isPositive();
		}
		private bool _xor(bool a, bool b)
		{
			// Equal inputs give false; otherwise exactly one input is true, so a | b is true,
			// which makes this an exclusive or.
			if (a == b)
			{
				return false;
			}
			return a | b;
		}
	}
}
