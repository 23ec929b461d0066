/*
 * Adds title areas to a chart. AddFooter fills in a styled footer only when the chart has none,
 * while AddHeader always replaces the header with a left-aligned, vertically centred title built
 * from the data set name.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using System;
using System.Text;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ChartHeaderFooterBuilder
    {
        internal static void AddFooter(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart chart, ChartElementsFactory chartElementsFactory)
        {
            if (chart == null)
                return;
            // An existing footer and its style are kept as they are.
            if (chart.Footer == null)
            {
                chart.Footer = chartElementsFactory.CreateFooterHeader();
                chart.Footer.Style = DefaultChartStyles.CreateDefaultFooterStyle();
            }
        }

        internal static void AddHeader(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart chart, string dataSetName, ChartElementsFactory chartElementsFactory)
        {
            if (chart == null)
                return;

            // Any existing header is overwritten; the title is the data set name passed through
            // TitleCaseConverter.
            chart.Header = chartElementsFactory.CreateFooterHeader();
            chart.Header.VAlign = VAlign.Middle;
            chart.Header.Title = TitleCaseConverter.Convert(dataSetName);
            chart.Header.HAlign = HAlign.Left;
            chart.Header.Style = DefaultChartStyles.CreateDefaultHeaderStyle();
        }
    }
}
