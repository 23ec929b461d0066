/*
 * Exposes the active page of a fixed-page layout to the property grid: data layout, the
 * empty-placeholder check, visibility, size source, page size, margins and orientation. Initialize
 * must run before any property is used. It binds the FixedPageDesigner and the page, seeds the
 * shared PageSizeContext from the page's or the report's dimensions, builds the style designer,
 * and requests designers for the page's items. Setters wrap their model edits in a ComponentUpdate
 * on the parent component. Size and orientation edits go through ApplyPageChange, which blocks
 * re-entry, validates the size against the margins, and then resynchronizes the designer's pages
 * and root size.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading.Tasks;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Printing;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.AI;
using GrapeCity.ActiveReports.Design.DdrDesigner.AI;
using GrapeCity.ActiveReports.Design.Resources;
using ReportDesigner = GrapeCity.ActiveReports.Design.Win.Controllers.ReportDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage
{
    /// <summary>
    /// Parent is the fixed page component, so every update this descriptor makes is recorded
    /// against that component.
    /// </summary>
    internal sealed class PageDescriptor : ReportItemCustomTypeDescriptor, IReportItemChild, IMarginsDesigner
    {
        private FixedPageDesigner _designer;

        internal void Initialize(FixedPageDesigner designer, GrapeCity.ActiveReports.PageReportModel.Page page)
        {
            _designer = designer;
            Page = page;
            var report = designer.ReportDesigner.Component as PageReportModel.Report;
            var width = page.Width;
            var height = page.Height;
            if (report != null)
            {
                // When either page dimension is undefined, both are taken from the report, so a
                // width from one source is never paired with a height from the other.
                if (width.IsUndefined || height.IsUndefined)
                {
                    width = report.PageWidth;
                    height = report.PageHeight;
                }
            }
            // Infers the paper and its size source from the custom properties, size and
            // orientation; when no paper is returned, the context is left unchanged.
            var paper = PaperSizeFinder.InitializePaperSizeOnLoad(
                                                            page.CustomProperties,
                                                            width, 
                                                            height, 
                                                            page.PaperOrientation,
                                                            out var sizeSource,
                                                            out var paperSizeName);
            if (paper != null)
            {
                _pageSizeContext.SizeSourceDescriptor = sizeSource;
                _pageSizeContext.SetCurrentPaper(paper);
            }
            // Style editing is limited to the five background and border styles in StylesArray.
            _styleDesigner = new StyleDesigner(Page.Style, StyleProperties, false);
            RegisterStyles(page);
            // Requests a designer from the designer factory for every report item on the page.
            RegisterPageItems(page);
        }

        public ReportItem Parent => _designer.Component;

        internal DesignerVerbCollection Verbs => _designer.Verbs;

        internal Page Page { get; private set; }

        protected override Styles[] StyleProperties => StylesArray;

        private static readonly Styles[] StylesArray = new[]
        {
            Styles.BackgroundColor,
            Styles.BackgroundImage,
            Styles.BorderColor,
            Styles.BorderStyle,
            Styles.BorderWidth
        };

        private StyleDesigner _styleDesigner;

        public override StyleDesigner StyleDesigner => _styleDesigner;

        [ShadowProperty("PropertyFixedLayout", "PropertyFixedLayoutDescription")]
        [Category("Data")]
        [DisplayName("FixedLayout")]
        internal DesignFixedLayout FixedLayout
        {
            // Builds a new value on each read from the fixed page's data set name and grouping;
            // the setter writes both back inside a single update.
            get => new DesignFixedLayout(this, _designer.FixedPage.DataSetName, _designer.FixedPage.Grouping);
            set
            {
                using (new ComponentUpdate(Parent))
                {
                    _designer.FixedPage.DataSetName = value.DataSetName;
                    _designer.FixedPage.Grouping = value.Grouping;
                }
            }
        }

        [Category("Data")]
        [ShadowProperty("PropertyThrowIfPlaceHoldersEmptyName", "PropertyThrowIfPlaceHoldersEmptyDescription")]
        private bool ThrowIfPlaceHoldersEmpty
        {
            // Reads as false, and ignores writes, when there is no active page.
            get => _designer.ActivePage != null && _designer.ActivePage.ThrowIfPlaceHoldersEmpty;
            set
            {
                if (_designer.ActivePage != null)
                {
                    using (new ComponentUpdate(Parent))
                    {
                        _designer.ActivePage.ThrowIfPlaceHoldersEmpty = value;
                    }
                }
            }
        }

        [ShadowProperty("PropertyHidden", "PropertyHiddenDescription")]
        [Category("Appearance")]
        [TypeConverter(typeof(BooleanExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Hidden
        {
            // Precondition: ActivePage must be set, because it is read without a check here.
            get => _designer.ActivePage.Visibility.Hidden;
            set
            {
                var visibility = _designer.ActivePage.Visibility;

                using (new ComponentUpdate(Parent))
                {
                    visibility.Hidden = value;
                }
            }
        }

        /// <summary>
        /// Name reported by PageSize; it is empty until a page size is applied, and both size and
        /// orientation changes update it.
        /// </summary>
        private string _paperSizeName = string.Empty;

        internal SizeSourceDescriptor SizeSourceDescriptor
        {
            get => _pageSizeContext.SizeSourceDescriptor;
            set => _pageSizeContext.SizeSourceDescriptor = value;
        }

        internal DesignPaperSize[] GetAvailablePaperSizes()
            => _pageSizeContext.AvailablePaperSizes;

        internal DesignPaperSize GetCurrentPaper()
            => _pageSizeContext.CurrentPaper;

        internal void SetCurrentPaper(DesignPaperSize paper)
            => _pageSizeContext.SetCurrentPaper(paper);

        internal void SetCurrentPaperBySize(Length width, Length height, string? name = null)
            => _pageSizeContext.SetCurrentPaperBySize(width, height, name);

        /// <summary>
        /// Single source for the size source, the available papers and the current paper; the
        /// members above only forward to it.
        /// </summary>
        private readonly PageSizeContext _pageSizeContext = new PageSizeContext();

        [ShadowPropertyAttribute("PropertySizeSource", "PropertySizeSourceDescription")]
        [LocalizedCategory("Layout")]
        [TypeConverter(typeof(SizeSourceTypeConverter))]
        internal string SizeSource
        {
            // Shown as a display name; the setter parses the text back and does nothing when the
            // descriptor is unchanged.
            get => SizeSourceDescriptor.DisplayName;
            set
            {
                var newDescriptor = SizeSourceDescriptor.Parse(value);
                if (SizeSourceDescriptor.Equals(newDescriptor))
                    return;

                // Fire-and-forget: the setter returns before the size is applied, and the task's
                // result is not awaited here.
                _ = ApplySizeSourceAsync(newDescriptor);
            }
        }

        private async Task ApplySizeSourceAsync(SizeSourceDescriptor newDescriptor)
        {
            // Shows a wait cursor while the context loads the new size and restores the previous
            // cursor even if loading throws.
            var oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                var size = await _pageSizeContext.ChangeSizeSourceAsync(newDescriptor);

                if (size != null)
                {
                    // A resolved size goes through the PageSize setter, so it is validated and
                    // synchronized exactly like a manual edit.
                    PageSize = new PaperSize(size.Name, size.Width, size.Height);
                }

                // Refreshes the property grid so the new size source and size are shown; this also
                // runs when no size came back.
                TypeDescriptor.Refresh(this);
            }
            finally
            {
                Cursor.Current = oldCursor;
            }
        }

        [LocalizedCategory("Layout")]
        [ShadowProperty("PropertyPageSize", "PropertyPageSizeDescription")]
        [TypeConverter(typeof(PaperSizeTypeConverter))]
        internal PaperSize PageSize
        {
            get
            {
                // Width and height come from the designer's active page, while the name is the
                // last one applied, so a blank name means a custom or never-set size.
                var size = _designer.GetActivePageSize();
                return new PaperSize(_paperSizeName, size.Width, size.Height);
            }
            set => ApplyPageChange(ChangeSource.PageSize, value, null);
        }

        [LocalizedCategory("Layout")]
        [ShadowProperty("PropertyMargins", "PropertyMarginsDescription")]
        [TypeConverter(typeof(DesignMarginsConverter))]
        public DesignMargins Margins
        {
            get => _designer.GetActivePageMargins();
            set
            {
                using (new ComponentUpdate(Parent))
                {
                    // The margins are first restricted against the current margins, the component
                    // size and the page. All four are then written and the child designers
                    // repositioned, all inside one update.
                    var restrictedMargins = ReportDesigner.RestrictMargins(Margins, _designer.ComponentWidth, _designer.ComponentHeight, value, Page);
                    Page.LeftMargin = restrictedMargins.Left;
                    Page.RightMargin = restrictedMargins.Right;
                    Page.TopMargin = restrictedMargins.Top;
                    Page.BottomMargin = restrictedMargins.Bottom;
                    _designer.UpdateChildDesignersPlacement();
                }
            }
        }

        [LocalizedCategory("Layout")]
        [ShadowProperty("PropertyPaperOrientation", "PropertyPaperOrientationDescription")]
        [DefaultValue(PaperOrientation.Portrait)]
        [NotifyParentProperty(true)]
        public PaperOrientation PaperOrientation
        {
            // Reads the page model directly; writes are routed through ApplyPageChange.
            get => Page.PaperOrientation;
            set => ApplyPageChange(ChangeSource.PaperOrientation, null, value);
        }

        private enum ChangeSource { PageSize, PaperOrientation }

        /// <summary>
        /// Set while a page change is running, so a nested ApplyPageChange call returns immediately
        /// instead of applying a second change.
        /// </summary>
        private bool _isUpdating;

        private void ApplyPageChange(ChangeSource source, PaperSize? newPageSize, PaperOrientation? newOrientation)
        {
            if (_isUpdating)
            {
                return;
            }
            try
            {
                _isUpdating = true;
                using (new ComponentUpdate(Parent))
                {
                    switch (source)
                    {
                        case ChangeSource.PageSize:
                            // Each caller passes the argument that matches its source, so Value is
                            // present here. rotate: true lets a portrait size be turned to fit a
                            // landscape page.
                            ApplyPageSizeChange(newPageSize!.Value, rotate: true);
                            break;
                        case ChangeSource.PaperOrientation:
                            ApplyOrientationChange(newOrientation!.Value);
                            break;
                    }
                }
            }
            finally
            {
                _isUpdating = false;
            }
        }

        private void ApplyPageSizeChange(PaperSize value, bool rotate)
        {
            // Validation runs before the page's Width and Height are written, so a rejected size
            // leaves them untouched.
            ValidatePageSize(value, _designer, Page);
            _paperSizeName = value.Name;
            if (value.Width.IsZero)
            {
                throw new ArgumentException(CommonResources.Invalid_Grid_Value_Exception);
            }

            // On a landscape page a portrait size such as 8.5x11 is stored swapped, as width 11
            // and height 8.5. Orientation changes pass rotate false because they already supply
            // the final dimensions.
            if (PaperOrientation == PaperOrientation.Landscape && rotate && value.IsLandscape() == false)
            {
                Page.Width = value.Height;
                Page.Height = value.Width;
            }
            else
            {
                Page.Width = value.Width;
                Page.Height = value.Height;
            }
            var paperSizes = _pageSizeContext.AvailablePaperSizes;
            // Records the paper kind by name in the page's custom properties, then resynchronizes
            // the pages and the root designer size.
            PageKindWriter.SetPaperKindProperty(value.Name, Page.CustomProperties, paperSizes);
            _designer.SynchronizeFixedPageWithPages(true, true);
            _designer.UpdateRootDesignerSize();
        }

        private void ApplyOrientationChange(PaperOrientation newOrientation)
        {
            // Does nothing when the orientation is unchanged.
            if (Page.PaperOrientation == newOrientation)
                return;

            // Starts from the active page's size. For example, changing a 210x297 mm page to
            // Landscape gives newSize as the rotated 297x210, because the page is not already
            // landscape. If that size is unnamed and a listed paper measures 210x297, newSize
            // becomes that paper rotated and carries its name.
            var pageSize = PageSize;
            var rot = pageSize.Rotate();

            // compute the “target” dims based on orientation
            var target = newOrientation == PaperOrientation.Portrait ? rot : pageSize;

            // if orientation matches what we started, clone; otherwise rotate
            var newSize = pageSize.IsLandscape() == (newOrientation == PaperOrientation.Landscape)
                        ? pageSize
                        : rot;

            // if user set a custom page (no name), upgrade it if we find a match
            if (string.IsNullOrEmpty(target.Name) && TryGetMatchingPageSize(target, out var match))
            {
                // re-compute newSize so that Portrait vs Landscape still come out right
                newSize = newOrientation == PaperOrientation.Portrait
                            ? match
                            : match.Rotate();
            }

            // The size is validated before the orientation is stored, so a size the margins cannot
            // fit leaves the orientation unchanged.
            ValidatePageSize(newSize, _designer, Page);
            Page.PaperOrientation = newOrientation;
            // rotate is false because newSize already has the dimensions for the new orientation.
            ApplyPageSizeChange(newSize, false);
        }

        private bool TryGetMatchingPageSize(
            PaperSize target,
            out PaperSize result)
        {
            // Sizes are compared after rounding to whole millimeters, so 215.9 and 216.2 both
            // count as 216; the first listed paper that matches wins.
            double w = Math.Round(target.Width.ToMillimeters());
            double h = Math.Round(target.Height.ToMillimeters());

            foreach (var paper in PaperSizesProvider.GetPaperSizes())
            {
                if (Math.Round(paper.Width.ToMillimeters()) == w &&
                    Math.Round(paper.Height.ToMillimeters()) == h)
                {
                    // The result takes its name from the paper kind but keeps the listed paper's
                    // own width and height.
                    var name = PaperSizeNameResolver.ResolvePaperName(paper.PaperKind);
                    result = new PaperSize(name, paper.Width, paper.Height);
                    return true;
                }
            }

            result = default;
            return false;
        }

        /// <summary>
        /// Throws when RestrictSize would change the requested size under the current margins,
        /// rather than silently resizing the page.
        /// </summary>
        private static void ValidatePageSize(PaperSize value, FixedPageDesigner designer, Page page)
        {
            var size = new DesignSize(value.Width, value.Height);
            var actualSize = ReportDesigner.RestrictSize(designer.GetActivePageMargins(), size, page);
            if (actualSize != size)
                throw new ArgumentException(CommonResources.CannotSwitchPaperSize);
        }

        private void RegisterPageItems(Page owner)
        {
            if (owner == null)
            {
                return;
            }
            // The factory is taken from the fixed page item's site; if that service is missing, no
            // item designers are requested.
            var factory = ((System.ComponentModel.Component)_designer.ReportItem).Site.GetService(typeof(IReportDesignerFactory)) as IReportDesignerFactory;
            if (factory == null)
            {
                return;
            }
            foreach (ReportItem item in owner.ReportItems)
            {
                factory.GetDesigner(item);
            }
        }
    }
}
