using System;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.PageReportModel.DV;
using ChartType = GrapeCity.ActiveReports.PageReportModel.ChartType;

namespace GrapeCity.ActiveReports.Rendering.Components.DV
{
    /// <summary>
    /// Provides plot option config for the DV.
    /// </summary>
    public class Plot : IPlot
    {
        /// <summary>
        /// Type, chart type, name and encodings pass straight through from the model. Only the
        /// config wrapper is created once and cached.
        /// </summary>
        private readonly PageReportModel.DV.Plot _plot;
        private readonly IExpressionEvaluatorService _expressionEvaluator;
        private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
        /// <summary>
        /// Built on first read of Config. A null config in the model fails at that point, because
        /// PlotConfig requires a non-null model.
        /// </summary>
        private IPlotConfig _config;

        /// <summary>
        /// Initializes new instance of the <see cref="Plot"/> class.
        /// </summary>
        /// <param name="plot">Source <see cref="PageReportModel.DV.Plot"/>.</param>
        /// <param name="expressionEvaluator">Expression service to evaluate <see cref="Plot"/> expression.</param>
        /// <param name="styleEvaluatorFactory">Style service that creates <see cref="IStyle"/> instance.</param>
        public Plot(PageReportModel.DV.Plot plot, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
        {
            // Both the model and the evaluator are required. The style factory is stored as given.
            _plot = plot ?? throw new ArgumentNullException(nameof(plot));
            _expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
            _styleEvaluatorFactory = styleEvaluatorFactory;
        }

        /// <inheritdoc />
        public ChartType Type => _plot.Type;

        /// <inheritdoc />
        public PlotChartType PlotChartType => _plot.PlotChartType;

        /// <inheritdoc />
        public string Name => _plot.Name;

        /// <inheritdoc />
        public PlotEncodings Encodings => _plot.Encodings;

        /// <inheritdoc />
        public IPlotConfig Config => _config ??= new PlotConfig(_plot.Config, _expressionEvaluator, _styleEvaluatorFactory);
    }
}
