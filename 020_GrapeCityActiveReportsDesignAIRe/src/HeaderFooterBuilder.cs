using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    /// <summary>
    /// Provides extension method for adding properties Header and Footer for context chart.
    /// </summary>
    internal static class HeaderFooterBuilder
    {
        /// <summary>
        /// Adds the footer.
        /// </summary>
        /// <param name="chart">The chart.</param>
        /// <param name="chartElementsFactory">The chart elements factory.</param>
        internal static void AddFooter(this GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart chart, ChartElementsFactory chartElementsFactory)
        {
            if (chart == null)
            {
                return;
            }

            // An existing footer is kept as is; only a missing one is created with the default
            // style.
            if (chart.Footer == null)
            {
                chart.Footer = chartElementsFactory.CreateFooterHeader();
                chart.Footer.Style = DefaultStyles.CreateDefaultFooterStyle();
            }
        }

        /// <summary>
        /// Adds the header.
        /// </summary>
        /// <param name="chart">The chart.</param>
        /// <param name="dataSetName">Name of the data set.</param>
        /// <param name="chartElementsFactory">The chart elements factory.</param>
        internal static void AddHeader(this GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart chart, string dataSetName, ChartElementsFactory chartElementsFactory)
        {
            if (chart == null)
            {
                return;
            }

            // The header is always replaced, unlike the footer, and titled from the converted data
            // set name.
            chart.Header = chartElementsFactory.CreateFooterHeader();
            chart.Header.VAlign = VAlign.Top;
            chart.Header.Title = dataSetName.Convert();
            chart.Header.HAlign = HAlign.Left;
            chart.Header.Style = DefaultStyles.CreateDefaultHeaderStyle();
        }
    }
}
