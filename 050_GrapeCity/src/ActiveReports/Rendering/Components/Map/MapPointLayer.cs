/*
 * Builds point elements for one map layer from spatial data items, and produces the layer's
 * color-scale and legend entries. The color, size and marker rules come from the layer's point
 * rules. Each is bound lazily once per layer and is null when the layer has no point rules.
 * CreateElement runs once per data item with its index. It uses the item's own marker template
 * when the item carries one and then ignores the layer rules; otherwise it uses the layer's point
 * template together with those rules. ColorScaleElements and ProcessLegend always use the layer's
 * point template, evaluated in the layer scope.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
	/// <summary>
	/// Represents a set of point data displayed within a map report item.
	/// For internal use only.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class MapPointLayer : MapVectorLayer
	{
		/// <summary>
		/// The layer model is read on demand, so changes to its MapPointTemplate or MapPointRules
		/// after construction are seen by later calls.
		/// </summary>
		private readonly PageReportModel.MapPointLayer _layer;
		/// <summary>
		/// Used for rule binding, the legend and the color scale. Element properties use each data
		/// item's own scope instead.
		/// </summary>
		private readonly IExpressionEvaluatorService _layerScope;
		private readonly Lazy<Core.Rendering.Internal.ColorRuleBinding> _colorRule;
		private readonly Lazy<Core.Rendering.Internal.MapSizeRuleLengths> _sizeRule;
		private readonly Lazy<Core.Rendering.Internal.MarkerRuleBinding> _markerRule;
		private readonly IMapImageLocator _imageLocator;

		/// <summary>
		/// Initializes a new instance of the <see cref="MapPointLayer"/> class.
		/// </summary>
		/// <param name="layer">The <see cref="PageReportModel.MapPointLayer"/>.</param>
		/// <param name="layerScope">The <see cref="IExpressionEvaluatorService"/> containing the layer scope.</param>
		/// <param name="dataProvider">The <see cref="ISpatialDataProvider"/>.</param>
		/// <param name="styleFactory">The <see cref="IStyleFactory"/>.</param>
		/// <param name="imageLocator">The <see cref="IMapImageLocator"/>.</param>
		/// <param name="actionFactory">The <see cref="IActionFactory"/>.</param>
		/// <param name="shadowIntensity">The <see cref="Lazy{T}"/>.</param>
		public MapPointLayer(PageReportModel.MapPointLayer layer, IExpressionEvaluatorService layerScope, ISpatialDataProvider dataProvider, IStyleFactory styleFactory, IMapImageLocator imageLocator, IActionFactory actionFactory, Lazy<double> shadowIntensity)
			: base(layer, layerScope, dataProvider, styleFactory, imageLocator, actionFactory, shadowIntensity)
		{
			_layer = layer;
			_layerScope = layerScope;
			_imageLocator = imageLocator;
			// Each rule is bound only on the first read of its property. A missing MapPointRules
			// yields null for all three rules.
			_colorRule = new Lazy<Core.Rendering.Internal.ColorRuleBinding>(() => _layer.MapPointRules == null ? null : CreateRule(_layer.MapPointRules.MapColorRule, layerScope));
			_sizeRule = new Lazy<Core.Rendering.Internal.MapSizeRuleLengths>(() => _layer.MapPointRules == null ? null : CreateRule(_layer.MapPointRules.MapSizeRule, layerScope));
			_markerRule = new Lazy<Core.Rendering.Internal.MarkerRuleBinding>(() => _layer.MapPointRules == null ? null : CreateRule(_layer.MapPointRules.MapMarkerRule, layerScope));
		}

		private Core.Rendering.Internal.ColorRuleBinding ColorRule => _colorRule.Value;
		private Core.Rendering.Internal.MapSizeRuleLengths SizeRule => _sizeRule.Value;
		private Core.Rendering.Internal.MarkerRuleBinding MarkerRule => _markerRule.Value;

		/// <inheritdoc />
		protected override IMapSpatialElement CreateElement(SpatialData data, int index)
		{
			var scope = data.Scope;

			// fromRule is true only when the item implements IMapSpatialTemplates and its Template
			// is a MapMarkerTemplate. Any other template type falls back to the layer's point
			// template.
			var markerTemplateRule = data as Core.Rendering.Internal.IMapSpatialTemplates;
			var fromRule = markerTemplateRule?.Template as MapMarkerTemplate != null;
			var template = fromRule ? (MapMarkerTemplate)markerTemplateRule.Template : _layer.MapPointTemplate;

			// When the template comes from the item, no layer rule is passed to CreateMarker for
			// this element.
			var colorRule = fromRule ? null : ColorRule;
			var sizeRule = fromRule ? null : SizeRule;
			var markerRule = fromRule ? null : MarkerRule;

			// These evaluate only when read, using this item's template and scope as captured
			// here.
			var hidden = new Lazy<bool>(() => scope.Evaluate<bool>(template.Hidden));
			// A value of 0 is passed as the fallback for both offsets.
			var offsetX = new Lazy<double>(() => scope.Evaluate<double>(template.OffsetX, 0d));
			var offsetY = new Lazy<double>(() => scope.Evaluate<double>(template.OffsetY, 0d));

			// Names follow the index: index 3 gives "Point3" and a marker named "PointMarker3".
			// The marker is built now, while hidden and the offsets stay lazy.
			var element = new Core.Rendering.Internal.MapPointElement(
				"Point" + index, data.Shape, hidden, offsetX, offsetY, CreateMarker($"PointMarker{index}", template, data.Scope, colorRule, sizeRule, markerRule), Transparency, ShadowIntensity)
			{
				DataElementName = template.DataElementName,
				DataElementOutput = RenderTools.ConvertRdlDataElementOutput(template.DataElementOutput, null)
			};

			// The data label and values are computed only when the element produces data output;
			// otherwise they keep their defaults.
			if (element.DataElementOutput != Extensibility.Rendering.Components.DataElementOutput.NoOutput)
			{
				element.DataElementLabel = scope.Evaluate<string>(template.DataElementLabel);
				// The values come from the layer's point rules evaluated in this item's scope,
				// whichever template was chosen above.
				element.Values = GetElementDataValues(data);
			}

			return element;
		}

		/// <inheritdoc />
		public override IEnumerable<IMapColorScaleElement> ColorScaleElements
		{
			get
			{
				// The color scale is non-empty only when a color rule exists and is flagged for
				// the color scale. Each range becomes one element that shares a single style taken
				// from the layer template, or null when the template has no style.
				if (ColorRule != null && ColorRule.ShowInColorScale)
				{
					var markerTemplate = _layer.MapPointTemplate;
					var style = markerTemplate.Style == null ? null : StyleFactory.Create(markerTemplate.Style, _layerScope);
					// Select is deferred, so every enumeration of the result creates new scale
					// elements.
					return ColorRule.Ranges.Select(x => new MapColorScaleElement(x.Start, x.Middle, x.End, style, x.Value, x.IsScalar));
				}

				return Enumerable.Empty<IMapColorScaleElement>();
			}
		}

		/// <inheritdoc />
		public override IEnumerable<IMapLegendItem> ProcessLegend(IMapLegend legend)
		{
			var template = _layer.MapPointTemplate;
			var templateStyle = template.Style == null ? null : StyleFactory.Create(template.Style, _layerScope);
			// The size falls back to "5.25pt", and the marker style falls back to None when the
			// template has no MapMarker.
			var templateSize = _layerScope.EvaluateLength(template.Size, "5.25pt");
			var markerStyle = MapMarkerStyle.None;
			IMapMarkerImage image = null;
			if (template.MapMarker != null)
			{
				markerStyle = _layerScope.Evaluate<MapMarkerStyle>(template.MapMarker.MapMarkerStyle, MapMarkerStyle.None);
				var mImage = template.MapMarker.MapMarkerImage;
				if (mImage != null)
				{
					// An image is built only when the marker defines one, with "Transparent" and
					// AutoFit as the fallbacks for transparent color and resize mode.
					image = new Core.Rendering.Internal.MapMarkerImage2(
						_imageLocator,
						_layerScope.Evaluate<ImageSource>(mImage.Source, default(ImageSource)),
						_layerScope.Evaluate<string>(mImage.MIMEType),
						_layerScope.Evaluate(mImage.Value),
						_layerScope.Evaluate<string>(mImage.TransparentColor, "Transparent"),
						_layerScope.Evaluate<MapImageResizeMode>(mImage.ResizeMode, MapImageResizeMode.AutoFit));
				}
			}

			var shape = Core.Rendering.Internal.LegendMarkerStyleConverter.Convert(markerStyle);
			// The color, size and marker rule items are combined with Union, so duplicates under
			// default equality appear only once.
			return Enumerable.Empty<IMapLegendItem>()
				.Union(ProcessRule<string>(legend.Name, ColorRule, shape, image, templateSize, templateStyle))
				.Union(ProcessRule<Length>(legend.Name, SizeRule, shape, image, templateSize, templateStyle))
				.Union(ProcessRule<Core.Rendering.Internal.IMapMarkerAppearance>(legend.Name, MarkerRule, shape, image, templateSize, templateStyle));
		}

		private IEnumerable<KeyValuePair<string, object>> GetElementDataValues(SpatialData data)
		{
			// Values follow the order color, size, then marker. The result is empty when the layer
			// has no point rules.
			return _layer.MapPointRules == null
				? Enumerable.Empty<KeyValuePair<string, object>>()
				: ProcessRuleDataValue(_layer.MapPointRules.MapColorRule, data.Scope)
					.Concat(ProcessRuleDataValue(_layer.MapPointRules.MapSizeRule, data.Scope))
					.Concat(ProcessRuleDataValue(_layer.MapPointRules.MapMarkerRule, data.Scope));
		}
	}
}
