/*
 * Copies the context's X and Y axes into the chart's plot area, binding each to the context's plot
 * and giving it a default title style and a caption. AddAxes creates a plot area only when none
 * exists and at least one axis is present. It then handles X before Y, so the axes are added in
 * that order. An axis that is null in the context is skipped.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
    internal static class AxisBuilder
    {
        internal static void AddAxes(Chart chart, ChartBuildContext template, ChartElementsFactory chartElementsFactory)
        {
            if (chart == null || template == null)
            {
                return;
            }

            // An existing plot area is kept as it is; with no axes and no plot area, nothing is
            // created here.
            if (chart.PlotArea == null)
            {
                if (template.AxisX != null || template.AxisY != null)
                {
                    chart.PlotArea = chartElementsFactory.CreatePlotArea();
                }
            }

            AddAxisX(template, chart);
            AddAxisY(template, chart);
        }

        private static void AddAxisY(ChartBuildContext template, Chart chart)
        {
            if (template.AxisY == null)
            {
                return;
            }

            // With one series named "Sales" the title becomes "Sales"; two series, or one series
            // with a blank name, keep the stub caption.
            var axisTitle = ReportDefaults.AxesYStubCaption;
            //If the resulting series count is equal to one then need to use series name as AxisY title
            if (template.Plot.DataSeries.Count == 1)
            {
                var series = template.Plot.DataSeries.FirstOrDefault();
                if (series != null && !string.IsNullOrWhiteSpace(series.Name))
                {
                    axisTitle = series.Name;
                }
            }

            template.AxisY.TitleStyle = DefaultStyles.CreateDefaultAxisTitleStyle();
            // Clearing first leaves the axis tied to exactly this one plot's name.
            template.AxisY.Plots.Clear();
            template.AxisY.Plots.Add(template.Plot.Name);
            template.AxisY.Title = axisTitle;
            chart.PlotArea.Axes.Add(template.AxisY);
        }

        private static void AddAxisX(ChartBuildContext template, Chart chart)
        {
            if (template.AxisX == null)
            {
                return;
            }

            var categoryGrouping = template.Plot.CategoryGroupings.FirstOrDefault();

            template.AxisX.TitleStyle = DefaultStyles.CreateDefaultAxisTitleStyle();
            template.AxisX.Plots.Clear();
            template.AxisX.Plots.Add(template.Plot.Name);
            // Only the first category grouping names the axis; with no grouping the stub caption
            // is used.
            template.AxisX.Title = categoryGrouping == null ? ReportDefaults.AxesXStubCaption : categoryGrouping.Grouping.Label.ToString();
            chart.PlotArea.Axes.Add(template.AxisX);
        }
    }
}
