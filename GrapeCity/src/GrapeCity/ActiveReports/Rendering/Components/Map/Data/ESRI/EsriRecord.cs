/*
 * Pairs one geographic shape with its attribute record from a DBF table, so callers can read a
 * shape and its data together.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.Dbf;

namespace GrapeCity.ActiveReports.Rendering.Components.Map.Data.ESRI
{
	public class EsriRecord
	{
		public EsriRecord(GeoShape shape, IDbfRecord data)
		{
			Shape = shape;
			Data = data;
		}

		public GeoShape Shape { get; private set; }

		public IDbfRecord Data { get; private set; }
	}
}
