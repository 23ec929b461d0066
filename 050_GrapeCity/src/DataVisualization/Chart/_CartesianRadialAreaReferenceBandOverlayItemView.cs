/*
 * Turns a reference band into a ring sector for a chart whose axes are laid out radially.
 * _layoutContent maps the band's start and end, and where needed the whole minimum-to-maximum span
 * of the other axis, through the axis scale models into two angles and two radii kept in fields.
 * _drawView applies the overlay's style to the renderer and draws a donut segment around the plot
 * centre from those fields, so it shows whatever the most recent layout stored. Which axis
 * supplies the angles and which supplies the radii depends on the band's axis and on _swapAxes.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianRadialAreaReferenceBandOverlayItemView : _BaseReferenceBandCartesianOverlayItemView
    {
        public _CartesianRadialAreaReferenceBandOverlayItemView(IReferenceBandCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView) :
            base(overlayView, overlayGroupView)
        {
        }

        /// <summary>
        /// Angle and radius bounds of the ring sector, written at the end of _layoutContent and
        /// read by _drawView.
        /// </summary>
        double _startAngle;
        double _endAngle;
        double _startRadius;
        double _endRadius;
        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            double start, end;
            double startAngle = 0, endAngle = 0, startRadius = 0, endRadius = 0;

            start = this._cartesianReferenceBandOverlayView()._start();
            end = this._cartesianReferenceBandOverlayView()._end();
            // A NaN bound leaves the method before the fields are written, so the sector from the
            // previous layout stays in place.
            if (Functions.isNaN(start) || Functions.isNaN(end))
            {
                return;
            }

            var groupView = this._overlayGroupView._getCartesianGroupView();
            var overlayDefinition = this._cartesianReferenceBandOverlayView()._referenceBandOverlayDefinition()._option;
            var sx = groupView._horizontalAxisView();
            var sy = groupView._verticalAxisView();
            // For an X-axis band, the band bounds feed the angles when axes are swapped and the
            // radii otherwise, and the other axis contributes its whole minimum-to-maximum span.
            if (overlayDefinition.axis == GrapeCity.DataVisualization.Options.ReferenceBandAxis.XAxis)
            {
                if (this._swapAxes())
                {
                    var sys = sy._scaleModel._value(start);
                    var sye = sy._scaleModel._value(end);
                    var sxs = sx._scaleModel._value(sx._scaleModel._minimum);
                    var sxe = sx._scaleModel._value(sx._scaleModel._maximum);
                    // If any scale value is null the locals keep 0, so all four fields end up 0
                    // and _drawView sees a zero sweep and draws nothing.
                    if (sys != null && sye != null && sxs != null && sxe != null)
                    {
                        startAngle = sys.Value;
                        endAngle = sye.Value;
                        // Swapped branches store the maximum's value as the start radius and the
                        // minimum's as the end radius; _drawView orders the radii itself, so
                        // either order draws the same ring.
                        startRadius = sxe.Value;
                        endRadius = sxs.Value;
                    }
                }
                else
                {
                    var sxs = sx._scaleModel._value(start);
                    var sxe = sx._scaleModel._value(end);
                    var sys = sy._scaleModel._value(sy._scaleModel._minimum);
                    var sye = sy._scaleModel._value(sy._scaleModel._maximum);
                    if (sxs != null && sxe != null && sys != null && sye != null)
                    {
                        endRadius = sxe.Value;
                        startRadius = sxs.Value;
                        startAngle = sys.Value;
                        endAngle = sye.Value;
                    }
                }
            }
            else
            {
                // For a Y-axis band with swapped axes the bounds set the radii and the angles are
                // fixed at 0 and _Utility._PI2, so only the two band values need to map.
                if (this._swapAxes())
                {
                    var sxs = sx._scaleModel._value(start);
                    var sxe = sx._scaleModel._value(end);
                    if (sxs != null && sxe != null)
                    {
                        startAngle = 0;
                        endAngle = _Utility._PI2;
                        startRadius = sxe.Value;
                        endRadius = sxs.Value;
                    }
                }
                else
                {
                    // Unswapped Y-axis bands take their angles from the band bounds and their
                    // radii from the horizontal axis span.
                    var sys = sy._scaleModel._value(start);
                    var sye = sy._scaleModel._value(end);
                    var sxs = sx._scaleModel._value(sx._scaleModel._minimum);
                    var sxe = sx._scaleModel._value(sx._scaleModel._maximum);
                    if (sys != null && sye != null && sxs != null && sxe != null)
                    {
                        endRadius = sxe.Value;
                        startRadius = sxs.Value;
                        startAngle = sys.Value;
                        endAngle = sye.Value;
                    }
                }
            }

            this._startAngle = startAngle;
            this._endAngle = endAngle;
            this._startRadius = startRadius;
            this._endRadius = endRadius;
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();
            var opacity = this._getOpacity();
            var fillColor = this._getFillColor();
            var strokeColor = this._getStrokeColor();
            var strokeWidth = this._getStrokeWidth();
            var strokeDash = this._getStrokeDash();
            {
                // Each style value is applied only when its getter returns one, so a null leaves
                // the renderer's current setting for that property untouched.
                if (opacity != null)
                {
                    render.fillOpacity = opacity;
                }
                if (fillColor != null)
                {
                    render.fill = fillColor;
                }
                if (strokeColor != null)
                {
                    render.stroke = strokeColor;
                }
                if (strokeWidth != null)
                {
                    render.strokeWidth = strokeWidth;
                }
                if (strokeDash != null)
                {
                    render.strokeDasharray = strokeDash;
                }
                var plotView = this._cartesianReferenceBandOverlayView()._getCartesianPlotView();
                var cx = plotView._getCenter().x;
                var cy = plotView._getCenter().y;
                // The sweep is taken as an absolute value, so reversed angles still draw. The arc
                // starts at the smaller of the two angles, so it covers the band's range either way.
                double sweep = this._endAngle - this._startAngle;
                double arcStart = this._startAngle;
                if (sweep < 0)
                {
                    sweep = -sweep;
                    arcStart = this._endAngle;
                }
                // A zero sweep, including the all-zero result of a layout whose scale values were
                // missing, draws nothing.
                if (sweep != 0)
                {
                    // The larger radius is always passed before the smaller. Example: start radius
                    // 40 and end radius 120 give drawDonut(cx, cy, 120, 40, ...), and start 120
                    // with end 40 gives the same call.
                    if (this._startRadius < this._endRadius)
                    {
                        render.drawDonut(cx, cy, this._endRadius, this._startRadius, arcStart, sweep, null, null);
                    }
                    else
                    {
                        render.drawDonut(cx, cy, this._startRadius, this._endRadius, arcStart, sweep, null, null);
                    }
                }
            }
            render.restoreTransform();
        }
    }
}
