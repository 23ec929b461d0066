/*
 * Converts a chart report definition into the objects the chart renderer reads. Stroke options are
 * built from border styles, with widths in pixels and dash patterns scaled to the stroke width.
 * Axis and bar settings are wrapped so that expressions and styles are evaluated on demand, and
 * most results are cached after the first read. The chart data region pairs each data region with
 * the plot at the same index to build one plot component per region.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
    internal static class LineStyleFactory
    {
        /// <summary>
        /// The stroke colour comes from the style's border colour, then from defaultColor, and is
        /// null when both are empty. The dash pattern is scaled by the stroke width only when
        /// dashArrayModified is set, otherwise by 1. DefaultBorderStyle must name a
        /// BorderDrawingStyle member, compared without case, or Enum.Parse throws.
        /// </summary>
        public static LineOptions GetLineStyle(IStyle style, bool dashArrayModified, string defaultColor = "Black")
        {
            var defaultWidth = GetDefaultStrokeWidth(style);
            var scaledWidth = dashArrayModified ? defaultWidth : 1f;

            var borderDrawingStyle = (BorderDrawingStyle)Enum.Parse(typeof(BorderDrawingStyle), style.DefaultBorderStyle, true);

            return new StrokeOptions(default(JsonElement?), default(bool?))
            {
                stroke = string.IsNullOrEmpty(style.DefaultBorderColor)
                    ? (string.IsNullOrEmpty(defaultColor)
                        ? null
                        : ColorOptionFactory.CreateColorOption(defaultColor))
                    : ColorOptionFactory.CreateColorOption(style.DefaultBorderColor),
                strokeWidth = defaultWidth,
                strokeDasharray = GetDashArray(borderDrawingStyle, scaledWidth)
            };
        }

        /// <summary>
        /// Converts the border width to pixels at 15 twips per pixel, so a 1pt border (20 twips)
        /// becomes about 1.33. A "none" border, compared without case, gives width 0.
        /// </summary>
        private static float GetDefaultStrokeWidth(IStyle style)
        {
            return style.DefaultBorderStyle.ToLower() == "none" ? 0 : style.DefaultBorderWidth.ToTwips() / 15f;
        }

        /// <summary>
        /// The dash is four times the scale, and dots and gaps are one scale long. With scale 2,
        /// Dashed gives "8, 2" and DashDot gives "8, 2, 2, 2". Any other style, such as solid,
        /// gives "0".
        /// </summary>
        public static string GetDashArray(BorderDrawingStyle borderStyle, double scale)
        {
            var s = scale * 4;
            switch (borderStyle)
            {
                case BorderDrawingStyle.Dotted:
                    // The invariant culture keeps a period decimal separator, so fractional scales
                    // never print a comma next to the list commas.
                    return string.Format(CultureInfo.InvariantCulture, "{0}, {1}", scale, scale);
                case BorderDrawingStyle.Dashed:
                    return string.Format(CultureInfo.InvariantCulture, "{0}, {1}", s, scale);
                case BorderDrawingStyle.DashDot:
                    return string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}, {3}", s, scale, scale, scale);
                case BorderDrawingStyle.DashDotDot:
                    return string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}, {3}, {4}, {5}", s, scale, scale, scale, scale, scale);
                default:
                    return "0";
            }
        }
    }

    /// <summary>
    /// Wraps an axis definition so that the label layout can read evaluated values. Styles, Format
    /// and tick sizes are evaluated once and cached. Numeric bounds, units and Title are evaluated
    /// again on every read.
    /// </summary>
    internal sealed class AxisAdapter : ILabelLayoutAxis
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private readonly Axis axis;
        private readonly IExpressionEvaluatorService expressionEvaluator;
        private readonly IStyleEvaluatorFactory styleEvaluatorFactory;
        private IStyle labelStyle;
        private IStyle lineStyle;
        private IStyle majorGridStyle;
        private IStyle majorTickStyle;
        private IStyle minorGridStyle;
        private IStyle minorTickStyle;
        private IStyle titleStyle;
        /// <summary>
        /// May be null; Title then uses the unlocalized axis title.
        /// </summary>
        private readonly ReportItem chart;
        private string format;
        private Length majorTickSize;
        private Length minorTickSize;

        public AxisAdapter(ReportItem chart, Axis axis, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluator)
        {
            this.chart = chart;
            this.axis = axis ?? throw new ArgumentNullException(nameof(axis));
            this.expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
            this.styleEvaluatorFactory = styleEvaluator;
        }

        public bool AxisLine => axis.AxisLine;
        public string Format => format ?? (format = expressionEvaluator.Evaluate(axis.Format)?.ToString());
        public int LabelAngle => axis.LabelAngle;
        public int LabelRowCount => axis.LabelRowCount;
        public IStyle LabelStyle => labelStyle ?? (labelStyle = styleEvaluatorFactory.CreateStyleEvaluator(axis.LabelStyle, expressionEvaluator));
        public bool Labels => axis.Labels;
        public IStyle LineStyle => lineStyle ?? (lineStyle = styleEvaluatorFactory.CreateStyleEvaluator(axis.LineStyle, expressionEvaluator));
        public double LogBase => axis.LogBase;
        public bool MajorGrid => axis.MajorGrid;
        public IStyle MajorGridStyle => majorGridStyle ?? (majorGridStyle = styleEvaluatorFactory.CreateStyleEvaluator(axis.MajorGridStyle, expressionEvaluator));

        /// <summary>
        /// Evaluated only while the cached Length reports IsUndefined, with "4pt" passed as the
        /// fallback for the axis expression. The minor tick size below follows the same pattern
        /// with "2pt".
        /// </summary>
        public Length MajorTickSize => majorTickSize.IsUndefined ? majorTickSize = (Length)expressionEvaluator.EvaluateLength(axis.MajorTickSize, "4pt") : majorTickSize;

        public IStyle MajorTickStyle => majorTickStyle ?? (majorTickStyle = styleEvaluatorFactory.CreateStyleEvaluator(axis.MajorTickStyle, expressionEvaluator));
        public TickMark MajorTicks => axis.MajorTicks;
        /// <summary>
        /// These object-typed properties return either null or a boxed double from
        /// EvaluateAsDoubleOrNull.
        /// </summary>
        public object MajorUnit => EvaluateAsDoubleOrNull(axis.MajorUnit);
        public object Max => EvaluateAsDoubleOrNull(axis.Max);
        public object Min => EvaluateAsDoubleOrNull(axis.Min);
        public bool MinorGrid => axis.MinorGrid;
        public IStyle MinorGridStyle => minorGridStyle ?? (minorGridStyle = styleEvaluatorFactory.CreateStyleEvaluator(axis.MinorGridStyle, expressionEvaluator));

        public Length MinorTickSize => minorTickSize.IsUndefined ? minorTickSize = (Length)expressionEvaluator.EvaluateLength(axis.MinorTickSize, "2pt") : minorTickSize;

        public IStyle MinorTickStyle => minorTickStyle ?? (minorTickStyle = styleEvaluatorFactory.CreateStyleEvaluator(axis.MinorTickStyle, expressionEvaluator));
        public TickMark MinorTicks => axis.MinorTicks;
        public object MinorUnit => EvaluateAsDoubleOrNull(axis.MinorUnit);
        public object Origin => EvaluateAsDoubleOrNull(axis.Origin);
        public AxisOverlappingLabels OverlappingLabels => axis.OverlappingLabels;
        /// <summary>
        /// Copies the plot names into an array, so callers get a snapshot rather than the live
        /// collection.
        /// </summary>
        public IEnumerable<string> Plots => axis.Plots.ToArray();
        public AxisPosition Position => axis.Position;
        public bool Reversed => axis.Reversed;
        public ValueScaleType Scale => axis.Scale;

        public string Title
        {
            get
            {
                // The localization key combines the chart name with the axis position in the plot
                // area. For example, the first axis of "Chart1" looks up "Chart1.Axis0.Title", and
                // the definition's title is passed as the fallback.
                var report = RomUtils.GetReportFrodalteVik(chart);
                var index = ((Definition.Chart)(object)chart).PlotArea.Axes.IndexOf(axis);
                var titleExpr = chart == null ? axis.Title : RomUtils.GetLocalizedValue(report, $"{chart.Name}.Axis{index}.Title", axis.Title, ExpressionInfo.FromString);
                return expressionEvaluator.Evaluate(titleExpr)?.ToString();
            }
        }

        public IStyle TitleStyle => titleStyle ?? (titleStyle = styleEvaluatorFactory.CreateStyleEvaluator(axis.TitleStyle, expressionEvaluator));
        public AxisType Type => axis.Type;
        public AxisDateMode DateMode => axis.DateMode;
        public double? Width => axis.Width;
        public double? MaxWidth => axis.MaxWidth;
        public double? Height => axis.Height;
        public double? MaxHeight => axis.MaxHeight;
        public LabelLayoutMode LabelLayout => axis.LabelLayout;


        /// <summary>
        /// Returns null for a missing or empty expression. Numeric expressions are converted
        /// directly. A DateTime becomes milliseconds since the Unix epoch, so 2 Jan 1970 00:00 UTC
        /// gives 86400000. Anything else is parsed as invariant-culture text, and defaultDouble is
        /// returned when parsing fails.
        /// </summary>
        private double? EvaluateAsDoubleOrNull(ExpressionInfo exp, double? defaultDouble = null)
        {
            if (exp == null || exp.IsEmptyString)
                return null;

            var evaluated = expressionEvaluator.Evaluate(exp);
            // The declared result type decides this branch rather than the runtime type, so
            // numeric results skip the DateTime and string handling.
            if (exp.ResultType == ExpressionResultType.Float || exp.ResultType == ExpressionResultType.Integer)
                return Convert.ToDouble(evaluated, CultureInfo.InvariantCulture);

            if (evaluated is DateTime dt)
                return (dt - Epoch).TotalMilliseconds;

            var s = Convert.ToString(evaluated, CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(s))
                return null;

            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var dr) ? dr : defaultDouble;
        }
    }

    /// <summary>
    /// Passes bar sizing values straight through from the definition and rejects a null settings
    /// object.
    /// </summary>
    internal class BarSettingsAdapter : IBarSettings
    {
        private readonly BarSettings barSettings;

        public BarSettingsAdapter(BarSettings barOption) => this.barSettings = barOption ?? throw new ArgumentNullException(nameof(barOption));

        public double? BottomWidth => barSettings.BottomWidth;
        public double? NeckHeight => barSettings.NeckHeight;
        public double? Overlap => barSettings.Overlap;
        public double? TopWidth => barSettings.TopWidth;
        public double? Width => barSettings.Width;
    }

    /// <summary>
    /// Holds the rendered form of a chart. It has one plot component per data region, plus lazily
    /// built header, footer, plot area and palette.
    /// </summary>
    internal sealed class ChartDataRegion : GrapeCity.ActiveReports.Rendering.Components.DataRegion, IChart
    {
        #region Private Fields
        private readonly List<IPlot> plots = new List<IPlot>();
        /// <summary>
        /// Maps image-map ids to actions; OnClick looks up clicked areas here.
        /// </summary>
        private readonly IDictionary<string, IAction> actions = new Dictionary<string, IAction>();

        private string[] customPalette;
        private IHeaderFooter footer;
        private IHeaderFooter header;
        private IPlotArea plotArea;

        #endregion

        /// <summary>
        /// Region i of the data content, region i of the scope and plot definition i are read
        /// together. This requires at least as many plot definitions as data regions, and the plots
        /// list keeps the region order.
        /// </summary>
        public ChartDataRegion(IReportItemProgram<ReportItem> program, IDataScopeInternal data) : base(program, data)
        {
            for (var i = 0; i < data.DataContent.Regions.Count(); i++)
            {
                var r = data.DataContent.Regions[i];
                var t = data.Scope.Regions[i];
                var td = new TablixData((GrapeCity.Enterprise.Data.DataEngine.Definitions.Tablix)(object)r, (DataTree<object>.Tablix)(object)t, data.EvaluationContext, data);

                PlotDefinitionFactory.ChartDef chartDef = PlotDefinitionFactory.MakeDefinition(this.Definition.Plots[i]);

                // XY plots replace the default definition with a grouped or an ungrouped variant,
                // depending on whether the plot has any series groupings.
                if (this.Definition.Plots[i].IsXYType())
                {
                    if (this.Definition.Plots[i].SeriesGroupings.Count > 0)
                    {
                        chartDef = PlotDefinitionFactory.MakeDefinitionForXYGrouped(this.Definition.Plots[i]);
                    }
                    else
                    {
                        chartDef = PlotDefinitionFactory.MakeDefinitionForXYNoGroups(this.Definition.Plots[i]);
                    }
                }

                var categoriesMembers = chartDef.CategoryMembers;
                var seriesMembers = chartDef.SeriesMembers;

                var plot = new PlotRenderComponent(this.Definition, td, this.Definition.Plots[i], categoriesMembers, seriesMembers, this.ExpressionEvaluator, this.RenderingContext);
                plots.Add(plot);
            }
        }

        public override object GetService(Type serviceType)
        {
            // Lets callers that ask for the chart definition type receive the definition itself
            // instead of going through the base lookup.
            if (serviceType == typeof(Definition.Chart))
                return Definition;

            return base.GetService(serviceType);
        }

        /// <summary>
        /// The as-cast yields null when the report item is not a chart definition.
        /// </summary>
        public Definition.Chart Definition => (object)this.ReportItemDefinition as Definition.Chart;
        public IHeaderFooter Footer => footer ?? (footer = new HeaderFooterComponent(Definition, false, Definition.Footer, ExpressionEvaluator, RenderingContext));
        public IHeaderFooter Header => header ?? (header = new HeaderFooterComponent(Definition, true, Definition.Header, ExpressionEvaluator, RenderingContext));
        public ChartPalette Palette => Definition.Palette;

        /// <summary>
        /// Each palette entry is evaluated once, and an entry that evaluates to null becomes
        /// "Silver". The whole array is null when the definition has no custom palette.
        /// </summary>
        public string[] CustomPalette => customPalette ?? (customPalette = Definition.CustomPalette?.Select(v => ExpressionEvaluator.Evaluate(v)?.ToString() ?? "Silver").ToArray());

        public IPlotArea PlotArea => plotArea ?? (plotArea = new PlotAreaComponent(Definition, Definition.PlotArea, ExpressionEvaluator, RenderingContext));

        /// <summary>
        /// Builds a new item collection over the plots list on each read.
        /// </summary>
        public IItemCollection<IPlot> Plots => plots.ToItemCollection();

        public IDictionary<string, IAction> Actions => actions;

        public override ChangeResult OnClick(IReportItem reportItem, int xPosition, int yPosition, string imageMapId, MouseButton button)
        {
            // With more than one theme, the click is ignored before imageMapId is even checked.
            if (Program?.Services.ThemeCount > 1)
            {
                return ChangeResult.None;
            }

            if (imageMapId == null)
                throw new ArgumentNullException(nameof(imageMapId));

            // An id with no registered action is traced and returns ChangeResult.None rather than
            // throwing.
            if (Actions != null && Actions.TryGetValue(imageMapId, out var action))
            {
                return new ChangeResult(action, ChangeType.Action);
            }

            System.Diagnostics.Trace.TraceInformation("OnClick handler failed to locate data point, ignoring event");

            return ChangeResult.None;
        }

        #region IReportItem Members

        /// <summary>
        /// Re-evaluated on every read; returns null when the expression evaluates to null.
        /// </summary>
        public string AccessibleDescription => ExpressionEvaluator.Evaluate(Definition.AccessibleDescription)?.ToString();

        #endregion
    }


    internal static class DictionaryExtensions
    {
        /// <summary>
        /// Skips null keys and keeps the first value when a key already exists, so repeated calls
        /// neither throw nor overwrite.
        /// </summary>
        public static void TryAdd(this Dictionary<string, object> dictionary, string key, object value)
        {
            if (key != null)
            {
                if (!dictionary.ContainsKey(key))
                {
                    dictionary.Add(key, value);
                }
            }
        }
    }
}
