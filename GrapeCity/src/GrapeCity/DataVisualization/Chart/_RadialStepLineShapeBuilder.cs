/*
 * Turns a run of chart points into a stepped polyline drawn around a radial centre, placing each
 * step corner by polar radius and angle rather than by x and y. _buildStepLineShape picks a corner
 * rule from the line aspect and the axis swap. It then builds one short line per neighbouring pair
 * of points. Each of those lines goes to push, which grows one continuous point list for the whole
 * shape. The private helpers convert between Cartesian and polar coordinates.
 */
namespace GrapeCity.DataVisualization.Chart;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

	public class _RadialStepLineShapeBuilder
	{
		public static readonly _RadialStepLineShapeBuilder _defaultBuilder = new _RadialStepLineShapeBuilder();

		public IPolylineShape _buildStepLineShape(List<IPoint> points, LineAspect lineAspect, bool swapAxes, double radialCenterX, double radialCenterY)
		{
			var count = points.Count;

			var lines = new List<List<IPoint>>();

			var shapePoints = new List<IPoint>();

			// With fewer than two points no step can be formed, so the input itself is the only
			// line and its points are the whole shape.
			if (count < 2)
			{
				lines.push(points);
				shapePoints.push(points.toArray<IPoint>());
			}
			else if (swapAxes ? lineAspect == LineAspect.StepLeft : lineAspect == LineAspect.StepRight)
			{
				// The corner keeps point1's angle and takes point2's radius, so the path first
				// moves radially and then crosses to point2 at that same radius; swapping axes
				// exchanges which aspect picks this rule.
				for (var i = 0; i < count - 1;)
				{
					var linePoints = new List<IPoint>();

					var point1 = points.get(i);
					var point2 = points.get(i + 1);

					linePoints.push(point1);

					var radius2 = this.getRadius(point2.x, point2.y, radialCenterX, radialCenterY);
					var angle1 = this.getAngle(this.getAngle(point1.x, point1.y, radialCenterX, radialCenterY), Math.PI);
					linePoints.push(this.getPoint(radius2, angle1, radialCenterX, radialCenterY));
					linePoints.push(point2);

					lines.push(linePoints);

					this.push(shapePoints, linePoints, i);

					i++;
				};
			}
			else if (swapAxes ? lineAspect == LineAspect.StepRight : lineAspect == LineAspect.StepLeft)
			{
				// Mirror rule: the corner keeps point1's radius and takes point2's angle.
				for (var i = 0; i < count - 1;)
				{
					var linePoints = new List<IPoint>();

					var point1 = points.get(i);
					var point2 = points.get(i + 1);

					linePoints.push(point1);

					var radius1 = this.getRadius(point1.x, point1.y, radialCenterX, radialCenterY);
					var angle2 = this.getAngle(this.getAngle(point2.x, point2.y, radialCenterX, radialCenterY), Math.PI);
					linePoints.push(this.getPoint(radius1, angle2, radialCenterX, radialCenterY));
					linePoints.push(point2);

					lines.push(linePoints);

					this.push(shapePoints, linePoints, i);

					i++;
				};
			}
			else if (lineAspect == LineAspect.StepCenter && swapAxes)
			{
				// Two corners sit on the angular midpoint, one at each point's radius. For
				// example, a1 = 0.5 and a2 = 1.5 give aaa = 1.0 and corners (r1, 1.0) and (r2,
				// 1.0).
				for (var i = 0; i < count - 1;)
				{
					var linePoints = new List<IPoint>();

					var point1 = points.get(i);
					var point2 = points.get(i + 1);

					linePoints.push(point1);

					var r1 = this.getRadius(point1.x, point1.y, radialCenterX, radialCenterY);
					var a1 = this.getAngle(this.getAngle(point1.x, point1.y, radialCenterX, radialCenterY), Math.PI);
					var r2 = this.getRadius(point2.x, point2.y, radialCenterX, radialCenterY);
					var a2 = this.getAngle(this.getAngle(point2.x, point2.y, radialCenterX, radialCenterY), Math.PI);
					// Wrapping a2 - a1 into [0, 2π) means the midpoint is always measured toward
					// larger angles: a1 = 5.0 and a2 = 1.0 give -4.0, wrapped to about 2.28, so
					// aaa is about 6.14 rather than 3.0.
					var aaa = a1 + (this.getAngle(a2 - a1, Math.PI) / 2.0);
					linePoints.push(this.getPoint(r1, aaa, radialCenterX, radialCenterY));
					linePoints.push(this.getPoint(r2, aaa, radialCenterX, radialCenterY));
					linePoints.push(point2);

					lines.push(linePoints);

					this.push(shapePoints, linePoints, i);

					i++;
				};
			}
			else if (lineAspect == LineAspect.StepCenter)
			{
				for (var i = 0; i < count - 1;)
				{
					var linePoints = new List<IPoint>();

					var point1 = points.get(i);
					var point2 = points.get(i + 1);

					linePoints.push(point1);

					var r1 = this.getRadius(point1.x, point1.y, radialCenterX, radialCenterY);
					var a1 = this.getAngle(this.getAngle(point1.x, point1.y, radialCenterX, radialCenterY), Math.PI);
					var r2 = this.getRadius(point2.x, point2.y, radialCenterX, radialCenterY);
					var a2 = this.getAngle(this.getAngle(point2.x, point2.y, radialCenterX, radialCenterY), Math.PI);
					// Halfway radius: r1 = 10 and r2 = 20 give rrr = 15, with corners at (15, a1)
					// and (15, a2).
					var rrr = r1 + ((r2 - r1) / 2.0);
					linePoints.push(this.getPoint(rrr, a1, radialCenterX, radialCenterY));
					linePoints.push(this.getPoint(rrr, a2, radialCenterX, radialCenterY));
					linePoints.push(point2);

					lines.push(linePoints);

					this.push(shapePoints, linePoints, i);

					i++;
				};
			}

			// Any other aspect with two or more points leaves both lists empty.
			return new _StepLineShape(shapePoints, lines);
		}

		private double getRadius(double a, double b, double c, double d)
		{
			return Math.sqrt(Math.pow(a - c, 2) + Math.pow(b - d, 2));
		}

		private double getAngle(double a, double b, double c, double d)
		{
			var dx = a - c;
			var dy = b - d;

			// Calculate the angle from the X-axis to the point
			var angle = Math.atan(dy / dx);
			// atan alone only covers (-π/2, π/2). The left half gets +π and the lower right gets
			// +2π, giving [0, 2π), except dx == 0 with dy < 0, which stays -π/2 until the caller
			// wraps it.
			if (dx < 0)
			{
				angle += Math.PI;
			}
			else if (dx > 0 && dy < 0)
			{
				angle += Math.PI * 2.0;
			}
			return angle;
		}

		private double getAngle(double a, double b)
		{
			var twopi = 2 * Math.PI;
			// Wraps a into [b - π, b + π). Callers pass b = π to get [0, 2π), so -π/2 becomes
			// 3π/2.
			return a - twopi * Math.floor((a + Math.PI - b) / twopi);
		}

		private IPoint getPoint(double radius, double angle, double radialCenterX, double radialCenterY)
		{
			var x = radialCenterX + (radius * Math.cos(angle));
			var y = radialCenterY + (radius * Math.sin(angle));
			return new Point(x, y);
		}

		private void push(List<IPoint> shapePoints, List<IPoint> linePoints, int index)
		{
			// Later segments start at the previous segment's end point, so that point is dropped:
			// [p0, c0, p1] then [p1, c1, p2] give p0, c0, p1, c1, p2.
			if (index == 0)
			{
				shapePoints.push(linePoints.toArray<IPoint>());
				return;
			}
			shapePoints.push(linePoints.slice(1).toArray<IPoint>());
		}
	}
