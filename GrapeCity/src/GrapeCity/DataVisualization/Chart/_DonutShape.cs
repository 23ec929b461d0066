/*
 * Models a donut sector: a ring between an inner and outer radius, cut to the arc that starts at a
 * start angle and runs through a sweep angle, with the angles in radians. _contains and
 * _intersectsWith answer hit tests through ContainsPoint, which checks the distance from the
 * center first and then the angle through IsAngleInSweep. IntersectsArc tests one polygon edge
 * against one circle of the ring. The center and start angle are the only fields that change after
 * construction, and only _rotate changes them.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _DonutShape :_BaseShape, IDonutShape
	{
		private IPoint _center;
		private readonly double _radius;
		private readonly double _innerRadius;
		private double _startAngle;
		private readonly double _sweepAngle;
		public IPoint center
		{
			get
			{
				return this._center;
			}
		}
		/// <summary>
		/// The same angle is added to the start angle and applied to the center through a rotation
		/// matrix, so the sector keeps its orientation relative to the rotated center.
		/// </summary>
		public void _rotate(double angle, IPoint point = null)
		{
			this._startAngle += angle;
			var matrix = new Matrix();
			matrix.rotate(angle, point);
			this._center = _MatrixUtility._transformPoint(matrix, this._center);
		}
		public double radius
		{
			get
			{
				return this._radius;
			}
		}
		public double innerRadius
		{
			get
			{
				return this._innerRadius;
			}
		}
		public double startAngle
		{
			get
			{
				return this._startAngle;
			}
		}
		public double sweepAngle
		{
			get
			{
				return this._sweepAngle;
			}
		}
		public _DonutShape(IPoint center, double radius, double innerRadius, double startAngle, double sweepAngle)
		{
			this._center = center;
			this._radius = radius;
			this._innerRadius = innerRadius;
			this._startAngle = startAngle;
			this._sweepAngle = sweepAngle;
		}
		public override bool _contains(IPoint point)
		{
			return this.ContainsPoint(point);
		}
		public override bool _intersectsWith(IShape shape)
		{
			// Only polygon and rectangle shapes are tested by their point lists; any other shape
			// kind never counts as intersecting.
			var points = new List<IPoint>();
			if (shape is _PolygonShape)
				points = ((_PolygonShape)shape).points;
			else if (shape is _RectangleShape)
				points = ((_RectangleShape)shape).points;
			else
				return false;

			if (points.Count == 0)
			{
				return false;
			}
			// These are the outer and inner ends of the two radial edges of the sector, used below
			// as segments to cross-test against each polygon edge.
			var startPoint = new Point(center.x + Math.cos(startAngle) * radius, center.y + Math.sin(startAngle) * radius);
			var endPoint = new Point(center.x + Math.cos(startAngle + sweepAngle) * radius, center.y + Math.sin(startAngle + sweepAngle) * radius);
			var innerStartPoint = new Point(center.x + Math.cos(startAngle) * innerRadius, center.y + Math.sin(startAngle) * innerRadius);
			var innerEndPoint = new Point(center.x + Math.cos(startAngle + sweepAngle) * innerRadius, center.y + Math.sin(startAngle + sweepAngle) * innerRadius);
			// k tracks whether the donut could lie wholly inside the polygon, which needs at least
			// three points to enclose anything.
			var k = points.Count > 2;
			var n = 0.0;
			for (var i = 0; i < points.Count; i++)
			{
				var current = points.get(i);
				var next = points.get((i + 1) % points.Count);
				// Any edge that has an endpoint inside the sector, or crosses the outer arc, the
				// inner arc or either radial edge, is a hit at once.
				if (this.ContainsPoint(current))
				{
					return true;
				}
				if (this.ContainsPoint(next))
				{
					return true;
				}
				if (this.IntersectsArc(radius, current, next))
				{
					return true;
				}
				if (this.IntersectsArc(innerRadius, current, next))
				{
					return true;
				}
				if (_ShapeUtil.segmentsIntersect(startPoint, innerStartPoint, next, current))
				{
					return true;
				}
				if (_ShapeUtil.segmentsIntersect(endPoint, innerEndPoint, next, current))
				{
					return true;
				}
				if (k)
				{
					// Once an edge crosses a line from the center to an outer end, k stays false
					// for all later edges. Otherwise the angle each edge subtends at the center is
					// added up.
					k = !_ShapeUtil.segmentsIntersect(center, startPoint, current, next) && !_ShapeUtil.segmentsIntersect(center, endPoint, current, next);
					if (k)
					{
						var ae = Vector2d.pointSub(center, current);
						var af = Vector2d.pointSub(center, next);
						n += Math.acos(ae.dot(af) / (ae.moudule() * af.moudule()));
					}
				}
			}
			// The summed angles reach 2π only when the center is enclosed; a square around the
			// center gives four edges of π/2 each, totalling 2π, so the whole donut lies inside.
			if (_Utility._PI2 - n > 0.00000001)
			{
				k = false;
			}
			return k;

		}
		/// <summary>
		/// A point on either circle counts as inside, because both radius bounds are inclusive.
		/// </summary>
		private bool ContainsPoint(IPoint point)
		{
			var l = _ShapeUtil.DisPointToPoint(this.center, point);
			if ((l > this.radius) || (l < this.innerRadius))
			{
				return false;
			}
			var g = _ShapeUtil.sweep(this.center, point);
			if (this.IsAngleInSweep(this.startAngle, this.sweepAngle, g))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// The center is projected onto the edge's line to get a foot point, and the half chord
		/// then follows by Pythagoras. For center (0,0), radius 5 and an edge from (-10,3) to
		/// (10,3), the foot is (0,3) and the half chord is 4, giving (4,3) and (-4,3). Each point
		/// counts only if it lies in the edge's bounding box and within the sweep.
		/// </summary>
		private bool IntersectsArc(double arcRadius, IPoint segmentStart, IPoint segmentEnd)
		{
			var start = this.startAngle;
			var sweep = this.sweepAngle;
			var origin = this.center;
			var toCenter = new Vector2d(origin.x - segmentStart.x, origin.y - segmentStart.y);
			var direction = new Vector2d(segmentEnd.x - segmentStart.x, segmentEnd.y - segmentStart.y).normal();
			var projection = direction.scalar(toCenter.dot(direction));
			var foot = new Point(projection.x + segmentStart.x, projection.y + segmentStart.y);
			var distance = _ShapeUtil.DisPointToPoint(foot, origin);
			if (distance > arcRadius)
			{
				return false;
			}
			var halfChord = Math.sqrt(arcRadius * arcRadius - distance * distance);
			var end = _ShapeUtil.endPoint(foot, direction, halfChord);
			var mid = _ShapeUtil.endPoint(foot, direction, -halfChord);
			var ae = _ShapeUtil.sweep(origin, end);
			var af = _ShapeUtil.sweep(origin, mid);
			if ((end.x >= Math.Min(segmentStart.x, segmentEnd.x)) && (end.x <= Math.Max(segmentStart.x, segmentEnd.x)) && (end.y >= Math.Min(segmentStart.y, segmentEnd.y)) && (end.y <= Math.Max(segmentStart.y, segmentEnd.y)))
			{
				if (this.IsAngleInSweep(start, sweep, ae))
				{
					return true;
				}
			}
			if ((mid.x >= Math.Min(segmentStart.x, segmentEnd.x)) && (mid.x <= Math.Max(segmentStart.x, segmentEnd.x)) && (mid.y >= Math.Min(segmentStart.y, segmentEnd.y)) && (mid.y <= Math.Max(segmentStart.y, segmentEnd.y)))
			{
				if (this.IsAngleInSweep(start, sweep, af))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// The start angle is brought into [0, 2π). A sweep past 2π wraps around, so start 5.5 with
		/// sweep 1.5 accepts angles from 5.5 upward or up to about 0.717.
		/// </summary>
		private bool IsAngleInSweep(double start, double sweep, double angle)
		{
			start %= _Utility._PI2;
			if (start < 0)
			{
				start += _Utility._PI2;
			}
			angle %= _Utility._PI2;
			var end = start + sweep;
			if (sweep >= _Utility._PI2)
			{
				return true;
			}
			if (end > _Utility._PI2)
			{
				return (angle >= start) || (angle <= (end - _Utility._PI2));
			}
			return (angle >= start) && (angle <= end);

		}
		public override string type
		{
			get
			{
				return "Donut";
			}
		}
		public override IQueryInterface queryInterface(string name)
		{
			if (name == "IDonutShape")
			{
				return this;
			}
			return base.queryInterface(name);
		}
		/// <summary>
		/// All numbers are compared exactly, so shapes that differ only by floating rounding after
		/// rotation are unequal.
		/// </summary>
		public override bool equalsWith(IShape other)
		{
			if (other == null)
			{
				return false;
			}
			if (this == other)
			{
				return true;
			}

			if (other is _DonutShape)
			{
				var donut = (_DonutShape)other;
				if (donut.center.equalsWith(this.center)
					&& donut.radius == this.radius
					&& donut.innerRadius == this.innerRadius
					&& donut.startAngle == this.startAngle
					&& donut.sweepAngle == this.sweepAngle)
				{
					return true;
				}
			}

			return false;
		}
		public override IShape clone()
		{
			return new _DonutShape(this.center, this.radius, this.innerRadius, this.startAngle, this.sweepAngle);
		}
	}
}
