/*
 * PageDescriptor exposes a fixed page's layout, placeholder, visibility, paper size, margin and
 * orientation settings as grid properties, forwarding reads and writes to the FixedPageDesigner
 * and its Page. Initialize must run before any property is used, because every member reaches the
 * designer or Page that it stores. Each setter wraps its change in a ComponentUpdate on the parent
 * report item. PageSize, PaperOrientation and Margins first check or restrict the new values
 * through ReportDesigner, then write the Page and ask the designer to resync or re-place its
 * children.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
using GrapeCity.Enterprise.Data.Expressions;
using rpt = GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage
{
    internal sealed class PageDescriptor : ReportItemCustomTypeDescriptor, IReportItemChild, IComponent, IMarginsDesigner
    {
        private FixedPageDesigner _designer;
        private string _paperSizeName = string.Empty;
        private StyleDesigner _styleDesigner;

        internal void Initialize(FixedPageDesigner designer, Page page)
        {
            _designer = designer;
            Page = page;

            // A paper kind is written only when the page has none, so an existing choice is kept.
            // If the width and height match no known size, the lookup gives null and nothing is
            // added.
            if (!PageKindWriter.IsPaperKindPropertyExists(page.CustomProperties))
            {
                var paperSize = PaperSizeService.GetPaperSize(page.Width, page.Height);
                if (paperSize != null)
                {
                    PageKindWriter.AddCustomProperty(page.CustomProperties, paperSize.PaperKind);
                }
            }

            // The style designer is bound to the page's own Style and limited to the five entries
            // of StylesArray.
            _styleDesigner = new StyleDesigner(page.Style, StyleProperties, false);

            RegisterStyles(page);

            RegisterPageItems(page);
        }


      /// <summary>
      /// The designer's component is the target of every ComponentUpdate scope in this class.
      /// </summary>
      public ReportItem Parent => _designer.Component;

      internal DesignerVerbCollection Verbs => _designer.Verbs;

      internal Page Page { get; private set; }

      /// <summary>
      /// Only background and border styles are offered for the page.
      /// </summary>
      private static readonly Styles[] StylesArray =
      {
          Styles.BackgroundColor, Styles.BackgroundImage, Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth
      };

      protected override Styles[] StyleProperties => StylesArray;

      public override StyleDesigner StyleDesigner => _styleDesigner;

        /// <summary>
        /// The getter builds a new DesignFixedLayout on each read from the FixedPage's DataSetName
        /// and Grouping. The setter copies both values back inside one update scope.
        /// </summary>
        [ShadowProperty("PropertyFixedLayout", "PropertyFixedLayoutDescription")]
        [Category("Data")]
        [DisplayName("FixedLayout")]
        internal DesignFixedLayout FixedLayout
        {
          get
          {
            return new DesignFixedLayout(this, _designer.FixedPage.DataSetName, _designer.FixedPage.Grouping);
          }
          set
          {
            using (new ComponentUpdate(Parent))
            {
              _designer.FixedPage.DataSetName = value.DataSetName;
              _designer.FixedPage.Grouping = value.Grouping;
            }
          }
        }

        /// <summary>
        /// With no active page this reads as false and ignores writes.
        /// </summary>
        [Category("Data")]
        [ShadowProperty("PropertyThrowIfPlaceHoldersEmptyName", "PropertyThrowIfPlaceHoldersEmptyDescription")]
        private bool ThrowIfPlaceHoldersEmpty
        {
            get
            {
                return _designer.ActivePage != null && _designer.ActivePage.ThrowIfPlaceHoldersEmpty;
            }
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

        /// <summary>
        /// Hidden is a Boolean expression on the active page's Visibility, not on Page.
        /// </summary>
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(BooleanExpressionInfoConverter))]
        [ShadowProperty("PropertyHidden", "PropertyHiddenDescription")]
        [Category("Appearance")]
        private ExpressionInfo Hidden
        {
            get
            {
                return _designer.ActivePage.Visibility.Hidden;
            }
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
        /// The width and height come from the active page. The name is whatever the last set
        /// stored, which is empty until then.
        /// </summary>
        [ShadowProperty("PropertyPageSize", "PropertyPageSizeDescription")]
        [LocalizedCategory("Layout")]
        [TypeConverter(typeof(PaperSizeTypeConverter))]
        internal PaperSize PageSize
        {
            get
            {
                var size = _designer.GetActivePageSize();
                return new PaperSize(_paperSizeName, size.Width, size.Height);
            }
            set
            {
                using (new ComponentUpdate(Parent))
                {
                    // For a custom size, the orientation follows the entered dimensions, so 11 by
                    // 8.5 switches the page to Landscape. A standard size is instead rotated to
                    // match the current orientation, so picking an 8.5 by 11 size while in
                    // Landscape stores 11 by 8.5.
                    if (DesignerUtilities.IsCustomPaperSize(value.Name))
                    {
                        var orientation = GetOrientationFromSize(value);
                        if (Page.PaperOrientation != orientation)
                        {
                            Page.PaperOrientation = orientation;
                        }
                    }
                    else if (GetOrientationFromSize(value) != PaperOrientation)
                        value = value.Rotate();
                    // Validation runs before the name, width and height are written, so a rejected
                    // size leaves those values unchanged.
                    ValidatePageSize(value, _designer, Page);
                    _paperSizeName = value.Name;
                    // A zero width or height is rejected with an ArgumentException.
                    Page.Width = !value.Width.IsZero ? value.Width : throw new ArgumentException(Resources.CommonResources.Invalid_Grid_Value_Exception);
                    Page.Height = !value.Height.IsZero ? value.Height : throw new ArgumentException(Resources.CommonResources.Invalid_Grid_Value_Exception);
                    // The paper kind custom property is updated by matching the name against the
                    // known paper sizes.
                    PageKindWriter.SetPaperKindProperty(value.Name, Page.CustomProperties, PaperSizeService.PaperSizes.ToArray());
                    // The fixed page is resynchronised with its pages first, and then the root
                    // designer is resized to the new page.
                    _designer.SynchronizeFixedPageWithPages(true, true);
                    _designer.UpdateRootDesignerSize();
                }
            }
        }

        /// <summary>
        /// Only a strictly wider size is Landscape, so a square 10 by 10 page counts as Portrait.
        /// </summary>
        private static PaperOrientation GetOrientationFromSize(PaperSize size)
        {
            if (size.Width > size.Height)
            {
                return PaperOrientation.Landscape;
            }
            else if (size.Height > size.Width)
            {
                return PaperOrientation.Portrait;
            }
            return PaperOrientation.Portrait;
        }

        /// <summary>
        /// RestrictSize fits the size to the active page's margins. If the result differs from the
        /// requested size, the switch is refused with CannotSwitchPaperSize instead of being
        /// adjusted silently.
        /// </summary>
        private static void ValidatePageSize(PaperSize newSize, FixedPageDesigner designer, Page page)
        {
            var size = new DesignSize(newSize.Width, newSize.Height);
            if (ReportDesigner.RestrictSize(designer.GetActivePageMargins(), size, page) != size)
                throw new ArgumentException(Resources.CommonResources.CannotSwitchPaperSize);
        }

        /// <summary>
        /// The getter reads the active page's margins. The setter passes the current margins, the
        /// component's size and the requested value to RestrictMargins, writes all four results,
        /// and then repositions the child designers.
        /// </summary>
        [ShadowProperty("PropertyMargins", "PropertyMarginsDescription")]
        [LocalizedCategory("Layout")]
        [TypeConverter(typeof(DesignMarginsConverter))]
        public DesignMargins Margins
        {
            get { return _designer.GetActivePageMargins(); }
            set
            {
                using (new ComponentUpdate(Parent))
                {
                    var newMargins = ReportDesigner.RestrictMargins(Margins, _designer.ComponentWidth,
                        _designer.ComponentHeight, value, Page);

                    Page.LeftMargin = newMargins.Left;
                    Page.RightMargin = newMargins.Right;
                    Page.TopMargin = newMargins.Top;
                    Page.BottomMargin = newMargins.Bottom;
                    _designer.UpdateChildDesignersPlacement();
                }
            }
        }

        [ShadowProperty("PropertyPaperOrientation", "PropertyPaperOrientationDescription")]
        [LocalizedCategory("Layout")]
        [DefaultValue(PaperOrientation.Portrait)]
        [NotifyParentProperty(true)]
        public PaperOrientation PaperOrientation
        {
            get { return Page.PaperOrientation; }
            set
            {
                // Setting the same orientation returns early, so the page is not rotated twice.
                if (PaperOrientation == value)
                {
                    return;
                }

                using (new ComponentUpdate(Parent))
                {
                    // The rotated size is validated before the orientation changes. It is then
                    // applied through PageSize, whose own checks now agree with the new
                    // orientation, so it is not rotated back.
                    var newSize = PageSize.Rotate();
                    ValidatePageSize(newSize, _designer, Page);
                    Page.PaperOrientation = value;
                    PageSize = newSize;
                }
            }
        }

        /// <summary>
        /// This asks the site's IReportDesignerFactory for a designer for each report item on the
        /// page. The result is not stored, and with no factory registered the loop does nothing.
        /// </summary>
        private void RegisterPageItems(Page page)
        {
            if (page == null)
            {
                return;
            }

            IReportDesignerFactory factory =
                _designer.ReportItem.Site.GetService(typeof(IReportDesignerFactory))
                    as IReportDesignerFactory;

            foreach (var item in page.ReportItems)
            {
                var designer = factory?.GetDesigner(item) as ReportItemDesigner;
            }
        }
    }
}
