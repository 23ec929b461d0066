using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <summary>
	/// Represents a triangle with an exterior ring.
	/// </summary>
	public sealed class GeoTriangle : GeoPolygon
	{
		/// <summary>
		/// Initializes a new instance of <see cref="GeoTriangle"/> class.
		/// </summary>
		public GeoTriangle(IEnumerable<GeoLinearRing> rings) : base(GeometryType.Triangle, rings)
		{
		}
	}
}
