/*
 * Lays out a mirrored XY cartesian chart in which each horizontal axis flagged as mirror gets half
 * of the plot width: forward-direction axes take the right half and the rest take the left half. A
 * vertical axis paired with a mirror horizontal axis is placed at the centre of the plot instead
 * of at an edge. Each override handles only the mirror case and passes every other case to the
 * base policy. The layout methods set fields on the shared render context before each axis
 * `_layout` call and reset them to null afterwards, so those values apply only to that one call.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultMirrorXyCartesianCoordinateSystemViewLayoutPolicy
        : _DefaultXyCartesianCoordinateSystemViewLayoutPolicy
    {
        /// <summary>
        /// Accepts the view only when it is an XY cartesian view, its layout type is "MirrorXy",
        /// its definition type is "MirrorCartesianXy", and at least one horizontal axis is a
        /// mirror. In every other case it returns null. The string checks are exact, case-sensitive
        /// comparisons.
        /// </summary>
        protected override IXyCartesianCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view)
        {
            if (view is ICartesianCoordinateSystemView && view is IXyCartesianCoordinateSystemView cscv)
            {
                if (cscv._getLayoutType() == "MirrorXy"
                    && cscv._getDefinition()._type == "MirrorCartesianXy"
                    && ArrayExtension.some(cscv._getHorizontalAxisViews(), axis => axis._isMirror()))
                {
                    return cscv;
                }
            }

            return null;
        }

        /// <summary>
        /// Confines a mirror axis's scale to one half of the plot. For example, with left 100 and
        /// width 400 (right 500), a forward axis gets [300, 500] and any other gets [100, 300].
        /// `scaleDirty` picks `_setRange` over `_internalSetRange`; the range is the same either
        /// way.
        /// </summary>
        protected override void _setHorizontalAxisRange(ILineAxisView horizontalAxisView, IRectangle plotRect, bool scaleDirty)
        {
            if (horizontalAxisView._isMirror())
            {
                bool? b = horizontalAxisView._getIsForwardDirection();
                // A null direction fails this test, so an axis with no direction is treated like a
                // reverse axis and takes the left half.
                if (b == true)
                {
                    if (scaleDirty)
                    {
                        horizontalAxisView._scaleModel._setRange(new List<double>() { plotRect.left + plotRect.width * 0.5, plotRect.right });
                        return;
                    }
                    else
                    {
                        horizontalAxisView._scaleModel._internalSetRange(new List<double>() { plotRect.left + plotRect.width * 0.5, plotRect.right });
                        return;
                    }
                }
                else
                {
                    if (scaleDirty)
                    {
                        horizontalAxisView._scaleModel._setRange(new List<double>() { plotRect.left, plotRect.right - plotRect.width * 0.5 });
                        return;
                    }
                    else
                    {
                        horizontalAxisView._scaleModel._internalSetRange(new List<double>() { plotRect.left, plotRect.right - plotRect.width * 0.5 });
                        return;
                    }
                }
            }

            base._setHorizontalAxisRange(horizontalAxisView, plotRect, scaleDirty);
        }

        /// <summary>
        /// Lays out a mirror axis inside its half of the plot. It repeats measure and layout up to
        /// the axis's layout count, stopping early once labels no longer overlap. `rangeRect` is
        /// returned untouched, unlike the vertical override, which widens it.
        /// </summary>
        protected override IRectangle _layoutHorizontalAxisView(ILineAxisView axisView, IRender render, IRectangle rectangle, IRenderContext context, IRectangle rangeRect, IRectangle plotRect, IRectangle realPlotRect, ILineAxisView otherAxisView)
        {
            if (axisView._isMirror())
            {
                var y1 = realPlotRect.top;
                double y2 = realPlotRect.bottom;
                var count = axisView._getLayoutCount();
                double restHeight = 0, restLabelHeight = 0;
                double? actualOrigin = axisView._getAcutalOrigin();
                var position = axisView.getViewPosition();
                var labelPosition = axisView.getLabelPosition();
                var hasOtherSide = axisView._hasOtherSide();
                // The x position and width match the halves chosen by `_setHorizontalAxisRange`:
                // left edge for reverse axes, plot centre for forward axes.
                double width = plotRect.width * 0.5;
                double x = plotRect.left;
                var b = axisView._getIsForwardDirection();

                if (b == true)
                {
                    x = plotRect.left + width;
                }

                for (var i = 0; i < count; i++)
                {
                    // The axis is measured again on every pass because `_autoAngle`, changed at
                    // the end of the previous pass, can change the label size.
                    double suggestHeight = axisView._getSuggestHeight(rectangle.height);
                    var measureResult = axisView._measure(render, new Size(width, suggestHeight));
                    // When labels are drawn on the other side, only the line part's height is
                    // capped by the suggestion. The label height is kept uncapped, because it
                    // sizes the separate other-side rectangle.
                    if (hasOtherSide)
                    {
                        restHeight = (measureResult._linesSize.height > suggestHeight ? suggestHeight : measureResult._linesSize.height);
                        restLabelHeight = measureResult._lablesSize.height;
                    }
                    else
                    {
                        restHeight = (measureResult.Size.height > suggestHeight ? suggestHeight : measureResult.Size.height);
                    }
                    double? forceHeight = axisView._getForceHeight(rectangle.height);
                    // A forced height replaces the measured height.
                    if (forceHeight.HasValue)
                    {
                        forceHeight = axisView._getForceHeight(rectangle.height);
                        restHeight = forceHeight.Value;
                    }

                    double y = y1;
                    // With an origin, the axis sits where the other axis maps that origin, falling
                    // back to the plot edge when `_value` gives null. With an origin but no other
                    // axis, y stays at the top with the measured height.
                    if (actualOrigin.HasValue)
                    {
                        if (otherAxisView != null)
                        {
                            var origin = otherAxisView._scaleModel._value(actualOrigin);
                            switch (position)
                            {
                                case Position.Bottom:
                                    y = origin ?? y2;
                                    break;
                                case Position.Top:
                                    // A top axis is lifted by its own height so that it ends at
                                    // the origin. For example, origin 250 and height 30 give y =
                                    // 220.
                                    y = (origin ?? y1) - restHeight;
                                    break;
                                // Positions other than top or bottom collapse the axis to a height
                                // of 1 at the top edge.
                                default:
                                    restHeight = 1;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        switch (position)
                        {
                            case Position.Bottom:
                                y = y2;
                                break;
                            case Position.Top:
                                y = y1 - restHeight;
                                break;
                            default:
                                restHeight = 1;
                                break;
                        }
                    }

                    IRectangle positionRect = new Rect(x, y, width, restHeight);
                    // The content rectangle spans only this axis's half of the plot, from the plot
                    // top, with the full height of the real plot.
                    context._lineCartesianCoordinateSystemContent = new Rect(x, plotRect.top, width, realPlotRect.height);
                    if (hasOtherSide)
                    {
                        double restY = y1;
                        // Any other label position leaves the label strip starting at the top of
                        // the real plot.
                        switch (labelPosition)
                        {
                            case Position.Top:
                                restY = y1 - restLabelHeight;
                                break;
                            case Position.Bottom:
                                restY = y2;
                                break;
                        }
                        context._otherSideRect = new Rect(x, restY, width, restLabelHeight);
                        axisView._layout(render, positionRect, context);
                        // Cleared right after layout so the rectangle does not carry over into
                        // later axis layouts through the shared context.
                        context._otherSideRect = null;
                    }
                    else
                    {
                        axisView._layout(render, positionRect, context);
                    }

                    context._lineCartesianCoordinateSystemContent = null;

                    // The loop stops after the last allowed pass, or as soon as a pass leaves no
                    // overlapping labels.
                    if (i == count - 1 || !axisView._isLabelViewsOverlapped())
                    {
                        break;
                    }

                    b = axisView._getIsForwardDirection();
                    // Forward (right-half) axes get the negated auto angle and the others the
                    // positive one, so labels on the two halves tilt with opposite signs on the
                    // next pass.
                    if (b == true)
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

            return base._layoutHorizontalAxisView(axisView, render, rectangle, context, rangeRect, plotRect, realPlotRect, otherAxisView);
        }

        /// <summary>
        /// Lays out a vertical axis whose partner is a mirror horizontal axis, placing it at the
        /// plot's centre rather than at its side. It then widens `rangeRect` in place by the label
        /// strip.
        /// </summary>
        protected override IRectangle _layoutVerticalAxisView(ILineAxisView axisView, IRender render, IRectangle rectangle, IRenderContext context, IRectangle rangeRect, IRectangle plotRect, IRectangle realPlotRect, ILineAxisView otherAxisView)
        {
            if (otherAxisView != null && otherAxisView._isMirror())
            {
                var x1 = rangeRect.left;
                double x2 = rangeRect.right;
                double restWidth = 0, restLabelWidth = 0;
                var position = axisView.getViewPosition();
                var labelPosition = axisView.getLabelPosition();
                bool hasOtherSide = axisView._hasOtherSide();
                double suggestWidth = axisView._getSuggestWidth(rectangle.width);
                var measureResult = axisView._measure(render, new Size(suggestWidth, plotRect.height));
                if (hasOtherSide)
                {
                    restWidth = (measureResult._linesSize.height > suggestWidth ? suggestWidth : measureResult._linesSize.height);
                    restLabelWidth = measureResult._lablesSize.height;
                }
                else
                {
                    restWidth = (measureResult.Size.height > suggestWidth ? suggestWidth : measureResult.Size.height);
                }
                double? forceWidth = axisView._getForceWidth(rectangle.width);
                if (forceWidth.HasValue)
                {
                    forceWidth = axisView._getForceWidth(rectangle.width);
                    restWidth = forceWidth.Value;
                }

                // Worked example: plot left 100, real width 400 and axis thickness 40. A left axis
                // starts at 260 so that it ends at the centre (300); a right axis starts at 300.
                double x = plotRect.left + realPlotRect.width * 0.5;
                switch (position)
                {
                    case Position.Left:
                        x -= restWidth;
                        break;
                    case Position.Right:
                        break;
                    // Positions other than left or right shrink the thickness to 1 and leave x at
                    // the centre.
                    default:
                        restWidth = 1;
                        break;
                }
                IRectangle positionRect = new Rect(x, plotRect.top, plotRect.height, restWidth);
                // The content rectangle covers the full real plot width, since the vertical axis
                // serves both halves.
                context._lineCartesianCoordinateSystemContent = new Rect(plotRect.left, plotRect.top, realPlotRect.width, plotRect.height);
                if (hasOtherSide)
                {
                    var restX = x1;
                    // Label strip x comes from the range edges, not the centre: left labels sit
                    // just outside `x1` and right labels start at `x2`. Any other position leaves
                    // it at `x1`.
                    switch (labelPosition)
                    {
                        case Position.Left:
                            restX = x1 - restLabelWidth;
                            break;
                        case Position.Right:
                            restX = x2;
                            break;
                    }
                    context._otherSideRect = new Rect(restX, plotRect.top, plotRect.height, restLabelWidth);
                    axisView._layout(render, positionRect, context);
                    context._otherSideRect = null;
                }
                else
                {
                    axisView._layout(render, positionRect, context);
                }
                context._lineCartesianCoordinateSystemContent = null;

                // Widens the range toward the label side by the label width. For example, range
                // 100 to 500 with 20 of labels on the left gives left 80 and width 420.
                if (hasOtherSide)
                {
                    switch (labelPosition)
                    {
                        case Position.Left:
                            x1 -= restLabelWidth;
                            break;
                        case Position.Right:
                            x2 += restLabelWidth;
                            break;
                    }
                }
                rangeRect.left = x1;
                rangeRect.width = x2 - x1;
                return rangeRect;
            }

            // Vertical axes without a mirror partner, including those with no partner at all, use
            // the base layout.
            return base._layoutVerticalAxisView(axisView, render, rectangle, context, rangeRect, plotRect, realPlotRect, otherAxisView);
        }
    }
}
