namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <include file='Doc/GeoSurface.xml' path='doc/type[@name="GeoSurface"]/*'/>
	public abstract class GeoSurface : GeoShape
	{
		/// <include file='Doc/GeoSurface.xml' path='doc/member[@name="GeoSurface.#ctor(GeometryType)"]/*'/>
		protected GeoSurface(GeometryType type)
			: base(type)
		{
		}
	}
}
