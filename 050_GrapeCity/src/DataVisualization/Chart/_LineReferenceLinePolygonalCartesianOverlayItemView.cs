/*
 * Draws a straight reference line running outward from the centre of a polar chart whose angular
 * axis is drawn as a polygon. The reference value is mapped through the vertical axis scale to an
 * angle. The two ticks on either side of that angle are found, and both ends of the line are
 * scaled so that they sit on the polygon edge between those ticks rather than on a circle. The
 * outer and inner end points are stored in ___xs and ___ys, then paired into a polyline.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.HTMLPortal;
using static GrapeCity.DataVisualization.TypeScript.Globals;
using static GrapeCity.DataVisualization.Chart._Ext;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LineReferenceLinePolygonalCartesianOverlayItemView : _BaseReferenceLineCartesianOverlayItemView
    {
        public _LineReferenceLinePolygonalCartesianOverlayItemView(IReferenceLineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice) : base(overlayView, overlayGroupView, slice)
        {
        }
        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            ___xs = new List<double>();
            ___ys = new List<double>();
            var cartesianGroupView = this._overlayGroupView._getCartesianGroupView();
            var impBase = cartesianGroupView._verticalAxisView();
            var value = this._value();
            var polarValue = impBase._scaleModel._value(value);
            // If the scale gives no angle, ___xs and ___ys stay empty and the shape has no points.
            if (polarValue.HasValue)
            {
                var shape = this._createCircularPolylineShape(polarValue.Value, cartesianGroupView._verticalAxisView() as IRadialAxisView, impBase._scaleModel._getReversed());
                ___xs = shape._xs;
                ___ys = shape._ys;
            }
            var points = ___xs.map((a, i) => _getLinePoints(a, i));
            this.___shape = new _PolylineShape(points, getStrokeWidth());
        }
        private IPolyline _createCircularPolylineShape(double angle, IRadialAxisView pointsType, bool reverse)
        {
            var startAngle = pointsType._startAngle();
            var endAngle = startAngle + pointsType._sweep;
            // Angles outside the axis's start angle to start plus sweep give an empty polyline.
            if (angle < startAngle) return new _Polyline(new List<double>(), new List<double>());
            if (angle > endAngle) return new _Polyline(new List<double>(), new List<double>());

            var ticksPlus = pointsType._scaleModel._ticks().slice();
            var beginIndex = 0;
            var endIndex = ticksPlus.Count - 1;
            // For a reversed scale, the tick order is flipped so the loop below meets the mapped
            // angles in increasing order.
            if (reverse)
            {
                ticksPlus.reverse();
            }
            // Afterwards, beginIndex is the last tick whose angle is at most the target angle, and
            // endIndex is the first tick whose angle is past it. If no tick is past it, endIndex
            // stays on the last tick.
            var i = 0;
            while (i < ticksPlus.Count)
            {
                var tick = ticksPlus[i];
                var realValue = pointsType._scaleModel._value(tick);
                if (realValue.Value > angle)
                {
                    endIndex = i;
                    break;
                }
                beginIndex = i;
                i += 1;
            }

            List<double> xs1 = new List<double>(), ys1 = new List<double>();
            var radius = pointsType._radius;
            // _innerRadius is used as a fraction of the outer radius.
            var innerRadius = pointsType._innerRadius * radius;
            var bv = pointsType._scaleModel._value(ticksPlus[beginIndex]).Value;
            var ev = pointsType._scaleModel._value(ticksPlus[endIndex]).Value;

            var r = ev - bv;

            // R·cos(r/2) is the distance from the centre to the chord between the two ticks.
            // Dividing by the cosine of the angle's offset from the chord midpoint puts the point
            // on that chord. For ticks at 0 and π/2 and an angle of π/4, the ratio is cos(π/4)/1 ≈
            // 0.707. At angle 0 the ratio is 1, which lands on the vertex.
            var ratio = Math.cos(r / 2) / Math.cos(Math.abs(ev - angle - r / 2));
            xs1.push(Math.cos(angle) * ratio * radius + pointsType._cx);
            ys1.push(Math.sin(angle) * ratio * radius + pointsType._cy);
            // The inner end uses the same ratio, so it lies on the inner polygon at the same
            // angle.
            xs1.push(Math.cos(angle) * ratio * innerRadius + pointsType._cx);
            ys1.push(Math.sin(angle) * ratio * innerRadius + pointsType._cy);

            return new _Polyline(xs1, ys1);
        }
        /// <summary>
        /// Pairs an x value with the y value at the same index.
        /// </summary>
        private IPoint _getLinePoints(double a, int i)
        {
            return new Point(a, ___ys[i]);
        }
    }
}
