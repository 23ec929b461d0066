/*
 * Holds the marker style and the marker image used to draw map markers.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IMapMarkerSettings
	{
		MapMarkerStyle MarkerStyle { get; }

		IMapMarkerImage MarkerImage { get; }
	}
}
