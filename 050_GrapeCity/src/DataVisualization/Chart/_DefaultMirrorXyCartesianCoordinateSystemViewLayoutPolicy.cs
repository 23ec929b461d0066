/*
 * Lays out a mirrored XY Cartesian chart, in which a mirror horizontal axis fills only one half of
 * the plot width and the vertical axis stands on the centre line between the two halves.
 * _convertCoordinateSystemView decides which views this policy takes on. The range and layout
 * overrides then place mirror axes and hand non-mirror cases to the base policy. The axis's
 * forward direction picks the half: true takes the right half, while false or null takes the left.
 * Context fields are set just before each axis _layout call and reset to null right after it.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Toolbox;
using GrapeCity.DataVisualization.Infrastructure;
namespace GrapeCity.DataVisualization.Chart
{
	public class _DefaultMirrorXyCartesianCoordinateSystemViewLayoutPolicy : _DefaultXyCartesianCoordinateSystemViewLayoutPolicy
	{
		/// <summary>
		/// Returns the view only when it is an XY Cartesian view with layout type "MirrorXy",
		/// definition type "MirrorCartesianXy" and at least one mirror horizontal axis; in every
		/// other case it returns null.
		/// </summary>
		protected override IXyCartesianCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view)
		{
			if (!(view is ICartesianCoordinateSystemView))
				return null;
			if (!(view is IXyCartesianCoordinateSystemView))
				return null;
			var result = view as IXyCartesianCoordinateSystemView;
			if (result._getLayoutType() != "MirrorXy")
				return null;
			if (result._getDefinition()._type != "MirrorCartesianXy")
				return null;
			if (result._getHorizontalAxisViews().some(a => a._isMirror()))
				return result;
			return null;
		}
		protected override void _setHorizontalAxisRange(ILineAxisView horizontalAxisView, IRectangle plotRect, bool scaleDirty)
		{
			// Example: plotRect with left 0, width 400 and right 400 gives a range of [200, 400]
			// when forward and [0, 200] otherwise. scaleDirty only chooses between _setRange and
			// _internalSetRange, which get the same values.
			if (horizontalAxisView._isMirror())
			{
				bool? forwardDirection = horizontalAxisView._getIsForwardDirection();
				if (forwardDirection == true)
				{
					if (scaleDirty)
					{
						horizontalAxisView._scaleModel._setRange(new List<double> { plotRect.left + (plotRect.width) * 0.5, plotRect.right });
					}
					else
					{
						horizontalAxisView._scaleModel._internalSetRange(new List<double> { plotRect.left + (plotRect.width) * 0.5, plotRect.right });
					}
				}
				else
				{
					if (scaleDirty)
					{
						horizontalAxisView._scaleModel._setRange(new List<double> { plotRect.left, plotRect.right - (plotRect.width) * 0.5 });
					}
					else
					{
						horizontalAxisView._scaleModel._internalSetRange(new List<double> { plotRect.left, plotRect.right - (plotRect.width) * 0.5 });
					}
				}
				return;
			}
			base._setHorizontalAxisRange(horizontalAxisView, plotRect, scaleDirty);
		}
		protected override IRectangle _layoutHorizontalAxisView(ILineAxisView axisView, IRender render, IRectangle rectangle, IRenderContext context, IRectangle rangeRect, IRectangle plotRect, IRectangle realPlotRect, ILineAxisView otherAxisView)
		{
			if (!axisView._isMirror())
				return base._layoutHorizontalAxisView(axisView, render, rectangle, context, rangeRect, plotRect, realPlotRect, otherAxisView);
			// realPlotRect supplies the vertical anchors of the axis band, and plotRect supplies
			// the half-width strip it occupies.
			double top = realPlotRect.top;
			double bottom = realPlotRect.bottom;
			double count = axisView._getLayoutCount();
			double svgHeight = 0;
			double svgLabelHeight = 0;
			double? actualOrigin = axisView._getAcutalOrigin();
			Position viewPos = axisView.getViewPosition();
			Position labelPos = axisView.getLabelPosition();
			bool hasOtherSide = axisView._hasOtherSide();
			// Uses the same half as _setHorizontalAxisRange: left 0 and width 400 give svgWidth
			// 200, with x at 200 when forward and at 0 otherwise.
			double svgWidth = plotRect.width * 0.5;
			double x = plotRect.left;
			bool? forwardDirection = axisView._getIsForwardDirection();
			if (forwardDirection == true)
			{
				x = plotRect.left + svgWidth;
			}
			// Each pass measures and lays out the axis again; a later pass runs only when labels
			// overlapped, and it first sets a new label angle.
			for (int i = 0; i < count; i++)
			{
				var minHeight = axisView._getSuggestHeight(rectangle.height);
				IAxisViewMetricsResult validSize = axisView._measure(render, new Size(svgWidth, minHeight));
				if (hasOtherSide)
				{
					// When the axis has another side, only the line part is capped at minHeight,
					// and the label height is kept apart for the other-side rect.
					svgHeight = validSize._linesSize.height > minHeight ? minHeight : validSize._linesSize.height;
					svgLabelHeight = validSize._lablesSize.height;
				}
				else
				{
					svgHeight = validSize._size.height > minHeight ? minHeight : validSize._size.height;
				}
				if (axisView._getForceHeight(rectangle.height).HasValue)
				{
					var forceHeight = axisView._getForceHeight(rectangle.height);
					svgHeight = (double)forceHeight.Value;
				}
				double svgTop = top;
				// With an origin and another axis, the band is anchored at the origin's pixel on
				// that axis's scale, or at bottom or above top if that value is null. With an
				// origin but no other axis, svgTop stays at top. Positions other than Top and
				// Bottom shrink the height to 1.
				if (actualOrigin.HasValue)
				{
					if (otherAxisView != null)
					{
						double? originValue = otherAxisView._scaleModel._value(actualOrigin);
						if (viewPos == Position.Bottom)
						{
							svgTop = originValue.HasValue ? (double)originValue.Value : bottom;
						}
						else if (viewPos == Position.Top)
						{
							svgTop = originValue.HasValue ? (double)(originValue - svgHeight).Value : top - svgHeight;
						}
						else
						{
							svgHeight = 1;
						}
					}
				}
				else
				{
					if (viewPos == Position.Bottom)
					{
						svgTop = bottom;
					}
					else if (viewPos == Position.Top)
					{
						svgTop = top - svgHeight;
					}
					else
					{
						svgHeight = 1;
					}
				}
				IRectangle layoutRect = new Rect(x, svgTop, svgWidth, svgHeight);
				// During _layout the content rect covers this axis's half across the whole real
				// plot height.
				context._lineCartesianCoordinateSystemContent = new Rect(x, plotRect.top, svgWidth, realPlotRect.height);
				if (hasOtherSide)
				{
					double otherTop = top;
					if (labelPos == Position.Top)
					{
						otherTop = top - svgLabelHeight;
					}
					else if (labelPos == Position.Bottom)
					{
						otherTop = bottom;
					}
					// Labels sit above the plot top for Top and start at the bottom for Bottom;
					// other label positions keep top.
					context._otherSideRect = new Rect(x, otherTop, svgWidth, svgLabelHeight);
					axisView._layout(render, layoutRect, context);
					context._otherSideRect = null;
				}
				else
				{
					axisView._layout(render, layoutRect, context);
				}
				context._lineCartesianCoordinateSystemContent = null;
				// Stops after the last allowed pass or once labels no longer overlap; in this path
				// rangeRect comes back unchanged.
				if (i == count - 1 || !axisView._isLabelViewsOverlapped())
				{
					return rangeRect;
				}
				// The rotation sign follows the direction: forward halves get a negative angle and
				// the others a positive one.
				forwardDirection = axisView._getIsForwardDirection();
				if (forwardDirection == true)
				{
					axisView._autoAngle = -axisView._autoChangeAngle();
				}
				else
				{
					axisView._autoAngle = axisView._autoChangeAngle();
				}
			}
			return rangeRect;
		}
		protected override IRectangle _layoutVerticalAxisView(ILineAxisView axisView, IRender render, IRectangle rectangle, IRenderContext context, IRectangle rangeRect, IRectangle plotRect, IRectangle realPlotRect, ILineAxisView otherAxisView)
		{
			// The vertical axis moves to the centre only when the horizontal axis passed in is a
			// mirror axis.
			if (otherAxisView == null || !otherAxisView._isMirror())
				return base._layoutVerticalAxisView(axisView, render, rectangle, context, rangeRect, plotRect, realPlotRect, otherAxisView);
			double left = rangeRect.left;
			double right = rangeRect.right;
			double svgWidth = 0;
			double svgLabelWidth = 0;
			Position viewPos = axisView.getViewPosition();
			Position labelPos = axisView.getLabelPosition();
			bool hasOtherSide = axisView._hasOtherSide();
			var suggestWidth = axisView._getSuggestWidth(rectangle.width);
			IAxisViewMetricsResult validSize = axisView._measure(render, new Size(suggestWidth, plotRect.height));
			if (hasOtherSide)
			{
				// Here measured heights serve as the axis thickness, and the layout rects below
				// pass plot height as width and thickness as height.
				svgWidth = validSize._linesSize.height > suggestWidth ? suggestWidth : validSize._linesSize.height;
				svgLabelWidth = validSize._lablesSize.height;
			}
			else
			{
				svgWidth = validSize._size.height > suggestWidth ? suggestWidth : validSize._size.height;
			}
			double? forceWidth = axisView._getForceWidth(rectangle.width);
			if (forceWidth.HasValue)
			{
				forceWidth = axisView._getForceWidth(rectangle.width);
				svgWidth = (double)forceWidth.Value;
			}
			// Centre line example: left 0 with real width 400 gives 200. Left subtracts svgWidth
			// so the band ends at the centre, Right starts the band there, and any other position
			// makes the thickness 1.
			double svgLeft = plotRect.left + (realPlotRect.width) * 0.5;
			if (viewPos == Position.Left)
			{
				svgLeft -= svgWidth;
			}
			else if (viewPos != Position.Right)
			{
				svgWidth = 1;
			}
			IRectangle layoutRect = new Rect(svgLeft, plotRect.top, plotRect.height, svgWidth);
			context._lineCartesianCoordinateSystemContent = new Rect(plotRect.left, plotRect.top, realPlotRect.width, plotRect.height);
			if (hasOtherSide)
			{
				double otherLeft = left;
				if (labelPos == Position.Left)
				{
					otherLeft = left - svgLabelWidth;
				}
				else if (labelPos == Position.Right)
				{
					otherLeft = right;
				}
				context._otherSideRect = new Rect(otherLeft, plotRect.top, plotRect.height, svgLabelWidth);
				axisView._layout(render, layoutRect, context);
				context._otherSideRect = null;
			}
			else
			{
				axisView._layout(render, layoutRect, context);
			}
			context._lineCartesianCoordinateSystemContent = null;
			// Only the labels on the other side widen rangeRect, because the centred band itself
			// takes no edge space. Example: left 10, right 390 and 20 for Right labels give a
			// width of 400.
			if (hasOtherSide)
			{
				if (labelPos == Position.Right)
				{
					right += svgLabelWidth;
				}
				else if (labelPos == Position.Left)
				{
					left -= svgLabelWidth;
				}
			}
			// rangeRect is changed in place as well as returned, so the caller's rectangle sees
			// the new edges.
			rangeRect.left = left;
			rangeRect.width = right - left;
			return rangeRect;
		}
	}
}
