/*
 * Translates a map marker style into the legend marker style drawn for it, so legend symbols can
 * follow the markers' shapes.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class EnumConverter2
	{
		public static MapLegendMarkerStyle Convert(MapMarkerStyle style)
		{
			switch (style)
			{
				case MapMarkerStyle.Rectangle:
					// Rectangle markers appear as squares in the legend.
					return MapLegendMarkerStyle.Square;
				case MapMarkerStyle.Circle:
					return MapLegendMarkerStyle.Circle;
				case MapMarkerStyle.Diamond:
					return MapLegendMarkerStyle.Diamond;
				case MapMarkerStyle.Triangle:
					return MapLegendMarkerStyle.Triangle;
				case MapMarkerStyle.Trapezoid:
					return MapLegendMarkerStyle.Trapezoid;
				case MapMarkerStyle.Star:
					return MapLegendMarkerStyle.Star;
				case MapMarkerStyle.Wedge:
					// Wedge has no legend counterpart of its own and reuses the triangle symbol.
					return MapLegendMarkerStyle.Triangle;
				case MapMarkerStyle.Pentagon:
					return MapLegendMarkerStyle.Pentagon;
				case MapMarkerStyle.PushPin:
					return MapLegendMarkerStyle.PushPin;
				case MapMarkerStyle.Image:
					return MapLegendMarkerStyle.Image;
			}
			// Any value not matched above yields None, so the legend shows no marker for it.
			return MapLegendMarkerStyle.None;
		}
	}
}
