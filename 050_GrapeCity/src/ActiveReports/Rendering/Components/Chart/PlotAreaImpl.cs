/*
 * Exposes a report-model plot area through `IPlotArea`. It offers two styles: the area style and
 * the series line style. Each style evaluator is built from its model style and the expression
 * evaluator on first read, and cached separately, so reading one does not build the other.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Components.Chart
{
    #region IPlotArea

    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class PlotAreaImpl : IPlotArea
    {
        private readonly GrapeCity.ActiveReports.PageReportModel.PlotArea _plotArea;
        private readonly IExpressionEvaluatorService _expressionEvaluator;
        private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
        /// <summary>
        /// Cache for `Style`; stays null until it is first read.
        /// </summary>
        private IStyle _style;
        /// <summary>
        /// Cache for `SeriesLineStyle`, filled on its own first read.
        /// </summary>
        private IStyle _seriesLineStyle;

        /// <summary>
        /// The plot area and the evaluator must not be null. The factory is used lazily and is not
        /// checked.
        /// </summary>
        public PlotAreaImpl(GrapeCity.ActiveReports.PageReportModel.PlotArea plotArea, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
        {
            if (plotArea == null)
                throw new System.ArgumentNullException(nameof(plotArea));

            if (expressionEvaluator == null)
                throw new System.ArgumentNullException(nameof(expressionEvaluator));

            _plotArea = plotArea;
            _expressionEvaluator = expressionEvaluator;
            _styleEvaluatorFactory = styleEvaluatorFactory;
        }

        /// <inheritdoc />
        public IStyle Style => _style ?? (_style = _styleEvaluatorFactory.CreateStyleEvaluator(_plotArea.Style, _expressionEvaluator));

        /// <inheritdoc />
        public IStyle SeriesLineStyle => _seriesLineStyle ?? (_seriesLineStyle = _styleEvaluatorFactory.CreateStyleEvaluator(_plotArea.SeriesLineStyle, _expressionEvaluator));
    }

    #endregion
}
