/*
 * Fills a chart template's plot from the chart wizard model and then adds that plot to a chart.
 * The plot is renamed after the chart, and an optional series grouping and a category grouping are
 * attached. Data series come from gauge ranges or from the general series factory. Empty color,
 * shape and size series fields are then filled. Every step changes template.Plot in place, and the
 * plot joins chart.Plots only after all of them.
 */
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using ChartTemplateContext = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.TemplateManager.ChartTemplateContext;
    internal static class ChartPlotBuilder
    {
        private static void UpdateNameProperties(Core.ReportItems.Chart.Definition.Chart chart, ChartTemplateContext template)
        {
            template.Plot.Name = string.Format(ReportDefaults.ChartPlotNamePattern, chart.Name, template.Plot.Name);
            template.Plot.DataCollectionName = string.Format(ReportDefaults.ChartPlotDataCollectionNamePattern, template.Plot.Name);
            template.Plot.DataElementName = template.Plot.Name;
        }

        private static void UpdateCategoryGroupings(ChartTemplateContext template, CategoryGrouping2 categoriesSettings)
        {
            // Null category settings leave the plot without a category grouping; this is not an
            // error.
            if (categoriesSettings == null) 
                return;
            var categoryGrouping = CategoryGroupingFactory.CreateCategoryGrouping(categoriesSettings);
            template.Plot.CategoryGroupings.Add(categoryGrouping);
        }

        private static void UpdateValues(ChartTemplateContext template, ChartDataRegion chartWizardModel)
        {
            if (chartWizardModel.ValuesSettings == null)
                return;
            // A gauge with range settings gets one series per range. Any other case, including a
            // gauge without ranges, goes through ChartSeriesFactory. ToList runs the lazy range
            // iterator once before AddRange.
            var dataSeries = chartWizardModel.PlotType == DvChartTemplateType.Gauge && chartWizardModel.ChartRangesSettings?.Ranges != null
                ? new RangeSeriesBuilder(chartWizardModel).BuildRanges().ToList() 
                : ChartSeriesFactory.Build(chartWizardModel);

            template.Plot.DataSeries.AddRange(dataSeries);
        }

        /// <summary>
        /// Fills only fields that are still null, so values the template already set are kept.
        /// Color takes the given field expression, while shape and size get an empty string.
        /// </summary>
        private static void UpdateSeries(ChartTemplateContext template, string fieldName)
        {
            if (template.Plot.ColorSeries != null && template.Plot.ColorSeries.Field == null)
                template.Plot.ColorSeries.Field = fieldName;
            if (template.Plot.ShapeSeries != null && template.Plot.ShapeSeries.Field == null)
                template.Plot.ShapeSeries.Field = string.Empty;
            if (template.Plot.SizeSeries != null && template.Plot.SizeSeries.Field == null)
                template.Plot.SizeSeries.Field = string.Empty;
        }

        internal static void AddPlots(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart chart, ChartTemplateContext template, ChartDataRegion chartWizardModel)
        {
            // Returns silently, changing nothing, if the chart, template, model or template plot
            // is null.
            if (chart == null || template == null || chartWizardModel == null || template.Plot == null)
                return;
            UpdateNameProperties(chart, template);

            // Kept in a local so UpdateSeries runs only when a series grouping was created.
            SeriesGrouping seriesGrouping = null;
            if (chartWizardModel.SeriesSettings != null)
            {
                seriesGrouping = SeriesGroupingFactory.CreateSeriesGrouping(template.Plot, chartWizardModel.SeriesSettings);
                template.Plot.SeriesGroupings.Add(seriesGrouping);
            }
            UpdateCategoryGroupings(template, chartWizardModel.CategoriesSettings);
            UpdateValues(template, chartWizardModel);
            if (seriesGrouping != null)
                UpdateSeries(template, seriesGrouping.Grouping.GroupExpressions.FirstOrDefault());

            chart.Plots.Add(template.Plot);
        }
    }
}
