/*
 * Lays out one horizontal or one vertical line axis of an XY cartesian coordinate system and grows
 * a shared axis range rectangle by the space that axis takes. Each method measures the axis
 * through a helper. It then places the axis strip either at the crossing point given by the
 * perpendicular base axis's scale or at the current range edge, and calls the axis's own _layout
 * while the context temporarily holds the plot content rectangle and, for axes with an other side,
 * that side's strip. Afterwards the range edges are pushed outward and the same range rectangle is
 * returned, so it can be passed on for the next axis.
 */
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public partial class _DefaultXyCartesianCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IXyCartesianCoordinateSystemView>
    {
        #region Protected Methods

        /// <summary>
        /// Places a horizontal axis above or below the plot and returns axisRangeRect with its top
        /// and height updated. rectangle only supplies the available height, plotLogicRect the
        /// horizontal extent, and verticalBaseAxisView the scale used to place an axis that has an
        /// origin.
        /// </summary>
        protected virtual IRectangle _layoutHorizontalAxisView(
            ILineAxisView axisView, IRender render, IRectangle rectangle,
            IRenderContext context, IRectangle axisRangeRect, IRectangle plotLogicRect,
            IRectangle realPlotRect, ILineAxisView verticalBaseAxisView)
        {
            // These are working copies of the range edges. They are written back only after the
            // loop, so an attempt that ends in continue leaves them unchanged.
            double axisRangeTop = axisRangeRect.top;
            double axisRangeBottom = axisRangeRect.bottom;
            // This is the upper bound on layout attempts. With a count of zero or less the loop
            // body never runs, and axisRangeRect comes back with its height recomputed from
            // unchanged edges.
            double layoutCount = axisView._getLayoutCount();
            double axisHeight = 0, otherSidesAxisHeight = 0;
            ISize axisViewLayoutSize = new Size(plotLogicRect.width, rectangle.height);
            var axisCount = 0;

            for (; axisCount < layoutCount; axisCount++)
            {
                // The axis is measured on every attempt, after any _autoAngle set by the previous
                // attempt. Index 0 is used as the axis height and index 1 as the height of its
                // other-side strip.
                var layoutResult = this.d(axisView, axisViewLayoutSize, render);
                axisHeight = layoutResult[0];
                otherSidesAxisHeight = layoutResult[1];

                double? actualOrigin = axisView._getAcutalOrigin();
                Position axisViewPosition = axisView.getViewPosition(), labelPosition = axisView.getLabelPosition();
                bool hasOtherSide = axisView._hasOtherSide();
                // This fallback position is kept when the axis has an origin but no vertical base
                // axis is given.
                double axisPosition = axisRangeTop;

                // 轴位置与相对基准轴有关
                double? actualCrossValue = actualOrigin != null ? verticalBaseAxisView?._scaleModel._value(actualOrigin) : null;

                // 获取轴位置
                if (actualOrigin != null)
                {
                    // With an origin, the strip is anchored where the origin falls on the vertical
                    // base axis's scale instead of at the range edge.
                    if (verticalBaseAxisView != null)
                    {
                        // 相对于基准轴origin的位置
                        if (axisViewPosition == Position.Top)
                        {
                            // A top axis ends at the crossing line, so its strip starts axisHeight
                            // above it. If the crossing value is null or NaN, the strip sits just
                            // above the current range top instead.
                            axisPosition = actualCrossValue == null || Functions.isNaN(actualCrossValue) ? axisRangeTop - axisHeight : actualCrossValue.Value - axisHeight;
                        }
                        else if (axisViewPosition == Position.Bottom)
                        {
                            // A bottom axis starts at the crossing line and falls back to the
                            // current range bottom.
                            axisPosition = actualCrossValue != null && !Functions.isNaN(actualCrossValue) ? actualCrossValue.Value : axisRangeBottom;
                        }
                        else
                        {
                            // For any other view position the strip height is forced to 1 and its
                            // top stays at the range top. The range is not widened for it later.
                            axisHeight = 1;
                        }
                    }
                }
                else
                {
                    // 默认
                    if (axisViewPosition == Position.Top)
                    {
                        // Without an origin, axes stack outward. For example, range top 50 and
                        // axisHeight 30 put the strip at 20, and the range top later moves to 20.
                        axisPosition = axisRangeTop - axisHeight;
                    }
                    else if (axisViewPosition == Position.Bottom)
                    {
                        axisPosition = axisRangeBottom;
                    }
                    else
                    {
                        axisHeight = 1;
                    }
                }

                axisView._autoOverflow = axisView._autoChangeOverflow();
                Rect axisViewRect = new Rect(plotLogicRect.left, axisPosition, plotLogicRect.width, axisHeight);

                // The context gets the logical plot's left, top and width with the real plot's
                // height. It is set only for the _layout call and reset to null right after it.
                context._lineCartesianCoordinateSystemContent = new Rect(plotLogicRect.left, plotLogicRect.top, plotLogicRect.width, realPlotRect.height);

                //存在另一边轴
                if (hasOtherSide)
                {
                    double _otherSideAxisPosition = axisRangeTop;
                    if (labelPosition == Position.Top)
                    {
                        // The other-side strip follows the label position: above the range top for
                        // Top, at the range bottom for Bottom, and otherwise at the range top.
                        _otherSideAxisPosition = axisRangeTop - otherSidesAxisHeight;
                    }
                    else if (labelPosition == Position.Bottom)
                    {
                        _otherSideAxisPosition = axisRangeBottom;
                    }

                    // The other-side rectangle is visible to _layout only during this call.
                    context._otherSideRect = new Rect(plotLogicRect.left, _otherSideAxisPosition, plotLogicRect.width, otherSidesAxisHeight);
                    axisView._layout(render, axisViewRect, context);
                    context._otherSideRect = null;
                }
                else
                {
                    axisView._layout(render, axisViewRect, context);
                }

                context._lineCartesianCoordinateSystemContent = null;

                // 轴label重叠且不是最后一次布局时，自动调整角度后重新布局
                if (axisCount != layoutCount - 1 && axisView._isLabelViewsOverlapped())
                {
                    // Range edges are not touched on a retry, so each attempt starts from the same
                    // edges. The final attempt always falls through to the widening code, even if
                    // labels still overlap.
                    axisView._autoAngle = axisView._autoChangeAngle();
                    continue;
                }

                // 轴位置
                if (actualOrigin != null)
                {
                    // With an origin, the growth comes from Math.b applied to 0 and the strip's
                    // overhang past the logical plot's top or bottom. A null or NaN crossing value
                    // counts as 0.
                    if (verticalBaseAxisView != null)
                    {
                        // 相对于基准轴origin的位置
                        double actualCrossValueTmp = actualCrossValue == null || Functions.isNaN(actualCrossValue) ? 0 : actualCrossValue.Value;

                        if (axisViewPosition == Position.Top)
                        {
                            axisRangeTop -= Math.b(0, plotLogicRect.top - (actualCrossValueTmp - axisHeight));
                        }
                        else if (axisViewPosition == Position.Bottom)
                        {
                            axisRangeBottom += Math.b(0, actualCrossValueTmp + axisHeight - plotLogicRect.bottom);
                        }
                    }
                }
                else
                {
                    if (axisViewPosition == Position.Top)
                    {
                        // Without an origin, the range grows by the full strip height on the
                        // axis's side. Other positions add nothing.
                        axisRangeTop -= axisHeight;
                    }
                    else if (axisViewPosition == Position.Bottom)
                    {
                        axisRangeBottom += axisHeight;
                    }
                }

                // The other-side strip then adds its height on the side given by the label
                // position.
                if (hasOtherSide)
                {
                    if (labelPosition == Position.Bottom)
                    {
                        axisRangeBottom += otherSidesAxisHeight;
                    }
                    else if (labelPosition == Position.Top)
                    {
                        axisRangeTop -= otherSidesAxisHeight;
                    }
                }

                // An attempt that is not retried ends the loop after one range update.
                break;
            }

            // axisRangeRect is changed in place and also returned.
            axisRangeRect.top = axisRangeTop;
            axisRangeRect.height = axisRangeBottom - axisRangeTop;
            return axisRangeRect;
        }

        /// <summary>
        /// This is the vertical counterpart of _layoutHorizontalAxisView and works on left and
        /// right edges and widths. It makes a single pass with no label-overlap retry, and returns
        /// axisRangeRect with left and width updated.
        /// </summary>
        protected virtual IRectangle _layoutVerticalAxisView(
            ILineAxisView axisView, IRender render, IRectangle rectangle,
            IRenderContext context, IRectangle axisRangeRect, IRectangle plotLogicRect,
            IRectangle realPlotRect, ILineAxisView horizontalBaseAxisView)
        {
            double axisRangeLeft = axisRangeRect.left;
            double axisRangeRight = axisRangeRect.right;
            double axisWidth = 0, otherSidesAxisWidth = 0;
            ISize axisViewLayoutSize = new Size(rectangle.width, plotLogicRect.height);
            // Index 0 is used as the axis width and index 1 as its other-side strip's width.
            var layoutResult = this.c(axisView, axisViewLayoutSize, render);
            axisWidth = layoutResult[0];
            otherSidesAxisWidth = layoutResult[1];

            double? actualOrigin = axisView._getAcutalOrigin();
            Position axisViewPosition = axisView.getViewPosition(), labelPosition = axisView.getLabelPosition();
            bool hasOtherSide = axisView._hasOtherSide();

            // 轴位置与相对基准轴有关
            double? actualCrossValue = actualOrigin != null ? horizontalBaseAxisView?._scaleModel._value(actualOrigin) : null;

            // 获取轴位置
            var axisPosition = axisRangeLeft;
            if (actualOrigin != null)
            {
                if (horizontalBaseAxisView != null)
                {
                    // 相对于基准轴origin的位置
                    if (axisViewPosition == Position.Left)
                    {
                        // A left axis ends at the crossing line. Unlike the top-axis case, a null
                        // or NaN crossing value puts the strip at the current range left without
                        // subtracting its width.
                        axisPosition = actualCrossValue == null || Functions.isNaN(actualCrossValue) ? axisRangeLeft : actualCrossValue.Value - axisWidth;
                    }
                    else if (axisViewPosition == Position.Right)
                    {
                        axisPosition = actualCrossValue != null && !Functions.isNaN(actualCrossValue) ? actualCrossValue.Value : axisRangeRight;
                    }
                    else
                    {
                        axisWidth = 1;
                    }
                }
            }
            else
            {
                if (axisViewPosition == Position.Left)
                {
                    // For example, range left 80 and axisWidth 40 put the strip at 40, and the
                    // range left later becomes 40.
                    axisPosition = axisRangeLeft - axisWidth;
                }
                else if (axisViewPosition == Position.Right)
                {
                    axisPosition = axisRangeRight;
                }
                else
                {
                    axisWidth = 1;
                }
            }

            Rect axisViewRect = new Rect(axisPosition, plotLogicRect.top, plotLogicRect.height, axisWidth);
            // The temporary content rectangle combines the logical plot's left, top and height
            // with the real plot's width. It is cleared after _layout.
            context._lineCartesianCoordinateSystemContent = new Rect(plotLogicRect.left, plotLogicRect.top, realPlotRect.width, plotLogicRect.height);

            if (hasOtherSide)
            {
                double _otherSideAxisPosition = axisRangeLeft;
                if (labelPosition == Position.Left)
                {
                    _otherSideAxisPosition = axisRangeLeft - otherSidesAxisWidth;
                }
                else if (labelPosition == Position.Right)
                {
                    _otherSideAxisPosition = axisRangeRight;
                }

                // The other-side strip goes left of the range for Left labels, at the range right
                // for Right, and otherwise at the range left. It is visible only during this
                // _layout call.
                context._otherSideRect = new Rect(_otherSideAxisPosition, plotLogicRect.top, plotLogicRect.height, otherSidesAxisWidth);
                axisView._layout(render, axisViewRect, context);
                context._otherSideRect = null;
            }
            else
            {
                axisView._layout(render, axisViewRect, context);
            }

            context._lineCartesianCoordinateSystemContent = null;

            // 轴位置
            if (actualOrigin != null)
            {
                if (horizontalBaseAxisView != null)
                {
                    // 相对于基准轴origin的位置
                    double actualCrossValueTmp = actualCrossValue == null || Functions.isNaN(actualCrossValue) ? 0 : actualCrossValue.Value;

                    if (axisViewPosition == Position.Left)
                    {
                        // The growth of a left axis comes from Math.b with 0 and how far the
                        // strip's left edge (crossing value minus width) lies left of the logical
                        // plot's left.
                        axisRangeLeft -= Math.b(0, plotLogicRect.left - (actualCrossValueTmp - axisWidth));
                    }
                    else if (axisViewPosition == Position.Right)
                    {
                        axisRangeRight += Math.b(0, (actualCrossValueTmp + axisWidth) - plotLogicRect.right);
                    }
                }
            }
            else
            {
                if (axisViewPosition == Position.Left)
                {
                    axisRangeLeft -= axisWidth;
                }
                else if (axisViewPosition == Position.Right)
                {
                    axisRangeRight += axisWidth;
                }
            }

            // The other-side width is added on the label's side after the axis's own width.
            if (hasOtherSide)
            {
                if (labelPosition == Position.Right)
                {
                    axisRangeRight += otherSidesAxisWidth;
                }
                else if (labelPosition == Position.Left)
                {
                    axisRangeLeft -= otherSidesAxisWidth;
                }
            }

            // The right edge is kept through the recomputed width.
            axisRangeRect.left = axisRangeLeft;
            axisRangeRect.width = axisRangeRight - axisRangeLeft;
            return axisRangeRect;
        }

        #endregion
    }
}
