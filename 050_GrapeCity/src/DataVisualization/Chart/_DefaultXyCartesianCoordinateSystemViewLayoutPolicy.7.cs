/*
 * Positions and resizes the plot area rectangle of an x/y Cartesian coordinate system within its
 * layout bounds. LayoutPlotArea runs the members a and b over the horizontal and vertical axis
 * views and then applies any minimum inner size configured on the view. When the rectangle is too
 * small, EnsureInnerMinSize decides which way to grow it from the Near/Far positions of the axes.
 * AlignToBounds shifts a rectangle by the overhang of a source rectangle, and ExpandByMargins
 * grows a rectangle by a fraction of the source's gaps to the bounds.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart.Options;
namespace GrapeCity.DataVisualization.Chart {
    public partial class _DefaultXyCartesianCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IXyCartesianCoordinateSystemView> {
        private IRectangle EnsureInnerMinSize(IRectangle rect, IRectangle bounds, IXyCartesianCoordinateSystemView view) {
            // With no minimum size configured, the rectangle is returned as it is.
            var minSize = view._innerMinSize();
            if (minSize == null) {
                return rect;
            }
            List<IAxisView> horizontalAxes = view._getHorizontalAxisViews();
            List<IAxisView> verticalAxes = view._getVerticalAxisViews();
            double? minHeight = null;
            IValueOption heightOption = minSize.height;
            if (heightOption != null) {
                // A percentage is taken as the value times the bounds height, so 0.5 with a height
                // of 400 gives 200. Any other type leaves the minimum null, and the height is not
                // constrained.
                if (heightOption.type == ValueOptionType.Percentage) {
                    minHeight = heightOption.value * bounds.height;
                } else if (heightOption.type == ValueOptionType.Pixel) {
                    minHeight = heightOption.value;
                }
            }
            double? minWidth = null;
            IValueOption widthOption = minSize.width;
            if (widthOption != null) {
                if (widthOption.type == ValueOptionType.Percentage) {
                    minWidth = widthOption.value * bounds.width;
                } else if (widthOption.type == ValueOptionType.Pixel) {
                    minWidth = widthOption.value;
                }
            }
            // Width grows only when the rectangle is narrower than the minimum. If no vertical
            // axis is Near or Far, no branch below runs and the width stays unchanged.
            if (minWidth.HasValue && rect.width < minWidth.Value) {
                var leftSpace = rect.left - bounds.left;
                var rightSpace = bounds.right - rect.right;
                var extraWidth = minWidth.Value - rect.width;
                var hasNear = false;
                var hasFar = false;
                foreach (var axis in verticalAxes) {
                    if (axis.position == AxisPosition.Near) {
                        hasNear = true;
                    } else if (axis.position == AxisPosition.Far) {
                        hasFar = true;
                    }
                }
                // With axes on both sides, the rectangle grows by the same amount on each side.
                if (hasNear & hasFar) {
                    rect.left -= extraWidth * 0.5;
                    rect.width += extraWidth;
                } else if (hasNear) {
                    // With only a Near axis, the rectangle grows to the right. When the right
                    // space is short, the left edge moves by the shortfall. For extra 30 and right
                    // space 10, left moves by 20 and width still grows by 30.
                    if (rightSpace < extraWidth) {
                        var shift = extraWidth - rightSpace;
                        rect.left -= shift;
                        rect.width += rightSpace + shift;
                    } else {
                        rect.width += extraWidth;
                    }
                } else if (hasFar) {
                    // With only a Far axis, the rectangle grows to the left as far as the left
                    // space allows, and the rest extends the right edge. For extra 30 and left
                    // space 10, left moves by 10, width grows by 30, and the right edge moves by
                    // 20.
                    if (leftSpace < extraWidth) {
                        var rest = extraWidth - leftSpace;
                        rect.left -= leftSpace;
                        rect.width += leftSpace + rest;
                    } else {
                        rect.left -= extraWidth;
                        rect.width += extraWidth;
                    }
                }
            }
            if (minHeight.HasValue && rect.height < minHeight.Value) {
                var topSpace = rect.top - bounds.top;
                var bottomSpace = bounds.bottom - rect.bottom;
                var extraHeight = minHeight.Value - rect.height;
                var hasFar = false;
                var hasNear = false;
                foreach (var axis in horizontalAxes) {
                    if (axis.position == AxisPosition.Near) {
                        hasNear = true;
                    } else if (axis.position == AxisPosition.Far) {
                        hasFar = true;
                    }
                }
                // Height follows the width logic using the horizontal axes. A lone Far axis grows
                // the rectangle downward and lifts the top by any shortfall in bottom space.
                if (hasFar & hasNear) {
                    rect.top -= extraHeight * 0.5;
                    rect.height += extraHeight;
                } else if (hasFar) {
                    if (bottomSpace < extraHeight) {
                        var shift = extraHeight - bottomSpace;
                        rect.top -= shift;
                        rect.height += extraHeight;
                    } else {
                        rect.height += extraHeight;
                    }
                } else if (hasNear) {
                    // With only a Near axis, the rectangle grows upward when the top space is
                    // enough. Otherwise it grows downward only and the top stays fixed.
                    if (topSpace < extraHeight) {
                        rect.height += extraHeight;
                    } else {
                        rect.top -= extraHeight;
                        rect.height += extraHeight;
                    }
                }
            }
            return rect;
        }

        /// <summary>
        /// Moves the rectangle without changing its size. When the source sticks out on one side
        /// and not the other, the shift is the smaller of the two gaps. For leftDiff 10 and
        /// rightDiff -4, left moves by 4. A source fully inside or fully outside the bounds on an
        /// axis causes no shift on that axis.
        /// </summary>
        private IRectangle AlignToBounds(IRectangle rect, IRectangle source, IRectangle bounds) {
            var leftDiff = source.left - bounds.left;
            var rightDiff = bounds.right - source.right;
            var topDiff = source.top - bounds.top;
            var bottomDiff = bounds.bottom - source.bottom;
            double absLeft = Math.abs(leftDiff);
            double absRight = Math.abs(rightDiff);
            if (leftDiff >= 0 && rightDiff <= 0) {
                if (absLeft > absRight) {
                    rect.left -= absRight;
                } else {
                    rect.left -= absLeft;
                }
            } else if (rightDiff >= 0 && leftDiff <= 0) {
                if (absRight > absLeft) {
                    rect.left += absLeft;
                } else {
                    rect.left += absRight;
                }
            }
            double absTop = Math.abs(topDiff);
            double absBottom = Math.abs(bottomDiff);
            if (topDiff >= 0 && bottomDiff <= 0) {
                if (absTop > absBottom) {
                    rect.top -= absBottom;
                } else {
                    rect.top -= absTop;
                }
            } else if (bottomDiff >= 0 && topDiff <= 0) {
                if (absBottom > absTop) {
                    rect.top += absTop;
                } else {
                    rect.top += absBottom;
                }
            }
            return rect;
        }

        /// <summary>
        /// Each positive gap between source and bounds, scaled by factor, is added to that side.
        /// Growth on the left or top also moves the origin so the opposite edge stays put. For
        /// example, leftDiff 20 with factor 0.5 moves left by 10 and adds 10 to the width.
        /// </summary>
        private IRectangle ExpandByMargins(IRectangle rect, IRectangle source, IRectangle bounds, double factor) {
            var leftDiff = source.left - bounds.left;
            var rightDiff = bounds.right - source.right;
            var topDiff = source.top - bounds.top;
            var bottomDiff = bounds.bottom - source.bottom;
            if (leftDiff > 0) {
                rect.left -= leftDiff * factor;
                rect.width += leftDiff * factor;
            }
            if (rightDiff > 0) {
                rect.width += rightDiff * factor;
            }
            if (topDiff > 0) {
                rect.top -= topDiff * factor;
                rect.height += topDiff * factor;
            }
            if (bottomDiff > 0) {
                rect.height += bottomDiff * factor;
            }
            return rect;
        }

        private IRectangle LayoutPlotArea(IRectangle rect, IRectangle source, IRectangle bounds, IXyCartesianCoordinateSystemView view) {
            var horizontalAxes = view._getHorizontalAxisViews();
            var verticalAxes = view._getVerticalAxisViews();
            // b runs only when there are vertical axes and a only when there are horizontal axes,
            // vertical first. Each takes the rectangle returned by the step before it.
            if (verticalAxes.Count > 0) {
                rect = this.b(rect, source, bounds, verticalAxes);
            }
            if (horizontalAxes.Count > 0) {
                rect = this.a(rect, source, bounds, horizontalAxes);
            }
            // The minimum size is applied after the axis steps so it works on their final
            // rectangle.
            return this.EnsureInnerMinSize(rect, bounds, view);
        }
    }
}
