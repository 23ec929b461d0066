/*
 * Exposes a map color scale title's caption and style to the renderer by reading the report
 * model's title definition on demand: the caption expression is evaluated to a string, and the
 * style is built by the style factory using the same evaluator.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using IStyleFactory = GrapeCity.ActiveReports.Rendering.Components.Map.IStyleFactory;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class ColorScaleTitle : IMapColorScaleTitle
    {
        /// <summary>
        /// Each value is computed once, on first read, and every later read returns that cached
        /// result.
        /// </summary>
        private readonly Lazy<string> _caption;
        private readonly Lazy<Extensibility.Rendering.Components.IStyle> _style;

        public ColorScaleTitle(MapColorScaleTitle mapColorScaleTitle, IExpressionEvaluatorService evaluator, IStyleFactory styleFactory)
        {
            _caption = new Lazy<string>(() => (string)evaluator.Evaluate(mapColorScaleTitle.Caption));
            _style = new Lazy<Extensibility.Rendering.Components.IStyle>(() => styleFactory.Create(mapColorScaleTitle.Style, evaluator));
        }

        public string Caption => _caption.Value;

        public Extensibility.Rendering.Components.IStyle Style => _style.Value;
    }
}
