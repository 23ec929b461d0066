/*
 * Holds the layout state that report rendering passes down, and derives a new context for each
 * nested scope: section, page, page section, fixed-page area, data region, column or cell. Each
 * Enter/Create/In method calls the private copy constructor and then changes one aspect, so a
 * parent context keeps its values while a child is laid out. All copies share one RootState by
 * reference, holding the report, device capabilities, report state, paper info and the finish
 * callback. Per-section geometry lives in a SectionState built by GetProperties, which merges the
 * device paper info with the section's page settings.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.Layout;
using LayoutPageSectionType = GrapeCity.ActiveReports.Extensibility.Layout.Areas.LayoutPageSectionType;
using Size = GrapeCity.ActiveReports.Layout.Size<int>;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>State of the rendering at current moment of time.</summary>
    internal sealed class LayoutContext2
    {
        /// <summary>
        /// Created once by the public constructor and shared by reference by every derived context,
        /// so changes to it are visible to all of them.
        /// </summary>
        private readonly RootState impl;
        /// <summary>
        /// Replaced only by EnterSection and by a page context with a theme index above zero; other
        /// derived contexts reuse the parent's instance.
        /// </summary>
        private readonly SectionState properties;

        /// <summary>
        /// Size of the current header, body, footer or fixed-page area; null on the root context.
        /// </summary>
        public readonly Size? SectionSize;
        public readonly bool IsFpl;
        public readonly bool IsFillerLayout;
        public readonly bool InsideDataRegion;
        /// <summary>
        /// Mutable, but copied by value into each derived context, so assigning it later does not
        /// change contexts already created. EnterSection seeds it from the section geometry, and
        /// EnterColumnContext narrows its width.
        /// </summary>
        public Size? RuntimeBodySize;
        public bool IncludeCollapsibleRows;
        public readonly ILayoutPage CurrentPage;
        public readonly ISectionRegion CurrentSection;
        public readonly IPageInformationService PageInfo;
        private bool insideCell;

        public IReport Report => this.impl.Report;
        public ITextMetricsProvider TextMetricsProvider => this.impl.TextMetricsProvider;
        public InteractivityCaps DeviceCaps => this.impl.DeviceCaps;
        public Size DesigntimeBodySize => this.properties.DesigntimeBodySize;
        public Size? RuntimeHeaderSize => this.properties.RuntimeHeaderSize;
        public Size? RuntimeFooterSize => this.properties.RuntimeFooterSize;
        public Size? FullPageSize => this.properties.FullPageSize;
        public bool IsCollated => this.impl.IsCollated;
        public bool GalleyMode => this.impl.GalleyMode;
        public bool AutoHeight => this.properties.AutoHeight;
        public ReportSectionBase ReportSection => this.properties.ReportSection;
        public GrapeCity.ActiveReports.Core.Rendering.Internal.ReportState ReportState => this.impl.ReportState;
        public SectionPageRanges ReportSections => this.impl.ReportState.Sections;
        /// <summary>
        /// Yields the height of Size.Empty when no section size has been set.
        /// </summary>
        public int SectionHeight => (this.SectionSize ?? Size.Empty).Height;
        public bool IsInteractive => this.impl.ReportState.TargetDevice[Features.FeatureInteractivity].Supported;

        /// <summary>
        /// The default answers true for every index; only EnterFplContext supplies a different
        /// predicate.
        /// </summary>
        public readonly Func<int, bool> IsLastPlace = _ => true;
        public readonly LayoutPageSectionType PageSection = LayoutPageSectionType.SectionBody;

        /// <summary>
        /// Copies every field except IsFillerLayout and insideCell, which therefore start as false
        /// in any context derived by a later call, unless the calling constructor sets them again.
        /// </summary>
        private LayoutContext2(LayoutContext2 other)
        {
            impl = other.impl;
            properties = other.properties;
            RuntimeBodySize = other.RuntimeBodySize;
            SectionSize = other.SectionSize;
            IsFpl = other.IsFpl;
            IsLastPlace = other.IsLastPlace;
            InsideDataRegion = other.InsideDataRegion;
            CurrentPage = other.CurrentPage;
            CurrentSection = other.CurrentSection;
            PageInfo = other.PageInfo;
            PageSection = other.PageSection;
            IncludeCollapsibleRows = other.IncludeCollapsibleRows;
        }

        /// <summary>
        /// A null size keeps the parent's SectionSize. EnterFplContext always passes a value, so it
        /// always replaces it.
        /// </summary>
        private LayoutContext2(LayoutContext2 other, bool isFpl, bool isFillerLayout, Func<int, bool> isLastPlace, Size? size) : this(other)
        {
            this.IsFpl = isFpl;
            this.IsFillerLayout = isFillerLayout;
            this.IsLastPlace = isLastPlace;
            if (size != null)
                this.SectionSize = size.Value;
        }

        private LayoutContext2(LayoutContext2 other, bool insideDataRegion) : this(other)
        {
            this.InsideDataRegion = insideDataRegion;
        }

        private LayoutContext2(LayoutContext2 other, int columnWidth) : this(other)
        {
            // Keeps the body height and replaces only the width; for example, a 8000x10000 body
            // entered with column width 2000 becomes 2000x10000. A null body size stays null.
            this.RuntimeBodySize = other.RuntimeBodySize != null ? new Size(columnWidth, other.RuntimeBodySize.Value.Height) : (Size?)null;
        }

        /// <summary>Creates CONTEXT instance for header/body/footer.</summary>
        private LayoutContext2(
            LayoutContext2 other,
            Size? size,
            LayoutPageSectionType pageSection,
            bool? isFpl = null) : this(other)
        {
            PageSection = pageSection;
            // Assigned even when null, unlike the fixed-page constructor, so entering a header or
            // footer whose runtime size is unknown clears the inherited section size.
            SectionSize = size;

            // A null flag keeps the parent's IsFpl.
            if (isFpl != null)
                IsFpl = isFpl.Value;
        }

        private LayoutContext2(LayoutContext2 other, ILayoutPage page) : this(other)
        {
            CurrentPage = page;

            // The page information service is forked only for a different page instance; the same
            // page reuses the parent's service.
            if (!ReferenceEquals(page, other.CurrentPage))
                PageInfo = GetPageInfoService(page, CurrentSection);

            var rsPage = (RenderedPage)page;
            // A themed page forks the report section for that theme and recomputes its geometry.
            // GetProperties reads this context's RuntimeBodySize, already copied from the parent,
            // so a known body size is reused rather than recomputed from paper info.
            if (rsPage.ThemeIndex > 0)
            {
                var ctx = new RenderingContext(PageInfo, rsPage.ThemeIndex, null);
                ReportSectionBase forkedRs = ReportSectionFactory.Fork(
                    this.ReportSection, ctx);
                properties = GetProperties(forkedRs);
            }
        }

        private LayoutContext2(LayoutContext2 other, ISectionRegion section) : this(other)
        {
            CurrentSection = section;

            // As with pages, the page information service is reforked only when the section
            // instance changes.
            if (!ReferenceEquals(section, other.CurrentSection))
                PageInfo = GetPageInfoService(CurrentPage, CurrentSection);
        }

        private IPageInformationService GetPageInfoService(ILayoutPage page, ISectionRegion section)
        {
            // If the report offers no PageInformationProvider, the parent's service, already
            // copied into PageInfo, is returned unchanged.
            var srv = this.Report.GetService(typeof(IPageInformationService)) as PageInformationProvider;
            if (srv == null)
                return this.PageInfo;

            return srv.Fork(page as RenderedPage, section);
        }

        /// <summary>
        /// Builds the root context: interactivity capabilities are captured from the target device,
        /// and the report counts as collated when it has more than one theme.
        /// </summary>
        public LayoutContext2(IReport report, ITargetDevice targetDevice, ITextMetricsProvider textMetricsProvider, Action onLayouted = null)
        {
            IsLastPlace = _ => true;
            PageSection = LayoutPageSectionType.SectionBody;
            var reportState = new ReportState(report, targetDevice);
            SectionSize = null;
            impl = new RootState
            {
                Report = report,
                DeviceCaps = new InteractivityCaps(
                    targetDevice[Features.FeatureInteractivity].Supported,
                    targetDevice[Features.FeatureInteractiveSortingToggling].Supported,
                    targetDevice[Features.FeatureInteractiveParameters].Supported),
                TextMetricsProvider = textMetricsProvider,
                GalleyMode = true,
                IsCollated = reportState.ThemeCount > 1,
                OnLayouted = onLayouted,
                ReportState = reportState,
                PageInfo = null,
            };

            var pagination = targetDevice[Features.FeaturePagination];
            // Galley mode holds by default; a device that supports pagination switches it off and
            // provides the paper size and margins that later drive GetProperties.
            if (pagination.Supported)
            {
                impl.PageInfo = (SupportedPageInfo)pagination.Descriptor;
                impl.GalleyMode = false;
            }

            // Copied into every derived context, but still writable afterwards because it is a
            // public field.
            IncludeCollapsibleRows = targetDevice[Features.CollapsibleRows].Supported;
        }

        private LayoutContext2(LayoutContext2 other, LayoutPageSectionType pageSection) : this(other)
        {
            PageSection = pageSection;
        }

        /// <summary>
        /// Changes only PageSection and leaves SectionSize as inherited, unlike the Enter...Context
        /// methods for header, body and footer.
        /// </summary>
        public LayoutContext2 InPageSection(LayoutPageSectionType pageSection) => new LayoutContext2(this, pageSection);

        public LayoutContext2 EnterFplContext(Func<int, bool> isLastPlace, Size size, bool isFillerLayout = false) =>
            new LayoutContext2(this, true, isFillerLayout, isLastPlace, size);

        /// <summary>
        /// The flag is only ever set to true here; no method of this class clears it on a derived
        /// context.
        /// </summary>
        public LayoutContext2 EnterDataRegionContext() => new LayoutContext2(this, true);

        public LayoutContext2 EnterColumnContext(int columnWidth) => new LayoutContext2(this, columnWidth);

        /// <summary>Calls when entering "head" state.</summary>
        public LayoutContext2 EnterHeaderContext() =>
            new LayoutContext2(this, RuntimeHeaderSize, LayoutPageSectionType.SectionHeader);

        /// <summary>Calls when entering "body" state.</summary>
        public LayoutContext2 EnterBodyContext(bool? isFpl = null) =>
            new LayoutContext2(this, RuntimeBodySize, LayoutPageSectionType.SectionBody, isFpl);

        /// <summary>Calls when entering "footer" state.</summary>
        public LayoutContext2 EnterFooterContext() =>
            new LayoutContext2(this, RuntimeFooterSize, LayoutPageSectionType.SectionFooter);

        /// <summary>Creates new context object.</summary>
        public LayoutContext2 CreatePageContext(ILayoutPage page) => new LayoutContext2(this, page);

        /// <summary>Creates new context object.</summary>
        public LayoutContext2 CreateReportSectionContext(ISectionRegion section) => section != null ? new LayoutContext2(this, section) : this;

        public LayoutContext2 InCell()
        {
            // The copy constructor does not carry insideCell, so the flag holds only for this
            // context; any context derived from it reads false again.
            var ctx = new LayoutContext2(this) { InsideCell = true };
            return ctx;
        }

        /// <summary>Top margin in document units.</summary>
        public int TopMargin => this.properties.TopMargin;
        /// <summary>Left margin in document units.</summary>
        public int LeftMargin => this.properties.LeftMargin;
        /// <summary>Bottom margin in document units.</summary>
        public int BottomMargin => this.properties.BottomMargin;
        /// <summary>Right margin in document units.</summary>
        public int RightMargin => this.properties.RightMargin;

        public bool InsideCell
        {
            get { return this.insideCell; }
            private set { this.insideCell = value; }
        }

        /// <summary>
        /// Comes from the current section's fixed-page setting, whereas IsFpl is set per context by
        /// EnterFplContext or EnterBodyContext.
        /// </summary>
        public bool IsFplSection => this.properties.IsFixedPage;

        public void RegisterBookmark(IDocumentMapItem item)
        {
            // Document map items are registered without a render tree item, whereas the matrix
            // overload below builds one from the member.
            BookmarkManager.RegisterBookmark(item, this.Report, null);
        }

        public void RegisterBookmark(IMatrixMember member, IMatrix matrix, bool isColumn)
        {
            BookmarkManager.RegisterBookmark(member, this.Report, member.ToRenderTreeItem(matrix, isColumn));
        }

        /// <summary>
        /// Used for both the page header and the page footer. Width is the paper width less the
        /// left and right margins, or the full width if that is not positive; for example, 8500
        /// with 1000-unit margins gives 6500. Height serves only as a gate: the section's own
        /// height is taken when the usable height is positive or AutoHeight is set, otherwise it is
        /// 0. A null section gives height 0.
        /// </summary>
        private Size GetPageHeaderSize(IPageSection pageSection, SupportedPageInfo info, bool autoHeight)
        {
            int width = info.Width - info.LeftMargin - info.RightMargin;
            // With AutoHeight the zero here is replaced by the full paper height by the check
            // below.
            int height = autoHeight ? 0 : info.Height - info.TopMargin - info.BottomMargin;
            if (width <= 0)
                width = info.Width;
            if (height <= 0)
                height = info.Height;

            int pageSectionHeight = 0;
            if ((height > 0 || autoHeight) && pageSection != null)
                pageSectionHeight = pageSection.Height.ToLayoutUnits();
            return new Size(width, pageSectionHeight);
        }

        /// <summary>
        /// Body height is the paper height less the margins and the header and footer heights; for
        /// example, 11000 less 500 and 500, less a 1000 header and a 500 footer, gives 8500. With
        /// AutoHeight the full paper height is used instead. If nothing positive is left, the
        /// body's designed height is used.
        /// </summary>
        private Size GetRuntimeBodySize(ReportSectionBase reportSection, SupportedPageInfo pageInfo, bool autoHeight)
        {
            int width = pageInfo.Width - pageInfo.LeftMargin - pageInfo.RightMargin;
            int height = autoHeight ? 0 : pageInfo.Height - pageInfo.TopMargin - pageInfo.BottomMargin;
            if (width <= 0)
                width = pageInfo.Width;
            if (height <= 0)
                height = pageInfo.Height;

            // Without AutoHeight, a paper with no usable height skips the subtraction and returns
            // height 0.
            if (height > 0 || autoHeight)
            {
                if (reportSection.Page.PageHeader != null)
                    height -= reportSection.Page.PageHeader.Height.ToLayoutUnits();
                if (reportSection.Page.PageFooter != null)
                    height -= reportSection.Page.PageFooter.Height.ToLayoutUnits();
                if (height <= 0)
                    height = reportSection.Body.Height.ToLayoutUnits(); // height is undefined
            }

            return new Size(width, height);
        }

        /// <summary>
        /// A null runtime page info means no pagination, so sizes come from the report design.
        /// Fixed pages use the page area inside the margins. Other sections use the extent of the
        /// body items, but fall back to the designed section width and body height when no page
        /// info exists, and to the designed body height under AutoHeight.
        /// </summary>
        private Size GetDesigntimeBodySize(ReportSectionBase reportSection, SupportedPageInfo runtimePageInfo, bool autoHeight, bool isFixedPage)
        {
            int width, height;
            bool isDesigntimePageInfo = runtimePageInfo == null;
            if (isFixedPage)
            {
                if (isDesigntimePageInfo)
                {
                    width = (reportSection.Width - reportSection.Page.LeftMargin - reportSection.Page.RightMargin).ToLayoutUnits();
                    height = (reportSection.Body.Height - reportSection.Page.TopMargin - reportSection.Page.BottomMargin).ToLayoutUnits();
                }
                else
                {
                    width = runtimePageInfo.Width - runtimePageInfo.LeftMargin - runtimePageInfo.RightMargin;
                    height = runtimePageInfo.Height - runtimePageInfo.TopMargin - runtimePageInfo.BottomMargin;
                }
            }
            else
            {
                // Computed in both non-fixed branches even when only one of its dimensions is
                // used.
                var bodySize = ComputeContainerSize(reportSection.Body);
                width = isDesigntimePageInfo ? reportSection.Width.ToLayoutUnits() : bodySize.Width;
                height = (isDesigntimePageInfo || autoHeight) ? reportSection.Body.Height.ToLayoutUnits() : bodySize.Height;
            }
            return new Size(width, height);
        }


        /// <summary>
        /// Returns the bottom-right extent of the items measured from the container origin: the
        /// largest right edge and the largest bottom edge. Items (Left 100, Width 200) and (Left
        /// 50, Width 400) give Right 450. An item with a negative width or height contributes only
        /// its left or top. An empty container gives Size.Empty.
        /// </summary>
        internal static Size ComputeContainerSize(IReportItemContainer items)
        {
            if (items is BodyComponent body && body.Definition != null)
                return GetPageBodySize(body.Definition);

            // Checked first because Aggregate without a seed throws on an empty sequence.
            if (items.ReportItems.Any() == false)
                return Size.Empty;

            var rb = items.ReportItems
                .Select(i => new
                {
                    Right = (i.Width.ToLayoutUnits() >= 0 ? (i.Left + i.Width) : i.Left).ToLayoutUnits(),
                    Bottom = (i.Height.ToLayoutUnits() >= 0 ? (i.Top + i.Height) : i.Top).ToLayoutUnits()
                })
                .Aggregate((cr, r) => new
                {
                    Right = Math.Max(r.Right, cr.Right),
                    Bottom = Math.Max(r.Bottom, cr.Bottom)
                });
            return new Size(rb.Right, rb.Bottom);
        }
        /// <summary>
        /// Same extent computation as ComputeContainerSize, applied to the body definition's model
        /// items.
        /// </summary>
        private static Size GetPageBodySize(PageReportModel.Body bodyDef)
        {
            if (((PageReportModel.ReportComponentContainer)bodyDef).ReportItems.Any() == false)
                return Size.Empty;

            var rb = ((PageReportModel.ReportComponentContainer)bodyDef).ReportItems
                .Select(i => new
                {
                    Right = (i.Width.ToLayoutUnits() >= 0 ? (i.Left + i.Width) : i.Left).ToLayoutUnits(),
                    Bottom = (i.Height.ToLayoutUnits() >= 0 ? (i.Top + i.Height) : i.Top).ToLayoutUnits()
                })
                .Aggregate((cr, r) => new
                {
                    Right = Math.Max(r.Right, cr.Right),
                    Bottom = Math.Max(r.Bottom, cr.Bottom)
                });
            return new Size(rb.Right, rb.Bottom);
        }

        private Size GetFullPageSize(PageBase item, Size bodySize)
        {
            int height = bodySize.Height;
            // A body with no positive height is returned unchanged, without the header and footer
            // added.
            if (bodySize.Height > 0)
            {
                // Update the height if the report section has the page header/footer.
                if (item.PageHeader != null)
                    height += item.PageHeader.Height.ToLayoutUnits();
                if (item.PageFooter != null)
                    height += item.PageFooter.Height.ToLayoutUnits();
            }
            return new Size(bodySize.Width, height);
        }

        public void OnFinished()
        {
            // The callback is held in the shared root state, so calling this on any derived
            // context invokes the same callback.
            if (this.impl.OnLayouted != null)
                this.impl.OnLayouted();
        }

        public void ProcessPage(RenderedPage page, bool isVisible, ReportSectionBase reportSection)
        {
            var processor = this.Report.GetService(typeof(IPageProcessor)) as IPageProcessor;
            // The page processor runs only for visible pages, but cumulative state below is
            // accumulated for every page, visible or not.
            if (processor != null && isVisible == true)
                processor.ProcessPage(this.Report, this.ReportState.Metadata, page, reportSection);

            this.impl.ReportState.CumulativeStates.Accumulate(page);
        }

        public LayoutContext2 EnterSection(ReportSectionBase reportSection)
        {
            // The new context also takes the section's runtime body size as its own
            // RuntimeBodySize.
            return new LayoutContext2(this, GetProperties(reportSection));
        }

        private SectionState GetProperties(ReportSectionBase reportSection)
        {
            var props = new SectionState
            {
                IsFixedPage = reportSection.IsFixedPage(),
                ReportSection = reportSection,
                AutoHeight = reportSection.Page.Pagination == Pagination.AutoHeight,
            };

            if (impl.PageInfo != null)
            {
                SupportedPageInfo info;
                // When the body size is already known, as in a nested section, a column or a
                // themed page, a marginless paper of exactly that size is used. Header and footer
                // then take the body width, and DesigntimeBodySize keeps its default value.
                if (RuntimeBodySize != null)
                {
                    info = new SupportedPageInfo(
                    RuntimeBodySize.Value.Width, RuntimeBodySize.Value.Height,
                    0, 0, 0, 0);

                    props.RuntimeHeaderSize = GetPageHeaderSize(reportSection.Page.PageHeader, info, props.AutoHeight);
                    props.RuntimeFooterSize = GetPageHeaderSize(reportSection.Page.PageFooter, info, props.AutoHeight);
                    props.RuntimeBodySize = RuntimeBodySize;
                }
                else
                {
                    // Otherwise the device paper info is merged with the section's page settings,
                    // and every size is computed from the merged result.
                    info = GetRuntimePageInfo(reportSection, impl.PageInfo);

                    props.DesigntimeBodySize = GetDesigntimeBodySize(reportSection, info, props.AutoHeight, props.IsFixedPage);
                    props.RuntimeHeaderSize = GetPageHeaderSize(reportSection.Page.PageHeader, info, props.AutoHeight);
                    props.RuntimeFooterSize = GetPageHeaderSize(reportSection.Page.PageFooter, info, props.AutoHeight);
                    props.RuntimeBodySize = GetRuntimeBodySize(reportSection, info, props.AutoHeight);
                }

                // For flowing sections, margins are kept only if they fit. Horizontal margins are
                // kept when either is undefined or the paper is wider than both together. Vertical
                // margins are kept under AutoHeight or when either is undefined; otherwise the
                // space between them must be positive and hold the full page height. For example,
                // 11000 with 500-unit margins leaves 10000, so a full page of 10500 zeroes top and
                // bottom.
                if (!props.IsFixedPage)
                {
                    props.FullPageSize = GetFullPageSize(reportSection.Page, props.RuntimeBodySize.Value);

                    var hmargin = info.LeftMargin == SupportedPageInfo.UndefinedMargin ||
                                  info.RightMargin == SupportedPageInfo.UndefinedMargin ||
                                  info.Width > info.LeftMargin + info.RightMargin;

                    var vmargin =
                        !props.AutoHeight &&
                        info.TopMargin != SupportedPageInfo.UndefinedMargin &&
                        info.BottomMargin != SupportedPageInfo.UndefinedMargin
                            ? info.Height > info.TopMargin + info.BottomMargin &&
                              info.Height - info.TopMargin - info.BottomMargin >= (props.FullPageSize?.Height ?? 0)
                            : true;
                    props.TopMargin = vmargin ? info.TopMargin : 0;
                    props.BottomMargin = vmargin ? info.BottomMargin : 0;
                    props.LeftMargin = hmargin ? info.LeftMargin : 0;
                    props.RightMargin = hmargin ? info.RightMargin : 0;
                }
                else
                {
                    // Fixed pages take the paper margins as they are, except that
                    // MarginsApplyMode.None marks all four margins as undefined.
                    props.TopMargin = info.MarginsApplyMode == MarginsApplyMode.None ? SupportedPageInfo.UndefinedMargin : info.TopMargin;
                    props.BottomMargin = info.MarginsApplyMode == MarginsApplyMode.None ? SupportedPageInfo.UndefinedMargin : info.BottomMargin;
                    props.LeftMargin = info.MarginsApplyMode == MarginsApplyMode.None ? SupportedPageInfo.UndefinedMargin : info.LeftMargin;
                    props.RightMargin = info.MarginsApplyMode == MarginsApplyMode.None ? SupportedPageInfo.UndefinedMargin : info.RightMargin;
                }
            }
            else
            {
                // Without pagination only the design-time size is set; runtime sizes stay null and
                // the margins stay 0.
                props.DesigntimeBodySize = GetDesigntimeBodySize(reportSection, null, props.AutoHeight, props.IsFixedPage);
            }

            return props;
        }

        /// <summary>
        /// Each device margin wins unless it is undefined, in which case the section's page margin
        /// is used. With Body mode and no paper size, the page is rebuilt as the section's content
        /// area plus the effective margins. For example, page width 8500 with section margins of
        /// 1000 each gives 6500; with device margins of 200 the width becomes 6900.
        /// </summary>
        private static SupportedPageInfo GetRuntimePageInfo(ReportSectionBase reportSection, SupportedPageInfo paperInfo)
        {
            int leftMargin = GetMargin(paperInfo.LeftMargin, reportSection.Page.LeftMargin);
            int topMargin = GetMargin(paperInfo.TopMargin, reportSection.Page.TopMargin);
            int rightMargin = GetMargin(paperInfo.RightMargin, reportSection.Page.RightMargin);
            int bottomMargin = GetMargin(paperInfo.BottomMargin, reportSection.Page.BottomMargin);

            var undefinedPageSizeAndMarginsAndBodyMode =
                paperInfo.MarginsApplyMode == MarginsApplyMode.Body
                && (paperInfo.Width <= 0 && paperInfo.Height <= 0);

            if (undefinedPageSizeAndMarginsAndBodyMode)
            {
                int width = reportSection.Page.PageWidth.ToLayoutUnits() - reportSection.Page.LeftMargin.ToLayoutUnits() - reportSection.Page.RightMargin.ToLayoutUnits();
                // A negative content size falls back to the whole page dimension before the
                // effective margins are added.
                if (width < 0)
                    width = reportSection.Page.PageWidth.ToLayoutUnits();
                width = width + leftMargin + rightMargin;
                int height = reportSection.Page.PageHeight.ToLayoutUnits() - reportSection.Page.TopMargin.ToLayoutUnits() - reportSection.Page.BottomMargin.ToLayoutUnits();
                if (height < 0)
                    height = reportSection.Page.PageHeight.ToLayoutUnits();
                height = height + topMargin + bottomMargin;

                return new SupportedPageInfo(width, height, leftMargin, topMargin, rightMargin, bottomMargin)
                { MarginsApplyMode = paperInfo.MarginsApplyMode };
            }

            // Otherwise each paper dimension that is not positive is replaced independently by the
            // section's page dimension.
            int width2 = paperInfo.Width > 0 ? paperInfo.Width : reportSection.Page.PageWidth.ToLayoutUnits();
            int height2 = paperInfo.Height > 0 ? paperInfo.Height : reportSection.Page.PageHeight.ToLayoutUnits();
            return new SupportedPageInfo(width2, height2, leftMargin, topMargin, rightMargin, bottomMargin)
            { MarginsApplyMode = paperInfo.MarginsApplyMode };
        }

        private static int GetMargin(int paperInfoMargin, GrapeCity.ActiveReports.PageReportModel.Length reportSectionMargin)
        {
            // The paper margin is used unless it equals the undefined marker, in which case the
            // section's page margin is used.
            return paperInfoMargin != SupportedPageInfo.UndefinedMargin ? paperInfoMargin : reportSectionMargin.ToLayoutUnits();
        }

        private LayoutContext2(LayoutContext2 other, SectionState p) : this(other)
        {
            properties = p;
            // Overrides the inherited body size, so entering a section without pagination resets
            // RuntimeBodySize to null.
            RuntimeBodySize = p.RuntimeBodySize;
        }


        /// <summary>
        /// State common to the whole layout run. It is created once by the public constructor,
        /// where GalleyMode and PageInfo are settled from the pagination feature.
        /// </summary>
        private sealed class RootState
        {
            public IReport Report;
            public ITextMetricsProvider TextMetricsProvider;
            public InteractivityCaps DeviceCaps;
            public bool IsCollated;
            public bool GalleyMode;
            public Action OnLayouted;
            public ReportState ReportState;
            public SupportedPageInfo PageInfo;
        }

        /// <summary>
        /// Geometry of one report section, built by GetProperties. The runtime sizes and
        /// FullPageSize are null, and the margins 0, when the device has no pagination;
        /// FullPageSize and the checked margins are set only for flowing sections.
        /// </summary>
        private class SectionState
        {
            public Size? FullPageSize;
            public Size DesigntimeBodySize;
            public Size? RuntimeHeaderSize;
            public Size? RuntimeFooterSize;
            public Size? RuntimeBodySize;
            public int TopMargin;
            public int LeftMargin;
            public int BottomMargin;
            public int RightMargin;
            public bool IsFixedPage;
            public bool AutoHeight;
            public ReportSectionBase ReportSection { get; set; }
        }
    }
}
