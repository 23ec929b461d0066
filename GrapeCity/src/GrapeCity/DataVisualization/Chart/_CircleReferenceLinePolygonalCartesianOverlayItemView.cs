/*
 * Draws a circular reference line on a polar chart whose gridlines are polygons, so the "circle"
 * is a polygon with one vertex per angular tick. Layout turns the item's value into a radius
 * through the horizontal axis scale and passes it to CreatePolyline. CreatePolyline places one
 * vertex at that radius for each tick on the radial axis, at the angle the tick maps to. The
 * vertex lists are then zipped into points for a _PolylineShape.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CircleReferenceLinePolygonalCartesianOverlayItemView : _BaseReferenceLineCartesianOverlayItemView, ICircleReferenceLineCartesianOverlayItemView
	{
		/// <summary>
		/// Pixel radius from the latest layout, returned by _getRadius; it stays 0 until
		/// _layoutContent has run.
		/// </summary>
		private double radius;
		public _CircleReferenceLinePolygonalCartesianOverlayItemView(IReferenceLineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice) : base(overlayView, overlayGroupView, slice)
		{
		}

		public double _getRadius()
		{
			return this.radius;
		}
		protected override void _layoutContent(IRender render, IRenderContext context)
		{
			var polylinePoints = new PolylinePoints();
			var overlayGroupView = this._overlayGroupView._getCartesianGroupView();
			var horizontalAxisView = overlayGroupView._horizontalAxisView();
			var verticalAxisView = overlayGroupView._verticalAxisView();
			var value = this._value();
			var radiusValue = horizontalAxisView._scaleModel._value(value);
			this.radius = (double)radiusValue;
			// The vertical axis is cast to a radial axis because its center, radius and angular
			// ticks define the polygon the line follows.
			polylinePoints.Polyline = this.CreatePolyline((object)verticalAxisView as IRadialAxisView, this.radius);
			// If either coordinate list is null, no shape is assigned and the method returns.
			if (polylinePoints.Polyline.InterpolatedXs != null && polylinePoints.Polyline.InterpolatedYs != null)
			{
				// ToPoint reads InterpolatedYs at the same index, so Polyline must be set before
				// this map runs.
				var points = polylinePoints.Polyline.InterpolatedXs.map(new System.Func<double, int, IPoint>(polylinePoints.ToPoint));
				___shape = new _PolylineShape(points, this.getStrokeWidth());
			} else
			{
				return;
			}
		}
		private IPolyline CreatePolyline(IRadialAxisView axisView, double radius)
		{
			// A radius below zero or beyond the axis radius would fall outside the plot, so empty
			// coordinate lists are returned instead.
			if (radius < 0 || radius > axisView._radius) return new _Polyline(new List<double>(), new List<double>());

			var ticks = axisView._scaleModel._ticks();
			var xs = new List<double>();
			var ys = new List<double>();
			var i = 0;
			while (i < ticks.Count)
			{
				// Each tick value maps to an angle in radians. For example, angle 0, radius 50 and
				// center (100, 80) give the vertex (150, 80).
				double tick = ticks.get(i);
				var i_scaleModel_value = axisView._scaleModel._value(tick);
				double value = (double)i_scaleModel_value;
				xs.push(Math.cos(value) * radius + axisView._cx);
				ys.push(Math.sin(value) * radius + axisView._cy);
				i++;
			}

			return new _Polyline(xs, ys);
		}

		/// <summary>
		/// Holds the polyline so that ToPoint can be passed as a map callback that reaches the
		/// matching y list.
		/// </summary>
		private sealed class PolylinePoints
		{
			public IPolyline Polyline;
			public PolylinePoints()
			{
			}

			internal IPoint ToPoint(double x, int index)
			{
				return new Point(x, this.Polyline.InterpolatedYs.get(index));
			}
		}
	}
}
