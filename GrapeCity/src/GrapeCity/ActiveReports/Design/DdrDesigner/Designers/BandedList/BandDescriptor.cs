/*
 * Presents one band of a banded list to the designer's property grid as a custom type descriptor.
 * Its band settings appear as shadow properties, and their setters write to the band inside a
 * ComponentUpdate scope opened on the owning report item. Initialize must run before anything
 * else: it stores the designer and band, builds the StyleDesigner and adds extra shadow properties
 * chosen by the band's kind. GetPropertyOwner then sends those extra properties to the band and
 * all others to this descriptor. A height change also resynchronizes the banded list with its
 * bands.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
	using ReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;
	internal sealed class BandDescriptor : ReportItemCustomTypeDescriptor, IReportItemChild
    {
        /// <summary>
        /// Shared empty array, so both StyleProperties and the StyleDesigner built in Initialize
        /// offer no style property names for a band.
        /// </summary>
        private static readonly Styles[] StylesArray = new Styles[] { };
        private BandedListDesigner _designer;
        private Band _band;
        private StyleDesigner _styleDesigner;

        /// <summary>
        /// Every other member reads _designer or _band, so this must be called before the
        /// descriptor is used.
        /// </summary>
        internal void Initialize(BandedListDesigner designer, Band band)
        {
            _designer = designer;
            _band = band;
            // Built over the band's own Style with the empty StyleProperties list, so it needs
            // _band assigned on the previous line.
            _styleDesigner = new StyleDesigner(_band.Style, StyleProperties, false);
            RegisterStyles(designer == null ? null : designer.Component);
            // Runs after _band is set, because AddShadowProxies picks which proxies to add from
            // the band's runtime type.
            AddShadowProxies(designer.Component);
        }

        /// <summary>
        /// Gets the BandedListDesigner for the Band
        /// </summary>
        internal BandedListDesigner BandedListDesigner
        {
            get { return _designer; }
        }

        /// <summary>
        /// Gets the parent report item.
        /// </summary>
        public ReportItem Parent
        {
            get { return _designer.Component; }
        }

        /// <summary>
        /// Gets the associated band.
        /// </summary>
        internal Band Band
        {
            get { return _band; }
        }

        /// <summary>
        /// Gets the names of the available style properties
        /// </summary>
        protected override Styles[] StyleProperties
        {
            get { return StylesArray; }
        }

        /// <summary>
        /// Gets the StyleDesigner instance associated with this report item
        /// </summary>
        public override StyleDesigner StyleDesigner
        {
            get { return _styleDesigner; }
        }

        /// <summary>
        /// Private, but reachable through its ShadowProperty attribute. The setter changes
        /// KeepTogether only inside a ComponentUpdate scope on the parent report item, which is
        /// disposed as soon as the value is written.
        /// </summary>
        [ShadowProperty("PropertyBandKeepTogether", "PropertyBandKeepTogetherDescription"), Category("Layout")]
        private bool KeepTogether
        {
            get { return _band.KeepTogether; }
            set
            {
                using (new global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(_designer.Component))
                {
                    _band.KeepTogether = value;
                }
            }
        }

        [ShadowProperty("PropertyAction", "PropertyActionDescription"), LocalizedCategory("Misc")]
        [Editor(typeof(GrapeCity.ActiveReports.Design.Win.Internal.ReportItemChildEditor<BandDescriptor>), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ActionRootConverter))]
        public PageReportModel.Action Action
        {
            // Has no setter, so edits go through the ReportItemChildEditor on the returned Action
            // object rather than by assigning a new one.
            get { return _band.Action; }
        }

        [ShadowProperty("PropertyVisibility", "PropertyVisibilityDescription"), LocalizedCategory("Layout")]
        private DesignVisibility Visibility
        {
            get
            {
                // A new DesignVisibility is built on every read. The setter splits an assigned
                // value back into Hidden and ToggleItem within one update scope, so both fields
                // change together.
                return new DesignVisibility(this._band.Hidden, this._band.ToggleItem);
            }
            set
            {
                using (new global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(_designer.Component))
                {
                    _band.Hidden = value.Hidden;
                    _band.ToggleItem = value.ToggleItem;
                }
            }
        }


        /// <summary>
        /// Same pattern as KeepTogether: the value is read straight from the band, and writes are
        /// wrapped in an update scope on the parent item.
        /// </summary>
        [ShadowProperty("PropertyBandCanGrow", "PropertyBandCanGrowDescription"), Category("Layout")]
        private bool CanGrow
        {
            get { return _band.CanGrow; }
            set
            {
                using (new global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(_designer.Component))
                {
                    _band.CanGrow = value;
                }
            }
        }

        /// <summary>
        /// Mirrors CanGrow for the band's CanShrink flag.
        /// </summary>
        [ShadowProperty("PropertyBandCanShrink", "PropertyBandCanShrinkDescription"), Category("Layout")]
        private bool CanShrink
        {
            get { return _band.CanShrink; }
            set
            {
                using (new global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(_designer.Component))
                {
                    _band.CanShrink = value;
                }
            }
        }


        [ShadowProperty("PropertyBandHeight", "PropertyBandHeightDescription"), Category("Layout")]
        public PageReportModel.Length Height
        {
            get { return _band.Height; }
            set
            {
                // The new height is silently dropped when the control glyph's behavior refuses to
                // move the glyph.
                if (!_designer.ControlGlyph.Behavior.CanMoveGlyph(_designer.ControlGlyph))
                    return;
                // An unchanged value returns early, which skips both the update scope and the
                // costly resynchronization below.
                if (_band.Height == value)
                    return;
                using (new global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(_designer.Component))
                {
                    _band.SetHeight(value);
                    // Runs inside the same update scope as SetHeight, so the banded list is
                    // resynchronized with the new band height before the scope closes.
                    _designer.SynchronizeBandedListWithBands(true, true);
                }
            }
        }

        /// <summary>
        /// The proxies depend on the band's kind. A detail band gets two: BreakLocation and
        /// NewPage. A footer band in a report that is not a dashboard gets four: RepeatOnNewPage,
        /// PageBreakAtStart, PageBreakAtEnd and PrintAtBottom. Each key must also appear in
        /// GetPropertyOwner.
        /// </summary>
        private void AddShadowProxies(IComponent component)
        {
            if (_band is DetailBand)
            {
                // The descriptor is created against DetailBand, so it can only read and write once
                // GetPropertyOwner hands it the band instead of this descriptor.
                ShadowProperties["BreakLocation"] = new ShadowProperty(
                  TypeDescriptor.CreateProperty(typeof(DetailBand), "BreakLocation", typeof(PageReportModel.BreakLocation)
                      , new Attribute[] { Categories.Layout, new DescriptionAttribute(Resources.CommonResources.PropertyPageBreakLocationDescription) })
                  , Resources.CommonResources.PropertyPageBreakLocation, false);
                ShadowProperties["NewPage"] = new ShadowProperty(
                TypeDescriptor.CreateProperty(typeof(DetailBand), "NewPage", typeof(PageReportModel.StartNewPage)
                    , new Attribute[] { Categories.Layout, new DescriptionAttribute(Resources.Ddr.Resources.PropertyNewPageDescription)})
                , Resources.Ddr.Resources.PropertyNewPage, false);
            }
            if (_band is HeaderFooterBand)
            {
                ShadowProperties["RepeatOnNewPage"] = new ShadowProperty(
                  TypeDescriptor.CreateProperty(typeof(HeaderFooterBand), "RepeatOnNewPage", typeof(bool)
                      , Categories.Layout, new DescriptionAttribute(Resources.CommonResources.PropertyBandRepeatOnNewPageDescription)
                      , new DefaultValueAttribute(DesignerDefaults.RepeatOnNewPage))
                  , Resources.CommonResources.PropertyBandRepeatOnNewPage, false);
                // Dashboard reports leave out the two page-break properties.
                if(!GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsDashboardReport(component))
                {
                    ShadowProperties["PageBreakAtStart"] = new ShadowProperty(
                    TypeDescriptor.CreateProperty(typeof(HeaderFooterBand), "PageBreakAtStart", typeof(bool)
                        , Categories.Layout, new DescriptionAttribute(Resources.Ddr.Resources.PropertyBandPageBreakAtStartDescription)
                        , new DefaultValueAttribute(DesignerDefaults.PageBreakAtStart))
                    , Resources.CommonResources.PropertyBandPageBreakAtStart, false);
                    ShadowProperties["PageBreakAtEnd"] = new ShadowProperty(
                    TypeDescriptor.CreateProperty(typeof(HeaderFooterBand), "PageBreakAtEnd", typeof(bool)
                        , Categories.Layout, new DescriptionAttribute(Resources.Ddr.Resources.PropertyBandPageBreakAtEndDescription)
                        , new DefaultValueAttribute(DesignerDefaults.PageBreakAtEnd))
                    , Resources.CommonResources.PropertyBandPageBreakAtEnd, false);
                }
                
            }
            // Of the header and footer bands, only those whose BandType is FooterBand get
            // PrintAtBottom.
            if(_band != null && _band is HeaderFooterBand && ((HeaderFooterBand)_band).BandType == BandType.FooterBand)
            {
                ShadowProperties["PrintAtBottom"] = new ShadowProperty(
                TypeDescriptor.CreateProperty(typeof(HeaderFooterBand), "PrintAtBottom", typeof(bool)
                    , Categories.Layout, new DescriptionAttribute(Resources.CommonResources.PropertyBandPrintAtBottomDescription)
                    , new DefaultValueAttribute(DesignerDefaults.PrintAtBottom))
                , Resources.CommonResources.PropertyBandPrintAtBottom, false);
            }
        }

        /// <summary>
        /// This method allows to modify the height of the band
        /// </summary>
        /// <param name="value">Define new height of the band</param>
        internal void SetHeight(PageReportModel.Length value)
        {
            // Sets the height directly. It skips the glyph check, the equality check, the update
            // scope and the list resynchronization that the Height setter performs.
            _band.SetHeight(value);
        }


        /// <summary>
        /// Gets the object that owns the given property
        /// </summary>
        /// <param name="descriptor">The property to look up</param>
        /// <returns>The band for the band-specific properties, this descriptor otherwise</returns>
        public override object GetPropertyOwner(PropertyDescriptor descriptor)
        {
            // The six names match the shadow proxies built against DetailBand or HeaderFooterBand,
            // so those resolve to _band. Every other descriptor, and a null one, resolves to this.
            // For example, "NewPage" returns the band and "Height" returns this descriptor.
            return descriptor == null || (descriptor.Name != "RepeatOnNewPage" &&
                descriptor.Name != "PrintAtBottom" &&
                descriptor.Name != "PageBreakAtStart" &&
                descriptor.Name != "PageBreakAtEnd" &&
                descriptor.Name != "BreakLocation" &&
                descriptor.Name != "NewPage")
                ? (object)this
                : _band;
        }
    }
}
