/*
 * Adds a legend series to the template's plot for each legend kind the plot reports as supported,
 * and picks each legend's mode from the wizard model. Size legends are stacked only for bubble
 * plots, and only there are they bound to the last value field. Color legends become non-stacked
 * when the plot type and the model's values and series grouping allow it; otherwise they fall back
 * to category mode. Shape legends are always non-stacked, and a null model is handled as a column
 * chart.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.Definition.TemplateManager;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core
{
	internal static class ChartLegends
	{
		public static void AddLegends(ChartTemplateContext template, ChartWizardModel model, ChartElementsFactory chartElementsFactory)
		{
			// Without a plot there is nothing to attach legends to, so the template is left as it
			// is.
			if (template.Plot == null) return;

			// Each supported legend type replaces any existing legend series of that kind on the
			// plot.
			foreach (var legendType in template.Plot.SupportedLegends)
				CreateLegend(template.Plot, legendType, model, chartElementsFactory);
		}

		/// <summary>
		/// Returns true for a null model. For the listed plot types it needs at least one value
		/// plus a series group-by, except RadarLine and RadarArea, which need exactly one value.
		/// Any other plot type, such as Gauge, yields false. Example: a Column chart with two
		/// values and a series grouping gives true, while RadarLine with the same settings gives
		/// false.
		/// </summary>
		private static bool AllowedSeriesGroupsLegends(ChartWizardModel model)
		{
			return (model == null) || (model.PlotType == DvChartTemplateType.Pie && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.PieStacked && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.Doughnut && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.DoughnutStacked && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.Scatter && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.Bubble && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.RadarBubble && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.Column && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.Bar && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.Area && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.Line && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.RangeArea && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.RangeBar && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.RangeColumn && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.Funnel && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.FunnelStacked && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.Pyramid && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.PyramidStacked && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.Gantt && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.Spiral && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.SpiralPercent && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.SpiralStacked && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.Polar && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.PolarStacked && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.PolarPercent && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.RadarScatter && HasValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.RadarLine && HasOneValueAndSeriesGrouping(model)) ||
						(model.PlotType == DvChartTemplateType.RadarArea && HasOneValueAndSeriesGrouping(model));
		}

		private static bool ContainsBubbleSizeSeriesGroupsLegends(DvChartTemplateType plotType)
		{
			return plotType == DvChartTemplateType.Bubble || plotType == DvChartTemplateType.RadarBubble;
		}

		private static void ConfigureSizeSeriesGroupsLegend(ChartWizardModel model, SizeLegendSeries legend)
		{
			// Only bubble plots bind the size legend to a field; other plots keep the factory's
			// legend without one.
			if (model == null || (model.PlotType != DvChartTemplateType.Bubble && model.PlotType != DvChartTemplateType.RadarBubble))
				return;

			// The size field is taken from the last value in the list, and the cast throws if that
			// value is not a ChartSimpleValueModel.
			var sizeFieldName = ((ChartSimpleValueModel)model.ValuesSettings.Values.Last()).Field.Name;
			legend.Field = AggregationFactoryBase.CreateDefaultExpression(sizeFieldName, true);
		}

		private static bool HasValueAndSeriesGrouping(ChartWizardModel model)
		{
			return model.ValuesSettings.Values.Any() && model?.SeriesSettings?.GroupBy != null;
		}

		private static bool HasOneValueAndSeriesGrouping(ChartWizardModel model)
		{
			// Requiring a count of exactly 1 means a radar line or area chart with two values gets
			// no series-group color legend.
			return model.ValuesSettings.Values.Count() == 1 && model?.SeriesSettings?.GroupBy != null;
		}

		private static bool HasHiddenColorLegend(DvChartTemplateType plotType)
		{
			return plotType == DvChartTemplateType.Gauge;
		}

		private static void CreateLegend(Plot plot, LegendType legendType, ChartWizardModel model, ChartElementsFactory chartElementsFactory)
		{
			// A null model falls back to Column, which is neither a bubble nor a gauge type, so
			// its size legend is non-stacked and its color legend stays visible.
			var templateType = model?.PlotType ?? DvChartTemplateType.Column;
			switch (legendType)
			{
				case LegendType.Size:
					plot.SizeSeries = chartElementsFactory.CreateSizeLegendSeries();
					plot.SizeSeries.Mode = !ContainsBubbleSizeSeriesGroupsLegends(templateType) ? LegendMode.NonStacked : LegendMode.Stacked;
					ConfigureSizeSeriesGroupsLegend(model, plot.SizeSeries);
					break;
				case LegendType.Color:
					plot.ColorSeries = chartElementsFactory.CreateColorLegendSeries();
					if (AllowedSeriesGroupsLegends(model))
						plot.ColorSeries.Mode = LegendMode.NonStacked;
					// After this line the mode is NonStacked if the check above set it or it
					// already held that value; any other value becomes Category.
					plot.ColorSeries.Mode = plot.ColorSeries.Mode != LegendMode.NonStacked ? LegendMode.Category : plot.ColorSeries.Mode;
					// Gauge plots still get a color legend object, but it is marked hidden.
					if (HasHiddenColorLegend(templateType))
						plot.ColorSeries.Hidden = true;
					break;
				case LegendType.Shape:
					plot.ShapeSeries = chartElementsFactory.CreateShapeLegendSeries();
					plot.ShapeSeries.Mode = LegendMode.NonStacked;
					break;
			}
		}
	}
}
