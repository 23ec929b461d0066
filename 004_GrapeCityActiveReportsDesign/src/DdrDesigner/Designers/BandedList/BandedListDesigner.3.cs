/*
 * Keeps a banded-list designer, its band descriptors and the design surface in agreement. Child
 * moves and resizes can grow the owning band or the list, and the growth is passed up to the
 * parent designer. Component-change events are routed by which object changed: the list, a style
 * designer, a band style or a child. Layout and data settings are exposed as shadow properties
 * that forward to BandedListComponent and do nothing while it is null. Selection changes decide
 * which adorners and glyphs are shown, and Dispose detaches events before destroying bands and
 * adorners.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
    [Guid("4CFF6871-FF22-4a0e-BE20-9C882AFAD2BA"),
        DesignerName("BandedList"),
        System.Drawing.ToolboxBitmap(typeof(GrapeCity.ActiveReports.Design.Resources.Toolbox.ToolboxResources), "bandedList.bmp"),
        ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed partial class BandedListDesigner : CompositeReportItemDesignerBase, IValidateable, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider, IDataSetItemDropHost, ILocalizationResources
    {
        public bool LockResources { get; set; }
        /// <inheritdoc />
        public override void NotifyChildBoundsUpdate(ReportItem child, DesignPoint location, DesignSize bounds)
        {
            // localize child part
            foreach (ContainerGlyph iglyph in ContainerGlyphs)
            {
                // Only band glyphs can own children; any other container glyph is skipped.
                if (!(iglyph is BandedListDesigner.BandGlyph glyph))
                    continue;
                // The first band whose ReportItems holds the child is handled, and the break at
                // the end of the loop stops the search.
                if (!glyph.Band.ReportItems.Contains(child))
                    continue;
                // Subtracting the glyph's offset turns the list-relative location into a
                // band-relative one, rounded in the location's own unit. For example, a child at
                // Top 2in in a band whose glyph sits 1.5in down the list gets a band-local Top of
                // 0.5in.
                var offset = GetGlyphOffset(iglyph);
                location = new DesignPoint(location.Left - ConversionService.XToRoundedDesignLength(offset.X, location.Left.OriginalUnit),
                    location.Top - ConversionService.YToRoundedDesignLength(offset.Y, location.Top.OriginalUnit));
                // after height change we need to send Notification, another way it  will relocate component inside band wrongly
                var notify = false;
                // Negative sizes are clamped to zero in twips, so a child with height -100 twips
                // adds nothing and its bottom edge equals its Top.
                var yOffset = Math.Max(0f, bounds.Height.ToTwips());
                var descriptorHeight = Length.FromTwips(yOffset, bounds.Height.OriginalUnit);
                // newHeight is the child's bottom edge and newWidth its right edge, both in band
                // coordinates.
                var newHeight = location.Top + descriptorHeight;
                var xOffset = Math.Max(0f, bounds.Width.ToTwips());
                var descriptorWidth = Length.FromTwips(xOffset, bounds.Width.OriginalUnit);
                var newWidth = location.Left + descriptorWidth;
                // Each edge is snapped to the grid on its own axis; the other axis is passed as an
                // empty Length and its result discarded.
                newHeight = ConversionService.ToGridSize(new DesignSize(new Length(), newHeight)).Height;
                newWidth = ConversionService.ToGridSize(new DesignSize(newWidth, new Length())).Width;
                //last component can increase band
                if (ComponentWidth < newWidth)
                {
                    // The list only widens here and never narrows when a child shrinks.
                    ComponentSize = new DesignSize(newWidth, ComponentHeight);
                    notify = true;
                }
                if (glyph.Band.Height < newHeight)
                {
                    // The descriptor and the band model both get the new height so they agree
                    // before SynchronizeBandedListWithBands rebuilds the list size from the bands.
                    GetBandDescriptor(((BandGlyph)iglyph).Band).SetHeight(newHeight);
                    glyph.Band.SetHeight(newHeight);
                    SynchronizeBandedListWithBands(false, true);
                    notify = true;
                }
                // Only when something grew is the parent told, using this designer's own display
                // bounds converted to design units, so the growth carries on up the container
                // chain. Nothing is sent if the parent's designer is not a composite designer.
                if (notify && Component.Site.GetService(typeof(IDesignerHost)) is IDesignerHost host && host.GetDesigner((IComponent)((ReportComponent)Component).Parent) is IReportItemCompositeDesigner parent)
                    parent.NotifyChildBoundsUpdate(ReportItem, ConversionService.DisplayPointToDesignPointWithGridSpacing(Bounds.Location, location.Left.OriginalUnit), ConversionService.DisplaySizeToDesignSizeWithGridSpacing(Bounds.Size, bounds.Width.OriginalUnit));
                // Only one band is ever adjusted per notification.
                break;
            }
        }

        /// <summary>
        /// The branches are tested in order and only the first match runs; InvalidateFixedSizeArea
        /// at the end runs for every change.
        /// </summary>
        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            base.OnComponentChanged(sender, e);

            // While _ignoreSizeChanged is set, changes to the list component skip the refresh in
            // this branch.
            if (e.Component == _bandedListComponent && !_ignoreSizeChanged)
            {
                Refresh();
                BehaviorService.Invalidate();
            }
            else if (e.Component == Component || IsComponentStyleDesigner(e.Component))
            {
                // A rename renames the bands as well; bands are then resynchronized or, if they
                // already exist, rebuilt.
                if (e.Member != null && e.Member.Name.Equals("ComponentName"))
                {
                    _bandedListComponent.RenameBands();

                    if (DesignerHelper.GetSynchSize(e.Member) || DesignerHelper.GetSynchLocation(e.Member))
                        SynchronizeBandsWithBandedListDesigner(false);
                    else if (_bands != null)
                        CreateBands();
                }
                Refresh();
                BehaviorService.Invalidate();
            }
            else if (IsBandStyleDesigner(e.Component))
            {
                // A band style change is pushed back into the custom report item.
                BandedListComponent.UpdateCustomReportItemAndNotify();
            }
            else if (DesignerHelper.GetSynchSize(e.Member) || DesignerHelper.GetSynchLocation(e.Member) || (e.Member != null && e.Member.Name.Equals("EndPoint")))
            {
                // React to a change in a component designer and update the designer area to contain all components
                if (Component.Site.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost)
                {
                    // Changes to components held by other containers are ignored; only a contained
                    // child triggers ValidateBounds.
                    if (designerHost.GetDesigner(e.Component as IComponent) is ReportItemDesigner componentDesigner &&
                        Contains(componentDesigner))
                    {
                        ValidateBounds();
                    }
                }
            }
            else
            {
                // Renaming a child of this list refreshes the custom report item so it records the
                // new name.
                if (e.Member != null && e.Member.Name.Equals("ComponentName"))
                {
                    if (Component.Site.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost)
                    {
                        if (designerHost.GetDesigner(e.Component as IComponent) is ReportItemDesigner componentDesigner &&
                            Contains(componentDesigner))
                        {
                            if (_bandedListComponent != null)
                                _bandedListComponent.UpdateCustomReportItemAndNotify();
                        }
                    }
                }
            }

            // Runs whichever branch above was taken, with no extra argument beyond the event.
            InvalidateFixedSizeArea(e, null);
        }

        private bool IsBandStyleDesigner(object component)
        {
            // Matches by reference, so only a style designer owned by one of this list's bands
            // counts. Before the bands are built, nothing matches.
            return component is StyleDesigner styleDesigner && _bands != null && _bands.Any(b => ReferenceEquals(b.BandDescriptor.StyleDesigner, styleDesigner));
        }

        #region Band Styles

        /// <summary>
        /// Reads as an empty string and ignores writes while no list component is attached.
        /// </summary>
        [Category("Data")]
        [ShadowProperty("PropertyBandedListDataSetName", "PropertyBandedListDataSetNameDescription")]
        [TypeConverter(typeof(DataSetNameConverter))]
        private string DataSetName
        {
            get
            {
                if (BandedListComponent == null)
                    return string.Empty;
                return BandedListComponent.DataSetName;
            }
            set
            {
                if (BandedListComponent != null)
                    BandedListComponent.DataSetName = value;
            }
        }

        /// <summary>
        /// Like the other Layout flags below, reads false and drops assignments while
        /// BandedListComponent is null.
        /// </summary>
        [LocalizedCategory("Layout")]
        [ShadowProperty("PropertyBandedListKeepTogether", "PropertyBandedListKeepTogetherDescription")]
        private bool KeepTogether
        {
            get
            {
                return BandedListComponent != null && BandedListComponent.KeepTogether;
            }
            set
            {
                if (BandedListComponent != null)
                    BandedListComponent.KeepTogether = value;
            }
        }

        [LocalizedCategory("Layout")]
        [ShadowProperty("PropertyBandedListPreventOrphanedHeader", "PropertyBandedListPreventOrphanedHeaderDescription")]
        private bool PreventOrphanedHeader
        {
            get
            {
                return BandedListComponent != null && BandedListComponent.PreventOrphanedHeader;
            }
            set
            {
                if (BandedListComponent != null)
                    BandedListComponent.PreventOrphanedHeader = value;
            }
        }

        [LocalizedCategory("Layout")]
        [ShadowProperty("PropertyBandedListPreventOrphanedFooter", "PropertyBandedListPreventOrphanedFooterDescription")]
        private bool PreventOrphanedFooter
        {
            get
            {
                return BandedListComponent != null && BandedListComponent.PreventOrphanedFooter;
            }
            set
            {
                if (BandedListComponent != null)
                    BandedListComponent.PreventOrphanedFooter = value;
            }
        }

        [LocalizedCategory("Layout")]
        [ShadowProperty("PropertyBandedListPageBreakAtStart", "PropertyBandedListPageBreakAtStartDescription")]
        private bool PageBreakAtStart
        {
            get
            {
                return BandedListComponent != null && BandedListComponent.PageBreakAtStart;
            }
            set
            {
                if (BandedListComponent != null)
                    BandedListComponent.PageBreakAtStart = value;
            }
        }

        [LocalizedCategory("Layout")]
        [ShadowProperty("PropertyBandedListPageBreakAtEnd", "PropertyBandedListPageBreakAtEndDescription")]
        private bool PageBreakAtEnd
        {
            get
            {
                return BandedListComponent != null && BandedListComponent.PageBreakAtEnd;
            }
            set
            {
                if (BandedListComponent != null)
                    BandedListComponent.PageBreakAtEnd = value;
            }
        }

        [LocalizedCategory("Layout")]
        [ShadowProperty("PropertyNewPage", "PropertyNewPageDescription")]
        private StartNewPage NewPage
        {
            get
            {
                // Without a component this yields the enum's default (zero) value.
                return BandedListComponent?.NewPage ?? default(StartNewPage);
            }
            set
            {
                if (BandedListComponent != null)
                    BandedListComponent.NewPage = value;
            }
        }

        /// <summary>
        /// Unlike most of the flags, this one is internal and marked for designer serialization.
        /// </summary>
        [LocalizedCategory("Layout")]
        [ShadowProperty("PropertyNewSection", "PropertyNewSectionDescription")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal bool NewSection
        {
            get
            {
                return BandedListComponent != null && BandedListComponent.NewSection;
            }
            set
            {
                if (BandedListComponent != null)
                    BandedListComponent.NewSection = value;
            }
        }

        /// <summary>
        /// Marked CplOnly and serialized like NewSection; with no component it reads false.
        /// </summary>
        [Category("Appearance")]
        [ShadowProperty("PropertyConsumeWhiteSpace", "PropertyConsumeWhiteSpaceDescription")]
        [CplOnly]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal bool ConsumeWhiteSpace
        {
            get
            {
                return BandedListComponent != null && BandedListComponent.ConsumeWhiteSpace;
            }
            set
            {
                if (BandedListComponent != null)
                    BandedListComponent.ConsumeWhiteSpace = value;
            }
        }
        #endregion Band Styles

        [LocalizedCategory("Layout")]
        [ShadowProperty("PropertyFixedSize", "PropertyFixedSizeDescription")]
        [FplOnly]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal DesignSize FixedSize
        {
            // Gives DesignSize.Empty without a component; otherwise it is built from the stored
            // fixed width and height.
            get => BandedListComponent == null ? DesignSize.Empty : GetComponentFixedSize(BandedListComponent.FixedWidth, BandedListComponent.FixedHeight);
            set
            {
                if (BandedListComponent == null)
                    return;
                // The requested size always passes through RestrictFixedSize before both
                // dimensions are stored.
                value = RestrictFixedSize(value);
                BandedListComponent.FixedWidth = value.Width;
                BandedListComponent.FixedHeight = value.Height;
            }
        }

        [Category("Data")]
        [ShadowProperty("PropertyOverflowName", "PropertyOverflowNameDescription")]
        [FplOnly]
        private string OverflowName
        {
            // Gives null rather than an empty string when no component is attached, unlike
            // DataSetName.
            get => BandedListComponent?.OverflowName;
            set
            {
                if (BandedListComponent == null)
                    return;
                BandedListComponent.OverflowName = value;
            }
        }

        /// <summary>
        /// Drops the RepeatWith shadow property and registers Header, Footer, Detail and Groups as
        /// shadow properties hidden from the property grid by BrowsableAttribute(false).
        /// </summary>
        private void AddShadowProxies(IComponent comp)
        {
            ShadowProperties.Remove("RepeatWith");
            ShadowProperties["Header"] = new ShadowProperty(TypeDescriptor.CreateProperty(typeof(BandedListComponent), "Header", typeof(HeaderFooterBand),
                Categories.Layout,
                new DescriptionAttribute(CommonResources.PropertyBandedListHeaderDescription),
                new BrowsableAttribute(false)), CommonResources.PropertyBandedListHeader, false);
            ShadowProperties["Footer"] = new ShadowProperty(TypeDescriptor.CreateProperty(typeof(BandedListComponent), "Footer", typeof(HeaderFooterBand),
                Categories.Layout,
                new DescriptionAttribute(CommonResources.PropertyBandedListFooterDescription),
                new BrowsableAttribute(false)), CommonResources.PropertyBandedListFooter, false);
            ShadowProperties["Detail"] = new ShadowProperty(TypeDescriptor.CreateProperty(typeof(BandedListComponent), "Detail", typeof(DetailBand),
                Categories.Layout,
                new DescriptionAttribute(CommonResources.PropertyBandedListDetailDescription),
                new BrowsableAttribute(false)), CommonResources.PropertyBandedListDetail, false);
            ShadowProperties["Groups"] = new ShadowProperty(TypeDescriptor.CreateProperty(typeof(BandedListComponent), "Groups", typeof(GroupCollection),
                Categories.Layout,
                new BrowsableAttribute(false),
                new DescriptionAttribute(CommonResources.PropertyBandedListGroupsDescription),
                new BrowsableAttribute(false)), CommonResources.PropertyBandedListGroups, false);
            // Dashboard reports lose the page-flow properties entirely; with a null component none
            // of them are removed.
            if (comp != null && DesignerHelper.IsDashboardReport(comp))
            {
                ShadowProperties.Remove("PageBreakAtEnd");
                ShadowProperties.Remove("PageBreakAtStart");
                ShadowProperties.Remove("PreventOrphanedFooter");
                ShadowProperties.Remove("PreventOrphanedHeader");
                ShadowProperties.Remove("NewPage");
                ShadowProperties.Remove("KeepTogether");
                ShadowProperties.Remove("NewSection");
            }
        }

        /// <summary>
        /// The isDisposed check makes a repeated call return at once, and the finally block runs
        /// base.Dispose even if cleanup throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (isDisposed) return;

            try
            {
                if (disposing)
                {
                    // Events are detached first so no selection or component-added handler runs
                    // against half-destroyed bands.
                    DetachEvents();

                    // Bands are destroyed only while the report item is still sited.
                    if (ReportItem.Site != null)
                    {
                        // dispose all of the bands and break all relationships to
                        // their descriptors in case the band doesn't get disposed
                        // when we remove it below.
                        DestroyBands();
                    }

                    // dispose our default selection glyph in our adorner
                    if (_bandedListAdorner != null && _bandedListAdorner.Glyphs.Count >= 1)
                        ((SelectionGlyph)_bandedListAdorner.Glyphs[0]).Dispose();

                    RemoveBandAdorners(false);
                    RemoveBandedListAdorner(false);

                    if (_fixedSizeGlyph != null)
                        BehaviorService.RemoveGlyph(_fixedSizeGlyph);
                }

                // Set only once the cleanup above has completed.
                isDisposed = true;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Paired with DetachEvents; both skip the work when NotificationService is null.
        /// </summary>
        private void AttachEvents()
        {
            if (NotificationService != null)
            {
                NotificationService.SelectionChanged += SelectionChangedHandler;
                NotificationService.ComponentAdded += ComponentAdded;
            }
        }

        /// <summary>
        /// Reacts only to additions whose sender is this designer's component.
        /// </summary>
        private void ComponentAdded(object sender, ComponentEventArgs e)
        {
            if (e.Component == null || sender != Component)
                return;
            // Without an active band there is no band to grow, so the item is left as placed.
            if (!(e.Component is ReportItem item) || _activeBandGlyph == null)
                return;
            var descriptor = GetBandDescriptor(_activeBandGlyph.Band);
            // Grows the active band to fit the new item's bottom. For example, an item at Top 1in
            // with Height 0.5in in a 1.2in band sets the band to 1.5in; an item inside the band
            // changes nothing.
            if (item.Top + item.Height > descriptor.Height)
            {
                // The height change and the list resync happen inside one ComponentUpdate scope on
                // the component.
                using (new ComponentUpdate(Component))
                {
                    descriptor.SetHeight(item.Top + item.Height);
                    SynchronizeBandedListWithBands(true, false);
                }
            }
        }

        private void DetachEvents()
        {
            if (NotificationService != null)
            {
                NotificationService.ComponentAdded -= ComponentAdded;
                NotificationService.SelectionChanged -= SelectionChangedHandler;
            }
        }

        private void UpdateAdorners()
        {
            // In FPL reports the fixed-size glyph is shown only when this list is the sole
            // selected component.
            if (DesignerHelper.IsFplReport(Component))
            {
                if (IsComponentSelected && SelectionService.SelectionCount == 1)
                    BehaviorService.AddToDefaultAdorner(_fixedSizeGlyph);
                else
                    BehaviorService.RemoveGlyph(_fixedSizeGlyph);

                BehaviorService.Invalidate();
            }

            // ContainsSelection also sets the active band, which the check below depends on.
            if (ContainsSelection())
            {
                AddBandAdorners();

                if (_activeBandGlyph != null)
                {
                    BandDescriptor d = GetBandDescriptor(_activeBandGlyph.Band);

                    // The list adorner is shown only when the active band's descriptor itself is
                    // selected; selecting a child inside the band removes it.
                    if (d != null && SelectionService.GetComponentSelected(d))
                    {
                        AddBandedListAdorner();
                        return;
                    }
                }

                RemoveBandedListAdorner(true);
            }
            else
            {
                RemoveBandAdorners(true);
                RemoveBandedListAdorner(true);
            }
        }

        private void SelectionChangedHandler(object sender, EventArgs e)
        {
            // Selection changes raised while an undo is in progress leave the adorners unchanged.
            if (UndoService.UndoInProgress) return;
            UpdateAdorners();
        }

        /// <summary>
        /// Returns true if the selection contains a band, band designer &amp; child of this Banded List 
        /// </summary>
        private bool ContainsSelection()
        {
            // shortcut if we are selected
            if (SelectionService.GetComponentSelected(Component))
            {
                // When the list itself is selected, no band is active and the method reports
                // false, so UpdateAdorners removes the band adorners.
                SetActiveBand(null, true);
                return false;
            }

            // Glyph order sets precedence: the first band whose descriptor is selected or that
            // holds a selected child becomes active.
            foreach (BandGlyph bandGlyph in ContainerGlyphs)
            {
                BandDescriptor d = GetBandDescriptor(bandGlyph.Band);

                if (d != null && SelectionService.GetComponentSelected(d))
                {
                    SetActiveBand(bandGlyph, true);
                    return true;
                }
                else if (bandGlyph.ContainsSelection())
                {
                    SetActiveBand(bandGlyph, true);
                    return true;
                }
            }

            // Nothing in this list is selected, so the active band is cleared.
            SetActiveBand(null, true);
            return false;
        }

        /// <summary>
        /// Creates the default glyph and the bands on the first call only; later calls find
        /// _defaultControlGlyph set and do nothing.
        /// </summary>
        private void EnsureGlyphsInitialized()
        {
            if (_defaultControlGlyph == null)
            {
                _defaultControlGlyph = new BandedListGlyph(this);
                CreateBands();
            }
        }

        /// <summary>
        /// Creates the default glyphs for each band and positions them properly.
        /// </summary>
        private void CreateContainerGlyphs()
        {
            // The old glyphs are disposed below, so the active band reference is cleared first.
            _activeBandGlyph = null;

            // clear out the current bands
            foreach (BandGlyph bandGlyph in ContainerGlyphs)
            {
                bandGlyph.Dispose();
            }

            // The designer is taken off the default adorner while its glyphs are rebuilt and added
            // back at the end.
            BehaviorService.RemoveFromDefaultAdorner(this);
            ContainerGlyphs.Clear();
            base.Controls.Clear();

            // calculate our vertical offsets for our
            // new bands
            CalculateVerticalOffsets();

            // create the band glyphs
            GlyphCollection glyphs = new GlyphCollection();

            // Glyphs follow the rendered nesting. With groups G1 and G2 the order is Header, G1
            // header, G2 header, Detail, G2 footer, G1 footer, Footer.
            if (_bandedListComponent.Header != null)
                glyphs.Add(new BandGlyph(this, _bandedListComponent.Header));

            if (_bandedListComponent.Groups != null)
            {
                foreach (Group g in _bandedListComponent.Groups)
                {
                    if (g.Header != null)
                        glyphs.Add(new BandGlyph(this, g.Header));
                }
            }

            if (_bandedListComponent.Detail != null)
                glyphs.Add(new BandGlyph(this, _bandedListComponent.Detail));

            if (_bandedListComponent.Groups != null)
            {
                // Footers are walked in reverse so the innermost group's footer comes first.
                for (int i = _bandedListComponent.Groups.Count - 1; i >= 0; i--)
                {
                    Group g = _bandedListComponent.Groups[i];

                    if (g.Footer != null)
                        glyphs.Add(new BandGlyph(this, g.Footer));
                }
            }

            if (_bandedListComponent.Footer != null)
                glyphs.Add(new BandGlyph(this, _bandedListComponent.Footer));

            // The whole set is added at once after all glyphs are built.
            ContainerGlyphs.AddRange(glyphs);
            BehaviorService.AddToDefaultAdorner(this);
        }

        /// <summary>
        /// Copies the heights stored in _bands onto their descriptors; _bands must already be
        /// built.
        /// </summary>
        private void ApplyBandHeights()
        {
            foreach (BandInfo info in _bands)
            {
                info.BandDescriptor.SetHeight(info.Height);
            }
        }

        /// <summary>
        /// Walks the designer tree depth-first, syncing each child designer with its component. The
        /// walk stops when the item, its site, the host or a Control designer is missing.
        /// </summary>
        private static void EnsureChildrenSynchronized(ReportItem item)
        {
            var des = item?.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost;

            if (!(des?.GetDesigner(item) is Control itemD))
                return;
            foreach (Control cn in itemD.Controls)
            {
                // Controls that are not report item designers, or have no report item, are
                // skipped.
                if (!(cn is ReportItemDesigner ritD) || ritD.ReportItem == null)
                    continue;
                ritD.SynchronizeWithComponent();
                // Recursing after the child's own sync reaches items nested inside container
                // children.
                EnsureChildrenSynchronized(ritD.ReportItem);
            }
        }
    }
}
