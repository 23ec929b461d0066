/*
 * Groups line strings in a geometry collection and exposes them back as line strings.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <include file='Doc/GeoMultiLineString.xml' path='doc/type[@name="GeoMultiLineString"]/*'/>
	public sealed class GeoMultiLineString : GeoGeometryCollection
	{
		/// <summary>
		/// Holds the bounds over every point of every line, computed on first read; with no points
		/// at all they are RectangleF.Empty.
		/// </summary>
		private RectangleF? _bounds;

		/// <include file='Doc/GeoMultiLineString.xml' path='doc/member[@name="GeoMultiLineString.#ctor(IEnumerable{GeoLineString})"]/*'/>
		public GeoMultiLineString(IEnumerable<GeoLineString> lines)
			: base(GeometryType.MultiLineString, lines.Cast<GeoShape>())
		{
		}

		/// <include file='Doc/GeoMultiLineString.xml' path='doc/member[@name="GeoMultiLineString.Lines"]/*'/>
		public IEnumerable<GeoLineString> Lines => Shapes.Cast<GeoLineString>();

		/// <include file='Doc/GeoMultiLineString.xml' path='doc/member[@name="GeoMultiLineString.Bounds"]/*'/>
		public override RectangleF Bounds => _bounds ?? (_bounds = GetPointsBounds(Lines.SelectMany(a => a.Points))).Value;
	}
}
