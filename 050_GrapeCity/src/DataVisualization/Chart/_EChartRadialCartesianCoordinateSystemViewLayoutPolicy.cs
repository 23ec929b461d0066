/*
 * Lays out a radial chart whose axes come from a cartesian-style coordinate system view: vertical
 * axes take angle ranges and horizontal axes take radius ranges around one shared center. The
 * layout measures the non-near vertical axes to reserve height, fits a circle in what is left and
 * sizes it by the stored radius ratio. It then sets every axis scale range, places axis origins
 * through the first axis of the other kind, and lays out the axes with the center and radius.
 * Ranges must be set before origins, because origins are mapped through those ranges.
 */
using System.Collections.Generic;
using ArrayExtension = GrapeCity.DataVisualization.TypeScript.ArrayExtension;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Layout policy that implements a radial coordinate system view with cartesian value scales.
    /// </summary>
    public class _EChartRadialCartesianCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IRadialCartesianCoordinateSystemView>
    {
        /// <summary>
        /// Fraction of half the smaller side of the reduced rectangle; e.g. width 400, height 300
        /// and ratio 0.8 give 300 * 0.5 * 0.8 = 120, then 119.5.
        /// </summary>
        private double _radiusRatio;
        /// <summary>
        /// Creates an instance of <see cref="_EChartRadialCartesianCoordinateSystemViewLayoutPolicy" /> class.
        /// </summary>
        /// <param name="radius">Radius ratio of the radial chart.</param>
        public _EChartRadialCartesianCoordinateSystemViewLayoutPolicy(double radius)
        {
            // Stored as given, with no range check.
            this._radiusRatio = radius;
        }

        /// <summary>
        /// Converts a coordinate system view to a radial cartesian coordinate system view.
        /// </summary>
        /// <param name="view">ICoordinateSystemView instance to convert.</param>
        protected override IRadialCartesianCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view)
        {
            // Only a view that is both cartesian and radial cartesian is returned; any other view
            // yields null.
            if (view is ICartesianCoordinateSystemView)
            {
                if (view is IRadialCartesianCoordinateSystemView radialCartesianView)
                {
                    return radialCartesianView;
                }
            }
            return null;
        }

        /// <summary>
        /// Layout radial cartesian coordinate system.
        /// </summary>
        /// <param name="coordinateSystemView">IRadialCartesianCoordinateSystemView instance to layout.</param>
        /// <param name="render">IRender instance used to layout view.</param>
        /// <param name="context">IRenderContext instance with current rendering context.</param>
        /// <param name="rectangle">IRectangle instance with allocated rectangle for this view.</param>
        protected override ICoordinateSystemLayoutResult _layoutCoordinateSystemView(IRadialCartesianCoordinateSystemView coordinateSystemView, IRender render, IRenderContext context, IRectangle rectangle)
        {
            // layout original plot area
            var verticalAxisModels = coordinateSystemView._getHorizontalAxisViews();
            // Only axes whose scale model reports a scale are kept; xAxisView is built from the
            // horizontal axis views.
            var xAxisView = ArrayExtension.asArray<IRadialAxisView>(ArrayExtension.filter(verticalAxisModels, a => a._scaleModel._hasScale()));
            var horizontalAxisModels = coordinateSystemView._getVerticalAxisViews();
            var yAxisView = ArrayExtension.asArray<IRadialAxisView>(ArrayExtension.filter(horizontalAxisModels, a => a._scaleModel._hasScale()));

            // When an axis direction can scroll, that side is divided by its view size, e.g. width
            // 600 with view size 2 gives 300; otherwise it is divided by 1.
            var plotRect = new Rect(rectangle.left, rectangle.top, rectangle.width / (coordinateSystemView._horizontalCanScroll() ? coordinateSystemView._horizontalViewSize : 1), rectangle.height / (coordinateSystemView._verticalCanScroll() ? coordinateSystemView._verticalViewSize : 1));
            var verticalAxisHeight = 0.0;
            var verticalAxisRadiusCounts = new List<double>();
            var verticalAxisHeights = new List<double>();
            // Each vertical axis gets a zero entry in both lists, near ones included, so the lists
            // stay index-aligned with yAxisView for the layout loop further down.
            for (var yAxis = 0; yAxis < yAxisView.Count; yAxis++)
            {
                var axisView = yAxisView[yAxis];
                verticalAxisRadiusCounts.Add(0);
                verticalAxisHeights.Add(0);
                if (axisView.position == CartesianAxisPositionType.near)
                {
                    continue;
                }
                var size = new Size(plotRect.width, plotRect.height);
                var result = axisView._measure(render, size);
                verticalAxisHeights[yAxis] = verticalAxisHeights[yAxis] + result._size.height;
                // The radius share is the measured height minus label height and axis line width;
                // e.g. 40 - 12 - 1 = 27, while the full 40 goes into verticalAxisHeights.
                verticalAxisRadiusCounts[yAxis] = verticalAxisRadiusCounts[yAxis] + (result._size.height - axisView._axisLabelHeight - axisView._getAxisLineWidth());
                verticalAxisHeight = verticalAxisHeight + verticalAxisRadiusCounts[yAxis];
            }

            // modify cartesianRect to adjust original draw rect 
            var coordinateSystemRect = plotRect.clone();
            // Only the summed radius shares are taken from the height, not the full measured
            // heights.
            coordinateSystemRect.height = coordinateSystemRect.height - verticalAxisHeight;

            // get original plot circle
            var center = new Point(coordinateSystemRect.left + coordinateSystemRect.width / 2.0, coordinateSystemRect.top + coordinateSystemRect.height / 2.0);
            var radius = System.Math.Min(coordinateSystemRect.width, coordinateSystemRect.height) * 0.5 * this._radiusRatio;
            // 0.5 is taken off only when the radius is at least 1, so a smaller radius is never
            // pushed below zero by it.
            if (radius >= 1)
            {
                radius = radius - 0.5;
            }

            // The first axis of each kind is the reference scale for placing the other kind's
            // origins; if a list is empty, that step is skipped.
            var xAxis_ = xAxisView.Count > 0 ? xAxisView[0] : null;
            var yAxis_ = yAxisView.Count > 0 ? yAxisView[0] : null;

            // layout axes scales that can be layout
            foreach (var axisView in yAxisView)
            {
                // With start 90 and sweep 360 the range becomes [90, 450].
                this._setAngleRange(axisView, axisView._startAngle(), axisView._sweep);
            }

            foreach (var axisView in xAxisView)
            {
                // With inner radius 0.25 and radius 100 the range becomes [25, 100].
                this._setRadiusRange(axisView, axisView._innerRadius * radius, radius);
            }

            // place origins of the vertical axes on the radius scale
            if (xAxis_ != null)
            {
                // A missing bound counts as 0; if both are missing, only an origin of exactly 0
                // passes the check.
                var minimum = xAxis_._scaleModel._minimum ?? 0;
                var maximum = xAxis_._scaleModel._maximum ?? 0;
                foreach (var axisView in yAxisView)
                {
                    var origin = axisView._getAcutalOrigin();
                    // Origins outside the reference axis bounds leave the axis origin radius
                    // unset.
                    if (origin.HasValue && origin >= minimum && origin <= maximum)
                    {
                        var radiusOffset = xAxis_._getRadiusOffset();
                        // The reference axis radius offset is added to the origin before it is
                        // mapped to a radius.
                        axisView._setOriginRadius(xAxis_._scaleModel._value(origin + radiusOffset));
                    }
                }
            }

            // place origins of the horizontal axes on the angle scale
            if (yAxis_ != null)
            {
                var minimum = yAxis_._scaleModel._minimum ?? 0;
                var maximum = yAxis_._scaleModel._maximum ?? 0;
                foreach (var axisView in xAxisView)
                {
                    var origin = axisView._getAcutalOrigin();
                    if (origin.HasValue && origin >= minimum && origin <= maximum)
                    {
                        // Unlike the radius case, no offset is added before mapping to an angle.
                        axisView._setOriginAngle(yAxis_._scaleModel._value(origin));
                    }
                }
            }

            // A copy is used because the vertical axis layout grows its height on each call; the
            // growth adds up across axes without touching coordinateSystemRect.
            var radiusRect = coordinateSystemRect.clone();
            var radiusCount = 0.0;
            // layout vertical axes
            for (var index = 0; index < yAxisView.Count; index++)
            {
                // The running count both pushes each axis outward and is passed back in; e.g.
                // heights 40 and 30 with radius 100 lay out at radii 100 and 140, leaving the
                // count at 70. Near axes add 0.
                radiusCount = this._layoutVerticalAxisView(yAxisView[index], render, context, radiusRect, radius + radiusCount, center, radiusCount, verticalAxisHeights[index], verticalAxisRadiusCounts[index]);
            }

            // layout x axes
            foreach (var axisView in xAxisView)
            {
                // Non-near horizontal axes are measured again with half height plus half radius by
                // half width; the measured result is not kept here.
                if (axisView.position != CartesianAxisPositionType.near)
                {
                    var arg = new Size(coordinateSystemRect.height * 0.5 + radius * 0.5, coordinateSystemRect.width * 0.5);
                    axisView._measure(render, arg);
                }
                // Horizontal axes use the base radius but receive radiusRect after the vertical
                // loop has enlarged it.
                this._layoutAxisView(axisView, render, context, radiusRect, radius, center);
            }

            // return real coordinate rect
            return new _CoordinateSystemLayoutResult(new Rect(center.x - radius, center.y - radius, radius * 2, radius * 2), null);
        }

        private void _setAngleRange(IRadialAxisView axisView, double start, double sweep)
        {
            // The range is stored as [start, start + sweep], in that order.
            axisView._scaleModel._setRange(new List<double> { start, start + sweep });
        }

        private void _setRadiusRange(IRadialAxisView axisView, double minimum, double maximum)
        {
            axisView._scaleModel._setRange(new List<double> { minimum, maximum });
        }

        private void _layoutAxisView(IRadialAxisView axisView, IRender render, IRenderContext context, IRectangle rectangle, double radius, IPoint center)
        {
            // Radius and center are assigned before _layout is called; the title, if present, is
            // laid out afterwards in the same rectangle.
            axisView._radius = radius;
            axisView._cx = center.x;
            axisView._cy = center.y;
            axisView._layout(render, rectangle, context);
            var titleView = axisView._titleView();
            if (titleView != null)
            {
                titleView._layout(render, rectangle, context);
            }
        }

        protected double _layoutVerticalAxisView(IRadialAxisView axisView, IRender render, IRenderContext context, IRectangle coordinateSystemRect, double radius, IPoint center, double verticalAxisRadiusCount, double verticalAxisHeight, double verticalAxisTitleHeight)
        {
            // Sets the same angle range already set in the earlier range pass.
            this._setAngleRange(axisView, axisView._startAngle(), axisView._sweep);
            // Changes the caller's rectangle in place, so each later axis receives the added
            // height too.
            coordinateSystemRect.height = coordinateSystemRect.height + verticalAxisTitleHeight;
            this._layoutAxisView(axisView, render, context, coordinateSystemRect, radius, center);
            // Returns the incoming count plus this axis's full measured height, which becomes the
            // next axis's offset.
            verticalAxisRadiusCount = verticalAxisRadiusCount + verticalAxisHeight;
            return verticalAxisRadiusCount;
        }
    }
}
