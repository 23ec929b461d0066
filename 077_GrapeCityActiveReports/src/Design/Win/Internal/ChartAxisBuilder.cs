/*
 * Attaches the context's X and Y axes to the chart's plot area, creating the plot area first when
 * either axis exists. Each axis gets a fresh padded title style and is bound only to the context
 * plot by its name. Its title comes from the data: the first category grouping's name for X, the
 * lone series name for Y, otherwise a resource stub caption. AddPlots must have filled
 * context.Plot first, because both axis methods read it unguarded.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System.Linq;
	using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
	using GrapeCity.ActiveReports.Design.DataBindingWizard;
	using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.TemplateManager;
	internal static class ChartAxisBuilder
	{
		internal static void AddAxes(Chart chart, ChartTemplateContext context)
		{
			bool flag = chart == null || context == null;
			if (!flag)
			{
				bool flag2 = chart.PlotArea == null;
				if (flag2)
				{
					// With no axes the plot area may stay null here; that is harmless, because
					// each axis method returns before touching PlotArea when its axis is null.
					bool flag3 = context.AxisX != null || context.AxisY != null;
					if (flag3)
					{
						chart.PlotArea = ChartFactory.CreatePlotArea();
					}
				}

				ChartAxisBuilder.AddAxisX(context, chart);
				ChartAxisBuilder.AddAxisY(context, chart);
			}
		}

		private static void AddAxisY(ChartTemplateContext context, Chart chart)
		{
			bool flag = context.AxisY == null;
			if (!flag)
			{
				string text = DataBindingWizardResources.AxesYStubCaption;
				// Only a plot with exactly one series uses that series' name. With zero or several
				// series, or a blank name, the stub caption stays.
				bool flag2 = context.Plot.DataSeries.Count == 1;
				if (flag2)
				{
					DataSeries dataSeries = context.Plot.DataSeries.FirstOrDefault<DataSeries>();
					bool flag3 = dataSeries != null && !string.IsNullOrWhiteSpace(dataSeries.Name);
					if (flag3)
					{
						text = dataSeries.Name;
					}
				}

				context.AxisY.TitleStyle = ChartStyleFactory.CreateDefaultAxisTitleStyle();
				// Clearing first leaves the axis bound to exactly one plot, even if the template
				// already listed others.
				context.AxisY.Plots.Clear();
				context.AxisY.Plots.Add(context.Plot.Name);
				context.AxisY.Title = text;
				chart.PlotArea.Axes.Add(context.AxisY);
			}
		}

		private static void AddAxisX(ChartTemplateContext context, Chart chart)
		{
			bool flag = context.AxisX == null;
			if (!flag)
			{
				CategoryGrouping categoryGrouping = context.Plot.CategoryGroupings.FirstOrDefault<CategoryGrouping>();
				context.AxisX.TitleStyle = ChartStyleFactory.CreateDefaultAxisTitleStyle();
				context.AxisX.Plots.Clear();
				context.AxisX.Plots.Add(context.Plot.Name);
				context.AxisX.Title = ((categoryGrouping != null) ? categoryGrouping.Grouping.Name : DataBindingWizardResources.AxesXStubCaption);
				chart.PlotArea.Axes.Add(context.AxisX);
			}
		}
	}
}
