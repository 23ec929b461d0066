using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <summary>
	/// Represents a triangulated irregular network.
	/// </summary>
	public sealed class GeoTin : GeoPolyhedralSurface
	{
		/// <summary>
		/// Initializes a new instance of <see cref="GeoTin"/> class.
		/// </summary>
		public GeoTin(IEnumerable<GeoTriangle> triangles) : base(GeometryType.Tin, triangles.Cast<GeoPolygon>())
		{
		}

		/// <summary>
		/// Gets the triangles.
		/// </summary>
		/// <value>The triangles.</value>
		public IEnumerable<GeoTriangle> Triangles => this.Polygons.Cast<GeoTriangle>();
	}
}
