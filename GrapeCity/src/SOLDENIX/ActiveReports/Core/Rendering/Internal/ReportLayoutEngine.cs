/*
 * Turns a LayoutInfo into pages of laid-out report content. BuildLayout builds the pages and
 * passes them into a LayoutTree, while BuildReportLayout returns a result object that reruns
 * BuildPages from one shared context whenever pages are requested. CreateContext checks its
 * inputs, registers document-map services if they are absent, and captures the snapshot's
 * data-release callback. BuildPages lays out each visible section through SectionPages and
 * PageSlicing.Paginate, then wraps every page entry with PageBuilder.CreatePage, collating the
 * pages when the report state has more than one theme. The evaluation message depends on the
 * report's license level and on the target device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Tools;

using ReportBase = GrapeCity.ActiveReports.Extensibility.Rendering.Components.ReportBase;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

internal sealed class ReportLayoutEngine : ILayoutEngine
{
    /// <summary>
    /// The context is created once here and reused by every later enumeration of Pages.
    /// </summary>
    public IReportLayout BuildReportLayout(LayoutInfo layoutInfo) => new ReportLayoutResult(ReportLayoutEngine.CreateContext(layoutInfo), layoutInfo);

    public ILayoutTree BuildLayout(LayoutInfo layoutInfo)
    {
        var context = CreateContext(layoutInfo);
        var pages = BuildPages(context);
        var tree = new LayoutTree(context.ReportState, GetEvaluationMessage(layoutInfo));
        tree.SetPages(layoutInfo.TargetDevice, pages, layoutInfo.NotificationCallback);
        return tree;
    }

    /// <summary>
    /// pdfLayout is true when the device supports the ProfessionalEditionRequired feature, or when
    /// a non-Professional report uses a shared data set. A default or trial level, or pdfLayout
    /// without Professional, returns the report's own message. A Professional RenderedReport
    /// returns its custom message. Anything else returns null, for example a Professional report
    /// that is not a RenderedReport.
    /// </summary>
    private static string GetEvaluationMessage(LayoutInfo layoutInfo)
    {
        var report = layoutInfo.Report;
        var pdfLayout = layoutInfo.TargetDevice[Features.ProfessionalEditionRequired].Supported
                        || report.LicenseLevel != LicenseLevel.Professional && report.HasSharedDataSet;

        if (report.LicenseLevel == default(LicenseLevel) ||
            report.LicenseLevel == LicenseLevel.StandardTrial ||
            report.LicenseLevel == LicenseLevel.ProfessionalTrial ||
            (pdfLayout && report.LicenseLevel != LicenseLevel.Professional))
        {
            return report.GetEvaluationMessage(pdfLayout);
        }
        else if (report.LicenseLevel == LicenseLevel.Professional && report is RenderedReport prnlReport)
        {
            return prnlReport.CustomEvaluationMessage;
        }

        return null;
    }

    private static LayoutContext2 CreateContext(LayoutInfo layoutInfo)
    {
        var report = layoutInfo.Report;
        var targetDevice = layoutInfo.TargetDevice;
        // Throws NullReferenceException, not ArgumentNullException, naming the missing input.
        if (report == null) throw new NullReferenceException(nameof(report));
        if (targetDevice == null) throw new NullReferenceException(nameof(targetDevice));

        System.Action releaseDataSource = null;
        var serviceContainer = report.GetService<IServiceContainer>();
        if (serviceContainer != null)
        {
            // The provider is added only once per service container. Its Anchors object is also
            // registered as IPageProcessor and BookmarkRegistrar. All of this is skipped when the
            // report has no IServiceContainer.
            if (report.GetService(typeof(IDocumentMapProvider)) == null)
            {
                var mapProvider = new DocumentMapProvider(() => report);
                serviceContainer.AddService(typeof(IPageProcessor), mapProvider.Anchors);
                serviceContainer.AddService(typeof(BookmarkRegistrar), mapProvider.Anchors);
                serviceContainer.AddService(typeof(IDocumentMapProvider), mapProvider);
            }
            var snapshot = report.GetService<ReportSnapshot>();
            if (snapshot != null)
            {
                // releaseDataSource stays null when there is no container or no snapshot.
                releaseDataSource = snapshot.Data.ReleaseDataSource;
            }
        }

        return new LayoutContext2(report, targetDevice, layoutInfo.TextMetricsProvider, releaseDataSource);
    }

    public static IEnumerable<ILayoutPage> BuildPages(LayoutContext2 context, int limit = 0)
    {
        // The cast throws if the report is not a ReportBase.
        var rpt = (ReportBase) context.Report;
        var sections = rpt.ReportSections.Where(section => !section.Hidden).ToList();

        // When every section is hidden, a single placeholder page sized from the first section's
        // page is returned. First() throws when the report has no sections at all.
        if (sections.Count == 0)
        {
            var section = rpt.ReportSections.First();
            var dummy = new PageInfo2(new LayoutExtensions3.PageResult<ILayoutItem>()
                    {
                        Width = section.Page.PageWidth.ToLayoutUnits(),
                        Height = section.Page.PageHeight.ToLayoutUnits(),
                        Body = SectionResults.Complete<ILayoutItem>(0, PlaceholderItem.Instance, EndSection.None),
                    }, 0, 0)
                { Context = context.EnterSection(section) };
            return new[] { PageBuilder.CreatePage(dummy.Context, Point<int>.Origin, dummy, true, true, true, 0, true) };
        }

        // The Where repeats the filter above. The lambda gets the previous PageInfo2, or null for
        // the first section, so SectionPages can continue the page indexes across sections.
        IEnumerable<PageInfo2> pageEntries = sections
            .Where(section => !section.Hidden)
            .SelectManyWithPrev<ReportSectionBase, PageInfo2>((pageInfo, section) => SectionPages(context, pageInfo, section));

        var layoutState = context.ReportState;
        // With more than one theme, the entries are materialized once so that both pipelines below
        // reuse the same PageInfo2 objects and sections are laid out only once.
        var pagesToDuplex = layoutState.ThemeCount;
        IEnumerable<ILayoutPage> pagesLayout = null;
        if (pagesToDuplex > 1)
        {
            pageEntries = pageEntries.ToList();
            pagesLayout = pageEntries
                .Collate(layoutState.CollateBy, pagesToDuplex)
                .SelectWithPrevNext((prev, pageInfo, next) =>
                {
                    // sectionChanged is true for the first page and wherever the section differs
                    // from the previous page. lastSectionPage is true at the end or before a
                    // section change. Sections A, A, B give (true, false), (false, true) and
                    // (true, true).
                    var sectionChanged = !(prev?.Context.ReportSection == pageInfo.Context.ReportSection);
                    var lastSectionPage = next == null || pageInfo.Context.ReportSection != next.Context.ReportSection;
                    return PageBuilder.CreatePage(pageInfo.Context, GetPageOffset(pageInfo), pageInfo,
                        next == null, sectionChanged, lastSectionPage, limit, false);
                });
            if (limit > 0)
            {
                // TakeWhile stops at the first page numbered past limit; a limit of 0 means no
                // limit.
                pagesLayout = pagesLayout.TakeWhile(page => page.PageNumber <= limit);
            }
        }

        // Built in both modes; it differs from the collated pipeline only in the final CreatePage
        // argument, true here.
        IEnumerable<ILayoutPage> singlePageLayout =
            pageEntries
                .SelectWithPrevNext((prev, pageInfo, next) =>
                {
                    var sectionChanged = !(prev?.Context.ReportSection == pageInfo.Context.ReportSection);
                    var lastSectionPage = next == null || pageInfo.Context.ReportSection != next.Context.ReportSection;
                    return PageBuilder.CreatePage(pageInfo.Context, GetPageOffset(pageInfo), pageInfo,
                        next == null, sectionChanged, lastSectionPage, limit, true);
                });
        if (limit > 0)
        {
            singlePageLayout = singlePageLayout.TakeWhile(page => page.PageNumber <= limit);
        }

        if (pagesLayout != null)
        {
            // In collated mode the single-page pipeline is still run to the end and its pages are
            // discarded, so CreatePage runs for every entry before the collated pages are
            // returned.
            singlePageLayout.ToList(); // force enumeration
        }

        // The result is lazy, so page building happens only as the caller enumerates it.
        return pagesLayout ?? singlePageLayout;
    }

    private static IEnumerable<PageInfo2> SectionPages(LayoutContext2 context, PageInfo2 previous, ReportSectionBase section)
    {
        var sectionCtx = context.EnterSection(section);
        var pg = section.Page;
        var bodyWidth = sectionCtx.DesigntimeBodySize.Width;

        // Headers and footers are laid out only when defined, at the design-time body width.
        var pageHeader = pg.PageHeader == null ? null : ReportLayouts.PageSectionLayout(sectionCtx.EnterHeaderContext(), pg.PageHeader, bodyWidth, sectionCtx.Report.ConsumeContainerWhitespace);
        var pageFooter = pg.PageFooter == null ? null : ReportLayouts.PageSectionLayout(sectionCtx.EnterFooterContext(), pg.PageFooter, bodyWidth, sectionCtx.Report.ConsumeContainerWhitespace);
        var pageBody = ReportLayouts.BodyLayout(sectionCtx, section.Body, section.Body, sectionCtx.DesigntimeBodySize,
            sectionCtx.RuntimeBodySize, sectionCtx.Report.ConsumeContainerWhitespace);

        var pages = LayoutExtensions3.Page<ILayoutItem, LayoutExtensions3.PageResult<ILayoutItem>>(pageHeader, pageBody, pageFooter, body => body);
        // The page height is passed only in FPL mode with AutoHeight explicitly false; otherwise
        // it is null. The width is passed whenever FullPageSize has a value.
        var fplMode = sectionCtx.FullPageSize != null || sectionCtx.IsFplSection;
        var layoutState = sectionCtx.ReportState;
        // Indexes continue from the previous section's last page, or start at 0.
        var firstPage = previous != null ? previous.PageIndex + 1 : 0;

        return PageSlicing.Paginate<LayoutExtensions3.PageResult<ILayoutItem>, PageInfo2>(
            pages,
            sectionCtx.FullPageSize?.Width,
            sectionCtx.AutoHeight != false || !fplMode ? null : sectionCtx.FullPageSize?.Height,
            (page, pageStart, info) =>
            {
                // Counts every page produced; empty results are replaced by the shared EmptyPage.
                layoutState.IncrementPageCount();
                return new PageInfo2(LayoutExtensions3.IsEmpty(info) ? LayoutExtensions3.EmptyPage : info, page, pageStart) {Context = sectionCtx};
            },
            sectionCtx.Report is RenderedReport renderedReport && renderedReport.Definition.LayoutOrder == PagesLayoutOrder.NOrder,
            firstPage);
    }

    /// <summary>
    /// Margins apply only to a full-page-size or FPL section where a margin is positive or the
    /// section is FPL. A negative coordinate is replaced by the matching FplMargins side in twips
    /// when FplMargins exists. For example, an FPL section with LeftMargin -1, TopMargin 200 and an
    /// FplMargins.Left of 0.5in gives (720, 200). All other cases return the origin.
    /// </summary>
    internal static Point<int> GetPageOffset(PageInfo2 pageInfo)
    {
        var context = pageInfo.Context;
        if ((context.FullPageSize.HasValue || context.IsFplSection)
            && (context.LeftMargin > 0 || context.TopMargin > 0 || context.IsFplSection))
        {
            var offset = new Point<int>(context.LeftMargin, context.TopMargin);
            return new Point<int>(
                pageInfo.FplMargins != null && offset.X < 0 ? (int)pageInfo.FplMargins.Left.ToTwips() : offset.X,
                pageInfo.FplMargins != null && offset.Y < 0 ? (int)pageInfo.FplMargins.Top.ToTwips() : offset.Y);
        }

        return Point<int>.Origin;
    }

    private class ReportLayoutResult : IReportLayoutExt, IReportLayout, IDisposable
    {
        /// <summary>
        /// One context is shared by every page build and by Dispose.
        /// </summary>
        private readonly LayoutContext2 _context;

        public ReportLayoutResult(LayoutContext2 context, LayoutInfo layoutInfo)
        {
            _context = context;
            // The metadata and the evaluation message are captured once, at construction.
            MetadataDictionary = _context.ReportState.Metadata;
            EvaluationMessage = ReportLayoutEngine.GetEvaluationMessage(layoutInfo);
            var report = layoutInfo.Report;
            // The custom font and color are set only for a Professional RenderedReport; otherwise
            // they keep their default values.
            if (report.LicenseLevel == LicenseLevel.Professional && report is RenderedReport renderedReport)
            {
                EvaluationMessageFont = renderedReport.CustomEvaluationMessageFont;
                EvaluationMessageColor = renderedReport.CustomEvaluationMessageColor;
            }
        }

        /// <summary>
        /// Disposes the report state held by the shared context.
        /// </summary>
        public void Dispose() => _context.ReportState.Dispose();

        /// <summary>
        /// Each access reruns BuildPages and returns a new lazy sequence.
        /// </summary>
        public IEnumerable<ILayoutPage> Pages => ReportLayoutEngine.BuildPages(_context);

        public IEnumerable<ILayoutPage> PagesLimited(int limit) => ReportLayoutEngine.BuildPages(_context, limit);

        public IMetadataDictionary MetadataDictionary { get; private set; }

        public string EvaluationMessage { get; private set; }

        public FontInfo EvaluationMessageFont { get; private set; }

        public System.Drawing.Color EvaluationMessageColor { get; private set; }
    }
}
