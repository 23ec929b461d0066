/*
 * Creates a legend series on the plot for each legend type the plot supports, choosing each
 * legend's mode from the chart type in the wizard settings. Size legends use Fields mode for
 * Bubble and RadarBubble and bind to the last value field; otherwise they use SeriesGroups. Color
 * legends end up in SeriesGroups or DataValues mode and are hidden for Gauge. Shape legends use
 * SeriesGroups.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;
	using System.Linq;
	using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
	using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.TemplateManager;
	using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
	using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
	internal static class ChartLegendBuilder
	{
		public static void AddLegends(ChartTemplateContext context, ChartSettings settings)
		{
			bool flag = context.Plot == null;
			if (!flag)
			{
				// Each supported type replaces the plot's existing legend series of that kind.
				foreach (LegendType legendType in context.Plot.SupportedLegends)
				{
					ChartLegendBuilder.CreateLegend(context.Plot, legendType, settings);
				}
			}
		}

		/// <summary>
		/// Returns true when settings is null, for Pie, PieStacked and every listed type, and for
		/// RadarLine or RadarArea with exactly one value and a series grouping. Any other type
		/// returns false, for example RadarLine with two values.
		/// </summary>
		private static bool AllowedSeriesGroupsLegends(ChartSettings settings)
		{
			bool flag = settings != null;
			if (flag)
			{
				bool flag2 = settings.PlotType != DvChartTemplateType.Pie;
				if (flag2)
				{
					bool flag3 = settings.PlotType != DvChartTemplateType.PieStacked;
					if (flag3)
					{
						bool flag4 = settings.PlotType != DvChartTemplateType.Doughnut && settings.PlotType != DvChartTemplateType.DoughnutStacked && settings.PlotType != DvChartTemplateType.Scatter && settings.PlotType != DvChartTemplateType.Bubble && settings.PlotType != DvChartTemplateType.Column && settings.PlotType != DvChartTemplateType.Bar && settings.PlotType != DvChartTemplateType.Line && settings.PlotType != DvChartTemplateType.RangeArea && settings.PlotType != DvChartTemplateType.RangeBar && settings.PlotType != DvChartTemplateType.RangeColumn && settings.PlotType != DvChartTemplateType.Funnel && settings.PlotType != DvChartTemplateType.FunnelStacked && settings.PlotType != DvChartTemplateType.Pyramid && settings.PlotType != DvChartTemplateType.PyramidStacked && settings.PlotType != DvChartTemplateType.Gantt && settings.PlotType != DvChartTemplateType.Spiral && settings.PlotType != DvChartTemplateType.SpiralPercent && settings.PlotType != DvChartTemplateType.SpiralStacked && settings.PlotType != DvChartTemplateType.Polar && settings.PlotType != DvChartTemplateType.PolarStacked && settings.PlotType != DvChartTemplateType.PolarPercent && settings.PlotType != DvChartTemplateType.RadarScatter;
						if (flag4)
						{
							// For RadarLine with one value and a grouping, flag5 is false, so
							// control falls through to return true.
							bool flag5 = settings.PlotType != DvChartTemplateType.RadarLine || !ChartLegendBuilder.HasOneValueAndSeriesGrouping(settings);
							if (flag5)
							{
								return settings.PlotType == DvChartTemplateType.RadarArea && ChartLegendBuilder.HasOneValueAndSeriesGrouping(settings);
							}
						}
					}
				}
			}

			return true;
		}

		private static bool ContainsBubbleSizeSeriesGroupsLegends(DvChartTemplateType plotType)
		{
			return plotType == DvChartTemplateType.Bubble || plotType == DvChartTemplateType.RadarBubble;
		}

		private static void ConfigureSizeSeriesGroupsLegend(ChartSettings settings, SizeLegendSeries legend)
		{
			bool flag = settings == null || (settings.PlotType != DvChartTemplateType.Bubble && settings.PlotType != DvChartTemplateType.RadarBubble);
			if (!flag)
			{
				// Casts the last value entry to AggregateValueSettings, so the size legend's field
				// expression is built from the last configured value's field name.
				string name = ((AggregateValueSettings)settings.ValuesSettings.Values.Last<ChartValueSettingsBase>()).Field.Name;
				legend.Field = AggregationExpressionBuilder2.CreateDefaultExpression(name, true);
			}
		}

		private static bool HasOneValueAndSeriesGrouping(ChartSettings settings)
		{
			// Values are counted before the null-conditional on settings, so settings must be
			// non-null here. Both callers check that first.
			return settings.ValuesSettings.Values.Count<ChartValueSettingsBase>() == 1 && ((settings?.SeriesSettings?.GroupBy) != null);
		}

		private static bool HasHiddenColorLegend(DvChartTemplateType plotType)
		{
			return plotType == DvChartTemplateType.Gauge;
		}

		private static void CreateLegend(Plot plot, LegendType legendType, ChartSettings settings)
		{
			// Missing settings are treated as a Column chart.
			DvChartTemplateType dvChartTemplateType = settings?.PlotType ?? DvChartTemplateType.Column;
			switch (legendType)
			{
				case LegendType.Size:
				plot.SizeSeries = ChartFactory.CreateSizeLegendSeries();
					// For example, Bubble gives Fields mode, while Column, or missing settings,
					// gives SeriesGroups.
					plot.SizeSeries.Mode = ((!ChartLegendBuilder.ContainsBubbleSizeSeriesGroupsLegends(dvChartTemplateType)) ? LegendMode.SeriesGroups : LegendMode.Fields);
					ChartLegendBuilder.ConfigureSizeSeriesGroupsLegend(settings, plot.SizeSeries);
					break;
				
				case LegendType.Color:
					plot.ColorSeries = ChartFactory.CreateColorLegendSeries();
					// For Bubble and RadarBubble the color legend is created, but its Mode stays
					// as the factory left it.
					if (!ChartLegendBuilder.ContainsBubbleSizeSeriesGroupsLegends(dvChartTemplateType))
					{
						if (ChartLegendBuilder.AllowedSeriesGroupsLegends(settings))
						{
							plot.ColorSeries.Mode = LegendMode.SeriesGroups;
						}

						// Any mode other than SeriesGroups becomes DataValues, so when grouping is
						// not allowed the legend shows data values.
						plot.ColorSeries.Mode = ((plot.ColorSeries.Mode != LegendMode.SeriesGroups) ? LegendMode.DataValues : plot.ColorSeries.Mode);
						bool flag = ChartLegendBuilder.HasHiddenColorLegend(dvChartTemplateType);
						if (flag)
						{
							plot.ColorSeries.Hidden = true;
						}
					}
					break;
				
				case LegendType.Shape:
				plot.ShapeSeries = ChartFactory.CreateShapeLegendSeries();
				plot.ShapeSeries.Mode = LegendMode.SeriesGroups;
				break;
			}
		}
	}
}
