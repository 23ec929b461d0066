/*
 * Builds a TablixCorner for the given data set, row-group count and column-level count through
 * TablixCornerBuilder and assigns it to the tablix, replacing any corner it already had.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal static class TablixCornerExtensions
    {
        internal static void AddTablixCorner(Tablix tablix, int rowGroupsCount, int columnsLevelCount, string dataSetName, TablixElementsFactory factory=null)
        {
            IBuilder<TablixCorner> builder = new TablixCornerBuilder(dataSetName, rowGroupsCount, columnsLevelCount, factory);
            var corner = builder.Build();
            tablix.TablixCorner = corner;
        }
    }
}
