namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// The chart type of a plot (names as the chart type mappers and converters use them); Custom leaves the plot's own Type in charge.
    /// </summary>
    public enum PlotChartType
    {
        Custom,
        Area,
        Bar,
        Bubble,
        Candlestick,
        Category,
        Column,
        Funnel,
        Gantt,
        Gauge,
        HighLowClose,
        HighLowOpenClose,
        Line,
        Pie,
        Polar,
        PolarBar,
        PolarColumn,
        Pyramid,
        Radar,
        RadarArea,
        RadarBubble,
        RadarLine,
        RadarScatter,
        RangeArea,
        RangeBar,
        RangeColumn,
        Scatter
    }
}
