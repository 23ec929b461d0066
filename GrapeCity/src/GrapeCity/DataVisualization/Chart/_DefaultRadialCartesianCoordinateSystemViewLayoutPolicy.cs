/*
 * Lays out circular coordinate systems in which the vertical axes run around an angle range (start
 * angle plus sweep) and the horizontal axes run outward along the radius. The main layout method
 * measures the angle axes and sizes a probe sector at radius 1000 to get an upper bound for the
 * radius. It then binary-searches for the largest radius at which a full plot-area layout still
 * fits. Next it moves the center and radius for a minimum plot size, a plots margin rectangle, or
 * content that overflows. Last, it lays out every axis at the final radius. Each plot-area pass
 * overwrites the axis views' radius, center, scale ranges and tick numbers, so whichever pass runs
 * last decides what is drawn.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Works on the radial view type produced by the conversion below, and overrides the base
    /// policy's conversion, layout and margin hooks.
    /// </summary>
    public class _DefaultRadialCartesianCoordinateSystemViewLayoutPolicy :
        _BaseCoordinateSystemViewLayoutPolicy<IRadialCartesianCoordinateSystemView>
    {
        /// <summary>
        /// Returns the view cast to the radial interface only when its definition type is
        /// "CartesianPolygonal" or "CartesianRadial" and it implements both the cartesian and
        /// radial interfaces. Any other view yields null.
        /// </summary>
        protected override IRadialCartesianCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view)
        {
            switch (view._getDefinition()._type)
            {
                case "CartesianPolygonal":
                case "CartesianRadial":
                    {
                        // A matching type name alone is not enough. Without both interfaces the
                        // case breaks out and the method returns null.
                        if (view is ICartesianCoordinateSystemView && view is IRadialCartesianCoordinateSystemView)
                        {
                            return view as IRadialCartesianCoordinateSystemView;
                        }
                        break;
                    }
            }

            return null;
        }

        /// <summary>
        /// Returns a square of side 2 * radius around the final center, with null as the second
        /// result. On the way it mutates the radius and center stored on every axis and cartesian
        /// plot view, and writes several fields of the shared render context.
        /// </summary>
        protected override ICoordinateSystemLayoutResult
            _layoutCoordinateSystemView(IRadialCartesianCoordinateSystemView
                    coordinateSystemView, IRender render, IRenderContext context,
                IRectangle rectangle)
        {
            // A factor only applies on an axis that can scroll. For example, a width of 800 with a
            // horizontal view size of 2 gives a coordinate rectangle 400 wide, and without
            // scrolling the factor is 1.
            var widthScale = coordinateSystemView._horizontalCanScroll() ? coordinateSystemView._horizontalViewSize : 1;
            var heightScale = coordinateSystemView._verticalCanScroll() ? coordinateSystemView._verticalViewSize : 1;

            // Get all axis from coordinate system view
            var horizontalAxisViews = coordinateSystemView._getHorizontalAxisViews().filter<IAxisView>(apf => apf._scaleModel._hasScale()).asArray<IRadialAxisView>();
            var verticalAxisViews = coordinateSystemView._getVerticalAxisViews().filter<IAxisView>(apf => apf._scaleModel._hasScale()).asArray<IRadialAxisView>();
            var plotListView = coordinateSystemView._getPlotListView();
            var plotViews = coordinateSystemView._getPlotViews();
            // Only the size is divided. Left and top stay at the rectangle's origin.
            var coordinateSystemRect = new Rect(
                rectangle.left,
                rectangle.top,
                rectangle.width / widthScale,
                rectangle.height / heightScale);

            // Sums, over all shown angle axes, the part of each measured height that is neither
            // label nor axis line. This total is removed from the plot-area height.
            double verticalAxisRadiusCount = 0;
            var titleHeightCountArray = new List<double>();
            var axisHeightCountArray = new List<double>();

            // Measure vertical axis
            for (var index = 0; index < verticalAxisViews.Count; ++index)
            {
                var verticalAxisView = verticalAxisViews[index];
                // Both lists get one entry per angle axis, including hidden ones (position None) that
                // stay at zero. This keeps their indexes aligned with verticalAxisViews.
                titleHeightCountArray.push(0);
                axisHeightCountArray.push(0);
                if (verticalAxisView.position == GrapeCity.DataVisualization.Options.AxisPosition.None)
                {
                    continue;
                }

                var resultSize =
                    verticalAxisView._measure(render, new Size(coordinateSystemRect.width,
                        coordinateSystemRect.height));
                var z = resultSize.Size;

                // The whole measured height is kept for the per-axis radius reduction in the final
                // layout loop. The title part is measured height minus label height minus axis
                // line width, so a height of 40 with labels of 25 and a line width of 1 leaves 14.
                axisHeightCountArray[index] += (z.height);
                titleHeightCountArray[index] +=
                    (z.height - verticalAxisView._axisLabelHeight - verticalAxisView._getAxisLineWidth());

                verticalAxisRadiusCount += (titleHeightCountArray[index]);
            }

            var plotAreaRect = coordinateSystemRect.clone();
            // Only the height shrinks. The width stays that of the coordinate rectangle.
            plotAreaRect.height -= verticalAxisRadiusCount;

            // The center comes from the unscaled input rectangle, not from the scroll-scaled
            // coordinate rectangle.
            IPoint center = new Point(
                rectangle.left + rectangle.width / 2,
                rectangle.top + rectangle.height / 2);
            // A probe radius. The sector bounds computed at this size are scaled linearly to
            // estimate the largest radius that fits.
            double radius = 1000;
            var size = this._layout2(verticalAxisViews, center, radius);

            // For a full circle the probe bounds are 2000 x 2000. In a 400 x 300 plot area this
            // gives min(0.2, 0.15) * 1000 = 150. A half circle with bounds 2000 x 1000 in the same
            // area gives min(0.2, 0.3) * 1000 = 200.
            var scale = Math.Min(plotAreaRect.width / size.width, plotAreaRect.height / size.height)
                * radius;
            // Lower bound of the radius search in _layout. The upper bound is the scale just
            // computed.
            var adjust = 0;
            var layoutResult1 = this._layout(render, plotAreaRect, context, center, adjust, scale,
                horizontalAxisViews, verticalAxisViews, plotViews, plotListView);
            // _layout returns a two-item list: the chosen radius first, then the union rectangle
            // of axis and plot shapes from the chosen pass.
            radius = (double)layoutResult1[0];
            var middlePlotAreaRectangle = (IRectangle)layoutResult1[1];
            if (middlePlotAreaRectangle != null)
            {
                // The center is offset by the union rectangle's left and top before the inner
                // square is built around it.
                center = new Point(center.x - middlePlotAreaRectangle.left, center.y - middlePlotAreaRectangle.top);
                var innerLeft = center.x - radius;
                var innerTop = center.y - radius;
                var innerWidth = 2 * radius;
                var innerHeight = 2 * radius;

                // Optional minimum width or height for the inner plot area. It is read from the
                // plot area option of the plot list's coordinate system definition.
                var innerMinSize = plotListView._getCoordinateSystemView()._getDefinition()._plotAreaOption
                    .innerMinSize;
                IRectangle innerPlotAreaRectangle = new Rect(innerLeft, innerTop, innerWidth, innerHeight);
                var plotsMarginRectangle = context._plotsMarginRectangle;
                // The minimum size is applied only when the context has no plots margin rectangle.
                // A margin rectangle takes over sizing in the branch below.
                if (innerMinSize != null && plotsMarginRectangle == null)
                {
                    innerPlotAreaRectangle = _applySizeWithinOuterPlotRectangle(innerPlotAreaRectangle, rectangle,
                        innerMinSize);
                    if (innerPlotAreaRectangle != null)
                    {
                        innerWidth = innerPlotAreaRectangle.right - innerPlotAreaRectangle.left;
                        innerHeight = innerPlotAreaRectangle.bottom - innerPlotAreaRectangle.top;
                        // The circle fits the shorter side and is centered along the longer one.
                        // For a 300 x 200 inner rectangle at (10, 20), radius is 100 and the
                        // center is (160, 120).
                        radius = Math.Min(innerWidth, innerHeight) * 0.5;
                        if (innerWidth > innerHeight)
                        {
                            center.x = innerPlotAreaRectangle.left + innerPlotAreaRectangle.width * 0.5;
                            center.y = innerPlotAreaRectangle.top + radius;
                        }
                        else
                        {
                            center.x = innerPlotAreaRectangle.left + radius;
                            center.y = innerPlotAreaRectangle.top + innerPlotAreaRectangle.height * 0.5;
                        }
                    }
                }

                // With a margin rectangle, the inner rectangle is clamped to it in place. Radius
                // and center are rederived with the same shorter-side rule, and the plot area is
                // laid out once more without the overflow correction used below.
                if (plotsMarginRectangle != null)
                {
                    this._applyPlotsMarginRectangle(innerPlotAreaRectangle, plotsMarginRectangle);
                    innerWidth = innerPlotAreaRectangle.right - innerPlotAreaRectangle.left;
                    innerHeight = innerPlotAreaRectangle.bottom - innerPlotAreaRectangle.top;
                    radius = Math.Min(innerWidth, innerHeight) * 0.5;
                    if (innerWidth > innerHeight)
                    {
                        center.x = innerPlotAreaRectangle.left + innerPlotAreaRectangle.width * 0.5;
                        center.y = innerPlotAreaRectangle.top + radius;
                    }
                    else
                    {
                        center.x = innerPlotAreaRectangle.left + radius;
                        center.y = innerPlotAreaRectangle.top + innerPlotAreaRectangle.height * 0.5;
                    }

                    this._layoutPlotArea(render, plotAreaRect, context, center, radius,
                        horizontalAxisViews, verticalAxisViews, plotViews, plotListView);
                }
                else
                {
                    // The returned value is the union of axis and plot shapes. The differences
                    // between its edges and the plot area's edges drive a center shift that
                    // balances any gap or overflow between opposite sides.
                    var legendShape = this._layoutPlotArea(render, plotAreaRect, context, center, radius,
                        horizontalAxisViews, verticalAxisViews, plotViews, plotListView);
                    if (legendShape != null)
                    {
                        var adjustY1 = legendShape.left - plotAreaRect.left;
                        var adjustY2 = legendShape.right - plotAreaRect.right;
                        var adjustX1 = legendShape.top - plotAreaRect.top;
                        var adjustX2 = legendShape.bottom - plotAreaRect.bottom;

                        center = this._adjustCenterWithPlotAreaAdjustment(center, adjustY1, adjustY2,
                            adjustX1, adjustX2);
                    }
                }
            }

            // Shrinks any radius of at least one pixel by half a pixel. Smaller radii are left as
            // they are.
            if (radius >= 1)
            {
                radius -= 0.5;
            }

            // Layout vertical axis it self
            var coordinateSystemRectBack = coordinateSystemRect.clone();
            verticalAxisRadiusCount = 0;
            // Angle axes are laid out from last to first. Before each one, the radius drops by the
            // running total returned so far, and it is clamped at zero. With measured heights a,
            // b, c for indexes 0, 1, 2, axis 2 gets R, axis 1 gets R - c, and axis 0 gets R - c -
            // (c + b).
            for (var index = verticalAxisViews.Count - 1; index >= 0; --index)
            {
                var verticalAxisView = verticalAxisViews[index];
                radius -= verticalAxisRadiusCount;
                if (radius < 0)
                {
                    radius = 0;
                }

                verticalAxisRadiusCount = _layoutVerticalAxisView(verticalAxisView, render,
                    context, coordinateSystemRectBack, radius, center,
                    verticalAxisRadiusCount, axisHeightCountArray[index], titleHeightCountArray[index]);
            }

            // Layout horizontal axis
            foreach (var horizontalAxisView in horizontalAxisViews)
            {
                // Radius axes use the radius left after the angle-axis loop. Their range runs from
                // their inner-radius fraction of that radius up to the radius, in pixels.
                _setHorizontalAxisRange(horizontalAxisView,
                    horizontalAxisView._innerRadius * radius, radius);
                _layoutAxisView(horizontalAxisView, render, context, coordinateSystemRectBack,
                    radius, center);
            }

            return new _CoordinateSystemLayoutResult(new Rect(center.x - radius,
                center.y - radius, radius * 2, radius * 2), null);
        }

        /// <summary>
        /// Clamps the inner rectangle in place. Left and top are only pushed inward. The width and
        /// height are always reset so that the right and bottom edges land on the margin's right
        /// and bottom. For example, inner (10, 10, 100, 100) with margin left 20 and right 200 ends
        /// with left 20 and width 180.
        /// </summary>
        protected override void _applyPlotsMarginRectangle(IRectangle innerPlotAreaRectangle, IRectangle plotsMarginRectangle)
        {
            if (innerPlotAreaRectangle.left < plotsMarginRectangle.left)
            {
                innerPlotAreaRectangle.left = plotsMarginRectangle.left;
            }

            if (innerPlotAreaRectangle.right > plotsMarginRectangle.right)
            {
                innerPlotAreaRectangle.width = plotsMarginRectangle.right - innerPlotAreaRectangle.left;
            }
            else
            {
                innerPlotAreaRectangle.width += plotsMarginRectangle.right - innerPlotAreaRectangle.right;
            }

            if (innerPlotAreaRectangle.top < plotsMarginRectangle.top)
            {
                innerPlotAreaRectangle.top = plotsMarginRectangle.top;
            }

            if (innerPlotAreaRectangle.bottom > plotsMarginRectangle.bottom)
            {
                innerPlotAreaRectangle.height = plotsMarginRectangle.bottom - innerPlotAreaRectangle.top;
            }
            else
            {
                innerPlotAreaRectangle.height += plotsMarginRectangle.bottom - innerPlotAreaRectangle.bottom;
            }
        }

        /// <summary>
        /// Overridable hook for the start angle. Only the sector-bounds computation uses it. The
        /// other range and layout calls read _startAngle directly.
        /// </summary>
        protected virtual double _getStartAngle(IRadialAxisView verticalAxisView)
        {
            return verticalAxisView._startAngle();
        }

        /// <summary>
        /// Returns the axis-aligned bounding box of every angle axis's sector, an annulus slice
        /// between its inner radius and the given radius around the center. Each sector is sampled
        /// at its start, its end and every multiple of pi/2 in between. Those quarter angles are
        /// where a circular arc reaches its extreme x or y, so the box covers the full arc.
        /// </summary>
        private IRectangle _layout2(List<IRadialAxisView> arr, IPoint center, double scale)
        {
            var polyArr = new List<IPoint>();
            {
                foreach (var verticalAxisView in arr)
                {
                    var startAngle = this._getStartAngle(verticalAxisView);
                    // The end angle is rounded with _toFixed so that it matches the rounded
                    // quarter-angle ticks in the equality checks below.
                    var sweep = _Utility._toFixed(startAngle + verticalAxisView._sweep, 16, true);
                    var tickArray = new List<double>();
                    // The first multiple of pi/2 at or after the start angle. For a start of -pi/2
                    // and a sweep of pi, the ticks are -pi/2 and 0, and the end pi/2 is appended.
                    var counter = Math.ceil(new Nullable<double>(startAngle / (Math.PI / 2))) * (Math.PI / 2);
                    for (; counter < sweep; counter += Math.PI / 2)
                    {
                        tickArray.push(_Utility._toFixed(counter, 16, true));
                    }

                    // Uses exact equality. The start and end are added only when no tick already
                    // has that very value.
                    if (tickArray.indexOf(startAngle) < 0)
                    {
                        tickArray.push(startAngle);
                    }

                    if (tickArray.indexOf(sweep) < 0)
                    {
                        tickArray.push(sweep);
                    }

                    var innerRadius = verticalAxisView._innerRadius * scale;
                    foreach (var tick in tickArray)
                    {
                        // Angle 0 points right and angle pi/2 points down, because y grows by sin.
                        // Each tick adds one outer point and one inner point.
                        var cos = Math.cos(tick);
                        var sin = Math.sin(new Nullable<double>(tick));
                        var outerR = center.clone();
                        outerR.x += scale * cos;
                        outerR.y += scale * sin;
                        polyArr.push(outerR);
                        var innerR = center.clone();
                        innerR.x += innerRadius * cos;
                        innerR.y += innerRadius * sin;
                        polyArr.push(innerR);
                    }
                }
            }

            //calculate bounds
            double left = double.NaN,
                right = double.NaN,
                top = double.NaN,
                bottom = double.NaN;
            // The bounds start as NaN so that the first point sets them. With no angle axes, every
            // edge stays NaN.
            foreach (var polyShape in polyArr)
            {
                left = Functions.isNaN(left) ? polyShape.x : Math.Min(polyShape.x, left);
                top = Functions.isNaN(top) ? polyShape.y : Math.Min(polyShape.y, top);
                right = Functions.isNaN(right) ? polyShape.x : Math.Max(polyShape.x, right);
                bottom = Functions.isNaN(bottom) ? polyShape.y : Math.Max(polyShape.y, bottom);
            }

            return new Rect(left, top, right - left, bottom - top);
        }

        /// <summary>
        /// Overridable. By default it sets the angle scale to run from the start angle to start
        /// angle plus sweep.
        /// </summary>
        protected virtual void _setVerticalAxisRange(IRadialAxisView verticalAxisView, double startAngle, double sweep)
        {
            verticalAxisView._scaleModel._setRange(new List<double> { startAngle, startAngle + sweep });
        }

        protected void _setHorizontalAxisRange(IRadialAxisView horizontalAxisView, double innerRadius, double radius)
        {
            horizontalAxisView._scaleModel._setRange(new List<double> { innerRadius, radius });
        }

        /// <summary>
        /// Runs one full layout of axes and plots at the given radius and center. It returns the
        /// union of the sector bounds, all axis layout shapes and all cartesian plot shapes, which
        /// _layout compares against the available rectangle. The call order matters: ranges,
        /// origins and tick numbers are set before plot scales are initialised, and plot centers
        /// are set before the plot list is laid out.
        /// </summary>
        private IRectangle _layoutPlotArea(
            IRender render,
            IRectangle rectangle,
            IRenderContext context,
            IPoint center,
            double radius,
            List<IRadialAxisView> horizontalAxisViews,
            List<IRadialAxisView> verticalAxisViews,
            IPlotView[] plotViews,
            IPlotListView plotListView)
        {
            // Clears the axis label list on the shared context so that each pass starts with no
            // labels.
            context._axisLabels = new List<_RectangleShape>();
            var firstVerticalAxisView = verticalAxisViews.get(0);
            var firstHorizontalAxisView = horizontalAxisViews.get(0);

            foreach (var verticalAxisView in verticalAxisViews)
            {
                _setVerticalAxisRange(verticalAxisView, verticalAxisView._startAngle(), verticalAxisView._sweep);
            }

            foreach (var horizontalAxisView in horizontalAxisViews)
            {
                _setHorizontalAxisRange(horizontalAxisView, horizontalAxisView._innerRadius * radius, radius);
            }

            if (firstHorizontalAxisView != null)
            {
                // A missing scale minimum or maximum counts as 0 in the origin range check.
                var radiusMinimum = firstHorizontalAxisView._scaleModel._minimum ?? 0;
                var radiusMaximum = firstHorizontalAxisView._scaleModel._maximum ?? 0;
                foreach (var verticalAxisView in verticalAxisViews)
                {
                    var origin = verticalAxisView._getAcutalOrigin();
                    if (origin.HasValue && origin >= radiusMinimum && origin <= radiusMaximum)
                    {
                        var radiusOffset = firstHorizontalAxisView._getRadiusOffset();
                        // The origin radius comes from mapping the angle axis's origin, plus the
                        // first radius axis's offset, through the first radius axis's scale.
                        verticalAxisView._setOriginRadius(firstHorizontalAxisView._scaleModel._value(origin + radiusOffset));
                    }
                }
            }

            if (firstVerticalAxisView != null)
            {
                var angleMinimum = firstVerticalAxisView._scaleModel._minimum ?? 0;
                var angleMaximum = firstVerticalAxisView._scaleModel._maximum ?? 0;
                foreach (var horizontalAxisView in horizontalAxisViews)
                {
                    var origin = horizontalAxisView._getAcutalOrigin();
                    if (origin.HasValue && origin >= angleMinimum && origin <= angleMaximum)
                    {
                        // Radius axes get their origin angle from mapping the origin through the
                        // first angle axis's scale, when it lies within that scale's range.
                        horizontalAxisView._setOriginAngle(firstVerticalAxisView._scaleModel._value(origin));
                    }
                }
            }

            double axisLabelHeight = 0;
            foreach (var verticalAxisView in verticalAxisViews)
            {
                var availableSize = new Size(rectangle.width, rectangle.height);
                // Ordinal scales keep their own tick count. The other scales get a tick number
                // from the largest label size and the available height.
                if (!(verticalAxisView._scaleModel._scale is IOrdinalAxisScale))
                {
                    var maxLabelSize = verticalAxisView._measureMaxLabelSize(render);
                    verticalAxisView._scaleModel._setTickNumber(verticalAxisView._getAnnoNumber(true, availableSize.height, maxLabelSize));
                }

                // Only the last shown angle axis's label height is kept. This value is used by
                // the radius axes below.
                if (verticalAxisView.position != GrapeCity.DataVisualization.Options.AxisPosition.None)
                {
                    axisLabelHeight = verticalAxisView._axisLabelHeight;
                }
            }

            foreach (var horizontalAxisView in horizontalAxisViews)
            {
                if (horizontalAxisView.position != GrapeCity.DataVisualization.Options.AxisPosition.None)
                {
                    // Hidden radius axes are not measured but still get a tick number below.
                    horizontalAxisView._measure(render, new Size(rectangle.width, rectangle.height - axisLabelHeight));
                }

                if (!(horizontalAxisView._scaleModel._scale is IOrdinalAxisScale))
                {
                    var maxLabelSize = horizontalAxisView._measureMaxLabelSize(render);
                    // The length used for ticks is a full diameter plus the angle-axis label
                    // height on each side. Radius 100 with labels 12 high gives 224.
                    var axisLength = (axisLabelHeight + radius) * 2;
                    horizontalAxisView._scaleModel._setTickNumber(horizontalAxisView._getAnnoNumber(false, axisLength, maxLabelSize));
                }
            }

            // Plot scales are initialised only after the axis ranges and tick numbers of this pass
            // are set.
            foreach (var plotView in plotListView._getPlotViews())
            {
                if (plotView is ICartesianPlotView)
                {
                    (plotView as ICartesianPlotView)._initAxisScale(render);
                }
            }

            var axisShapes = new List<_RectangleShape>();
            var plotShapes = new List<_RectangleShape>();
            // Bounds are taken again at the actual radius and passed to every axis layout.
            var axisBounds = this._layout2(verticalAxisViews, center, radius);
            foreach (var verticalAxisView in verticalAxisViews)
            {
                verticalAxisView._radius = radius;
                verticalAxisView._cx = center.x;
                verticalAxisView._cy = center.y;
                verticalAxisView._layout(render, axisBounds, context);
                axisShapes.push(verticalAxisView._getLayoutShapes(false).toArray());
            }

            foreach (var horizontalAxisView in horizontalAxisViews)
            {
                horizontalAxisView._radius = radius;
                horizontalAxisView._cx = center.x;
                horizontalAxisView._cy = center.y;
                horizontalAxisView._layout(render, axisBounds, context);
                var titleView = horizontalAxisView._titleView();
                if (titleView != null)
                {
                    // Title wrapping is switched off only while radius-axis titles are laid out,
                    // and switched back on right after.
                    context._ignoreWrap = true;
                    titleView._layout(render, axisBounds, context);
                    context._ignoreWrap = false;
                }

                axisShapes.push(horizontalAxisView._getLayoutShapes(false).toArray());
            }

            var cartesianPlotViews = plotViews.asArray<ICartesianPlotView>();
            foreach (var plotView in cartesianPlotViews)
            {
                // Each cartesian plot gets its own clone of the center, so later changes to the
                // center object do not reach it.
                plotView._setCenter(center.clone());
            }

            plotListView._layout(render, rectangle, context);
            foreach (var plotView in cartesianPlotViews)
            {
                plotShapes.push(plotView._getLayoutShapes().toArray());
            }

            // The axis shapes are merged into the sector bounds first, and then the plot shapes
            // are merged on top. Only the final union is returned.
            var axisRectangle = axisBounds.clone();
            foreach (var shape in axisShapes)
            {
                axisRectangle = _unionWithShape(axisRectangle, shape);
            }

            var resultRectangle = axisRectangle.clone();
            foreach (var shape in plotShapes)
            {
                resultRectangle = _unionWithShape(resultRectangle, shape);
            }

            return resultRectangle;
        }

        /// <summary>
        /// Turns the shape's four corners, which may be rotated, into their axis-aligned bounding
        /// box and returns its union with the rectangle.
        /// </summary>
        private static IRectangle _unionWithShape(IRectangle rectangle, _RectangleShape shape)
        {
            var left = Math.Min(shape.leftTop.x, shape.rightTop.x, shape.rightBottom.x, shape.leftBottom.x);
            var right = Math.Max(shape.leftTop.x, shape.rightTop.x, shape.rightBottom.x, shape.leftBottom.x);
            var top = Math.Min(shape.leftTop.y, shape.rightTop.y, shape.rightBottom.y, shape.leftBottom.y);
            var bottom = Math.Max(shape.leftTop.y, shape.rightTop.y, shape.rightBottom.y, shape.leftBottom.y);
            return _RectangleUtility._unionOfRectangles(new IRectangle[] { rectangle, new Rect(left, top, right - left, bottom - top) });
        }

        /// <summary>
        /// Binary-searches the radius between scaleAdjust and scale for the largest value whose
        /// full layout fits the rectangle. Bounds move in steps of 0.1. It returns the chosen
        /// radius and that pass's union rectangle. If the loop never runs, the radius is
        /// scaleAdjust and the rectangle is null.
        /// </summary>
        private List<object> _layout(
            IRender render,
            IRectangle rectangle,
            IRenderContext context,
            IPoint center,
            double scaleAdjust,
            double scale,
            List<IRadialAxisView> horizontalAxisViews,
            List<IRadialAxisView> verticalAxisViews,
            IPlotView[] plotViews,
            IPlotListView plotListView)
        {
            var actualScale = scaleAdjust;
            IRectangle bestRect = null;
            var lastScale = actualScale;
            var lastRect = bestRect;
            var minScale = scaleAdjust;
            var maxScale = scale;
            // Overlap checking is off during every trial layout and is still off on return.
            context._checkOverlap = false;
            while (minScale <= maxScale)
            {
                // Make layout
                actualScale = (maxScale - minScale) / 2 + minScale;
                // Each trial uses the midpoint of the current bounds. For bounds 0 and 150 the
                // first trial is 75.
                bestRect = this._layoutPlotArea(render, rectangle, context, center, actualScale, horizontalAxisViews, verticalAxisViews, plotViews, plotListView);
                // Overflow in either dimension lowers the upper bound. Fitting with room in both
                // dimensions raises the lower bound and records this radius as the last one that
                // fit.
                if (bestRect.width > rectangle.width || bestRect.height > rectangle.height)
                {
                    maxScale = actualScale - 0.1;
                }
                else if (bestRect.width < rectangle.width && bestRect.height < rectangle.height)
                {
                    minScale = actualScale + 0.1;
                    lastScale = actualScale;
                    lastRect = bestRect;
                }
                else
                {
                    // An exact match in one dimension without overflow counts as the best fit, and
                    // the search ends.
                    break;
                }
            }

            // When the final trial overflows, the search falls back to the last radius that fit.
            // This is skipped when no fitting radius was recorded or the recorded one equals the
            // lower start.
            if (bestRect != null
                && (bestRect.width > rectangle.width || bestRect.height > rectangle.height)
                && lastScale != scaleAdjust
                && lastRect != null)
            {
                actualScale = lastScale;
                bestRect = lastRect;
            }

            context._checkOverlap = false;
            return new List<object> { actualScale, bestRect };
        }

        /// <summary>
        /// Moves the center by half the sum of the opposite edge differences, which evens out the
        /// gaps or overflows on both sides. With m0 = 10 and m1 = -30, the sum magnitude is 20 and
        /// 10 &gt; 30 is false, so x grows by 10. The y direction works the same way with m2 and
        /// m3.
        /// </summary>
        private IPoint _adjustCenterWithPlotAreaAdjustment(IPoint center, double m0, double m1, double m2, double m3)
        {
            {
                var adjustX = Math.abs(new Nullable<double>(m0 + m1));
                if (m0 > Math.abs(new Nullable<double>(m1)))
                {
                    center.x -= adjustX * 0.5;
                }
                else
                {
                    center.x += adjustX * 0.5;
                }
            }
            {
                var adjustY = Math.abs(new Nullable<double>(m2 + m3));
                if (m2 > Math.abs(new Nullable<double>(m3)))
                {
                    center.y -= adjustY * 0.5;
                }
                else
                {
                    center.y += adjustY * 0.5;
                }
            }
            return center;
        }

        /// <summary>
        /// Grows the rectangle in place to a minimum width and height, each given either as a
        /// fraction of the outer rectangle or in pixels. Other value types and missing dimensions
        /// are ignored, and a null size returns the rectangle unchanged.
        /// </summary>
        private IRectangle _applySizeWithinOuterPlotRectangle(IRectangle plotRectangle, IRectangle outerPlotRectangle, GrapeCity.DataVisualization.Options.ISizeOption plotSize)
        {
            if (plotSize == null)
            {
                return plotRectangle;
            }

            double? width = null;
            double? height = null;
            {
                var t = plotSize.width;
                if (t != null)
                {
                    if (t.type == GrapeCity.DataVisualization.Options.ValueOptionType.Percentage)
                    {
                        width = new Nullable<double>(t.value * outerPlotRectangle.width);
                    }
                    else if (t.type == GrapeCity.DataVisualization.Options.ValueOptionType.Pixel)
                    {
                        width = new Nullable<double>(t.value);
                    }
                }
            }
            {
                var r = plotSize.height;
                if (r != null)
                {
                    if (r.type == GrapeCity.DataVisualization.Options.ValueOptionType.Percentage)
                    {
                        height = new Nullable<double>(r.value * outerPlotRectangle.height);
                    }
                    else if (r.type == GrapeCity.DataVisualization.Options.ValueOptionType.Pixel)
                    {
                        height = new Nullable<double>(r.value);
                    }
                }
            }

            // The rectangle only grows, and it grows evenly on both sides. A width of 100 with a
            // minimum of 0.5 of an outer width of 300 moves left by 25 and sets the width to 150.
            if (width.HasValue && plotRectangle.width < width)
            {
                var adjustX = width.Value - plotRectangle.width;
                plotRectangle.left -= adjustX * 0.5;
                plotRectangle.width += adjustX;
            }

            if (height.HasValue && plotRectangle.height < height)
            {
                var adjustY = height.Value - plotRectangle.height;
                plotRectangle.top -= adjustY * 0.5;
                plotRectangle.height += adjustY;
            }

            return plotRectangle;
        }

        /// <summary>
        /// Stores the radius and center on the axis and lays out the axis and its title in the
        /// given rectangle.
        /// </summary>
        protected void _layoutAxisView(IRadialAxisView axisView, IRender render, IRenderContext context, IRectangle coordinateSystemRect, double radius, IPoint center)
        {
            axisView._radius = radius;
            axisView._cx = center.x;
            axisView._cy = center.y;
            axisView._layout(render, coordinateSystemRect, context);
            IAxisTitleView titleView = axisView._titleView();
            if (titleView != null)
            {
                titleView._layout(render, coordinateSystemRect, context);
            }
        }

        /// <summary>
        /// Overridable. It sets the angle range, lays out the axis, and returns the running total
        /// plus this axis's measured height. As a side effect it lowers the shared rectangle's
        /// height by the title height, so the axes laid out later see less space.
        /// </summary>
        protected virtual double _layoutVerticalAxisView(IRadialAxisView axisView, IRender render, IRenderContext context, IRectangle coordinateSystemRect, double radius, IPoint center, double verticalAxisRadiusCount, double verticalAxisHeight, double verticalAxisTitleHeight)
        {
            this._setVerticalAxisRange(axisView, axisView._startAngle(), axisView._sweep);
            _layoutAxisView(axisView, render, context, coordinateSystemRect, radius, center);
            verticalAxisRadiusCount += verticalAxisHeight;
            coordinateSystemRect.height -= verticalAxisTitleHeight;
            return verticalAxisRadiusCount;
        }
    }
}
