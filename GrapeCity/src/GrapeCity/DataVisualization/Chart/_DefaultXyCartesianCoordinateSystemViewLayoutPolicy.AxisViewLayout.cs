/*
 * Positions line axis views around a Cartesian plot and grows a shared band rectangle to cover the
 * space they take. Each method reads the band's current edges from axisRangeRect and measures the
 * axis through ComputeAxisHeights or ComputeAxisWidths into a main-side and an other-side size. It
 * then picks where the main side starts, either beside the band edge or at the pixel of the axis
 * origin on the crossing base axis, and calls the axis view's _layout with context fields set only
 * for that call. Finally it pushes the band edges outward by the space used and writes them back
 * into axisRangeRect, which it returns. Horizontal axes may be measured and laid out again when
 * labels overlap, while vertical axes are laid out once.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using Ts = GrapeCity.DataVisualization.TypeScript;
    public partial class _DefaultXyCartesianCoordinateSystemViewLayoutPolicy : GrapeCity.DataVisualization.Chart._BaseCoordinateSystemViewLayoutPolicy<GrapeCity.DataVisualization.Chart.IXyCartesianCoordinateSystemView>
    {
        /// <summary>
        /// Lays out a horizontal axis view below or above the band and returns axisRangeRect with
        /// its top and height widened by the space used. The loop allows up to _getLayoutCount
        /// passes. A pass ends the loop when it is the last one or when labels no longer overlap;
        /// otherwise the axis picks a new auto angle and is measured again.
        /// </summary>
        protected virtual GrapeCity.DataVisualization.Chart.IRectangle _layoutHorizontalAxisView(GrapeCity.DataVisualization.Chart.ILineAxisView axisView, GrapeCity.DataVisualization.Chart.IRender render, GrapeCity.DataVisualization.Chart.IRectangle rectangle, GrapeCity.DataVisualization.Chart.IRenderContext context, GrapeCity.DataVisualization.Chart.IRectangle axisRangeRect, GrapeCity.DataVisualization.Chart.IRectangle plotLogicRect, GrapeCity.DataVisualization.Chart.IRectangle realPlotRect, GrapeCity.DataVisualization.Chart.ILineAxisView verticalBaseAxisView)
        {
            // top and bottom are the band's current edges: axes placed above move top up, and axes
            // placed below move bottom down.
            var top = axisRangeRect.top;
            var bottom = axisRangeRect.bottom;
            var axisViewCount = axisView._getLayoutCount();
            var axisViewBottomWidth = 0d;
            var axisViewTopWidth = 0d;
            // Axis heights are measured against the plot's logical width and the full available
            // height.
            var axisViewSize = new GrapeCity.DataVisualization.Chart.Size(plotLogicRect.width, rectangle.height);
            for (var i = 0; (i) < (axisViewCount); i++)
            {
                // widths holds the main-side height and the other-side height, and it is
                // recomputed each pass because the label angle may have changed.
                var widths = this.ComputeAxisHeights(axisView, axisViewSize, render);
                axisViewBottomWidth = Ts.ArrayExtension.@get(widths, 0);
                axisViewTopWidth = Ts.ArrayExtension.@get(widths, 1);
                var actualOrigin = axisView._getAcutalOrigin();
                var bottomPosition = axisView.getViewPosition();
                var topPosition = axisView.getLabelPosition();
                var hasOtherSide = axisView._hasOtherSide();
                var top_ = top;
                // Without an origin the axis sits outside the band: at bottom for Bottom, or its
                // own height above top for Top. For any other position top_ stays at top and the
                // height is forced to 1.
                if (!(actualOrigin.HasValue))
                {
                    if ((bottomPosition) == (GrapeCity.DataVisualization.Options.Position.Bottom))
                    {
                        top_ = bottom;
                    }
                    else if ((bottomPosition) == (GrapeCity.DataVisualization.Options.Position.Top))
                    {
                        top_ = ((top) - (axisViewBottomWidth));
                    }
                    else
                    {
                        axisViewBottomWidth = 1;
                    }
                }
                else if ((verticalBaseAxisView) != (null))
                {
                    // The origin is mapped to a pixel on the vertical base axis, and a missing or
                    // NaN result falls back to the band edge. If the origin has a value but there
                    // is no base axis, top_ stays at top.
                    var defaultRect = verticalBaseAxisView._scaleModel._value(actualOrigin);
                    if ((bottomPosition) == (GrapeCity.DataVisualization.Options.Position.Bottom))
                    {
                        top_ = (defaultRect.HasValue && !(Ts.Functions.isNaN((defaultRect)))) ? defaultRect.Value : bottom;
                    }
                    else if ((bottomPosition) == (GrapeCity.DataVisualization.Options.Position.Top))
                    {
                        // Top placement ends at the origin pixel, so the axis starts its own
                        // height above it.
                        top_ = (defaultRect.HasValue && !(Ts.Functions.isNaN((defaultRect)))) ? ((defaultRect.Value) - (axisViewBottomWidth)) : ((top) - (axisViewBottomWidth));
                    }
                    else
                    {
                        axisViewBottomWidth = 1;
                    }
                }

                // The overflow mode is refreshed before each pass so that _layout sees the current
                // choice.
                axisView._autoOverflow = axisView._autoChangeOverflow();
                var axisRange = new GrapeCity.DataVisualization.Chart.Rect(plotLogicRect.left, top_, plotLogicRect.width, axisViewBottomWidth);
                // This content rectangle spans the real plot height and is visible to the axis
                // only during _layout. It is cleared right after so that later layouts never see a
                // stale value.
                context._lineCartesianCoordinateSystemContent = new GrapeCity.DataVisualization.Chart.Rect(plotLogicRect.left, plotLogicRect.top, plotLogicRect.width, realPlotRect.height);
                if ((hasOtherSide))
                {
                    // The other side goes above top for Top and at bottom for Bottom, and it stays
                    // at top for any other position.
                    var crossTop = top;
                    if ((topPosition) == (GrapeCity.DataVisualization.Options.Position.Top))
                    {
                        crossTop = ((top) - (axisViewTopWidth));
                    }
                    else if ((topPosition) == (GrapeCity.DataVisualization.Options.Position.Bottom))
                    {
                        crossTop = bottom;
                    }

                    // _otherSideRect is set only around this _layout call.
                    context._otherSideRect = new GrapeCity.DataVisualization.Chart.Rect(plotLogicRect.left, crossTop, plotLogicRect.width, axisViewTopWidth);
                    axisView._layout(render, axisRange, context);
                    context._otherSideRect = null;
                }
                else
                {
                    axisView._layout(render, axisRange, context);
                }

                context._lineCartesianCoordinateSystemContent = null;
                // The last pass is accepted even when labels still overlap, so any run with at
                // least one pass ends through this break. With a count of zero nothing is laid out
                // and the band keeps its edges.
                if ((i) == (axisViewCount - 1) || !(axisView._isLabelViewsOverlapped()))
                {
                    if (!(actualOrigin.HasValue))
                    {
                        if ((bottomPosition) == (GrapeCity.DataVisualization.Options.Position.Bottom))
                        {
                            bottom += axisViewBottomWidth;
                        }
                        else if ((bottomPosition) == (GrapeCity.DataVisualization.Options.Position.Top))
                        {
                            top -= axisViewBottomWidth;
                        }
                    }
                    else if ((verticalBaseAxisView) != (null))
                    {
                        // With an origin the axis can sit inside the plot, so only the part
                        // overhanging the plot edge widens the band, and a missing or NaN value
                        // counts as 0 here. Example: origin pixel 380, height 30 and plot bottom
                        // 400 give bottom += max(0, 380 + 30 - 400) = 10.
                        var value = verticalBaseAxisView._scaleModel._value(actualOrigin);
                        var originPosition = (value.HasValue && !(Ts.Functions.isNaN((value)))) ? value.Value : 0d;
                        if ((bottomPosition) == (GrapeCity.DataVisualization.Options.Position.Bottom))
                        {
                            bottom += Ts.Math.Max(0d, originPosition + axisViewBottomWidth - plotLogicRect.bottom);
                        }
                        else if ((bottomPosition) == (GrapeCity.DataVisualization.Options.Position.Top))
                        {
                            top -= Ts.Math.Max(0d, plotLogicRect.top - (originPosition - axisViewBottomWidth));
                        }
                    }

                    // The other side always adds its full height on its own side.
                    if ((hasOtherSide))
                    {
                        if ((topPosition) == (GrapeCity.DataVisualization.Options.Position.Bottom))
                        {
                            bottom += axisViewTopWidth;
                        }
                        else if ((topPosition) == (GrapeCity.DataVisualization.Options.Position.Top))
                        {
                            top -= axisViewTopWidth;
                        }
                    }

                    break;
                }

                // This is reached only when labels overlap and passes remain, and the new angle is
                // used by the next measurement.
                axisView._autoAngle = axisView._autoChangeAngle();
            }

            // The band is written back into the caller's rectangle object, and that same object is
            // returned.
            axisRangeRect.top = top;
            axisRangeRect.height = bottom - top;
            return axisRangeRect;
        }

        /// <summary>
        /// Lays out a vertical axis to the left or right of the band in a single pass and returns
        /// axisRangeRect with left and width widened. Here left and right play the roles that top
        /// and bottom play for horizontal axes.
        /// </summary>
        protected virtual GrapeCity.DataVisualization.Chart.IRectangle _layoutVerticalAxisView(GrapeCity.DataVisualization.Chart.ILineAxisView axisView, GrapeCity.DataVisualization.Chart.IRender render, GrapeCity.DataVisualization.Chart.IRectangle rectangle, GrapeCity.DataVisualization.Chart.IRenderContext context, GrapeCity.DataVisualization.Chart.IRectangle axisRangeRect, GrapeCity.DataVisualization.Chart.IRectangle plotLogicRect, GrapeCity.DataVisualization.Chart.IRectangle realPlotRect, GrapeCity.DataVisualization.Chart.ILineAxisView horizontalBaseAxisView)
        {
            var left = axisRangeRect.left;
            var right = axisRangeRect.right;
            var axisViewLeftWidth = 0d;
            var axisViewRightWidth = 0d;
            // Widths are measured against the full available width and the plot's logical height,
            // and widths holds the main-side width and the other-side width.
            var axisViewSize = new GrapeCity.DataVisualization.Chart.Size(rectangle.width, plotLogicRect.height);
            var widths = this.ComputeAxisWidths(axisView, axisViewSize, render);
            axisViewLeftWidth = Ts.ArrayExtension.@get(widths, 0);
            axisViewRightWidth = Ts.ArrayExtension.@get(widths, 1);
            var actualOrigin = axisView._getAcutalOrigin();
            var leftPosition = axisView.getViewPosition();
            var rightPosition = axisView.getLabelPosition();
            var hasOtherSide = axisView._hasOtherSide();
            var left_ = left;
            // Without an origin, Left places the axis its own width left of left and Right starts
            // it at right. Any other position keeps left and forces the width to 1.
            if (!(actualOrigin.HasValue))
            {
                if ((leftPosition) == (GrapeCity.DataVisualization.Options.Position.Left))
                {
                    left_ = ((left) - (axisViewLeftWidth));
                }
                else if ((leftPosition) == (GrapeCity.DataVisualization.Options.Position.Right))
                {
                    left_ = right;
                }
                else
                {
                    axisViewLeftWidth = 1;
                }
            }
            else if ((horizontalBaseAxisView) != (null))
            {
                // The origin maps to a pixel on the horizontal base axis: for Left the axis ends
                // at that pixel, and for Right it starts there. A missing or NaN value falls back
                // to left or right respectively.
                var defaultRect = horizontalBaseAxisView._scaleModel._value(actualOrigin);
                if ((leftPosition) == (GrapeCity.DataVisualization.Options.Position.Left))
                {
                    left_ = (defaultRect.HasValue && !(Ts.Functions.isNaN((defaultRect)))) ? ((defaultRect.Value) - (axisViewLeftWidth)) : left;
                }
                else if ((leftPosition) == (GrapeCity.DataVisualization.Options.Position.Right))
                {
                    left_ = (defaultRect.HasValue && !(Ts.Functions.isNaN((defaultRect)))) ? defaultRect.Value : right;
                }
                else
                {
                    axisViewLeftWidth = 1;
                }
            }

            var axisRange = new GrapeCity.DataVisualization.Chart.Rect(left_, plotLogicRect.top, plotLogicRect.height, axisViewLeftWidth);
            // This content rectangle uses the real plot width and is set only for the _layout
            // call.
            context._lineCartesianCoordinateSystemContent = new GrapeCity.DataVisualization.Chart.Rect(plotLogicRect.left, plotLogicRect.top, realPlotRect.width, plotLogicRect.height);
            if ((hasOtherSide))
            {
                // The other side starts at right for Right and its own width left of left for
                // Left, and it stays at left otherwise.
                var right_ = left;
                if ((rightPosition) == (GrapeCity.DataVisualization.Options.Position.Left))
                {
                    right_ = ((left) - (axisViewRightWidth));
                }
                else if ((rightPosition) == (GrapeCity.DataVisualization.Options.Position.Right))
                {
                    right_ = right;
                }

                context._otherSideRect = new GrapeCity.DataVisualization.Chart.Rect(right_, plotLogicRect.top, plotLogicRect.height, axisViewRightWidth);
                axisView._layout(render, axisRange, context);
                context._otherSideRect = null;
            }
            else
            {
                axisView._layout(render, axisRange, context);
            }

            context._lineCartesianCoordinateSystemContent = null;
            // Without an origin the main side adds its full width on its own side.
            if (!(actualOrigin.HasValue))
            {
                if ((leftPosition) == (GrapeCity.DataVisualization.Options.Position.Left))
                {
                    left -= axisViewLeftWidth;
                }
                else if ((leftPosition) == (GrapeCity.DataVisualization.Options.Position.Right))
                {
                    right += axisViewLeftWidth;
                }
            }
            else
            {
                if ((horizontalBaseAxisView) != (null))
                {
                    var value = horizontalBaseAxisView._scaleModel._value(actualOrigin);
                    if ((leftPosition) == (GrapeCity.DataVisualization.Options.Position.Left))
                    {
                        // As in the horizontal top case, only the overhang past plotLogicRect.left
                        // widens the band to the left.
                        left -= Ts.Math.Max(0d, plotLogicRect.left - (((value.HasValue && !(Ts.Functions.isNaN((value)))) ? value.Value : 0d) - axisViewLeftWidth));
                    }
                    else if ((leftPosition) == (GrapeCity.DataVisualization.Options.Position.Right))
                    {
                        // Example: origin pixel 590, width 20 and plot right 600 give right += 10,
                        // while an axis that fits fully inside leaves right unchanged.
                        right += Ts.Math.Max(0d, ((value.HasValue && !(Ts.Functions.isNaN((value)))) ? value.Value : 0d) + axisViewLeftWidth - plotLogicRect.right);
                    }
                }
            }

            // The other side always adds its full width on its own side.
            if ((hasOtherSide))
            {
                if ((rightPosition) == (GrapeCity.DataVisualization.Options.Position.Left))
                {
                    left -= axisViewRightWidth;
                }
                else if ((rightPosition) == (GrapeCity.DataVisualization.Options.Position.Right))
                {
                    right += axisViewRightWidth;
                }
            }

            // The widened band is written back into the caller's rectangle object, which is also
            // the return value.
            axisRangeRect.left = left;
            axisRangeRect.width = right - left;
            return axisRangeRect;
        }
    }
}
