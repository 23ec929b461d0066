/*
 * Assembles the chart's single plot-area option from the plot-area style (fill, border, padding),
 * its axes, its legends and the chart-wide legend. Axis and legend conversion are delegated to
 * AxisOptionBuilder and LegendOptionBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class PlotAreaOptionBuilder
    {
        public static List<IPlotAreaOption> GetPlotAreaOptions(IChart chart)
        {
            // Axes are sorted by the integer value of their Type before conversion, so the output
            // groups axes by type.
            var plotAreaOption = new _PlotAreaOption
            {
                style = new _PlotAreaStyleOption
                {
                    fill = OptionValueConverter.CreateColorOption(chart.PlotArea.Style.BackgroundColor),
                },
                borderStyle = chart.PlotArea.Style.GetLineStyle(),
                padding = chart.PlotArea.Style.GetPaddings(),
                axes = AxisOptionBuilder.GetChartAxisOptions(chart.PlotArea.Axes.OrderBy(a => (int)a.Type)),
                legends = new List<GrapeCity.DataVisualization.Options.ILegendOption>(chart.PlotArea.Legends.Select(LegendOptionBuilder.GetLegendOption)),
                legend = LegendOptionBuilder.GetGlobalLegendOption(chart)
            };

            // The list always holds exactly this one plot area.
            return new List<IPlotAreaOption>
            {
               plotAreaOption
            };
        }
    }
}
