/*
 * Report-upgrade step that replaces each classic Chart item with the result of
 * ChartConverter.Convert and returns every other report item as given.
 */
namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
	using GrapeCity.ActiveReports.Rdl.Tools.ReportUpgrade;
	using PageReportModel;

	internal class ChartReportItemTransformer : IReportItemTransformer
	{
		public ReportItem TransformReportItem(ReportItem reportItem)
		{
			Chart chart = reportItem as Chart;
			return chart != null ? ChartConverter.Convert(chart) : reportItem;
		}
	}
}
