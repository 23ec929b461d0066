/*
 * Completes a template plot and attaches it to a chart. AddPlots prefixes the plot's names with
 * the chart name, adds a series grouping when series settings exist, adds the category grouping
 * and fills the plot's data series. It then appends the plot to chart.Plots. The series grouping
 * is built before UpdateSeries because its first group expression becomes the field of an empty
 * color series.
 */
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.GaugeChart.SettingsModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.CustomChartSettingsBuilders.GaugeCustomSettingsBuilder;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.Definition.TemplateManager;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.ChartPlots
{
	internal static class ChartPlots
	{
		private static void UpdateNameProperties(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart chart, ChartTemplateContext template)
		{
			// The new Name feeds the next two lines, so this assignment must come first.
			template.Plot.Name = string.Format(Constants.ChartPlotNamePattern, chart.Name, template.Plot.Name);
			template.Plot.DataCollectionName = string.Format(Constants.ChartPlotDataCollectionNamePattern, template.Plot.Name);
			template.Plot.DataElementName = template.Plot.Name;
		}

		private static void UpdateCategoryGroupings(ChartTemplateContext template, ChartDataGroupingsCategoriesModel categoriesSettings)
		{
			if (categoriesSettings == null)
				return;

			var categoryGrouping = ChartPlotCategories.CreateCategoryGrouping(categoriesSettings);
			template.Plot.CategoryGroupings.Add(categoryGrouping);
		}

		private static void UpdateValues(ChartTemplateContext template, ChartWizardModel chartWizardModel)
		{
			// With no value settings the plot gets no data series, even for a gauge that has
			// ranges.
			if (chartWizardModel.ValuesSettings == null)
				return;
			// A gauge with ranges gets one series per range instead of value series, while a gauge
			// without ranges falls through to the normal values builder.
			if (chartWizardModel.PlotType == DdrDesigner.Designers.DvChart.DvChartTemplateType.Gauge)
			{
				if (chartWizardModel.ChartRangesSettings?.Ranges != null)
				{
					var ranges = new GuageRangesBuilder(chartWizardModel).BuildRanges().ToList();
					template.Plot.DataSeries.AddRange(ranges);
					return;
				}
			}
			var dataValues = ChartPlotValuesBuilder.Build(chartWizardModel);
			template.Plot.DataSeries.AddRange(dataValues);
		}

		/// <summary>
		/// Only fields that are still null get set: color takes the series group expression, and
		/// shape and size get an empty string.
		/// </summary>
		private static void UpdateSeries(ChartTemplateContext template, string fieldName)
		{
			if (template.Plot.ColorSeries != null && template.Plot.ColorSeries.Field == (ExpressionInfo)null)
			{
				template.Plot.ColorSeries.Field = fieldName;
			}
			if (template.Plot.ShapeSeries != null && template.Plot.ShapeSeries.Field == (ExpressionInfo)null)
			{
				template.Plot.ShapeSeries.Field = string.Empty;
			}
			if (template.Plot.SizeSeries != null && template.Plot.SizeSeries.Field == (ExpressionInfo)null)
			{
				template.Plot.SizeSeries.Field = string.Empty;
			}
		}

		internal static void AddPlots(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart chart, ChartTemplateContext template, ChartWizardModel chartWizardModel)
		{
			// Any missing argument or plot makes this return silently, leaving the chart
			// unchanged.
			if (chart == null ||
				template == null ||
				chartWizardModel == null ||
				template.Plot == null)
				return;

			UpdateNameProperties(chart, template);

			SeriesGrouping seriesGrouping = null;
			if (chartWizardModel.SeriesSettings != null)
			{
				seriesGrouping = ChartPlotSeries.CreateSeriesGrouping(template.Plot, chartWizardModel.SeriesSettings);
				template.Plot.SeriesGroupings.Add(seriesGrouping);
			}
			UpdateCategoryGroupings(template, chartWizardModel.CategoriesSettings);
			UpdateValues(template, chartWizardModel);
			if (seriesGrouping != null)
			{
				// SetGrouping adds exactly one group expression, so FirstOrDefault picks that
				// field expression.
				UpdateSeries(template, (string)seriesGrouping.Grouping.GroupExpressions.FirstOrDefault());
			}
			// The plot is added only after all its groupings and series are set.
			chart.Plots.Add(template.Plot);
		}
	}
}
