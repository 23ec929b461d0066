/*
 * Queries page numbers and counts (overall, within a section or cumulative) and report items on
 * the current page, each returned as a PageInfoResult.
 */
namespace GrapeCity.ActiveReports.Layout
{
    /// <summary>
    /// Provides access to page information.
    /// </summary>
    public interface IPageInformationService
    {
        PageInfoResult GetPageNumber();

        PageInfoResult GetPageCount();

        /// <summary>
        /// Looks up the report item named by reportItemName.
        /// </summary>
        PageInfoResult GetReportItemsOnCurrentPage(string reportItemName);

        PageInfoResult GetPageNumberInSection();

        PageInfoResult GetPageCountInSection();

        PageInfoResult GetCumulativePageNumber();

        PageInfoResult GetCumulativePageCount();
    }
}
