/*
 * Builds the series side of a chart plot from wizard settings. CreateSeriesGrouping fills a
 * SeriesGrouping with a name, label and one group expression for the GroupBy field, then adds a
 * sort on that field when one is chosen, in the same way as the category grouping. SetLayoutType
 * is called separately and sets the plot's series arrangement, looking at the chart type first and
 * the chosen layout second.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.CamelCaseConverter;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using System;
using GrapeCity.ActiveReports.Core.ReportItems.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.ChartPlots
{
	internal static class ChartPlotSeries
	{
		internal static SeriesGrouping CreateSeriesGrouping(Plot plot, ChartDataGroupingsSeriesModel seriesSettings)
		{
			// Both arguments are required, and either one being null throws without a parameter
			// name.
			if (seriesSettings == null || plot == null)
				throw new ArgumentNullException();

			var seriesGrouping = new SeriesGrouping();

			// SetGrouping must run before SetSorting, because it throws on a null GroupBy that
			// SetSorting would otherwise read without a check.
			SetGrouping(seriesGrouping, seriesSettings);
			SetSorting(seriesGrouping, seriesSettings);

			return seriesGrouping;
		}

		private static void SetGrouping(SeriesGrouping seriesGrouping, ChartDataGroupingsSeriesModel seriesSettings)
		{
			if (seriesSettings == null)
				return;
			if (seriesSettings.GroupBy == null)
				throw new ArgumentNullException(nameof(seriesSettings.GroupBy));

			// Label gets the camel-case form, and Name keeps the field name as given.
			var name = CamelCaseConverter.CamelCaseConverter.Convert(seriesSettings.GroupBy.Name);

			seriesGrouping.Grouping = new PageReportModel.Grouping()
			{
				Label = name,
				Name = seriesSettings.GroupBy.Name
			};

			// Date fields get a Date format expression, and the early return keeps the grouping to
			// one group expression.
			if (SchemaFieldTypeResolver.IsDateFieldType(seriesSettings.GroupBy?.DataType))
			{
				var format = TypeResolvers.CreateFormatExpression(FormatType.Date);
				seriesGrouping.Grouping.GroupExpressions.Add(AggregationFactoryBase.CreateDefaultFormatExpression(seriesSettings.GroupBy.Name, true, format));
				return;
			}
			seriesGrouping.Grouping.GroupExpressions.Add(AggregationFactoryBase.CreateDefaultExpression(seriesSettings.GroupBy.Name, true));
		}

		/// <summary>
		/// The chart types listed here are always set to Stacked, whatever layout the user picked,
		/// because SetLayoutType checks this before anything else.
		/// </summary>
		private static bool IsStackedArrangementType(DvChartTemplateType plotType)
		{
			return plotType == DvChartTemplateType.DoughnutStacked ||
				   plotType == DvChartTemplateType.Doughnut ||
				   plotType == DvChartTemplateType.PieStacked ||
				   plotType == DvChartTemplateType.Pie ||
				   plotType == DvChartTemplateType.FunnelStacked ||
				   plotType == DvChartTemplateType.Funnel ||
				   plotType == DvChartTemplateType.Pyramid ||
				   plotType == DvChartTemplateType.PyramidStacked;
		}

		/// <summary>
		/// For the types listed here, SetLayoutType leaves SeriesArrangement as the plot already
		/// has it.
		/// </summary>
		private static bool IsNoneArrangementType(DvChartTemplateType plotType)
		{
			return plotType == DvChartTemplateType.Line ||
				   plotType == DvChartTemplateType.RadarLine ||
				   plotType == DvChartTemplateType.RadarArea ||
				   plotType == DvChartTemplateType.RadarScatter ||
				   plotType == DvChartTemplateType.Bubble ||
				   plotType == DvChartTemplateType.Gauge ||
				   plotType == DvChartTemplateType.HighLowOpenClose ||
				   plotType == DvChartTemplateType.HighLowClose ||
				   plotType == DvChartTemplateType.Gantt ||
				   plotType == DvChartTemplateType.RadarBubble ||
				   plotType == DvChartTemplateType.Scatter ||
				   plotType == DvChartTemplateType.Scatter ||
				   plotType == DvChartTemplateType.Candlestick;
		}

		public static void SetLayoutType(Plot plot, ChartWizardModel chartWizardModel)
		{
			// A null model falls back to Column, which is in neither list, and then returns at the
			// next check because SeriesSettings is null.
			var plotType = chartWizardModel?.PlotType ?? DvChartTemplateType.Column;

			// For example, Pie with LayoutType Cluster still becomes Stacked, because this check
			// comes before the layout is read.
			if (IsStackedArrangementType(plotType))
			{
				plot.Config.SeriesArrangement = Arrangement.Stacked;
				return;
			}
			// Returning leaves SeriesArrangement untouched. For example, Column with Cluster
			// reaches the assignment below and becomes Clustered, but Line with Cluster stops
			// here.
			if (chartWizardModel?.SeriesSettings == null ||
				chartWizardModel.SeriesSettings.LayoutType == LayoutType.None ||
				IsNoneArrangementType(plotType))
				return;

			// Any layout other than None or Cluster maps to Stacked.
			plot.Config.SeriesArrangement = chartWizardModel.SeriesSettings.LayoutType == LayoutType.Cluster
				? Arrangement.Clustered : Arrangement.Stacked;
		}

		private static void SetSorting(SeriesGrouping seriesGrouping, ChartDataGroupingsSeriesModel seriesSettings)
		{
			// SortingType.None leaves Sorting empty; any other value adds one entry keyed by
			// GroupBy.Name.
			if (seriesSettings == null || seriesSettings.Sorting == SortingType.None)
				return;

			var sorting = SortingsTools.GetSorting(new SortingItem(seriesSettings.Sorting, null), seriesSettings.GroupBy.Name);

			seriesGrouping.Sorting.Add(sorting);
		}
	}
}
