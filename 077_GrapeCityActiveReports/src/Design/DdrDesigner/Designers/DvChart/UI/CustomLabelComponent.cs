/*
 * Wraps a chart CustomLabel as an ICustomLabel, passing its offsets through and exposing a style
 * that evaluates through the given evaluator.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    using System;
    using GrapeCity.ActiveReports.Core.Rendering;
    using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.PageReportModel;

    class CustomLabelComponent : ICustomLabel
    {
        readonly IExpressionEvaluatorService _expressionEvaluator;
        readonly CustomLabel _label;

        /// <summary>
        /// Both arguments are required; a null one is rejected with ArgumentNullException before
        /// any wrapper is built.
        /// </summary>
        public CustomLabelComponent(CustomLabel label, IExpressionEvaluatorService expressionEvaluator)
        {
            _label = label ?? throw new ArgumentNullException(nameof(label));
            _expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
            Style = new DesignStyle(label.Style, _expressionEvaluator);
        }

        public IStyle Style { get; }

        public Length OffsetX => _label.OffsetX;
        public Length OffsetY => _label.OffsetY;
        /// <summary>
        /// The text is shown through the expression's GetDisplayName rather than evaluated.
        /// </summary>
        public string Text => _label.Text.GetDisplayName();
    }
}
