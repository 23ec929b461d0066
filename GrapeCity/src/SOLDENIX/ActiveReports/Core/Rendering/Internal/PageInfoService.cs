/*
 * Answers page-information queries with fixed values taken from the report's start page number.
 * Page number and page count both return that number as a valid result, and the section and
 * cumulative variants delegate to them. The one exception is report items on the current page,
 * which is always Invalid.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
  internal sealed class PageInfoService : IPageInformationService
  {
    private readonly int startPageNumber;
    public PageInfoService(IReport report)
    {
      // A null IReport falls back to a start page of 1, while the Report overload below throws
      // instead.
      startPageNumber = report != null ? report.StartPageNumber : 1;
    }

    public PageInfoService(Report report)
    {
      if( report == null )
        throw new ArgumentNullException("report");
      startPageNumber = report.StartPageNumber;
    }

    public PageInfoResult GetPageNumber()
    {
      return new PageInfoResult( startPageNumber, PageInfoStatus.Valid, true);
    }

    public PageInfoResult GetPageCount()
    {
      return new PageInfoResult( startPageNumber, PageInfoStatus.Valid, true);
    }

    public PageInfoResult GetReportItemsOnCurrentPage(string scopeName)
    {
      return PageInfoResult.Invalid;
    }

    public PageInfoResult GetPageNumberInSection()
    {
      return GetPageNumber();
    }

    public PageInfoResult GetPageCountInSection()
    {
      return GetPageCount();
    }

    public PageInfoResult GetCumulativePageNumber()
    {
      return GetPageNumber();
    }

    public PageInfoResult GetCumulativePageCount()
    {
      return GetPageCount();
    }
  }
}
