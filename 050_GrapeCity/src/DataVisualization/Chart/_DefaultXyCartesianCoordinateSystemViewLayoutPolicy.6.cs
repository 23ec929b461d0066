/*
 * Works out where an axis of an XY cartesian view is laid out and offers rectangle helpers that
 * merge, compare and shrink rectangles. _getAxisLayoutRectangle joins the bounds of an axis's
 * shapes with the part of the axis rectangle on its own edge. It then hands the result to
 * _adjustAxisRectangleHeight, which clips it to the suggested height when a forced height or
 * maximum height is set; _adjustAxisRectangleWidth does the same sideways. The width, height and
 * shrink helpers change the rectangle they are given in place instead of copying it.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Common;
    using GrapeCity.DataVisualization.Ava.ChartService;
    using GrapeCity.DataVisualization.ChartService;
    using GrapeCity.DataVisualization.Chart.Ava.Extenstions;
    using GrapeCity.DataVisualization.Infrastructure;
    using GrapeCity.DataVisualization.Options;
    public partial class _DefaultXyCartesianCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IXyCartesianCoordinateSystemView>
    {
        /// <summary>
        /// Returns null for an axis whose position is None. With an other side, only the line
        /// shapes are height-clipped before the label bounds are joined, so labels keep their full
        /// extent. Otherwise all layout shapes are joined with the axis rectangle and the whole
        /// result is clipped.
        /// </summary>
        private IRectangle _getAxisLayoutRectangle(ILineAxisView axis, double size)
        {
            if (axis._getDefinition()._option.position == Position.None)
            {
                return null;
            }
            if (axis._hasOtherSide())
            {
                IRectangle lineRectangle = this.a(axis._getLayoutLineShapes());
                _adjustAxisRectangleHeight(lineRectangle, axis, size);
                IRectangle labelRectangle = this.a(axis._getLayoutLabelShapes());
                return _rectangle(lineRectangle, labelRectangle);
            }
            IRectangle shapesRectangle = this.a(axis._getLayoutShapes(true));
            if (shapesRectangle != null)
            {
                Position position = axis.getViewPosition();
                // Cloned so the trimming below leaves the axis's own rectangle untouched.
                IRectangle axisRectangle = axis._rectangle().clone();
                if (position == Position.Bottom)
                {
                    if (axisRectangle.bottom > shapesRectangle.bottom)
                    {
                        // Example: axis bottom 200 and shapes bottom 180 cut the height by 20, so
                        // the union does not reach below the shapes.
                        axisRectangle.height -= axisRectangle.bottom - shapesRectangle.bottom;
                    }
                    shapesRectangle = _rectangle(shapesRectangle, axisRectangle);
                }
                else if (position == Position.Top)
                {
                    if (axisRectangle.top < shapesRectangle.top)
                    {
                        // Example: axis top 10 and shapes top 25 give an offset of 15; top moves
                        // to 25 and height drops by 15, so the bottom edge stays put.
                        double offset = shapesRectangle.top - axisRectangle.top;
                        axisRectangle.top += offset;
                        axisRectangle.height -= offset;
                    }
                    shapesRectangle = _rectangle(shapesRectangle, axisRectangle);
                }
            }
            // Also reached when shapesRectangle is null; the helper then returns at once and null
            // is returned.
            _adjustAxisRectangleHeight(shapesRectangle, axis, size);
            return shapesRectangle;
        }
        /// <summary>
        /// Acts only when a forced width or maximum width exists and the rectangle is wider than
        /// the suggested width. Right alignment, or a left axis with no alignment set, keeps the
        /// right edge. Center splits the surplus. Any other case keeps the left edge.
        /// </summary>
        private void _adjustAxisRectangleWidth(IRectangle rectangle, ILineAxisView axis, double size)
        {
            double? forceWidth = axis._getForceWidth(size);
            double? forceMaxWidth = axis._getForceMaxWidth(size);
            if (!forceWidth.HasValue && !forceMaxWidth.HasValue)
            {
                return;
            }
            if (rectangle == null)
            {
                return;
            }
            double width = axis._getSuggestWidth(size);
            Position position = axis.getViewPosition();
            HAlign? labelAlignment = axis._getDefinition()._option.labelAlignment;
            if (!(rectangle.width > width))
            {
                return;
            }
            if (labelAlignment.HasValue)
            {
                if (labelAlignment == HAlign.Right)
                {
                    rectangle.left += rectangle.width - width;
                }
                else if (labelAlignment == HAlign.Center)
                {
                    // Example: width 120 and suggested width 80 move left by 20 and give width 80.
                    rectangle.left += (rectangle.width - width) / 2d;
                }
            }
            else if (position == Position.Left)
            {
                rectangle.left += rectangle.width - width;
            }
            rectangle.width = width;
        }
        /// <summary>
        /// Vertical counterpart of the width adjustment. A top axis keeps its bottom edge by moving
        /// its top down. A bottom axis keeps its top edge. Axes at any other position are left as
        /// they are.
        /// </summary>
        private void _adjustAxisRectangleHeight(IRectangle rectangle, ILineAxisView axis, double size)
        {
            if (rectangle == null)
            {
                return;
            }
            double? forceHeight = axis._getForceHeight(size);
            double? forceMaxHeight = axis._getForceMaxHeight(size);
            if (!forceHeight.HasValue && !forceMaxHeight.HasValue)
            {
                return;
            }
            double height = axis._getSuggestHeight(size);
            Position position = axis.getViewPosition();
            if (position == Position.Top && rectangle.height > height)
            {
                rectangle.top += rectangle.height - height;
                rectangle.height = height;
                return;
            }
            if (position == Position.Bottom && rectangle.height > height)
            {
                rectangle.height = height;
            }
        }
        /// <summary>
        /// Union that tolerates nulls: returns the other rectangle when one is null and null only
        /// when both are.
        /// </summary>
        IRectangle _rectangle(IRectangle a, IRectangle b)
        {
            if (a != null)
            {
                if (b != null)
                {
                    return _RectangleUtility._unionOfRectangles(new IRectangle[] { a, b });
                }
                return a;
            }
            if (b != null)
            {
                return b;
            }
            return null;
        }
        /// <summary>
        /// a fits in b when each dimension of a is smaller than b's or within 0.5 of it. Example:
        /// width 100.4 against 100 still fits.
        /// </summary>
        private bool _isSizeFitIn(ISize a, ISize b)
        {
            double tolerance = 0.5;
            if (!(a.width < b.width) && !(GrapeCity.DataVisualization.TypeScript.Math.abs(a.width - b.width) < tolerance))
            {
                return false;
            }
            return a.height < b.height || GrapeCity.DataVisualization.TypeScript.Math.abs(a.height - b.height) < tolerance;
        }
        /// <summary>
        /// True when the intersection of a and b equals a under pixel-rounded comparison, meaning a
        /// lies within b. Otherwise it falls back to comparing a with b directly.
        /// </summary>
        private bool _isRectangleInside(IRectangle a, IRectangle b)
        {
            IRectangle intersection = _RectangleUtility._intersectionOfRectangle(new IRectangle[] { a, b });
            if (_rectanglePixelRoundEqualityComparer._equalsWith(a, intersection))
            {
                return true;
            }
            return _rectanglePixelRoundEqualityComparer._equalsWith(a, b);
        }
        /// <summary>
        /// Exact edge containment of b in a with no tolerance; a must also be at least as wide and
        /// as tall as b.
        /// </summary>
        private bool _containsRectangle(IRectangle a, IRectangle b)
        {
            if (a.left > b.left || a.right < b.right || a.top > b.top || a.bottom < b.bottom)
            {
                return false;
            }
            if (a.width < b.width || a.height < b.height)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// All four edges must lie within 0.5 of each other; width and height follow from the
        /// edges.
        /// </summary>
        private bool _isRectangleNearlyEqual(IRectangle a, IRectangle b)
        {
            double tolerance = 0.5;
            return GrapeCity.DataVisualization.TypeScript.Math.abs(b.right - a.right) < tolerance
                && GrapeCity.DataVisualization.TypeScript.Math.abs(b.left - a.left) < tolerance
                && GrapeCity.DataVisualization.TypeScript.Math.abs(b.top - a.top) < tolerance
                && GrapeCity.DataVisualization.TypeScript.Math.abs(b.bottom - a.bottom) < tolerance;
        }
        /// <summary>
        /// Trims a in place on each side where b reaches beyond c, by the size of that overhang,
        /// clamping the size at zero. Example: b.left 5 and c.left 20 give an offset of -15, so a's
        /// left moves 15 to the right and its width drops by 15.
        /// </summary>
        private IRectangle _shrinkRectangle(IRectangle a, IRectangle b, IRectangle c)
        {
            double leftOffset = b.left - c.left;
            double rightOffset = b.right - c.right;
            double topOffset = b.top - c.top;
            double bottomOffset = b.bottom - c.bottom;
            double amount = GrapeCity.DataVisualization.TypeScript.Math.abs(leftOffset);
            if (leftOffset < 0d)
            {
                if (amount < a.width)
                {
                    a.left += amount;
                    a.width -= amount;
                }
                else
                {
                    // When the overhang is at least the width, a collapses to zero width at its
                    // former right edge, so the width never goes negative.
                    a.left += a.width;
                    a.width = 0d;
                }
            }
            amount = GrapeCity.DataVisualization.TypeScript.Math.abs(rightOffset);
            if (rightOffset > 0d)
            {
                if (amount < a.width)
                {
                    a.width -= amount;
                }
                else
                {
                    a.width = 0d;
                }
            }
            amount = GrapeCity.DataVisualization.TypeScript.Math.abs(topOffset);
            if (topOffset < 0d)
            {
                if (amount < a.height)
                {
                    a.top += amount;
                    a.height -= amount;
                }
                else
                {
                    // When the overhang is at least the height, a collapses to zero height at its
                    // former bottom edge.
                    a.top += a.height;
                    a.height = 0d;
                }
            }
            amount = GrapeCity.DataVisualization.TypeScript.Math.abs(bottomOffset);
            if (bottomOffset > 0d)
            {
                if (amount < a.height)
                {
                    a.height -= amount;
                }
                else
                {
                    a.height = 0d;
                }
            }
            return a;
        }
    }
}
