/*
 * Adds the X and Y axes from a chart template context to the chart's plot area, titles each one
 * and binds it to the template's plot. A plot area is created only when the chart lacks one and
 * the template supplies at least one axis. A null chart or template does nothing.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Tools;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.Definition.TemplateManager;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core
{
    using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;

    internal static class ChartAxes
    {
        internal static void AddAxes(Chart chart, ChartTemplateContext template, ChartElementsFactory chartElementsFactory)
        {
            if (chart == null || template == null)
            {
                return;
            }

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

        /// <summary>
        /// The Y title is the series name only when the plot has exactly one series with a
        /// non-blank name. Two named series, or a single unnamed one, keep the stub caption.
        /// </summary>
        private static void AddAxisY(ChartTemplateContext template, Chart chart)
        {
            if (template.AxisY == null)
            {
                return;
            }

            var axesYCaption = DataBindingWizardResources.AxesYStubCaption;

            if (template.Plot.DataSeries.Count == 1)
            {
                var series = template.Plot.DataSeries.FirstOrDefault();

                if (series != null && !string.IsNullOrWhiteSpace(series.Name))
                    axesYCaption = series.Name;
            }

            template.AxisY.TitleStyle = ChartStyles.CreateDefaultAxisTitleStyle();
            // The list is cleared before adding, so the axis lists only the template's plot,
            // whatever it held before.
            template.AxisY.Plots.Clear();
            template.AxisY.Plots.Add(template.Plot.Name);
            template.AxisY.Title = axesYCaption;
            chart.PlotArea.Axes.Add(template.AxisY);
        }

        private static void AddAxisX(ChartTemplateContext template, Chart chart)
        {
            if (template.AxisX == null)
            {
                return;
            }

            var category = template.Plot.CategoryGroupings.FirstOrDefault();
            template.AxisX.TitleStyle = ChartStyles.CreateDefaultAxisTitleStyle();
            template.AxisX.Plots.Clear();
            template.AxisX.Plots.Add(template.Plot.Name);
            // The first category grouping's label names the X axis; with no category grouping the
            // stub caption is used.
            template.AxisX.Title = category == null ? DataBindingWizardResources.AxesXStubCaption : category.Grouping.Label.ToString();
            chart.PlotArea.Axes.Add(template.AxisX);
        }
    }
}
