/*
 * Holds one map marker whose values are deferred. Every property except Name and Action reads a
 * Lazy supplied by the caller, so the expression or lookup behind it runs only on the first read,
 * and later reads return the stored result. Name is fixed at construction. Action is a plain slot
 * that callers fill after the marker is built. A failing value factory therefore surfaces from the
 * property getter when that property is first read, not from the constructor.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Tools;
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// The description of marker.
	/// </summary>
	internal sealed class MapMarker2 : IMapMarker
	{
		private readonly Lazy<double> _offsetX;
		private readonly Lazy<double> _offsetY;
		private readonly Lazy<Length> _size;
		private readonly Lazy<MapMarkerStyle> _markerStyle;
		private readonly Lazy<IMapMarkerImage> _markerImage;
		private readonly Lazy<IStyle> _style;
		private readonly Lazy<bool> _hidden;
		private readonly Lazy<string> _label;
		private readonly Lazy<MapMarkerLabelPlacement> _labelPlacement;
		private readonly Lazy<string> _tooltip;
		private string _name;
		private IAction _action;

		/// <summary>
		/// The lazies are stored as given and none is evaluated here, so building a marker costs
		/// nothing until a renderer reads its properties. A property whose lazy is never read is
		/// never computed.
		/// </summary>
		public MapMarker2(
			string name,
			Lazy<string> label,
			Lazy<MapMarkerLabelPlacement> labelPlacement,
			Lazy<MapMarkerStyle> markerStyle,
			Lazy<IMapMarkerImage> markerImage,
			Lazy<double> offsetX,
			Lazy<double> offsetY,
			Lazy<Length> size,
			Lazy<IStyle> style,
			Lazy<string> tooltip,
			Lazy<bool> hidden
		)
		{
			Name = name;
			_label = label;
			_labelPlacement = labelPlacement;
			_offsetX = offsetX;
			_offsetY = offsetY;
			_size = size;
			_markerStyle = markerStyle;
			_markerImage = markerImage;
			_style = style;
			_tooltip = tooltip;
			_hidden = hidden;
		}

		/// <inhertidoc />
		public string Name
		{
			get => _name;
			private set => _name = value;
		}

		/// <inhertidoc />
		public string Label => _label.Value;

		/// <inhertidoc />
		public MapMarkerLabelPlacement LabelPlacement => _labelPlacement.Value;

		/// <inhertidoc />
		public MapMarkerStyle MarkerStyle => _markerStyle.Value;

		/// <inhertidoc />
		public IMapMarkerImage MarkerImage => _markerImage.Value;

		/// <inhertidoc />
		public double OffsetX => _offsetX.Value;

		/// <inhertidoc />
		public double OffsetY => _offsetY.Value;

		/// <inhertidoc />
		public Length Size => _size.Value;

		/// <inhertidoc />
		public IStyle Style => _style.Value;

		/// <inhertidoc />
		public string Tooltip => _tooltip.Value;

		/// <inhertidoc />
		public bool Hidden => _hidden.Value;

		/// <inhertidoc />
		public IAction Action
		{
			// Action has no backing lazy and is not a constructor argument, so it stays null until
			// a caller assigns it.
			get => _action;
			set => _action = value;
		}
	}
}
