/*
 * Groups points in a geometry collection, reporting empty when it holds no points.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <include file='Doc/GeoMultiPoint.xml' path='doc/type[@name="GeoMultiPoint"]/*'/>
	public sealed class GeoMultiPoint : GeoGeometryCollection
	{
		/// <summary>
		/// Bounds of all points, computed once on first read; a single point gives a zero-size
		/// rectangle at its location.
		/// </summary>
		private RectangleF? _bounds;

		/// <include file='Doc/GeoMultiPoint.xml' path='doc/member[@name="GeoMultiPoint.#ctor(IEnumerable{GeoPoint})"]/*'/>
		public GeoMultiPoint(IEnumerable<GeoPoint> points)
			: base(GeometryType.MultiPoint, points.Cast<GeoShape>())
		{
		}

		/// <include file='Doc/GeoMultiPoint.xml' path='doc/member[@name="GeoMultiPoint.Points"]/*'/>
		public IEnumerable<GeoPoint> Points => Shapes.Cast<GeoPoint>();

		/// <include file='Doc/GeoMultiPoint.xml' path='doc/member[@name="GeoMultiPoint.IsEmpty"]/*'/>
		public override bool IsEmpty => !Points.Any();

		/// <include file='Doc/GeoMultiPoint.xml' path='doc/member[@name="GeoMultiPoint.Bounds"]/*'/>
		public override RectangleF Bounds => _bounds ?? (_bounds = GetPointsBounds(Points)).Value;
	}
}
