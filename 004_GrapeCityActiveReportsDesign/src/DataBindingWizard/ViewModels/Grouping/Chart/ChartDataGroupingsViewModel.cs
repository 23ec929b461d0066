/*
 * Combines the category and series grouping view models for one chart plot type and says which of
 * the two that plot type supports. Both sub-view-models are built whatever the flags say, and the
 * categories one is also given the fields already chosen as values.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart
{
	internal class ChartDataGroupingsViewModel : ActiveModel
	{
		private string _caption;

		public DvChartTemplateType PlotType { get; }

		public bool IsCategoriesAvailable { get; }

		public bool IsSeriesAvailable { get; }

		public List<ISchemaField> Fields { get; }

		public ChartDataGroupingsCategoriesViewModel CategoriesViewModel { get; }

		public ChartDataGroupingsSeriesViewModel SeriesViewModel { get; }

		public string Caption
		{
			get => _caption;
			set => SetProperty(ref _caption, value);
		}

		public ChartDataGroupingsViewModel(ISchemaField[] fields, DvChartTemplateType plotType, IEnumerable<ISchemaField> selectedValueFields)
		{
			PlotType = plotType;
			IsCategoriesAvailable = CheckCategoriesAvailable(plotType);
			IsSeriesAvailable = CheckSeriesAvailable(plotType);
			CategoriesViewModel = new ChartDataGroupingsCategoriesViewModel(fields, plotType, selectedValueFields);
			SeriesViewModel = new ChartDataGroupingsSeriesViewModel(fields, plotType);
		}

		/// <summary>
		/// Only Gauge is excluded by both checks, so Gauge is the only plot type for which this
		/// returns false.
		/// </summary>
		public static bool IsAvailable(DvChartTemplateType plotType)
		{
			return CheckCategoriesAvailable(plotType) || CheckSeriesAvailable(plotType);
		}

		/// <summary>
		/// Categories are off for gauge charts, for pie, doughnut, pyramid and funnel charts in
		/// both plain and stacked forms, and for scatter and bubble charts.
		/// </summary>
		private static bool CheckCategoriesAvailable(DvChartTemplateType plotType)
		{
			return plotType != DvChartTemplateType.Gauge
				   && plotType != DvChartTemplateType.PieStacked
				   && plotType != DvChartTemplateType.Pie
				   && plotType != DvChartTemplateType.DoughnutStacked
				   && plotType != DvChartTemplateType.Doughnut
				   && plotType != DvChartTemplateType.PyramidStacked
				   && plotType != DvChartTemplateType.Pyramid
				   && plotType != DvChartTemplateType.FunnelStacked
				   && plotType != DvChartTemplateType.Funnel
				   && plotType != DvChartTemplateType.Scatter
				   && plotType != DvChartTemplateType.Bubble;
		}

		/// <summary>
		/// Series are off for gauge charts and for the three financial types, which the simple
		/// value view model also leaves unaggregated.
		/// </summary>
		private static bool CheckSeriesAvailable(DvChartTemplateType plotType)
		{
			return plotType != DvChartTemplateType.Gauge
				   && plotType != DvChartTemplateType.Candlestick
				   && plotType != DvChartTemplateType.HighLowClose
				   && plotType != DvChartTemplateType.HighLowOpenClose;
		}
	}
}
