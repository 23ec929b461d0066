/*
 * Turns a report-model polygon layer into rendered polygon elements, and produces legend items and
 * colour-scale entries from the layer's rules. For each spatial data item, CreateElement picks
 * that item's own polygon or marker template when it has one; otherwise it uses the layer template
 * together with the layer's colour, size and marker rules. Rule bindings are built lazily, at most
 * once per layer instance, and shared by every element the layer creates. Most element properties
 * are wrapped in Lazy, so their expressions are evaluated against the item's own scope only when
 * the renderer reads them.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class MapPolygonLayer : MapVectorLayer
	{
		#region Fields (7) 

		private readonly GrapeCity.ActiveReports.PageReportModel.MapPolygonLayer _layer;
		private readonly GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService _layerScope;
		private readonly IMapImageLocator _imageLocator;
		/// <summary>
		/// Each binding is null when its rules group (MapPolygonRules or MapCenterPointRules) is
		/// missing from the layer. Otherwise it is created from the layer scope on first access.
		/// </summary>
		private readonly Lazy<ColorRuleBinding> _colorRule;
		private readonly Lazy<ColorRuleBinding> _centerColorRule;
		private readonly Lazy<MapSizeRuleLengths> _centerSizeRule;
		private readonly Lazy<MarkerRuleBinding> _centerMarkerRule;

		#endregion Fields 

		#region Constructors (1) 

		public MapPolygonLayer(GrapeCity.ActiveReports.PageReportModel.MapPolygonLayer layer, GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService layerScope, ISpatialDataProvider dataProvider, IStyleFactory styleFactory, IMapImageLocator imageLocator, IActionFactory actionFactory, Lazy<double> shadowIntensity)
			: base(layer, layerScope, dataProvider, styleFactory, imageLocator, actionFactory, shadowIntensity)
		{
			_layer = layer;
			_layerScope = layerScope;
			_imageLocator = imageLocator;
			// The lambdas read _layer, so the field must be assigned before any Value is
			// requested; it is set just above.
			_colorRule = new Lazy<ColorRuleBinding>(() => _layer.MapPolygonRules == null ?
				null : CreateRule(_layer.MapPolygonRules.MapColorRule, layerScope));
			_centerColorRule = new Lazy<ColorRuleBinding>(() => _layer.MapCenterPointRules == null ?
				null : CreateRule(_layer.MapCenterPointRules.MapColorRule, layerScope));
			_centerSizeRule = new Lazy<MapSizeRuleLengths>(() => _layer.MapCenterPointRules == null ?
				null : CreateRule(_layer.MapCenterPointRules.MapSizeRule, layerScope));
			_centerMarkerRule = new Lazy<MarkerRuleBinding>(() => _layer.MapCenterPointRules == null ?
				null : CreateRule(_layer.MapCenterPointRules.MapMarkerRule, layerScope));
		}

		#endregion Constructors 

		#region Properties (4) 

		private ColorRuleBinding ColorRule
		{
			get { return _colorRule.Value; }
		}

		private MarkerRuleBinding CenterMarkerRule
		{
			get { return _centerMarkerRule.Value; }
		}

		private ColorRuleBinding CenterColorRule
		{
			get { return _centerColorRule.Value; }
		}

		private MapSizeRuleLengths CenterSizeRule
		{
			get { return _centerSizeRule.Value; }
		}

		#endregion Properties 

		#region Methods (4) 

		// Protected Methods (1) 

		protected override Extensibility.Rendering.Components.Map.IMapSpatialElement CreateElement(SpatialData data, int index)
		{
			var evaluator = data.Scope;
			// A data item can carry its own template through IMapSpatialTemplates. Only a
			// MapPolygonTemplate counts; a template of any other type gives null, and the layer
			// template is used.
			var ownTemplate = data is IMapSpatialTemplates spatialTemplates ? spatialTemplates.Template as MapPolygonTemplate : null;
			var hasOwnTemplate = ownTemplate != null;
			var template = hasOwnTemplate ? ownTemplate : _layer.MapPolygonTemplate;
			// An element with its own template gets no layer colour rule, so its fill comes only
			// from that template's style.
			var colorRule = hasOwnTemplate ? (ColorRuleBinding)null : ColorRule;
			// The style is built on first use against the item's scope. Its background colour
			// comes from LookupRuleValue, which is given the rule (possibly null) and the base
			// style's background colour.
			Lazy<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle> style = new Lazy<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle>(() =>
			{
				var baseStyle = StyleFactory.Create(template.Style, evaluator);
				return template.Style == null ? null : new BackgroundColorStyle(baseStyle, LookupRuleValue(colorRule, evaluator, baseStyle.BackgroundColor));
			});
			// Defaults used when a template value is absent: offsets 0, label placement
			// MiddleCenter, ShowLabel Auto.
			Lazy<bool> hidden = new Lazy<bool>(() => evaluator.Evaluate<bool>(template.Hidden));
			Lazy<double> offsetX = new Lazy<double>(() => evaluator.Evaluate(template.OffsetX, 0d));
			Lazy<double> offsetY = new Lazy<double>(() => evaluator.Evaluate(template.OffsetY, 0d));
			Lazy<double> transparency = new Lazy<double>(() => evaluator.Evaluate(template.ScaleFactor, 1d));
			Lazy<string> label = new Lazy<string>(() => evaluator.Evaluate<string>(template.Label));
			Lazy<string> toolTip = new Lazy<string>(() => evaluator.Evaluate<string>(template.ToolTip));
			Lazy<double> centerPointOffsetX = new Lazy<double>(() => evaluator.Evaluate(template.CenterPointOffsetX, 0d));
			Lazy<double> centerPointOffsetY = new Lazy<double>(() => evaluator.Evaluate(template.CenterPointOffsetY, 0d));
			Lazy<MapPolygonLabelPlacement> labelPlacement = new Lazy<MapPolygonLabelPlacement>(() => evaluator.Evaluate(template.LabelPlacement, MapPolygonLabelPlacement.MiddleCenter));
			// ConvertLabelVisibility throws NotSupportedException for any ShowLabel value other
			// than Auto, Hidden or Visible, and the exception surfaces when labelVisibility is
			// first read.
			Lazy<MapPolygonLabelVisibility> labelVisibility = new Lazy<MapPolygonLabelVisibility>(() => ConvertLabelVisibility(evaluator.Evaluate(template.ShowLabel, GrapeCity.ActiveReports.PageReportModel.MapPolygonTemplate.PolygonShowLabel.Auto)));

			// A per-item marker template works like the polygon template: when present, it
			// disables all three center-point rules for this element.
			var ownMarkerTemplate = data is IMapSpatialTemplates markerTemplates ? markerTemplates.MarkerTemplate as MapMarkerTemplate : null;
			var hasOwnMarkerTemplate = ownMarkerTemplate != null;
			var markertemplate = hasOwnMarkerTemplate ? ownMarkerTemplate : _layer.MapCenterPointTemplate;
			var centerColorRule = hasOwnMarkerTemplate ? (ColorRuleBinding)null : CenterColorRule;
			var centerSizeRule = hasOwnMarkerTemplate ? (MapSizeRuleLengths)null : CenterSizeRule;
			var centerMarkerRule = hasOwnMarkerTemplate ? (MarkerRuleBinding)null : CenterMarkerRule;
			// Names come from the index; for index 3 they are "PolygonMarker3" and "Polygon3".
			var mapMarker = CreateMarker($"PolygonMarker{index}", markertemplate, evaluator, centerColorRule, centerSizeRule, centerMarkerRule);
			mapMarker.Action = CreateAction(markertemplate, evaluator);
			// The layer-level Transparency and ShadowIntensity are passed alongside the element's
			// own lazy values.
			var polygon = new MapPolygonElement($"Polygon{index}", data.Shape, style, hidden, offsetX, offsetY, transparency, labelVisibility, label, labelPlacement, toolTip, centerPointOffsetX, centerPointOffsetY, mapMarker, Transparency, ShadowIntensity)
			{
				Action = CreateAction(template, evaluator),
				DataElementName = template.DataElementName,
				DataElementOutput = RenderTools.ConvertRdlDataElementOutput(template.DataElementOutput, null)
			};
			// With NoOutput, DataElementLabel stays null and Values reports an empty sequence.
			if (polygon.DataElementOutput != DataElementOutput.NoOutput)
			{
				// Unlike the lazy properties above, the label is evaluated immediately.
				polygon.DataElementLabel = evaluator.Evaluate<string>(template.DataElementLabel);
				polygon.Values = GetElementDataValues(data);
			}
			return polygon;
		}

		/// <summary>
		/// Gathers rule data values for export. It takes the polygon colour rule first, then, only
		/// when center-point rules exist, the center colour, size and marker rules, in that order.
		/// An empty sequence is the start when polygon rules are missing.
		/// </summary>
		private IEnumerable<KeyValuePair<string, object>> GetElementDataValues(SpatialData data)
		{
			var values = _layer.MapPolygonRules == null ? Enumerable.Empty<KeyValuePair<string, object>>()
				: ProcessRuleDataValue(_layer.MapPolygonRules.MapColorRule, data.Scope);
			if (_layer.MapCenterPointRules != null)
			{
				// Concat is deferred, so nothing is enumerated until the caller reads Values.
				values = values.Concat(ProcessRuleDataValue(_layer.MapCenterPointRules.MapColorRule, data.Scope))
					.Concat(ProcessRuleDataValue(_layer.MapCenterPointRules.MapSizeRule, data.Scope))
					.Concat(ProcessRuleDataValue(_layer.MapCenterPointRules.MapMarkerRule, data.Scope));
			}
			return values;
		}

		/// <summary>
		/// Polygon colour-rule items always use a Rectangle marker with the polygon style.
		/// Center-point rule items use the center template's marker style, image, size (default
		/// "5.25pt") and style, all evaluated in the layer scope. Union drops items that are equal
		/// to ones already produced.
		/// </summary>
		public override IEnumerable<IMapLegendItem> ProcessLegend(IMapLegend legend)
		{
			var template = _layer.MapPolygonTemplate;
			MapLegendMarkerStyle markerStyle = MapLegendMarkerStyle.Rectangle;
			var markerStyle1 = template.Style != null ? StyleFactory.Create(template.Style, _layerScope) : null;
			IMapMarkerImage markerImage = null;
			var markerTemplate = _layer.MapCenterPointTemplate;
			var markerTemplateStyle1 = markerTemplate.Style != null ? StyleFactory.Create(markerTemplate.Style, _layerScope) : null;
			string markerSize = _layerScope.EvaluateLength(markerTemplate.Size, "5.25pt");
			MapMarkerStyle mapMarkerStyle = MapMarkerStyle.None;
			
			// Without a MapMarker, the legend marker style is None and no image is used.
			if (markerTemplate.MapMarker != null)
			{
				mapMarkerStyle = _layerScope.Evaluate(markerTemplate.MapMarker.MapMarkerStyle, MapMarkerStyle.None);
				// Only a MapMarkerImage yields an image. Its defaults are Source External,
				// TransparentColor "Transparent" and ResizeMode AutoFit.
				if (markerTemplate.MapMarker.MapMarkerImage is MapMarkerImage mapMarkerImage)
				{
					markerImage = new MapMarkerImage2(_imageLocator,
						_layerScope.Evaluate(mapMarkerImage.Source, ImageSource.External),
						_layerScope.Evaluate<string>(mapMarkerImage.MIMEType), _layerScope.Evaluate(mapMarkerImage.Value),
						_layerScope.Evaluate(mapMarkerImage.TransparentColor, "Transparent"),
						_layerScope.Evaluate(mapMarkerImage.ResizeMode, MapImageResizeMode.AutoFit)
					);
				}
			}

			MapLegendMarkerStyle convertedMarkerStyle = LegendMarkerStyleConverter.Convert(mapMarkerStyle);
			return Enumerable.Empty<IMapLegendItem>()
				.Union(ProcessRule<string>(legend.Name, ColorRule, markerStyle, null, null, markerStyle1))
				.Union(ProcessRule<string>(legend.Name, CenterColorRule, convertedMarkerStyle, markerImage, markerSize, markerTemplateStyle1))
				.Union(ProcessRule<GrapeCity.ActiveReports.PageReportModel.Length>(legend.Name, CenterSizeRule, convertedMarkerStyle, markerImage, markerSize, markerTemplateStyle1))
				.Union(ProcessRule(legend.Name, CenterMarkerRule, convertedMarkerStyle, markerImage, markerSize, markerTemplateStyle1));
		}

		/// <summary>
		/// Concatenates the ranges of the polygon colour rule and then the center colour rule, each
		/// only when the rule exists and ShowInColorScale is true. Both sets use the polygon
		/// template style. For example, a polygon rule with three ranges and a hidden center rule
		/// yields three elements.
		/// </summary>
		public override IEnumerable<IMapColorScaleElement> ColorScaleElements
		{
			get
			{
				var elements = Enumerable.Empty<IMapColorScaleElement>();
				var polygonTemplate = _layer.MapPolygonTemplate;
				IStyle polygonStyle = polygonTemplate.Style != null ? StyleFactory.Create(polygonTemplate.Style, _layerScope) : null;
				// Reading ColorRule here may be what first creates the binding.
				if (ColorRule != null && ColorRule.ShowInColorScale)
				{
					elements = elements.Concat(ColorRule.Ranges.Select(x => new MapColorScaleElement(x.Start, x.Middle,
						x.End, polygonStyle, x.Value, x.IsScalar)));
				}
				if (CenterColorRule != null && CenterColorRule.ShowInColorScale)
				{
					elements = elements.Concat(CenterColorRule.Ranges.Select(x => new MapColorScaleElement(x.Start, x.Middle,
						x.End, polygonStyle, x.Value, x.IsScalar)));
				}
				return elements;
			}
		}

		/// <summary>
		/// Maps the report-model ShowLabel enumeration one-to-one onto the rendering enumeration.
		/// </summary>
		private GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapPolygonLabelVisibility ConvertLabelVisibility(MapPolygonTemplate.PolygonShowLabel showLabel)
		{
			switch (showLabel)
			{
				case MapPolygonTemplate.PolygonShowLabel.Auto:
					return GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapPolygonLabelVisibility.Auto;
				case MapPolygonTemplate.PolygonShowLabel.Hidden:
					return GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapPolygonLabelVisibility.Hidden;
				case MapPolygonTemplate.PolygonShowLabel.Visible:
					return GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapPolygonLabelVisibility.Visible;
				default:
					throw new NotSupportedException();
			}
		}

		#endregion Methods 
	}
}
