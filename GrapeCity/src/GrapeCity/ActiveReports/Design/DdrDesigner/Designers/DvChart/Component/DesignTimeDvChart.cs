/*
 * Adapts a page report chart model to the rendering-side chart interfaces so the designer can draw
 * a preview. DesignTimeDvChart builds its wrappers once in its constructor: style, bar, optional
 * header and footer, global legend, plot area and plots. Each wrapper keeps a reference to its
 * model object and reads through to it on every property access. Expression-valued properties are
 * evaluated on each read through an IExpressionEvaluatorService taken from the site and passed
 * down to every wrapper that evaluates. Child collections are copied into lists at construction,
 * so items later added to or removed from the model are not seen until a new wrapper is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Component
{
    using ValueScaleType = GrapeCity.DataVisualization.Options.ValueScaleType;
    using VAlign = GrapeCity.DataVisualization.Options.VAlign;
    using TickMark = GrapeCity.DataVisualization.Options.TickMark;
    using Orientation = GrapeCity.DataVisualization.Chart.Orientation;
    using LegendType = GrapeCity.DataVisualization.Options.LegendType;
    using HAlign = GrapeCity.DataVisualization.Options.HAlign;
    using AxisType = GrapeCity.DataVisualization.Options.AxisType;
    using AxisPosition = GrapeCity.DataVisualization.Options.AxisPosition;
    using Position = GrapeCity.ActiveReports.PageReportModel.Position;
    internal class DesignTimeDvChart : IChart
    {
        /// <summary>
        /// Model being wrapped; pass-through properties such as Name, Width and KeepTogether read
        /// it on every access, so edits to the model show without rebuilding the wrapper.
        /// </summary>
        private readonly GrapeCity.ActiveReports.PageReportModel.DV.Chart _chart;
        private readonly ISite _site;
        /// <summary>
        /// May be null when the site is null or does not offer the service; the same instance is
        /// handed unchanged to every child wrapper built in the constructor.
        /// </summary>
        private IExpressionEvaluatorService _expressionEvaluatorService;
        public IExpressionEvaluatorService ExpressionEvaluatorService => _expressionEvaluatorService;

        /// <summary>
        /// Wraps the chart model for the designer's preview; the option wrappers are built once here
        /// (the chart's style, the header and footer only when the model has them).
        /// </summary>
        public DesignTimeDvChart(GrapeCity.ActiveReports.PageReportModel.DV.Chart chart, ISite site)
        {
            _chart = chart;
            _site = site;
            // The null-conditional call means a null site yields a null evaluator here instead of
            // throwing during construction.
            _expressionEvaluatorService = site?.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
            // Copied once, unlike Name or Width, so a later change to the model's DataSetName is
            // not reflected until a new wrapper is created.
            DataSetName = chart.DataSetName;
            Style = new DesignStyle(chart.Style, _expressionEvaluatorService);
            Bar = new BarOption(chart.Bar);
            // Header and Footer stay null when the model has none, so consumers must null-check
            // them; Legend, PlotArea and Plots are always created.
            Header = chart.Header != null ? new HeaderFooterOption(chart.Header, _expressionEvaluatorService) : null;
            Footer = chart.Footer != null ? new HeaderFooterOption(chart.Footer, _expressionEvaluatorService) : null;
            Legend = new GlobalLegend(chart.Legend, _expressionEvaluatorService);
            PlotArea = new PlotArea(chart.PlotArea, _expressionEvaluatorService);
            Plots = new PlotCollection(chart.Plots, _expressionEvaluatorService);
        }

        public object? GetService(Type serviceType)
        {
            // Resolved through the site on every call; nothing is cached here.
            return _site.GetService(serviceType);
        }

        /// <summary>
        /// Looked up from the site on each read, so it returns null whenever the site does not
        /// provide an IEvaluationContext.
        /// </summary>
        public IEvaluationContext? EvaluationContext => _site.GetService(typeof(IEvaluationContext)) as IEvaluationContext;

        public IEnumerable<IRenderComponent> RenderComponents { get; }

        /// <summary>
        /// Evaluated on every read rather than stored, so expression changes in the model show up
        /// on the next access.
        /// </summary>
        public string? Label => ReportDesignHelpers.Evaluate<string>(_expressionEvaluatorService, _chart.Label);

        /// <summary>
        /// Intentionally empty: at design time there is no data scope or property bag to bind to.
        /// </summary>
        public void Initialize(IDataScope? dataScope, IPropertyBag? propertyBag)
        {
        }

        public ChangeResult OnClick(IReportItem? reportItem, int offsetX, int offsetY, string? parameters, MouseButton button)
        {
            // Clicks in the designer preview never trigger a re-render or a state change.
            return ChangeResult.None;
        }

        public string Name => _chart.Name;

        public string DataElementName => _chart.DataElementName;

        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput DataElementOutput { get; }
        public Length Top { get; }
        public Length Left { get; }

        public Length Width => _chart.Width;
        public Length Height => _chart.Height;
        /// <summary>
        /// Bookmark and ToolTip use the same per-read evaluation as Label.
        /// </summary>
        public string Bookmark => ReportDesignHelpers.Evaluate<string>(_expressionEvaluatorService, _chart.Bookmark);
        public string ToolTip => ReportDesignHelpers.Evaluate<string>(_expressionEvaluatorService, _chart.ToolTip);
        public int ZIndex { get; }
        public IStyle Style { get; }
        /// <summary>
        /// Fixed to false: the preview never hides the chart.
        /// </summary>
        public bool Hidden => false;

        public IAction Action { get; }
        public string ToggleItem { get; }
        public bool IsDynamicallyHidden { get; }
        public string StyleName { get; }
        public TargetDeviceKind TargetDevice { get; }
        public bool KeepTogether => _chart.KeepTogether;
        public string OverflowName => _chart.OverflowName;
        public bool NewSection { get; }
        public bool PageBreakAtStart { get; }
        public bool PageBreakAtEnd { get; }
        public ActiveReports.Layout.EndSection EndSection { get; }
        public string DataSetName { get; }
        public string NoRowsMessage { get; }
        /// <summary>
        /// Fixed to false, so NoRowsMessage and NoRowsTextBox are not consulted to replace the
        /// chart in the preview.
        /// </summary>
        public bool NoRows => false;

        public ITextBox NoRowsTextBox { get; }
        /// <summary>
        /// Recomputed on each read by passing this wrapper to DvChartDesignTimeData; the result is
        /// not cached, so repeated reads repeat that work.
        /// </summary>
        public IReadOnlyList<object>? ChartData => DvChartDesignTimeData.GetData(this);

        public IBarOption Bar { get; }

        public IHeaderFooterOption Footer { get; }

        public IHeaderFooterOption Header { get; }

        public IGlobalLegendOption Legend { get; }

        public GrapeCity.ActiveReports.PageReportModel.ChartPalette Palette => _chart.Palette;

        /// <summary>
        /// Each model palette entry is evaluated, and a null result is replaced by
        /// ColorExpressionDesigner.DefaultPaletteColor, so the array keeps one color per model
        /// entry. Example: three entries whose second evaluates to null give [first, default,
        /// third]. A null model palette gives a null array.
        /// </summary>
        public string[] CustomPalette => _chart.CustomPalette?.Select(a => _expressionEvaluatorService.Evaluate(a)?.ToString() ?? ColorExpressionDesigner.DefaultPaletteColor).ToArray();

        public IPlotArea PlotArea { get; }

        public IItemCollection<IPlot> Plots { get; }

        #region Interface Implementation

        IDictionary<string, IAction> IChart.Actions { get; }

        #endregion
    }

    /// <summary>
    /// Pure pass-through of the model's bar sizing; each value stays nullable, so null means the
    /// model leaves it unset and nothing is substituted here.
    /// </summary>
    internal class BarOption : IBarOption
    {
        private readonly GrapeCity.ActiveReports.PageReportModel.DV.BarOption _chartBar;

        public BarOption(GrapeCity.ActiveReports.PageReportModel.DV.BarOption barOption)
        {
            _chartBar = barOption;
        }

        public double? BottomWidth => _chartBar.BottomWidth;
        public double? NeckHeight => _chartBar.NeckHeight;
        public double? Overlap => _chartBar.Overlap;
        public double? TopWidth => _chartBar.TopWidth;
        public double? Width => _chartBar.Width;
    }

    /// <summary>
    /// Shared by header and footer; the two styles are wrapped once, while Title is evaluated on
    /// every read.
    /// </summary>
    internal class HeaderFooterOption : IHeaderFooterOption
    {
        private readonly GrapeCity.ActiveReports.PageReportModel.DV.HeaderFooterOption _chartHeader;
        private readonly IExpressionEvaluatorService _evaluatorService;
        public HeaderFooterOption(GrapeCity.ActiveReports.PageReportModel.DV.HeaderFooterOption chartHeader, IExpressionEvaluatorService evaluatorService)
        {
            _chartHeader = chartHeader;
            _evaluatorService = evaluatorService;

            TextStyle = new DesignStyle(chartHeader.TextStyle, evaluatorService);
            Style = new DesignStyle(chartHeader.Style, evaluatorService);
        }

        /// <summary>
        /// The evaluated title is cast to string and a null result becomes an empty string, so
        /// consumers never see null here.
        /// </summary>
        public string Title => (string) _evaluatorService.Evaluate(_chartHeader.Title) ?? string.Empty;
        public double? Height => _chartHeader.Height;
        public HAlign HAlign => _chartHeader.HAlign;
        public VAlign VAlign => _chartHeader.VAlign;
        public IStyle TextStyle { get; }
        public IStyle Style { get; }
    }

    /// <summary>
    /// Axes and legends are built once from the model's plot area; their wrapper lists are fixed
    /// from then on.
    /// </summary>
    internal class PlotArea : IPlotArea
    {
        private IItemCollection<IAxis> _axes;
        private IItemCollection<ILegendOption> _legends;

        public PlotArea(GrapeCity.ActiveReports.PageReportModel.DV.PlotArea chartPlotArea, IExpressionEvaluatorService evaluatorService)
        {
            Style = new DesignStyle(chartPlotArea.Style, evaluatorService);
            _axes = new AxisCollection(chartPlotArea.Axes, evaluatorService);
            _legends = new LegendCollection(chartPlotArea.Legends, evaluatorService);
        }

        public IItemCollection<IAxis> Axes => _axes;
        public IItemCollection<ILegendOption> Legends => _legends;
        public IStyle Style { get; }
    }

    internal class AxisCollection : ItemCollection<IAxis>
    {
        /// <summary>
        /// ToList forces every Axis wrapper, with its nine DesignStyle objects, to be built now
        /// rather than lazily on enumeration.
        /// </summary>
        public AxisCollection(IEnumerable<GrapeCity.ActiveReports.PageReportModel.DV.Axis> axes, IExpressionEvaluatorService evaluator) : base(axes.Select<GrapeCity.ActiveReports.PageReportModel.DV.Axis, IAxis>(a => new Axis(a, evaluator)).ToList())
        {
        }
    }

    /// <summary>
    /// Read-only list view shared by all wrapper collections: it offers enumeration, Count and an
    /// indexer, but no way to add or remove items. Items keep the order of the model collection
    /// they were projected from.
    /// </summary>
    internal abstract class ItemCollection<T> : IItemCollection<T>
    {
        /// <summary>
        /// Owned by this collection; each subclass passes a list it just built with ToList, so no
        /// other code holds a reference to it.
        /// </summary>
        private List<T> _items;

        protected ItemCollection(List<T> items)
        {
            _items = items;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator delegates to the generic one so both yield the same items in
        /// the same order.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count => _items.Count;

        /// <summary>
        /// Follows List&lt;T&gt; indexing: an index below zero or at least Count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public T this[int index] => _items[index];
    }

    internal class LegendCollection : ItemCollection<ILegendOption>
    {
        /// <summary>
        /// Wraps each model legend in a Legend, building its styles and range list immediately.
        /// </summary>
        public LegendCollection(IEnumerable<LegendOption> legendOptions, IExpressionEvaluatorService expressionEvaluatorService) :
            base(legendOptions.Select<LegendOption, ILegendOption>(legend => new Legend(legend, expressionEvaluatorService)).ToList())
        {
        }
    }


    /// <summary>
    /// Also implements IMultiRowLabels, exposing the model's label row count; all styles are
    /// wrapped once, while text and numeric expressions are evaluated on each read.
    /// </summary>
    internal class Axis : IAxis, IMultiRowLabels
    {
        private readonly GrapeCity.ActiveReports.PageReportModel.DV.Axis _axis;
        private readonly IExpressionEvaluatorService _evaluatorService;

        public Axis(GrapeCity.ActiveReports.PageReportModel.DV.Axis axis, IExpressionEvaluatorService evaluatorService)
        {
            _axis = axis;
            _evaluatorService = evaluatorService;
            LabelStyle = new DesignStyle(axis.LabelStyle, evaluatorService);
            LineStyle = new DesignStyle(axis.LineStyle, evaluatorService);
            MajorGridStyle = new DesignStyle(axis.MajorGridStyle, evaluatorService);
            MajorTickStyle = new DesignStyle(axis.MajorTickStyle, evaluatorService);
            MinorGridStyle = new DesignStyle(axis.MinorGridStyle, evaluatorService);
            MinorTickStyle = new DesignStyle(axis.MinorTickStyle, evaluatorService);
            Style = new DesignStyle(axis.Style, evaluatorService);
            TextStyle = new DesignStyle(axis.TextStyle, evaluatorService);
            TitleStyle = new DesignStyle(axis.TitleStyle, evaluatorService);
        }

        public bool AxisLine => _axis.AxisLine;
        /// <summary>
        /// Format and Title are evaluated on every read; Title turns a null result into an empty
        /// string.
        /// </summary>
        public string Format => ReportDesignHelpers.Evaluate<string>(_evaluatorService, _axis.Format, "");
        public int LabelAngle => _axis.LabelAngle;
        public IStyle LabelStyle { get; }
        public bool Labels => _axis.Labels;
        public IStyle LineStyle { get; }
        public double LogBase => _axis.LogBase;
        public bool MajorGrid => _axis.MajorGrid;
        public IStyle MajorGridStyle { get; }

        /// <summary>
        /// Tick sizes go through Helper.EvaluateLength and are cast to Length each time they are
        /// read.
        /// </summary>
        public Length MajorTickSize =>
            (Length)Helper.EvaluateLength(_evaluatorService, _axis.MajorTickSize, "");

        public IStyle MajorTickStyle { get; }
        public TickMark MajorTicks => _axis.MajorTicks;
        /// <summary>
        /// MajorUnit, MinorUnit and Origin call the evaluator directly, whereas Max and Min go
        /// through ReportDesignHelpers.EvaluateIfConstant with null as the last argument; the two
        /// paths are separate helpers and need not treat an expression the same way.
        /// </summary>
        public object? MajorUnit => _evaluatorService.Evaluate(_axis.MajorUnit);
        public object? Max => ReportDesignHelpers.EvaluateIfConstant<object>(_evaluatorService, _axis.Max, null);
        public object? Min => ReportDesignHelpers.EvaluateIfConstant<object>(_evaluatorService, _axis.Min, null);
        public bool MinorGrid => _axis.MinorGrid;
        public IStyle MinorGridStyle { get; }

        public Length MinorTickSize =>
            (Length)Helper.EvaluateLength(_evaluatorService, _axis.MinorTickSize, "");

        public IStyle MinorTickStyle { get; }
        public TickMark MinorTicks => _axis.MinorTicks;
        public object? MinorUnit => _evaluatorService.Evaluate(_axis.MinorUnit);
        public object? Origin => _evaluatorService.Evaluate(_axis.Origin);
        public AxisOverlappingLabels OverlappingLabels => _axis.OverlappingLabels;
        /// <summary>
        /// Returned as the model's own sequence, not a copy, so it reflects later edits to the
        /// model.
        /// </summary>
        public IEnumerable<string> Plots => _axis.Plots;
        public AxisPosition Position => _axis.Position;
        public bool Reversed => _axis.Reversed;
        public ValueScaleType Scale => _axis.Scale;
        public IStyle Style { get; }
        public IStyle TextStyle { get; }
        public string Title => ReportDesignHelpers.Evaluate<string>(_evaluatorService, _axis.Title) ?? string.Empty;
        public IStyle TitleStyle { get; }
        public AxisType Type => _axis.Type;
        public AxisDateMode DateMode => _axis.DateMode;
        public double? Width => _axis.Width;
        public double? MaxWidth => _axis.MaxWidth;
        public double? Height => _axis.Height;
        public double? MaxHeight => _axis.MaxHeight;

        /// <summary>
        /// Fixed to ExpressionInfo.EmptyString, so design-time axis labels never come from a data
        /// field; only RowsCount is taken from the model.
        /// </summary>
        public ExpressionInfo LabelField => ExpressionInfo.EmptyString;

        public int RowsCount => _axis.LabelRowCount;
    }

    /// <summary>
    /// Per-plot-area legend; besides its styles it builds a RangeCollection, which wraps each model
    /// range option.
    /// </summary>
    internal class Legend : ILegendOption
    {
        private readonly LegendOption _legendOption;
        private readonly IExpressionEvaluatorService _evaluator;

        public Legend(LegendOption legendOption, IExpressionEvaluatorService evaluator)
        {
            _legendOption = legendOption;
            _evaluator = evaluator;
            Style = new DesignStyle(legendOption.Style, evaluator);
            TextStyle = new DesignStyle(legendOption.TextStyle, evaluator);
            TitleStyle = new DesignStyle(legendOption.TitleStyle, evaluator);
            // A null entry in the model's RangeOptions makes LegendRangeOption throw, and the
            // exception propagates up through LegendCollection and PlotArea, so constructing the
            // whole DesignTimeDvChart fails.
            RangeOptions = new RangeCollection(legendOption.RangeOptions);
        }

        public bool Hidden => _legendOption.Hidden;
        public Orientation Orientation => _legendOption.Orientation;
        public Position Position => _legendOption.Position;
        public IStyle Style { get; }
        public IStyle TextStyle { get; }
        public string Title => ReportDesignHelpers.Evaluate<string>(_evaluator, _legendOption.Title) ?? string.Empty;
        public IStyle TitleStyle { get; }
        public LegendType Type => _legendOption.Type;
        /// <summary>
        /// Title and IconColor are evaluated on each read and fall back to an empty string when the
        /// result is null.
        /// </summary>
        public string IconColor => ReportDesignHelpers.Evaluate<string>(_evaluator, _legendOption.IconColor) ?? string.Empty;
        public double? MaxWidth => _legendOption.MaxWidth;
        public double? MaxHeight => _legendOption.MaxHeight;
        public IItemCollection<ILegendRangeOption> RangeOptions { get;}
    }

    internal class RangeCollection : ItemCollection<ILegendRangeOption>
    {
        public RangeCollection(System.Collections.ObjectModel.Collection<GrapeCity.ActiveReports.PageReportModel.DV.LegendRangeOption> ranges) :
            base(ranges.Select<GrapeCity.ActiveReports.PageReportModel.DV.LegendRangeOption, ILegendRangeOption>((by) => new LegendRangeOption(by)).ToList())
        { }
    }

    internal class LegendRangeOption : ILegendRangeOption
    {
        private readonly GrapeCity.ActiveReports.PageReportModel.DV.LegendRangeOption _range;
        public LegendRangeOption(GrapeCity.ActiveReports.PageReportModel.DV.LegendRangeOption range)
        {
            // Null entries are rejected here, at construction, rather than on a later property
            // read.
            _range = range ?? throw new System.ArgumentNullException(nameof(range));
        }

        public double To => _range.To;
        /// <summary>
        /// Unlike the legend and axis titles, the range title is passed through as stored in the
        /// model, without expression evaluation.
        /// </summary>
        public string Title => _range.Title;
    }

    /// <summary>
    /// The evaluator is used only to build the three styles and is not kept, so every other
    /// property is a plain read of the model.
    /// </summary>
    internal class GlobalLegend : IGlobalLegendOption
    {
        private readonly GlobalLegendOption _chartLegend;

        public GlobalLegend(GlobalLegendOption chartLegend, IExpressionEvaluatorService evaluator)
        {
            _chartLegend = chartLegend;
            Style = new DesignStyle(chartLegend.Style, evaluator);
            TextStyle = new DesignStyle(chartLegend.TextStyle, evaluator);
            TitleStyle = new DesignStyle(chartLegend.TitleStyle, evaluator);
        }

        public bool Hidden => _chartLegend.Hidden;
        public Orientation Orientation => _chartLegend.Orientation;
        public Position Position => _chartLegend.Position;
        public IStyle Style { get; }
        public IStyle TextStyle { get; }
        public IStyle TitleStyle { get; }
        public bool Wrapping => _chartLegend.Wrapping;
    }

    internal class PlotCollection : ItemCollection<IPlot>
    {
        /// <summary>
        /// Wraps each model plot in a Plot together with the shared evaluator; the list is fixed
        /// once the chart wrapper is built.
        /// </summary>
        public PlotCollection(IEnumerable<GrapeCity.ActiveReports.PageReportModel.DV.Plot> plots, IExpressionEvaluatorService evaluator) : base(plots.Select<GrapeCity.ActiveReports.PageReportModel.DV.Plot, IPlot>(a => new Plot(a, evaluator)).ToList())
        { }
    }

    internal class RuleCollection : ItemCollection<IRule>
    {
        /// <summary>
        /// Rule, overlay, custom label, pointer and rule property collections follow the same
        /// pattern: eager projection into wrappers that share one evaluator.
        /// </summary>
        public RuleCollection(IEnumerable<GrapeCity.ActiveReports.PageReportModel.DV.Rule> rules, IExpressionEvaluatorService evaluator) : base(rules.Select<GrapeCity.ActiveReports.PageReportModel.DV.Rule, IRule>(a => new Rule(a, evaluator)).ToList())
        { }
    }

    internal class OverlayCollection : ItemCollection<IOverlay>
    {
        public OverlayCollection(IEnumerable<GrapeCity.ActiveReports.PageReportModel.DV.Overlay> overlays, IExpressionEvaluatorService evaluator)
            : base(overlays.Select<GrapeCity.ActiveReports.PageReportModel.DV.Overlay, IOverlay>(a => new Overlay(a, evaluator)).ToList())
        { }
    }

    internal class PlotLabelsCollection : ItemCollection<ICustomLabel>
    {
        public PlotLabelsCollection(IEnumerable<CustomLabel> customLabels, IExpressionEvaluatorService evaluator) :
            base(customLabels.Select<CustomLabel, ICustomLabel>(a => new PlotLabel(a, evaluator)).ToList())
        { }
    }

    internal class PlotPointersCollection : ItemCollection<IPointer>
    {
        public PlotPointersCollection(IEnumerable<Pointer> pointers, IExpressionEvaluatorService evaluator) : base(pointers.Select<Pointer, IPointer>(a => new PlotPointer(a, evaluator)).ToList())
        { }

    }

    internal class ActionPropertyCollection : ItemCollection<IRuleProperty>
    {
        public ActionPropertyCollection(IEnumerable<GrapeCity.ActiveReports.PageReportModel.DV.RuleProperty> actionProps, IExpressionEvaluatorService evaluator) :
            base(actionProps.Select<GrapeCity.ActiveReports.PageReportModel.DV.RuleProperty, IRuleProperty>(a => new RuleProperty(a, evaluator)).ToList())
        { }
    }

    /// <summary>
    /// Both arguments are null-checked, so building one without an evaluator throws
    /// ArgumentNullException instead of failing later on a read of Value.
    /// </summary>
    internal class RuleProperty : IRuleProperty
    {
        private readonly IExpressionEvaluatorService _expressionEvaluator;
        private readonly GrapeCity.ActiveReports.PageReportModel.DV.RuleProperty _actionProp;

        public RuleProperty(GrapeCity.ActiveReports.PageReportModel.DV.RuleProperty ruleProp, IExpressionEvaluatorService expressionEvaluator)
        {
            _actionProp = ruleProp ?? throw new ArgumentNullException(nameof(ruleProp));
            _expressionEvaluator =
                expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
        }

        public TargetProperty TargetProperty => _actionProp.TargetProperty;
        /// <summary>
        /// Evaluated on each read, so the target value follows the current expression in the model.
        /// </summary>
        public object? Value => _expressionEvaluator.Evaluate(_actionProp.Value);
    }

    /// <summary>
    /// Like RuleProperty, it throws ArgumentNullException at construction for a null rule or a null
    /// evaluator, so it cannot be built from a chart whose site lacks IExpressionEvaluatorService.
    /// </summary>
    internal class Rule : IRule
    {
        private readonly IExpressionEvaluatorService _expressionEvaluator;
        private readonly GrapeCity.ActiveReports.PageReportModel.DV.Rule _rule;

        public Rule(GrapeCity.ActiveReports.PageReportModel.DV.Rule rule, IExpressionEvaluatorService expressionEvaluator)
        {
            _rule = rule ?? throw new ArgumentNullException(nameof(rule));
            _expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
            // Rule properties are wrapped once here, and each one evaluates its own Value lazily.
            Properties = new ActionPropertyCollection(rule.RuleProperties, _expressionEvaluator);
        }

        public string Name => _rule.Name;
        /// <summary>
        /// Returned as the unevaluated model expression, unlike RuleProperty.Value, leaving
        /// evaluation of the condition to the caller.
        /// </summary>
        public ExpressionInfo Condition => _rule.Condition;
        public IItemCollection<IRuleProperty> Properties { get; }
    }
}
