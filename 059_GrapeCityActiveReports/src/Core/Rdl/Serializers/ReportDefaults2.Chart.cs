using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.PageReportModel.DV;
    using Axis = GrapeCity.ActiveReports.PageReportModel.DV.Axis;
    using AxisMode = GrapeCity.DataVisualization.Options.AxisMode;
    using AxisPosition = GrapeCity.DataVisualization.Options.AxisPosition;
    using AxisType = GrapeCity.DataVisualization.Options.AxisType;
    using ClippingMode = GrapeCity.DataVisualization.Options.ClippingMode;
    using DVChart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;
    using LegendType = GrapeCity.DataVisualization.Options.LegendType;
    using LineAspect = GrapeCity.DataVisualization.Options.LineAspect;
    using LinePosition = GrapeCity.DataVisualization.Options.LinePosition;
    using Orientation = GrapeCity.DataVisualization.Chart.Orientation;
    using OverlappingLabels = GrapeCity.DataVisualization.Options.OverlappingLabels;
    using ShowNulls = GrapeCity.DataVisualization.Options.ShowNulls;
    using TextPosition = GrapeCity.DataVisualization.Options.TextPosition;
    using TickMark = GrapeCity.DataVisualization.Options.TickMark;
    using ValueScaleType = GrapeCity.DataVisualization.Options.ValueScaleType;

    /// <summary>
    /// Defaults of the DV chart's JSON design form: each is the value that a new object of the chart
    /// model holds, so a value left out of the JSON reads back as the model's own default.
    /// </summary>
    internal static partial class ReportDefaults2
    {
        #region Chart
        private static readonly Axis NewAxis = new Axis(null);
        private static readonly LegendOption NewLegend = new LegendOption(string.Empty, null);
        private static readonly GlobalLegendOption NewGlobalLegend = new GlobalLegendOption();
        private static readonly BarOption NewBar = new BarOption();
        private static readonly PlotConfig NewPlotConfig = new PlotConfig();
        private static readonly TextConfig NewTextConfig = new TextConfig();
        private static readonly ValueAggregateEncoding.DetailEncoding NewDetailEncoding = new ValueAggregateEncoding.DetailEncoding();
        private static readonly Plot NewPlot = new Plot();

        public static readonly bool ChartAxisAxisLine = NewAxis.AxisLine;
        public static readonly int ChartAxisLabelAngle = NewAxis.LabelAngle;
        public static readonly int ChartAxisLabelRowCount = NewAxis.LabelRowCount;
        public static readonly bool ChartAxisLabels = NewAxis.Labels;
        public static readonly double ChartAxisLogBase = NewAxis.LogBase;
        public static readonly bool ChartAxisMajorGrid = NewAxis.MajorGrid;
        public static readonly TickMark ChartAxisMajorTicks = NewAxis.MajorTicks;
        public static readonly ExpressionInfo ChartAxisMajorTicksSize = NewAxis.MajorTickSize;
        public static readonly bool ChartAxisMinorGrid = NewAxis.MinorGrid;
        public static readonly TickMark ChartAxisMinorTicks = NewAxis.MinorTicks;
        public static readonly ExpressionInfo ChartAxisMinorTicksSize = NewAxis.MinorTickSize;
        public static readonly AxisOverlappingLabels ChartAxisOverlappingLabels = NewAxis.OverlappingLabels;
        public static readonly AxisPosition ChartAxisPosition = NewAxis.Position;
        public static readonly bool ChartAxisReversed = NewAxis.Reversed;
        public static readonly ValueScaleType ChartAxisScale = NewAxis.Scale;
        public static readonly AxisType ChartAxisType = NewAxis.Type;
        /// <summary>
        /// The axis and legend size limit (a fraction of the chart, the RDL serializers' default).
        /// </summary>
        public static readonly double MaxWidthHeight = ReportDefaults.Singleton.MaxWidthHeightDefault;

        public static readonly bool ChartPlotLegendHidden = NewLegend.Hidden;
        public static readonly Orientation ChartPlotLegendOrientation = NewLegend.Orientation;
        public static readonly Position ChartPlotLegendPosition = NewLegend.Position;
        public static readonly ExpressionInfo ChartPlotLegendIconColor = NewLegend.IconColor;
        public static readonly LegendType ChartPlotLegendType = NewLegend.Type;

        public static readonly AggregateType ChartPlotEncodingAggregate = new ValueAggregateEncoding.AggregateEncoding().Aggregate;
        public static readonly bool ChartPlotEncodingExcludeNulls = NewDetailEncoding.ExcludeNulls;
        public static readonly ValueAggregateEncoding.DetailEncoding.GroupType ChartPlotEncodingGroup = NewDetailEncoding.Group;
        public static readonly SortType ChartPlotEncodingSort = NewDetailEncoding.Sort;
        public static readonly ExpressionInfo ChartPlotEncodingSortingField = NewDetailEncoding.SortingField;

        public static readonly LinePosition ChartPlotConfigTextLinePosition = NewTextConfig.LinePosition;
        public static readonly double ChartPlotConfigTextOffset = NewTextConfig.Offset;
        public static readonly OverlappingLabels ChartPlotConfigTextOverlappingLabels = NewTextConfig.OverlappingLabels;
        public static readonly TextPosition ChartPlotConfigTextPosition = NewTextConfig.TextPosition;
        public static readonly string ChartPlotConfigTextTemplate = NewTextConfig.Template;
        public static readonly string ChartPlotConfigTooltipTemplate = new TooltipConfig().Template;
        public static readonly TargetProperty ChartPlotConfigRulePropertyTarget = new RuleProperty().TargetProperty;
        public static readonly ExpressionInfo ChartPlotConfigRulePropertyValue = new RuleProperty().Value;
        public static readonly ExpressionInfo ChartPlotConfigRuleCondition = new Rule().Condition;

        public static readonly bool ChartPlotConfigBarLines = NewPlotConfig.BarLines;
        public static readonly ClippingMode ChartPlotConfigClippingMode = NewPlotConfig.ClippingMode;
        public static readonly double ChartPlotConfigOffset = NewPlotConfig.Offset;
        public static readonly double ChartPlotConfigInnerRadius = NewPlotConfig.InnerRadius;
        public static readonly LineAspect ChartPlotConfigLineAspect = NewPlotConfig.LineAspect;
        public static readonly AxisMode ChartPlotConfigAxisMode = NewPlotConfig.AxisMode;
        public static readonly ShowNulls ChartPlotConfigShowNulls = NewPlotConfig.ShowNulls;
        public static readonly int ChartPlotConfigStartAngle = NewPlotConfig.StartAngle;
        public static readonly bool ChartPlotConfigSwapAxes = NewPlotConfig.SwapAxes;
        public static readonly int ChartPlotConfigSweep = NewPlotConfig.Sweep;
        public static readonly bool ChartPlotConfigSymbols = NewPlotConfig.Symbols;
        public static readonly SymbolShape ChartPlotConfigSymbolShape = NewPlotConfig.SymbolShape;
        public static readonly double ChartPlotConfigOpacity = NewPlotConfig.Opacity;
        public static readonly int ChartPlotConfigSymbolSize = NewPlotConfig.SymbolSize;

        public static readonly string ChartPlotName = NewPlot.Name;
        public static readonly ChartType ChartPlotType = NewPlot.Type;
        public static readonly PlotChartType PlotChartType = NewPlot.PlotChartType;
        public static readonly PlotChartSubtype PlotChartSubtype = NewPlot.PlotChartSubtype;

        public static readonly double? ChartBarBottomWidth = NewBar.BottomWidth;
        public static readonly double? ChartBarNeckHeight = NewBar.NeckHeight;
        public static readonly double? ChartBarOverlap = NewBar.Overlap;
        public static readonly double? ChartBarTopWidth = NewBar.TopWidth;
        public static readonly double? ChartBarWidth = NewBar.Width;

        public static readonly bool ChartLegendHidden = NewGlobalLegend.Hidden;
        public static readonly Orientation ChartLegendOrientation = NewGlobalLegend.Orientation;
        public static readonly Position ChartLegendPosition = NewGlobalLegend.Position;
        public static readonly bool ChartLegendWrapping = NewGlobalLegend.Wrapping;
        public static readonly ChartPalette ChartPalette = new DVChart().Palette;
        #endregion Chart
    }
}
