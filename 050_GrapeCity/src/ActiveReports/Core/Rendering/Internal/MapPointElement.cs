/*
 * A point spatial element: name, shape, visibility, offsets, transparency and shadow intensity go
 * to MapSpatialElementBase, and only the marker used to draw the point is kept here.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// The description of element for point.
	/// </summary>
	internal class MapPointElement : MapSpatialElementBase, IMapPointElement
	{
		private readonly IMapMarker _marker;

		public MapPointElement(string name, GeoShape shape, Lazy<bool> hidden, Lazy<double> offsetX, Lazy<double> offsetY,
			IMapMarker marker, Lazy<double> transparency, Lazy<double> shadowIntensity)
			: base(name, shape, hidden, offsetX, offsetY,  transparency, shadowIntensity)
		{
			// The marker is kept exactly as passed, so Marker returns the caller's instance,
			// including null if null was given.
			_marker = marker;
		}

		/// <inhertidoc />
		public IMapMarker Marker => _marker;
		
	}
}
