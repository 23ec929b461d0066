/*
 * Holds the chart data-binding state for the wizard: the source fields, the plot type, a caption
 * that raises change notification through SetProperty, and two sub-models for the categories and
 * series panels. The constructor works out from the plot type whether each panel applies, but it
 * builds both sub-models from the same field array either way. The static IsAvailable lets callers
 * check a plot type before they construct the model. It returns true when at least one of the two
 * panels applies.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ChartDataViewModel : ActiveModel
	{
		private string _caption;

		public DvChartTemplateType PlotType { get; }
		public bool IsCategoriesAvailable { get; }
		public bool IsSeriesAvailable { get; }
		public List<ISchemaField> Fields { get; }
		public CategoriesViewModel CategoriesViewModel { get; }
		public ChartSeriesViewModel SeriesViewModel { get; }

		public string Caption
		{
			get => _caption;
			set => SetProperty(ref _caption, value);
		}

		/// <summary>
		/// Caption is not set here; Fields, the plot flags and the two sub-models are built.
		/// </summary>
		public ChartDataViewModel(ISchemaField[] fields, DvChartTemplateType plotType, IEnumerable<ISchemaField> selectedValueFields)
		{
			PlotType = plotType;
			// The list constructor copies the array, so later edits to Fields do not change the
			// caller's array; the sub-models still receive the original array.
			Fields = new List<ISchemaField>(fields);
			IsCategoriesAvailable = CheckCategoriesAvailable(plotType);
			IsSeriesAvailable = CheckSeriesAvailable(plotType);

			CategoriesViewModel = new CategoriesViewModel(fields, plotType, selectedValueFields);
			SeriesViewModel = new ChartSeriesViewModel(fields, plotType);
		}

		public static bool IsAvailable(DvChartTemplateType plotType)
		{
			return CheckCategoriesAvailable(plotType) || CheckSeriesAvailable(plotType);
		}

		/// <summary>
		/// Categories are off for gauge, for pie, doughnut, pyramid and funnel in both plain and
		/// stacked form, and for scatter and bubble; every other plot type returns true.
		/// </summary>
		private static bool CheckCategoriesAvailable(DvChartTemplateType plotType)
		{
			return plotType != DvChartTemplateType.Gauge &&
			       plotType != DvChartTemplateType.PieStacked &&
			       plotType != DvChartTemplateType.Pie &&
			       plotType != DvChartTemplateType.DoughnutStacked &&
			       plotType != DvChartTemplateType.Doughnut &&
			       plotType != DvChartTemplateType.PyramidStacked &&
			       plotType != DvChartTemplateType.Pyramid &&
			       plotType != DvChartTemplateType.FunnelStacked &&
			       plotType != DvChartTemplateType.Funnel &&
			       plotType != DvChartTemplateType.Scatter &&
			       plotType != DvChartTemplateType.Bubble;
		}

		/// <summary>
		/// Series are off only for gauge and the three financial types; Gauge fails both checks, so
		/// IsAvailable returns false for it.
		/// </summary>
		private static bool CheckSeriesAvailable(DvChartTemplateType plotType)
		{
			return plotType != DvChartTemplateType.Gauge &&
			       plotType != DvChartTemplateType.Candlestick &&
			       plotType != DvChartTemplateType.HighLowClose &&
			       plotType != DvChartTemplateType.HighLowOpenClose;
		}
	}
}
