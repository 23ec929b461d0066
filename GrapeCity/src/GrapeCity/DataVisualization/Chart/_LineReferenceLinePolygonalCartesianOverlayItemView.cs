/*
 * Draws a straight reference line on a polar chart with polygonal gridlines, as a spoke at the
 * angle the item's value maps to. The spoke runs from the outer polygon edge to the inner polygon
 * edge. CreatePolyline finds the two ticks that bracket the angle and scales the outer and inner
 * radii so that both ends land on the straight polygon side between those ticks. ToPoint zips the
 * xValues and yValues fields into points.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _LineReferenceLinePolygonalCartesianOverlayItemView : _BaseReferenceLineCartesianOverlayItemView
	{
		public _LineReferenceLinePolygonalCartesianOverlayItemView(IReferenceLineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice) : base(overlayView, overlayGroupView, slice)
		{
		}
		protected override void _layoutContent(IRender render, IRenderContext context)
		{
			xValues = new List<double>();
			yValues = new List<double>();
			var overlayGroupView = this._overlayGroupView._getCartesianGroupView();
			var verticalAxisView = overlayGroupView._verticalAxisView();
			var value = this._value();
			var verticalAxisModelResolveResponse = verticalAxisView._scaleModel._value(value);
			// A null mapping leaves both lists empty, which gives a shape with no points.
			if (verticalAxisModelResolveResponse != null)
			{
				var polyline = this.CreatePolyline((double)verticalAxisModelResolveResponse, (object)overlayGroupView._verticalAxisView() as IRadialAxisView, verticalAxisView._scaleModel._getReversed());
				xValues = polyline.InterpolatedXs;
				yValues = polyline.InterpolatedYs;
			}

			var points = xValues.map(new System.Func<double, int, IPoint>(this.ToPoint));
			___shape = new _PolylineShape(points, this.getStrokeWidth());
		}
		private IPolyline CreatePolyline(double angle , IRadialAxisView axisView, bool reversed)
		{
			var startAngle = axisView._startAngle();
			var endAngle = startAngle + axisView._sweep;
			if (angle < startAngle || angle > endAngle)
			{
				return new _Polyline(new List<double>(), new List<double>());
			}

			// The ticks are copied before reversing so that the scale model's own list is left
			// unchanged. Reversing keeps the search in ascending angle order.
			var ticks = axisView._scaleModel._ticks().slice();
			double lowerIndex = 0;
			double upperIndex = ticks.Count - 1;
			if (reversed)
			{
				ticks.reverse();
			}
			var index = 0;
			// After the loop, lowerIndex is the last tick at or below the angle and upperIndex is
			// the first tick above it. If no tick lies above, both end up on the last tick.
			while (index < ticks.Count)
			{
				var tick = ticks.get(index);
				var tickAngle = axisView._scaleModel._value(tick);
				if ((double)tickAngle > angle)
				{
					upperIndex = index;
					break;
				}
				lowerIndex = index;
				index++;
			}

			var xs = new List<double>();
			var ys = new List<double>();
			var outerRadius = axisView._radius;
			var innerRadius = axisView._innerRadius * outerRadius;
			var lowerAngle = (double)axisView._scaleModel._value(ticks.get(lowerIndex));
			var upperAngle = (double)axisView._scaleModel._value(ticks.get(upperIndex));
			var span = upperAngle - lowerAngle;
			// The polygon side between the two ticks lies at distance cos(span/2)·R from the
			// center at its midpoint, so along the angle the distance is cos(span/2)/cos(mid −
			// angle)·R. With span π/2, the factor is 1 at a tick and about 0.707 midway.
			var factor = Math.cos(span / 2) / Math.cos(Math.abs(upperAngle - angle - span / 2));
			// The outer point is added first and the inner point second, which gives the spoke's
			// two ends.
			xs.push(Math.cos(angle) * factor * outerRadius + axisView._cx);
			ys.push(Math.sin(angle) * factor * outerRadius + axisView._cy);
			xs.push(Math.cos(angle) * factor * innerRadius + axisView._cx);
			ys.push(Math.sin(angle) * factor * innerRadius + axisView._cy);

			return new _Polyline(xs, ys);
		}
		private IPoint ToPoint(double x , int index)
		{
			return new Point(x, yValues.get(index));
		}
	}
}
