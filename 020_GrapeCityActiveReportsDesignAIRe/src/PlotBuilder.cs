/*
 * Assembles a plot from the chart model and attaches it to the chart. AddPlots first renames the
 * context's plot under the chart's name, then adds a series grouping and a category grouping when
 * the model has their settings. Next it fills data series from the model's values and points unset
 * legend fields at the series grouping's first expression. Only then does it add the plot to the
 * chart's Plots.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal static class PlotBuilder
    {
        private static void UpdateNameProperties(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart chart, ChartBuildContext template)
        {
            // Name is rewritten first because the data collection and data element names below are
            // derived from the new value, not the old one.
            template.Plot.Name = string.Format(ReportDefaults.ChartPlotNamePattern, chart.Name, template.Plot.Name);
            template.Plot.DataCollectionName = string.Format(ReportDefaults.ChartPlotDataCollectionNamePattern, template.Plot.Name);
            template.Plot.DataElementName = template.Plot.Name;
        }

        private static void UpdateCategoryGroupings(ChartBuildContext template, CategorySettings? categoriesSettings, ConverterSettings converterSettings)
        {
            if (categoriesSettings == null)
            {
                return;
            }

            var categoryGrouping = categoriesSettings.CreateCategoryGrouping(converterSettings);
            template.Plot.CategoryGroupings.Add(categoryGrouping);
        }

        private static void UpdateValues(ChartBuildContext template, ChartDefinition chartDefinition)
        {
            // With no chart values, no data series are added at all, not even range series.
            if (chartDefinition.ChartValues == null || chartDefinition.ChartValues.Any() == false)
            {
                return;
            }

            IEnumerable<DataSeries> series;

            // Funnel charts with at least one range setting get their series from the range
            // builder and skip the model's own Build. A Funnel with an empty range list falls
            // through to Build like other charts.
            if (chartDefinition.ChartType == ChartType.Funnel && chartDefinition.RangeSettings != null)
            {
                if (chartDefinition.RangeSettings!.Any())
                {
                    var data = new DataSeriesBuilder(chartDefinition).BuildRanges().ToList();
                    template.Plot.DataSeries.AddRange(data);
                    return;
                }
            }

            series = chartDefinition.Build();
            template.Plot.DataSeries.AddRange(series);
        }

        /// <summary>
        /// Fills only legend fields that are still null. The color legend takes the grouping
        /// expression, while shape and size legends get an empty string; a field that is already
        /// set is kept.
        /// </summary>
        private static void UpdateSeries(ChartBuildContext template, string fieldName)
        {
            if (template.Plot.ColorSeries != null && template.Plot.ColorSeries.Field == null)
            {
                template.Plot.ColorSeries.Field = fieldName;
            }

            if (template.Plot.ShapeSeries != null && template.Plot.ShapeSeries.Field == null)
            {
                template.Plot.ShapeSeries.Field = string.Empty;
            }

            if (template.Plot.SizeSeries != null && template.Plot.SizeSeries.Field == null)
            {
                template.Plot.SizeSeries.Field = string.Empty;
            }
        }

        /// <summary>
        /// Adds the plots to the specified chart definition.
        /// </summary>
        /// <param name="chart">The chart definition.</param>
        /// <param name="template">The chart plot template.</param>
        /// <param name="chartDefinition">The chart model.</param>
        /// <param name="converterSettings">The converter settings.</param>
        internal static void AddPlots(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart chart, ChartBuildContext template, ChartDefinition chartDefinition, ConverterSettings converterSettings)
        {
            // Any null argument, or a context without a plot, ends the call with nothing added to
            // the chart.
            if (chart == null || template == null || chartDefinition == null || template.Plot == null)
            {
                return;
            }

            UpdateNameProperties(chart, template);

            SeriesGrouping? seriesGrouping = null;
            if (chartDefinition.SeriesSettings != null)
            {
                seriesGrouping = SeriesBuilder.CreateSeriesGrouping(template.Plot, chartDefinition.SeriesSettings, converterSettings);
                template.Plot.SeriesGroupings.Add(seriesGrouping);
            }

            UpdateCategoryGroupings(template, chartDefinition.CategorySettings, converterSettings);
            UpdateValues(template, chartDefinition);

            // UpdateSeries runs after values are built and only when the model supplied series
            // settings; the cast takes the first group expression, or null if there is none.
            if (seriesGrouping != null)
            {
                UpdateSeries(template, (string)seriesGrouping.Grouping.GroupExpressions.FirstOrDefault());
            }

            chart.Plots.Add(template.Plot);
        }
    }
}
