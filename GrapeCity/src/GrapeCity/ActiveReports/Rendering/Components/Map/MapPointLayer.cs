/*
 * Turns a report's map point layer definition into rendered point elements, legend items and color
 * scale entries. For each spatial data item, CreateElement uses the item's own marker template if
 * it carries one and then ignores the layer rules; otherwise it uses the layer's MapPointTemplate
 * together with its color, size and marker rules. Those three rules are built lazily once per
 * layer and shared by CreateElement, ColorScaleElements and ProcessLegend. Element properties are
 * evaluated in each data item's scope, while the legend and the color scale are evaluated in the
 * layer scope.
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
using GrapeCity.ActiveReports.Rendering.Components.Map.Data;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
	/// <summary>
	/// Exposes the behavior of a page report map point layer, whose elements are points on
	/// a map, each with a Map Marker and associated DataValues.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class MapPointLayer : MapVectorLayer
	{
		/// <summary>
		/// Report model definition whose MapPointTemplate and MapPointRules drive elements, legend
		/// and color scale alike.
		/// </summary>
		private readonly GrapeCity.ActiveReports.PageReportModel.MapPointLayer _layer;
		/// <summary>
		/// Layer-level evaluator used for legend and color scale values; elements use each data
		/// item's own Scope instead.
		/// </summary>
		private readonly IExpressionEvaluatorService _layerScope;
		private readonly Lazy<MapColorScaleBase> _colorRule;
		private readonly Lazy<MapSizeSteps> _sizeRule;
		private readonly Lazy<MapMarkerScale> _markerRule;
		private readonly IMapImageLocator _imageLocator;

		/// <inheritdoc />
		public MapPointLayer(GrapeCity.ActiveReports.PageReportModel.MapPointLayer layer, IExpressionEvaluatorService layerScope, ISpatialDataProvider dataProvider,
			IStyleFactory styleFactory, IMapImageLocator imageLocator, IActionFactory actionFactory, Lazy<double> shadowIntensity)
			: base(layer, layerScope, dataProvider, styleFactory, imageLocator, actionFactory, shadowIntensity)
		{
			_layer = layer;
			_layerScope = layerScope;
			_imageLocator = imageLocator;
			// Each rule is created at most once, on first access, and cached by Lazy; a layer
			// without MapPointRules gives null for all three, and callers treat null as "no rule".
			_colorRule = new Lazy<MapColorScaleBase>(() =>
			{
				if (_layer.MapPointRules == null)
				{
					return null;
				}
				return CreateRule(_layer.MapPointRules.MapColorRule, layerScope);
			});
			_sizeRule = new Lazy<MapSizeSteps>(() =>
			{
				if (_layer.MapPointRules == null)
				{
					return null;
				}
				return CreateRule(_layer.MapPointRules.MapSizeRule, layerScope);
			});
			_markerRule = new Lazy<MapMarkerScale>(() =>
			{
				if (_layer.MapPointRules == null)
				{
					return null;
				}
				return CreateRule(_layer.MapPointRules.MapMarkerRule, layerScope);
			});
		}

		private MapColorScaleBase ColorRule
		{
			get
			{
				return _colorRule.Value;
			}
		}

		private MapSizeSteps SizeRule
		{
			get
			{
				return _sizeRule.Value;
			}
		}

		private MapMarkerScale MarkerRule
		{
			get
			{
				return _markerRule.Value;
			}
		}

		/// <inheritdoc />
		protected override IMapSpatialElement CreateElement(SpatialData data, int index)
		{
			IExpressionEvaluatorService evaluator = data.Scope;
			// The 'as' cast yields null when the data's template is not a MapMarkerTemplate, which
			// falls back to the layer template with the rules applied.
			MapMarkerTemplate template = (data is IMapSpatialTemplates) ? ((IMapSpatialTemplates)data).Template as MapMarkerTemplate : null;
			bool useTemplateOnly = template != null;
			template = useTemplateOnly ? template : _layer.MapPointTemplate;
			// With a per-item template the layer rules are dropped, so that template alone defines
			// the marker.
			MapColorScaleBase colorRule = useTemplateOnly ? null : ColorRule;
			MapSizeSteps sizeRule = useTemplateOnly ? null : SizeRule;
			MapMarkerScale markerRule = useTemplateOnly ? null : MarkerRule;

			// Lazy defers expression evaluation until the renderer reads the value; offsets pass 0
			// as the evaluation default.
			Lazy<bool> isHidden = new Lazy<bool>(() => evaluator.Evaluate<bool>(template.Hidden));
			Lazy<double> offsetX = new Lazy<double>(() => evaluator.Evaluate(template.OffsetX, 0d));
			Lazy<double> offsetY = new Lazy<double>(() => evaluator.Evaluate(template.OffsetY, 0d));
			// Names derive from the index, so index 3 gives "Point3" with marker "PointMarker3".
			MapPointElement element = new MapPointElement("Point" + index, data.Shape, isHidden, offsetX, offsetY,
				CreateMarker("PointMarker" + index, template, data.Scope, colorRule, sizeRule,
				markerRule), Transparency, ShadowIntensity)
			{
				DataElementName = template.DataElementName, DataElementOutput = RenderTools.ConvertRdlDataElementOutput(template.DataElementOutput, null)
			};
			// The label and data values are evaluated only for elements that produce data output,
			// which skips that work for NoOutput.
			if (element.DataElementOutput != GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput.NoOutput)
			{
				element.DataElementLabel = evaluator.Evaluate<string>(template.DataElementLabel);
				element.Values = GetElementDataValues(data);
			}
			return element;
		}

		/// <inheritdoc />
		public override IEnumerable<IMapColorScaleElement> ColorScaleElements
		{
			get
			{
				// Entries appear only when a color rule exists and asks to be shown; each range
				// becomes one entry, and all entries share one style built from the layer
				// template.
				if (ColorRule != null &&
					ColorRule.ShowInColorScale)
				{
					MapMarkerTemplate template = _layer.MapPointTemplate;
					IStyle style = (template.Style != null) ? StyleFactory.Create(template.Style, _layerScope) : null;
					// Select is deferred, so the ranges are read each time the returned sequence
					// is enumerated.
					return ColorRule.Ranges.Select(range =>
					{
						return new MapColorScaleElement(range.Start, range.Middle, range.End, style, range.Value, range.IsScalar);
					});
				}
				return Enumerable.Empty<IMapColorScaleElement>();
			}
		}

		/// <inheritdoc />
		public override IEnumerable<IMapLegendItem> ProcessLegend(IMapLegend legend)
		{
			MapMarkerTemplate template = _layer.MapPointTemplate;
			IStyle templateStyle = (template.Style != null) ? StyleFactory.Create(template.Style, _layerScope) : null;
			// The legend uses the template's size, with "5.25pt" passed as the evaluation default.
			string templateSize = _layerScope.EvaluateLength(template.Size, "5.25pt");
			MapMarkerStyle markerStyle = MapMarkerStyle.None;
			MapMarkerImageSource markerImage = null;
			if (template.MapMarker != null)
			{
				// Without a MapMarker the legend keeps style None and no image.
				markerStyle = _layerScope.Evaluate(template.MapMarker.MapMarkerStyle, MapMarkerStyle.None);
				MapMarkerImage image = template.MapMarker.MapMarkerImage;
				if (image != null)
				{
					markerImage = new MapMarkerImageSource(_imageLocator, _layerScope.Evaluate(image.Source, ImageSource.External),
						_layerScope.Evaluate<string>(image.MIMEType), _layerScope.Evaluate(image.Value),
						_layerScope.Evaluate(image.TransparentColor, "Transparent"),
						_layerScope.Evaluate(image.ResizeMode, MapImageResizeMode.AutoFit));
				}
			}

			MapLegendMarkerStyle legendStyle = EnumConverter2.Convert(markerStyle);
			// Union merges the color, size and marker rule items in that order and drops any items
			// that compare equal under their default equality.
			return Enumerable.Empty<IMapLegendItem>().Union(
				ProcessRule(legend.Name, ColorRule, legendStyle, markerImage, templateSize, templateStyle))
				.Union(ProcessRule(legend.Name, SizeRule, legendStyle, markerImage, templateSize, templateStyle))
				.Union(ProcessRule(legend.Name, MarkerRule, legendStyle, markerImage, templateSize, templateStyle));
		}

		/// <summary>
		/// Values come from the raw rule definitions rather than the lazily built rules, evaluated
		/// in the data item's scope, in color, size, marker order.
		/// </summary>
		private IEnumerable<KeyValuePair<string, object>> GetElementDataValues(SpatialData data)
		{
			if (_layer.MapPointRules == null)
			{
				return Enumerable.Empty<KeyValuePair<string, object>>();
			}

			return ProcessRuleDataValue(_layer.MapPointRules.MapColorRule, data.Scope)
				.Concat(ProcessRuleDataValue(_layer.MapPointRules.MapSizeRule, data.Scope))
				.Concat(ProcessRuleDataValue(_layer.MapPointRules.MapMarkerRule, data.Scope));
		}
	}
}
