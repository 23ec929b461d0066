/*
 * Builds renderable line elements for a map line layer from spatial data, and supplies the layer's
 * color-scale and legend entries. CreateElement turns one SpatialData and its index into an
 * element. Its style, width, label, offsets and other values are Lazy closures evaluated in that
 * item's scope. The color and size rules come from the layer's MapLineRules. Each rule is created
 * once, on first use, and is then shared by every element, color-scale entry and legend item. When
 * a data item carries its own MapLineTemplate, that template replaces the layer template, and both
 * rules are dropped for that item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Core.Rendering.Resources;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoJsonModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data;
using GrapeCity.ActiveReports.Rendering.Components.Map.ScaleConfiguration;
using RdlDataElementOutput = GrapeCity.ActiveReports.PageReportModel.DataElementOutput;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
	/// <summary>
	/// The description of geographic line required for MapLineLayer.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class MapLineLayer : MapVectorLayer
	{
		private readonly PageReportModel.MapLineLayer _layer;
		private readonly Lazy<ColorRuleBinding> _colorRule;
		private readonly Lazy<MapSizeRuleLengths> _sizeRule;
		private readonly IExpressionEvaluatorService _layerScope;

		ColorRuleBinding ColorRule => _colorRule.Value;
		MapSizeRuleLengths SizeRule => _sizeRule.Value;

		public MapLineLayer(PageReportModel.MapLineLayer layer, IExpressionEvaluatorService layerScope, ISpatialDataProvider dataProvider,
			IStyleFactory styleFactory, IMapImageLocator imageLocator, IActionFactory actionFactory, Lazy<double> shadowIntensity)
			:base(layer, layerScope, dataProvider, styleFactory, imageLocator, actionFactory, shadowIntensity)
		{
			_layer = layer;
			_layerScope = layerScope;
			// Both rules are built lazily and only once. When the layer has no MapLineRules, both
			// stay null, and that null is what the rule lookups and legend processing below
			// receive.
			_colorRule = new Lazy<ColorRuleBinding>(() => _layer.MapLineRules == null
				? null
				: CreateRule(_layer.MapLineRules.MapColorRule, layerScope));

			_sizeRule = new Lazy<MapSizeRuleLengths>(() => _layer.MapLineRules == null
				? null
				: CreateRule(_layer.MapLineRules.MapSizeRule, layerScope));
		}

		/// <inheritdoc />
		protected override IMapSpatialElement CreateElement(SpatialData data, int index)
		{
			// Data that carries its own MapLineTemplate through IMapSpatialTemplates is drawn from
			// that template alone. For such an item, colorRule and sizeRule are set to null before
			// any lookup, so the layer rules play no part in its color or width.
			var template = (data as IMapSpatialTemplates)?.Template as MapLineTemplate;
			var config = template != null;

			var shape = data.Shape;
			var template1 = config ? template : _layer.MapLineTemplate;
			var colorRule = config ? null : ColorRule;
			var sizeRule = config ? null : SizeRule;
			// The template style's own background color is passed to the color rule lookup, so the
			// rule's result for this item replaces it. When the template has no Style, the element
			// style is null.
			var style = new Lazy<IStyle>(() =>
				{
					var style1 = StyleFactory.Create(template1.Style, data.Scope);
					return template1.Style == null
						? null
						: new BackgroundColorStyle(style1, LookupRuleValue(colorRule, data.Scope, style1.BackgroundColor));
				});
				
			var hidden = new Lazy<bool>(() => data.Scope.Evaluate<bool>(template1.Hidden));
			var offsetX = new Lazy<double>(() => data.Scope.Evaluate(template1.OffsetX, 0d));
			var offsetY = new Lazy<double>(() => data.Scope.Evaluate(template1.OffsetY, 0d));
			var label = new Lazy<string>(() => data.Scope.Evaluate<string>(template1.Label));
			var toolTip = new Lazy<string>(() => data.Scope.Evaluate<string>(template1.ToolTip));
			// 3.75pt is passed as the default for the template Width, and the size rule lookup may
			// then replace the width per item. ProcessLegend passes the same default for its
			// marker size.
			var width = new Lazy<Length>(() => LookupRuleValue(sizeRule, data.Scope, (Length)data.Scope.EvaluateLength(template1.Width, "3.75pt")));
			var labelPlacement = new Lazy<MapLineLabelPlacement>(() => data.Scope.Evaluate(template1.LabelPlacement, MapLineLabelPlacement.Above));
			// Element names are "Line" plus the data index, so index 4 gives Line4. Transparency
			// and shadow intensity are the layer's own values, shared by all its lines.
			var element = new MapSpatialElementModel(
				"Line" + index,
				shape,
				style,
				hidden,
				offsetX,
				offsetY,
				width,
				label,
				labelPlacement,
				toolTip,
				Transparency,
				ShadowIntensity) { Action = CreateAction(template1, data.Scope), DataElementName = template1.DataElementName, DataElementOutput = RenderTools.ConvertRdlDataElementOutput(template1.DataElementOutput) };
			// The data label and the rule values are evaluated only for elements that produce data
			// output. With NoOutput, both stay unset.
			if (element.DataElementOutput != GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput.NoOutput)
			{
				element.DataElementLabel = data.Scope.Evaluate<string>(template1.DataElementLabel);
				element.Values = GetElementDataValues(data);
			}
			return element;
		}


		/// <inheritdoc />
		public override IEnumerable<IMapColorScaleElement> ColorScaleElements
		{
			get
			{
				// Only the color rule feeds the color scale, and only when ShowInColorScale is
				// set. Each rule range becomes one scale element. All of them share the layer
				// template's style, evaluated in the layer scope rather than in any item's scope.
				if (ColorRule != null && ColorRule.ShowInColorScale)
				{
					var mapLineTemplate = _layer.MapLineTemplate;
					var style = mapLineTemplate.Style != null ? StyleFactory.Create(mapLineTemplate.Style, _layerScope) : null;
					return ColorRule.Ranges.Select(x => new MapColorScaleElement(x.Start, x.Middle, x.End, style, x.Value, x.IsScalar));
				}

				return Enumerable.Empty<IMapColorScaleElement>();
			}
		}

		/// <inheritdoc />
		public override IEnumerable<IMapLegendItem> ProcessLegend(IMapLegend legend)
		{
			var mapLineTemplate = _layer.MapLineTemplate;
			const MapLegendMarkerStyle markerStyle = MapLegendMarkerStyle.Line;
			var style = mapLineTemplate.Style != null ? StyleFactory.Create(mapLineTemplate.Style, _layerScope) : null;
			var markerSize = _layerScope.EvaluateLength(mapLineTemplate.Width, "3.75pt");
			// Legend items from the color rule and then the size rule are combined with Union, so
			// any item equal to one already yielded is dropped. Every item uses a Line marker,
			// sized from the layer template width and drawn with the layer-scope style.
			return Enumerable.Empty<IMapLegendItem>()
				.Union(ProcessRule(legend.Name, ColorRule, markerStyle, null, (Length)markerSize, style))
				.Union(ProcessRule(legend.Name,
					SizeRule, 
					markerStyle,
					null,
					(Length)markerSize,
					style));
		}

		private IEnumerable<KeyValuePair<string, object>> GetElementDataValues(SpatialData data)
		{
			// Without MapLineRules there are no rule values to report. Otherwise the color rule's
			// values come first and the size rule's values follow, both read in this item's scope.
			if (_layer.MapLineRules == null)
			{
				return Enumerable.Empty<KeyValuePair<string, object>>();
			}
			return Enumerable.Concat(ProcessRuleDataValue(_layer.MapLineRules.MapColorRule, data.Scope),
				ProcessRuleDataValue(_layer.MapLineRules.MapSizeRule, data.Scope));
		}
	}
}
