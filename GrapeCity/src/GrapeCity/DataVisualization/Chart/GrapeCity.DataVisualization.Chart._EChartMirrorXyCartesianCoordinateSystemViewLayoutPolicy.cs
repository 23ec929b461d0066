/*
 * Lays out a mirrored XY cartesian plot in which each horizontal axis covers only half of the
 * plot's logical width. A forward-direction axis gets the right half, and any other axis gets the
 * left half. _setHorizontalAxisRange maps the axis scale onto that half. _layoutHorizontalAxisView
 * builds the matching half-width rectangle and places it vertically, either at the vertical axis's
 * pixel value for the axis origin or at the padded plot edge, then runs the axis's own layout. The
 * context's content rectangle, and the other-side rectangle when there is one, are set only around
 * that layout call and cleared afterwards.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _EChartMirrorXyCartesianCoordinateSystemViewLayoutPolicy : _EChartXyCartesianCoordinateSystemViewLayoutPolicy
    {
        public _EChartMirrorXyCartesianCoordinateSystemViewLayoutPolicy(ICoordinateSystemLayoutOption layoutOption)
            : base(layoutOption)
        {
        }

        /// <summary>
        /// Maps the axis scale onto one half of the logical plot width. For example, with left 0,
        /// width 400 and right 400, a forward axis gets [200, 400] and any other axis gets [0,
        /// 200]. When scaleDirty is set the range goes through _setRange; otherwise the same range
        /// goes through _internalSetRange.
        /// </summary>
        protected override void _setHorizontalAxisRange(ILineAxisView horizontalAxisView, IRectangle plotLogicRect, bool scaleDirty)
        {
            // Only an explicit true selects the right half; every other result takes the left
            // half.
            if (horizontalAxisView._getIsForwardDirection() == true)
            {
                if (scaleDirty)
                {
                    horizontalAxisView._scaleModel._setRange(new List<double>() { plotLogicRect.left + plotLogicRect.width * 0.5, plotLogicRect.right });
                }
                else
                {
                    horizontalAxisView._scaleModel._internalSetRange(new List<double>() { plotLogicRect.left + plotLogicRect.width * 0.5, plotLogicRect.right });
                }
            }
            else
            {
                if (scaleDirty)
                {
                    horizontalAxisView._scaleModel._setRange(new List<double>() { plotLogicRect.left, plotLogicRect.right - plotLogicRect.width * 0.5 });
                }
                else
                {
                    horizontalAxisView._scaleModel._internalSetRange(new List<double>() { plotLogicRect.left, plotLogicRect.right - plotLogicRect.width * 0.5 });
                }
            }
        }

        protected override void _layoutHorizontalAxisView(ILineAxisView axisView, IRender render, IRectangle rectangle, IRenderContext context, _Padding padding, IRectangle plotLogicRect, IRectangle plotRect, ILineAxisView verticalBaseAxisView)
        {
            // Heights are measured against the full logical width and the available height.
            // Element 0 is the axis's own height and element 1 is the height of its other side.
            var s = new Size(plotLogicRect.width, rectangle.height);
            var axisViewHeights = _getHorizontalAxisViewHeight(axisView, s, render);
            var topHeight = axisViewHeights[0];
            var bottomHeight = axisViewHeights[1];

            var origin = axisView._getAcutalOrigin();
            var viewPosition = axisView.getViewPosition();
            var labelPosition = axisView.getLabelPosition();

            bool hasOtherSide = axisView._hasOtherSide();

            // 根据padding重新计算原点{ left, top ,right ,bottom }
            var rectPadding = _calcLayoutRect(rectangle, padding);

            // 按 标线 计算想要的top
            double? rectTopByXandY = null;

            // 只有在yAxis确定的情况下，xAxis才根据y轴的值计算rectTopByXandY
            if (origin != null && verticalBaseAxisView != null)
            {
                // Turns the origin into a pixel position on the vertical axis, so the horizontal
                // axis can sit on that line instead of the plot edge.
                rectTopByXandY = verticalBaseAxisView._scaleModel._value(origin);
            }
            // The top coordinate is filled in below. It stays 0 when the view position is neither
            // Top nor Bottom.
            var topRect = axisView._getIsForwardDirection() == true ?
                new Rect(plotLogicRect.left + plotLogicRect.width * 0.5, 0, plotLogicRect.width * 0.5, topHeight) :
                new Rect(plotLogicRect.left, 0, plotLogicRect.width * 0.5, topHeight);

            // Unlike topRect, the other-side rectangle spans the full logical width.
            var bottomRect = hasOtherSide ? new Rect(plotLogicRect.left, 0, plotLogicRect.width, bottomHeight) : null;

            if (rectTopByXandY != null)
            {
                if (viewPosition == Position.Top)
                {
                    // A top-positioned axis ends at the origin line. For example, an origin at 300
                    // with a height of 20 gives a top of 280.
                    topRect.top = rectTopByXandY.Value - topHeight;
                }
                else if (viewPosition == Position.Bottom)
                {
                    topRect.top = rectTopByXandY.Value;
                }
            }
            else
            {
                if (viewPosition == Position.Top)
                {
                    topRect.top = rectPadding.top - topHeight;
                }
                else if (viewPosition == Position.Bottom)
                {
                    topRect.top = rectPadding.bottom;
                }
            }

            // The other side is placed by the label position rather than the view position, and
            // always against the padded edges.
            if (bottomRect != null)
            {
                if (labelPosition == Position.Top)
                {
                    bottomRect.top = rectPadding.top - bottomHeight;
                }
                else if (labelPosition == Position.Bottom)
                {
                    bottomRect.top = rectPadding.bottom;
                }
            }

            // Combines the logical horizontal extent with the real plot height, for use by the
            // axis layout.
            context._lineCartesianCoordinateSystemContent = new Rect(plotLogicRect.left, plotLogicRect.top, plotLogicRect.width, plotRect.height);

            // The other-side rectangle is visible only during this layout call and is reset to
            // null right after it.
            if (hasOtherSide)
            {
                context._otherSideRect = bottomRect;
                axisView._layout(render, topRect, context);
                context._otherSideRect = null;
            }
            else
            {
                axisView._layout(render, topRect, context);
            }

            // Cleared so that layouts running after this one do not see a stale content rectangle.
            context._lineCartesianCoordinateSystemContent = null;
        }
    }
}
