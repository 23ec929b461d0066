/*
 * Draws a circular reference line on a polar chart as a smooth arc. Layout turns the item's value
 * into a radius through the horizontal axis scale. It takes the start angle from the vertical axis
 * minimum and the sweep from the distance between the minimum and maximum angles.
 * _createPolylineShape then samples the arc into points around the group's center.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CircleReferenceLineRadialCartesianOverlayItemView : _BaseReferenceLineCartesianOverlayItemView, ICircleReferenceLineCartesianOverlayItemView
	{
		/// <summary>
		/// The radius is kept for _getRadius. The angles are in radians and are recomputed on each
		/// layout.
		/// </summary>
		private double radius,
						startAngle,
						sweepAngle;
		public _CircleReferenceLineRadialCartesianOverlayItemView(IReferenceLineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice) : base(overlayView, overlayGroupView, slice)
		{
		}
		protected override void _layoutContent(IRender render, IRenderContext context)
		{
			var overlayGroupView = this._overlayGroupView._getCartesianGroupView();
			var horizontalAxisView = overlayGroupView._horizontalAxisView();
			var verticalAxisView = overlayGroupView._verticalAxisView();
			var value = this._value();
			var radiusValue = horizontalAxisView._scaleModel._value(value);
			this.radius = (double)radiusValue;
			var d_scaleModel_value = verticalAxisView._scaleModel._value(verticalAxisView._scaleModel._minimum);
			this.startAngle = (double)d_scaleModel_value;
			var e_scaleModel_value = verticalAxisView._scaleModel._value(verticalAxisView._scaleModel._maximum);
			this.sweepAngle = (double)e_scaleModel_value - this.startAngle;
            // A zero sweep leaves no arc to draw, so no shape is assigned.
            if (this.sweepAngle != 0)
            {
                ___shape = this._createPolylineShape(overlayGroupView._cx(), overlayGroupView._cy(), this.radius, this.startAngle, this.sweepAngle, this.getStrokeWidth());
            } else
            {
                return;
            }
		}
		public IPolylineShape _createPolylineShape(double cx, double cy, double radius , double startAngle, double sweepAngle, double? strokeWidth, double density = 600)
		{
			double  t ;
			var r = new System.Collections.Generic.List<IPoint>();
			// The step is sweep/density, so the default of 600 gives about 600 samples. A negative
			// sweep makes the condition fail at once, which leaves only the closing end point.
			for (t = startAngle; t - startAngle < sweepAngle; t += sweepAngle / density)
			{
				r.push(new Point(cx + Math.cos(t) * radius, cy + Math.sin(t) * radius));
			}
			// The exact end point is appended because the stepping loop stops before reaching
			// startAngle + sweepAngle.
			r.push(new Point(cx + Math.cos(startAngle + sweepAngle) * radius, cy + Math.sin(startAngle + sweepAngle) * radius));
			return new _PolylineShape(r, strokeWidth);
		}
		public double _getRadius()
		{
			return this.radius;
		}
	}
}
