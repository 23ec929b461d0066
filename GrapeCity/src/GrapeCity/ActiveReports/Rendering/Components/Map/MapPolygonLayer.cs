/*
 * Turns each spatial data item of a map layer into a polygon element, and supplies the layer's
 * color-scale and legend entries. Four rule objects are built on first use from the layer
 * definition and shared by CreateElement, ColorScaleElements and ProcessLegend: fill color for
 * polygons, and color, size and marker for center points. When a data item carries its own polygon
 * or marker template, CreateElement uses that template and skips the matching rules. Most element
 * properties are wrapped in Lazy, so their expressions are evaluated against the item's scope only
 * when a property is read.
 */
namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
    using GrapeCity.ActiveReports.PageReportModel;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
    using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
    using GrapeCity.ActiveReports.Rendering.Components.Map.Data;
    using GrapeCity.ActiveReports.Rendering.Tools;
    using GrapeCity.ActiveReports.Core.Rendering;
    using GrapeCity.ActiveReports.Core.Rendering.Expressions;
    using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class MapPolygonLayer : MapVectorLayer
    {
        private readonly GrapeCity.ActiveReports.PageReportModel.MapPolygonLayer _layer;
        private readonly IExpressionEvaluatorService _layerScope;
        private readonly IMapImageLocator _imageLocator;

        /// <summary>
        /// Each Lazy runs CreateRule at most once, on first read. The result is null when the layer
        /// has no matching rule group.
        /// </summary>
        private readonly Lazy<GrapeCity.ActiveReports.Core.Rendering.Internal.MapColorScaleBase> _colorRule;
        private readonly Lazy<GrapeCity.ActiveReports.Core.Rendering.Internal.MapColorScaleBase> _centerColorRule;
        private readonly Lazy<GrapeCity.ActiveReports.Core.Rendering.Internal.MapSizeSteps> _centerSizeRule;
        private readonly Lazy<GrapeCity.ActiveReports.Core.Rendering.Internal.MapMarkerScale> _centerMarkerRule;

        public MapPolygonLayer(GrapeCity.ActiveReports.PageReportModel.MapPolygonLayer layer, IExpressionEvaluatorService layerScope, ISpatialDataProvider dataProvider,
            IStyleFactory styleFactory, IMapImageLocator imageLocator, IActionFactory actionFactory, Lazy<double> shadowIntensity)
            : base(layer, layerScope, dataProvider, styleFactory, imageLocator, actionFactory, shadowIntensity)
        {
            _layer = layer;
            _layerScope = layerScope;
            _imageLocator = imageLocator;

            _colorRule = new Lazy<GrapeCity.ActiveReports.Core.Rendering.Internal.MapColorScaleBase>(() =>
            {
                // A null MapPolygonRules leaves the fill color rule null. A null
                // MapCenterPointRules makes all three center-point rules below null.
                if (_layer.MapPolygonRules == null) return null;
                return CreateRule(_layer.MapPolygonRules.MapColorRule, layerScope);
            });
            _centerColorRule = new Lazy<GrapeCity.ActiveReports.Core.Rendering.Internal.MapColorScaleBase>(() =>
            {
                if (_layer.MapCenterPointRules == null) return null;
                return CreateRule(_layer.MapCenterPointRules.MapColorRule, layerScope);
            });
            _centerSizeRule = new Lazy<GrapeCity.ActiveReports.Core.Rendering.Internal.MapSizeSteps>(() =>
            {
                if (_layer.MapCenterPointRules == null) return null;
                return CreateRule(_layer.MapCenterPointRules.MapSizeRule, layerScope);
            });
            _centerMarkerRule = new Lazy<GrapeCity.ActiveReports.Core.Rendering.Internal.MapMarkerScale>(() =>
            {
                if (_layer.MapCenterPointRules == null) return null;
                return CreateRule(_layer.MapCenterPointRules.MapMarkerRule, layerScope);
            });
        }

        private GrapeCity.ActiveReports.Core.Rendering.Internal.MapColorScaleBase ColorRule => _colorRule.Value;

        private GrapeCity.ActiveReports.Core.Rendering.Internal.MapColorScaleBase CenterColorRule => _centerColorRule.Value;

        private GrapeCity.ActiveReports.Core.Rendering.Internal.MapSizeSteps CenterSizeRule => _centerSizeRule.Value;

        private GrapeCity.ActiveReports.Core.Rendering.Internal.MapMarkerScale CenterMarkerRule => _centerMarkerRule.Value;

        protected override IMapSpatialElement CreateElement(SpatialData data, int index)
        {
            var scope = data.Scope;
            // If the data implements IMapSpatialTemplates and carries a MapPolygonTemplate, that
            // template replaces the layer template. The next line then sets skipRules to true, so
            // colorRule is null and the item's own style is applied without a rule lookup.
            var template = data is GrapeCity.ActiveReports.Core.Rendering.Internal.IMapSpatialTemplates f && f.Template is MapPolygonTemplate newTemplate ? newTemplate : _layer.MapPolygonTemplate;
            var skipRules = data is GrapeCity.ActiveReports.Core.Rendering.Internal.IMapSpatialTemplates t && t.Template is MapPolygonTemplate;
            var colorRule = skipRules ? null : ColorRule;

            // Resolves to null when the template has no Style. Otherwise the created style's
            // background is replaced by the value LookupRuleValue finds for this item's scope,
            // with the style's own BackgroundColor passed in as the base.
            var style = new Lazy<IStyle>(()=> 
            { 
                var st = StyleFactory.Create(template.Style, scope);
                return template.Style != null
                    ? new GrapeCity.ActiveReports.Core.Rendering.Internal.StyleOverride(st, LookupRuleValue(colorRule, scope, st.BackgroundColor))
                    : null;
            });
            // The second argument to Evaluate is the default used for each property: offsets 0,
            // scale 1, placement MiddleCenter, and ShowLabel Auto, which ConvertLabelVisibility
            // maps to MapPolygonLabelVisibility.
            var hidden = new Lazy<bool>(() => scope.Evaluate<bool>(template.Hidden));
            var offsetX = new Lazy<double>(() => scope.Evaluate(template.OffsetX, 0d));
            var offsetY = new Lazy<double>(() => scope.Evaluate(template.OffsetY, 0d));
            var scale = new Lazy<double>(() => scope.Evaluate(template.ScaleFactor, 1d));
            var label = new Lazy<string>(() => scope.Evaluate<string>(template.Label));
            var toolTip = new Lazy<string>(() => scope.Evaluate<string>(template.ToolTip));
            var centerOffsetX = new Lazy<double>(() => scope.Evaluate(template.CenterPointOffsetX, 0d));
            var centerOffsetY = new Lazy<double>(() => scope.Evaluate(template.CenterPointOffsetY, 0d));
            var labelPlacement = new Lazy<MapPolygonLabelPlacement>(() => scope.Evaluate(template.LabelPlacement, MapPolygonLabelPlacement.MiddleCenter));
            var labelVisibility = new Lazy<MapPolygonLabelVisibility>(() => ConvertLabelVisibility(scope.Evaluate(template.ShowLabel, MapPolygonTemplate.PolygonShowLabel.Auto)));

            // The center-point marker follows the same substitution. A per-item MarkerTemplate
            // replaces MapCenterPointTemplate and turns off all three center-point rules at once.
            var marker = data is GrapeCity.ActiveReports.Core.Rendering.Internal.IMapSpatialTemplates z && z.MarkerTemplate is MapMarkerTemplate markerTemplate ? markerTemplate : _layer.MapCenterPointTemplate;
            var markerSkipRules = data is GrapeCity.ActiveReports.Core.Rendering.Internal.IMapSpatialTemplates y && y.MarkerTemplate is MapMarkerTemplate;
            var markerColorRule = markerSkipRules ? null : CenterColorRule;
            var markerSizeRule = markerSkipRules ? null : CenterSizeRule;
            var markerMarkerRule = markerSkipRules ? null : CenterMarkerRule;
            // Names come from the item index; index 3 gives "PolygonMarker3" for the marker and
            // "Polygon3" for the polygon.
            var mark = CreateMarker($"PolygonMarker{index}", marker, scope, markerColorRule, markerSizeRule, markerMarkerRule);
            // The marker takes its action from the marker template, while the polygon element
            // below takes its action from the polygon template.
            mark.Action = CreateAction(marker, scope);
            
            var element = new GrapeCity.ActiveReports.Core.Rendering.Internal.MapPolygonElement(
                $"Polygon{index}", data.Shape, style, hidden, offsetX, offsetY, scale, labelVisibility, label, labelPlacement, toolTip, centerOffsetX, centerOffsetY, mark, Transparency, ShadowIntensity)
            {
                Action = CreateAction(template, scope),
                DataElementName = template.DataElementName,
                DataElementOutput = RenderTools.ConvertRdlDataElementOutput(template.DataElementOutput, null)
            };
            // DataElementLabel and Values are evaluated only when the element produces data
            // output. With NoOutput they stay unset, and the base class then reports Values as
            // empty.
            if (element.DataElementOutput != DataElementOutput.NoOutput)
            {
                element.DataElementLabel = scope.Evaluate<string>(template.DataElementLabel);
                element.Values = GetElementDataValues(data);
            }

            return element;
        }

        /// <summary>
        /// Uses the layer's own polygon template style evaluated in the layer scope, never a
        /// per-item template. The polygon color rule's ranges come first, then the center-point
        /// color rule's ranges. Each set is added only when its rule exists and ShowInColorScale is
        /// true, so with neither the sequence is empty.
        /// </summary>
        public override IEnumerable<IMapColorScaleElement> ColorScaleElements
        {
            get
            {
                var elements = Enumerable.Empty<IMapColorScaleElement>();
                var template = _layer.MapPolygonTemplate;
                var style = template.Style != null ? StyleFactory.Create(template.Style, _layerScope) : null;

                if (ColorRule != null && ColorRule.ShowInColorScale)
                {
                    elements = elements.Concat(ColorRule.Ranges.Select(a => new MapColorScaleElement(a.Start, a.Middle, a.End, style, a.Value, a.IsScalar)));
                }

                if (CenterColorRule != null && CenterColorRule.ShowInColorScale)
                {
                    elements = elements.Concat(CenterColorRule.Ranges.Select(a => new MapColorScaleElement(a.Start, a.Middle, a.End, style, a.Value, a.IsScalar)));
                }

                return elements;
            }
        }

        /// <summary>
        /// Polygon color entries are drawn with a Rectangle marker and no image or size. The three
        /// center-point rules share the marker style, image, size and style taken from
        /// MapCenterPointTemplate. Union drops entries that compare equal, so a repeated item
        /// appears once.
        /// </summary>
        public override IEnumerable<IMapLegendItem> ProcessLegend(IMapLegend legend)
        {
            var elements = Enumerable.Empty<IMapLegendItem>();

            var polygonTemplate = _layer.MapPolygonTemplate;
            var polygonMarker = MapLegendMarkerStyle.Rectangle;
            var polygonStyle = polygonTemplate.Style != null ? StyleFactory.Create(polygonTemplate.Style, _layerScope) : null;

            var markerTemplate = _layer.MapCenterPointTemplate;
            var markerStyle = markerTemplate.Style != null ? StyleFactory.Create(markerTemplate.Style, _layerScope) : null;
            
            // The marker size falls back to "5.25pt" when the template's Size expression gives no
            // value.
            var markerSize = _layerScope.EvaluateLength(markerTemplate.Size, "5.25pt");
            var legendStyle = MapMarkerStyle.None;
            IMapMarkerImage image = null;
            // Without a MapMarker, the legend style stays None and no image is passed to
            // ProcessRule.
            if (markerTemplate.MapMarker != null)
            {
                legendStyle = _layerScope.Evaluate(markerTemplate.MapMarker.MapMarkerStyle, MapMarkerStyle.None);

                var mi = markerTemplate.MapMarker.MapMarkerImage;
                if (mi != null)
                {
                    // Falls back to ImageSource.External, a "Transparent" transparent color and
                    // AutoFit resize mode when those expressions give no value.
                    image = new GrapeCity.ActiveReports.Core.Rendering.Internal.MapMarkerImageSource(_imageLocator, _layerScope.Evaluate(mi.Source, ImageSource.External),
                        _layerScope.Evaluate<string>(mi.MIMEType), _layerScope.Evaluate(mi.Value),
                        _layerScope.Evaluate(mi.TransparentColor, "Transparent"), _layerScope.Evaluate(mi.ResizeMode, MapImageResizeMode.AutoFit));
                }
            }

            var markStyle = GrapeCity.ActiveReports.Core.Rendering.Internal.EnumConverter2.Convert(legendStyle);
            var colors = ProcessRule(legend.Name, ColorRule, polygonMarker, null, (string)null, polygonStyle);
            var centerColors = ProcessRule(legend.Name, CenterColorRule, markStyle, image, markerSize, markerStyle);
            var centerSizes = ProcessRule(legend.Name, CenterSizeRule, markStyle, image, markerSize, markerStyle);
            var centerMarkers = ProcessRule(legend.Name, CenterMarkerRule, markStyle, image, markerSize, markerStyle);

            elements = elements.Union(colors);
            elements = elements.Union(centerColors);
            elements = elements.Union(centerSizes);
            elements = elements.Union(centerMarkers);

            return elements;
        }

        /// <summary>
        /// Reads the rule definitions straight from the layer, whether or not the item supplied its
        /// own templates. Values are evaluated in the item's scope in this order: polygon color,
        /// then center-point color, size and marker.
        /// </summary>
        private IEnumerable<KeyValuePair<string, object>> GetElementDataValues(SpatialData a)
        {
            var result = _layer.MapPolygonRules == null ? Enumerable.Empty<KeyValuePair<string, object>>() :
                ProcessRuleDataValue(_layer.MapPolygonRules.MapColorRule, a.Scope);
            if (_layer.MapCenterPointRules != null)
            {
                result = result.Concat(ProcessRuleDataValue(_layer.MapCenterPointRules.MapColorRule, a.Scope))
                    .Concat(ProcessRuleDataValue(_layer.MapCenterPointRules.MapSizeRule, a.Scope))
                    .Concat(ProcessRuleDataValue(_layer.MapCenterPointRules.MapMarkerRule, a.Scope));
            }
            return result;
        }

        /// <summary>
        /// Maps the template's Auto, False and True to Auto, Hidden and Visible. Any other value
        /// throws NotSupportedException.
        /// </summary>
        private MapPolygonLabelVisibility ConvertLabelVisibility(MapPolygonTemplate.PolygonShowLabel a)
        {
            switch (a)
            {
                case MapPolygonTemplate.PolygonShowLabel.Auto:
                    return MapPolygonLabelVisibility.Auto;
                case MapPolygonTemplate.PolygonShowLabel.False:
                    return MapPolygonLabelVisibility.Hidden;
                case MapPolygonTemplate.PolygonShowLabel.True:
                    return MapPolygonLabelVisibility.Visible;
            }

            throw new NotSupportedException();
        }
    }
}
