using GrapeCity.ActiveReports.PageReportModel.DV;
using ChartType = GrapeCity.ActiveReports.PageReportModel.ChartType;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// The plot definition.
    /// </summary>
    public interface IPlot
    {
        /// <summary>
        /// The type of chart.
        /// </summary>
        ChartType Type { get; }

        /// <summary>
        /// The name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The encodings.
        /// </summary>
        PlotEncodings Encodings { get; }

        /// <summary>
        /// The config.
        /// </summary>
        IPlotConfig Config { get; }

        /// <summary>
        /// The plot chart type.
        /// </summary>
        PlotChartType PlotChartType { get; }
    }
}
