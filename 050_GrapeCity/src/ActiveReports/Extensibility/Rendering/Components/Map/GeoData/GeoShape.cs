/*
 * Holds geometry shapes for maps: points, line strings, rings, and collections of lines, points
 * and polygons. Each shape copies its input into a list when it is built, then computes flags,
 * point counts, bounds and centers lazily, storing each result in a nullable field on first
 * access. A multi-polygon takes its center from its largest polygon, and a ring computes its
 * center as the polygon centroid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	[System.Diagnostics.DebuggerDisplay("{X}, {Y}")]
	public sealed class GeoPoint : GeoShape
	{
		/// <summary>
		/// Leaves Z and M null, so the point is neither 3D nor measured.
		/// </summary>
		public GeoPoint(double x, double y) : this(x, y, null, null) { }

		public GeoPoint(double x, double y, double? z, double? m)
			: base(GeometryType.Point)
		{
			X = x;
			Y = y;
			Z = z;
			M = m;
		}

		public double X { get; private set; }
		public double Y { get; private set; }
		public double? Z { get; private set; }
		public double? M { get; private set; }

		public override bool IsEmpty { get { return false; } }

		public override bool Is3D { get { return Z != null; } }

		public override bool IsMeasured { get { return M != null; } }

		public override int PointsCount { get { return 1; } }

		public override RectangleF Bounds
		{
			// A point has a zero-size rectangle at its own position.
			get { return new RectangleF((float)X, (float)Y, 0, 0); }
		}
	}

	/// <summary>
	/// The shapes list is copied once in the constructor and never changed by this code, so the
	/// values cached in the nullable fields stay valid.
	/// </summary>
	public class GeoGeometryCollection : GeoShape
	{
		private readonly IList<GeoShape> _shapes;
		private bool? _isEmpty;
		private bool? _is3D;
		private bool? _isMeasured;
		private int? _pointsCount;
		
		[CLSCompliant(false)]
		protected GeoGeometryCollection(GeometryType type, IEnumerable<GeoShape> shapes)
			:base(type)
		{
			if (shapes == null)
				throw new ArgumentNullException("shapes");
			_shapes = shapes.ToList();
		}

		public GeoGeometryCollection(IEnumerable<GeoShape> shapes)
			:this(GeometryType.GeometryCollection, shapes)
		{ }

		public IEnumerable<GeoShape> Shapes { get { return _shapes; } }
		
		public override bool IsEmpty { get {
			// True when there are no shapes, or when every child shape is empty.
			return (_isEmpty ?? (_isEmpty = _shapes.Count == 0 || Shapes.All(x => x.IsEmpty))).Value;
		} }

		public override bool Is3D { get {
			return (_is3D ?? (_is3D = Shapes.Any(p => p.Is3D))).Value;
		} }

		public override bool IsMeasured { get {
			return (_isMeasured ?? (_isMeasured = Shapes.Any(p => p.IsMeasured))).Value;
		} }

		public override int PointsCount { get {
			return (_pointsCount ?? (_pointsCount = Shapes.Sum(s => s.PointsCount))).Value;
		} }
	}

	public abstract class GeoCurve : GeoShape
	{
		[CLSCompliant(false)]
		protected GeoCurve(GeometryType type):base(type)
		{ }
	}

	public class GeoLineString : GeoCurve
	{
		/// <summary>
		/// The points are copied in the constructor and never altered by this code afterwards, so
		/// each cached value is computed once.
		/// </summary>
		private readonly List<GeoPoint> _points;
		private bool? _is3D;
		private bool? _isMeasured;
		private int? _pointsCount;
		private RectangleF? _bounds;

		public GeoLineString(IEnumerable<GeoPoint> points) : base(GeometryType.LineString)
		{
			if (points == null)
				throw new ArgumentNullException("points");
			_points = points.ToList();
		}

		public IEnumerable<GeoPoint> Points { get { return _points; } }

		public override bool IsEmpty { get {
			return _points.Count == 0;
		} }

		public override bool Is3D { get {
			return (_is3D ?? (_is3D = Points.Any(p => p.Is3D))).Value;
		} }

		public override bool IsMeasured { get {
			return (_isMeasured ?? (_isMeasured = Points.Any(p => p.IsMeasured))).Value;
		} }

		public override int PointsCount { get {
			return (_pointsCount ?? (_pointsCount = Points.Count())).Value;
		} }

		public override RectangleF Bounds { get {
			return (_bounds ?? (_bounds = GetPointsBounds(Points))).Value;
		} }
	}

	public sealed class GeoMultiLineString : GeoGeometryCollection
	{
		public GeoMultiLineString(IEnumerable<GeoLineString> lines)
			: base(GeometryType.MultiLineString, lines.Cast<GeoShape>())
		{ }

		public IEnumerable<GeoLineString> Lines { get { return Shapes.Cast<GeoLineString>(); } }

		private RectangleF? _bounds;
		public override RectangleF Bounds
		{
			// The bounds take in every point of every line.
			get { return (_bounds ?? (_bounds = GetPointsBounds(Lines.SelectMany(x => x.Points)))).Value; }
		}
	}

	public sealed class GeoMultiPoint : GeoGeometryCollection
	{
		public GeoMultiPoint(IEnumerable<GeoPoint> points)
			:base(GeometryType.MultiPoint, points.Cast<GeoShape>())
		{ }

		public IEnumerable<GeoPoint> Points { get { return Shapes.Cast<GeoPoint>(); } }

		/// <summary>
		/// Overrides the collection rule: the set is empty only when it has no points, since a
		/// GeoPoint always reports IsEmpty as false.
		/// </summary>
		public override bool IsEmpty { get { return !Points.Any(); } }

		private RectangleF? _bounds;
		public override RectangleF Bounds
		{
			get { return (_bounds ?? (_bounds = GetPointsBounds(Points))).Value; }
		}
	}

	public sealed class GeoMultiPolygon : GeoGeometryCollection
	{
		public GeoMultiPolygon(IEnumerable<GeoPolygon> polygons)
			:base(GeometryType.MultiPolygon, polygons.Cast<GeoShape>())
		{ }

		public IEnumerable<GeoPolygon> Polygons { get { return Shapes.Cast<GeoPolygon>(); } }

		private RectangleF? _bounds;
		public override RectangleF Bounds
		{
			// Only the exterior rings count toward the bounds.
			get { return (_bounds ?? (_bounds = GetPointsBounds(Polygons.SelectMany(x => x.ExteriorRing.Points)))).Value; }
		}
		
		private PointF? _center;
		public override PointF Center { get { return (_center ?? (_center = CalcCenter())).Value; } }

		/// <summary>
		/// With no polygons, returns the center of Bounds. Otherwise returns the Center of the
		/// polygon whose bounding box has the largest width times height.
		/// </summary>
		private PointF CalcCenter()
		{
			if (!Polygons.Any())
			{
				var b = Bounds;
				return new PointF(b.X + (b.Width / 2), b.Y + (b.Height / 2));
			}
			return MaxObject(Polygons, p => p.Bounds.Width * p.Bounds.Height).Center;
		}

		private static T MaxObject<T, U>(IEnumerable<T> source, Func<T, U> selector)
			where U : IComparable<U>
		{
			if (source == null)
				throw new ArgumentNullException("source");
			if (selector == null)
				throw new ArgumentNullException("selector");

			// Because the fold replaces the current best when its key is less than or equal to the
			// next key, ties go to the later item, for example with areas 4, 9, 9 the third
			// polygon wins. An empty source would make Aggregate throw, but CalcCenter checks Any
			// first.
			return source.Select(i => new { key = selector(i), item = i }).Aggregate((c, x) => c == null || c.key.CompareTo(x.key) <= 0 ? x : c).item;
		}
	}

	public sealed class GeoLinearRing : GeoLineString
	{
		public GeoLinearRing(IEnumerable<GeoPoint> points) : base(points) { }

		private PointF? _center;

		/// <summary>
		/// Points is backed by a List, so the as cast normally succeeds and no copy is made.
		/// </summary>
		public override PointF Center { get { return (_center ?? (_center = PolygonCentroid(Points as IList<GeoPoint> ?? Points.ToList()))).Value; } }

		/// <summary>
		/// Uses the shoelace sums: det is twice the signed area, and each centroid sum is divided
		/// by 3 times det, which is six times the area. For the square (0,0),(2,0),(2,2),(0,2), det
		/// = 8 and cX = cY = 24, giving 24/24 = (1,1).
		/// </summary>
		private PointF PolygonCentroid(IList<GeoPoint> points)
		{
			if (points == null)
				throw new ArgumentNullException("points");
			double cX = 0, cY = 0, det = 0;
			int count = points.Count;
			// A ring with at most one point has no area, so the center of its bounds is used
			// instead.
			if (count <= 1)
			{
				var b = GetPointsBounds(points);
				return new PointF(b.X + (b.Width / 2), b.Y + (b.Height / 2));
			}
			for (int i = 0; i < count; i++)
			{
				// The modulo wraps the last point back to the first. A closed ring whose last
				// point repeats the first just adds a zero term.
				var nextIndex = (i + 1) % count;
				det += points[i].X * points[nextIndex].Y - points[nextIndex].X * points[i].Y;
				double temp = points[i].X * points[nextIndex].Y - points[nextIndex].X * points[i].Y;
				cX += (points[i].X + points[nextIndex].X) * temp;
				cY += (points[i].Y + points[nextIndex].Y) * temp;
			}

			if (det == 0d)
			{
				//Область равна НУЛЮ (например начало и конец одинаковое имеют значение)
				return new PointF((float)points[0].X, (float)points[0].Y);
			}
			else
			{
				double temporaryValue = 1.0d / (det * 3); //выносим за скобки
				cX *= temporaryValue;
				cY *= temporaryValue;
			}

			return new PointF((float)cX, (float)cY);
		}
		
	}

	public sealed class GeoLine : GeoLineString
	{
		public GeoLine(IEnumerable<GeoPoint> points) : base(points) { }
	}
}
