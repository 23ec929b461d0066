/*
 * Answers page number and page count queries for a report being rendered, reading shared counts
 * from a ReportContext2 and the page and section it is bound to. The root instance has no page;
 * Fork makes a copy bound to one page and section region that shares the same ReportContext2, so
 * each page sees its own number while totals stay common. Inject registers the instance as the
 * report's IPageInformationService, and Eject removes it only while it is still the registered
 * one. Report-wide results are shifted by StartPageNumber, and counts stay Pending until the
 * report is completed.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

internal sealed class PageInformationProvider : IPageInformationService
{
	/// <summary>
	/// Each instance, forks included, has its own lock object, so the lock does not serialize calls
	/// made through different forks.
	/// </summary>
	private readonly object syncRoot = new object();

	private ReportContext2 reportState;

	private GrapeCity.ActiveReports.Extensibility.Layout.ILayoutPage currentPage;

	private ISectionRegion currentSection;

	public ReportContext2 ReportState
	{
		get
		{
			return reportState;
		}
		private set
		{
			reportState = value;
		}
	}

	public GrapeCity.ActiveReports.Extensibility.Layout.ILayoutPage CurrentPage
	{
		get
		{
			return currentPage;
		}
		private set
		{
			currentPage = value;
		}
	}

	public ISectionRegion CurrentSection
	{
		get
		{
			return currentSection;
		}
		private set
		{
			currentSection = value;
		}
	}

	public IReport Report => ReportState.Report;

	/// <summary>
	/// StartPageNumber 1 gives offset 0; StartPageNumber 5 makes the first page report 5.
	/// </summary>
	private int PageNumberOffset => Report.StartPageNumber - 1;

	private bool IsReportCompleted => ReportState.IsCompleted;

	private int ReportPageCount => ReportState.PageCount;

	public PageInformationProvider(ReportContext2 report)
	{
		ReportState = report;
	}

	private PageInformationProvider(PageInformationProvider service, GrapeCity.ActiveReports.Extensibility.Layout.ILayoutPage page, ISectionRegion region)
	{
		ReportState = service.ReportState;
		CurrentPage = page;
		CurrentSection = region;
	}

	public IPageInformationService Fork(GrapeCity.ActiveReports.Extensibility.Layout.ILayoutPage page, ISectionRegion region)
	{
		return new PageInformationProvider(this, page, region);
	}

	public void Inject(IReport report)
	{
		if (report.GetService(typeof(GrapeCity.ActiveReports.Core.Rendering.IServiceContainer)) is GrapeCity.ActiveReports.Core.Rendering.IServiceContainer serviceContainer)
		{
			serviceContainer.ReplaceService<IPageInformationService>(this);
		}
	}

	public void Eject(IReport report)
	{
		if (report.GetService(typeof(GrapeCity.ActiveReports.Core.Rendering.IServiceContainer)) is GrapeCity.ActiveReports.Core.Rendering.IServiceContainer serviceContainer && report.GetService(typeof(IPageInformationService)) is IPageInformationService pageInformationService && pageInformationService == this)
		{
			serviceContainer.RemoveService(typeof(IPageInformationService));
		}
	}

	public PageInfoResult GetPageNumber()
	{
		lock (syncRoot)
		{
			if (CurrentPage is LayoutPage layoutPage)
			{
				// Only a LayoutPage has OriginalPageNumber; any other page type, or no page,
				// yields Invalid. Example: offset 4 and original page 3 give 7.
				return new PageInfoResult(PageNumberOffset + layoutPage.OriginalPageNumber, PageInfoStatus.Valid, hasValue: true);
			}
			return PageInfoResult.Invalid;
		}
	}

	public PageInfoResult GetPageCount()
	{
		lock (syncRoot)
		{
			// The count stays Pending until the report marks itself completed, because more
			// pages may still be added.
			return new PageInfoResult(PageNumberOffset + ReportPageCount, IsReportCompleted ? PageInfoStatus.Valid : PageInfoStatus.Pending, hasValue: true);
		}
	}

	public PageInfoResult GetReportItemsOnCurrentPage(string name)
	{
		lock (syncRoot)
		{
			GrapeCity.ActiveReports.Extensibility.Layout.ILayoutPage page = CurrentPage;
			if (page != null && page.BodyArea != null)
			{
				// Only the body area is searched; ToArray runs the lazy search while the lock is
				// held.
				return new PageInfoResult(FindTextBoxes(page.BodyArea, name).ToArray(), PageInfoStatus.Valid, hasValue: true);
			}
			return new PageInfoResult(null, PageInfoStatus.Invalid, hasValue: false);
		}
	}

	public PageInfoResult GetPageNumberInSection()
	{
		GetSectionPageInfo(out var pageNumber, out var pageRange);
		// A negative Start means no page, no section or no recorded range, so the report-wide
		// number is returned instead. Example: page 7 in a section spanning 5 to 9 gives 3.
		if (pageRange.Start < 0)
		{
			return GetPageNumber();
		}
		return new PageInfoResult(pageNumber - pageRange.Start + 1, PageInfoStatus.Valid, hasValue: true);
	}

	public PageInfoResult GetPageCountInSection()
	{
		GetSectionPageInfo(out var _, out var pageRange);
		if (pageRange.Start < 0)
		{
			return GetPageCount();
		}
		// A range of 5 to 9 gives 5, reported as Valid even while the report is still running.
		return new PageInfoResult(pageRange.End - pageRange.Start + 1, PageInfoStatus.Valid, hasValue: true);
	}

	public PageInfoResult GetCumulativePageNumber()
	{
		lock (syncRoot)
		{
			if (CurrentPage != null)
			{
				// Unlike GetPageNumber, this reads PageNumber and accepts any page type.
				return new PageInfoResult(PageNumberOffset + CurrentPage.PageNumber, PageInfoStatus.Valid, hasValue: true);
			}
			return PageInfoResult.Invalid;
		}
	}

	public PageInfoResult GetCumulativePageCount()
	{
		lock (syncRoot)
		{
			// TotalPageCount multiplies pages by the theme count, at least 1; 10 pages with 3
			// themes give 30 before the offset.
			return new PageInfoResult(PageNumberOffset + ReportState.TotalPageCount, IsReportCompleted ? PageInfoStatus.Valid : PageInfoStatus.Pending, hasValue: true);
		}
	}

	private void GetSectionPageInfo(out int pageNumber, out PageRange pageRange)
	{
		// With a page but no section, or a section without a recorded range, pageRange stays
		// Invalid, which sends callers to the report-wide results.
		pageNumber = -1;
		pageRange = PageRange.Invalid;
		if (CurrentPage == null)
		{
			return;
		}
		LayoutPage layoutPage = CurrentPage as LayoutPage;
		pageNumber = layoutPage?.OriginalPageNumber ?? CurrentPage.PageNumber;
		if (CurrentSection != null && !ReportState.Sections.GetPageRange(CurrentSection, out pageRange))
		{
			pageRange = PageRange.Invalid;
		}
	}

	private static IEnumerable<IReportItem> FindTextBoxes(GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area, string name)
	{
		// A matching text box ends the search on that branch, so its children are not searched;
		// otherwise children are searched recursively, skipping null ones. The name match uses
		// case-sensitive ordinal string equality.
		if (area.ReportItem is ITextBox && area.ReportItem.Name == name)
		{
			return new IReportItem[1] { area.ReportItem };
		}
		if (area.Children != null)
		{
			return from a in area.Children
				where a != null
				from b in FindTextBoxes(a, name)
				select b;
		}
		return Enumerable.Empty<IReportItem>();
	}
}
