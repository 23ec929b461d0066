/*
 * Read-only map report item: its viewport, color and distance scales, titles, legends and layers,
 * plus anti-aliasing, shadow intensity, tile language and optional limits on the number of spatial
 * elements and total points.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMap : IStaticItem
	{
		IMapViewport Viewport { get; }
		IMapColorScale ColorScale { get; }
		IMapDistanceScale DistanceScale { get; }
		IEnumerable<IMapTitle> Titles { get; }
		IEnumerable<IMapLegend> Legends { get; }
		IEnumerable<IMapLayer> Layers { get; }
		AntiAliasing AntiAliasing { get; }
		TextAntiAliasingQuality TextAntiAliasingQuality { get; }
		double ShadowIntensity { get; }
		string TileLanguage { get; }
		int? MaximumSpatialElementCount { get; }
		int? MaximumTotalPointCount { get; }
	}
}
