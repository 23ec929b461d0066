using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <include file='Doc/GeoMultiPolygon.xml' path='doc/type[@name="GeoMultiPolygon"]/*'/>
	public sealed class GeoMultiPolygon : GeoGeometryCollection
	{
		/// <summary>
		/// These are lazy caches for Bounds and Center, filled on first read and never reset.
		/// </summary>
		private RectangleF? _bounds;
		private PointF? _center;

		/// <include file='Doc/GeoMultiPolygon.xml' path='doc/member[@name="GeoMultiPolygon.#ctor(IEnumerable{GeoPolygon})"]/*'/>
		public GeoMultiPolygon(IEnumerable<GeoPolygon> polygons)
			: base(GeometryType.MultiPolygon, polygons.Cast<GeoShape>())
		{
		}

		/// <include file='Doc/GeoMultiPolygon.xml' path='doc/member[@name="GeoMultiPolygon.Polygons"]/*'/>
		public IEnumerable<GeoPolygon> Polygons => Shapes.Cast<GeoPolygon>();

		/// <include file='Doc/GeoMultiPolygon.xml' path='doc/member[@name="GeoMultiPolygon.Bounds"]/*'/>
		public override RectangleF Bounds => _bounds ?? (_bounds = GetPointsBounds(Polygons.SelectMany(a => a.ExteriorRing.Points))).Value;

		/// <include file='Doc/GeoMultiPolygon.xml' path='doc/member[@name="GeoMultiPolygon.Center"]/*'/>
		public override PointF Center => _center ?? (_center = CalcCenter()).Value;

		/// <summary>
		/// The centre is taken from the polygon with the largest bounding-box area, not from a
		/// combination of all polygons. If two boxes have equal area, the later polygon wins.
		/// </summary>
		private PointF CalcCenter()
		{
			if (!Polygons.Any())
			{
				var bounds = Bounds;
				return new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
			}
			// Choose biggest polygon.
			return MaxObject(Polygons, a => a.Bounds.Width * a.Bounds.Height).Center;
		}

		/// <summary>
		/// Aggregate with no seed throws InvalidOperationException when the sequence is empty, so
		/// CalcCenter takes a multipolygon with no polygons from its bounds instead.
		/// </summary>
		private static T MaxObject<T, U>(IEnumerable<T> source, Func<T, U> selector) where U : IComparable<U>
		{
			if (source == null)
				throw new ArgumentNullException("source");

			if (selector == null)
				throw new ArgumentNullException("selector");

			return source.Select(item => new
			{
				Object = item,
				Key = selector(item),
			})
				.Aggregate((acc, curr) => acc != null && acc.Key.CompareTo(curr.Key) > 0 ? acc : curr)
				.Object;
		}
	}
}
