/*
 * A filters page whose base receives the report item's site and a
 * CustomDataFiltersPropertyProvider created over the same item.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Dashboard.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class SparklineFiltersPage : FiltersPageBase
    {
        public SparklineFiltersPage(SparklineChartDesigner designer)
            : base(designer.ReportItem.Site, new CustomDataFiltersPropertyProvider(designer.ReportItem)) { }
    }
}
