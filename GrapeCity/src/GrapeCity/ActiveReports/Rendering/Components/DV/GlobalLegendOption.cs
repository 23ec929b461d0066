/*
 * Exposes a global legend model to the renderer through IGlobalLegendOption. Flags, orientation
 * and position are read straight from the model on every access. The three styles are built on
 * first read by handing the matching model style and the stored expression evaluator to the style
 * factory, and the result is reused afterwards. Construction needs a model and an evaluator, and
 * nothing is evaluated until a style property is read.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.PageReportModel.DV;
using Orientation = GrapeCity.DataVisualization.Chart.Orientation;
using Position = GrapeCity.ActiveReports.PageReportModel.Position;

namespace GrapeCity.ActiveReports.Rendering.Components.DV
{
    /// <summary>
    /// Provides global legend option config for the DV.
    /// </summary>
    public class GlobalLegendOption : IGlobalLegendOption
    {
        /// <summary>
        /// Source model; plain values are forwarded from it on each read, so they always reflect
        /// its current state.
        /// </summary>
        private readonly PageReportModel.DV.GlobalLegendOption _globalLegendOption;
        private readonly IExpressionEvaluatorService _expressionEvaluator;
        private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
        /// <summary>
        /// Style caches, filled on first read of the matching property. With the ?? (x = ...) form
        /// a null from the factory is not kept, so the factory is called again on the next read.
        /// </summary>
        private IStyle _style;
        private IStyle _textStyle;
        private IStyle _titleStyle;

        /// <summary>
        /// Initializes new instance of the <see cref="GlobalLegendOption"/> class.
        /// </summary>
        /// <param name="globalLegendOption">Source <see cref="PageReportModel.DV.GlobalLegendOption"/>.</param>
        /// <param name="expressionEvaluator">Expression service to evaluate expression.</param>
        /// <param name="styleEvaluatorFactory">Style service that creates <see cref="IStyle"/> instance.</param>
        public GlobalLegendOption(PageReportModel.DV.GlobalLegendOption globalLegendOption, IExpressionEvaluatorService expressionEvaluator,
            IStyleEvaluatorFactory styleEvaluatorFactory)
        {
            _globalLegendOption = globalLegendOption ?? throw new ArgumentNullException(nameof(globalLegendOption));
            _expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
            // Stored as given and used only by the three style getters, so it is first needed when
            // a style is read.
            _styleEvaluatorFactory = styleEvaluatorFactory;
        }


        /// <inheritdoc />
        public bool Hidden => _globalLegendOption.Hidden;

        /// <inheritdoc />
        public Orientation Orientation => _globalLegendOption.Orientation;

        /// <inheritdoc />
        public Position Position => _globalLegendOption.Position;
        /// <inheritdoc />
        public IStyle Style => _style ?? (_style = _styleEvaluatorFactory.CreateStyleEvaluator(_globalLegendOption.Style, _expressionEvaluator));

        /// <inheritdoc />
        public IStyle TextStyle => _textStyle ?? (_textStyle = _styleEvaluatorFactory.CreateStyleEvaluator(_globalLegendOption.TextStyle, _expressionEvaluator));

        /// <inheritdoc />
        public IStyle TitleStyle => _titleStyle ?? (_titleStyle = _styleEvaluatorFactory.CreateStyleEvaluator(_globalLegendOption.TitleStyle, _expressionEvaluator));

        /// <inheritdoc />
        public bool Wrapping => _globalLegendOption.Wrapping;
    }
}
