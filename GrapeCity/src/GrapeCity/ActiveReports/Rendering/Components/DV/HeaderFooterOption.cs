/*
 * Adapts a header or footer model for the renderer. Height and alignment are forwarded from the
 * model on each read. The title is evaluated through the expression evaluator and turned into a
 * string. The two styles are built on first read by the style factory with that same evaluator and
 * then reused.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.PageReportModel.DV;
using HAlign = GrapeCity.DataVisualization.Options.HAlign;
using VAlign = GrapeCity.DataVisualization.Options.VAlign;

namespace GrapeCity.ActiveReports.Rendering.Components.DV
{
    /// <summary>
    /// Provides header or footer option config for the DV.
    /// </summary>
    public class HeaderFooterOption : IHeaderFooterOption
    {
        private readonly PageReportModel.DV.HeaderFooterOption _headerFooterOption;
        private readonly IExpressionEvaluatorService _expressionEvaluator;
        private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
        /// <summary>
        /// Style caches filled by the ??= getters; a null result from the factory leaves them
        /// empty, so the factory is called again next time.
        /// </summary>
        private IStyle _style;
        private IStyle _textStyle;
        /// <summary>
        /// Cached evaluated title. Once a non-null string is stored, later reads return it without
        /// evaluating again. If evaluation yields null, ?. skips ToString and nothing is cached, so
        /// the expression is evaluated again on the next read.
        /// </summary>
        private string _title;

        /// <summary>
        /// Instantiates <see cref="HeaderFooterOption"/>.
        /// </summary>
        /// <param name="headerFooterOption">Source <see cref="PageReportModel.DV.HeaderFooterOption"/>.</param>
        /// <param name="expressionEvaluator">Expression service to evaluate <see cref="HeaderFooterOption"/> expression.</param>
        /// <param name="styleEvaluatorFactory">Style service that creates <see cref="IStyle"/> instance.</param>
        public HeaderFooterOption(PageReportModel.DV.HeaderFooterOption headerFooterOption, IExpressionEvaluatorService expressionEvaluator,
            IStyleEvaluatorFactory styleEvaluatorFactory)
        {
            _headerFooterOption = headerFooterOption ?? throw new ArgumentNullException(nameof(headerFooterOption));
            _expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
            // Stored as given; only the style getters use it.
            _styleEvaluatorFactory = styleEvaluatorFactory;
        }

        /// <inheritdoc />
        public string Title => _title ??= _expressionEvaluator.Evaluate(_headerFooterOption.Title)?.ToString();

        /// <inheritdoc />
        public double? Height => _headerFooterOption.Height;

        /// <inheritdoc />
        public HAlign HAlign => _headerFooterOption.HAlign;

        /// <inheritdoc />
        public VAlign VAlign => _headerFooterOption.VAlign;

        /// <inheritdoc />
        public IStyle TextStyle => _textStyle ??= _styleEvaluatorFactory.CreateStyleEvaluator(_headerFooterOption.TextStyle, _expressionEvaluator);

        /// <inheritdoc />
        public IStyle Style => _style ??= _styleEvaluatorFactory.CreateStyleEvaluator(_headerFooterOption.Style, _expressionEvaluator);
    }
}
