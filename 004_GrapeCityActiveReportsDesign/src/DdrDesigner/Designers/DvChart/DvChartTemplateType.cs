using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    /// <summary>
    /// Type of the DataVisualizer chart template.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum DvChartTemplateType
    {
        /// <summary>
        /// Column
        /// </summary>
        Column,
        /// <summary>
        /// ColumnStacked
        /// </summary>
        ColumnStacked,
        /// <summary>
        /// ColumnPercent
        /// </summary>
        ColumnPercent,
        /// <summary>
        /// Bar
        /// </summary>
        Bar,
        /// <summary>
        /// BarStacked
        /// </summary>
        BarStacked,
        /// <summary>
        /// BarPercent
        /// </summary>
        BarPercent,
        /// <summary>
        /// Line
        /// </summary>
        Line,
        /// <summary>
        /// LineSmooth
        /// </summary>
        LineSmooth,
        /// <summary>
        /// Area
        /// </summary>
        Area,
        /// <summary>
        /// AreaStacked
        /// </summary>
        AreaStacked,
        /// <summary>
        /// AreaPercent
        /// </summary>
        AreaPercent,
        /// <summary>
        /// Pie
        /// </summary>
        Pie,
        /// <summary>
        /// PieStacked
        /// </summary>
        PieStacked,
        /// <summary>
        /// Doughnut
        /// </summary>
        Doughnut,
        /// <summary>
        /// DoughnutStacked
        /// </summary>
        DoughnutStacked,
        /// <summary>
        /// Pyramid
        /// </summary>
        Pyramid,
        /// <summary>
        /// PyramidStacked
        /// </summary>
        PyramidStacked,
        /// <summary>
        /// Funnel
        /// </summary>
        Funnel,
        /// <summary>
        /// FunnelStacked
        /// </summary>
        FunnelStacked,
        /// <summary>
        /// Bubble
        /// </summary>
        Bubble,
        /// <summary>
        /// Scatter
        /// </summary>
        Scatter,
        /// <summary>
        /// Gantt
        /// </summary>
        Gantt,
        /// <summary>
        /// Candlestick
        /// </summary>
        Candlestick,
        /// <summary>
        /// HighLowClose
        /// </summary>
        HighLowClose,
        /// <summary>
        /// HighLowOpenClose
        /// </summary>
        HighLowOpenClose,
        /// <summary>
        /// Spiral
        /// </summary>
        Spiral,
        /// <summary>
        /// SpiralStacked
        /// </summary>
        SpiralStacked,
        /// <summary>
        /// SpiralPercent
        /// </summary>
        SpiralPercent,
        /// <summary>
        /// Polar
        /// </summary>
        Polar,
        /// <summary>
        /// PolarStacked
        /// </summary>
        PolarStacked,
        /// <summary>
        /// PolarPercent
        /// </summary>
        PolarPercent,
        /// <summary>
        /// RadarArea
        /// </summary>
        RadarArea,
        /// <summary>
        /// RadarBubble
        /// </summary>
        RadarBubble,
        /// <summary>
        /// RadarScatter
        /// </summary>
        RadarScatter,
        /// <summary>
        /// RadarLine
        /// </summary>
        RadarLine,
        /// <summary>
        /// RangeArea
        /// </summary>
        RangeArea,
        /// <summary>
        /// RangeBar
        /// </summary>
        RangeBar,
        /// <summary>
        /// RangeColumn
        /// </summary>
        RangeColumn,
        
        /// <summary>
        /// Gauge
        /// </summary>
        Gauge
    }
}
