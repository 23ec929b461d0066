/*
 * Adapts a chart axis definition from the report model to the renderer's axis, date-axis and
 * multi-row label interfaces. Plain settings are read straight from the definition, while
 * expression-driven values are evaluated through the shared expression evaluator on first read and
 * kept in private fields. Styles are built by the style evaluator factory, and each is created
 * from the matching definition style and the same expression evaluator. Min, Max, Origin and the
 * unit properties all pass through GetDateTime, which turns numbers, dates and numeric text into a
 * double.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.Rendering.Components;
using System;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
    using Components = GrapeCity.ActiveReports.Extensibility.Rendering.Components;

    internal sealed class AxisAdapter : IAxis, IDateAxis, IMultiRowLabels
    {
        private readonly PageReportModel.DV.Axis AxisDefinition;
        private readonly IExpressionEvaluatorService expressionEvaluator;
        private readonly IStyleEvaluatorFactory styleEvaluatorFactory;
        /// <summary>
        /// Per-instance caches filled on first access by the matching properties; a cache left null
        /// is rebuilt on the next read.
        /// </summary>
        private Components.IStyle labelStyle;
        private Components.IStyle lineStyle;
        private Components.IStyle majorGridStyle;
        private Components.IStyle majorTickStyle;
        private Components.IStyle minorGridStyle;
        private Components.IStyle minorTickStyle;
        private Components.IStyle style;
        private Components.IStyle textStyle;
        private Components.IStyle titleStyle;

        /// <summary>
        /// Cached results of expression evaluation, so Format, Title and the tick sizes are
        /// computed once per adapter once they hold a value.
        /// </summary>
        private string format;
        private PageReportModel.Length majorTickSize;
        private PageReportModel.Length minorTickSize;
        private string title;
        /// <summary>
        /// The axis definition and the expression evaluator are required and throw
        /// ArgumentNullException when null; the style factory is stored as given.
        /// </summary>
        public AxisAdapter(PageReportModel.DV.Axis axis, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
        {
            AxisDefinition = axis ?? throw new ArgumentNullException(nameof(axis));
            this.expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
            this.styleEvaluatorFactory = styleEvaluatorFactory;
        }

        public bool AxisLine { get => AxisDefinition.AxisLine; }
        /// <summary>
        /// Only a non-null result is cached, so a null evaluation is repeated on every read.
        /// </summary>
        public string Format => format ??= expressionEvaluator.Evaluate(AxisDefinition.Format)?.ToString();
        public int LabelAngle => AxisDefinition.LabelAngle;
        public int RowsCount => AxisDefinition.LabelRowCount;
        public Components.IStyle LabelStyle => labelStyle ??= styleEvaluatorFactory.CreateStyleEvaluator(AxisDefinition.LabelStyle, expressionEvaluator);
        public bool Labels { get => AxisDefinition.Labels; }
        public Components.IStyle LineStyle => lineStyle ??= styleEvaluatorFactory.CreateStyleEvaluator(AxisDefinition.LineStyle, expressionEvaluator);
        public double LogBase { get => AxisDefinition.LogBase; }
        public bool MajorGrid => AxisDefinition.MajorGrid;
        public Components.IStyle MajorGridStyle => majorGridStyle ??= styleEvaluatorFactory.CreateStyleEvaluator(AxisDefinition.MajorGridStyle, expressionEvaluator);
        /// <summary>
        /// While the stored length is undefined the expression is evaluated again with "4pt" as the
        /// fallback. A defined result is kept and returned on later reads.
        /// </summary>
        public PageReportModel.Length MajorTickSize => majorTickSize.IsUndefined ? majorTickSize = (PageReportModel.Length)expressionEvaluator.EvaluateLength(AxisDefinition.MajorTickSize, "4pt") : majorTickSize;
        public Components.IStyle MajorTickStyle => majorTickStyle ??= styleEvaluatorFactory.CreateStyleEvaluator(AxisDefinition.MajorTickStyle, expressionEvaluator);
        public GrapeCity.DataVisualization.Options.TickMark MajorTicks => AxisDefinition.MajorTicks;
        /// <summary>
        /// Boxed as a nullable double, so a blank expression surfaces as null rather than zero.
        /// </summary>
        public object MajorUnit => GetDateTime(AxisDefinition.MajorUnit);
        public object Max => GetDateTime(AxisDefinition.Max);
        public object Min => GetDateTime(AxisDefinition.Min);
        public bool MinorGrid => AxisDefinition.MinorGrid;
        public Components.IStyle MinorGridStyle => minorGridStyle ??= styleEvaluatorFactory.CreateStyleEvaluator(AxisDefinition.MinorGridStyle, expressionEvaluator);
        /// <summary>
        /// Same lazy pattern as MajorTickSize, with "2pt" as the fallback length.
        /// </summary>
        public PageReportModel.Length MinorTickSize => minorTickSize.IsUndefined ? minorTickSize = (PageReportModel.Length)expressionEvaluator.EvaluateLength(AxisDefinition.MinorTickSize, "2pt") : minorTickSize;
        public Components.IStyle MinorTickStyle => minorTickStyle ??= styleEvaluatorFactory.CreateStyleEvaluator(AxisDefinition.MinorTickStyle, expressionEvaluator);
        public GrapeCity.DataVisualization.Options.TickMark MinorTicks => AxisDefinition.MinorTicks;
        public object MinorUnit => GetDateTime(AxisDefinition.MinorUnit);
        public object Origin => GetDateTime(AxisDefinition.Origin);
        public PageReportModel.DV.AxisOverlappingLabels OverlappingLabels => AxisDefinition.OverlappingLabels;
        /// <summary>
        /// ToArray takes a snapshot of the plot names, so each read allocates a new array.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> Plots => AxisDefinition.Plots.ToArray();
        public GrapeCity.DataVisualization.Options.AxisPosition Position => AxisDefinition.Position;
        public bool Reversed => AxisDefinition.Reversed;
        public GrapeCity.DataVisualization.Options.ValueScaleType Scale => AxisDefinition.Scale;
        public Components.IStyle Style => style ??= styleEvaluatorFactory.CreateStyleEvaluator(AxisDefinition.Style, expressionEvaluator);
        public Components.IStyle TextStyle => textStyle ??= styleEvaluatorFactory.CreateStyleEvaluator(AxisDefinition.TextStyle, expressionEvaluator);
        public string Title => title ??= expressionEvaluator.Evaluate(AxisDefinition.Title)?.ToString();
        public Components.IStyle TitleStyle => titleStyle ??= styleEvaluatorFactory.CreateStyleEvaluator(AxisDefinition.TitleStyle, expressionEvaluator);
        public GrapeCity.DataVisualization.Options.AxisType Type => AxisDefinition.Type;
        public PageReportModel.DV.AxisDateMode DateMode => AxisDefinition.DateMode;

        public double? Width => AxisDefinition.Width;

        public double? MaxWidth => AxisDefinition.MaxWidth;

        public double? Height => AxisDefinition.Height;

        public double? MaxHeight => AxisDefinition.MaxHeight;

        public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo LabelField => AxisDefinition.LabelField;

        /// <summary>
        /// Converts an axis bound or unit expression to a double. A null or empty expression gives
        /// null. A numeric result type is converted directly, and a DateTime becomes an OLE
        /// Automation date: 1900-01-01 midnight gives 2.0. Any other value is turned into invariant
        /// text and parsed, so "1.5" gives 1.5.
        /// </summary>
        private double? GetDateTime(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo field, double? defaultValue = null)
        {
            if (field == null || field.IsEmptyString)
                return null;
            var val = expressionEvaluator.Evaluate(field);
            if (field.ResultType == GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.Float || field.ResultType == GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.Integer)
                return Convert.ToDouble(val, CultureInfo.InvariantCulture);
            else if (val is DateTime dateTime)
                return dateTime.ToOADate();

            // Invariant culture keeps the decimal separator a period whatever the thread culture.
            var text = Convert.ToString(val, CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(text))
                return null;

            // Unparsable text falls back to defaultValue; the callers here omit it, so they get
            // null.
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
                return defaultValue;
            return result;
        }
    }
}
