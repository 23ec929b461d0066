/*
 * Fits an X-Y cartesian coordinate system into a layout rectangle by repeatedly laying it out and
 * adjusting the plot rectangle until the result settles. The first loop shrinks the plot rectangle
 * until the laid-out size matches the target size. A second loop aligns the rectangle, and a third
 * refines it with halving padding steps. Overlap checking is enabled on the context for the whole
 * pass. The axis range helpers push a logical rectangle's edges into each axis scale.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public partial class _DefaultXyCartesianCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IXyCartesianCoordinateSystemView>
    {
        /// <summary>
        /// Returns the view only when it implements both cartesian interfaces and its definition
        /// type is "CartesianXy". Any other view gives null.
        /// </summary>
        protected override IXyCartesianCoordinateSystemView _convertCoordinateSystemView(
            ICoordinateSystemView view)
        {
            if (view is ICartesianCoordinateSystemView
                && view is IXyCartesianCoordinateSystemView
                && view._getDefinition()._type == "CartesianXy")
                return view as IXyCartesianCoordinateSystemView;
            else
                return null;
        }

        /// <summary>
        /// Used for every rectangle equality test below, so it decides when each loop counts as
        /// converged.
        /// </summary>
        public static readonly IEqualityComparer<IRectangle> _rectanglePixelRoundEqualityComparer;
        protected override ICoordinateSystemLayoutResult _layoutCoordinateSystemView(
            IXyCartesianCoordinateSystemView coordinateSystemView,
            IRender render,
            IRenderContext context,
            IRectangle rectangle)
        {
            IRectangle plotRectangle = null;
            // A scrollable view gets a plot rectangle derived from its horizontal and vertical
            // view sizes. Otherwise the whole rectangle is the plot rectangle.
            if (coordinateSystemView._canScroll())
            {
                plotRectangle = this.DivideRectangleSize(rectangle, coordinateSystemView._horizontalViewSize, coordinateSystemView._verticalViewSize);
            }
            else
            {
                plotRectangle = rectangle;
            }

            //当前布局矩形
            IRectangle prevRect = plotRectangle.clone();
            // Non-scrolling views start with the first result from the layout call. If that result
            // fails, the loop below switches once to the second result.
            var useMin = !coordinateSystemView._canScroll();
            var fitted = this.LayoutCoordinateSystem(render, rectangle, context, coordinateSystemView, prevRect, useMin);
            var laidOutRect = fitted[0];
            var fallbackRect = fitted[1];
            // Stays true until the final layout has run, then is reset just before returning.
            context._checkOverlap = true;
            ISize pixelScale = plotRectangle.size;

            IRectangle candidateRect = null;
            // Ends when the laid-out size matches the plot rectangle's size, when clipping stops
            // changing the rectangle, or when the rectangle collapses. In the last two cases
            // candidateRect stays null.
            while (candidateRect == null)
            {
                var clippedRect = this.ClipRectangleByDelta(prevRect.clone(), laidOutRect, plotRectangle);
                clippedRect = this.LayoutAxes(clippedRect, rectangle, coordinateSystemView);

                var unchanged = _rectanglePixelRoundEqualityComparer._equalsWith(clippedRect, prevRect);
                // A first failure while useMin is set restarts from the full plot rectangle with
                // the fallback result. useMin is cleared, so this restart happens at most once.
                if (unchanged || clippedRect.width <= 0 || clippedRect.height <= 0)
                {
                    if (useMin)
                    {
                        useMin = false;
                        prevRect = plotRectangle.clone();
                        laidOutRect = fallbackRect;
                        continue;
                    }

                    if (unchanged)
                        break;
                }

                prevRect = clippedRect;
                laidOutRect = this.LayoutCoordinateSystemWithOptions(render, rectangle, context, coordinateSystemView, prevRect, useMin, true, null)[0];

                // A collapsed rectangle ends the search. The laid-out result from this step is
                // still kept.
                if (prevRect.width <= 0 || prevRect.height <= 0)
                    break;

                if (this.IsSameSize(laidOutRect.size, pixelScale))
                    candidateRect = prevRect;
            }

            IRectangle settledRect = null;
            if (candidateRect != null)
            {
                // If the layout already matches the plot rectangle, no alignment is needed.
                if (_rectanglePixelRoundEqualityComparer._equalsWith(laidOutRect, plotRectangle))
                {
                    settledRect = candidateRect;
                }
                else
                {
                    prevRect = candidateRect;
                    // Repeats alignment until it stops moving the rectangle or the laid-out result
                    // fits inside the plot rectangle.
                    while (settledRect == null)
                    {
                        var alignedRect = this.AlignPlotRectangle(prevRect.clone(), laidOutRect, plotRectangle);
                        if (_rectanglePixelRoundEqualityComparer._equalsWith(alignedRect, prevRect))
                        {
                            settledRect = prevRect;
                        }
                        else
                        {
                            prevRect = alignedRect;
                            laidOutRect = this.LayoutCoordinateSystemWithOptions(render, rectangle, context, coordinateSystemView, prevRect, useMin, false, null)[0];
                            if (this.IsPixelRoundContained(laidOutRect, plotRectangle))
                                settledRect = prevRect;
                        }
                    }
                }
            }

            // Set whether or not a settled rectangle was found.
            context._innerPlotAreaRect = plotRectangle;

            // When no rectangle settled, prevRect is left at the last value from the first loop
            // and goes straight to the final layout.
            if (settledRect != null)
            {
                prevRect = settledRect;

                //记录历史矩形
                var his_rects = new List<IRectangle>();
                ArrayExtension.push(his_rects, prevRect);

                //缩小到原来的倍数
                var scale_delta = 1.0;

                var bestRect = laidOutRect;

                //内部经过最大循环为10次收敛
                while (!_rectanglePixelRoundEqualityComparer._equalsWith(laidOutRect, plotRectangle)
                    && his_rects.Count < 10
                    && scale_delta > 0.001)
                {
                    var scaledRect = this.ApplyScaledPadding(prevRect.clone(), laidOutRect, plotRectangle, scale_delta);
                    if (this.IsSameRectangleEdges(scaledRect, prevRect))
                        break;

                    prevRect = scaledRect;
                    ArrayExtension.push(his_rects, prevRect.clone());
                    laidOutRect = this.LayoutCoordinateSystemWithOptions(render, rectangle, context, coordinateSystemView, prevRect, useMin, false, null)[0];

                    // A step is kept only if its layout stays within the best layout so far and
                    // inside the plot rectangle. Otherwise the last entry is popped, prevRect and
                    // laidOutRect roll back to the previous accepted state, and the step size is
                    // halved.
                    if (this.IsWithinRectangle(laidOutRect, bestRect) && this.IsPixelRoundContained(laidOutRect, plotRectangle))
                    {
                        bestRect = laidOutRect;
                    }
                    else
                    {
                        ArrayExtension.pop(his_rects);
                        prevRect = his_rects[his_rects.Count - 1];
                        laidOutRect = bestRect;
                        scale_delta /= 2.0;
                    }
                }
            }

            // This four-argument overload returns the rectangle used for the rest of the method.
            prevRect = this.LayoutCoordinateSystem(prevRect, laidOutRect, rectangle, coordinateSystemView);

            IRectangle paddedPlotRect = null;
            var plotsMargin = context._plotsMarginRectangle;
            // For scrolling views, the outer rectangle is shrunk by the absolute edge differences
            // between the plot rectangle and the settled rectangle. It is then split by the view
            // sizes again for the final layout.
            if (coordinateSystemView._canScroll())
            {
                var scrollRect = rectangle.clone();
                scrollRect.left += Math.abs(plotRectangle.left - prevRect.left);
                scrollRect.top += Math.abs(plotRectangle.top - prevRect.top);
                scrollRect.width -= Math.abs(plotRectangle.width - prevRect.width);
                scrollRect.height -= Math.abs(plotRectangle.height - prevRect.height);

                if (plotsMargin != null)
                {
                    _applyPlotsMarginRectangle(scrollRect, plotsMargin);
                }

                var scrollPlotRect = this.DivideRectangleSize(scrollRect, coordinateSystemView._horizontalViewSize, coordinateSystemView._verticalViewSize);
                this.LayoutCoordinateSystemWithOptions(render, rectangle, context, coordinateSystemView, scrollPlotRect, true, false, scrollRect);
                paddedPlotRect = scrollRect;
            }
            else
            {
                if (plotsMargin != null)
                {
                    _applyPlotsMarginRectangle(prevRect, plotsMargin);
                }

                this.LayoutCoordinateSystemWithOptions(render, rectangle, context, coordinateSystemView, prevRect, true, false, null);
                // In this branch both rectangles in the result refer to the same object, prevRect.
                paddedPlotRect = prevRect;
            }

            context._checkOverlap = false;

            return new _CoordinateSystemLayoutResult(prevRect, paddedPlotRect);
        }

        /// <summary>
        /// Writes the range as [bottom, top], in that order. scaleDirty selects _setRange;
        /// otherwise _internalSetRange is used.
        /// </summary>
        protected void _setVerticalAxisRange(ILineAxisView verticalAxisView, IRectangle plotLogicRect, bool scaleDirty)
        {
            if (scaleDirty)
            {
                verticalAxisView._scaleModel._setRange(new List<double>() {
                    plotLogicRect.bottom,
                    plotLogicRect.top
                });
            }
            else
            {
                verticalAxisView._scaleModel._internalSetRange(new List<double>() {
                    plotLogicRect.bottom,
                    plotLogicRect.top
                });
            }
        }

        /// <summary>
        /// Writes the range as [left, right]. Unlike the vertical helper, this one is virtual, so
        /// subclasses can change how the horizontal range is applied.
        /// </summary>
        protected virtual void _setHorizontalAxisRange(ILineAxisView horizontalAxisView, IRectangle plotLogicRect, bool scaleDirty)
        {
            if (scaleDirty)
            {
                horizontalAxisView._scaleModel._setRange(new List<double>()
                    {
                        plotLogicRect.left,
                        plotLogicRect.right
                    });
            }
            else
            {
                horizontalAxisView._scaleModel._internalSetRange(new List<double>()
                    {
                        plotLogicRect.left,
                        plotLogicRect.right
                    });
            }
        }
    }
}
