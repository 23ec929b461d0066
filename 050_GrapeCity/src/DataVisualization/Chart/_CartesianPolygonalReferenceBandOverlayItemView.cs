/*
 * Lays out and draws a reference band on a chart whose horizontal axis is radial. The band is a
 * closed polygon whose edges follow straight chords between the vertical axis's tick angles rather
 * than arcs. _layoutContent maps the band's start and end through the axis scale models and picks
 * which pair becomes angles and which becomes radii. It then asks _buildPolyline for the vertex
 * lists and stores them in ___xs and ___ys. _drawView fills that polygon with the overlay's style,
 * so layout has to run before drawing.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;
    using GrapeCity.DataVisualization.Options;
    using TsMath = GrapeCity.DataVisualization.TypeScript.Math;

    public class _CartesianPolygonalReferenceBandOverlayItemView : _BaseReferenceBandCartesianOverlayItemView
    {
    
        /// <summary>
        /// Vertex coordinates written by _layoutContent and read by _drawView. Inner-edge points
        /// come first in descending angle order, followed by outer-edge points in ascending order,
        /// so the two lists trace one closed outline.
        /// </summary>
        protected List<double> ___xs;
        protected List<double> ___ys;
        public _CartesianPolygonalReferenceBandOverlayItemView(
            IReferenceBandCartesianOverlayView overlayView,
            ICartesianOverlayGroupView overlayGroupView
        ) : base(
            overlayView,
            overlayGroupView
        )
        {
        }
        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            double start;
            double end;
            IPolyline poly;
            IReferenceBandOverlayOption option;
            ICartesianGroupView groupView;
            IAxisView vAxis;
            IAxisView hAxis;
            double? vStartValue;
            double? vEndValue;
            double? hMinimumValue;
            double? hMaximumValue;
            double? hStartValue;
            double? hEndValue;
            double? vMinimumValue;
            double? vMaximumValue;
            // Band bounds in data units. If either is NaN nothing is laid out, and the vertex
            // fields keep whatever they held before.
            start = _cartesianReferenceBandOverlayView()._start();
            end = _cartesianReferenceBandOverlayView()._end();
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(start) || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(end))
                return;
            // Starts empty so that, when any scale value below is missing, the band draws as an
            // empty polygon.
            poly = new _Polyline(new List<double>(), new List<double>());
            groupView = _overlayGroupView._getCartesianGroupView();
            option = _cartesianReferenceBandOverlayView()._referenceBandOverlayDefinition()._option;
            hAxis = groupView._horizontalAxisView();
            vAxis = groupView._verticalAxisView();
            // Chooses the orientation. In this branch the band's start and end become angles on
            // the vertical axis, and the horizontal axis's full range supplies the radii.
            // Otherwise start and end become radii, and the vertical axis's range supplies the
            // angles.
            if ((option.axis == default) == _swapAxes())
            {
                vStartValue = vAxis._scaleModel._value(start);
                vEndValue = vAxis._scaleModel._value(end);
                hMinimumValue = hAxis._scaleModel._value(hAxis._scaleModel._minimum);
                hMaximumValue = hAxis._scaleModel._value(hAxis._scaleModel._maximum);
                if (vStartValue.HasValue && vEndValue.HasValue && hMinimumValue.HasValue && hMaximumValue.HasValue)
                    poly = _buildPolyline(hMaximumValue.Value, hMinimumValue.Value, vStartValue.Value, vEndValue.Value, vAxis._scaleModel._getReversed());
            } else {
                hStartValue = hAxis._scaleModel._value(start);
                hEndValue = hAxis._scaleModel._value(end);
                vMinimumValue = vAxis._scaleModel._value(vAxis._scaleModel._minimum);
                vMaximumValue = vAxis._scaleModel._value(vAxis._scaleModel._maximum);
                // End is passed before start because _buildPolyline's first argument is the outer
                // radius; it swaps the two if end lies inside start.
                if (hStartValue.HasValue && hEndValue.HasValue && vMinimumValue.HasValue && vMaximumValue.HasValue)
                    poly = _buildPolyline(hEndValue.Value, hStartValue.Value, vMinimumValue.Value, vMaximumValue.Value, vAxis._scaleModel._getReversed());
            }
            ___xs = poly._xs;
            ___ys = poly._ys;
        }
        /// <summary>
        /// Returns the band outline between two radii and two angles. Vertical-axis ticks at angles
        /// strictly inside the range become vertices. When a range end lies within the radial
        /// axis's start angle and sweep, an extra vertex is placed there on the chord between its
        /// neighbouring ticks.
        /// </summary>
        private IPolyline _buildPolyline(double outerRadius, double innerRadius, double startAngle, double endAngle, bool reversed)
        {
            ICartesianGroupView groupView;
            _Polyline polyline;
            IAxisView valueAxis;
            List<double> angles;
            List<double> ticks;
            IRadialAxisView radialAxis;
            double axisStartAngle;
            double axisEndAngle;
            double beforeIndex;
            double? firstIndex;
            double? lastIndex;
            double endIndex;
            double centerX;
            double centerY;
            groupView = _overlayGroupView._getCartesianGroupView();
            // The angle range must run in the axis direction. On a reversed axis startAngle must
            // be the larger value and is swapped into ascending order; otherwise a descending
            // range yields an empty outline.
            if (reversed)
            {
                if (startAngle < endAngle)
                    return new _Polyline(new List<double>(), new List<double>());
                var _ = startAngle;
                startAngle = endAngle;
                endAngle = _;
            }
            else if (startAngle > endAngle)
            {
                return new _Polyline(new List<double>(), new List<double>());
            }
            // Radii may arrive in either order, so outer is made the larger one.
            if (outerRadius < innerRadius)
            {
                var _ = outerRadius;
                outerRadius = innerRadius;
                innerRadius = _;
            }
            polyline = new _Polyline(new List<double>(), new List<double>());
            valueAxis = groupView._verticalAxisView();
            angles = new List<double>();
            ticks = ArrayExtension.slice<double>(valueAxis._scaleModel._ticks());
            radialAxis = groupView._horizontalAxisView() as IRadialAxisView;
            axisStartAngle = radialAxis._startAngle();
            axisEndAngle = axisStartAngle + radialAxis._sweep;
            // After the scan, beforeIndex is the last tick at or before startAngle, firstIndex the
            // first tick past it, and lastIndex the last tick before endAngle. endIndex is the
            // first tick at or past endAngle, or the final tick when the loop never breaks.
            beforeIndex = 0;
            firstIndex = null;
            lastIndex = null;
            endIndex = ticks.Count - 1;
            // On a reversed axis the ticks are reversed so their angles are scanned in ascending
            // order, matching the swapped start and end above.
            if (reversed)
                ArrayExtension.reverse<double>(ticks);
            for (double i = 0; i < ticks.Count; i++)
            {
                double tickAngle = valueAxis._scaleModel._value(ArrayExtension.get<double>(ticks, i)).Value;
                if (tickAngle > startAngle)
                {
                    if (!firstIndex.HasValue)
                        firstIndex = i;
                    // The first tick reaching endAngle stops the scan. If it is also the first
                    // tick past startAngle, lastIndex falls back to the tick before it, which is
                    // -1 when that tick is index 0.
                    if (tickAngle >= endAngle)
                    {
                        if (!lastIndex.HasValue)
                            lastIndex = i - 1;
                        endIndex = i;
                        break;
                    }
                    lastIndex = i;
                    ArrayExtension.push<double>(angles, tickAngle);
                }
                else
                {
                    beforeIndex = i;
                }
            }
            // If no tick lies beyond startAngle, or the very first tick is already at or past
            // endAngle (lastIndex -1), there is no chord to measure against and an empty outline
            // is returned.
            if (!firstIndex.HasValue)
                return new _Polyline(new List<double>(), new List<double>());
            if (lastIndex.HasValue && lastIndex.Value < 0)
                return new _Polyline(new List<double>(), new List<double>());
            centerX = groupView._cx();
            centerY = groupView._cy();
            // Negative inner radii are clamped to the center.
            innerRadius = innerRadius > 0 ? innerRadius : 0;
            outerRadius = TsMath.b(outerRadius, innerRadius);
            // The start cap is added only when startAngle lies within the axis; otherwise the
            // outline begins at the first interior tick.
            if (startAngle >= axisStartAngle)
            {
                double startTick = ArrayExtension.get<double>(ticks, beforeIndex);
                // With no tick at or before startAngle, the scale minimum serves as the chord's
                // other end.
                if (firstIndex == 0)
                    startTick = valueAxis._scaleModel._minimum.Value;
                double fromAngle = valueAxis._scaleModel._value(startTick).Value;
                double toAngle = valueAxis._scaleModel._value(ArrayExtension.get<double>(ticks, firstIndex)).Value;
                double span = toAngle - fromAngle;
                // Scales the radius so the point sits on the straight chord between fromAngle and
                // toAngle instead of on a circle. The chord's distance from the center is
                // R·cos(span/2) at its midpoint, divided by the cosine of the offset from that
                // midpoint. For a 90° span, a point at a chord end gets cos45°/cos45° = 1; at the
                // midpoint it gets cos45°/cos0° ≈ 0.707.
                double scale = TsMath.cos(span / 2) / TsMath.cos(TsMath.abs(toAngle - startAngle - span / 2));
                // Outer points are appended and inner points prepended. The final list therefore
                // runs along the inner edge from end to start, then along the outer edge from
                // start to end, forming one ring.
                ArrayExtension.push<double>(polyline._xs, TsMath.cos(startAngle) * scale * outerRadius + centerX);
                ArrayExtension.push<double>(polyline._ys, TsMath.sin(startAngle) * scale * outerRadius + centerY);
                ArrayExtension.unshift<double>(polyline._xs, TsMath.cos(startAngle) * scale * innerRadius + centerX);
                ArrayExtension.unshift<double>(polyline._ys, TsMath.sin(startAngle) * scale * innerRadius + centerY);
            }
            for (int i = 0; i < angles.Count; i++)
            {
                double angle = ArrayExtension.get<double>(angles, i);
                ArrayExtension.push<double>(polyline._xs, TsMath.cos(angle) * outerRadius + centerX);
                ArrayExtension.push<double>(polyline._ys, TsMath.sin(angle) * outerRadius + centerY);
                ArrayExtension.unshift<double>(polyline._xs, TsMath.cos(angle) * innerRadius + centerX);
                ArrayExtension.unshift<double>(polyline._ys, TsMath.sin(angle) * innerRadius + centerY);
            }
            // Mirrors the start cap, using the chord from the last interior tick to the first tick
            // at or past endAngle. When every tick lies before endAngle, lastIndex and endIndex
            // are both the final tick, so the scale maximum replaces it to keep the span nonzero.
            if (endAngle <= axisEndAngle)
            {
                double endTick = ArrayExtension.get<double>(ticks, endIndex);
                if (lastIndex == ticks.Count - 1)
                    endTick = valueAxis._scaleModel._maximum.Value;
                double toAngle = valueAxis._scaleModel._value(endTick).Value;
                double fromAngle = valueAxis._scaleModel._value(ArrayExtension.get<double>(ticks, lastIndex)).Value;
                double span = toAngle - fromAngle;
                double scale = TsMath.cos(span / 2) / TsMath.cos(TsMath.abs(toAngle - endAngle - span / 2));
                ArrayExtension.push<double>(polyline._xs, TsMath.cos(endAngle) * scale * outerRadius + centerX);
                ArrayExtension.push<double>(polyline._ys, TsMath.sin(endAngle) * scale * outerRadius + centerY);
                ArrayExtension.unshift<double>(polyline._xs, TsMath.cos(endAngle) * scale * innerRadius + centerX);
                ArrayExtension.unshift<double>(polyline._ys, TsMath.sin(endAngle) * scale * innerRadius + centerY);
            }
            return polyline;
        }
        /// <summary>
        /// Draws the polygon from the vertices stored by the last layout, inside a saved transform.
        /// Each style value replaces the render's current setting only when it is non-null.
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();
            {
                double? opacity;
                IColor fill;
                IColor stroke;
                double? strokeWidth;
                string strokeDash;
                opacity = _getOpacity();
                fill = _getFillColor();
                stroke = _getStrokeColor();
                strokeWidth = _getStrokeWidth();
                strokeDash = _getStrokeDash();
                if (opacity == null)
                {
                }
                else
                {
                    render.fillOpacity = opacity;
                }
                if (fill == null)
                {
                }
                else
                {
                    render.fill = fill;
                }
                if (stroke == null)
                {
                }
                else
                {
                    render.stroke = stroke;
                }
                if (strokeWidth == null)
                {
                }
                else
                {
                    render.strokeWidth = strokeWidth;
                }
                if (strokeDash == null)
                {
                }
                else
                {
                    render.strokeDasharray = strokeDash;
                }
                render.drawPolygon(___xs, ___ys, null, null);
            }
            render.restoreTransform();
        }
    }
}
