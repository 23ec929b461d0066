/*
 * Represents a line string as an ordered list of points copied at construction, and answers
 * emptiness, dimension flags, point count and bounds from that list. The derived values are
 * computed on first read and kept in nullable fields, which works because the list is not changed
 * after the constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <include file='Doc/GeoLineString.xml' path='doc/type[@name="GeoLineString"]/*'/>
	public class GeoLineString : GeoCurve
	{
		private readonly List<GeoPoint> _points;
		/// <summary>
		/// Each cache stays null until its property is first read; nothing resets it afterwards.
		/// </summary>
		private bool? _is3D;
		private bool? _isMeasured;
		private int? _pointsCount;
		private RectangleF? _bounds;

		/// <include file='Doc/GeoLineString.xml' path='doc/member[@name="GeoLineString.#ctor(IEnumerable{GeoPoint})"]/*'/>
		public GeoLineString(IEnumerable<GeoPoint> points)
			: base(GeometryType.LineString)
		{
			if (points == null) throw new ArgumentNullException("points");

			// ToList takes a snapshot, so later changes to the caller's sequence do not reach this
			// shape.
			_points = points.ToList();
		}

		/// <include file='Doc/GeoLineString.xml' path='doc/member[@name="GeoLineString.Points"]/*'/>
		public IEnumerable<GeoPoint> Points => _points;

		/// <include file='Doc/GeoLineString.xml' path='doc/member[@name="GeoLineString.IsEmpty"]/*'/>
		public override bool IsEmpty => _points.Count == 0;

		/// <include file='Doc/GeoLineString.xml' path='doc/member[@name="GeoLineString.Is3D"]/*'/>
		public override bool Is3D => _is3D ?? (_is3D = Points.Any(a => a.Is3D)).Value;

		/// <include file='Doc/GeoLineString.xml' path='doc/member[@name="GeoLineString.IsMeasured"]/*'/>
		public override bool IsMeasured => _isMeasured ?? (_isMeasured = Points.Any(a => a.IsMeasured)).Value;

		/// <include file='Doc/GeoLineString.xml' path='doc/member[@name="GeoLineString.PointsCount"]/*'/>
		public override int PointsCount
		{
			get { return _pointsCount ?? (_pointsCount = Points.Count()).Value; }
		}

		/// <include file='Doc/GeoLineString.xml' path='doc/member[@name="GeoLineString.Bounds"]/*'/>
		public override RectangleF Bounds => _bounds ?? (_bounds = GetPointsBounds(Points)).Value;
	}
}
