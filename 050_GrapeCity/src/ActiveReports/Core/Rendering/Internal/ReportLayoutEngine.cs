/*
 * Turns a report into laid-out pages. Both entry points first build a LayoutContext2 from the
 * LayoutInfo, registering document-map and bookmark services if they are missing. BuildLayout then
 * places the pages in a LayoutTree, while BuildReportLayout returns an object that rebuilds the
 * pages each time they are requested. BuildPages lays out the header, body and footer of each
 * visible section, paginates them, collates theme copies when there are several themes, and wraps
 * each LayoutPage through PageBuilder.CreatePage. GetPageOrigin offsets content by the section
 * margins on fixed-size pages.
 */
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Rendering.Utility;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class ReportLayoutEngine : ILayoutEngine
    {
        public IReportLayout BuildReportLayout(LayoutInfo layoutInfo) => 
            new ReportLayoutResult(MakeLayoutContext(layoutInfo), layoutInfo);

        public ILayoutTree BuildLayout(LayoutInfo layoutInfo)
        {
            var context = MakeLayoutContext(layoutInfo);
            var pages = BuildPages(context);
            var reportLayout = new LayoutTree(context.ReportState, GetEvaluationMessage(layoutInfo));
            reportLayout.SetPages(layoutInfo.TargetDevice, pages, layoutInfo.NotificationCallback);
            return reportLayout;
        }

        /// <summary>
        /// Returns report.GetEvaluationMessage when the license level is 0 or a trial level. It
        /// does the same when an extended license is needed, meaning the device requires
        /// Professional or a shared dataset is used without Professional, and the level is not
        /// Professional. Otherwise it returns a Professional RenderedReport's custom message, or
        /// null.
        /// </summary>
        private static string GetEvaluationMessage(LayoutInfo layoutInfo)
        {
            var report = layoutInfo.Report;
            var isExtendedLicenseRequired = layoutInfo.TargetDevice[Features.ProfessionalEditionRequired].Supported || (report.LicenseLevel != LicenseLevel.Professional && report.HasSharedDataSet);
            if (report.LicenseLevel == 0 || report.LicenseLevel == LicenseLevel.StandardTrial || report.LicenseLevel == LicenseLevel.ProfessionalTrial ||
                isExtendedLicenseRequired && report.LicenseLevel != LicenseLevel.Professional)
            {
                return report.GetEvaluationMessage(isExtendedLicenseRequired);
            }
            else
            {
                return report.LicenseLevel == LicenseLevel.Professional && report is RenderedReport rdlReport ? rdlReport.CustomEvaluationMessage : null;
            }
        }

        private static LayoutContext2 MakeLayoutContext(LayoutInfo layoutInfo)
        {
            var report = layoutInfo.Report;
            var targetDevice = layoutInfo.TargetDevice;
            // A missing report or device throws NullReferenceException, with the argument name as
            // the message.
            if (report == null)
                throw new System.NullReferenceException("report");
            if (targetDevice == null)
                throw new System.NullReferenceException("targetDevice");
            System.Action onComplete = null;
            var serviceContainer = report.GetService<IServiceContainer>();
            if (serviceContainer != null)
            {
                // Registers an AnchorCollector only when no document map provider exists yet. Its
                // anchors serve as page processor and bookmark manager, and the collector itself
                // serves as the document map provider.
                if (report.GetService(typeof(IDocumentMapProvider)) == null)
                {
                    var documentMap = new AnchorCollector(report);
                    serviceContainer.AddService(typeof(IPageProcessor), documentMap.Anchors);
                    serviceContainer.AddService(typeof(BookmarkManager), documentMap.Anchors);
                    serviceContainer.AddService(typeof(IDocumentMapProvider), documentMap);
                }
                var snapshot = report.GetService<Core.Rendering.Data.ReportSnapshot>();
                if (snapshot != null)
                {
                    // The snapshot's ReleaseDataSource becomes the context's completion action;
                    // without a service container or snapshot, the action stays null.
                    onComplete = snapshot.Data.ReleaseDataSource;
                }
            }
            return new LayoutContext2(report, targetDevice, layoutInfo.TextMetricsProvider, onComplete);
        }

        /// <summary>
        /// A limit of 0 means no limit; otherwise pages with a PageNumber above the limit are
        /// dropped, and the limit is also passed to CreatePage.
        /// </summary>
        public static IEnumerable<ILayoutPage> BuildPages(LayoutContext2 context, int limit = 0)
        {
            var r = (ReportBase)context.Report;
            var sections = r.VisibleReportSections.ToList();
            // When no section is visible, a single empty page sized from the first section's page
            // is returned; this path requires ReportSections to contain at least one section.
            if (sections.Count == 0)
            {
                var section = r.ReportSections[0];
                var layout = new LayoutPage(
                    new LayoutHelpers.PageResult<ILayoutItem> { Width = UnitConverter.ToLayoutUnits(section.Page.PageWidth), Height = UnitConverter.ToLayoutUnits(section.Page.PageHeight), Body = SliceResults.Complete<ILayoutItem>(0, EmptyItem.Instance, EndSection.None) },
                    0, 0) { Context = context.EnterSection(section) };
                return new ILayoutPage[] { PageBuilder.CreatePage(layout.Context, Point<int>.Origin, layout, true, true, true, 0, true) };
            }

            // Each section sees the previous page produced, so page numbering continues across
            // sections: globalIndex is one past that page's PageIndex, or 0 for the first section.
            var layouts = sections.SelectManyWithPrev<ReportSectionBase, LayoutPage>((prev, curSection) => {
                var sectionCtx = context.EnterSection(curSection);
                var page = curSection.Page;
                var pageWidth = sectionCtx.DesigntimeBodySize.Width;
                var header = page.PageHeader == null
                    ? null
                    : ReportLayouts.PageSectionLayout(
                        sectionCtx.EnterHeaderContext(),
                        page.PageHeader,
                        pageWidth,
                        sectionCtx.Report.ConsumeContainerWhitespace
                    );
                var footer = page.PageFooter == null
                    ? null
                    : ReportLayouts.PageSectionLayout(
                        sectionCtx.EnterFooterContext(),
                        page.PageFooter,
                        pageWidth,
                        sectionCtx.Report.ConsumeContainerWhitespace
                    );
                var body = ReportLayouts.BodyLayout(
                    sectionCtx,
                    curSection.Body,
                    curSection.Body,
                    sectionCtx.DesigntimeBodySize,
                    sectionCtx.RuntimeBodySize,
                    sectionCtx.Report.ConsumeContainerWhitespace
                );
                var pageLayouts = LayoutHelpers.Page<ILayoutItem, LayoutHelpers.PageResult<ILayoutItem>>(header, body, footer, result => result);
                // Height is sliced only when the section has a full page size or is a fixed-page
                // section and AutoHeight is off; otherwise pageHeight is null and height slicing
                // is effectively unbounded.
                var fixedHeight = sectionCtx.FullPageSize.HasValue || sectionCtx.IsFplSection;
                var layoutState = sectionCtx.ReportState;
                var globalIndex = prev != null ? prev.PageIndex + 1 : 0;
                return pageLayouts.Paginate(
                    pageWidth: sectionCtx.FullPageSize?.Width,
                    pageHeight: !sectionCtx.AutoHeight && fixedHeight ? sectionCtx.FullPageSize?.Height : null,
                    makeResult: (pageIndex, sliceIndex, content) => {
                        // Counts each page in the report state as it is produced; empty content is
                        // replaced by the shared EmptyPage.
                        layoutState.IncrementPageCount();
                        return new LayoutPage(LayoutHelpers.IsEmpty(content) ? LayoutHelpers.EmptyPage : content, pageIndex, sliceIndex) { Context = sectionCtx };
                    },
                    nOrder: (sectionCtx.Report as RenderedReport)?.Definition.LayoutOrder == PagesLayoutOrder.RightThenDown,
                    startPageIndex: globalIndex);
                });

            IEnumerable<ILayoutPage> pages = null;
            var themeCount = context.ReportState.ThemeCount;
            // With several themes, the layouts are materialised first and then passed to Collate
            // with the CollateBy setting and the theme count.
            if (themeCount > 1)
            {
                layouts = layouts.ToList();
                var colatedPages = CollationExtensions
                    .Collate(layouts, context.ReportState.CollateBy, themeCount)
                    .SelectWithPrevNext((prev, cur, next) => {
                        // A page is first or last of its section when the neighbouring page is
                        // missing or belongs to another section.
                        var isFirst = prev?.Context.ReportSection != cur.Context.ReportSection;
                        var isLast = next == null || cur.Context.ReportSection != next.Context.ReportSection;
                        // Differs from the uncollated path only in its final argument.
                        return PageBuilder.CreatePage(cur.Context, GetPageOrigin(cur), cur, next == null, isFirst, isLast, limit, false);
                    });
                if (limit > 0)
                {
                    colatedPages = colatedPages.TakeWhile(page => page.PageNumber <= limit);
                }
                pages = colatedPages;
            }
            // Built in every case, but returned only when no collated pages exist.
            var normalPages = layouts.SelectWithPrevNext(
                (prev, cur, next) => {
                    var isFirst = prev?.Context.ReportSection != cur.Context.ReportSection;
                    var isLast = next == null || cur.Context.ReportSection != next.Context.ReportSection;
                    return PageBuilder.CreatePage(cur.Context, GetPageOrigin(cur), cur, next == null, isFirst, isLast, limit, true);
                }
            );
            if (limit>0)
            {
                normalPages = normalPages.TakeWhile(page => page.PageNumber <= limit);
            }
            if (pages != null)
            {
                normalPages.ToList();
            }
            return pages ?? normalPages;
        }

        /// <summary>
        /// Returns Origin unless the section has a full page size or is a fixed-page section, and
        /// either a margin is positive or it is fixed-page. A negative context margin falls back to
        /// the fixed page's margin in twips when known. For example, LeftMargin -1 with
        /// FplMargins.Left of 0.5in gives X = 720, while LeftMargin 300 stays 300.
        /// </summary>
        internal static Point<int> GetPageOrigin(LayoutPage reportSectionLayout)
        {
            var sectionCtx = reportSectionLayout.Context;
            if (sectionCtx.FullPageSize != null || sectionCtx.IsFplSection)
            {
                if (sectionCtx.LeftMargin > 0 || sectionCtx.TopMargin > 0 || sectionCtx.IsFplSection)
                {
                    var val = new Point<int>(sectionCtx.LeftMargin, sectionCtx.TopMargin);
                    return new Point<int>(
                        reportSectionLayout.FplMargins != null && val.X < 0 ? (int)reportSectionLayout.FplMargins.Left.ToTwips() : val.X,
                        reportSectionLayout.FplMargins != null && val.Y < 0 ? (int)reportSectionLayout.FplMargins.Top.ToTwips() : val.Y
                        );
                }
            }
            return Point<int>.Origin;
        }

        /// <summary>
        /// Deferred layout result: it keeps the context and builds pages on each request, and
        /// disposing it disposes the report state.
        /// </summary>
        private class ReportLayoutResult : IReportLayoutExt, IReportLayout, System.IDisposable
        {
            private readonly LayoutContext2 _context;

            public ReportLayoutResult(LayoutContext2 context, LayoutInfo layoutInfo)
            {
                _context = context;
                MetadataDictionary = _context.ReportState.Metadata;
                EvaluationMessage = GetEvaluationMessage(layoutInfo);
                var report = layoutInfo.Report;
                // The custom message font and color apply only to a Professional RenderedReport;
                // otherwise they keep their default values.
                if (report.LicenseLevel == LicenseLevel.Professional && report is RenderedReport rdlReport)
                {
                    EvaluationMessageFont = rdlReport.CustomEvaluationMessageFont;
                    EvaluationMessageColor = rdlReport.CustomEvaluationMessageColor;
                }
            }

            public void Dispose()
            {
                _context.ReportState.Dispose();
            }

            public IEnumerable<ILayoutPage> Pages
            {
                get
                {
                    // Each access reruns BuildPages and returns a new lazy sequence.
                    return BuildPages(_context);
                }
            }

            public IEnumerable<ILayoutPage> PagesLimited(int limit)
            {
                return BuildPages(_context, limit);
            }

            public IMetadataDictionary MetadataDictionary { get; private set; }

            public string EvaluationMessage { get; private set; }

            public FontInfo EvaluationMessageFont { get; private set; }

            public System.Drawing.Color EvaluationMessageColor { get; private set; }
        }
    }
}
