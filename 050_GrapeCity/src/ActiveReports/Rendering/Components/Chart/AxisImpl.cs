/*
 * Exposes an axis definition to the renderer, reading plain settings straight from the definition
 * and evaluating expression-backed ones through the expression evaluator. The axis style, the grid
 * styles, the title and the reference line are built on first access and cached. Min, Max, the
 * intervals, CrossAt and EndCap are evaluated again on every read. The title, the reference line
 * and the style evaluators all share the evaluator and style factory passed to the constructor.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Extensions.Utility;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.Rendering.Components.Chart
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class AxisImpl : IAxis
    {
        private readonly Axis _axis;
        private readonly IExpressionEvaluatorService _expressionEvaluator;
        private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
        /// <summary>
        /// Lazily filled caches where null means not built yet; for the title and reference line
        /// the cache also stays null while the definition has none.
        /// </summary>
        private IStyle _style;
        private IAxisTitle _title;
        private IStyle _majorGridStyle;
        private IStyle _minorGridStyle;
        private IReferenceLine _referenceLine;

        public AxisImpl(Axis axis, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
        {
            if (axis == null)
                throw new ArgumentNullException("axis");
            if (expressionEvaluator == null)
                throw new ArgumentNullException("expressionEvaluator");

            _axis = axis;
            _expressionEvaluator = expressionEvaluator;
            _styleEvaluatorFactory = styleEvaluatorFactory;
        }

        public IStyle Style => _style ?? (_style = BuildAxisStyle(_axis));

        public string Name => _axis.Name;

        public AxisLocation Location => _axis.Location;

        public Length Offset => _axis.Offset;

        public IReferenceLine ReferenceLine => _axis.ReferenceLine == null
                                                   ? null
                                                   : _referenceLine ?? (_referenceLine = new ReferenceLineImpl(_axis.ReferenceLine, _expressionEvaluator, _styleEvaluatorFactory));

        public IAxisTitle Title => _axis.Title == null ? null : _title ?? (_title = new AxisTitleImpl(_axis.Title, _expressionEvaluator, _styleEvaluatorFactory));

        public bool Interlaced => _axis.Interlaced;

        public bool Reverse => _axis.Reverse;

        public bool Visible => _axis.Visible;

        public bool Scalar => _axis.Scalar;

        public bool LogScale => _axis.LogScale;

        public AxisLabelOrientation LabelsTextOrientation => _axis.LabelsTextOrientation;

        public bool Margin => _axis.Margin;

        public string EndCap => EvaluateExpressionAsString(_axis.EndCap);

        public IStyle MajorGridStyle => _majorGridStyle ?? (_majorGridStyle = _styleEvaluatorFactory.CreateStyleEvaluator(_axis.MajorGridLines.Style, _expressionEvaluator));

        public IStyle MinorGridStyle => _minorGridStyle ?? (_minorGridStyle = _styleEvaluatorFactory.CreateStyleEvaluator(_axis.MinorGridLines.Style, _expressionEvaluator));

        public bool ShowMajorGridLines => _axis.MajorGridLines.ShowGridLines;

        public bool ShowMinorGridLines => _axis.MinorGridLines.ShowGridLines;

        public TickMark MajorTickMarks => _axis.MajorTickMarks;
        public TickMark MinorTickMarks => _axis.MinorTickMarks;

        /// <summary>
        /// Each read re-evaluates the expression; an empty expression yields null rather than a
        /// number.
        /// </summary>
        public double? Min => EvalDouble(_axis.Min);

        public double? Max => EvalDouble(_axis.Max);

        public double? MajorInterval => EvalDouble(_axis.MajorInterval);

        public double? MinorInterval => EvalDouble(_axis.MinorInterval);

        public double? CrossAt => EvalDouble(_axis.CrossAt);

        /// <summary>
        /// A null evaluation result maps to an empty string instead of null.
        /// </summary>
        private string EvaluateExpressionAsString(ExpressionInfo expression)
        {
            object obj = _expressionEvaluator.Evaluate(expression);
            return obj != null ? obj.ToString() : string.Empty;
        }

        private double? EvalDouble(ExpressionInfo expression, double? defaultValue = null)
        {
            if (expression.IsEmptyString)
                return null;

            object value = _expressionEvaluator.Evaluate(expression);

            if (expression.ResultType == ExpressionResultType.Double || expression.ResultType == ExpressionResultType.Integer)
                return Convert.ToDouble(value);

            if (value is DateTime)
                return ((DateTime)value).ToOADate();

            var s = Convert.ToString(value);

            if (string.IsNullOrEmpty(s))
                return null;

            return double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ?
                    d : defaultValue;
        }

        /// <summary>
        /// Gives the border width a default expression of 0.36pt, then wraps the style in an
        /// evaluator bound to this axis's expression evaluator.
        /// </summary>
        private IStyle BuildAxisStyle(Axis axis)
        {
            var axisStyle = axis.Style;
            axisStyle.BorderWidth.Default = ExpressionInfo.FromString("0.36pt");
            return _styleEvaluatorFactory.CreateStyleEvaluator(axisStyle, _expressionEvaluator);
        }
    }
}
