/*
 * Answers page-number and page-count queries against a shared ReportState. The root provider knows
 * only counts, which are shifted by the report's start page and marked Waiting until the report is
 * complete; page-specific values come back Invalid. Fork builds a per-page view that captures the
 * page's numbers and its section. That view serves page numbers, numbering within a section from
 * the recorded section ranges, and cumulative totals. When report items are kept, it also serves a
 * lookup by name of the text boxes on that page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class PageInformationProvider : IPageInformationService
    {
        /// <summary>
        /// Passed to every fork; it decides whether a fork keeps a reference to its rendered page.
        /// </summary>
        private bool _keepReportItems;
        private readonly object _syncRoot;
        private readonly ReportState _reportState;

        public PageInformationProvider(ReportState reportState, bool keepReportItems)
        {
            _keepReportItems = keepReportItems;
            _syncRoot = new object();
            _reportState = reportState ?? throw new ArgumentNullException("reportState");
        }

        /// <summary>
        /// Converts counts to numbers that start at the report's start page: StartPageNumber 1
        /// gives offset 0, while StartPageNumber 5 turns a count of 10 into 14.
        /// </summary>
        private int RelativeOffset => _reportState.Report.StartPageNumber - 1;
        private bool IsCompleted => _reportState.IsCompleted;
        private int PageCount => _reportState.PageCount;

        #region IPageInformationService Implementation

        /// <summary>
        /// Reports the pages counted so far; the Waiting status tells the caller the value can
        /// still grow until the report is marked completed.
        /// </summary>
        public PageInfoResult GetPageCount()
        {
            lock (_syncRoot)
            {
                return new PageInfoResult(this.RelativeOffset + this.PageCount, IsCompleted ? PageInfoStatus.Valid : PageInfoStatus.Waiting, true);
            }
        }

        /// <summary>
        /// Uses TotalPageCount, which multiplies the page count by the theme count, plus the same
        /// start-page offset.
        /// </summary>
        public PageInfoResult GetCumulativePageCount()
        {
            lock (_syncRoot)
            {
                return new PageInfoResult(this.RelativeOffset + this._reportState.TotalPageCount, IsCompleted ? PageInfoStatus.Valid : PageInfoStatus.Waiting, true);
            }
        }

        /// <summary>
        /// The root is not tied to any page, so page-specific queries here return Invalid.
        /// </summary>
        public PageInfoResult GetPageNumber() => PageInfoResult.Invalid;
        public PageInfoResult GetReportItemsOnCurrentPage(string reportItemName)
        {
            return new PageInfoResult(null, PageInfoStatus.Invalid, false);
        }

        /// <summary>
        /// With no section known at the root, the in-section queries fall back to the whole-report
        /// results.
        /// </summary>
        public PageInfoResult GetPageNumberInSection()
        {
            return GetPageNumber();
        }

        public PageInfoResult GetPageCountInSection()
        {
            return GetPageCount();
        }

        public PageInfoResult GetCumulativePageNumber() => PageInfoResult.Invalid;

        /// <summary>
        /// Each rendered page and section gets its own fork; all forks read counts and ranges
        /// through this root.
        /// </summary>
        public IPageInformationService Fork(RenderedPage page, ISectionRegion section)
        {
            return new ForkedPageInformation(this, page, section, _keepReportItems);
        }

        #endregion

        /// <summary>
        /// Per-page view of page information. Its numbers are fixed when it is constructed, while
        /// counts, section ranges and cumulative totals are read live from the shared ReportState.
        /// </summary>
        private sealed class ForkedPageInformation : IPageInformationService, ICumulativeTotalsProvider, IReportItemsStatus
        {
            private readonly PageInformationProvider _root;
            private ISectionRegion _section;
            /// <summary>
            /// The original page number drives GetPageNumber and in-section numbering; the page
            /// number drives cumulative numbering and cumulative totals.
            /// </summary>
            private readonly int _originalPageNumber;
            private readonly int _pageNumber;
            private readonly int _offset;
            private readonly object _syncRoot;
            private readonly RenderedPage _layoutPage;
            private readonly bool _keepReportItems;

            private ReportState ReportState => _root._reportState;
            private ISectionRegion SectionRegion { get => _section; set => _section = value; }

            public ForkedPageInformation(PageInformationProvider root, RenderedPage page, ISectionRegion section, bool keepReportItems)
            {
                _root = root;
                this.SectionRegion = section;
                _originalPageNumber = page.OriginalPageNumber;
                _pageNumber = page.PageNumber;
                // The start-page offset is captured once here, unlike the root, which reads it on
                // every call.
                _offset = _root._reportState.Report.StartPageNumber - 1;
                _syncRoot = new object();
                // Without this flag the page is not kept, so GetReportItemsOnCurrentPage returns
                // Invalid and HasReportItems is false.
                if (keepReportItems)
                {
                    _keepReportItems = true;
                    _layoutPage = page;
                }
            }

            #region IPageInformationService Implementation

            /// <summary>
            /// For example, start page 1 and original page 3 give 3; with start page 5 they give 7.
            /// </summary>
            public PageInfoResult GetPageNumber()
            {
                return new PageInfoResult(this._offset + this._originalPageNumber, PageInfoStatus.Valid, true);
            }

            public PageInfoResult GetPageCount()
            {
                return _root.GetPageCount();
            }

            public PageInfoResult GetReportItemsOnCurrentPage(string reportItemName)
            {
                lock (_syncRoot)
                {

                    if (_layoutPage == null)
                    {
                        return new PageInfoResult(null, PageInfoStatus.Invalid, false);
                    }

                    return
                        new PageInfoResult(
                            GetReportItems(reportItemName),
                            PageInfoStatus.Valid,
                            true);
                }
            }

            /// <summary>
            /// For example, a section recorded over pages 4 to 7 puts original page 5 at position
            /// 5-4+1 = 2. With no section, or a section that has no recorded range, Start is -1 and
            /// the whole-report number is used.
            /// </summary>
            public PageInfoResult GetPageNumberInSection()
            {
                DeterminePageRange(out var original, out PageRange range);

                if (range.Start < 0)
                {
                    return GetPageNumber();
                }

                return new PageInfoResult(original - range.Start + 1, PageInfoStatus.Valid, true);
            }

            /// <summary>
            /// A section over pages 4 to 7 has 7-4+1 = 4 pages. An unknown range falls back to the
            /// report's page count, which may still be Waiting.
            /// </summary>
            public PageInfoResult GetPageCountInSection()
            {
                DeterminePageRange(out _, out PageRange range);

                if (range.Start < 0)
                {
                    return GetPageCount();
                }

                return new PageInfoResult(range.End - range.Start + 1, PageInfoStatus.Valid, true);
            }

            public PageInfoResult GetCumulativePageNumber()
            {
                return new PageInfoResult(_offset + this._pageNumber, PageInfoStatus.Valid, true);
            }

            public PageInfoResult GetCumulativePageCount()
            {
                return _root.GetCumulativePageCount();
            }

            /// <summary>
            /// The range stays at Invalid (-1,-1) when there is no section or no pages were
            /// recorded for it; callers detect this through Start &lt; 0.
            /// </summary>
            private void DeterminePageRange(out int original, out PageRange range)
            {
                original = -1;
                range = PageRange.Invalid;

                original = this._originalPageNumber;

                if (SectionRegion != null)
                {
                    if (!ReportState.Sections.GetPageRange(SectionRegion, out range))
                    {
                        range = PageRange.Invalid;
                    }
                }
            }
            #endregion

            #region ICumulativeTotalsProvider and IReportItemsStatus Implementation

            /// <summary>
            /// Totals are looked up in the shared store by this fork's page number, so each page
            /// sees the totals for its own position.
            /// </summary>
            public Variant GetCumulativeTotals(CumulativeAggregates.AggregateInfo info)
            {
                return ReportState.CumulativeStates.GetCumulativeTotals(this._pageNumber, info);
            }

            public bool HasReportItems => _keepReportItems;

            /// <summary>
            /// Flattens the header, body and footer trees and keeps the text boxes whose Name
            /// equals the requested name exactly. Missing parts are skipped, and when nothing
            /// matches the result is an empty array.
            /// </summary>
            private IReportItem[] GetReportItems(string reportItemName)
            {
                IEnumerable<ITextBox> textBoxes = _layoutPage == null
                    ? Array.Empty<ITextBox>()
                    : new ILayoutArea[] { _layoutPage.Header, _layoutPage.BodyArea, _layoutPage.Footer }
                        .Where(p => p != null)
                        .SelectMany(p => p.Flatten(c => c.Children).Select(c => c.ReportItem))
                        .OfType<ITextBox>()
                        .Where(p => p.Name == reportItemName);

                return textBoxes.Cast<IReportItem>().ToArray();
            }

            #endregion
        }
    }

    /// <summary>
    /// Removes any existing registration for T before adding the new one, so the new service is
    /// added without colliding with an earlier registration of the same type.
    /// </summary>
    internal static class ServiceContainerExtensions
    {
        public static void ReplaceService<T>(this IServiceContainer container, T service)
        {
            if (container.GetService(typeof(T)) != null)
            {
                container.RemoveService(typeof(T));
            }
            container.AddService(typeof(T), service);
        }
    }
}
