/*
 * Helpers for the XY cartesian layout policy fit a plot rectangle along one dimension, find the
 * bounds of visible rectangle shapes, and scale a rectangle. The width and height adjusters mirror
 * each other. Each measures the gaps between rect's edges and the edges of rectFront and
 * rectDefault as fractions of rectDefault's size, then changes rect in place only when those gaps
 * together leave too little room. The type's static constructor sets up the shared pixel-rounding
 * comparer once, before any instance is used.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{

    public partial class _DefaultXyCartesianCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IXyCartesianCoordinateSystemView>
    {
        /// <summary>
        /// Runs once per type, so every instance shares the same comparer with its 0.5 argument.
        /// </summary>
        static _DefaultXyCartesianCoordinateSystemViewLayoutPolicy()
        {
            _rectanglePixelRoundEqualityComparer = new _RectanglePixelRoundEqualityComparer(new double?(0.5));
        }

        /// <summary>
        /// Returns the same rect it was given, possibly with left and width overwritten. Every
        /// entry in axes must be an ILineAxisView, or the cast throws InvalidCastException.
        /// </summary>
        private IRectangle _adjustRectangleWidth(IRectangle rect, IRectangle rectFront, IRectangle rectDefault, List<IAxisView> axes)
        {
            var actualWidth = rectDefault.width;
            var hasForceSize = false;
            var hasLeft = false;
            var hasRight = false;

            foreach (var item in axes)
            {
                var axisView = (ILineAxisView)item;

                // The force getters stop being called once any axis reports a forced width or
                // forced maximum width.
                if (!hasForceSize)
                {
                    if (axisView._getForceWidth(actualWidth).HasValue || axisView._getForceMaxWidth(actualWidth).HasValue)
                        hasForceSize = true;
                }

                var labelPosition = axisView.getLabelPosition();
                var viewPosition = axisView.getViewPosition();

                // An axis counts for a side when either its label or its view sits there.
                if (labelPosition == Options.Position.Left || viewPosition == Options.Position.Left)
                    hasLeft = true;

                if (labelPosition == Options.Position.Right || viewPosition == Options.Position.Right)
                    hasRight = true;
            }

            var actualLeftDiff = TypeScript.Math.b(0d, rect.left - TypeScript.Math.a(rectFront.left, rectDefault.left));
            var actualRightDiff = TypeScript.Math.b(0d, TypeScript.Math.b(rectFront.right, rectDefault.right) - rect.right);
            // Both gaps are measured against rectDefault's width. A zero width gives NaN or
            // infinite ratios, and NaN makes every later comparison false, so rect stays
            // unchanged.
            var leftRatio = actualLeftDiff / actualWidth;
            var rightRatio = actualRightDiff / actualWidth;

            if (hasForceSize)
            {
                // With a forced size, rect collapses to zero width once the gaps exceed the whole
                // width. For example, with width 200 and gaps 120 and 100, the ratios 0.6 and 0.5
                // sum to 1.1, and if both sides have axes, left becomes rectDefault.left + 100.
                if (leftRatio + rightRatio > 1d)
                {
                    var half = 0.5;
                    var leftFits = hasLeft && leftRatio >= half;
                    var rightFits = hasRight && rightRatio >= half;

                    if (leftFits && rightFits)
                    {
                        rect.left = rectDefault.left + actualWidth * half;
                        rect.width = 0d;
                    }
                    else if (leftFits && hasRight)
                    {
                        rect.left = rectDefault.right - actualRightDiff;
                        rect.width = 0d;
                    }
                    else if (rightFits && hasLeft)
                    {
                        rect.left = rectDefault.left + actualLeftDiff;
                        rect.width = 0d;
                    }
                }
            }
            else
            {
                var mildWidth = 0.25;
                // Without a forced size, rect shrinks to a quarter of the width once the gaps pass
                // 75 percent. With width 400 and gaps 200 and 120 (ratios 0.5 and 0.3), only the
                // left side reaches 0.375, giving width 100 and left = rectDefault.right - 120 -
                // 100.
                if (leftRatio + rightRatio > 0.75)
                {
                    var mildOffset = 0.375;
                    var leftFits = hasLeft && leftRatio >= mildOffset;
                    var rightFits = hasRight && rightRatio >= mildOffset;

                    if (leftFits && rightFits)
                    {
                        // Left at 37.5 percent plus a 25 percent width places rect over the middle
                        // quarter, from 37.5 to 62.5 percent.
                        rect.left = rectDefault.left + actualWidth * mildOffset;
                        rect.width = actualWidth * mildWidth;
                    }
                    else if (leftFits)
                    {
                        // The right edge sits actualRightDiff in from rectDefault.right, and the
                        // quarter width extends leftward from there.
                        rect.left = rectDefault.right - actualRightDiff - actualWidth * mildWidth;
                        rect.width = actualWidth * mildWidth;
                    }
                    else if (rightFits)
                    {
                        // Unlike the forced branch, these one-sided cases don't require an axis on
                        // the opposite side.
                        rect.left = rectDefault.left + actualLeftDiff;
                        rect.width = actualWidth * mildWidth;
                    }
                }
            }

            return rect;
        }

        /// <summary>
        /// Same rules as _adjustRectangleWidth, applied to top, bottom and height, with top and
        /// bottom axis positions in place of left and right.
        /// </summary>
        private IRectangle _adjustRectangleHeight(IRectangle rect, IRectangle rectFront, IRectangle rectDefault, List<IAxisView> axes)
        {
            var actualHeight = rectDefault.height;
            var hasForceSize = false;
            var hasTop = false;
            var hasBottom = false;

            foreach (var item in axes)
            {
                var axisView = (ILineAxisView)item;

                if (!hasForceSize)
                {
                    if (axisView._getForceHeight(actualHeight).HasValue || axisView._getForceMaxHeight(actualHeight).HasValue)
                        hasForceSize = true;
                }

                var labelPosition = axisView.getLabelPosition();
                var viewPosition = axisView.getViewPosition();

                if (labelPosition == Options.Position.Top || viewPosition == Options.Position.Top)
                    hasTop = true;

                if (labelPosition == Options.Position.Bottom || viewPosition == Options.Position.Bottom)
                    hasBottom = true;
            }

            // Gaps are measured on the vertical edges of rect, rectFront and rectDefault.
            var actualTopDiff = TypeScript.Math.b(0d, rect.top - TypeScript.Math.a(rectFront.top, rectDefault.top));
            var actualBottomDiff = TypeScript.Math.b(0d, TypeScript.Math.b(rectFront.bottom, rectDefault.bottom) - rect.bottom);
            var topRatio = actualTopDiff / actualHeight;
            var bottomRatio = actualBottomDiff / actualHeight;

            if (hasForceSize)
            {
                if (topRatio + bottomRatio > 1d)
                {
                    var half = 0.5;
                    var topFits = hasTop && topRatio >= half;
                    var bottomFits = hasBottom && bottomRatio >= half;

                    if (topFits && bottomFits)
                    {
                        rect.top = rectDefault.top + actualHeight * half;
                        rect.height = 0d;
                    }
                    else if (topFits && hasBottom)
                    {
                        rect.top = rectDefault.bottom - actualBottomDiff;
                        rect.height = 0d;
                    }
                    else if (bottomFits && hasTop)
                    {
                        rect.top = rectDefault.top + actualTopDiff;
                        rect.height = 0d;
                    }
                }
            }
            else
            {
                var mildHeight = 0.25;
                if (topRatio + bottomRatio > 0.75)
                {
                    var mildOffset = 0.375;
                    var topFits = hasTop && topRatio >= mildOffset;
                    var bottomFits = hasBottom && bottomRatio >= mildOffset;

                    if (topFits && bottomFits)
                    {
                        rect.top = rectDefault.top + actualHeight * mildOffset;
                        rect.height = actualHeight * mildHeight;
                    }
                    else if (topFits)
                    {
                        rect.top = rectDefault.bottom - actualBottomDiff - actualHeight * mildHeight;
                        rect.height = actualHeight * mildHeight;
                    }
                    else if (bottomFits)
                    {
                        rect.top = rectDefault.top + actualTopDiff;
                        rect.height = actualHeight * mildHeight;
                    }
                }
            }

            return rect;
        }

        /// <summary>
        /// Returns null for an empty list, because plotArea starts as null and the loop never runs.
        /// </summary>
        private IRectangle _getShapesBounds(List<_RectangleShape> visibleRectangleShapes)
        {
            IRectangle plotArea = null;

            foreach (var visibleRectangleShape in visibleRectangleShapes)
            {
                // Each coordinate is reduced across all four corners, so the result doesn't depend
                // on corner order.
                var x = TypeScript.Math.a(
                    visibleRectangleShape.leftTop.x,
                    visibleRectangleShape.rightTop.x,
                    visibleRectangleShape.rightBottom.x,
                    visibleRectangleShape.leftBottom.x
                );

                var x1 = TypeScript.Math.b(
                    visibleRectangleShape.leftTop.x,
                    visibleRectangleShape.rightTop.x,
                    visibleRectangleShape.rightBottom.x,
                    visibleRectangleShape.leftBottom.x
                );

                var y = TypeScript.Math.a(
                    visibleRectangleShape.leftTop.y,
                    visibleRectangleShape.rightTop.y,
                    visibleRectangleShape.rightBottom.y,
                    visibleRectangleShape.leftBottom.y
                );

                var y1 = TypeScript.Math.b(
                    visibleRectangleShape.leftTop.y,
                    visibleRectangleShape.rightTop.y,
                    visibleRectangleShape.rightBottom.y,
                    visibleRectangleShape.leftBottom.y
                );

                // Width and height are the differences of the two x results and the two y results.
                Rect plotAreai = new Rect(x, y, x1-x, y1-y);


                // d receives null on the first pass and the accumulated result on later ones.
                plotArea = d(plotArea, plotAreai);
            }

            return plotArea;
        }

        /// <summary>
        /// Builds a new Rect rather than changing rect: position is kept and size is divided. For
        /// example, 300 by 200 with w 1.5 and h 2 becomes 200 by 100. A zero divisor yields an
        /// infinite or NaN size.
        /// </summary>
        private IRectangle _scaleRectangle(IRectangle rect, double w, double h)
        {

            return new Rect(rect.left, rect.top, rect.width / w, rect.height / h);

        }
    }
}
