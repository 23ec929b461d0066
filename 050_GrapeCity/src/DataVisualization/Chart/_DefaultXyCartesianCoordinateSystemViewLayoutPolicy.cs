/*
 * Lays out an XY Cartesian coordinate system view by searching for a plot rectangle whose
 * surrounding layout, as measured by _adjustInnerPlotAreaRectangle, fills the inner plot area. The
 * search runs in up to three phases: a fit loop, a shrink loop, then an expand loop whose step
 * halves whenever an expansion is rejected. Every phase re-measures the layout around its current
 * candidate. Scrollable views are then laid out once more inside a scroll rectangle built from the
 * plot rectangle. The context's _checkOverlap flag stays on for the whole search. Two axis-range
 * helpers write plot bounds into an axis scale model.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.TypeScript;

    public partial class _DefaultXyCartesianCoordinateSystemViewLayoutPolicy
         : _BaseCoordinateSystemViewLayoutPolicy<IXyCartesianCoordinateSystemView>

    {
        /// <summary>
        /// Convergence test for every search loop: a loop treats two rectangles that compare equal
        /// under this comparer as no further progress.
        /// </summary>
        public static readonly IEqualityComparer<IRectangle> _rectanglePixelRoundEqualityComparer;

        /// <summary>
        /// Returns the view only when it implements both Cartesian interfaces and its definition
        /// type is "CartesianXy"; any other view yields null.
        /// </summary>
        protected override IXyCartesianCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view)
        {
            if (view is ICartesianCoordinateSystemView)
            {
                if (view is IXyCartesianCoordinateSystemView)
                {
                    if (view._getDefinition()._type == "CartesianXy")
                    {
                        return view as IXyCartesianCoordinateSystemView;
                    }
                }
            }
            return null;
        }

        protected override ICoordinateSystemLayoutResult _layoutCoordinateSystemView(
            IXyCartesianCoordinateSystemView coordinateSystemView, IRender render, IRenderContext context, IRectangle rectangle)
        {
            // A scrollable view is first bounded by its horizontal and vertical view sizes;
            // otherwise the whole rectangle is the inner plot area.
            var innerPlotAreaRect = coordinateSystemView._canScroll()
                ? this._boundCoordinateSystemViewBySize(rectangle, coordinateSystemView._horizontalViewSize,
                    coordinateSystemView._verticalViewSize)
                : rectangle;
            var plotRectangle = innerPlotAreaRect.clone();
            // True only for non-scrollable views at the start; the fit loop may clear it to retry
            // the layout as if scrollbar space were reserved.
            var notContainsSrollbar = !coordinateSystemView._canScroll();
            // Initial measurement: the first element of the result is the rectangle without axis
            // constraint, the second the one with it, used when the fit loop switches mode.
            var adjustedRectangles = this._adjustInnerPlotAreaRectangle(render, rectangle, context, coordinateSystemView,
                plotRectangle, notContainsSrollbar);
            var lastPlotRectangleWithoutAxisConstraint = ArrayExtension.get(adjustedRectangles, 0);
            var lastPlotRectangleWithAxisConstraint = ArrayExtension.get(adjustedRectangles, 1);
            // Stays on for the whole layout and is cleared just before the result is returned.
            context._checkOverlap = true;
            var innerPlotAreaSize = innerPlotAreaRect.size;
            IRectangle fittedRectangle = null;

            // Fit loop. Each pass fits a copy of the plot rectangle against the last measurement
            // and constrains it to the bounds. The loop ends with a fitted rectangle once the
            // measured size equals the inner area size. It ends without one if the plot collapses,
            // or if no progress is made after scrollbar mode is already on.
            while (fittedRectangle == null)
            {
                var candidateRectangle = this._fitToInnerPlotArea(plotRectangle.clone(),
                    lastPlotRectangleWithoutAxisConstraint, innerPlotAreaRect);
                candidateRectangle = this._constrainToBounds(candidateRectangle, rectangle, coordinateSystemView);
                // No change: in non-scroll mode, restart once in scrollbar mode from the inner
                // area using the second measurement; in scrollbar mode, give up.
                if (_rectanglePixelRoundEqualityComparer._equalsWith(candidateRectangle, plotRectangle))
                {
                    if (!notContainsSrollbar)
                    {
                        break;
                    }
                    notContainsSrollbar = false;
                    plotRectangle = innerPlotAreaRect.clone();
                    lastPlotRectangleWithoutAxisConstraint = lastPlotRectangleWithAxisConstraint;
                    continue;
                }
                // A collapsed candidate triggers the same one-time switch to scrollbar mode, but
                // only while still in non-scroll mode.
                if ((candidateRectangle.width <= 0d || candidateRectangle.height <= 0d) && notContainsSrollbar)
                {
                    notContainsSrollbar = false;
                    plotRectangle = innerPlotAreaRect.clone();
                    lastPlotRectangleWithoutAxisConstraint = lastPlotRectangleWithAxisConstraint;
                    continue;
                }
                plotRectangle = candidateRectangle;
                // Re-measures the layout around the accepted candidate so that the next pass, and
                // the size check below, see its effect.
                lastPlotRectangleWithoutAxisConstraint = ArrayExtension.get(this._adjustInnerPlotAreaRectangle(render,
                    rectangle, context, coordinateSystemView, plotRectangle, notContainsSrollbar, true, null), 0);
                if (plotRectangle.width <= 0d || plotRectangle.height <= 0d)
                {
                    break;
                }
                if (this._sizeEqual(lastPlotRectangleWithoutAxisConstraint.size, innerPlotAreaSize))
                {
                    fittedRectangle = plotRectangle;
                }
            }

            IRectangle resolvedRectangle = null;
            if (fittedRectangle != null)
            {
                // If the measurement already matches the inner area, the fitted rectangle is used
                // as is. Otherwise the shrink loop narrows it until it stops changing or its
                // measured layout fits within the inner area.
                if (_rectanglePixelRoundEqualityComparer._equalsWith(lastPlotRectangleWithoutAxisConstraint, innerPlotAreaRect))
                {
                    resolvedRectangle = fittedRectangle;
                }
                else
                {
                    plotRectangle = fittedRectangle;
                    while (resolvedRectangle == null)
                    {
                        var shrunkRectangle = this._shrinkToInnerPlotArea(plotRectangle.clone(),
                            lastPlotRectangleWithoutAxisConstraint, innerPlotAreaRect);
                        if (_rectanglePixelRoundEqualityComparer._equalsWith(shrunkRectangle, plotRectangle))
                        {
                            resolvedRectangle = plotRectangle;
                        }
                        else
                        {
                            plotRectangle = shrunkRectangle;
                            lastPlotRectangleWithoutAxisConstraint = ArrayExtension.get(this._adjustInnerPlotAreaRectangle(render,
                                rectangle, context, coordinateSystemView, plotRectangle, notContainsSrollbar, false, null), 0);
                            if (this._fitsWithin(lastPlotRectangleWithoutAxisConstraint, innerPlotAreaRect))
                            {
                                resolvedRectangle = plotRectangle;
                            }
                        }
                    }
                }
            }

            // Stored whether or not the search produced a resolved rectangle.
            context._innerPlotAreaRect = innerPlotAreaRect;

            if (resolvedRectangle != null)
            {
                plotRectangle = resolvedRectangle;
                // Expand loop. history starts with the resolved rectangle and keeps only accepted
                // steps, so it is never empty when read. A rejected step is popped, the previous
                // rectangle is restored and the step ratio halves. The ratio goes 1, 0.5, … and
                // drops below 0.001 after ten halvings. At most nine expansions can be accepted
                // before the history bound stops the loop.
                var history = new System.Collections.Generic.List<IRectangle>();
                ArrayExtension.push(history, plotRectangle);
                var iterationStepRatio = 1d;
                var lastAcceptedRectangle = lastPlotRectangleWithoutAxisConstraint;
                while (!_rectanglePixelRoundEqualityComparer._equalsWith(lastPlotRectangleWithoutAxisConstraint, innerPlotAreaRect)
                    && history.Count < 10
                    && iterationStepRatio > 0.001)
                {
                    var expandedRectangle = this._expandToInnerPlotArea(plotRectangle.clone(),
                        lastPlotRectangleWithoutAxisConstraint, innerPlotAreaRect, iterationStepRatio);
                    if (this._rectangleEqual(expandedRectangle, plotRectangle))
                    {
                        break;
                    }
                    plotRectangle = expandedRectangle;
                    ArrayExtension.push(history, plotRectangle.clone());
                    lastPlotRectangleWithoutAxisConstraint = ArrayExtension.get(this._adjustInnerPlotAreaRectangle(render,
                        rectangle, context, coordinateSystemView, plotRectangle, notContainsSrollbar, false, null), 0);
                    // An expansion is kept only if its measured layout is larger than the last
                    // accepted one and still fits inside the inner area.
                    if (this._isLargerThan(lastPlotRectangleWithoutAxisConstraint, lastAcceptedRectangle)
                        && this._fitsWithin(lastPlotRectangleWithoutAxisConstraint, innerPlotAreaRect))
                    {
                        lastAcceptedRectangle = lastPlotRectangleWithoutAxisConstraint;
                    }
                    else
                    {
                        ArrayExtension.pop(history);
                        plotRectangle = ArrayExtension.get(history, history.Count - 1);
                        lastPlotRectangleWithoutAxisConstraint = lastAcceptedRectangle;
                        iterationStepRatio /= 2d;
                    }
                }
            }

            // If no rectangle was resolved, this uses whatever plotRectangle the loops left
            // behind.
            plotRectangle = this._getPlotRectangle(plotRectangle, lastPlotRectangleWithoutAxisConstraint,
                rectangle, coordinateSystemView);
            IRectangle innerPlotAreaRectWithoutScroll = null;
            var plotsMarginRectangle = context._plotsMarginRectangle;
            if (coordinateSystemView._canScroll())
            {
                // Insets the full rectangle by the absolute gaps between the inner area and the
                // plot rectangle. For example, inner left 10 with plot left 40 moves left by 30.
                // Inner width 500 with plot width 440 reduces the width by 60.
                var scrollRectangle = rectangle.clone();
                scrollRectangle.left += Math.abs(innerPlotAreaRect.left - plotRectangle.left);
                scrollRectangle.top += Math.abs(innerPlotAreaRect.top - plotRectangle.top);
                scrollRectangle.width -= Math.abs(innerPlotAreaRect.width - plotRectangle.width);
                scrollRectangle.height -= Math.abs(innerPlotAreaRect.height - plotRectangle.height);
                if (plotsMarginRectangle != null)
                {
                    this._applyPlotsMarginRectangle(scrollRectangle, plotsMarginRectangle);
                }
                // The axes are measured on the view-size-bounded rectangle inside the scroll
                // rectangle, with the scroll rectangle passed as the final argument.
                var axisRectangle = this._boundCoordinateSystemViewBySize(scrollRectangle,
                    coordinateSystemView._horizontalViewSize, coordinateSystemView._verticalViewSize);
                this._adjustInnerPlotAreaRectangle(render, rectangle, context, coordinateSystemView,
                    axisRectangle, true, false, scrollRectangle);
                innerPlotAreaRectWithoutScroll = scrollRectangle;
            }
            else
            {
                // The return values here are not assigned, so any effect of these calls comes only
                // through the arguments they receive.
                if (plotsMarginRectangle != null)
                {
                    this._applyPlotsMarginRectangle(plotRectangle, plotsMarginRectangle);
                }
                this._adjustInnerPlotAreaRectangle(render, rectangle, context, coordinateSystemView,
                    plotRectangle, true, false, null);
                innerPlotAreaRectWithoutScroll = plotRectangle;
            }
            context._checkOverlap = false;
            return new _CoordinateSystemLayoutResult(plotRectangle, innerPlotAreaRectWithoutScroll);
        }

        /// <summary>
        /// Writes the vertical range as [bottom, top] of the logical plot rectangle. scaleDirty
        /// selects _setRange; otherwise _internalSetRange is used.
        /// </summary>
        protected void _setVerticalAxisRange(ILineAxisView verticalAxisView, IRectangle plotLogicRect, bool scaleDirty)
        {
            if (scaleDirty)
            {
                verticalAxisView._scaleModel._setRange(new System.Collections.Generic.List<double> { plotLogicRect.bottom, plotLogicRect.top });
            }
            else
            {
                verticalAxisView._scaleModel._internalSetRange(new System.Collections.Generic.List<double> { plotLogicRect.bottom, plotLogicRect.top });
            }
        }

        /// <summary>
        /// Writes the horizontal range as [left, right] with the same scaleDirty choice; subclasses
        /// may override it.
        /// </summary>
        protected virtual void _setHorizontalAxisRange(ILineAxisView horizontalAxisView, IRectangle plotLogicRect, bool scaleDirty)
        {
            if (scaleDirty)
            {
                horizontalAxisView._scaleModel._setRange(new System.Collections.Generic.List<double> { plotLogicRect.left, plotLogicRect.right });
            }
            else
            {
                horizontalAxisView._scaleModel._internalSetRange(new System.Collections.Generic.List<double> { plotLogicRect.left, plotLogicRect.right });
            }
        }
    }
}
