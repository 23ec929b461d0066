/*
 * Represents a surface made of polygons, with emptiness, dimension flags, point count and bounds
 * derived from the member polygons and cached on first read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <include file='Doc/GeoPolyhedralSurface.xml' path='doc/type[@name="GeoPolyhedralSurface"]/*'/>
	public class GeoPolyhedralSurface : GeoSurface
	{
		private readonly IList<GeoPolygon> _polygons;
		/// <summary>
		/// Empty means no polygons at all or only empty polygons; Bounds reads this first and
		/// returns RectangleF.Empty in that case.
		/// </summary>
		private bool? _isEmpty;
		private bool? _is3D;
		private bool? _isMeasured;
		private int? _pointsCount;
		/// <summary>
		/// Bounds use only exterior ring points and skip polygons without an exterior ring, so
		/// holes never widen the box.
		/// </summary>
		private RectangleF? _bounds;

		/// <include file='Doc/GeoPolyhedralSurface.xml' path='doc/member[@name="GeoPolyhedralSurface.#ctor(GeometryType, IEnumerable{GeoPolygon})"]/*'/>
		public GeoPolyhedralSurface(GeometryType type, IEnumerable<GeoPolygon> polygons)
			: base(type)
		{
			// Null input fails here, at construction, rather than later on a first property read.
			if (polygons == null) throw new ArgumentNullException("polygons");

			// ToList copies the sequence so the cached values stay in step with a list that is not
			// changed afterwards.
			_polygons = polygons.ToList();
		}

		/// <include file='Doc/GeoPolyhedralSurface.xml' path='doc/member[@name="GeoPolyhedralSurface.#ctor(IEnumerable{GeoPolygon})"]/*'/>
		public GeoPolyhedralSurface(IEnumerable<GeoPolygon> polygons)
			: this(GeometryType.PolyhedralSurface, polygons)
		{
		}

		/// <include file='Doc/GeoPolyhedralSurface.xml' path='doc/member[@name="GeoPolyhedralSurface.Polygons"]/*'/>
		public IEnumerable<GeoPolygon> Polygons
		{
			get { return this._polygons; }
		}

		/// <include file='Doc/GeoPolyhedralSurface.xml' path='doc/member[@name="GeoPolyhedralSurface.IsEmpty"]/*'/>
		public override bool IsEmpty => _isEmpty ?? (_isEmpty = _polygons.Count == 0 || _polygons.All(a => a.IsEmpty)).Value;

		/// <include file='Doc/GeoPolyhedralSurface.xml' path='doc/member[@name="GeoPolyhedralSurface.Is3D"]/*'/>
		public override bool Is3D
		{
			get { return _is3D ?? (_is3D = Polygons.Any(a => a.Is3D)).Value; }
		}

		/// <include file='Doc/GeoPolyhedralSurface.xml' path='doc/member[@name="GeoPolyhedralSurface.IsMeasured"]/*'/>
		public override bool IsMeasured
		{
			get { return _isMeasured ?? (_isMeasured = Polygons.Any(a => a.IsMeasured)).Value; }
		}

		/// <include file='Doc/GeoPolyhedralSurface.xml' path='doc/member[@name="GeoPolyhedralSurface.PointsCount"]/*'/>
		public override int PointsCount
		{
			// Sums each polygon's own count, which already includes its interior rings.
			get { return _pointsCount ?? (_pointsCount = Polygons.Sum(a => a.PointsCount)).Value; }
		}

		/// <include file='Doc/GeoPolyhedralSurface.xml' path='doc/member[@name="GeoPolyhedralSurface.Bounds"]/*'/>
		public override RectangleF Bounds => _bounds ?? (_bounds = IsEmpty ? RectangleF.Empty : GetPointsBounds(Polygons.Where(a => a.ExteriorRing != null).SelectMany(a => a.ExteriorRing.Points))).Value;
	}
}
