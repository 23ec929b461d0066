/*
 * Answers page-information queries with fixed values built from the report's start page number,
 * without tracking actual pagination. Page number and page count both return that start number
 * marked valid. The section and cumulative variants delegate to those two. Item-on-page lookups
 * always report invalid.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class PageInformationService : IPageInformationService
    {
        public PageInformationService(IReport report)
        {
            // A null report falls back to a start page of 1 instead of throwing, unlike the Report
            // overload below, which rejects null.
            this.startPageNumber = (report == null) ? 1 : report.StartPageNumber;
        }

        public PageInformationService(Report report)
        {
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }
            this.startPageNumber = report.StartPageNumber;
        }

        public PageInfoResult GetPageNumber()
        {
            return new PageInfoResult(this.startPageNumber, PageInfoStatus.Valid, true);
        }

        public PageInfoResult GetPageCount()
        {
            // The count is the start number, not a real total: a report starting at page 5 reports
            // both number and count as 5.
            return new PageInfoResult(this.startPageNumber, PageInfoStatus.Valid, true);
        }

        public PageInfoResult GetReportItemsOnCurrentPage(string reportItemName)
        {
            // The item name is ignored, and this lookup is invalid whatever item is asked for.
            return PageInfoResult.Invalid;
        }

        public PageInfoResult GetPageNumberInSection()
        {
            return this.GetPageNumber();
        }
        public PageInfoResult GetPageCountInSection()
        {
            return this.GetPageCount();
        }
        public PageInfoResult GetCumulativePageNumber()
        {
            return this.GetPageNumber();
        }
        public PageInfoResult GetCumulativePageCount()
        {
            return this.GetPageCount();
        }

        private readonly int startPageNumber;
    }
}
