/*
 * Fits a chart plot rectangle to the areas around it for an x-y cartesian coordinate system view.
 * LayoutCoordinateSystem calls ArrangeHorizontalAxes and then ArrangeVerticalAxes, each only when
 * the view has axes in the list it passes. It then calls LayoutAxes, which grows the result up to
 * the view's inner minimum size and picks the direction of growth from the sides that have axes.
 * AlignPlotRectangle shifts the plot rectangle without resizing it to offset an inner area that
 * overflows an outer one, and ApplyScaledPadding enlarges it by a fraction of the gaps between the
 * two areas. Each method adjusts the given plotArea and returns it.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    #region _DefaultXyCartesianCoordinateSystemViewLayoutPolicy
    public partial class _DefaultXyCartesianCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IXyCartesianCoordinateSystemView>
    {
        /// <summary>
        /// Grows plotArea to the view's inner minimum size, measured against clientArea, and leaves
        /// any dimension that is already large enough unchanged. The shortfall goes toward the side
        /// with no axis, so an edge that has an axis stays where it is when there is room.
        /// </summary>
        private IRectangle LayoutAxes(IRectangle plotArea, IRectangle clientArea, IXyCartesianCoordinateSystemView coodinateSystemView)
        {
            double diffLeft;
            double diffRight;
            double diffTop;
            double diffBottom;

            // When the view defines no minimum size, the rectangle is returned unchanged.
            var minSize = coodinateSystemView._innerMinSize();
            if (minSize == null)
            {
                return plotArea;
            }

            var horizontalAxisViews = coodinateSystemView._getHorizontalAxisViews();
            var verticalAxisViews = coodinateSystemView._getVerticalAxisViews();

            // A percentage is a fraction of the client area, so 0.5 with a client 600 pixels high
            // gives 300. Any option type other than Percentage or Pixel leaves the size null and
            // skips that dimension.
            double? finalHeight = null;
            IValueOption finalHeightOption = minSize.height;
            if (finalHeightOption != null)
            {
                if (finalHeightOption.type == ValueOptionType.Percentage)
                {
                    finalHeight = finalHeightOption.value * clientArea.height;
                }
                else if (finalHeightOption.type == ValueOptionType.Pixel)
                {
                    finalHeight = finalHeightOption.value;
                }
            }

            double? finalWidth = null;
            IValueOption finalWidthOption = minSize.width;
            if (finalWidthOption != null)
            {
                if (finalWidthOption.type == ValueOptionType.Percentage)
                {
                    finalWidth = finalWidthOption.value * clientArea.width;
                }
                else if (finalWidthOption.type == ValueOptionType.Pixel)
                {
                    finalWidth = finalWidthOption.value;
                }
            }

            // Width.
            if (finalWidth.HasValue && plotArea.width < finalWidth.Value)
            {
                // These are the free gaps between the plot and client edges. Example: client
                // 0..500 and plot 50..350 with a minimum of 400 give diffLeft 50, diffRight 150
                // and a shortfall of 100.
                diffLeft = plotArea.left - clientArea.left;
                diffRight = clientArea.right - plotArea.right;
                var value = finalWidth.Value - plotArea.width;
                var hasLeftAxis = false;
                var hasRightAxis = false;

                // Near vertical axes count as left and Far ones as right; other positions are
                // ignored. With no axis on either side, the width is not changed.
                foreach (IAxisView verticalAxis in verticalAxisViews)
                {
                    if (verticalAxis.position == AxisPosition.Near)
                    {
                        hasLeftAxis = true;
                    }
                    else if (verticalAxis.position == AxisPosition.Far)
                    {
                        hasRightAxis = true;
                    }
                }

                if (hasLeftAxis && hasRightAxis)
                {
                    // With axes on both sides, the shortfall is split evenly and half goes to each
                    // side.
                    plotArea.left -= value * 0.5;
                    plotArea.width += value;
                }
                else if (hasLeftAxis)
                {
                    // With a left axis only, the plot grows rightward; if the right gap is too
                    // small, the left edge moves by the remainder, and the width still grows by
                    // the full shortfall. In the example the gap of 150 covers 100, so left stays
                    // at 50 and the width becomes 400.
                    if (diffRight < value)
                    {
                        var realValue = value - diffRight;
                        plotArea.left -= realValue;
                        plotArea.width += diffRight + realValue;
                    }
                    else
                    {
                        plotArea.width += value;
                    }
                }
                else if (hasRightAxis)
                {
                    // With a right axis only, the plot grows leftward, but the left edge moves at
                    // most to the client's left; the width still grows by the full shortfall. In
                    // the example left goes from 50 to 0 and the width to 400, so the right edge
                    // ends at 400.
                    if (diffLeft < value)
                    {
                        var realValue = value - diffLeft;
                        plotArea.left -= diffLeft;
                        plotArea.width += diffLeft + realValue;
                    }
                    else
                    {
                        plotArea.left -= value;
                        plotArea.width += value;
                    }
                }
            }

            // Height.
            if (finalHeight.HasValue && plotArea.height < finalHeight.Value)
            {
                diffTop = plotArea.top - clientArea.top;
                diffBottom = clientArea.bottom - plotArea.bottom;
                var value = finalHeight.Value - plotArea.height;
                var hasTopAxis = false;
                var hasBottomAxis = false;

                // Near horizontal axes count as bottom and Far ones as top.
                foreach (IAxisView horizontalAxis in horizontalAxisViews)
                {
                    if (horizontalAxis.position == AxisPosition.Near)
                    {
                        hasBottomAxis = true;
                    }
                    else if (horizontalAxis.position == AxisPosition.Far)
                    {
                        hasTopAxis = true;
                    }
                }

                if (hasTopAxis && hasBottomAxis)
                {
                    plotArea.top -= value * 0.5;
                    plotArea.height += value;
                }
                else if (hasTopAxis)
                {
                    // With a top axis only, the plot grows downward, and the top moves up only by
                    // the part that the bottom gap cannot hold.
                    if (diffBottom < value)
                    {
                        var realValue = value - diffBottom;
                        plotArea.top -= realValue;
                        plotArea.height += value;
                    }
                    else
                    {
                        plotArea.height += value;
                    }
                }
                else if (hasBottomAxis)
                {
                    // When the space above is shorter than the shortfall, the top moves up by all
                    // of it and the remainder goes downward.
                    if (diffTop < value)
                    {
                        plotArea.top -= diffTop;
                        plotArea.height += value;
                    }
                    else
                    {
                        // There is enough room above, so the bottom edge stays and the top moves
                        // up by the full shortfall.
                        plotArea.top -= value;
                        plotArea.height += value;
                    }
                }
            }

            return plotArea;
        }

        /// <summary>
        /// Moves plotArea, keeping its size, when innerArea overflows outerArea on one side while a
        /// gap remains on the opposite side. The shift is the smaller of the overflow and the
        /// opposite gap: diffLeft 20 with diffRight -5 moves left by 5.
        /// </summary>
        private IRectangle AlignPlotRectangle(IRectangle plotArea, IRectangle innerArea, IRectangle outerArea)
        {
            var diffLeft = innerArea.left - outerArea.left;
            var diffRight = outerArea.right - innerArea.right;
            var diffTop = innerArea.top - outerArea.top;
            var diffBottom = outerArea.bottom - innerArea.bottom;
            var absLeft = Math.abs(diffLeft);
            var absRight = Math.abs(diffRight);

            // When both differences are zero, the first branch runs with a shift of zero. When
            // both sides have gaps or both overflow, nothing moves.
            if (diffLeft >= 0 && diffRight <= 0)
            {
                plotArea.left -= absLeft > absRight ? absRight : absLeft;
            }
            else if (diffRight >= 0 && diffLeft <= 0)
            {
                plotArea.left += absRight > absLeft ? absLeft : absRight;
            }

            var absTop = Math.abs(diffTop);
            var absBottom = Math.abs(diffBottom);

            // The same rule applies vertically: overflow at the bottom with room at the top moves
            // the plot up, and the reverse moves it down.
            if (diffTop >= 0 && diffBottom <= 0)
            {
                plotArea.top -= absTop > absBottom ? absBottom : absTop;
            }
            else if (diffBottom >= 0 && diffTop <= 0)
            {
                plotArea.top += absBottom > absTop ? absTop : absBottom;
            }

            return plotArea;
        }

        /// <summary>
        /// Widens plotArea outward on each side where innerArea sits inside outerArea, by that gap
        /// times ratio. With ratio 0.5 and a left gap of 20, left moves by 10 and the width grows
        /// by 10; sides where inner reaches or passes outer add nothing.
        /// </summary>
        private IRectangle ApplyScaledPadding(IRectangle plotArea, IRectangle innerArea, IRectangle outerArea, double ratio)
        {
            var diffLeft = innerArea.left - outerArea.left;
            var diffRight = outerArea.right - innerArea.right;
            var diffTop = innerArea.top - outerArea.top;
            var diffBottom = outerArea.bottom - innerArea.bottom;

            if (diffLeft > 0)
            {
                // Growth on the left or top must move the edge as well as the size so that the
                // opposite edge stays fixed; growth on the right or bottom changes only the size.
                plotArea.left -= diffLeft * ratio;
                plotArea.width += diffLeft * ratio;
            }

            if (diffRight > 0)
            {
                plotArea.width += diffRight * ratio;
            }

            if (diffTop > 0)
            {
                plotArea.top -= diffTop * ratio;
                plotArea.height += diffTop * ratio;
            }

            if (diffBottom > 0)
            {
                plotArea.height += diffBottom * ratio;
            }

            return plotArea;
        }

        /// <summary>
        /// The minimum-size growth runs last, so it sees the rectangle after both arrangement
        /// steps, and it uses outerArea as its client area.
        /// </summary>
        private IRectangle LayoutCoordinateSystem(IRectangle plotArea, IRectangle innerArea, IRectangle outerArea, IXyCartesianCoordinateSystemView coodinateSystemView)
        {
            var horizontalAxisViews = coodinateSystemView._getHorizontalAxisViews();
            var verticalAxisViews = coodinateSystemView._getVerticalAxisViews();

            // Each arrangement step runs only when its axis list is not empty.
            if (verticalAxisViews.Count > 0)
            {
                plotArea = ArrangeHorizontalAxes(plotArea, innerArea, outerArea, verticalAxisViews);
            }

            if (horizontalAxisViews.Count > 0)
            {
                plotArea = ArrangeVerticalAxes(plotArea, innerArea, outerArea, horizontalAxisViews);
            }

            return LayoutAxes(plotArea, outerArea, coodinateSystemView);
        }
    }
    #endregion
}
