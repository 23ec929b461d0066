/*
 * Computes the combined bounding rectangle of a group of side axes along one dimension, fitting
 * each axis against a reference rectangle and then capping how far the group may spill past it.
 * LayoutHorizontalAxes and LayoutVerticalAxes follow the same steps on the left/right and
 * top/bottom edges. For each axis they get a layout rectangle, clip single-sided axes against the
 * reference rectangle, and merge the results. If no axis forces a size, any spill beyond three
 * quarters of size is cut from the sides that overflow. LayoutAxisView builds the per-axis
 * rectangle for the horizontal case from the axis's shapes and its own rectangle.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public partial class _DefaultXyCartesianCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IXyCartesianCoordinateSystemView>
    {
        IRectangle LayoutHorizontalAxes(System.Collections.Generic.List<ILineAxisView> axes, double size, IRectangle rect)
        {
            // bounds collects the merge of every axis rectangle. canAdjust turns false once any
            // axis forces a size. hasLeft and hasRight record which sides have axes placed on
            // them.
            IRectangle bounds = null;
            bool canAdjust = true, hasLeft = false, hasRight = false;
            // The explicit enumerator with Dispose in finally works like a foreach loop: the
            // enumerator is released even if a layout call throws.
            var enumerator = axes.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    var axis = enumerator.Current;
                    // A forced width or forced max width on any one axis turns off the overflow
                    // capping below for the whole group, so fixed sizes are never trimmed.
                    var forceWidth = axis._getForceWidth(size);
                    if (forceWidth.HasValue)
                    {
                        canAdjust = false;
                    }
                    else
                    {
                        var forceMaxWidth = axis._getForceMaxWidth(size);
                        if (forceMaxWidth.HasValue)
                        {
                            canAdjust = false;
                        }
                    }
                    var labelPosition = axis.getLabelPosition();
                    var viewPosition = axis.getViewPosition();
                    // An axis counts as left if either its labels or its view sit on the left. An
                    // axis can be both left and right, and then neither clip below applies to it.
                    var isLeft = (labelPosition == GrapeCity.DataVisualization.Options.Position.Left || viewPosition == GrapeCity.DataVisualization.Options.Position.Left);
                    var isRight = (labelPosition == GrapeCity.DataVisualization.Options.Position.Right || viewPosition == GrapeCity.DataVisualization.Options.Position.Right);
                    var axisRect = this.LayoutAxisView(axis, size);
                    // An axis only on the left may not reach past rect.right. Its width shrinks
                    // until its right edge meets rect.right, and its left edge stays where it is.
                    if (isLeft && !isRight)
                    {
                        if (axisRect != null)
                        {
                            if (axisRect.right > rect.right)
                            {
                                var overflow = axisRect.right - rect.right;
                                axisRect.width -= overflow;
                            }
                        }
                    }
                    // An axis only on the right may not start before rect.left. Its left edge
                    // moves to rect.left and its width shrinks by the same amount, so its right
                    // edge stays fixed.
                    if (!isLeft && isRight)
                    {
                        if (axisRect != null)
                        {
                            if (axisRect.left < rect.left)
                            {
                                var delta = rect.left - axisRect.left;
                                axisRect.left += delta;
                                axisRect.width -= delta;
                            }
                        }
                    }
                    if (isLeft)
                    {
                        hasLeft = true;
                    }
                    if (isRight)
                    {
                        hasRight = true;
                    }
                    bounds = this.MergeRectangles(bounds, axisRect);
                }
            }
            finally
            {
                enumerator.Dispose();
            }
            // The cap applies only when there is a merged rectangle and no axis forced a size.
            if (bounds != null && canAdjust)
            {
                // For example, size 100 allows 75 of combined overflow on both sides. With a left
                // overflow of 50 and a right overflow of 40 the total is 90, so the excess is 15.
                var maxOverflow = size * .75;
                var leftOverflow = GrapeCity.DataVisualization.TypeScript.Math.Max(0d, rect.left - bounds.left);
                var rightOverflow = GrapeCity.DataVisualization.TypeScript.Math.Max(0d, bounds.right - rect.right);
                if (leftOverflow + rightOverflow > maxOverflow)
                {
                    var excess = leftOverflow + rightOverflow - maxOverflow;
                    // A side that doesn't overflow is taken out of the trimming, so the whole cut
                    // falls on the side that actually spills over.
                    if (leftOverflow == 0d)
                    {
                        hasLeft = false;
                    }
                    if (rightOverflow == 0d)
                    {
                        hasRight = false;
                    }
                    if (hasLeft && hasRight)
                    {
                        // Each side is allowed half of the 0.75 cap. In the example, both 50 and
                        // 40 exceed 37.5, so the left edge moves in by 12.5 and the right edge by
                        // 2.5, which leaves 37.5 on each side.
                        var halfOverflow = .375 * size;
                        if (leftOverflow > halfOverflow && rightOverflow > halfOverflow)
                        {
                            var leftExcess = leftOverflow - halfOverflow;
                            bounds.left += leftExcess;
                            bounds.width -= leftExcess;
                            var rightExcess = rightOverflow - halfOverflow;
                            bounds.width -= rightExcess;
                        }
                        else if (leftOverflow > halfOverflow)
                        {
                            bounds.left += excess;
                            bounds.width -= excess;
                        }
                        else if (rightOverflow > halfOverflow)
                        {
                            bounds.width -= excess;
                        }
                    }
                    else if (hasLeft)
                    {
                        bounds.left += excess;
                        bounds.width -= excess;
                    }
                    else if (hasRight)
                    {
                        bounds.width -= excess;
                    }
                }
            }
            // This may be null if every axis produced a null rectangle.
            return bounds;
        }
        /// <summary>
        /// This mirrors LayoutHorizontalAxes on the top and bottom edges. Here the per-axis
        /// rectangle comes from ResolveAxisLayoutRect rather than LayoutAxisView.
        /// </summary>
        IRectangle LayoutVerticalAxes(System.Collections.Generic.List<ILineAxisView> axes, double size, IRectangle rect)
        {
            IRectangle bounds = null;
            bool canAdjust = true, hasTop = false, hasBottom = false;
            var enumerator = axes.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    var axis = enumerator.Current;
                    // A forced height or forced max height on any axis turns off the overflow
                    // capping for the whole group.
                    var forceHeight = axis._getForceHeight(size);
                    if (forceHeight.HasValue)
                    {
                        canAdjust = false;
                    }
                    else
                    {
                        var forceMaxHeight = axis._getForceMaxHeight(size);
                        if (forceMaxHeight.HasValue)
                        {
                            canAdjust = false;
                        }
                    }
                    var labelPosition = axis.getLabelPosition();
                    var viewPosition = axis.getViewPosition();
                    var axisRect = this.ResolveAxisLayoutRect(axis, size);
                    var isTop = (labelPosition == GrapeCity.DataVisualization.Options.Position.Top || viewPosition == GrapeCity.DataVisualization.Options.Position.Top);
                    var isBottom = (labelPosition == GrapeCity.DataVisualization.Options.Position.Bottom || viewPosition == GrapeCity.DataVisualization.Options.Position.Bottom);
                    // An axis only on the top may not reach below rect.bottom, so its height is
                    // cut and its top stays fixed.
                    if (isTop && !isBottom)
                    {
                        if (axisRect != null)
                        {
                            if (axisRect.bottom > rect.bottom)
                            {
                                var overflow = axisRect.bottom - rect.bottom;
                                axisRect.height -= overflow;
                            }
                        }
                    }
                    // An axis only on the bottom may not start above rect.top. Its top moves down
                    // to rect.top and its height shrinks by the same amount, so its bottom stays
                    // fixed.
                    if (!isTop && isBottom)
                    {
                        if (axisRect != null)
                        {
                            if (axisRect.top < rect.top)
                            {
                                var delta = rect.top - axisRect.top;
                                axisRect.top += delta;
                                axisRect.height -= delta;
                            }
                        }
                    }
                    if (isTop)
                    {
                        hasTop = true;
                    }
                    if (isBottom)
                    {
                        hasBottom = true;
                    }
                    bounds = this.MergeRectangles(bounds, axisRect);
                }
            }
            finally
            {
                enumerator.Dispose();
            }
            if (bounds != null && canAdjust)
            {
                // The cap is the same as in the horizontal case: the top and bottom overflow
                // together may not exceed 0.75 of size, and each side gets 0.375 of size when both
                // overflow.
                var maxOverflow = size * .75;
                var topOverflow = GrapeCity.DataVisualization.TypeScript.Math.Max(0d, rect.top - bounds.top);
                var bottomOverflow = GrapeCity.DataVisualization.TypeScript.Math.Max(0d, bounds.bottom - rect.bottom);
                if (topOverflow + bottomOverflow > maxOverflow)
                {
                    var excess = topOverflow + bottomOverflow - maxOverflow;
                    // A side with zero overflow is dropped from trimming, so the cut lands on the
                    // side that spills over.
                    if (topOverflow == 0d)
                    {
                        hasTop = false;
                    }
                    if (bottomOverflow == 0d)
                    {
                        hasBottom = false;
                    }
                    if (hasTop && hasBottom)
                    {
                        var halfOverflow = .375 * size;
                        if (topOverflow > halfOverflow && bottomOverflow > halfOverflow)
                        {
                            var topExcess = topOverflow - halfOverflow;
                            bounds.top += topExcess;
                            bounds.height -= topExcess;
                            var bottomExcess = bottomOverflow - halfOverflow;
                            bounds.height -= bottomExcess;
                        }
                        else if (topOverflow > halfOverflow)
                        {
                            bounds.top += excess;
                            bounds.height -= excess;
                        }
                        else if (bottomOverflow > halfOverflow)
                        {
                            bounds.height -= excess;
                        }
                    }
                    else if (hasTop)
                    {
                        bounds.top += excess;
                        bounds.height -= excess;
                    }
                    else if (hasBottom)
                    {
                        bounds.height -= excess;
                    }
                }
            }
            return bounds;
        }
        /// <summary>
        /// Returns null for an axis whose definition option position is None, so that axis adds
        /// nothing to the merged bounds in LayoutHorizontalAxes.
        /// </summary>
        IRectangle LayoutAxisView(ILineAxisView axis, double size)
        {
            if (axis._getDefinition()._option.position == GrapeCity.DataVisualization.Options.AxisPosition.None)
            {
                return null;
            }
            // For an axis with another side, ApplyHorizontalLayout is applied to the line
            // rectangle alone, before the label rectangle is computed and merged in.
            if (axis._hasOtherSide())
            {
                var lineRect = this.CalculateBoundingRectangle(axis._getLayoutLineShapes());
                this.ApplyHorizontalLayout(lineRect, axis, size);
                var labelRect = this.CalculateBoundingRectangle(axis._getLayoutLabelShapes());
                return this.MergeRectangles(lineRect, labelRect);
            }
            // Otherwise the bounds start from all of the axis's layout shapes, with true passed to
            // _getLayoutShapes.
            var bounds = this.CalculateBoundingRectangle(axis._getLayoutShapes(true));
            if (bounds != null)
            {
                var viewPosition = axis.getViewPosition();
                // The trimming below acts on the clone rather than on the rectangle that
                // _rectangle() returns.
                var axisRect = axis._rectangle().clone();
                // With the view on the right, the axis rectangle is cut so it ends no further
                // right than the shapes. Merging can then widen the bounds only to the left.
                if (viewPosition == GrapeCity.DataVisualization.Options.Position.Right)
                {
                    if (axisRect.right > bounds.right)
                    {
                        axisRect.width -= axisRect.right - bounds.right;
                    }
                    bounds = this.MergeRectangles(bounds, axisRect);
                }
                else if (viewPosition == GrapeCity.DataVisualization.Options.Position.Left)
                {
                    if (axisRect.left < bounds.left)
                    {
                        var delta = bounds.left - axisRect.left;
                        axisRect.left += delta;
                        axisRect.width -= delta;
                    }
                    bounds = this.MergeRectangles(bounds, axisRect);
                }
            }
            // ApplyHorizontalLayout runs here even when no shapes were found and bounds is null.
            this.ApplyHorizontalLayout(bounds, axis, size);
            return bounds;
        }
    }
}
