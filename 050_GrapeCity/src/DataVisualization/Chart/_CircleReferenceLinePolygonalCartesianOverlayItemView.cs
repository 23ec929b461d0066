/*
 * Draws a circular reference line on a polar chart whose angular axis is drawn as a polygon. The
 * reference value goes through the horizontal axis scale to get a pixel radius, which is kept for
 * _getRadius. The vertical axis, used as a radial axis, gives one vertex per tick at that radius
 * around its centre. The vertices become a polyline shape.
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
    public class _CircleReferenceLinePolygonalCartesianOverlayItemView : _BaseReferenceLineCartesianOverlayItemView, ICircleReferenceLineCartesianOverlayItemView
    {
        public _CircleReferenceLinePolygonalCartesianOverlayItemView(IReferenceLineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice) : base(overlayView, overlayGroupView, slice)
        {
        }
        /// <summary>
        /// Returns the radius worked out by the last _layoutContent call, or 0 if layout has not
        /// run yet.
        /// </summary>
        public double _getRadius()
        {
            return this._radius;
        }
        private double _radius;
        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            var cartesianGroupView = this._overlayGroupView._getCartesianGroupView();
            var horizontalAxisView = cartesianGroupView._horizontalAxisView();
            var polarAxisView = cartesianGroupView._verticalAxisView();
            var value = this._value();
            this._radius = horizontalAxisView._scaleModel._value(value).Value;
            var polyLine = this._createCircularPolyline(polarAxisView as IRadialAxisView, this._radius);
            // _createCircularPolyline returns empty lists when the radius is out of range, which
            // gives a shape with no points. If the lists are null instead, the previous shape is
            // kept.
            if (polyLine._xs != null && polyLine._ys != null)
            {
                var points = polyLine._xs.map((a, i) => (IPoint)new Point(a, polyLine._ys[i]));
                this.___shape = new _PolylineShape(points, getStrokeWidth());
            }
        }

        private IPolyline _createCircularPolyline(IRadialAxisView r, double radius)
        {
            // Radii outside 0 to the axis radius give no vertices. For example, a radius of 120 on
            // an axis of radius 100 draws nothing.
            if (radius < 0) return new _Polyline(new List<double>(), new List<double>());
            if (radius > r._radius) return new _Polyline(new List<double>(), new List<double>());
            var ticksPlus = r._scaleModel._ticks();
            List<double> xs = new List<double>(), ys = new List<double>();
            var i = 0;
            while (i < ticksPlus.Count)
            {
                var angle = ticksPlus[i];
                // Each tick value is mapped through the radial scale to an angle in radians. For
                // example, an angle of 0 puts the vertex at (cx + radius, cy).
                var ra1 = r._scaleModel._value(angle);
                var angle1 = ra1.Value;
                xs.push(Math.cos(angle1) * radius + r._cx);
                ys.push(Math.sin(angle1) * radius + r._cy);
                i += 1;
            }
            return new _Polyline(xs, ys);
        }
    }
}
