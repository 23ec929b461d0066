/*
 * Carries the layout state that report layout passes down while it places items. It has two parts:
 * a per-report part shared by reference (report, device capabilities, text metrics, device page
 * info, completion callback) and a per-section part holding the computed body, header, footer and
 * full-page sizes and the margins. Every Enter, Create and In method returns a new instance built
 * through the copy constructor, which then overrides one or a few fields, so callers narrow the
 * context as they descend without changing the parent. EnterSection computes the section part
 * through CreateSectionState, which must run before any section-based member is read. Page and
 * section forks also fork the page-information service.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Layout.Areas;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Represents the layout context information.
    /// </summary>
    internal sealed class LayoutContext2
    {
        /// <summary>
        /// Created once by the public constructor and handed by reference to every fork, so all
        /// contexts from one root see the same report, device data and callback.
        /// </summary>
        private readonly ContextState2 _data;
        /// <summary>
        /// The public constructor leaves this null; it is set by EnterSection or replaced for
        /// themed pages, so members reading from it need a context that has entered a section.
        /// </summary>
        private readonly SectionState _section;

        /// <summary>
        /// Gets the report model.
        /// </summary>
        public IReport Report
        {
            get { return _data.Report; }
        }

        public ITextMetricsProvider TextMetricsProvider
        {
            get { return _data.TextMetricsProvider; }
        }

        public InteractivityCaps DeviceCaps
        {
            get { return _data.DeviceCaps; }
        }

        /// <summary>
        /// Gets the section size (in layout units) applicable for size checks.
        /// </summary>
        public readonly Size<int>? SectionSize;

        /// <summary>
        /// Set to true by EnterFplContext and optionally overridden by EnterBodyContext; the copy
        /// constructor carries it into other forks.
        /// </summary>
        public readonly bool IsFpl;

        /// <summary>
        /// Set only through EnterFplContext.
        /// </summary>
        public readonly bool IsFillerLayout;

        /// <summary>
        /// Becomes true through EnterDataRegionContext and is carried into descendants by the copy
        /// constructor.
        /// </summary>
        public readonly bool InsideDataRegion;

        /// <summary>
        /// Seeded from the section state by EnterSection, with its width narrowed by
        /// EnterColumnContext. When it has a value, a nested CreateSectionState sizes the section
        /// from it instead of from the device page info.
        /// </summary>
        public Size<int>? RuntimeBodySize;

        /// <summary>
        /// Gets the size of section body (in layout units) in designtime.
        /// </summary>
        public Size<int> DesigntimeBodySize
        {
            get { return _section.DesigntimeBodySize; }
        }

        /// <summary>
        /// Gets the size of header applicable for size checks. 
        /// </summary>
        public Size<int>? RuntimeHeaderSize
        {
            get { return _section.RuntimeHeaderSize; }
        }

        /// <summary>
        /// Gets the size of footer applicable for size checks.  
        /// </summary>
        public Size<int>? RuntimeFooterSize
        {
            get { return _section.RuntimeFooterSize; }
        }

        /// <summary>
        /// Gets the size of physical page applicable for size checks.  
        /// </summary>
        public Size<int>? FullPageSize
        {
            get { return _section.FullPageSize; }
        }

        /// <summary>
        /// <see langword ="true"/> if collapsible table rows should be accounted for during layout.
        /// </summary>
        public bool IncludeCollapsibleRows;

        public bool IsCollated
        {
            get { return _data.IsCollated; }
        }

        /// <summary>
        /// <see langword ="true"/> if galley mode is enabled.
        /// </summary>
        public bool GalleyMode
        {
            get { return _data.GalleyMode; }
        }
        
        /// <summary>
        /// <see langword ="true"/> if autoheight page sections are expected to be rendered.
        /// </summary>
        public bool AutoHeight
        {
            get { return _section.AutoHeight; }
        }

        /// <summary>
        /// Gets the current page.
        /// </summary>
        public readonly ILayoutPage CurrentPage;

        /// <summary>
        /// Set by CreateReportSectionContext; a change of reference also forks PageInfo.
        /// </summary>
        public readonly ISectionRegion CurrentSection;

        public ReportSectionBase ReportSection
        {
            get { return _section.ReportSection; }
        }

        public ReportContext2 ReportState
        {
            get { return _data.ReportState; }
        }

        public PageRangeTracker ReportSections
        {
            get { return _data.ReportState.Sections; }
        }

        /// <summary>
        /// Gets actual page information.
        /// </summary>
        public readonly IPageInformationService PageInfo;

        /// <summary>
        /// Gets the height (in layout units) of available section area.
        /// </summary>
        public int SectionHeight
        {
            // A null SectionSize falls back to the empty size, so the height is that of
            // Size<int>.Empty.
            get
            {
                Size<int>? size = SectionSize;
                return (size ?? Size<int>.Empty).Height;
            }
        }

        /// <summary>
        /// Set only through InCell on a fresh fork; the copy constructor does not copy it.
        /// </summary>
        private bool _insideCell;

        /// <summary>
        /// Returns <see langword="true"/> if the target device supports interactivity.
        /// </summary>
        public bool IsInteractive
        {
            // Reads the target device on each call, while DeviceCaps is a snapshot taken in the
            // public constructor.
            get { return _data.ReportState.TargetDevice[Features.FeatureInteractivity].Supported; }
        }

        /// <summary>
        /// The default treats every page as the last place; EnterFplContext replaces it with a
        /// caller-supplied test.
        /// </summary>
        public readonly Func<int, bool> IsLastPlace = page => true;

        /// <summary>
        /// Page section within the page being processed.
        /// </summary>
        public readonly LayoutPageSectionType PageSection = LayoutPageSectionType.SectionBody;

        /// <summary>
        /// Shares _data and _section by reference and copies the listed fields. Every other private
        /// constructor chains here and then overwrites its own fields, so a value copied here
        /// persists into descendants unless a later fork overrides it.
        /// </summary>
        private LayoutContext2(LayoutContext2 source)
        {
            _data = source._data;
            _section = source._section;
            RuntimeBodySize = source.RuntimeBodySize;
            SectionSize = source.SectionSize;
            IsFpl = source.IsFpl;
            IsLastPlace = source.IsLastPlace;
            InsideDataRegion = source.InsideDataRegion;
            CurrentPage = source.CurrentPage;
            CurrentSection = source.CurrentSection;
            PageInfo = source.PageInfo;
            PageSection = source.PageSection;
            IncludeCollapsibleRows = source.IncludeCollapsibleRows;
        }

        /// <summary>
        /// A null sectionSize keeps the size inherited from source. EnterFplContext always passes a
        /// value.
        /// </summary>
        private LayoutContext2(LayoutContext2 source, bool isFpl, bool isFillerLayout, Func<int, bool> isLastPlace, Size<int>? sectionSize) : this(source)
        {
            IsFpl = isFpl;
            IsFillerLayout = isFillerLayout;
            IsLastPlace = isLastPlace;
            if (sectionSize.HasValue)
            {
                SectionSize = sectionSize.Value;
            }
        }

        private LayoutContext2(LayoutContext2 source, bool insideDataRegion) : this(source)
        {
            InsideDataRegion = insideDataRegion;
        }

        /// <summary>
        /// The column width replaces only the width. Example: a source body size of (8000, 10000)
        /// with width 3000 gives (3000, 10000). If the source has no runtime body size, the result
        /// stays null and the width is dropped.
        /// </summary>
        private LayoutContext2(LayoutContext2 source, int width) : this(source)
        {
            if (source.RuntimeBodySize.HasValue)
            {
                RuntimeBodySize = new Size<int>(width, source.RuntimeBodySize.Value.Height);
            }
            else
            {
                RuntimeBodySize = null;
            }
        }

        /// <summary>
        /// SectionSize is replaced even when the given size is null. A null isFpl keeps the
        /// inherited IsFpl value.
        /// </summary>
        private LayoutContext2(LayoutContext2 source, Size<int>? sectionSize, LayoutPageSectionType pageSection, bool? isFpl = null) : this(source)
        {
            PageSection = pageSection;
            SectionSize = sectionSize;
            if (isFpl.HasValue)
            {
                IsFpl = isFpl.Value;
            }
        }

        /// <summary>
        /// Requires the page to be a LayoutPage, or the cast throws. PageInfo is forked only when a
        /// different page object is supplied. A positive theme index forks the report section with
        /// a rendering context for that theme and rebuilds the section state.
        /// </summary>
        private LayoutContext2(LayoutContext2 source, ILayoutPage page) : this(source)
        {
            CurrentPage = page;
            if (!ReferenceEquals(page, source.CurrentPage))
            {
                PageInfo = ForkPageInfo(page, CurrentSection);
            }

            LayoutPage layoutPage = (LayoutPage) page;
            if (layoutPage.ThemeIndex > 0)
            {
                RenderingContext renderingContext = new RenderingContext(PageInfo, layoutPage.ThemeIndex, null);
                ReportSectionBase section = ReportSection.Fork(renderingContext);
                // CreateSectionState runs on this instance, whose RuntimeBodySize was copied from
                // source. When that has a value, the nested branch sizes the themed section from
                // it rather than from the device page.
                _section = CreateSectionState(section);
            }
        }

        /// <summary>
        /// PageInfo is forked only when a different section object is supplied. The fork uses the
        /// already-assigned CurrentSection together with the inherited CurrentPage.
        /// </summary>
        private LayoutContext2(LayoutContext2 source, ISectionRegion section) : this(source)
        {
            CurrentSection = section;
            if (!ReferenceEquals(section, source.CurrentSection))
            {
                PageInfo = ForkPageInfo(CurrentPage, CurrentSection);
            }
        }

        /// <summary>
        /// Builds a rendering context for an area from the context's page info and the theme index
        /// of its current page, which must be a LayoutPage.
        /// </summary>
        private static RenderingContext CreateRenderingContext(LayoutContext2 context, ILayoutArea area)
        {
            LayoutPage layoutPage = (LayoutPage) context.CurrentPage;
            return new RenderingContext(context.PageInfo, layoutPage.ThemeIndex, area);
        }

        /// <summary>
        /// Forking needs the report's page-information service to be a PageInformationProvider.
        /// Otherwise the current PageInfo is returned unchanged and the new context shares it.
        /// </summary>
        private IPageInformationService ForkPageInfo(ILayoutPage page, ISectionRegion section)
        {
            PageInformationProvider provider = Report.GetService(typeof(IPageInformationService)) as PageInformationProvider;
            if (provider == null)
            {
                return PageInfo;
            }

            return provider.Fork(page, section);
        }

        /// <summary>
        /// Root constructor. It captures the interactivity, sorting-toggle and parameter
        /// capabilities once. It starts in galley mode, and marks the report collated when it has
        /// more than one theme.
        /// </summary>
        public LayoutContext2(IReport report, ITargetDevice device, ITextMetricsProvider textMetricsProvider, Action onLayouted = null)
        {
            ReportContext2 reportState = new ReportContext2(report, device);
            SectionSize = null;
            DeviceCapabilities capabilities;
            _data = new ContextState2
            {
                Report = report,
                DeviceCaps = new InteractivityCaps(device[Features.FeatureInteractivity].Supported, device[
                    Features.FeatureInteractiveSortingToggling].Supported, device[Features.FeatureInteractiveParameters].Supported),
                TextMetricsProvider = textMetricsProvider,
                GalleyMode = true,
                IsCollated = reportState.ThemeCount > 1,
                OnLayouted = onLayouted,
                ReportState = reportState,
                PageInfo = null
            };
            // A device that supports pagination supplies a SupportedPageInfo descriptor and turns
            // galley mode off. Without pagination, PageInfo stays null and CreateSectionState
            // computes only the design-time size.
            capabilities = device[Features.FeaturePagination];
            if (capabilities.Supported)
            {
                _data.PageInfo = (SupportedPageInfo) capabilities.Descriptor;
                _data.GalleyMode = false;
            }

            capabilities = device[Features.CollapsibleRows];
            // Starts from the device's collapsible-rows support. Because it is a public mutable
            // field, callers may change it on an individual context afterwards.
            IncludeCollapsibleRows = capabilities.Supported;
        }

        private LayoutContext2(LayoutContext2 source, LayoutPageSectionType pageSection) : this(source)
        {
            PageSection = pageSection;
        }

        /// <summary>
        /// Returns clone of this context with updated <see cref="PageSection"/> property.
        /// </summary>
        /// <param name="pageSection">
        /// An updated section type for new context. 
        /// </param>
        public LayoutContext2 InPageSection(LayoutPageSectionType pageSection)
        {
            return new LayoutContext2(this, pageSection);
        }

        /// <summary>
        /// Returns clone of this context setting <see cref="IsFpl"/> to true.
        /// </summary>
        /// <param name="isLastPlace">The function to test if page is last yet.</param>
        /// <param name="size">A size. </param>
        /// <param name="isFillerLayout">
        /// <see langword="true"/> if context corresponds to element with special filler layout.
        /// </param>
        public LayoutContext2 EnterFplContext(Func<int, bool> isLastPlace, Size<int> size, bool isFillerLayout = false)
        {
            return new LayoutContext2(this, true, isFillerLayout, isLastPlace, size);
        }

        /// <summary>
        /// Returns clone of this context with <see cref="InsideDataRegion"/> set to <see langword="true"/>.
        /// </summary>
        public LayoutContext2 EnterDataRegionContext()
        {
            return new LayoutContext2(this, true);
        }

        /// <summary>
        /// Returns clone of this context with the width of <see cref="RuntimeBodySize"/> replaced by the column width.
        /// </summary>
        public LayoutContext2 EnterColumnContext(int width)
        {
            return new LayoutContext2(this, width);
        }

        /// <summary>
        /// Returns clone of this context with updated <see cref="PageSection"/> property. 
        /// </summary>
        public LayoutContext2 EnterHeaderContext()
        {
            return new LayoutContext2(this, RuntimeHeaderSize, LayoutPageSectionType.SectionHeader);
        }

        /// <summary>
        /// Returns clone of this context with updated <see cref="PageSection"/> property. 
        /// </summary>
        /// <param name="isFpl">if <see langword="true"/> element is fpl.</param>
        public LayoutContext2 EnterBodyContext(bool? isFpl = null)
        {
            return new LayoutContext2(this, RuntimeBodySize, LayoutPageSectionType.SectionBody, isFpl);
        }

        /// <summary>
        /// Returns clone of this context with updated <see cref="PageSection"/> property. 
        /// </summary>
        public LayoutContext2 EnterFooterContext()
        {
            return new LayoutContext2(this, RuntimeFooterSize, LayoutPageSectionType.SectionFooter);
        }

        /// <summary>
        /// Returns clone of this context with updated <see cref="CurrentPage"/> property and correct page information.
        /// </summary>
        public LayoutContext2 CreatePageContext(ILayoutPage page)
        {
            return new LayoutContext2(this, page);
        }

        /// <summary>
        /// Returns clone of this context with updated <see cref="CurrentSection"/> property and correct page information. 
        /// </summary>
        public LayoutContext2 CreateReportSectionContext(ISectionRegion section)
        {
            // A null section returns this same instance instead of a fork.
            return (section == null) ? this : new LayoutContext2(this, section);
        }

        public LayoutContext2 InCell()
        {
            // The object initializer can set the private setter here because it runs inside the
            // class.
            return new LayoutContext2(this){InsideCell = true};
        }

        /// <summary>
        /// Gets the page top margin (in layout units).
        /// </summary>
        public int TopMargin
        {
            get { return _section.TopMargin; }
        }

        /// <summary>
        /// Gets the page left margin (in layout units).
        /// </summary>
        public int LeftMargin
        {
            get { return _section.LeftMargin; }
        }

        /// <summary>
        /// Gets the page bottom margin (in layout units).
        /// </summary>
        public int BottomMargin
        {
            get { return _section.BottomMargin; }
        }

        /// <summary>
        /// Gets the page right margin (in layout units).
        /// </summary>
        public int RightMargin
        {
            get { return _section.RightMargin; }
        }

        public bool InsideCell
        {
            get { return _insideCell; }
            private set { _insideCell = value; }
        }

        public bool IsFplSection
        {
            get { return _section.IsFixedPage; }
        }

        /// <summary>
        /// Registers the bookmark.
        /// </summary>
        public void RegisterBookmark(IDocumentMapItem item)
        {
            // Top-level document map items are registered without a render tree item.
            BookmarkRegistrar.RegisterBookmark(item, Report, null);
        }

        /// <summary>
        /// Registers the bookmark for matrix header member.
        /// </summary>
        public void RegisterBookmark(IMatrixMember member, IMatrix matrix, bool isColumn)
        {
            // Matrix members get a render tree item built from the member, its matrix and whether
            // it is a column member.
            BookmarkRegistrar.RegisterBookmark(member, Report, RenderTreeExtensions.ToRenderTreeItem(member, matrix, isColumn));
        }

        /// <summary>
        /// Width is the page width minus left and right margins, or the full page width when that
        /// is not positive. Example: 8500 minus margins of 1000 and 1000 gives 6500. The height
        /// only gates whether the section's own height is measured. A null section, or a
        /// non-positive height without autoHeight, yields 0.
        /// </summary>
        private Size<int> GetPageSectionSize(IPageSection section, SupportedPageInfo pageInfo, bool autoHeight)
        {
            int width = pageInfo.Width - pageInfo.LeftMargin - pageInfo.RightMargin;
            int height = autoHeight ? 0 : pageInfo.Height - pageInfo.TopMargin - pageInfo.BottomMargin;
            if (width <= 0)
            {
                width = pageInfo.Width;
            }

            if (height <= 0)
            {
                height = pageInfo.Height;
            }

            int sectionHeight = 0;
            if ((height > 0 | autoHeight) && section != null)
            {
                sectionHeight = section.Height.ToLayoutUnits();
            }

            return new Size<int>(width, sectionHeight);
        }

        /// <summary>
        /// Height is the page height minus the vertical margins, minus the page header and footer.
        /// Example: 11000 minus 1000 and 1000 gives 9000, and a 500 header and 500 footer leave
        /// 8000. With autoHeight the start of 0 falls back to the full page height before
        /// subtracting. A result of 0 or less becomes the design body height.
        /// </summary>
        private Size<int> GetRuntimeBodySize(ReportSectionBase section, SupportedPageInfo pageInfo, bool autoHeight)
        {
            int width = pageInfo.Width - pageInfo.LeftMargin - pageInfo.RightMargin;
            int height = autoHeight ? 0 : pageInfo.Height - pageInfo.TopMargin - pageInfo.BottomMargin;
            if (width <= 0)
            {
                width = pageInfo.Width;
            }

            if (height <= 0)
            {
                height = pageInfo.Height;
            }

            if (height > 0 | autoHeight)
            {
                if (section.Page.PageHeader != null)
                {
                    height -= section.Page.PageHeader.Height.ToLayoutUnits();
                }

                if (section.Page.PageFooter != null)
                {
                    height -= section.Page.PageFooter.Height.ToLayoutUnits();
                }

                if (height <= 0)
                {
                    height = section.Body.Height.ToLayoutUnits();
                }
            }

            return new Size<int>(width, height);
        }

        /// <summary>
        /// For a fixed page, the size is the design width and body height minus the design margins,
        /// or the device page minus the device margins. Otherwise it is the extent of the body's
        /// items, or the design width and height when there is no page info. AutoHeight always uses
        /// the design body height.
        /// </summary>
        private Size<int> GetDesigntimeBodySize(ReportSectionBase section, SupportedPageInfo pageInfo, bool autoHeight, bool isFixedPage)
        {
            int width, height;
            bool noPageInfo = pageInfo == null;
            if (isFixedPage)
            {
                if (noPageInfo)
                {
                    width = (section.Width - section.Page.LeftMargin - section.Page.RightMargin).ToLayoutUnits();
                    height = (section.Body.Height - section.Page.TopMargin - section.Page.BottomMargin).ToLayoutUnits();
                }
                else
                {
                    width = pageInfo.Width - pageInfo.LeftMargin - pageInfo.RightMargin;
                    height = pageInfo.Height - pageInfo.TopMargin - pageInfo.BottomMargin;
                }
            }
            else
            {
                Size<int> contentSize = ComputeContainerSize(section.Body);
                width = noPageInfo ? section.Width.ToLayoutUnits() : contentSize.Width;
                height = noPageInfo | autoHeight ? section.Body.Height.ToLayoutUnits() : contentSize.Height;
            }

            return new Size<int>(width, height);
        }

        /// <summary>
        /// A RenderedBody with a definition is measured from that model body. Otherwise the size is
        /// the bottom-right corner reached by the container's items, and an empty container gives
        /// Size&lt;int&gt;.Empty.
        /// </summary>
        internal static Size<int> ComputeContainerSize(IReportItemContainer container)
        {
            RenderedBody body = container as RenderedBody;
            if (body?.Definition != null)
            {
                return ComputeBodySize(body.Definition);
            }

            if (!container.ReportItems.Any())
            {
                return Size<int>.Empty;
            }

            // Each item contributes Left+Width and Top+Height, summed before conversion to layout
            // units; an item with a negative width or height contributes only its Left or Top.
            // Example: items at Left 1in Width 2in and Left 0 Width 4in give a right edge of 4in.
            var corner = container.ReportItems.Select(item => new {
                Right = ((item.Width.ToLayoutUnits() >= 0 ? (item.Left + item.Width) : item.Left).ToLayoutUnits()),
                Bottom = ((item.Height.ToLayoutUnits() >= 0 ? (item.Top + item.Height) : item.Top).ToLayoutUnits()) }).Aggregate(
                (left, right) =>
                    new { Right = Math.Max(right.Right, left.Right), Bottom = Math.Max(right.Bottom, left.Bottom) });
            return new Size<int>(corner.Right, corner.Bottom);
        }

        /// <summary>
        /// Same corner computation as ComputeContainerSize, applied to the items of a page report
        /// model body.
        /// </summary>
        private static Size<int> ComputeBodySize(GrapeCity.ActiveReports.PageReportModel.Body body)
        {
            if (!body.ReportItems.Any())
            {
                return Size<int>.Empty;
            }

            var corner = body.ReportItems.Select(item => new {
                Right = ((item.Width.ToLayoutUnits() >= 0 ? (item.Left + item.Width) : item.Left).ToLayoutUnits()),
                Bottom = ((item.Height.ToLayoutUnits() >= 0 ? (item.Top + item.Height) : item.Top).ToLayoutUnits()) }).Aggregate(
                (left, right) =>
                    new { Right = Math.Max(right.Right, left.Right), Bottom = Math.Max(right.Bottom, left.Bottom) });
            return new Size<int>(corner.Right, corner.Bottom);
        }

        /// <summary>
        /// Adds the page header and footer heights to the body height, but only when the body
        /// height is positive. A zero body height stays zero, and the width always passes through
        /// unchanged.
        /// </summary>
        private Size<int> GetFullPageSize(PageBase page, Size<int> bodySize)
        {
            int height = bodySize.Height;
            if (bodySize.Height > 0)
            {
                if (page.PageHeader != null)
                {
                    height += page.PageHeader.Height.ToLayoutUnits();
                }

                if (page.PageFooter != null)
                {
                    height += page.PageFooter.Height.ToLayoutUnits();
                }
            }

            return new Size<int>(bodySize.Width, height);
        }

        /// <summary>
        /// Invokes the layout completion callback if not <see langword="null"/>.
        /// </summary>
        public void OnFinished()
        {
            // The callback comes from the public constructor and is shared by every fork, so
            // calling this on any fork notifies the same listener.
            if (_data.OnLayouted != null)
            {
                _data.OnLayouted();
            }
        }

        /// <summary>
        /// Processes each page of the report being produced.
        /// Invokes <see cref="IPageProcessor.ProcessPage"/> if
        /// the service is available and the page is part of a document.
        /// Updates the cumulative states of the report.
        /// </summary>
        /// <param name="page">Page (a document page).</param>
        /// <param name="isDocumentPage">Is part of a document.</param>
        /// <param name="section">The report section of the page.</param>
        public void ProcessPage(LayoutPage page, bool isDocumentPage, ReportSectionBase section)
        {
            // The page processor is called only for document pages when the report exposes that
            // service. The cumulative states accumulate every page regardless of either condition.
            IPageProcessor processor = Report.GetService(typeof(IPageProcessor)) as IPageProcessor;
            if (processor != null && isDocumentPage)
            {
                processor.ProcessPage(Report, ReportState.Metadata, page, section);
            }

            _data.ReportState.CumulativeStates.Accumulate(page);
        }

        /// <summary>
        /// Returns a fork of this instance that has been
        /// properly set-up for processing a new report section.
        /// </summary>
        public LayoutContext2 EnterSection(ReportSectionBase section)
        {
            // The new section state becomes the fork's _section, and its runtime body size
            // replaces RuntimeBodySize.
            return new LayoutContext2(this, CreateSectionState(section));
        }

        /// <summary>
        /// With device page info, this derives runtime header, footer and body sizes and the
        /// margins. Without it, it derives only the design-time body size, leaving runtime sizes
        /// null and margins 0.
        /// </summary>
        private SectionState CreateSectionState(ReportSectionBase section)
        {
            SectionState state = new SectionState{IsFixedPage = PageExtensions2.IsFixedPage(section), ReportSection = section, AutoHeight = section.Page.Pagination == Pagination.AutoHeight};
            if (_data.PageInfo != null)
            {
                SupportedPageInfo pageInfo;
                // A context that already has a runtime body size, such as one inside a parent
                // section or column, sizes the section from that area. The design-time body size
                // is then left at its default.
                if (RuntimeBodySize.HasValue)
                {
                    // A synthetic page with zero margins, so header and footer widths equal the
                    // inherited body width.
                    pageInfo = new SupportedPageInfo(RuntimeBodySize.Value.Width, RuntimeBodySize.Value.Height, 0, 0,
                        0, 0);
                    state.RuntimeHeaderSize = GetPageSectionSize(section.Page.PageHeader, pageInfo, state.AutoHeight);
                    state.RuntimeFooterSize = GetPageSectionSize(section.Page.PageFooter, pageInfo, state.AutoHeight);
                    state.RuntimeBodySize = RuntimeBodySize;
                }
                else
                {
                    // First-level section: the device page info is completed with design margins
                    // and sizes before the section sizes are derived from it.
                    pageInfo = ResolvePageInfo(section, _data.PageInfo);
                    state.DesigntimeBodySize = GetDesigntimeBodySize(section, pageInfo, state.AutoHeight, state.IsFixedPage);
                    state.RuntimeHeaderSize = GetPageSectionSize(section.Page.PageHeader, pageInfo, state.AutoHeight);
                    state.RuntimeFooterSize = GetPageSectionSize(section.Page.PageFooter, pageInfo, state.AutoHeight);
                    state.RuntimeBodySize = GetRuntimeBodySize(section, pageInfo, state.AutoHeight);
                }

                // Non-fixed pages apply margins only where the page has room for them. Example:
                // page height 11000 with margins 1000 and 1000 leaves 9000. A full page height of
                // 9500 would not fit, so the top and bottom margins become 0.
                if (!state.IsFixedPage)
                {
                    state.FullPageSize = GetFullPageSize(section.Page, state.RuntimeBodySize.Value);
                    // Horizontal margins apply if either is undefined, or if the page is wider
                    // than both margins together.
                    bool applyHorizontal = pageInfo.LeftMargin == SupportedPageInfo.UndefinedMargin ||
                              pageInfo.RightMargin == SupportedPageInfo.UndefinedMargin ||
                              pageInfo.Width > pageInfo.LeftMargin + pageInfo.RightMargin;
                    bool applyVertical;
                    // AutoHeight or an undefined vertical margin always applies the vertical
                    // margins without a fit check.
                    if (state.AutoHeight || pageInfo.TopMargin == SupportedPageInfo.UndefinedMargin ||
                        pageInfo.BottomMargin == SupportedPageInfo.UndefinedMargin)
                    {
                        applyVertical = true;
                    }
                    else
                    {
                        applyVertical = (pageInfo.Height <= pageInfo.TopMargin + pageInfo.BottomMargin)
                            ? false
                            : (pageInfo.Height - pageInfo.TopMargin - pageInfo.BottomMargin >=
                               (state.FullPageSize?.Height ?? 0));
                    }

                    state.TopMargin = applyVertical ? pageInfo.TopMargin : 0;
                    state.BottomMargin = applyVertical ? pageInfo.BottomMargin : 0;
                    state.LeftMargin = applyHorizontal ? pageInfo.LeftMargin : 0;
                    state.RightMargin = applyHorizontal ? pageInfo.RightMargin : 0;
                }
                else
                {
                    // For fixed pages in Body apply mode, every margin is reported as
                    // UndefinedMargin; other modes pass the resolved page margins through.
                    state.TopMargin = pageInfo.MarginsApplyMode == MarginsApplyMode.Body
                        ? SupportedPageInfo.UndefinedMargin
                        : pageInfo.TopMargin;
                    state.BottomMargin = pageInfo.MarginsApplyMode == MarginsApplyMode.Body
                        ? SupportedPageInfo.UndefinedMargin
                        : pageInfo.BottomMargin;
                    state.LeftMargin = pageInfo.MarginsApplyMode == MarginsApplyMode.Body
                        ? SupportedPageInfo.UndefinedMargin
                        : pageInfo.LeftMargin;
                    state.RightMargin = pageInfo.MarginsApplyMode == MarginsApplyMode.Body
                        ? SupportedPageInfo.UndefinedMargin
                        : pageInfo.RightMargin;
                }
            }
            else
            {
                state.DesigntimeBodySize = GetDesigntimeBodySize(section, null, state.AutoHeight, state.IsFixedPage);
            }

            return state;
        }

        /// <summary>
        /// Replaces undefined device margins with the section's design margins. When margins apply
        /// to the body and the device gives no positive width or height, it builds a page from the
        /// design content area plus those margins.
        /// </summary>
        private static SupportedPageInfo ResolvePageInfo(ReportSectionBase section, SupportedPageInfo pageInfo)
        {
            int left = ResolveMargin(pageInfo.LeftMargin, section.Page.LeftMargin);
            int top = ResolveMargin(pageInfo.TopMargin, section.Page.TopMargin);
            int right = ResolveMargin(pageInfo.RightMargin, section.Page.RightMargin);
            int bottom = ResolveMargin(pageInfo.BottomMargin, section.Page.BottomMargin);
            if (pageInfo.MarginsApplyMode == MarginsApplyMode.Body && pageInfo.Width <= 0 && pageInfo.Height <= 0)
            {
                // Example: design width 8.5in with 1in side margins gives a 6.5in content width,
                // and the resolved margins are added back to form fullWidth. A negative content
                // width falls back to the full design page width.
                int width = section.Page.PageWidth.ToLayoutUnits() - section.Page.LeftMargin.ToLayoutUnits() -
                            section.Page.RightMargin.ToLayoutUnits();
                if (width < 0)
                {
                    width = section.Page.PageWidth.ToLayoutUnits();
                }

                int fullWidth = width + left + right;
                int height = section.Page.PageHeight.ToLayoutUnits() - section.Page.TopMargin.ToLayoutUnits() -
                             section.Page.BottomMargin.ToLayoutUnits();
                if (height < 0)
                {
                    height = section.Page.PageHeight.ToLayoutUnits();
                }

                int fullHeight = height + top + bottom;
                return new SupportedPageInfo(fullWidth, fullHeight, left, top, right, bottom){MarginsApplyMode = pageInfo.MarginsApplyMode};
            }

            // A device dimension is used when positive; otherwise the design page dimension is
            // used. The apply mode is copied so later checks still see it.
            int pageWidth = pageInfo.Width > 0 ? pageInfo.Width : section.Page.PageWidth.ToLayoutUnits();
            int pageHeight = pageInfo.Height > 0 ? pageInfo.Height : section.Page.PageHeight.ToLayoutUnits();
            return new SupportedPageInfo(pageWidth, pageHeight, left, top, right, bottom){MarginsApplyMode = pageInfo.MarginsApplyMode};
        }

        /// <summary>
        /// Only the UndefinedMargin marker is replaced by the design margin; any other value,
        /// including zero, is kept.
        /// </summary>
        private static int ResolveMargin(int margin, GrapeCity.ActiveReports.PageReportModel.Length designMargin)
        {
            if (margin == SupportedPageInfo.UndefinedMargin)
            {
                return designMargin.ToLayoutUnits();
            }

            return margin;
        }

        /// <summary>
        /// Resets RuntimeBodySize from the new section state, so a column width set on the parent
        /// does not carry past EnterSection.
        /// </summary>
        private LayoutContext2(LayoutContext2 source, SectionState section) : this(source)
        {
            _section = section;
            RuntimeBodySize = section.RuntimeBodySize;
        }

        #region Nested Types

        /// <summary>
        /// Per-report data shared by reference across all forks of one root context; only the
        /// public constructor writes it.
        /// </summary>
        private sealed class ContextState2
        {
            public IReport Report;

            public ITextMetricsProvider TextMetricsProvider;

            public InteractivityCaps DeviceCaps;

            public bool IsCollated;

            public bool GalleyMode;

            public Action OnLayouted;

            public ReportContext2 ReportState;

            public SupportedPageInfo PageInfo;
        }

        /// <summary>
        /// Per-section sizes and margins produced by CreateSectionState. A new instance is made for
        /// each section entered or themed page, and it is shared by reference with that context's
        /// descendants.
        /// </summary>
        private class SectionState
        {
            /// <summary>
            /// Gets the size of physical page applicable for size checks. 
            /// </summary>
            public Size<int>? FullPageSize;

            /// <summary>
            /// Gets the size of section body (in layout units) in designtime.
            /// </summary>
            public Size<int> DesigntimeBodySize;

            /// <summary>
            /// Gets the size of header applicable for size checks. 
            /// </summary>
            public Size<int>? RuntimeHeaderSize;

            public Size<int>? RuntimeFooterSize;

            public Size<int>? RuntimeBodySize;

            /// <summary>
            /// Gets or sets the page top margin (in layout units).
            /// </summary>
            public int TopMargin;

            /// <summary>
            /// Gets or sets the page left margin (in layout units).
            /// </summary>
            public int LeftMargin;

            /// <summary>
            /// Gets or sets the page bottom margin (in layout units).
            /// </summary>
            public int BottomMargin;

            /// <summary>
            /// Gets or sets the page right margin (in layout units).
            /// </summary>
            public int RightMargin;

            public bool IsFixedPage;

            public bool AutoHeight;

            private ReportSectionBase _reportSection;

            public ReportSectionBase ReportSection
            {
                get { return _reportSection; }
                set { _reportSection = value; }
            }
        }

        #endregion
    }
}
