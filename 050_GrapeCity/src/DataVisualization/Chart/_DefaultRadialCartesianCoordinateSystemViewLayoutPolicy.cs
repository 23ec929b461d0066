/*
 * Lays out a radial Cartesian coordinate system whose definition type is "CartesianRadial" or
 * "CartesianPolygonal". It chooses a radius and a center so that the angular axes, the radial axes
 * and the plots fit inside the given rectangle, then lays them out there.
 * _layoutCoordinateSystemView runs the process in order. It measures the vertical-axis margins,
 * estimates an upper radius from the bounding box of the arcs, narrows that radius with the
 * bisection in _findFittingRadius (which calls _layoutAxesAndPlots once per trial), and then
 * recenters the result. Each trial changes the axis views in place (radius, center, scale ranges
 * and tick counts), so the last layout call decides their final state.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Vertical axis views are treated as angular, with a range from the start angle over the
    /// sweep. Horizontal axis views are treated as radial, with a range from the inner radius to
    /// the outer radius.
    /// </summary>
    public class _DefaultRadialCartesianCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IRadialCartesianCoordinateSystemView>
    {
        /// <summary>
        /// Returns the view only when it implements both Cartesian interfaces and its definition
        /// type is one of the two listed; any other view yields null. The definition is read before
        /// the interface check, so the view itself must be non-null.
        /// </summary>
        protected override IRadialCartesianCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view)
        {
            var type = view._getDefinition()._type;
            if (!(view is ICartesianCoordinateSystemView) || !(view is IRadialCartesianCoordinateSystemView))
                return null;
            switch (type)
            {
                case "CartesianRadial":
                case "CartesianPolygonal":
                    return view as IRadialCartesianCoordinateSystemView;
                default:
                    return null;
            }
        }

        protected override ICoordinateSystemLayoutResult _layoutCoordinateSystemView(IRadialCartesianCoordinateSystemView coordinateSystemView, IRender render, IRenderContext context, IRectangle rectangle)
        {
            // The names cross over: cVerticalViewSize holds the horizontal view size and divides
            // the width. Each divisor is 1 unless that direction can scroll. For example, an 800
            // by 600 rectangle with a horizontal view size of 2 gives a default plot size of 400
            // by 600.
            var cVerticalViewSize = coordinateSystemView._horizontalCanScroll() ? coordinateSystemView._horizontalViewSize : 1;
            var cHorizontalViewSize = coordinateSystemView._verticalCanScroll() ? coordinateSystemView._verticalViewSize : 1;
            // Only axes whose scale model has a scale take part; the rest are left out of every
            // later step.
            var hAxisViews = coordinateSystemView._getHorizontalAxisViews().filter<IAxisView>(a => a._scaleModel._hasScale()).asArray<IRadialAxisView>();
            var vAxisViews = coordinateSystemView._getVerticalAxisViews().filter<IAxisView>(a => a._scaleModel._hasScale()).asArray<IRadialAxisView>();
            var plotListView = coordinateSystemView._getPlotListView();
            var plotViews = coordinateSystemView._getPlotViews();
            var defaultPlotSize = new Rect(rectangle.left, rectangle.top, rectangle.width / cVerticalViewSize, rectangle.height / cHorizontalViewSize);
            var vAxisTitlesHeight = 0d;
            var vMarginsTop = new List<double>();
            var vMarginsBottom = new List<double>();
            // A zero is pushed for every axis, hidden or not, so both margin lists stay
            // index-aligned with vAxisViews for the reverse loop further down.
            for (var i = 0; i < vAxisViews.Count; i++)
            {
                var vAxis = vAxisViews[i];
                vMarginsBottom.push(0d);
                vMarginsTop.push(0d);
                if (vAxis.position == AxisPosition.None)
                    continue;
                var cSize = new Size(defaultPlotSize.width, defaultPlotSize.height);
                // The top margin is the full measured height. The bottom margin is that height
                // minus the label height and the axis line width, for example 40 - 25 - 1 = 14.
                // Only the bottom margins are summed into vAxisTitlesHeight.
                var vAxisSize = vAxis._measure(render, cSize)._size;
                vMarginsTop[i] += vAxisSize.height;
                vMarginsBottom[i] += vAxisSize.height - vAxis._axisLabelHeight - vAxis._getAxisLineWidth();
                vAxisTitlesHeight += vMarginsBottom[i];
            }
            // The plot height loses the summed bottom margins; the width is unchanged.
            var plotSize = defaultPlotSize.clone();
            plotSize.height = plotSize.height - vAxisTitlesHeight;
            IPoint center = new Point(rectangle.left + rectangle.width / 2, rectangle.top + rectangle.height / 2);
            // The bounding box is measured at a reference radius of 1000 and then scaled, so
            // sizeRadius is the radius at which the box of the arcs just fits plotSize. A half
            // circle from angle 0 with sweep π has a 2000 by 1000 box, so a 400 by 300 plot gives
            // min(0.2, 0.3) × 1000 = 200.
            var radius = 1000d;
            var sizeOfAxis = _getBoundingRectangle(vAxisViews, center, radius);
            var sizeRadius = Math.min(plotSize.width / sizeOfAxis.width, plotSize.height / sizeOfAxis.height) * radius;
            var startAngle = 0d;
            // startAngle (0) serves as the lower radius bound and sizeRadius as the upper one. The
            // returned list holds the radius and the laid-out extent, and the extent is null if no
            // trial ran.
            var arg = _findFittingRadius(render, plotSize, context, center, startAngle, sizeRadius, hAxisViews, vAxisViews, plotViews, plotListView);
            radius = (double)arg[0];
            var cAxesRect = (IRectangle)arg[1];
            // With a null extent, the centering below is skipped and the radius keeps the value
            // returned by the search.
            if (cAxesRect != null)
            {
                // Shifts the center by the negative of the extent's top-left corner. For example,
                // center (400, 300) with an extent starting at (150, 160) becomes (250, 140).
                center = new Point(center.x - cAxesRect.left, center.y - cAxesRect.top);
                // Starts as the square that encloses the circle of the found radius.
                IRectangle plotsMarginRectangle = new Rect(center.x - radius, center.y - radius, 2 * radius, 2 * radius);
                var uPlotsMarginRectangle = context._plotsMarginRectangle;
                var plotsRegionAdjustment = plotListView._getCoordinateSystemView()._getDefinition()._plotAreaOption.innerMinSize;
                // The minimum inner size from the plot area option is applied only when the
                // context supplies no margin rectangle; a context rectangle takes precedence.
                if (plotsRegionAdjustment != null && uPlotsMarginRectangle == null)
                {
                    plotsMarginRectangle = _applyPlotsRegionAdjustment(plotsMarginRectangle, rectangle, plotsRegionAdjustment);
                }
                if (uPlotsMarginRectangle != null)
                {
                    _applyPlotsMarginRectangle(plotsMarginRectangle, uPlotsMarginRectangle);
                }
                // After either adjustment, the radius becomes half the shorter side. The circle is
                // centered along the longer side and placed against the top edge of a wide
                // rectangle or the left edge of a tall one. A 300 by 200 rectangle at (10, 20)
                // gives radius 100 and center (160, 120).
                if (plotsMarginRectangle != null && (plotsRegionAdjustment != null || uPlotsMarginRectangle != null))
                {
                    var cWidth = plotsMarginRectangle.right - plotsMarginRectangle.left;
                    var cHeight = plotsMarginRectangle.bottom - plotsMarginRectangle.top;
                    radius = Math.min(cWidth, cHeight) * 0.5;
                    if (cWidth > cHeight)
                    {
                        center.x = plotsMarginRectangle.left + plotsMarginRectangle.width * 0.5;
                        center.y = plotsMarginRectangle.top + radius;
                    }
                    else
                    {
                        center.x = plotsMarginRectangle.left + radius;
                        center.y = plotsMarginRectangle.top + plotsMarginRectangle.height * 0.5;
                    }
                }

                // Without a context margin rectangle, a final layout runs and _adjustCenter
                // balances the spare room on opposite sides of plotSize. With one, the layout runs
                // but the center stays where the margin rectangle put it.
                if (uPlotsMarginRectangle == null)
                {
                    sizeOfAxis = _layoutAxesAndPlots(render, plotSize, context, center, radius, hAxisViews, vAxisViews, plotViews, plotListView);
                    if (sizeOfAxis != null)
                        center = _adjustCenter(center, sizeOfAxis.left - plotSize.left, sizeOfAxis.right - plotSize.right, sizeOfAxis.top - plotSize.top, sizeOfAxis.bottom - plotSize.bottom);
                }
                else
                    _layoutAxesAndPlots(render, plotSize, context, center, radius, hAxisViews, vAxisViews, plotViews, plotListView);
            }
            // Half a unit is taken off any radius of at least 1; smaller radii are kept as they
            // are.
            if (radius >= 1)
                radius -= 0.5;
            // All vertical axes below share axesRect, and each call shrinks its height by that
            // axis's bottom margin, so lower-indexed axes get a shorter rectangle.
            var axesRect = defaultPlotSize.clone();
            var offsetY = 0d;
            // Vertical axes are laid out from last to first, with the radius clamped at 0. offsetY
            // is a running total that is subtracted from the already reduced radius at each step.
            // With radius 200 and top margins 40 (index 0) and 30 (index 1), index 1 is laid out
            // at 200 and index 0 at 170.
            var lastAxisIndex = vAxisViews.Count - 1;
            while (lastAxisIndex >= 0)
            {
                var vAxisView = vAxisViews[lastAxisIndex];
                radius = radius - offsetY;
                if (radius < 0)
                    radius = 0;
                offsetY = _layoutVerticalAxisView(vAxisView, render, context, axesRect, radius, center, offsetY, vMarginsTop[lastAxisIndex], vMarginsBottom[lastAxisIndex]);
                lastAxisIndex--;
            }
            // Horizontal axes use the radius left after the vertical loop, which is the one given
            // to the axis at index 0. Their range is reset to run from their inner-radius fraction
            // of that radius up to the full radius.
            foreach (var hAxisView in hAxisViews)
            {
                _setHorizontalAxisRange(hAxisView, hAxisView._innerRadius * radius, radius);
                _layoutAxisView(hAxisView, render, context, axesRect, radius, center);
            }
            // The result is the square that bounds the final circle; the second argument is null.
            return new _CoordinateSystemLayoutResult(new Rect(center.x - radius, center.y - radius, radius * 2, radius * 2), null);
        }

        /// <summary>
        /// Changes innerPlotAreaRectangle in place. The left and top edges only move inward to the
        /// margin's edges. Given that right is left plus width, both width branches end with the
        /// right edge on the margin's right edge, and likewise for the bottom. For example, inner
        /// (20, 0, 100, 100) with margin (10, 5, 80, 120) becomes (20, 5, 70, 120).
        /// </summary>
        protected override void _applyPlotsMarginRectangle(IRectangle innerPlotAreaRectangle, IRectangle plotsMarginRectangle)
        {
            if (innerPlotAreaRectangle.left < plotsMarginRectangle.left)
                innerPlotAreaRectangle.left = plotsMarginRectangle.left;
            if (innerPlotAreaRectangle.right > plotsMarginRectangle.right)
                innerPlotAreaRectangle.width = plotsMarginRectangle.right - innerPlotAreaRectangle.left;
            else
                innerPlotAreaRectangle.width += plotsMarginRectangle.right - innerPlotAreaRectangle.right;
            if (innerPlotAreaRectangle.top < plotsMarginRectangle.top)
                innerPlotAreaRectangle.top = plotsMarginRectangle.top;
            if (innerPlotAreaRectangle.bottom > plotsMarginRectangle.bottom)
                innerPlotAreaRectangle.height = plotsMarginRectangle.bottom - innerPlotAreaRectangle.top;
            else
                innerPlotAreaRectangle.height += plotsMarginRectangle.bottom - innerPlotAreaRectangle.bottom;
        }

        /// <summary>
        /// Only _getBoundingRectangle calls this hook. The range-setting and layout paths read
        /// _startAngle() on the axis directly, so an override changes only the fitting estimate.
        /// </summary>
        protected virtual double _getStartAngle(IRadialAxisView verticalAxisView)
        {
            return verticalAxisView._startAngle();
        }

        /// <summary>
        /// Returns the axis-aligned box around every vertical-axis ring of this radius about
        /// center. An arc's extreme x and y values lie at its ends or where it crosses a multiple
        /// of π/2, so only those angles are sampled. Each one is sampled at the outer radius and at
        /// the axis's inner-radius fraction of it. With no vertical axes nothing is sampled and
        /// every edge stays NaN.
        /// </summary>
        private IRectangle _getBoundingRectangle(List<IRadialAxisView> verticalAxisViews, IPoint center, double radius)
        {
            var cBoundingPoints = new List<IPoint>();
            var cAxisSegmentAngleSize = Math.PI / 2;
            foreach (var vAxisView in verticalAxisViews)
            {
                var vMinRadius = vAxisView._innerRadius * radius;
                var vStartAngle = _getStartAngle(vAxisView);
                var vEndAngle = _Utility._toFixed(vStartAngle + vAxisView._sweep, 16, true);
                var vSegmentAngles = new List<double>();
                // Starts at the smallest multiple of π/2 not below the start angle and lists the
                // multiples strictly below the end. For start 0 and end π this gives 0 and π/2,
                // and π is appended below as the end.
                var vSegmentStartAngle = Math.ceil(vStartAngle / cAxisSegmentAngleSize) * cAxisSegmentAngleSize;
                while (vSegmentStartAngle < vEndAngle)
                {
                    vSegmentAngles.push(_Utility._toFixed(vSegmentStartAngle, 16, true));
                    vSegmentStartAngle += cAxisSegmentAngleSize;
                }
                // Quadrant angles and the end angle are rounded through _Utility._toFixed, while
                // indexOf tests exact equality. So start and end are added only when no listed
                // value equals them.
                if (vSegmentAngles.indexOf(vStartAngle) < 0)
                    vSegmentAngles.push(vStartAngle);
                if (vSegmentAngles.indexOf(vEndAngle) < 0)
                    vSegmentAngles.push(vEndAngle);

                foreach (var vSegmentAngle in vSegmentAngles)
                {
                    var consineValue = Math.cos(vSegmentAngle);
                    var sineValue = Math.sin(vSegmentAngle);
                    var cMaxPoint = center.clone();
                    cMaxPoint.x += radius * consineValue;
                    cMaxPoint.y += radius * sineValue;
                    cBoundingPoints.push(cMaxPoint);

                    var cMinPoint = center.clone();
                    cMinPoint.x += vMinRadius * consineValue;
                    cMinPoint.y += vMinRadius * sineValue;
                    cBoundingPoints.push(cMinPoint);
                }
            }
            // NaN marks an edge that is not yet set, so the first point sets all four.
            double minX = double.NaN, minY = double.NaN, maxX = double.NaN, maxY = double.NaN;
            foreach (var vPoint in cBoundingPoints)
            {
                if (double.IsNaN(minX))
                    minX = vPoint.x;
                else minX = Math.min(vPoint.x, minX);

                if (double.IsNaN(minY))
                    minY = vPoint.y;
                else minY = Math.min(vPoint.y, minY);

                if (double.IsNaN(maxX))
                    maxX = vPoint.x;
                else maxX = Math.max(vPoint.x, maxX);

                if (double.IsNaN(maxY))
                    maxY = vPoint.y;
                else maxY = Math.max(vPoint.y, maxY);
            }
            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// The angular range runs from the start angle to start plus sweep; being virtual,
        /// subclasses may change it.
        /// </summary>
        protected virtual void _setVerticalAxisRange(IRadialAxisView verticalAxisView, double startAngle, double sweep)
        {
            verticalAxisView._scaleModel._setRange(new List<double> { startAngle, startAngle + sweep });
        }

        /// <summary>
        /// The radial range runs from the inner radius to the outer radius, in the same units as
        /// radius.
        /// </summary>
        protected void _setHorizontalAxisRange(IRadialAxisView horizontalAxisView, double innerRadius, double radius)
        {
            horizontalAxisView._scaleModel._setRange(new List<double> { innerRadius, radius });
        }

        /// <summary>
        /// Runs one full trial layout at the given center and radius and returns the union of the
        /// arcs' box, every axis shape and every plot shape; callers compare this against plotRect.
        /// The context's axis label list is reset first, so each trial starts with none from
        /// earlier trials. Ranges are set before origins, because the origins read them; tick
        /// counts and plot scale setup follow, and the actual layouts come last.
        /// </summary>
        private IRectangle _layoutAxesAndPlots(IRender render, IRectangle plotRect, IRenderContext context, IPoint center, double radius, List<IRadialAxisView> horizontalAxisViews, List<IRadialAxisView> verticalAxisViews, IPlotView[] plotViews, IPlotListView plotListView)
        {
            context._axisLabels = new List<_RectangleShape>();
            var cFirstVAxis = ArrayExtension.get(verticalAxisViews, 0);
            var cFirstHAxis = ArrayExtension.get(horizontalAxisViews, 0);
            foreach (var cVAxis in verticalAxisViews)
                _setVerticalAxisRange(cVAxis, cVAxis._startAngle(), cVAxis._sweep);
            foreach (var cHAxis in horizontalAxisViews)
                _setHorizontalAxisRange(cHAxis, cHAxis._innerRadius * radius, radius);

            // A vertical axis whose origin lies within the first horizontal axis's minimum and
            // maximum (missing bounds read as 0) gets an origin radius from that scale, after the
            // radius offset is added. Axes with no origin, or one outside that span, are not
            // changed.
            if (cFirstHAxis != null)
            {
                var cHMinimum = cFirstHAxis._scaleModel._minimum ?? 0d;
                var cHMaximum = cFirstHAxis._scaleModel._maximum ?? 0d;
                foreach (var cVAxis in verticalAxisViews)
                {
                    var cVOrigin = cVAxis._getAcutalOrigin();
                    if (cVOrigin.HasValue && cVOrigin >= cHMinimum && cVOrigin <= cHMaximum)
                        cVAxis._setOriginRadius(cFirstHAxis._scaleModel._value(cVOrigin + cFirstHAxis._getRadiusOffset()));
                }
            }
            // In the same way, a horizontal origin within the first vertical axis's bounds is
            // turned into an angle through that vertical scale.
            if (cFirstVAxis != null)
            {
                var cVMinimum = cFirstVAxis._scaleModel._minimum ?? 0d;
                var cVMaximum = cFirstVAxis._scaleModel._maximum ?? 0d;
                foreach (var cHAxis in horizontalAxisViews)
                {
                    var cHOrigin = cHAxis._getAcutalOrigin();
                    if (cHOrigin.HasValue && cHOrigin >= cVMinimum && cHOrigin <= cVMaximum)
                        cHAxis._setOriginAngle(cFirstVAxis._scaleModel._value(cHOrigin));
                }
            }

            // Holds the label height of the last vertical axis whose position isn't None, not a
            // maximum; it is 0 when no axis is visible.
            var cVLabelMaxHeight = 0d;
            foreach (var cVAxis in verticalAxisViews)
            {
                var cMaxPlotSize = new Size(plotRect.width, plotRect.height);
                // Ordinal scales keep their own tick count; the others get one from the plot
                // height and the widest label.
                if (!(cVAxis._scaleModel._scale is IOrdinalAxisScale))
                {
                    var cMaxStringSize = cVAxis._measureMaxLabelSize(render);
                    cVAxis._scaleModel._setTickNumber(cVAxis._getAnnoNumber(true, cMaxPlotSize.height, cMaxStringSize));
                }
                if (cVAxis.position != AxisPosition.None)
                    cVLabelMaxHeight = cVAxis._axisLabelHeight;
            }
            foreach (var cHAxis in horizontalAxisViews)
            {
                if (cHAxis.position != AxisPosition.None)
                {
                    // Visible horizontal axes are measured against the plot height less that label
                    // height.
                    var cMaxPlotSize = new Size(plotRect.width, plotRect.height - cVLabelMaxHeight);
                    cHAxis._measure(render, cMaxPlotSize);
                }
                if (cHAxis._scaleModel._scale is IOrdinalAxisScale)
                    continue;
                var cMaxStringSize = cHAxis._measureMaxLabelSize(render);
                // The radial tick count uses twice the sum of radius and label height, so radius
                // 100 and label height 12 give 224.
                var cLength = (cVLabelMaxHeight + radius) * 2;
                cHAxis._scaleModel._setTickNumber(cHAxis._getAnnoNumber(false, cLength, cMaxStringSize));
            }
            foreach (var cPlotView in plotListView._getPlotViews())
            {
                if (cPlotView is ICartesianPlotView)
                    (cPlotView as ICartesianPlotView)._initAxisScale(render);
            }

            var cAxisShapes = new List<_RectangleShape>();
            var cPlotShapes = new List<_RectangleShape>();
            // Axes are laid out into the arcs' box rather than plotRect, and each gets the trial
            // radius and center before its _layout call.
            var cAxesRect = _getBoundingRectangle(verticalAxisViews, center, radius);
            foreach (var cVAxis in verticalAxisViews)
            {
                cVAxis._radius = radius;
                cVAxis._cx = center.x;
                cVAxis._cy = center.y;
                cVAxis._layout(render, cAxesRect, context);
                cAxisShapes.push(cVAxis._getLayoutShapes(false).toArray());
            }
            foreach (var cHAxis in horizontalAxisViews)
            {
                cHAxis._radius = radius;
                cHAxis._cx = center.x;
                cHAxis._cy = center.y;
                cHAxis._layout(render, cAxesRect, context);
                var cTitleView = cHAxis._titleView();
                if (cTitleView != null)
                {
                    // _ignoreWrap is on only while the title is laid out and is switched off
                    // again, so the next axis layout sees it off.
                    context._ignoreWrap = true;
                    cTitleView._layout(render, cAxesRect, context);
                    context._ignoreWrap = false;
                }
                cAxisShapes.push(cHAxis._getLayoutShapes(false).toArray());
            }

            var cCartesianPlotViews = plotViews.asArray<ICartesianPlotView>();
            // Plots receive a clone of the center before the plot list is laid out within
            // plotRect.
            foreach (var cPlotView in cCartesianPlotViews)
                cPlotView._setCenter(center.clone());
            plotListView._layout(render, plotRect, context);
            foreach (var cPlotView in cCartesianPlotViews)
                cPlotShapes.push(cPlotView._getLayoutShapes().toArray());

            // Each shape's four corners are reduced to an axis-aligned box and merged in. Axis
            // shapes are merged first, and plot shapes are merged onto that result.
            IRectangle cAxesUnionRect = cAxesRect.clone();
            foreach (var cShape in cAxisShapes)
            {
                var cXMin = Math.min(cShape.leftTop.x, cShape.rightTop.x, cShape.rightBottom.x, cShape.leftBottom.x);
                var cXMax = Math.max(cShape.leftTop.x, cShape.rightTop.x, cShape.rightBottom.x, cShape.leftBottom.x);
                var cYMin = Math.min(cShape.leftTop.y, cShape.rightTop.y, cShape.rightBottom.y, cShape.leftBottom.y);
                var cYMax = Math.max(cShape.leftTop.y, cShape.rightTop.y, cShape.rightBottom.y, cShape.leftBottom.y);
                cAxesUnionRect = _RectangleUtility._unionOfRectangles(new IRectangle[] { cAxesUnionRect, new Rect(cXMin, cYMin, cXMax - cXMin, cYMax - cYMin) });
            }
            IRectangle cActualPlotRect = cAxesUnionRect.clone();
            foreach (var cShape in cPlotShapes)
            {
                var cXMin = Math.min(cShape.leftTop.x, cShape.rightTop.x, cShape.rightBottom.x, cShape.leftBottom.x);
                var cXMax = Math.max(cShape.leftTop.x, cShape.rightTop.x, cShape.rightBottom.x, cShape.leftBottom.x);
                var cYMin = Math.min(cShape.leftTop.y, cShape.rightTop.y, cShape.rightBottom.y, cShape.leftBottom.y);
                var cYMax = Math.max(cShape.leftTop.y, cShape.rightTop.y, cShape.rightBottom.y, cShape.leftBottom.y);
                cActualPlotRect = _RectangleUtility._unionOfRectangles(new IRectangle[] { cActualPlotRect, new Rect(cXMin, cYMin, cXMax - cXMin, cYMax - cYMin) });
            }

            return cActualPlotRect;
        }

        /// <summary>
        /// Bisects the radius between minRadius and maxRadius, and each trial is a full
        /// _layoutAxesAndPlots. An extent that overflows plotRect in either direction lowers the
        /// upper bound. One that is strictly smaller in both directions raises the lower bound and
        /// is recorded as the best fit. One that matches a side exactly without overflowing ends
        /// the search. Bounds move by 0.1 past the trial, so the loop ends once they cross.
        /// </summary>
        private List<object> _findFittingRadius(IRender render, IRectangle plotRect, IRenderContext context, IPoint center, double minRadius, double maxRadius, List<IRadialAxisView> horizontalAxisViews, List<IRadialAxisView> verticalAxisViews, IPlotView[] plotViews, IPlotListView plotListView)
        {
            var cRadius = minRadius;
            IRectangle cRectangle = null;
            var cFitRadius = cRadius;
            IRectangle cFitRectangle = cRectangle;
            var cMinRadius = minRadius;
            var cMaxRadius = maxRadius;
            // Overlap checking on the context is off during the search and is still off on return.
            context._checkOverlap = false;

            while (cMinRadius <= cMaxRadius)
            {
                cRadius = (cMaxRadius - cMinRadius) / 2 + cMinRadius;
                cRectangle = _layoutAxesAndPlots(render, plotRect, context, center, cRadius, horizontalAxisViews, verticalAxisViews, plotViews, plotListView);
                if (cRectangle.width > plotRect.width || cRectangle.height > plotRect.height)
                {
                    cMaxRadius = cRadius - 0.1;
                }
                else if (cRectangle.width < plotRect.width && cRectangle.height < plotRect.height)
                {
                    cMinRadius = cRadius + 0.1;
                    cFitRadius = cRadius;
                    cFitRectangle = cRectangle;
                }
                else
                {
                    break;
                }
            }
            // If the last trial overflowed, the result falls back to the recorded best fit. The
            // overflowing trial is kept instead when no fit was recorded or the fit equals
            // minRadius.
            if (cRectangle != null && (cRectangle.width > plotRect.width || cRectangle.height > plotRect.height) && cFitRadius != minRadius && cFitRectangle != null)
            {
                cRadius = cFitRadius;
                cRectangle = cFitRectangle;
            }
            context._checkOverlap = false;
            // The caller reads index 0 as a double and index 1 as an IRectangle.
            return new List<object> { cRadius, cRectangle };
        }

        /// <summary>
        /// Changes and returns the given point. Each offset is an extent edge minus a plot edge,
        /// and the center moves by half their summed magnitude toward the side with more spare
        /// room. With left 20 and right -10, the center moves 5 left, leaving 15 free on each side.
        /// With left -10 and right -30, it moves 20 right, leaving 10 free on each side.
        /// </summary>
        private IPoint _adjustCenter(IPoint center, double axisLeftOffset, double axisRightOffset, double axisTopOffset, double axisBottomOffset)
        {
            var cTotalHOffset = Math.abs(axisLeftOffset + axisRightOffset);
            if (axisLeftOffset > Math.abs(axisRightOffset))
                center.x -= cTotalHOffset * 0.5;
            else
                center.x += cTotalHOffset * 0.5;

            var cTotalVOffset = Math.abs(axisTopOffset + axisBottomOffset);
            if (axisTopOffset > Math.abs(axisBottomOffset))
                center.y -= cTotalVOffset * 0.5;
            else
                center.y += cTotalVOffset * 0.5;
            return center;
        }

        /// <summary>
        /// Grows innerPlotAreaRectangle in place to the minimum size and returns it. Pixel values
        /// are used as given. Percentage values multiply the plotSize dimension, so 0.8 of a
        /// 500-wide plot is 400. Any other type sets no minimum for that side. Growth is split
        /// evenly, so a 200-wide rectangle with minimum 300 moves 50 left and becomes 300 wide. A
        /// null size option returns the rectangle unchanged.
        /// </summary>
        private IRectangle _applyPlotsRegionAdjustment(IRectangle innerPlotAreaRectangle, IRectangle plotSize, GrapeCity.DataVisualization.Options.ISizeOption plotRegionSize)
        {
            double? vMinWidth = null;
            GrapeCity.DataVisualization.Options.IValueOption widthOption = null;
            double? vMinHeight = null;
            GrapeCity.DataVisualization.Options.IValueOption heightOption = null;
            if (plotRegionSize != null)
            {
                vMinWidth = default(double?);
                widthOption = plotRegionSize.width;
                vMinHeight = default(double?);
                heightOption = plotRegionSize.height;
            }
            else
            {
                return innerPlotAreaRectangle;
            }
            if (widthOption != null)
            {
                if (widthOption.type == GrapeCity.DataVisualization.Options.ValueOptionType.Pixel)
                {
                    vMinWidth = widthOption.value;
                }
                else if (widthOption.type == GrapeCity.DataVisualization.Options.ValueOptionType.Percentage)
                {
                    vMinWidth = widthOption.value * plotSize.width;
                }
            }
            if (heightOption != null)
            {
                if (heightOption.type == GrapeCity.DataVisualization.Options.ValueOptionType.Pixel)
                {
                    vMinHeight = heightOption.value;
                }
                else if (heightOption.type == GrapeCity.DataVisualization.Options.ValueOptionType.Percentage)
                {
                    vMinHeight = heightOption.value * plotSize.height;
                }
            }

            if (vMinWidth.HasValue && innerPlotAreaRectangle.width < vMinWidth)
            {
                var cWidthOffset = vMinWidth.Value - innerPlotAreaRectangle.width;
                innerPlotAreaRectangle.left -= cWidthOffset * 0.5;
                innerPlotAreaRectangle.width += cWidthOffset;
            }
            if (vMinHeight.HasValue && innerPlotAreaRectangle.height < vMinHeight)
            {
                var cHeightOffset = vMinHeight.Value - innerPlotAreaRectangle.height;
                innerPlotAreaRectangle.top -= cHeightOffset * 0.5;
                innerPlotAreaRectangle.height += cHeightOffset;
            }
            return innerPlotAreaRectangle;
        }

        /// <summary>
        /// Gives the axis its radius and center before the layout call, then lays out its title, if
        /// any, in the same rectangle.
        /// </summary>
        protected void _layoutAxisView(IRadialAxisView axisView, IRender render, IRenderContext context, IRectangle coordinateSystemRect, double radius, IPoint center)
        {
            axisView._radius = radius;
            axisView._cx = center.x;
            axisView._cy = center.y;
            var layoutResult = axisView._layout(render, coordinateSystemRect, context);
            var titleView = axisView._titleView();
            if (titleView != null)
            {
                titleView._layout(render, coordinateSystemRect, context);
            }
        }

        /// <summary>
        /// Resets the angular range and lays out the axis, then returns verticalAxisRadiusCount
        /// plus verticalAxisHeight as the next running offset. It also shrinks
        /// coordinateSystemRect's height by verticalAxisTitleHeight, and later calls see that
        /// change because the caller shares the rectangle.
        /// </summary>
        protected virtual double _layoutVerticalAxisView(IRadialAxisView axisView, IRender render, IRenderContext context, IRectangle coordinateSystemRect, double radius, IPoint center, double verticalAxisRadiusCount, double verticalAxisHeight, double verticalAxisTitleHeight)
        {
            _setVerticalAxisRange(axisView, axisView._startAngle(), axisView._sweep);
            _layoutAxisView(axisView, render, context, coordinateSystemRect, radius, center);
            verticalAxisRadiusCount += verticalAxisHeight;
            coordinateSystemRect.height -= verticalAxisTitleHeight;
            return verticalAxisRadiusCount;
        }
    }
}
