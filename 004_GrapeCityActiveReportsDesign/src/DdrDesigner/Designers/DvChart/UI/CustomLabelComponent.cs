/*
 * Wraps a chart custom label for rendering. The constructor rejects a null label or evaluator and
 * builds the style once. The offsets read through to the label, and the text is the label's
 * display name rather than an evaluated value.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class CustomLabelComponent : ICustomLabel
    {
        private readonly IExpressionEvaluatorService _expressionEvaluator;
        private readonly CustomLabel _label;

        public CustomLabelComponent(CustomLabel label, IExpressionEvaluatorService expressionEvaluator)
        {
            // Both arguments are required. Style construction and every property read dereference
            // them.
            _label = label ?? throw new ArgumentNullException(nameof(label));
            _expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
            this.Style = new DesignStyle(label.Style, this._expressionEvaluator);
        }

        public IStyle Style { get; }
        public Length OffsetX => this._label.OffsetX;
        public Length OffsetY => this._label.OffsetY;
        /// <summary>
        /// Uses the label text's display name, so expressions are shown in that form instead of
        /// being evaluated.
        /// </summary>
        public string Text => this._label.Text.GetDisplayName();
    }
}
