/*
 * Exposes a map title for rendering. The constructor copies the name once. Angle, text and text
 * shadow offset are evaluated lazily through the evaluator, with 0.0, an empty string and "0pt" as
 * their fallback defaults. All other arguments, including the action factory, go to the base
 * class.
 */
using System;

using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class MapTitleItem : GrapeCity.ActiveReports.Rendering.Components.Map.MapDockableSubItem, IMapTitle
	{
        private readonly Lazy<double> _angle; private readonly Lazy<string> _text; private readonly Lazy<GrapeCity.ActiveReports.PageReportModel.Length> _textShadowOffset;

        public MapTitleItem(GrapeCity.ActiveReports.PageReportModel.MapTitle definition, GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService evaluator, GrapeCity.ActiveReports.Rendering.Components.Map.IStyleFactory styleFactory, GrapeCity.ActiveReports.Rendering.Components.Map.IActionFactory actionFactory, Lazy<double> shadowIntensity) : base(definition, evaluator, styleFactory, actionFactory, shadowIntensity)
        {
            // Read straight from the definition rather than evaluated as an expression, so it is
            // fixed at construction.
            Name = definition.Name;
            // Each Lazy captures the definition and evaluator, so its expression runs only on the
            // first read of the matching property.
            _angle = new Lazy<double>(() => evaluator.Evaluate(definition.Angle, 0.0)); _text = new Lazy<string>(() => evaluator.Evaluate(definition.Text, "")); _textShadowOffset = new Lazy<GrapeCity.ActiveReports.PageReportModel.Length>(() => evaluator.EvaluateLength(definition.TextShadowOffset, "0pt"));
        }
        public string Name { get; private set; }
        public double Angle { get { return _angle.Value; } }
        public string Text { get { return _text.Value; } }
        public GrapeCity.ActiveReports.PageReportModel.Length TextShadowOffset { get { return _textShadowOffset.Value; } }
    }
}
