/*
 * Turns each spatial data instance of a line layer into a line element whose properties are
 * evaluated lazily, and supplies the layer's color-scale blocks and legend items. Elements are
 * styled from the layer's line template. A data instance that carries its own line template
 * replaces it, and the layer's color and size rules are then not applied. Both rules are built
 * once, on first use, from the layer's line rules. Element creation, the color scale and the
 * legend all share them. Element expressions run in the data instance's own scope, and only when a
 * renderer reads the matching property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using MapLineElement = GrapeCity.ActiveReports.Core.Rendering.Internal.MapLineElement;
using IMapSpatialTemplates = GrapeCity.ActiveReports.Core.Rendering.Internal.IMapSpatialTemplates;
using MapColorScaleBase = GrapeCity.ActiveReports.Core.Rendering.Internal.MapColorScaleBase;
using MapSizeSteps = GrapeCity.ActiveReports.Core.Rendering.Internal.MapSizeSteps;
using StyleOverride = GrapeCity.ActiveReports.Core.Rendering.Internal.StyleOverride;
using IMapSpatialElement = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMapSpatialElement;
using SpatialData = GrapeCity.ActiveReports.Rendering.Components.Map.Data.SpatialData;
using ISpatialDataProvider = GrapeCity.ActiveReports.Rendering.Components.Map.Data.ISpatialDataProvider;
using MapLineTemplate = GrapeCity.ActiveReports.PageReportModel.MapLineTemplate;
using IExpressionEvaluatorService = GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService;
using IMapImageLocator = GrapeCity.ActiveReports.Rendering.Components.Interfaces.IMapImageLocator;
using IMapColorScaleElement = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMapColorScaleElement;
using IMapLegendItem = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMapLegendItem;
using IMapLegend = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMapLegend;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
    /// <summary>
    /// Data driven rendering of line layers.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class MapLineLayer : MapVectorLayer
    {
        private readonly GrapeCity.ActiveReports.PageReportModel.MapLineLayer _layer;

        /// <summary>
        /// Layer-level scope, used for the color scale and the legend, where no single data
        /// instance's scope applies.
        /// </summary>
        private readonly GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService _layerScope;

        private readonly Lazy<MapColorScaleBase> _colorRule;

        private readonly Lazy<MapSizeSteps> _sizeRule;

        public MapLineLayer(GrapeCity.ActiveReports.PageReportModel.MapLineLayer layer, IExpressionEvaluatorService layerScope, ISpatialDataProvider dataProvider, IStyleFactory styleFactory, IMapImageLocator imageLocator, IActionFactory actionFactory, Lazy<double> shadowIntensity) : base(layer, layerScope, dataProvider, styleFactory, imageLocator, actionFactory, shadowIntensity)
        {
            _layer = layer;
            _layerScope = layerScope;
            // Both rules stay null when the layer defines no line rules. Otherwise CreateRule
            // builds each one on the first read of ColorRule or SizeRule, and that result is
            // reused afterwards.
            _colorRule = new Lazy<MapColorScaleBase>(() => _layer.MapLineRules == null ? null : CreateRule(_layer.MapLineRules.MapColorRule, layerScope));
            _sizeRule = new Lazy<MapSizeSteps>(() => _layer.MapLineRules == null ? null : CreateRule(_layer.MapLineRules.MapSizeRule, layerScope));
        }

        private MapColorScaleBase ColorRule => _colorRule.Value;

        private MapSizeSteps SizeRule => _sizeRule.Value;

        /// <summary>
        /// Creates an element for the layer based on a data instance.
        /// </summary>
        /// <param name="data">The data to collect element properties from.</param>
        /// <param name="index">The index of the element.</param>
        /// <returns>The created element.</returns>
        protected override IMapSpatialElement CreateElement(SpatialData data, int index)
        {
            IExpressionEvaluatorService evaluator = data.Scope;
            // Only a data instance that implements IMapSpatialTemplates and holds a
            // MapLineTemplate overrides the layer template; a template of another type gives null
            // here.
            MapLineTemplate customTemplate = (data as IMapSpatialTemplates)?.Template as MapLineTemplate;
            bool hasCustomTemplate = customTemplate != null;
            MapLineTemplate template = hasCustomTemplate ? customTemplate : _layer.MapLineTemplate;
            // Null replaces both rules for overridden elements, so a custom template is never
            // combined with the layer's color or size rule.
            var colorRule = hasCustomTemplate ? null : ColorRule;
            var sizeRule = hasCustomTemplate ? null : SizeRule;
            var style = new Lazy<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle>(() =>
            {
                // The template style is evaluated in the instance's scope, and its background
                // color is the fallback handed to the color rule lookup. The whole result is null
                // when the template has no style.
                var innerStyle = StyleFactory.Create(template.Style, evaluator);
                return template.Style != null ?
                 new StyleOverride(innerStyle, LookupRuleValue(colorRule, evaluator, innerStyle.BackgroundColor)) : null;
            });
            // Each Lazy below evaluates one template expression in the instance's scope. The
            // second argument of Evaluate is the default: 0 for the offsets and Above for label
            // placement.
            var hidden = new Lazy<bool>(() => evaluator.Evaluate<bool>(template.Hidden));
            var offsetX = new Lazy<double>(() => evaluator.Evaluate(template.OffsetX, 0.0));
            var offsetY = new Lazy<double>(() => evaluator.Evaluate(template.OffsetY, 0.0));
            var label = new Lazy<string>(() => evaluator.Evaluate<string>(template.Label));
            var tooltip = new Lazy<string>(() => evaluator.Evaluate<string>(template.ToolTip));
            // Width starts from the template width, with 3.75pt as the default, and that length is
            // the fallback passed to the size rule lookup.
            var width = new Lazy<GrapeCity.ActiveReports.PageReportModel.Length>(() => LookupRuleValue<GrapeCity.ActiveReports.PageReportModel.Length>(sizeRule, evaluator, (GrapeCity.ActiveReports.PageReportModel.Length)evaluator.EvaluateLength(template.Width, "3.75pt")));
            var labelPlacement = new Lazy<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapLineLabelPlacement>(() => evaluator.Evaluate(template.LabelPlacement, GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapLineLabelPlacement.Above));

            // Element ids follow the data index; index 4 gives "Line4".
            var retVal = new MapLineElement("Line" + index, data.Shape, style, hidden, offsetX, offsetY, width, label, labelPlacement, tooltip, Transparency, ShadowIntensity)
            {
                Action = CreateAction(template, evaluator),
                DataElementName = template.DataElementName,
                DataElementOutput = RenderTools.ConvertRdlDataElementOutput(template.DataElementOutput, null)
            };

            // The data label and rule values are evaluated only for elements that emit data
            // output.
            if (retVal.DataElementOutput != GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput.NoOutput)
            {
                retVal.DataElementLabel = EvalServiceExtension.Evaluate<string>(evaluator, template.DataElementLabel);
                retVal.Values = GetElementDataValues(data);
            }

            return retVal;
        }

        /// <summary>
        /// Gets the color scale items for the layer, used for populating the legend.
        /// </summary>
        /// <remarks>
        /// These are the color scale blocks that show up in a color scale legend,
        /// not the legend items that show up in a categorical legend.
        /// </remarks>
        public override IEnumerable<IMapColorScaleElement> ColorScaleElements
        {
            get
            {
                // Color-scale blocks come only from a color rule flagged ShowInColorScale;
                // otherwise the sequence is empty.
                if (ColorRule != null && ColorRule.ShowInColorScale)
                {
                    var template = _layer.MapLineTemplate;
                    // The layer template's style is evaluated in the layer scope on each read of
                    // this property, and every block shares that one style object.
                    var style = template.Style != null ? StyleFactory.Create(template.Style, _layerScope) : null;
                    // Select is deferred, so one block per color rule range is built each time the
                    // sequence is enumerated.
                    return ColorRule.Ranges.Select(range => new MapColorScaleElement(range.Start, range.Middle, range.End, style, range.Value, range.IsScalar));
                }

                return Enumerable.Empty<IMapColorScaleElement>();
            }
        }

        /// <summary>
        /// Processes the legend for the layer, generating legend items.
        /// </summary>
        /// <param name="legend">The legend to process.</param>
        /// <returns>An enumerable of zero or more legend items.</returns>
        public override IEnumerable<IMapLegendItem> ProcessLegend(IMapLegend legend)
        {
            // The legend always uses the layer template and the layer scope, never a per-instance
            // custom template.
            var template = _layer.MapLineTemplate;

            var vectorMarkerStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapLegendMarkerStyle.Line;
            var style = template.Style != null ? StyleFactory.Create(template.Style, _layerScope) : null;
            // The template width, with the same 3.75pt default as elements, is the marker size
            // given to both rules' legend entries.
            var size = (GrapeCity.ActiveReports.PageReportModel.Length)EvalServiceExtension.EvaluateLength(_layerScope, template.Width, "3.75pt");
            // Color rule entries come first, then size rule entries. Union drops items that
            // compare equal, and the empty sequence only seeds the chain.
            return Enumerable.Empty<IMapLegendItem>().Union(ProcessRule<string>(legend.Name, ColorRule, vectorMarkerStyle, null, size, style)).Union(ProcessRule<GrapeCity.ActiveReports.PageReportModel.Length>(legend.Name, SizeRule, vectorMarkerStyle, null, size, style));
        }

        /// <summary>
        /// Collects the rule data values exported with an element: the color rule's values, then
        /// the size rule's, each evaluated in the instance's scope.
        /// </summary>
        private IEnumerable<KeyValuePair<string, object>> GetElementDataValues(SpatialData data)
        {
            // The layer's rules are read directly here, so instances with a custom template still
            // export rule values.
            if (_layer.MapLineRules == null)
            {
                return Enumerable.Empty<KeyValuePair<string, object>>();
            }

            return ProcessRuleDataValue(_layer.MapLineRules.MapColorRule, data.Scope).Concat(ProcessRuleDataValue(_layer.MapLineRules.MapSizeRule, data.Scope));
        }
    }
}
