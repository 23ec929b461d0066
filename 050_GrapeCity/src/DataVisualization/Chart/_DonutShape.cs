/*
 * Models a ring slice by its center, outer and inner radius, start angle and sweep, and answers
 * hit tests for it. A point is inside when its distance from the center lies between the two radii
 * and its angle falls in the sweep range, which _isScopeSweep checks with wrap-around past a full
 * turn. Intersection with a polygon or rectangle walks that shape's edges, checking vertices, both
 * arcs and both straight radial edges, then falls back to an angle-sum test around the center.
 * Only _rotate changes the shape after construction, moving the center and start angle together.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _DonutShape:_BaseShape, IDonutShape
	{
		IPoint _center;
		public IPoint center
		{
			get{
				return _center;}}
		readonly double _radius;
		/// <summary>
		/// Adds angle to the start angle and moves the center through a rotation matrix about
		/// point; radius, inner radius and sweep stay unchanged.
		/// </summary>
		public void _rotate(double angle, IPoint point = null){
			this._startAngle += angle;
			var matrix = new Matrix(null);
			matrix.rotate(angle, point);
			_center = _MatrixUtility._transformPoint(matrix, _center, null);
		}
		public double radius
		{
			get{
				return _radius;}}
		readonly double _innerRadius;
		public double innerRadius
		{
			get{
				return _innerRadius;}}
		double _startAngle;
		public double startAngle
		{
			get{
				return _startAngle;}}
		readonly double _sweepAngle;
		public double sweepAngle
		{
			get{
				return _sweepAngle;}}
		public _DonutShape(IPoint center, double radius, double innerRadius, double startAngle, double sweepAngle){
			_center = center;
			this._radius = radius;
			this._innerRadius = innerRadius;
			this._startAngle = startAngle;
			this._sweepAngle = sweepAngle;
		}
		public override bool _contains(IPoint point){
			return this._isPointOnMe(point);
		}
		/// <summary>
		/// Only polygon and rectangle shapes supply edge points; any other shape, or one with no
		/// points, yields false.
		/// </summary>
		public override bool _intersectsWith(IShape shape){
			var points = new List<IPoint>();
			bool isconcav = false;
			if (shape is _PolygonShape){
				points = (shape as _PolygonShape).points;
			}
			if (shape is _RectangleShape){
				points = (shape as _RectangleShape).points;
			}
			if (points.Count > 0){
				// p1 and p2 are the outer ends, and i1 and i2 the inner ends, of the two straight
				// radial edges at the start and end angles.
				var p1 = new Point(this.center.x + GrapeCity.DataVisualization.TypeScript.Math.cos(this.startAngle) * this.radius, this.center.y + GrapeCity.DataVisualization.TypeScript.Math.sin(this.startAngle) * this.radius);
				var p2 = new Point(this.center.x + GrapeCity.DataVisualization.TypeScript.Math.cos((this.startAngle + this.sweepAngle)) * this.radius, this.center.y + GrapeCity.DataVisualization.TypeScript.Math.sin((this.startAngle + this.sweepAngle)) * this.radius);
				var i1 = new Point(this.center.x + GrapeCity.DataVisualization.TypeScript.Math.cos(this.startAngle) * this.innerRadius, this.center.y + GrapeCity.DataVisualization.TypeScript.Math.sin(this.startAngle) * this.innerRadius);
				var i2 = new Point(this.center.x + GrapeCity.DataVisualization.TypeScript.Math.cos((this.startAngle + this.sweepAngle)) * this.innerRadius, this.center.y + GrapeCity.DataVisualization.TypeScript.Math.sin((this.startAngle + this.sweepAngle)) * this.innerRadius);
				// The angle-sum fallback can only end true for shapes with at least three points.
				isconcav = points.Count > 2;
				var sweepangle = 0.0;
				for (var i = 0; i < points.Count; i++){
					var from = points.get(i);
					var to = points.get((i + 1) % points.Count);
					if (this._isPointOnMe(from)){
						return true;
					}
					if (this._isPointOnMe(to)){
						return true;
					}
					if (this._isPointOnArc(this.radius, from, to)){
						return true;
					}
					if (this._isPointOnArc(this.innerRadius, from, to)){
						return true;
					}
					if (_ShapeUtil.segmentsIntersect(p1, i1, to, from)){
						return true;
					}
					if (_ShapeUtil.segmentsIntersect(p2, i2, to, from)){
						return true;
					}
					// Once an edge crosses a line from the center to p1 or p2, the flag turns
					// false and stays false, because it is only re-evaluated while it is true.
					if (isconcav){
						isconcav = !_ShapeUtil.segmentsIntersect(this.center, p1, from, to) && !_ShapeUtil.segmentsIntersect(this.center, p2, from, to);
						if (isconcav){
							var vf = Vector2d.pointSub(this.center, from);
							var vt = Vector2d.pointSub(this.center, to);
							// Adds the unsigned angle the edge subtends at the center; for a
							// square around the center each edge adds π/2, so four edges reach 2π.
							sweepangle += GrapeCity.DataVisualization.TypeScript.Math.acos(vf.dot(vt) / (vf.moudule() * vt.moudule()));
						}
					}
				}
				// A sum that falls short of a full turn by more than 1e-8 means the edges do not
				// wrap around the center, so no intersection is reported.
				if (_Utility._PI2 - sweepangle > 1e-8){
					isconcav = false;
				}
			} else {
				return false;
			}
			return isconcav;
		}
		/// <summary>
		/// Distances exactly equal to either radius count as inside.
		/// </summary>
		bool _isPointOnMe(IPoint a){
			double dis;
			double sweep = 0.0;
			dis = _ShapeUtil.DisPointToPoint(this.center, a);
			if (dis > this.radius){
				return false;
			} else if (dis < this.innerRadius){
				return false;
			} else {
				sweep = _ShapeUtil.sweep(this.center, a);
				if (this._isScopeSweep(this.startAngle, this.sweepAngle, sweep)){
					return true;
				} else {
					return false;
				}
			}
		}
		/// <summary>
		/// Tests whether segment a1-a2 meets the circle of radius r inside the slice's angular
		/// range by projecting the center onto the line. For example, center (0,0), r 5, a1 (-10,3)
		/// and a2 (10,3) give foot (0,3), distance 3, half-chord 4, and candidates (4,3) and
		/// (-4,3).
		/// </summary>
		bool _isPointOnArc(double r, IPoint a1, IPoint a2){
			double startangle = this.startAngle, sweepangle = this.sweepAngle;
			var center = this.center;
			var vc = new Vector2d(center.x - a1.x, center.y - a1.y);
			var unit = new Vector2d(a2.x - a1.x, a2.y - a1.y).normal();
			var modulevector = unit.scalar(vc.dot(unit));
			var footpoint = new Point(modulevector.x + a1.x, modulevector.y + a1.y);
			var dis = _ShapeUtil.DisPointToPoint(footpoint, center);
			if(dis > r){
				return false;
			}
			if(dis <= r){
				var vd = GrapeCity.DataVisualization.TypeScript.Math.sqrt(r * r - dis * dis);
				IPoint startpoint = _ShapeUtil.endPoint(footpoint, unit, vd), endpoint = _ShapeUtil.endPoint(footpoint, unit, -vd);
				// A candidate counts only if its coordinates pass the Math.a and Math.b range test
				// against the segment's endpoint coordinates and its angle lies in the sweep.
				if((startpoint.x >= GrapeCity.DataVisualization.TypeScript.Math.a(a1.x, a2.x) && startpoint.x <= GrapeCity.DataVisualization.TypeScript.Math.b(a1.x, a2.x) && startpoint.y >= GrapeCity.DataVisualization.TypeScript.Math.a(a1.y, a2.y) && startpoint.y <= GrapeCity.DataVisualization.TypeScript.Math.b(a1.y, a2.y))){
					var si = _ShapeUtil.sweep(center, startpoint);
					if(this._isScopeSweep(startangle, sweepangle, si)){
						return true;
					}
				}
				if((endpoint.x >= GrapeCity.DataVisualization.TypeScript.Math.a(a1.x, a2.x) && endpoint.x <= GrapeCity.DataVisualization.TypeScript.Math.b(a1.x, a2.x) && endpoint.y >= GrapeCity.DataVisualization.TypeScript.Math.a(a1.y, a2.y) && endpoint.y <= GrapeCity.DataVisualization.TypeScript.Math.b(a1.y, a2.y))){
					var si = _ShapeUtil.sweep(center, endpoint);
					if(this._isScopeSweep(startangle, sweepangle, si)){
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// a is the start, b the sweep and c the tested angle. C# % keeps the dividend's sign, so
		/// negative angles stay negative. Wrap example: a 5.5 and b 1.5 give rightend 7.0, past 2π;
		/// c 0.5 passes because 0.5 &lt;= 7.0 - 2π ≈ 0.717.
		/// </summary>
		bool _isScopeSweep(double a, double b, double c){
			a = a % _Utility._PI2;
			c = c % _Utility._PI2;
			var rightend = a + b;
			// A sweep of a full turn or more covers every angle.
			if(b >= _Utility._PI2){
				return true;
			}
			if(rightend > _Utility._PI2){
				return c >= a || c <= (rightend - _Utility._PI2);
			} else {
				return c >= a && c <= rightend;
			}
		}
		public override string type
		{
			get{
				return "Donut";}}
		public override IQueryInterface queryInterface(string name){
			if (name == "IDonutShape"){
				return this;
			}
			return base.queryInterface(name);
		}
		public override bool equalsWith(IShape other){
			if (other == null){
				return false;
			}
			if (other == this){
				return true;
			}
			if (!(other is _DonutShape)){
				return false;
			} else {
				var doh = other as _DonutShape;
				// Radii and angles compare with exact double equality, with no tolerance.
				if (doh.center.equalsWith(this.center) && doh.radius == this.radius && doh.innerRadius == this.innerRadius && doh.startAngle == this.startAngle && doh.sweepAngle == sweepAngle){
					return true;
				}
				return false;
			}
		}
		public override IShape clone(){
			return new _DonutShape(this.center, this.radius, this.innerRadius, this.startAngle, this.sweepAngle);
		}
	}
}
