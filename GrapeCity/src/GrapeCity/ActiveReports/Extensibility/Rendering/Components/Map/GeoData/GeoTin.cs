/*
 * Builds a polyhedral surface from triangles only, tagged as Tin.
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <include file='Doc/GeoTin.xml' path='doc/type[@name="GeoTin"]/*'/>
	public sealed class GeoTin : GeoPolyhedralSurface
	{
		/// <include file='Doc/GeoTin.xml' path='doc/member[@name="GeoTin.#ctor(IEnumerable{GeoTriangle})"]/*'/>
		public GeoTin(IEnumerable<GeoTriangle> triangles)
			: base(GeometryType.Tin, triangles.Cast<GeoPolygon>())
		{
		}

		/// <include file='Doc/GeoTin.xml' path='doc/member[@name="GeoTin.Triangles"]/*'/>
		public IEnumerable<GeoTriangle> Triangles
		{
			// The constructor admits only triangles, so casting the stored polygons back succeeds;
			// the cast runs lazily on enumeration.
			get { return this.Polygons.Cast<GeoTriangle>(); }
		}
	}
}
