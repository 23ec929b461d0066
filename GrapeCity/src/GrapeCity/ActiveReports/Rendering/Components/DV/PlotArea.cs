/*
 * Adapts a plot area model by wrapping each of its axes in an AxisAdapter and each legend in a
 * LegendOptionAdapter. Every wrapper shares the one expression evaluator and style factory passed
 * in here. Axes, legends and the area style are built on the first read of their property, and the
 * same objects are returned afterwards.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.DV
{
    /// <summary>
    /// Provides plot area config for the DV.
    /// </summary>
    public class PlotArea : IPlotArea
    {
        private readonly PageReportModel.DV.PlotArea _plotArea;
        private readonly IExpressionEvaluatorService _expressionEvaluator;
        private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
        private IStyle _style;
        /// <summary>
        /// Filled on first read by wrapping every model item. The cached collection is returned
        /// afterwards, so the wrappers, and any values they cache, are created only once.
        /// </summary>
        private IItemCollection<IAxis> _axes;
        private IItemCollection<ILegendOption> _legends;

        /// <summary>
        /// Instantiates <see cref="PlotArea"/>.
        /// </summary>
        /// <param name="plotArea">Source <see cref="PageReportModel.DV.PlotArea"/>.</param>
        /// <param name="expressionEvaluator">Expression service to evaluate <see cref="PlotArea"/> expression.</param>
        /// <param name="styleEvaluatorFactory">Style service that creates <see cref="IStyle"/> instance.</param>
        public PlotArea(PageReportModel.DV.PlotArea plotArea, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
        {
            _plotArea = plotArea ?? throw new ArgumentNullException(nameof(plotArea));
            _expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
            // Passed unchanged to every axis and legend wrapper, and also used for the area style.
            _styleEvaluatorFactory = styleEvaluatorFactory;
        }

        /// <inheritdoc />
        public IItemCollection<IAxis> Axes => _axes ??= _plotArea.Axes.Select(axis => new AxisAdapter(axis, _expressionEvaluator, _styleEvaluatorFactory)).ToItemCollection();

        /// <inheritdoc />
        public IItemCollection<ILegendOption> Legends => _legends ??= _plotArea.Legends.Select(legend => new LegendOptionAdapter(legend, _expressionEvaluator, _styleEvaluatorFactory)).ToItemCollection();

        /// <inheritdoc />
        public IStyle Style => _style ??= _styleEvaluatorFactory.CreateStyleEvaluator(_plotArea.Style, _expressionEvaluator);
    }
}
