/*
 * Mutable object graph for chart answers. A ChartOutputModel lists ChartDefinitions, and each
 * names a chart type, the values to plot, optional range settings and the fields that group series
 * and categories. Fields are referred to by name through Field objects. Every property has a
 * public setter and no constructor sets anything, so collections and nested objects start null and
 * enum properties start at their 0 member.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder
{
    public sealed class ChartOutputModel
    {
        public IEnumerable<ChartDefinition> Charts { get; set; }
    }

    public sealed class CategorySettings
    {
        public Field GroupBy { get; set; }
    }

    public sealed class ChartDefinition
    {
        public string Description { get; set; }

        public ChartType ChartType { get; set; }

        public IEnumerable<ChartValue> ChartValues { get; set; }
        public IEnumerable<RangeSettings> RangeSettings { get; set; }

        public SeriesSettings SeriesSettings { get; set; }
        public CategorySettings CategorySettings { get; set; }
    }

    public sealed class ChartValue
    {
        public string Caption { get; set; }

        public ValueType ValueType { get; set; }

        public Field Start { get; set; }

        public Field End { get; set; }

        public ChartAggregateType Aggregation { get; set; }
    }

    public sealed class RangeSettings
    {
        public Field Field { get; set; }

        public ChartAggregateType Aggregation { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Only Column has an explicit number, so the rest count up from it: Polar is 23 and the tail
    /// starts at AreaChart, 24. Inserting a member shifts the number of every later one.
    /// </summary>
    public enum ChartType
    {
        Column = 0,

        Bar,

        Area,

        Line,

        PieStacked,

        DoughnutStacked,

        Gauge,

        Scatter,

        Bubble,

        RangeArea,

        RangeBar,

        RangeColumn,

        RadarArea,

        RadarScatter,

        RadarLine,

        RadarBubble,

        Candlestick,

        HighLowClose,

        HighLowOpenClose,

        FunnelStacked,

        PyramidStacked,

        Gantt,

        Spiral,

        Polar,

        // The kinds that the chart builders (020) also name; the AI answers only the kinds above.
        AreaChart, Auto, BarChart, BarMultiStacked, BoxPlot, BubbleBackground, BubbleChart, ColumnChart, ColumnMultiStacked, Donut, DotPlot, Doughnut, DoughnutChart, Funnel, GanttChart, GaugeChart, Heatmap, Histogram, KagiChart, LineChart, Pie, PieChart, RadarLineMarker, Range, RangeBarChart, RenkoChart, ReverseArea, ReverseBar, ReverseColumn, ReverseLine, ScatterChart, SparkArea, SparkColumn, SparkLine, StackedArea, StackedArea100, StackedBar, StackedBarChart, StackedColumn, ThreeLineBreakChart, TimeLine, TimeLineComparative, Waterfall, WideBubble, XPercentBarMultiStacked, XYLine, YPercentColumnMultiStacked
    }

    /// <summary>
    /// Several names share a number. Start, Value and AggregateType equal Default (0), and
    /// TimeScale equals Range (1). So ValueType.Value == ValueType.Start is true, and ToString on 0
    /// may return any of those names.
    /// </summary>
    public enum ValueType
    {
        Default = 0,
        Range = 1,
        // The names the chart builders (020) read the two kinds under: a single value (its Start field) and a range.
        Start = Default,
        Value = Default,
        AggregateType = Default,
        TimeScale = Range,
        IndependentType = 2
    }

    /// <summary>
    /// Numbered from None, 0, through First, 13. These numbers differ from the tablix
    /// AggregateType, where Sum is 0 rather than 11.
    /// </summary>
    public enum ChartAggregateType
    {
        None = 0,
        Average,
        Count,
        CountOfAll,
        CountDistinct,
        List,
        Max,
        Min,
        PopulationStandardDeviation,
        PopulationVariance,
        StandardDeviation,
        Sum,
        Variance,

        First
    }

    public sealed class SeriesSettings
    {
        public Field GroupBy { get; set; }
        public LayoutType LayoutType { get; set; }
    }

    /// <summary>
    /// The explicit numbers make Cluster the default, not None.
    /// </summary>
    public enum LayoutType
    {
        Cluster = 0,
        Stack = 1,
        None = 2
    }
}
