/*
 * Works out the rectangle that a group of line axes takes up, trimming each axis against given
 * bounds and limiting how far the group may spill past them. _layoutAxisByOwnPart builds one
 * axis's rectangle from its layout shape bounds. _layoutAxisOtherSide folds those rectangles over
 * a list and works on left, right and width, while _layoutAxisOwn does the same on top, bottom and
 * height using _layoutVerticalAxisByOwnPart. After folding, both list methods cap the total
 * overflow at three quarters of size, but only when no axis reports a forced or maximum size.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public partial class _DefaultXyCartesianCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IXyCartesianCoordinateSystemView>
    {
        /// <summary>
        /// Returns null when own is empty or every axis yields a null rectangle, since result only
        /// grows through _mixRect starting from null.
        /// </summary>
        private IRectangle _layoutAxisOtherSide(List<ILineAxisView> own, double size, IRectangle bounds)
        {
            IRectangle result = null;

            // Cleared as soon as any axis has a forced or maximum width, which turns off the
            // overflow cap below so the forced size is left alone.
            bool resultSetted = true;
            // Record whether any axis is anchored on the left side (prior) or the right side
            // (strict), which decides which edge the cap may trim.
            bool resultWidthByPrior = false;
            bool resultWidthByStrict = false;
            foreach (ILineAxisView item in own)
            {
                double? forceWidth = item._getForceWidth(size);
                if (forceWidth.HasValue || item._getForceMaxWidth(size).HasValue)
                {
                    resultSetted = false;
                }

                Position labelPosition = item.getLabelPosition();
                Position itemPosition = item.getViewPosition();

                // An axis counts as left-anchored when its label position is Auto or the view sits
                // on the left.
                bool defaultWidthByPrior = (labelPosition == Position.Auto || itemPosition == Position.Left);

                // An axis counts as right-anchored when either its label or its view is on the
                // right; an axis can be both, and then neither trim below applies.
                bool isHut = (labelPosition == Position.Right || itemPosition == Position.Right);

                IRectangle itemRect = this._layoutAxisByOwnPart(item, size);

                // A left-anchored axis only gives up what lies past bounds.right, so its left edge
                // stays put.
                if (defaultWidthByPrior && !isHut && itemRect != null && itemRect.right > bounds.right)
                {
                    double itemRectOutRight = itemRect.right - bounds.right;
                    itemRect.width -= itemRectOutRight;
                }

                // A right-anchored axis moves its left edge in to bounds.left and shrinks by the
                // same amount, so its right edge stays put.
                if (!defaultWidthByPrior && isHut && itemRect != null && itemRect.left < bounds.left)
                {
                    double itemRectOutLeft = bounds.left - itemRect.left;
                    itemRect.left += itemRectOutLeft;
                    itemRect.width -= itemRectOutLeft;
                }

                if (defaultWidthByPrior)
                {
                    resultWidthByPrior = true;
                }
                if (isHut)
                {
                    resultWidthByStrict = true;
                }

                // itemRect is folded in even when null; the first non-null rectangle starts the
                // running result.
                result = this._mixRect(result, itemRect);
            }

            if (result != null && resultSetted)
            {
                // Overflow past bounds, counted on both sides together, may not exceed 0.75 of
                // size; each side is measured as zero when the result is inside it.
                double crossingOwn = size * 0.75;
                double leftOwn = Math.max(0d, bounds.left - result.left);
                double rightOwn = Math.max(0d, result.right - bounds.right);

                if (leftOwn + rightOwn > crossingOwn)
                {
                    // crossingOwnY is the excess to remove, for example size 40 gives an allowance
                    // of 30, so leftOwn 25 and rightOwn 10 give an excess of 5.
                    double crossingOwnY = leftOwn + rightOwn - crossingOwn;
                    // A side with no overflow can't be trimmed, so its anchor flag is dropped and
                    // the excess goes to the other side.
                    if (leftOwn == 0)
                    {
                        resultWidthByPrior = false;
                    }
                    if (rightOwn == 0)
                    {
                        resultWidthByStrict = false;
                    }

                    if (resultWidthByPrior && resultWidthByStrict)
                    {
                        // With overflow on both sides, each side gets half the allowance, 0.375 of
                        // size.
                        double halfCrossingOwn = 0.375 * size;
                        // If both sides exceed their half, each is cut back to exactly the half:
                        // with size 40, leftOwn 20 and rightOwn 25 lose 5 on the left and 10 on
                        // the right, leaving 15 on each side.
                        if (leftOwn > halfCrossingOwn && rightOwn > halfCrossingOwn)
                        {
                            double crossingOwnLeft = leftOwn - halfCrossingOwn;
                            result.left += crossingOwnLeft;
                            result.width -= crossingOwnLeft;
                            double crossingOwnRight = rightOwn - halfCrossingOwn;
                            result.width -= crossingOwnRight;
                        }
                        else if (leftOwn > halfCrossingOwn)
                        {
                            // Only the left side exceeds its half, so the whole excess comes off
                            // the left: leftOwn 25 and rightOwn 10 with size 40 become 20 and 10.
                            result.left += crossingOwnY;
                            result.width -= crossingOwnY;
                        }
                        else if (rightOwn > halfCrossingOwn)
                        {
                            // Only the right side exceeds its half, so the whole excess comes off
                            // the right edge by shrinking the width.
                            result.width -= crossingOwnY;
                        }
                    }
                    else if (resultWidthByPrior)
                    {
                        // Only left-side overflow is in play, so the left edge moves right by the
                        // full excess.
                        result.left += crossingOwnY;
                        result.width -= crossingOwnY;
                    }
                    else if (resultWidthByStrict)
                    {
                        // Only right-side overflow is in play, so the width shrinks and the right
                        // edge pulls in by the full excess.
                        result.width -= crossingOwnY;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same steps as _layoutAxisOtherSide, with top playing the part of left, bottom that of
        /// right, and height that of width; returns null when no axis yields a rectangle.
        /// </summary>
        private IRectangle _layoutAxisOwn(List<ILineAxisView> own, double size, IRectangle bounds)
        {
            IRectangle result = null;

            // Any forced height or maximum height on an axis turns off the overflow cap for the
            // whole group.
            bool resultSetted = true;
            bool resultHeightByPrior = false;
            bool resultHeightByStrict = false;
            foreach (ILineAxisView item in own)
            {
                double? forceHeight = item._getForceHeight(size);
                if (forceHeight.HasValue || item._getForceMaxHeight(size).HasValue)
                {
                    resultSetted = false;
                }

                Position labelPosition = item.getLabelPosition();
                Position itemPosition = item.getViewPosition();

                IRectangle itemRect = this._layoutVerticalAxisByOwnPart(item, size);

                // Top-anchored axes are trimmed at the bottom, and bottom-anchored axes are
                // trimmed at the top, mirroring the left and right rules.
                bool defaultHeightByPrior = (labelPosition == Position.Top || itemPosition == Position.Top);

                bool isHut = (labelPosition == Position.Bottom || itemPosition == Position.Bottom);

                if (defaultHeightByPrior && !isHut && itemRect != null && itemRect.bottom > bounds.bottom)
                {
                    double itemRectOutBottom = itemRect.bottom - bounds.bottom;
                    itemRect.height -= itemRectOutBottom;
                }

                if (!defaultHeightByPrior && isHut && itemRect != null && itemRect.top < bounds.top)
                {
                    double itemRectOutTop = bounds.top - itemRect.top;
                    itemRect.top += itemRectOutTop;
                    itemRect.height -= itemRectOutTop;
                }

                if (defaultHeightByPrior)
                {
                    resultHeightByPrior = true;
                }
                if (isHut)
                {
                    resultHeightByStrict = true;
                }

                result = this._mixRect(result, itemRect);
            }

            if (result != null && resultSetted)
            {
                // Combined overflow above and below bounds is capped at 0.75 of size, or 0.375 of
                // size per side when both sides overflow.
                double crossingOwn = size * 0.75;
                double topOwn = Math.max(0d, bounds.top - result.top);
                double bottomOwn = Math.max(0d, result.bottom - bounds.bottom);

                if (topOwn + bottomOwn > crossingOwn)
                {
                    // For example, size 40 with topOwn 10 and bottomOwn 30 exceeds the allowance
                    // of 30 by 10; only the bottom is over 15, so the height loses 10.
                    double crossingOwnY = topOwn + bottomOwn - crossingOwn;
                    if (topOwn == 0)
                    {
                        resultHeightByPrior = false;
                    }
                    if (bottomOwn == 0)
                    {
                        resultHeightByStrict = false;
                    }

                    if (resultHeightByPrior && resultHeightByStrict)
                    {
                        double halfCrossingOwn = 0.375 * size;
                        if (topOwn > halfCrossingOwn && bottomOwn > halfCrossingOwn)
                        {
                            double crossingOwnTop = topOwn - halfCrossingOwn;
                            result.top += crossingOwnTop;
                            result.height -= crossingOwnTop;
                            double crossingOwnBottom = bottomOwn - halfCrossingOwn;
                            result.height -= crossingOwnBottom;
                        }
                        else if (topOwn > halfCrossingOwn)
                        {
                            result.top += crossingOwnY;
                            result.height -= crossingOwnY;
                        }
                        else if (bottomOwn > halfCrossingOwn)
                        {
                            result.height -= crossingOwnY;
                        }
                    }
                    else if (resultHeightByPrior)
                    {
                        // Only top overflow applies, so the top edge moves down by the full
                        // excess.
                        result.top += crossingOwnY;
                        result.height -= crossingOwnY;
                    }
                    else if (resultHeightByStrict)
                    {
                        result.height -= crossingOwnY;
                    }
                }
            }

            return result;
        }

        private IRectangle _layoutAxisByOwnPart(ILineAxisView axisView, double size)
        {
            // An axis whose option position is still the enum default gets no rectangle, and the
            // list methods treat it as contributing nothing.
            if (axisView._getDefinition()._option.position == default)
            {
                return null;
            }

            // For an axis with an other side, the line shapes are adjusted by _adjustAxisRect
            // before the label bounds are combined in, so the labels are not adjusted.
            if (axisView._hasOtherSide())
            {
                IRectangle lineBounds = this._getShapesBounds(axisView._getLayoutLineShapes());
                this._adjustAxisRect(lineBounds, axisView, size);
                IRectangle labelBounds = this._getShapesBounds(axisView._getLayoutLabelShapes());
                return this._mixRect(lineBounds, labelBounds);
            }

            // Otherwise the bounds of all layout shapes, fetched with the true flag, form the base
            // rectangle, which may be null.
            IRectangle positionInContent = this._getShapesBounds(axisView._getLayoutShapes(true));

            if (positionInContent != null)
            {
                Position viewPosition = axisView.getViewPosition();
                // Cloned so that trimming below leaves the axis view's own rectangle unchanged.
                IRectangle axisLabelBounds = axisView._rectangle().clone();
                // On the right, the axis rectangle may not extend past the shapes' right edge; on
                // Auto, it may not start left of their left edge; any other position leaves
                // positionInContent as it is.
                if (viewPosition == Position.Right)
                {
                    if (axisLabelBounds.right > positionInContent.right)
                    {
                        double axisLabelOutRight = axisLabelBounds.right - positionInContent.right;
                        axisLabelBounds.width -= axisLabelOutRight;
                    }
                    positionInContent = this._mixRect(positionInContent, axisLabelBounds);
                }
                else if (viewPosition == Position.Auto)
                {
                    if (axisLabelBounds.left < positionInContent.left)
                    {
                        double axisLabelOutLeft = positionInContent.left - axisLabelBounds.left;
                        axisLabelBounds.left += axisLabelOutLeft;
                        axisLabelBounds.width -= axisLabelOutLeft;
                    }
                    positionInContent = this._mixRect(positionInContent, axisLabelBounds);
                }
            }

            // Runs on positionInContent even when no shapes gave bounds, in which case
            // positionInContent is null and null is returned.
            this._adjustAxisRect(positionInContent, axisView, size);
            return positionInContent;
        }
    }
}
