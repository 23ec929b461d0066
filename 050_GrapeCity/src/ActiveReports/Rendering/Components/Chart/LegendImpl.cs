/*
 * Exposes a report-model legend through `ILegend`. Visibility, smart settings, inside-plot
 * placement, layout and position are read straight from the model on each access. The style
 * evaluator is built from the model style and the expression evaluator on the first `Style` read,
 * then cached.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Components.Chart
{
    #region ILegend

    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class LegendImpl : ILegend
    {
        /// <summary>
        /// The model the legend reads from; later changes to it show up in every pass-through
        /// property.
        /// </summary>
        private readonly GrapeCity.ActiveReports.PageReportModel.Legend _legend;
        private readonly IExpressionEvaluatorService _expressionEvaluator;
        private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
        /// <summary>
        /// Cached evaluator for `Style`. It stays null until the first read, after which the same
        /// evaluator is returned.
        /// </summary>
        private IStyle _style;

        /// <summary>
        /// The legend and the evaluator must not be null. The factory is not checked here and is
        /// used only when `Style` is first read.
        /// </summary>
        public LegendImpl(GrapeCity.ActiveReports.PageReportModel.Legend legend, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
        {
            if (legend == null)
                throw new System.ArgumentNullException(nameof(legend));

            if (expressionEvaluator == null)
                throw new System.ArgumentNullException(nameof(expressionEvaluator));

            _legend = legend;
            _expressionEvaluator = expressionEvaluator;
            _styleEvaluatorFactory = styleEvaluatorFactory;
        }

        /// <inheritdoc />
        public bool Visible => _legend.Visible;

        /// <inheritdoc />
        public bool UseSmartSettings => _legend.UseSmartSettings;

        /// <inheritdoc />
        public bool InsidePlotArea => _legend.InsidePlotArea;

        /// <inheritdoc />
        public IStyle Style => _style ?? (_style = _styleEvaluatorFactory.CreateStyleEvaluator(_legend.Style, _expressionEvaluator));

        /// <inheritdoc />
        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.LegendLayout Layout => _legend.Layout;

        /// <inheritdoc />
        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.LegendPosition Position => _legend.Position;
    }

    #endregion
}
