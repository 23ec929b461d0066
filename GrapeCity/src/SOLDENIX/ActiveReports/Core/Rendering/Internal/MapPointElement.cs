using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// This type represents a simple point element within an individual MapPointLayer. It
	/// contains a marker.
	/// </summary>
	internal class MapPointElement : MapSpatialElementBase, IMapPointElement
	{
		/// <summary>
		/// The marker is passed in already built; this element only holds it and never evaluates
		/// it.
		/// </summary>
		private readonly IMapMarker _marker;
		public MapPointElement(string name, GeoShape shape, Lazy<bool> hidden, Lazy<double> offsetX,
			Lazy<double> offsetY, IMapMarker marker, Lazy<double> transparency, Lazy<double> shadowIntensity) : base(name, shape, hidden, offsetX, offsetY, transparency, shadowIntensity)
		{
			_marker = marker;
		}

		public IMapMarker Marker
		{
			get
			{
				return _marker;
			}
		}
	}
}
