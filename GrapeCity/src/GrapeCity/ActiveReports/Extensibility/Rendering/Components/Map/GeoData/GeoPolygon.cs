/*
 * Represents a polygon as a list of linear rings where the first ring is the exterior and any
 * further rings are interior. Bounds and Center come from the exterior ring alone, while the
 * dimension flags and the point count take every ring into account; derived values are cached on
 * first read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <include file='Doc/GeoPolygon.xml' path='doc/type[@name="GeoPolygon"]/*'/>
	public class GeoPolygon : GeoSurface
	{
		private readonly IList<GeoLinearRing> _rings;
		/// <summary>
		/// Each of these starts null and is set on first read; nothing resets them.
		/// </summary>
		private bool? _isEmpty;
		private bool? _is3D;
		private bool? _isMeasured;
		private int? _pointsCount;
		/// <summary>
		/// With no rings the bounds are RectangleF.Empty and Center is PointF.Empty, so a polygon
		/// without rings sits at the origin.
		/// </summary>
		private RectangleF? _bounds;

		/// <include file='Doc/GeoPolygon.xml' path='doc/member[@name="GeoPolygon.#ctor(GeometryType, IEnumerable{GeoLinearRing})"]/*'/>
		protected GeoPolygon(GeometryType type, IEnumerable<GeoLinearRing> rings)
			: base(type)
		{
			if (rings == null) throw new ArgumentNullException("rings");
			// Copying to a list means ExteriorRing and InteriorRings read a stable snapshot of the
			// caller's rings.
			_rings = rings.ToList();
		}

		/// <include file='Doc/GeoPolygon.xml' path='doc/member[@name="GeoPolygon.#ctor(IEnumerable{GeoLinearRing})"]/*'/>
		public GeoPolygon(IEnumerable<GeoLinearRing> rings)
			: this(GeometryType.Polygon, rings)
		{
		}

		/// <include file='Doc/GeoPolygon.xml' path='doc/member[@name="GeoPolygon.Rings"]/*'/>
		public IEnumerable<GeoLinearRing> Rings => _rings;

		/// <include file='Doc/GeoPolygon.xml' path='doc/member[@name="GeoPolygon.ExteriorRing"]/*'/>
		public GeoLinearRing ExteriorRing => Rings.FirstOrDefault();

		/// <include file='Doc/GeoPolygon.xml' path='doc/member[@name="GeoPolygon.InteriorRings"]/*'/>
		public IEnumerable<GeoLinearRing> InteriorRings => Rings.Skip(1);

		/// <include file='Doc/GeoPolygon.xml' path='doc/member[@name="GeoPolygon.IsEmpty"]/*'/>
		public override bool IsEmpty => _isEmpty ?? (_isEmpty = ExteriorRing == null || ExteriorRing.IsEmpty).Value;

		/// <include file='Doc/GeoPolygon.xml' path='doc/member[@name="GeoPolygon.Is3D"]/*'/>
		public override bool Is3D => _is3D ?? (_is3D = Rings.Any(a => a.Is3D)).Value;

		/// <include file='Doc/GeoPolygon.xml' path='doc/member[@name="GeoPolygon.IsMeasured"]/*'/>
		public override bool IsMeasured => _isMeasured ?? (_isMeasured = Rings.Any(a => a.IsMeasured)).Value;

		/// <include file='Doc/GeoPolygon.xml' path='doc/member[@name="GeoPolygon.PointsCount"]/*'/>
		public override int PointsCount
		{
			// Interior ring points are counted too, so a 5-point exterior with one 4-point hole
			// gives 9.
			get { return _pointsCount ?? (_pointsCount = Rings.Sum(a => a.PointsCount)).Value; }
		}

		/// <include file='Doc/GeoPolygon.xml' path='doc/member[@name="GeoPolygon.Bounds"]/*'/>
		public override RectangleF Bounds => _bounds ?? (_bounds = (ExteriorRing != null ? ExteriorRing.Bounds : RectangleF.Empty)).Value;

		/// <include file='Doc/GeoPolygon.xml' path='doc/member[@name="GeoPolygon.Center"]/*'/>
		public override PointF Center => ExteriorRing?.Center ?? PointF.Empty;
	}
}
