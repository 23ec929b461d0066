/*
 * Adapts a chart Axis definition to the ILabelLayoutAxis interface so the designer can lay out and
 * draw the axis. Flags, enums and sizes are read straight from the axis. Expression-valued
 * properties (format, units, bounds, origin, tick sizes and title) are evaluated with the injected
 * evaluator on every read, so they follow edits to the definition. The seven style wrappers are
 * built once, in the constructor, over the axis's own style objects.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using GrapeCity.ActiveReports.Core.Rendering;
    using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.Enterprise.Data.Expressions;

    class AxisComponent : ILabelLayoutAxis
    {
        readonly Chart _chart;
        readonly Axis _axis;
        readonly IExpressionEvaluatorService _evaluatorService;

        /// <summary>
        /// Each axis style is wrapped in a DesignStyle that shares this evaluator, so style
        /// expressions resolve through the same service as the axis values. The chart is kept only
        /// for localizing the title.
        /// </summary>
        public AxisComponent(Chart chart, Axis axis, IExpressionEvaluatorService s)
        {
            _chart = chart;
            _axis = axis;
            _evaluatorService = s;
            LabelStyle = new DesignStyle(axis.LabelStyle, s);
            LineStyle = new DesignStyle(axis.LineStyle, s);
            MajorGridStyle = new DesignStyle(axis.MajorGridStyle, s);
            MajorTickStyle = new DesignStyle(axis.MajorTickStyle, s);
            MinorGridStyle = new DesignStyle(axis.MinorGridStyle, s);
            MinorTickStyle = new DesignStyle(axis.MinorTickStyle, s);
            TitleStyle = new DesignStyle(axis.TitleStyle, s);
        }

        public bool AxisLine => _axis.AxisLine;

        public string Format
        {
            get
            {
                // Evaluates the format expression, passing an empty string to
                // DesignerHelpers.Evaluate as the fallback.
                return DesignerHelpers.Evaluate<string>(_evaluatorService, _axis.Format, "");
            }
        }

        public int LabelAngle => _axis.LabelAngle;

        public Extensibility.Rendering.Components.IStyle LabelStyle { get; }

        public bool Labels => _axis.Labels;

        public Extensibility.Rendering.Components.IStyle LineStyle { get; }

        public double LogBase => _axis.LogBase;

        public bool MajorGrid => _axis.MajorGrid;

        public Extensibility.Rendering.Components.IStyle MajorGridStyle { get; }

        public PageReportModel.Length MajorTickSize
        {
            get
            {
                // Helper.EvaluateLength produces a string, or an empty string when the evaluator,
                // expression or result is missing. The explicit conversion then turns that string
                // into a Length.
                return (PageReportModel.Length)_evaluatorService.EvaluateLength(_axis.MajorTickSize);
            }
        }

        public Extensibility.Rendering.Components.IStyle MajorTickStyle { get; }

        public TickMark MajorTicks => _axis.MajorTicks;

        public object MajorUnit
        {
            get
            {
                // Returns the raw evaluated object rather than a number, so the consumer decides
                // how to interpret it as a unit.
                return _evaluatorService.Evaluate(_axis.MajorUnit);
            }
        }

        public object Max
        {
            get
            {
                // The bounds go through EvaluateIfConstant with null as the fallback.
                return DesignerHelpers.EvaluateIfConstant<object>(_evaluatorService, _axis.Max, null);
            }
        }

        public object Min
        {
            get
            {
                return DesignerHelpers.EvaluateIfConstant<object>(_evaluatorService, _axis.Min, null);
            }
        }

        public bool MinorGrid => _axis.MinorGrid;

        public Extensibility.Rendering.Components.IStyle MinorGridStyle { get; }

        public PageReportModel.Length MinorTickSize
        {
            get
            {
                return (PageReportModel.Length)_evaluatorService.EvaluateLength(_axis.MinorTickSize);
            }
        }

        public Extensibility.Rendering.Components.IStyle MinorTickStyle { get; }

        public TickMark MinorTicks => _axis.MinorTicks;

        public object MinorUnit
        {
            get
            {
                return _evaluatorService.Evaluate(_axis.MinorUnit);
            }
        }

        public object Origin
        {
            get
            {
                return _evaluatorService.Evaluate(_axis.Origin);
            }
        }

        public AxisOverlappingLabels OverlappingLabels => _axis.OverlappingLabels;

        public IEnumerable<string> Plots => _axis.Plots;

        public AxisPosition Position => _axis.Position;

        public bool Reversed => _axis.Reversed;

        public ValueScaleType Scale => _axis.Scale;

        public string Title
        {
            get
            {
                var rootComponent = (_chart.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost)?.RootComponent as PageReport;
                // The axis's position in the plot area's Axes collection forms the localization
                // key; the second axis gives 1, and so "Axis1.Title".
                var axisIndex = _chart.PlotArea.Axes.IndexOf(_axis);
                // The report comes from the designer host and is null when the chart is not sited
                // or the root is not a PageReport. The axis's own Title expression is the
                // fallback, and localized strings are parsed with ExpressionInfo.FromString.
                var expression = DesignerHelpers
                    .GetLocalizedValue<ExpressionInfo>(rootComponent?.Report, _chart.Name, $"Axis{axisIndex}.Title", _axis.Title, ExpressionInfo.FromString);
                // A null evaluation result becomes an empty string, so the title is never null.
                return _evaluatorService.Evaluate(expression)?.ToString() ?? string.Empty;
            }
        }

        public Extensibility.Rendering.Components.IStyle TitleStyle { get; }

        public AxisType Type => _axis.Type;

        public AxisDateMode DateMode => _axis.DateMode;

        public double? Width => _axis.Width;

        public double? MaxWidth => _axis.MaxWidth;

        public double? Height => _axis.Height;

        public double? MaxHeight => _axis.MaxHeight;

        /// <summary>
        /// The label field is always the empty-string expression, whatever the axis definition
        /// holds.
        /// </summary>
        public ExpressionInfo LabelField => ExpressionInfo.EmptyString;

        public int LabelRowCount => _axis.LabelRowCount;

        public LabelLayoutMode LabelLayout => _axis.LabelLayout;
    }
}
