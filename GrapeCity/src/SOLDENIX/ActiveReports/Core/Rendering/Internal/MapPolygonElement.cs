/*
 * Implements IMapPolygonElement. The name, shape, hidden flag, offsets, transparency and shadow
 * intensity go to MapSpatialElementBase. The style, scale factor, label settings, tooltip and
 * center point offsets are added here as Lazy values that are evaluated on first read. The marker
 * is stored as given.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// This type represents a map polygon element as contained within a map polygon layer. It
	/// has a style and includes support for a center point marker as well as polygon label.
	/// </summary>
	internal sealed class MapPolygonElement : MapSpatialElementBase, IMapPolygonElement
	{
		private readonly Lazy<IStyle> _style;
		private readonly Lazy<double> _scaleFactor;
		/// <summary>
		/// Center point offsets are separate from the element offsets passed to the base
		/// constructor; each pair is supplied independently.
		/// </summary>
		private readonly Lazy<double> _centerPointOffsetX;
		private readonly Lazy<double> _centerPointOffsetY;
		private readonly Lazy<MapPolygonLabelVisibility> _labelVisibility;
		private readonly Lazy<string> _label;
		private readonly Lazy<MapPolygonLabelPlacement> _labelPlacement;
		private readonly Lazy<string> _tooltip;
		/// <summary>
		/// Held directly rather than lazily, so its own properties decide when anything is
		/// evaluated.
		/// </summary>
		private readonly IMapMarker _marker;
		/// <summary>
		/// Each Lazy is evaluated at most once, when its property is first read; a null Lazy fails
		/// only at that read.
		/// </summary>
		public MapPolygonElement(string name, GeoShape shape, Lazy<IStyle> style, Lazy<bool> hidden, Lazy<double> offsetX,
			Lazy<double> offsetY, Lazy<double> scaleFactor, Lazy<MapPolygonLabelVisibility> labelVisibility,
			Lazy<string> label, Lazy<MapPolygonLabelPlacement> labelPlacement, Lazy<string> tooltip,
			Lazy<double> centerPointOffsetX, Lazy<double> centerPointOffsetY, IMapMarker marker,
			Lazy<double> transparency, Lazy<double> shadowIntensity) : base(name, shape, hidden, offsetX, offsetY, transparency, shadowIntensity)
		{
			_style = style;
			_scaleFactor = scaleFactor;
			_centerPointOffsetX = centerPointOffsetX;
			_centerPointOffsetY = centerPointOffsetY;
			_labelVisibility = labelVisibility;
			_label = label;
			_labelPlacement = labelPlacement;
			_tooltip = tooltip;
			_marker = marker;
		}

		public IStyle Style
		{
			get
			{
				return _style.Value;
			}
		}

		public double ScaleFactor
		{
			get
			{
				return _scaleFactor.Value;
			}
		}

		public double CenterPointOffsetX
		{
			get
			{
				return _centerPointOffsetX.Value;
			}
		}

		public double CenterPointOffsetY
		{
			get
			{
				return _centerPointOffsetY.Value;
			}
		}

		public string Label
		{
			get
			{
				return _label.Value;
			}
		}

		public MapPolygonLabelPlacement LabelPlacement
		{
			get
			{
				return _labelPlacement.Value;
			}
		}

		public MapPolygonLabelVisibility LabelVisibility
		{
			get
			{
				return _labelVisibility.Value;
			}
		}

		public string Tooltip
		{
			get
			{
				return _tooltip.Value;
			}
		}

		/// <summary>
		/// Returned exactly as the constructor received it.
		/// </summary>
		public IMapMarker Marker
		{
			get
			{
				return _marker;
			}
		}
	}
}
