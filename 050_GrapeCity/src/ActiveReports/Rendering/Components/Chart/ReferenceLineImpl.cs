/*
 * Exposes a report-model reference line through `IReferenceLine`. `Visible` depends only on
 * whether the value expression exists and is not an empty string. `Value` evaluates that
 * expression on every read and turns the result into a double, falling back to NaN. The style
 * evaluator is created on the first `Style` read and cached.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Rendering.Components.Chart
{
    #region IReferenceLine

    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ReferenceLineImpl : IReferenceLine
    {
        private readonly ReferenceLine _referenceLine;
        private readonly IExpressionEvaluatorService _expressionEvaluator;
        private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
        /// <summary>
        /// Cache for `Style`; stays null until it is first read.
        /// </summary>
        private IStyle _style;

        /// <summary>
        /// The line and the evaluator must not be null. The factory is used only when `Style` is
        /// first read.
        /// </summary>
        public ReferenceLineImpl(ReferenceLine referenceLine, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
        {
            if (referenceLine == null)
                throw new System.ArgumentNullException("referenceLine");
            if (expressionEvaluator == null)
                throw new System.ArgumentNullException("expressionEvaluator");

            _referenceLine = referenceLine;
            _expressionEvaluator = expressionEvaluator;
            _styleEvaluatorFactory = styleEvaluatorFactory;
        }

        /// <inheritdoc />
        public IStyle Style => _style ?? (_style = _styleEvaluatorFactory.CreateStyleEvaluator(_referenceLine.Style, _expressionEvaluator));

        /// <inheritdoc />
        public double Value => GetDoubleFromExpression(_referenceLine.Value, Double.NaN);

        /// <inheritdoc />
        public string LegendLabel => _referenceLine.LegendLabel;

        /// <inheritdoc />
        public bool Visible => _referenceLine.Value != null && !_referenceLine.Value.IsEmptyString;

        /// <summary>
        /// An empty-string expression is not evaluated and returns the default. A numeric result is
        /// converted directly. Any other result is parsed as text with invariant culture and
        /// `NumberStyles.Any`, so "1,234.5" gives 1234.5. Otherwise the default is returned.
        /// </summary>
        private double GetDoubleFromExpression(ExpressionInfo expression, double defaultValue)
        {
            var retVal = defaultValue;
            if (expression.IsEmptyString)
                return retVal;

            var exprResult = _expressionEvaluator.Evaluate(expression);
            if (exprResult.IsNumber())
                return Convert.ToDouble(exprResult);

            // `TryParse` sets `retVal` to 0 when it fails, so the fallback below returns
            // `defaultValue` rather than `retVal`.
            if (Double.TryParse(Convert.ToString(exprResult), NumberStyles.Any, CultureInfo.InvariantCulture, out retVal))
                return retVal;

            return defaultValue;
        }
    }

    #endregion
}
