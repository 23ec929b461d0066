/*
 * Adapts one chart axis definition to the ILabelLayoutAxis interface that chart layout reads.
 * Flags, enums and sizes read straight through to the wrapped Axis on every access. Format, tick
 * sizes, units, origin, bounds and title are evaluated through the expression evaluator service
 * each time they are read. The style properties are built once in the constructor. The Helper
 * extension turns a length expression into text so the tick-size properties can cast it back to
 * Length.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class AxisComponent : ILabelLayoutAxis
    {
        private readonly Core.ReportItems.Chart.Definition.Chart _chart;
        private readonly Axis _axis;
        private readonly IExpressionEvaluatorService _evaluatorService;

        /// <summary>
        /// The chart is needed only by Title, to find the designer host and this axis's position in
        /// the plot area.
        /// </summary>
        public AxisComponent(Core.ReportItems.Chart.Definition.Chart chart, Axis axis, IExpressionEvaluatorService evaluatorService)
        {
            _chart = chart;
            _axis = axis;
            _evaluatorService = evaluatorService;
            // Each of the seven axis styles is wrapped in a DesignStyle once, here. Later changes
            // to the axis's scalar values show up on the next read, but these style objects stay
            // the ones created now.
            this.LabelStyle = new DesignStyle(axis.LabelStyle, evaluatorService);
            this.LineStyle = new DesignStyle(axis.LineStyle, evaluatorService);
            this.MajorGridStyle = new DesignStyle(axis.MajorGridStyle, evaluatorService);
            this.MajorTickStyle = new DesignStyle(axis.MajorTickStyle, evaluatorService);
            this.MinorGridStyle = new DesignStyle(axis.MinorGridStyle, evaluatorService);
            this.MinorTickStyle = new DesignStyle(axis.MinorTickStyle, evaluatorService);
            this.TitleStyle = new DesignStyle(axis.TitleStyle, evaluatorService);
        }

        public bool AxisLine => this._axis.AxisLine;
        /// <summary>
        /// An empty string is the fallback when the format expression gives no value.
        /// </summary>
        public string Format => this._evaluatorService.Evaluate<string>(this._axis.Format, "");
        public int LabelAngle => this._axis.LabelAngle;
        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle LabelStyle { get; }
        public bool Labels => this._axis.Labels;
        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle LineStyle { get; }
        public double LogBase => this._axis.LogBase;
        public bool MajorGrid => this._axis.MajorGrid;
        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle MajorGridStyle { get; }
        /// <summary>
        /// The length expression is evaluated to text by Helper.EvaluateLength and cast back to
        /// Length. An empty or unresolved expression therefore arrives as the cast of an empty
        /// string.
        /// </summary>
        public Length MajorTickSize => (Length)_evaluatorService.EvaluateLength(_axis.MajorTickSize);
        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle MajorTickStyle { get; }
        public TickMark MajorTicks => this._axis.MajorTicks;
        public object MajorUnit => this._evaluatorService.Evaluate(this._axis.MajorUnit);
        /// <summary>
        /// Unlike MajorUnit and Origin, the bounds go through EvaluateIfConstant with a null
        /// fallback, so the layout sees null for a bound the service does not resolve.
        /// </summary>
        public object Max => this._evaluatorService.EvaluateIfConstant<object>(this._axis.Max, null);
        public object Min => this._evaluatorService.EvaluateIfConstant<object>(this._axis.Min, null);
        public bool MinorGrid => this._axis.MinorGrid;
        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle MinorGridStyle { get; }
        public Length MinorTickSize => (Length)_evaluatorService.EvaluateLength(_axis.MinorTickSize);
        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle MinorTickStyle { get; }
        public TickMark MinorTicks => this._axis.MinorTicks;
        public object MinorUnit => this._evaluatorService.Evaluate(this._axis.MinorUnit);
        public object Origin => this._evaluatorService.Evaluate(this._axis.Origin);
        public AxisOverlappingLabels OverlappingLabels => this._axis.OverlappingLabels;
        public IEnumerable<string> Plots => this._axis.Plots;
        public AxisPosition Position => this._axis.Position;
        public bool Reversed => this._axis.Reversed;
        public ValueScaleType Scale => this._axis.Scale;

        public string Title
        {
            get
            {
                // The report is reached through the chart's site, the designer host and its root
                // PageReport. If any link in that chain is missing, null is passed as the report.
                var pageReport = (this._chart.Site?.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost)?.RootComponent as PageReport;
                var axisIndex = this._chart.PlotArea.Axes.IndexOf(this._axis);
                // The localization key uses the axis's position in PlotArea.Axes. For example, the
                // third axis looks up "Axis2.Title", with the axis's own Title as the fallback
                // expression.
                var locTitleExp = DesignerUtilities.GetLocalizedValue(pageReport?.Report, this._chart.Name, $"Axis{axisIndex}.Title", this._axis.Title, ExpressionInfo.FromString);
                return this._evaluatorService.Evaluate(locTitleExp)?.ToString() ?? string.Empty;
            }
        }

        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle TitleStyle { get; }
        public AxisType Type => this._axis.Type;
        public AxisDateMode DateMode => this._axis.DateMode;
        public double? Width => this._axis.Width;
        public double? MaxWidth => this._axis.MaxWidth;
        public double? Height => this._axis.Height;
        public double? MaxHeight => this._axis.MaxHeight;
        /// <summary>
        /// Always the empty-string expression, whatever the axis holds.
        /// </summary>
        public ExpressionInfo LabelField => ExpressionInfo.EmptyString;
        public int LabelRowCount => _axis.LabelRowCount;
        public LabelLayoutMode LabelLayout => _axis.LabelLayout;
    }

    internal static class Helper
    {
        /// <summary>
        /// Returns defVal, which is empty by default, when the evaluator is null, the expression is
        /// null or empty, or evaluation yields null. A Length value goes through Length's string
        /// conversion, and any other value through Convert.ToString.
        /// </summary>
        public static string EvaluateLength(this IExpressionEvaluatorService evaluator, ExpressionInfo exp, string defVal = "")
        {
            if (evaluator == null)
                return defVal;
            if (exp.IsNullOrEmpty())
                return defVal;
            var value = evaluator.Evaluate(exp);
            if (value == null)
                return defVal;
            if (value is Length)
                return (string)(Length)value;
            else return Convert.ToString(value);
        }
    }
}
