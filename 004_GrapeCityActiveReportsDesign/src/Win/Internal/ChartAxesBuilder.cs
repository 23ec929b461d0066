/*
 * Adds the template's X and Y axes to a chart's plot area, binds each axis to the template plot
 * and titles it from the plot's data. AddAxes first creates the plot area when it is missing and
 * at least one axis is present, because both axis helpers add straight into chart.PlotArea.Axes.
 * The X axis is added before the Y axis.
 */
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using DataBindingWizardResources = GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.TemplateManager;

namespace GrapeCity.ActiveReports.Design.Win.Internal;
using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;

internal static class ChartAxesBuilder
{
	/// <summary>
	/// Returns without any change when chart or template is null. Otherwise each axis helper skips
	/// an axis the template does not have.
	/// </summary>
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

	private static void AddAxisY(ChartTemplateContext template, Chart chart)
	{
		if (template.AxisY != null)
		{
			string title = DataBindingWizardResources.AxesYStubCaption;
			// A title from the series name is used only when exactly one series exists. For
			// example, one series named Sales gives the title Sales, while two series or a blank
			// name keep the stub caption.
			if (template.Plot.DataSeries.Count == 1)
			{
				DataSeries dataSeries = template.Plot.DataSeries.FirstOrDefault();
				if (dataSeries != null && !string.IsNullOrWhiteSpace(dataSeries.Name))
				{
					title = dataSeries.Name;
				}
			}
			template.AxisY.TitleStyle = DefaultChartStyles.CreateDefaultAxisTitleStyle();
			template.AxisY.Plots.Clear();
			template.AxisY.Plots.Add(template.Plot.Name);
			template.AxisY.Title = title;
			chart.PlotArea.Axes.Add(template.AxisY);
		}
	}

	private static void AddAxisX(ChartTemplateContext template, Chart chart)
	{
		if (template.AxisX != null)
		{
			CategoryGrouping categoryGrouping = template.Plot.CategoryGroupings.FirstOrDefault();
			template.AxisX.TitleStyle = DefaultChartStyles.CreateDefaultAxisTitleStyle();
			template.AxisX.Plots.Clear();
			template.AxisX.Plots.Add(template.Plot.Name);
			// Without a category grouping the stub caption is used. Otherwise the label expression
			// text of the first grouping becomes the title.
			template.AxisX.Title = ((categoryGrouping == null) ? DataBindingWizardResources.AxesXStubCaption : categoryGrouping.Grouping.Label.ToString());
			chart.PlotArea.Axes.Add(template.AxisX);
		}
	}
}
