/*
 * Implements IMapMarker as a holder of Lazy values that the creator supplies, so each property is
 * computed on its first read and cached from then on. Only Name and Action are plain values. Name
 * is fixed at construction, and Action can be set at any time afterward.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// This class is an implementation of the top-level map marker features. The Lazy fields are
	/// defined by the consumers of this class, which know how to find the correct value for
	/// any given scenario--this class only couples features together.
	/// </summary>
	internal sealed class MapMarker2 : IMapMarker
	{
		private readonly Lazy<double> _offsetX;
		private readonly Lazy<double> _offsetY;
		private readonly Lazy<GrapeCity.ActiveReports.PageReportModel.Length> _size;
		private readonly Lazy<MapMarkerStyle> _markerStyle;
		private readonly Lazy<IMapMarkerImage> _markerImage;
		private readonly Lazy<IStyle> _style;
		private readonly Lazy<bool> _hidden;
		private readonly Lazy<string> _label;
		private readonly Lazy<MapMarkerLabelPlacement> _labelPlacement;
		private readonly Lazy<string> _tooltip;
		/// <summary>
		/// Assigned only through the private setter in the constructor.
		/// </summary>
		private string _name;
		/// <summary>
		/// The only property that can change after construction; it stays null until a consumer
		/// assigns it.
		/// </summary>
		private IAction _action;
		/// <summary>
		/// No argument is checked, so a null Lazy fails with NullReferenceException only when its
		/// property is first read. 'style' is the marker shape style, while 'elementStyle' is the
		/// visual IStyle.
		/// </summary>
		public MapMarker2(string name, Lazy<string> label, Lazy<MapMarkerLabelPlacement> placement,
			Lazy<MapMarkerStyle> style, Lazy<IMapMarkerImage> image, Lazy<double> offsetX,
			Lazy<double> offsetY, Lazy<GrapeCity.ActiveReports.PageReportModel.Length> size,
			Lazy<IStyle> elementStyle, Lazy<string> tooltip, Lazy<bool> hidden)
		{
			Name = name;
			_label = label;
			_labelPlacement = placement;
			_offsetX = offsetX;
			_offsetY = offsetY;
			_size = size;
			_markerStyle = style;
			_markerImage = image;
			_style = elementStyle;
			_tooltip = tooltip;
			_hidden = hidden;
		}

		public string Name
		{
			get
			{
				return _name;
			}

			private set
			{
				_name = value;
			}
		}

		public string Label
		{
			get
			{
				return _label.Value;
			}
		}

		public MapMarkerLabelPlacement LabelPlacement
		{
			get
			{
				return _labelPlacement.Value;
			}
		}

		public MapMarkerStyle MarkerStyle
		{
			get
			{
				return _markerStyle.Value;
			}
		}

		public IMapMarkerImage MarkerImage
		{
			get
			{
				return _markerImage.Value;
			}
		}

		public double OffsetX
		{
			get
			{
				return _offsetX.Value;
			}
		}

		public double OffsetY
		{
			get
			{
				return _offsetY.Value;
			}
		}

		public GrapeCity.ActiveReports.PageReportModel.Length Size
		{
			get
			{
				return _size.Value;
			}
		}

		public IStyle Style
		{
			get
			{
				return _style.Value;
			}
		}

		public string Tooltip
		{
			get
			{
				return _tooltip.Value;
			}
		}

		public bool Hidden
		{
			get
			{
				return _hidden.Value;
			}
		}

		/// <summary>
		/// Unlike the other properties, this is stored directly and not deferred.
		/// </summary>
		public IAction Action
		{
			get
			{
				return _action;
			}
			set
			{
				_action = value;
			}
		}
	}
}
