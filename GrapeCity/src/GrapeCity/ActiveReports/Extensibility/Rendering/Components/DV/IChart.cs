using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// A DV chart data region as its renderer (Rendering.Components.DV.ChartRenderer) reads it: the
    /// options, plots and plot area, and the rows the plots draw from. Written from its implementers
    /// (the engine's ChartComponent, the designers' charts) and that renderer.
    /// </summary>
    public interface IChart : IDataRegion
    {
        IBarOption Bar { get; }
        IHeaderFooterOption Footer { get; }
        IHeaderFooterOption Header { get; }
        IGlobalLegendOption Legend { get; }
        ChartPalette Palette { get; }
        string[] CustomPalette { get; }
        IPlotArea PlotArea { get; }
        IItemCollection<IPlot> Plots { get; }
        IReadOnlyList<object> ChartData { get; }
        IDictionary<string, IAction> Actions { get; }
        IEvaluationContext EvaluationContext { get; }
    }
}
