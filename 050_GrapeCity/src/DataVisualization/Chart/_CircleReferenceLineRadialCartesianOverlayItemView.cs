/*
 * Draws a circular reference line as a smooth arc. The reference value goes through the horizontal
 * axis scale to get a radius. The vertical axis minimum and maximum, mapped through its own scale,
 * give the start angle and the sweep. _createPolylineShape then samples the arc in small angular
 * steps around the group centre. The _innerRadius and _outerRadius fields hold that start angle
 * and sweep, since they are passed to the startAngle and sweepAngle parameters.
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
    public class _CircleReferenceLineRadialCartesianOverlayItemView : _BaseReferenceLineCartesianOverlayItemView, ICircleReferenceLineCartesianOverlayItemView
    {
        public _CircleReferenceLineRadialCartesianOverlayItemView(IReferenceLineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice) : base(overlayView, overlayGroupView, slice)
        {
        }

        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            var cartesianGroupView = this._overlayGroupView._getCartesianGroupView();

            var horizontalAxisView = cartesianGroupView._horizontalAxisView();
            var verticalAxisView = cartesianGroupView._verticalAxisView();
            var value = this._value();
            this._radius = horizontalAxisView._scaleModel._value(value).Value;
            this._innerRadius = verticalAxisView._scaleModel._value(verticalAxisView._scaleModel._minimum).Value;
            this._outerRadius = verticalAxisView._scaleModel._value(verticalAxisView._scaleModel._maximum).Value - this._innerRadius;
            // A zero sweep leaves no arc, so the shape is not rebuilt.
            if (this._outerRadius == 0) return;
            this.___shape = _createPolylineShape(cartesianGroupView._cx(), cartesianGroupView._cy(), this._radius, this._innerRadius, this._outerRadius, getStrokeWidth());
        }
        /// <summary>
        /// Steps the angle by sweepAngle / density from startAngle and pushes one point per step
        /// until the sweep is covered. For example, with a sweep of π and density 600 the step is
        /// π/600, giving about 601 points.
        /// </summary>
        public IPolylineShape _createPolylineShape(double cx, double cy, double radius, double startAngle, double sweepAngle, double? strokeWidth, double density = 600)
        {
            var points = new List<IPoint>();
            var angle = startAngle;
            var step = sweepAngle / density;
            while (true)
            {
                // Clamps the final angle to exactly startAngle + sweepAngle, so rounding in the
                // summed steps never carries the arc past its end.
                if (angle - startAngle >= sweepAngle)
                {
                    angle = startAngle + sweepAngle;
                }
                points.push(new Point(cx + Math.cos(angle) * radius, cy + Math.sin(angle) * radius));
                if (angle - startAngle >= sweepAngle) break;
                angle += step;
            }
            return new _PolylineShape(points, strokeWidth);
        }
        private double _radius, _innerRadius, _outerRadius;

        public double _getRadius()
        {
            return this._radius;
        }
    }
}
