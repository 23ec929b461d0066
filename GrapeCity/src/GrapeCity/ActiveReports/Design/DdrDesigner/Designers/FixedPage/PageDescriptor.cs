/*
 * Exposes a fixed page's size, margins, orientation, data layout, visibility and background and
 * border styles as designer properties, routing each edit through the owning FixedPageDesigner.
 * Initialize must run first: it stores the designer and page and builds the style designer over
 * page.Style. The setters shown wrap their changes in a ComponentUpdate on the parent report item.
 * PageSize and PaperOrientation share the _setPageSizeFromOrientation flag, so an orientation
 * change can push an already rotated size through the PageSize setter without it being rotated
 * again.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
    using GrapeCity.ActiveReports.Design.Resources;
    using GrapeCity.ActiveReports.Document;
    using GrapeCity.ActiveReports.Export.Html;
    using GrapeCity.ActiveReports.Export.Pdf;
    using GrapeCity.ActiveReports.Export.Pdf.Section;
    using GrapeCity.ActiveReports.Export.Word;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.Expressions;

    internal sealed class PageDescriptor : ReportItemCustomTypeDescriptor, IReportItemChild, IComponent, IDisposable, IMarginsDesigner
    {
        /// <summary>
        /// The name of the chosen paper size. The PageSize setter writes only the width and height
        /// to the page, so the getter rebuilds the PaperSize from this name and the active page's
        /// size.
        /// </summary>
        private string _paperSizeName = string.Empty;
        /// <summary>
        /// Only the background and border styles are offered for the page, and they are returned
        /// through StyleProperties.
        /// </summary>
        private static readonly Styles[] StylesArray = new Styles[]
        {
            Styles.BackgroundColor,
            Styles.BackgroundImage,
            Styles.BorderColor,
            Styles.BorderStyle,
            Styles.BorderWidth,
        };

        private FixedPageDesigner _designer;
        private StyleDesigner _styleDesigner;
        /// <summary>
        /// Set by the PaperOrientation setter just before it assigns a rotated size, and cleared by
        /// the PageSize setter, so exactly that one assignment skips the landscape auto-rotation.
        /// </summary>
        private bool _setPageSizeFromOrientation;

        internal void Initialize(FixedPageDesigner designer, Page page)
        {
            this._designer = designer;
            this.Page = page;
            this._styleDesigner = new StyleDesigner(page.Style, StyleProperties, false);
            this.RegisterStyles(page);
            this.RegisterPageItems(page);
        }

        public ReportItem Parent
            => this._designer.Component;

        internal DesignerVerbCollection Verbs
            => this._designer.Verbs;

        internal Page Page { get; private set; }

        protected override Styles[] StyleProperties
            => StylesArray;

        [ShadowProperty("PropertyFixedLayout", "PropertyFixedLayoutDescription")]
        [Category("Data")]
        [DisplayName("FixedLayout")]
        internal DesignFixedLayout FixedLayout
        {
            // A new value is built on each read from the fixed page's data set name and grouping.
            // The setter copies both back within a single update.
            get => new DesignFixedLayout(this, this._designer.FixedPage.DataSetName, this._designer.FixedPage.Grouping);
            set
            {
                using (new ComponentUpdate(this.Parent))
                {
                    this._designer.FixedPage.DataSetName = value.DataSetName;
                    this._designer.FixedPage.Grouping = value.Grouping;
                }
            }
        }

        public override StyleDesigner StyleDesigner => this._styleDesigner;

        [Category("Data")]
        [ShadowProperty("PropertyThrowIfPlaceHoldersEmptyName", "PropertyThrowIfPlaceHoldersEmptyDescription")]
        private bool ThrowIfPlaceHoldersEmpty
        {
            // With no active page this reads as false, and the setter does nothing.
            get { return this._designer.ActivePage != null && this._designer.ActivePage.ThrowIfPlaceHoldersEmpty; }
            set
            {
                if (this._designer.ActivePage != null)
                {
                    using (new ComponentUpdate(this.Parent))
                    {
                        this._designer.ActivePage.ThrowIfPlaceHoldersEmpty = value;
                    }
                }
            }
        }

        [Category("Appearance")]
        [ShadowProperty("PropertyHidden", "PropertyHiddenDescription")]
        [TypeConverter(typeof(BooleanExpressionInfoConverter)), Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        private ExpressionInfo Hidden
        {
            get
            {
                // Works on the active page's Visibility, not on Page.
                return _designer.ActivePage.Visibility.Hidden;
            }
            set
            {
                var prop = _designer.ActivePage.Visibility;
                using (new ComponentUpdate(this.Parent))
                {
                    prop.Hidden = value;
                }
            }
        }

        [LocalizedCategory("Layout")]
        [ShadowProperty("PropertyPageSize", "PropertyPageSizeDescription")]
        [TypeConverter(typeof(PaperSizeTypeConverter))]
        internal PaperSize PageSize
        {
            get
            {
                // Width and height come from the active page and the name from _paperSizeName, so
                // the name chosen in the setter is kept on later reads.
                var size = this._designer.GetActivePageSize();
                return new PaperSize(this._paperSizeName, size.Width, size.Height);
            }
            set
            {
                using (new ComponentUpdate(this.Parent))
                {
                    this._paperSizeName = value.Name;
                    // In landscape, a portrait-shaped size picked directly, such as 8.5in x 11in,
                    // is turned into 11in x 8.5in. This is skipped when the orientation setter
                    // made the assignment, because that size is already rotated.
                    if (!this._setPageSizeFromOrientation && this.PaperOrientation == PaperOrientation.Landscape &&
                        value.Height > value.Width)
                    {
                        value = value.Rotate();
                    }

                    // Reset here so that only the single assignment coming from an orientation
                    // change bypasses the rotation.
                    this._setPageSizeFromOrientation = false;

                    var newSize = new DesignSize(value.Width, value.Height);
                    var restrictedSize = ReportDesigner.RestrictSize(this._designer.GetActivePageMargins(), newSize, this.Page);
                    // If fitting the size to the current margins would change it, the switch is
                    // refused with an exception rather than an adjusted size being applied.
                    if (restrictedSize != newSize)
                    {
                        throw new ArgumentException(CommonResources.CannotSwitchPaperSize);
                    }

                    this.Page.Width = value.Width.IsZero
                        ? throw new ArgumentException(CommonResources.Invalid_Grid_Value_Exception)
                        : value.Width;

                    this.Page.Height = value.Height.IsZero
                        ? throw new ArgumentException(CommonResources.Invalid_Grid_Value_Exception)
                        : value.Height;

                    this._designer.SynchronizeFixedPageWithPages(true, true);
                    this._designer.UpdateRootDesignerSize();
                }
            }
        }

        [LocalizedCategory("Layout")]
        [ShadowProperty("PropertyMargins", "PropertyMarginsDescription")]
        [TypeConverter(typeof(DesignMarginsConverter))]
        public DesignMargins Margins
        {
            get => this._designer.GetActivePageMargins();
            set
            {
                using (new ComponentUpdate(this.Parent))
                {
                    // The page takes whatever RestrictMargins returns for the requested value,
                    // given the current margins and the component's width and height. Requested
                    // margins may therefore be adjusted, whereas PageSize refuses a size that does
                    // not fit.
                    var targetSize = ReportDesigner.RestrictMargins(this.Margins, this._designer.ComponentWidth, this._designer.ComponentHeight, value, this.Page);

                    this.Page.LeftMargin = targetSize.Left;
                    this.Page.RightMargin = targetSize.Right;
                    this.Page.TopMargin = targetSize.Top;
                    this.Page.BottomMargin = targetSize.Bottom;

                    // Child designers are placed again once the margins have moved.
                    this._designer.UpdateChildDesignersPlacement();
                }
            }
        }

        [LocalizedCategory("Layout")]
        [DefaultValue(PaperOrientation.Portrait), NotifyParentProperty(true)]
        [ShadowProperty("PropertyPaperOrientation", "PropertyPaperOrientationDescription")]
        public PaperOrientation PaperOrientation
        {
            get => Page.PaperOrientation;
            set
            {
                // Without this early return, assigning the current orientation again would still
                // swap the width and height.
                if (this.PaperOrientation == value)
                {
                    return;
                }

                using (new ComponentUpdate(this.Parent))
                {
                    // The orientation is set before the size, and the flag before both, so the
                    // PageSize setter applies the rotated size as given. For example, an 11x8.5
                    // page switched to landscape becomes 8.5x11; without the flag, the landscape
                    // rule would rotate it straight back to 11x8.5.
                    this._setPageSizeFromOrientation = true;
                    this.Page.PaperOrientation = value;
                    this.PageSize = this.PageSize.Rotate();
                }
            }
        }

        /// <summary>
        /// Gets the report designer factory from the site of the designer's report item and asks it
        /// for a designer for each item on the page. It returns quietly when the page is null or
        /// the service is not available.
        /// </summary>
        private void RegisterPageItems(Page page)
        {
            if (page == null)
            {
                return;
            }

            if (!(this._designer.ReportItem.Site.GetService(typeof(IReportDesignerFactory)) is IReportDesignerFactory designerFactory))
            {
                return;
            }

            foreach (var item in page.ReportItems)
            {
                var designer = designerFactory.GetDesigner(item) as ReportItemDesigner;
            }
        }
    }
}
