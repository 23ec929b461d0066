/*
 * Filters page for the sparkline item, built on the item's site with a filters provider over the
 * item's CustomData.
 */
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class SparklineFiltersPage : FiltersPageBase
	{
		public SparklineFiltersPage(SparklineChartDesigner designer) : base(designer.ReportItem.Site,
			new CustomDataFiltersPropertyProvider(designer.ReportItem))
		{
		}
	}
}
