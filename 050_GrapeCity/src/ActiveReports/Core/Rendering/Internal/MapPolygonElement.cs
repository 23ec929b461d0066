/*
 * A polygon map element that exposes its style, scale factor, center-point offsets, label
 * settings, tooltip and marker. The name, shape, hidden flag, offsets, transparency and shadow
 * intensity go to the base class. Every value except the marker arrives as a Lazy supplied by the
 * caller. Each property reads Lazy.Value, so that factory runs on the first read and the same
 * result is returned on later reads.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class MapPolygonElement : MapSpatialElementBase, IMapPolygonElement, IMapSpatialElement
	{
		private readonly Lazy<IStyle> _style;
		private readonly Lazy<double> _scaleFactor;
		private readonly Lazy<double> _centerPointOffsetX;
		private readonly Lazy<double> _centerPointOffsetY;
		private readonly Lazy<MapPolygonLabelVisibility> _labelVisibility;
		private readonly Lazy<string> _label;
		private readonly Lazy<MapPolygonLabelPlacement> _labelPlacement;
		private readonly Lazy<string> _tooltip;
		/// <summary>
		/// Unlike the other members, the marker is stored directly, so Marker returns the exact
		/// instance given to the constructor.
		/// </summary>
		private readonly IMapMarker _marker;

		public MapPolygonElement(
      string name,
      GeoShape shape,
			Lazy<IStyle> style,
			Lazy<bool> hidden,
			Lazy<double> offsetX,
			Lazy<double> offsetY,
			Lazy<double> scaleFactor,
			Lazy<MapPolygonLabelVisibility> labelVisibility,
			Lazy<string> label,
			Lazy<MapPolygonLabelPlacement> labelPlacement,
			Lazy<string> tooltip,
			Lazy<double> centerPointOffsetX,
			Lazy<double> centerPointOffsetY,
			IMapMarker marker,
			Lazy<double> transparency,
			Lazy<double> shadowIntensity
		)
			: base(name, shape, hidden, offsetX, offsetY, transparency, shadowIntensity)
		{
			this._style = style;
			this._scaleFactor = scaleFactor;
			this._centerPointOffsetX = centerPointOffsetX;
			this._centerPointOffsetY = centerPointOffsetY;
			this._labelVisibility = labelVisibility;
			this._label = label;
			this._labelPlacement = labelPlacement;
			this._tooltip = tooltip;
			this._marker = marker;
		}

		/// <summary>
		/// Nothing is evaluated at construction. Any error in a caller's factory shows up on the
		/// first read of that property.
		/// </summary>
		public IStyle Style => this._style.Value;
	  public double ScaleFactor => this._scaleFactor.Value;
	  public double CenterPointOffsetX => this._centerPointOffsetX.Value;
	  public double CenterPointOffsetY => this._centerPointOffsetY.Value;
	  public string Label => this._label.Value;
	  public MapPolygonLabelPlacement LabelPlacement => this._labelPlacement.Value;
	  public MapPolygonLabelVisibility LabelVisibility => this._labelVisibility.Value;
	  public string Tooltip => this._tooltip.Value;
	  public IMapMarker Marker => this._marker;
	}
}
