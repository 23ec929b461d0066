/*
 * Lays out a two-axis cartesian coordinate system around a suggested plot rectangle and measures
 * the space it needs. LayoutCoordinateSystem resets automatic settings on the horizontal axes and
 * stores an enlarged inner plot rectangle on the render context. It then calls
 * LayoutCoordinateSystemWithOptions, which lays out the axes, initializes scales and places the
 * vertical and then the horizontal axes. When asked, it also lays out the plot views and collects
 * their shapes. The bounds of axes, plot area and shapes are then trimmed by ApplyAxisInsets, so
 * each side takes no more room than its axes suggest, within a cap.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Default layout policy for cartesian coordinate system with two axes.
    /// </summary>
    public partial class _DefaultXyCartesianCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IXyCartesianCoordinateSystemView>
    {
        /// <summary>
        /// Lays out the whole plot list in the coordinate system rectangle, then gathers layout
        /// shapes only from views that are ICartesianPlotView. Other views are laid out but add no
        /// shapes, and the result is empty when no view qualifies.
        /// </summary>
        private List<_RectangleShape> LayoutPlotViews(IRender render,
            IRectangle coordinateSystemRect,
            IRenderContext renderContext,
            IPlotListView plotListView)
        {
            List<_RectangleShape> shapes = new List<_RectangleShape>();

            // The plot views and their shapes are read only after this layout call.
            plotListView._layout(render, coordinateSystemRect, renderContext);
            IPlotView[] plotViews = plotListView._getPlotViews();
            for (int j = 0; j < plotViews.Length; j++)
            {
                IPlotView plotView = plotViews[j];

                if (plotView is ICartesianPlotView)
                {
                    ICartesianPlotView cartesianPlotView = (ICartesianPlotView)plotView;

                    // Appends this view's shapes to those already gathered, so shapes from every
                    // cartesian view accumulate in one list.
                    ArrayExtension.push<_RectangleShape>(shapes, ArrayExtension.toArray<_RectangleShape>(cartesianPlotView._getLayoutShapes()));
                }
            }

            return shapes;
        }

        /// <summary>
        /// Entry point that prepares shared state before the layout. It passes isSuberbBody as true
        /// and no suggested rectangle, so the inner plot area serves as the starting suggestion.
        /// </summary>
        private List<IRectangle> LayoutCoordinateSystem(IRender render,
            IRectangle coordinateSystemRect,
            IRenderContext renderContext,
            IXyCartesianCoordinateSystemView coordinateSystemView,
            IRectangle innerPlotArea,
            bool autoResize)
        {

            // The render context gets the inner plot area inflated by 10000 in each dimension
            // through _inflateRectangle.
            renderContext._innerPlotAreaRect = _RectangleUtility._inflateRectangle(innerPlotArea, 10000d, 10000d);

            // Automatic label angle and overflow on each horizontal axis are set back to null
            // before the layout runs.
            foreach (IAxisView axisView in coordinateSystemView._getHorizontalAxisViews())
            {
                axisView._autoAngle = null;
                axisView._autoOverflow = null;
            }

            return this.LayoutCoordinateSystemWithOptions(render, coordinateSystemRect, renderContext, coordinateSystemView, innerPlotArea, autoResize, true, null);
        }

        /// <summary>
        /// Returns two rectangles. Index 0 encloses the axes, the plot area and the plot shapes.
        /// Index 1 encloses only the axes and the plot area. Both are trimmed by ApplyAxisInsets.
        /// </summary>
        private List<IRectangle> LayoutCoordinateSystemWithOptions(
            IRender render,
            IRectangle coordinateSystemRect,
            IRenderContext renderContext,
            IXyCartesianCoordinateSystemView coordinateSystemView,
            IRectangle innerPlotArea,
            bool autoResize,
            bool isSuberbBody,
            IRectangle suggestRect = null)
        {
            IRectangle suggestRect2;

            List<_RectangleShape> bodyShapes;

            // Each call starts a fresh axis label list on the render context.
            renderContext._axisLabels = new List<_RectangleShape>();

            if (suggestRect == null)
            {
                suggestRect = innerPlotArea;
            }

            // Axes are laid out and scales initialized before any single axis is placed below.
            this.LayoutAxes(coordinateSystemView, coordinateSystemRect, innerPlotArea, render, isSuberbBody);

            this.InitCartesianAxisScales(coordinateSystemView._getPlotListView(), render);

            List<ILineAxisView> horizontalAxisViews = ArrayExtension.asArray<ILineAxisView>(coordinateSystemView._getHorizontalAxisViews());
            List<ILineAxisView> verticalAxisViews = ArrayExtension.asArray<ILineAxisView>(coordinateSystemView._getVerticalAxisViews());

            // Each vertical axis receives the rectangle returned for the previous one, and also
            // the first horizontal axis.
            suggestRect2 = suggestRect.clone();

            foreach (ILineAxisView axisView in verticalAxisViews)
            {
                suggestRect2 = _layoutVerticalAxisView(axisView, render, coordinateSystemRect, renderContext,
                    suggestRect2, innerPlotArea, suggestRect, ArrayExtension.get<ILineAxisView>(horizontalAxisViews, 0));
            }

            // Horizontal axes restart from a fresh clone of suggestRect, so adjustments made by
            // the vertical axes do not carry into them. Each one receives the first vertical axis.
            suggestRect2 = suggestRect.clone();

            foreach (ILineAxisView axisView in horizontalAxisViews)
            {
                suggestRect2 = _layoutHorizontalAxisView(
                    axisView, render, coordinateSystemRect, renderContext, suggestRect2, innerPlotArea, suggestRect, ArrayExtension.get<ILineAxisView>(verticalAxisViews, 0));
            }

            // Without autoResize the plot views are not laid out here, and no shapes widen the
            // bounds.
            if (autoResize == true)
            {
                bodyShapes = this.LayoutPlotViews(render, coordinateSystemRect, renderContext, coordinateSystemView._getPlotListView());
            }
            else
            {
                bodyShapes = new List<_RectangleShape>();
            }

            IRectangle axesSize1 = this.LayoutHorizontalAxes(verticalAxisViews, coordinateSystemRect.width, innerPlotArea);
            IRectangle axesSize2 = this.LayoutVerticalAxes(horizontalAxisViews, coordinateSystemRect.height, innerPlotArea);

            IRectangle axesRect = this.MergeRectangles(axesSize1, axesSize2);
            IRectangle shapesRect = this.CalculateBoundingRectangle(bodyShapes);
            // boundaryRect2 is the union of the axes and the plot area, and boundaryRect3 also
            // covers the plot shapes.
            IRectangle boundaryRect2 = this.MergeRectangles(axesRect, innerPlotArea.clone());
            IRectangle boundaryRect3 = this.MergeRectangles(shapesRect, boundaryRect2);


            // Both rectangles are trimmed by the same axis sizes. ApplyAxisInsets changes the
            // rectangle passed to it and returns that same rectangle.
            boundaryRect3 = this.ApplyAxisInsets(
                coordinateSystemRect, boundaryRect3, innerPlotArea, horizontalAxisViews, verticalAxisViews);

            boundaryRect2 = this.ApplyAxisInsets(
                coordinateSystemRect, boundaryRect2, innerPlotArea, horizontalAxisViews, verticalAxisViews);

            return new List<IRectangle>() { boundaryRect3, boundaryRect2 };
        }

        /// <summary>
        /// For each side, sums the suggested sizes of the axes placed there and caps the total at
        /// 75% of boundaryRect's width or height. The cap becomes 100% if any axis on that
        /// orientation has a forced or maximum size. If currentBoundaryRect reaches farther beyond
        /// innerPlotArea than this amount, the extra is cut off. Example: width 400 gives maxWidth
        /// 300; left axes suggesting 50 and 30 give 80. If innerPlotArea.left is 200 and the
        /// current left is 100, the delta is 100, so left becomes 120 and width shrinks by 20.
        /// Sides with no axes are left unchanged.
        /// </summary>
        private IRectangle ApplyAxisInsets(
            IRectangle boundaryRect,
            IRectangle currentBoundaryRect,
            IRectangle innerPlotArea,
            List<ILineAxisView> horizontalAxisViews,
            List<ILineAxisView> verticalAxisViews)
        {
            double? leftDelta = null;
            double? rightDelta = null;

            bool adaptToHorizontalTextOverflow = true;

            foreach (ILineAxisView axisView in verticalAxisViews)
            {
                // A single axis with a forced or maximum width is enough to lift the cap to the
                // full width.
                if (axisView._getForceWidth(boundaryRect.width).HasValue
                    || axisView._getForceMaxWidth(boundaryRect.width).HasValue)
                {
                    adaptToHorizontalTextOverflow = false;
                }

                double width = axisView._getSuggestWidth(boundaryRect.width);
                Position position = axisView.getViewPosition();

                // Vertical axes at any position other than Left or Right add nothing to either
                // side.
                if (position == Position.Left)
                {
                    leftDelta = (leftDelta.HasValue ? leftDelta.Value : 0d) + width;
                }
                else if (position == Position.Right)
                {
                    rightDelta = (rightDelta.HasValue ? rightDelta.Value : 0d) + width;
                }
            }

            double maxWidth = boundaryRect.width * (adaptToHorizontalTextOverflow ? 0.75 : 1d);

            if (leftDelta.HasValue)
            {
                double mathLeftDelta = GrapeCity.DataVisualization.TypeScript.Math.Min(maxWidth, leftDelta.Value);
                // Measures how far the bounds extend left of the plot area. Only an excess over
                // the capped axis width is removed.
                double currentLeftDelta = innerPlotArea.left - currentBoundaryRect.left;
                if (currentLeftDelta > mathLeftDelta)
                {
                    currentBoundaryRect.left += currentLeftDelta - mathLeftDelta;
                    currentBoundaryRect.width -= currentLeftDelta - mathLeftDelta;
                }
            }

            if (rightDelta.HasValue)
            {
                double mathRightDelta = GrapeCity.DataVisualization.TypeScript.Math.Min(maxWidth, rightDelta.Value);
                // On the right, only width shrinks, since the left edge stays where it is.
                double currentRightDelta = currentBoundaryRect.right - innerPlotArea.right;
                if (currentRightDelta > mathRightDelta)
                {
                    currentBoundaryRect.width -= currentRightDelta - mathRightDelta;
                }
            }

            double? bottomDelta = null;
            double? upperDelta = null;

            bool adaptToVerticalTextOverflow = true;

            foreach (ILineAxisView axisView in horizontalAxisViews)
            {
                if (axisView._getForceHeight(boundaryRect.height).HasValue
                    || axisView._getForceMaxHeight(boundaryRect.height).HasValue)
                {
                    adaptToVerticalTextOverflow = false;
                }

                double height = axisView._getSuggestHeight(boundaryRect.height);
                Position position = axisView.getViewPosition();

                if (position == Position.Bottom)
                {
                    bottomDelta = (bottomDelta.HasValue ? bottomDelta.Value : 0d) + height;
                }
                else if (position == Position.Top)
                {
                    upperDelta = (upperDelta.HasValue ? upperDelta.Value : 0d) + height;
                }
            }

            // Heights follow the same rule, using boundaryRect.height and the horizontal axes'
            // forced or maximum heights.
            double maxHeight = boundaryRect.height * (adaptToVerticalTextOverflow ? 0.75 : 1d);

            if (bottomDelta.HasValue)
            {
                double mathBottomDelta = GrapeCity.DataVisualization.TypeScript.Math.Min(maxHeight, bottomDelta.Value);
                double currentBottomDelta = currentBoundaryRect.bottom - innerPlotArea.bottom;
                if (currentBottomDelta > mathBottomDelta)
                {
                    // Trimming the bottom only reduces height, which leaves top unchanged.
                    currentBoundaryRect.height -= currentBottomDelta - mathBottomDelta;
                }
            }

            if (upperDelta.HasValue)
            {
                double mathUpperDelta = GrapeCity.DataVisualization.TypeScript.Math.Min(maxHeight, upperDelta.Value);
                double currentUpperDelta = innerPlotArea.top - currentBoundaryRect.top;
                if (currentUpperDelta > mathUpperDelta)
                {
                    // Trimming the top moves top down and reduces height by the same amount, so
                    // the bottom edge stays fixed.
                    currentBoundaryRect.top += currentUpperDelta - mathUpperDelta;
                    currentBoundaryRect.height -= currentUpperDelta - mathUpperDelta;
                }
            }

            return currentBoundaryRect;
        }
    }
}
