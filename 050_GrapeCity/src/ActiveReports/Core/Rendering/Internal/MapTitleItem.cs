/*
 * Supplies a map title's rotation angle, text and text shadow offset on top of the shared dockable
 * sub-item behaviour. The name is copied straight from the MapTitle definition at construction.
 * The other three values wait in Lazy wrappers, so each expression is evaluated at most once per
 * instance, and only if its property is read.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class MapTitleItem : MapDockableSubItem, IMapTitle
    {
        private readonly Lazy<double> _angle;
        private readonly Lazy<string> _text;
        private readonly Lazy<Length> _textShadowOffset;
        private string _name;

        public MapTitleItem(
            MapTitle definition, 
            IExpressionEvaluatorService evaluator, 
            IStyleFactory styleFactory, 
            IActionFactory actionFactory, 
            Lazy<double> shadowIntensity) 
            : base(definition, evaluator, styleFactory, actionFactory, shadowIntensity)
        {
            Name = definition.Name;
            // Defaults passed to the evaluator are 0.0 for the angle, an empty string for the text
            // and "0pt" for the shadow offset.
            _angle = new Lazy<double>(() => evaluator.Evaluate(definition.Angle, 0.0));
            _text = new Lazy<string>(() => evaluator.Evaluate(definition.Text, ""));
            _textShadowOffset = new Lazy<Length>(() => evaluator.EvaluateLength(definition.TextShadowOffset, "0pt"));
        }

        public string Name
        {
            get => _name;
            private set => _name = value;
        }

        public double Angle => _angle.Value;

        public string Text => _text.Value;

        public Length TextShadowOffset => _textShadowOffset.Value;
    }
}
