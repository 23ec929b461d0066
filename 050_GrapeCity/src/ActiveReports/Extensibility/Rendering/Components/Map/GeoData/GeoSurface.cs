using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <summary>
	/// Represents planar surface.
	/// </summary>
	public abstract class GeoSurface : GeoShape
	{
		/// <summary>
		/// Initializes a new instance of <see cref="GeoSurface"/> class.
		/// </summary>
		[CLSCompliant(false)]
		protected GeoSurface(GeometryType type) : base(type)
		{
		}
	}
}
