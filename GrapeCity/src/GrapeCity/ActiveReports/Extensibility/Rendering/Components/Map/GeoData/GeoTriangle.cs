using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <include file='Doc/GeoTriangle.xml' path='doc/type[@name="GeoTriangle"]/*'/>
	public sealed class GeoTriangle : GeoPolygon
	{
		/// <include file='Doc/GeoTriangle.xml' path='doc/member[@name="GeoTriangle.#ctor(IEnumerable{GeoLinearRing})"]/*'/>
		public GeoTriangle(IEnumerable<GeoLinearRing> rings)
			: base(GeometryType.Triangle, rings)
		{
		}
	}
}
