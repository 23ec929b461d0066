/*
 * Adds the chart's header and footer with their default styles. AddFooter keeps an existing
 * footer, so repeated calls create it only once. AddHeader always replaces the header with a new
 * top-left one whose title is the data set name passed through CamelCaseConverter. Both do nothing
 * for a null chart.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.CamelCaseConverter;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Tools;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core
{
	using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
	internal static class ChartSections
	{
		internal static void AddFooter(Chart chart, ChartElementsFactory chartElementsFactory)
		{
			if (chart == null) return;

			if (chart.Footer == null)
			{
				chart.Footer = chartElementsFactory.CreateFooterHeader();
				chart.Footer.Style = ChartStyles.CreateDefaultFooterStyle();
			}
		}

		internal static void AddHeader(Chart chart, string dataSetName, ChartElementsFactory chartElementsFactory)
		{
			if (chart == null) return;

			// Any header already on the chart is discarded here.
			chart.Header = chartElementsFactory.CreateFooterHeader();
			chart.Header.VAlign = VAlign.Top;
			chart.Header.Title = CamelCaseConverter.CamelCaseConverter.Convert(dataSetName);
			chart.Header.HAlign = HAlign.Left;
			chart.Header.Style = ChartStyles.CreateDefaultHeaderStyle();
		}
	}
}
