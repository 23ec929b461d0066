/*
 * Presents a chart text configuration from the page-report model through ITextConfig for
 * rendering. Line position, offset, overlap handling, text position and the template are passed
 * through unchanged. The text style and the connecting-line style are each built into a style
 * evaluator on first read and cached separately. Both style evaluators share the one required
 * expression evaluator.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using System;
using Cfg = GrapeCity.ActiveReports.PageReportModel.DV;
using LinePosition = GrapeCity.DataVisualization.Options.LinePosition;
using OverlappingLabels = GrapeCity.DataVisualization.Options.OverlappingLabels;
using TextPosition = GrapeCity.DataVisualization.Options.TextPosition;

namespace GrapeCity.ActiveReports.Rendering.Components.DV
{
    public class TextConfig : ITextConfig
    {
        private readonly Cfg.TextConfig _textConfig;
        private readonly IExpressionEvaluatorService _expressionEvaluator;
        private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
        private GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle _style;
        /// <summary>
        /// Kept separate from _style so the connecting line and the text keep independent style
        /// evaluators.
        /// </summary>
        private GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle _connectingLine;

        public TextConfig(Cfg.TextConfig textConfig, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
        {
            _textConfig = textConfig ?? throw new ArgumentNullException(nameof(textConfig));
            _expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
            _styleEvaluatorFactory = styleEvaluatorFactory;
        }

        /// <summary>
        /// Built lazily from the model's ConnectingLine style. Later reads return the same
        /// instance.
        /// </summary>
        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle ConnectingLine => _connectingLine ?? (_connectingLine = _styleEvaluatorFactory.CreateStyleEvaluator(_textConfig.ConnectingLine, _expressionEvaluator));

        public LinePosition LinePosition => _textConfig.LinePosition;

        public double Offset => _textConfig.Offset;

        public OverlappingLabels OverlappingLabels => _textConfig.OverlappingLabels;

        public TextPosition TextPosition => _textConfig.TextPosition;

        /// <summary>
        /// The raw template text; it is not passed through the expression evaluator here.
        /// </summary>
        public string Template => _textConfig.Template;

        /// <summary>
        /// Created on first read from the model's text style and reused afterwards.
        /// </summary>
        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle Style => _style ?? (_style = _styleEvaluatorFactory.CreateStyleEvaluator(_textConfig.Style, _expressionEvaluator));

    }
}
