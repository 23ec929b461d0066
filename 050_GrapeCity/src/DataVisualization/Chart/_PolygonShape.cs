/*
 * Models a polygon as a list of vertices for chart hit-testing. Point containment uses an even-odd
 * ray crossing count, and overlap with another polygon uses projections onto each edge normal. It
 * also answers interface queries by name, compares polygons by their vertex lists, and clones by
 * cloning each vertex.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;


namespace GrapeCity.DataVisualization.Chart
{
	public class _PolygonShape : _BaseShape, IPolygonShape
	{
		readonly List<IPoint> _points;
		public List<IPoint> points { get => _points; }
		/// <summary>
		/// Keeps the caller's list itself, so later edits to that list change this shape.
		/// </summary>
		public _PolygonShape(List<IPoint> points)
		{
			this._points = points;
		}

		public override bool _contains(IPoint point)
		{
			double minX = double.NaN, maxX = double.NaN, minY = double.NaN, maxY = double.NaN;
			foreach (var p in points)
			{
				minX = p.x < minX ? p.x : minX;
				maxX = p.x > maxX ? p.x : maxX;
				minY = p.y < minY ? p.y : minY;
				maxY = p.y > maxY ? p.y : maxY;
			}

			if (point.x < minX || point.x > maxX || point.y < minY || point.y > maxY)
			{
				return false;
			}

			bool c = false;
			// j trails i by one, so each pass checks the edge from vertex j to vertex i, starting
			// with the closing edge from the last vertex to the first.
			for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
			{
				// Toggles c for each edge that a ray from the point toward +x crosses. The y test
				// runs first, so the division runs only when the edge's ends differ in y. For
				// example, square (0,0),(2,0),(2,2),(0,2) with point (1,1) crosses only the x=2
				// edge, so c ends true.
				if (((ArrayExtension.get(points, i).y > point.y) != (ArrayExtension.get(points, j).y > point.y)) && (point.x < (ArrayExtension.get(points, j).x - ArrayExtension.get(points, i).x) * (point.y - ArrayExtension.get(points, i).y) / (ArrayExtension.get(points, j).y - ArrayExtension.get(points, i).y) + ArrayExtension.get(points, i).x))
				{
					c = !c;
				}
			}
			return c;
		}

		public override bool _intersectsWith(IShape other)
		{
			if (other is _PolygonShape) {
				var otherPolygon = other as _PolygonShape;
				List<IPoint> points0 = points;
				List<IPoint> points1 = otherPolygon.points;
				foreach (var s in new List<_PolygonShape>{this, otherPolygon}) {
					for (var i = 0; i < s.points.Count; i++) {
						var p0 = ArrayExtension.get(s.points, i);
						var p1 = ArrayExtension.get(s.points, (i + 1) % s.points.Count);
						// (a, b) is a normal to edge p0→p1 and serves as the projection axis.
						var a = p1.y - p0.y;
						var b = p0.x - p1.x;

						double? min0 = null, max0 = null, min1 = null, max1 = null;
						foreach (var p in points0) {
							var p2 = a * p.x + b * p.y;
							if ((min0 == null) || (p2 < min0.Value)) {
								min0 = p2;
							}

							if ((max0 == null) || (p2 > max0.Value)) {
								max0 = p2;
							}
						}

						foreach (var p in points1) {
							var p2 = a * p.x + b * p.y;

							if ((min1 == null) || (p2 < min1.Value)) {
								min1 = p2;
							}

							if ((max1 == null) || (p2 > max1.Value)) {
								max1 = p2;
							}
						}

						// A gap between the two projected ranges on any axis means the polygons do
						// not overlap. Empty point lists leave the bounds null, which are read as
						// 0.
						if ((max0 ?? 0) < (min1 ?? 0)) {
							return false;
						}

						if ((max1 ?? 0) < (min0 ?? 0)) {
							return false;
						}
					}
				}

				return true;
			}

			// Only polygons are tested; any other shape counts as not intersecting.
			return false;
		}

		public override string type { get => "Polygon"; }

		public override IQueryInterface queryInterface(string name)
		{
			if (name == "IPolygonShape")
			{
				return this;
			}
			return base.queryInterface(name);
		}

		public override bool equalsWith(IShape other)
		{
			if (other == null)
			{
				return false;
			}
			if(this == other)
			{
				return true;
			}
			if (other is _PolygonShape)
			{
				var otherPolygon = other as _PolygonShape;
				return _PointEqualityComparer._pointArrayEqualityComparer._equalsWith(otherPolygon.points, points);
			}
			return false;
		}

		public override IShape clone()
		{
			return new _PolygonShape(ArrayExtension.map(points, (a) =>
			{
				return a.clone();
			}));
		}
	}
}
