/*
 * Supplies the nested glyphs and container adapter that draw, hit-test and bound a banded list and
 * each of its bands on the design surface. It also holds the layout code that turns the model's
 * band heights into stacked vertical offsets, and the band and group API used by the smart panels.
 * The file also covers validation of data set, page-break and band settings, bracketing of
 * component updates, and dropping a data set into the active band. Band glyphs read the designer's
 * offsets and heights on every Bounds call, so layout must be recalculated before painting or
 * hit-testing reflects a change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
    /// <summary>
    /// BandedListDesigner contains rectangular area (called BandedListGlyph) with
    /// child bands (BandGlyphs) arranged from top to bottom. Each band can contain
    /// zero or more ReportItems.
    /// </summary>
    [ToolboxItem(false)]
    [DesignerName("BandedList")]
    [ToolboxBitmapAttribute(typeof(GrapeCity.ActiveReports.Design.Resources.Toolbox.ToolboxResources), "bandedList.bmp")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Guid("4CFF6871-FF22-4a0e-BE20-9C882AFAD2BA")]
    internal sealed partial class BandedListDesigner : CompositeReportItemDesignerBase, IValidateable, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider, IDataSetItemDropHost, ILocalizationResources
    {
        #region Nested Types

        internal sealed partial class BandedListContainerAdapter : ReportItemContainerAdapter
        {
            /// <summary>
            /// Keeps the owning designer so FixLocationAndSize can read its maximal size, total
            /// height and active band.
            /// </summary>
            public BandedListContainerAdapter(BandedListDesigner Designer, ReportItemCollection ReportItemCollection)
                : base(Designer, ReportItemCollection)
            {
                _designer = Designer;
            }

            /// <summary>
            /// Moves an item back inside the area it may occupy; only Location is changed, never
            /// Size. With an active band the height limit becomes the maximal height minus the
            /// list's full height plus that band's height, e.g. 10in - 3in + 1in = 8in. An item
            /// wider or taller than the limit is pinned at zero and still overflows.
            /// </summary>
            internal override void FixLocationAndSize(
                ref DesignPoint Location,
                ref DesignSize Size,
                ReportItem Item)
            {
                DesignSize maxSize = _designer.MaximalSize;
                if (_designer.ActiveBand != null)
                    maxSize = new DesignSize(
                        maxSize.Width,
                      maxSize.Height - _designer.ComponentHeight + _designer.ActiveBand.Band.Height);
                // Example: maximal width 6in, item left 5in and width 2in gives left = 6 - 2 =
                // 4in.
                if (Location.Left + Size.Width > maxSize.Width)
                {
                    Length left = maxSize.Width - Size.Width;
                    Location = new DesignPoint(left < Length.Zero ? Length.Zero : left, Location.Top);
                }

                // Same clamp vertically, against the band-adjusted height limit.
                if (Location.Top + Size.Height > maxSize.Height)
                {
                    Length top = maxSize.Height - Size.Height;
                    Location = new DesignPoint(Location.Left, top < Length.Zero ? Length.Zero : top);
                }
            }
        }

        internal sealed partial class BandGlyph : ContainerGlyph
        {
            /// <summary>
            /// Each band gets its own container adapter over the band's ReportItems. BandBehavior
            /// replaces the behavior set through the base constructor. AttachEvents runs last so
            /// item changes update the component from the start.
            /// </summary>
            internal BandGlyph(
                    BandedListDesigner Designer,
                    Band Band)
                : base(new CompositionControlBehavior(), Designer, new BandedListContainerAdapter(Designer, Band.ReportItems))
            {
                _designer = Designer;
                _band = Band;
                Behavior = new BandBehavior(Designer);
                AttachEvents();
            }

            /// <summary>
            /// Smallest size that still encloses the band's contents, as the minimal bounds' offset
            /// plus their size. Example: offset (1, 0.5) and size (2, 1) give (3, 1.5).
            /// </summary>
            internal DesignSize MinimalSize
            {
                get
                {
                    DesignPoint offset;
                    DesignSize size;
                    Container.GetMinimalBounds(out offset, out size);
                    return new DesignSize(offset.Left + size.Width, offset.Top + size.Height);
                }
            }

            internal Band Band
            {
                get { return _band; }
            }

            /// <summary>
            /// Adding or removing an item in this band makes the component refresh and notify;
            /// DetachEvents undoes exactly these two subscriptions.
            /// </summary>
            private void AttachEvents()
            {
                Container.ReportItems.ItemAdded += ReportItemsChanged;
                Container.ReportItems.ItemRemoved += ReportItemsChanged;
            }

            private void DetachEvents()
            {
                Container.ReportItems.ItemAdded -= ReportItemsChanged;
                Container.ReportItems.ItemRemoved -= ReportItemsChanged;
            }

            /// <summary>
            /// Handlers are detached before the container is disposed, so the item collection no
            /// longer calls back into this glyph.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (Container != null)
                {
                    DetachEvents();
                    Container.Dispose();
                }

                base.Dispose(disposing);
            }

            /// <summary>
            /// Recomputed on every read from the designer's position in adorner coordinates, the
            /// band's vertical offset and height, and the designer's width. As a side effect, when
            /// the behavior allows moving, it sets _dragArea to a 3-pixel strip along the bottom
            /// edge. Example: control at (100, 50), offset 40, height 30 gives y 90 to 120 and a
            /// drag strip from y 117 to 120.
            /// </summary>
            public override Rectangle Bounds
            {
                get
                {
                    if (_designer == null)
                        return new Rectangle();
                    //get designer location in adorner window coordinates:
                    Point controlLocation = _designer.BehaviorService.ControlToAdornerWindow(_designer);

                    //calculate own bounds:
                    Rectangle result = new Rectangle(
                        controlLocation.X,
                        _designer.GetBandVerticalOffset(_band) + controlLocation.Y,
                        _designer.Width,
                        _designer.GetBandHeight(_band));

                    //calculate drag area:
                    if (Behavior != null && Behavior.CanMoveGlyph(this))
                        _dragArea = new Rectangle(result.Left, result.Bottom - 3, result.Width, 3);

                    return result;
                }
            }

            /// <summary>
            /// The border is drawn after the base paint so it stays on top of the band's contents.
            /// </summary>
            public override void Paint(PaintEventArgs pe)
            {
                base.Paint(pe);

                ControlPaint.DrawBorder(pe.Graphics, Bounds,
                    BandedListConstants.DefaultBorderColor, ButtonBorderStyle.Solid);
            }

            public override Control ComponentDesigner
            {
                get { return _designer; }
            }

            public override IComponent Component
            {
                get { return _designer.Component; }
            }

            /// <summary>
            /// The drag strip is tested first so the vertical resize cursor wins over the behavior
            /// cursor at the band's bottom edge. Points outside the band return null.
            /// </summary>
            public override Cursor GetHitTest(Point p)
            {
                if (_dragArea.Contains(p))
                    return Cursors.SizeNS;

                if (Bounds.Contains(p))
                    return Behavior.Cursor;

                return null;
            }

            /// <summary>
            /// Any add or remove in the band rebuilds the list's custom report item and raises its
            /// notifications.
            /// </summary>
            private void ReportItemsChanged(object component, ReportItemCollectionEventArgs args)
            {
                _designer.BandedListComponent.UpdateCustomReportItemAndNotify();
            }

            /// <summary>
            /// The band's descriptor is returned for every point, so the band stands for itself
            /// rather than the whole list.
            /// </summary>
            internal override object GetObjectAtPoint(Point p)
            {
                return _designer.GetBandDescriptor(_band);
            }

            public override Guid UIContext
            {
                get { return DesignUIContexts.BandedListUIContext; }
            }

            /// <summary>
            /// Depth-first search over the band's items and, through IReportComponentContainer,
            /// every nested level. It stops at the first selected component.
            /// </summary>
            internal bool ContainsSelection()
            {
                foreach (ReportItem item in Container.ReportItems)
                {
                    if (_designer.SelectionService.GetComponentSelected(item))
                        return true;

                    IReportComponentContainer reportItem = item as IReportComponentContainer;
                    if (reportItem != null)
                    {
                        if (ContainsSelection(reportItem))
                            return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Recursive step for nested containers, using the same rule as the band-level search.
            /// </summary>
            private bool ContainsSelection(IReportComponentContainer target)
            {
                foreach (object component in target.Components)
                {
                    if (_designer.SelectionService.GetComponentSelected(component))
                        return true;

                    IReportComponentContainer container = component as IReportComponentContainer;
                    if (container != null)
                    {
                        if (ContainsSelection(container))
                            return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Band rectangle in twips: the origin comes from the designer's per-band report
            /// offset, the width is the whole list's width and the height is this band's own
            /// height.
            /// </summary>
            internal override RectangleF GetComponentBoundsAsTwips()
            {
                SizeF offset = _designer.GetReportOffsetForBand(_band);
                return new RectangleF(
                    offset.Width,
                    offset.Height,
                    _designer.ComponentWidth.ToTwips(),
                    _band.Height.ToTwips());
            }

            /// <summary>
            /// Other bands stay available as snap targets, but a band that is not active never
            /// snaps to itself.
            /// </summary>
            internal override IEnumerable<Glyph> GetAllSnapGlyphs()
            {
                IEnumerable<Glyph> items = base.GetAllSnapGlyphs();
                //exclude this band unless it is the active one.
                if (ReferenceEquals(this, _designer.ActiveBand))
                    return items;
                return items.Except(new[] { this });
            }
        }

        private sealed partial class BandedListGlyph : ReportItemBodyGlyph
        {
            /// <summary>
            /// BandedListBehavior replaces the behavior set through the base constructor.
            /// </summary>
            internal BandedListGlyph(BandedListDesigner Designer)
                : base(Designer.BehaviorService, Designer)
            {
                _designer = Designer;
                Behavior = new BandedListBehavior(Designer);
            }

            /// <summary>
            /// Grown by one pixel each way because a one-pixel pen in DrawRectangle draws the right
            /// and bottom edges one pixel outside the rectangle it is given.
            /// </summary>
            public override Rectangle ClipBounds
            {
                get
                {
                    Rectangle result = ControlBounds;
                    result.Width++;
                    result.Height++;
                    return result;
                }
            }

            /// <summary>
            /// When a fixed-size glyph exists, its fixed-size bounds replace the base bounds, so
            /// hit-testing covers the fixed frame.
            /// </summary>
            public override Rectangle Bounds
            {
                get
                {
                    if (_designer == null || _designer._fixedSizeGlyph == null)
                        return base.Bounds;

                    return _designer._fixedSizeGlyph.GetFixedSizeBounds();
                }
            }

            /// <summary>
            /// Keeps the base location but takes the designer's current size, which is the
            /// rectangle the border is drawn around.
            /// </summary>
            protected internal override Rectangle ControlBounds
            {
                get
                {
                    if (_designer == null)
                        return base.Bounds;

                    return new Rectangle(base.Bounds.Location, _designer.Size);
                }
            }

            /// <summary>
            /// Order of drawing: the fixed-size frame first, then the base content, then the border
            /// on top.
            /// </summary>
            public override void Paint(PaintEventArgs pe)
            {
                if (_designer._fixedSizeGlyph != null)
                    _designer._fixedSizeGlyph.RenderFixedSizeFrame(pe.Graphics);

                base.Paint(pe);

                pe.Graphics.DrawRectangle(
                    new Pen(BandedListConstants.DefaultBorderColor),
                    ControlBounds);
            }

            public override Guid UIContext
            {
                get { return DesignUIContexts.BandedListUIContext; }
            }
        }

        #endregion

        #region Layout Methods

        /// <summary>
        /// Copies heights from the model into _bands in stacking order: list header, each group
        /// header from outer to inner, detail, group footers from inner to outer, list footer. The
        /// index only advances for bands that exist, so _bands must hold one entry per present band
        /// in this order. Example: header, groups G1 and G2 with headers, a G2 footer, detail and
        /// footer map to indices 0 through 5 as header, G1H, G2H, detail, G2F, footer.
        /// </summary>
        private void CalculateBandHeights()
        {
            int tableIndex = 0;

            if (_bandedListComponent.Header != null)
                _bands[tableIndex++].Height = _bandedListComponent.Header.Height;

            if (_bandedListComponent.Groups != null)
            {
                foreach (Group group in _bandedListComponent.Groups)
                {
                    if (group.Header != null)
                        _bands[tableIndex++].Height = group.Header.Height;
                }
            }
            if (_bandedListComponent.Detail != null)
                _bands[tableIndex++].Height = _bandedListComponent.Detail.Height;

            if (_bandedListComponent.Groups != null)
            {
                for (int i = _bandedListComponent.Groups.Count - 1; i >= 0; i--)
                {
                    var group = _bandedListComponent.Groups[i];
                    if (group.Footer != null)
                        _bands[tableIndex++].Height = group.Footer.Height;
                }
            }

            if (_bandedListComponent.Footer != null)
                _bands[tableIndex].Height = _bandedListComponent.Footer.Height;
        }

        /// <summary>
        /// Offsets are a running sum of display heights. Example: heights of 20, 30 and 50 give
        /// offsets 0, 20 and 50. Heights are copied from the model only when the first band's
        /// height is still undefined.
        /// </summary>
        private void CalculateVerticalOffsets()
        {
            if (_bands == null || GetNumberOfBands() == 0)
                return;

            if (_bands.Length > 0 && _bands[0].Height.IsUndefined)
                CalculateBandHeights();

            int offset = 0;
            for (int i = 0; i < GetNumberOfBands(); i++)
            {
                _bands[i].VerticalOffset = offset;
                offset += ConversionService.ToDisplayHeight(_bands[i].Height);
            }
        }
        #endregion

        #region Band API

        /// <summary>
        /// Deferred projection, so each band's descriptor is read when the result is enumerated.
        /// </summary>
        internal IEnumerable<BandDescriptor> GetBandDescriptors()
        {
            return _bands.Select(a => a.BandDescriptor);
        }

        /// <summary>
        /// Requires an active band, since ActiveBand is dereferenced without a check.
        /// </summary>
        internal Band GetActiveBand()
        {
            return ActiveBand.Band;
        }

        /// <summary>
        /// Returns the band of the first selected descriptor in stacking order. Returns null when
        /// there are no bands or none is selected.
        /// </summary>
        internal Band GetSelectedBand()
        {
            if (_bands == null)
                return null;

            foreach (BandInfo i in _bands)
            {
                if (SelectionService.GetComponentSelected(i.BandDescriptor))
                    return i.BandDescriptor.Band;
            }
            return null;
        }

        /// <summary>
        /// Picks which smart panel CreateWizard builds, so it must be set before the wizard is
        /// requested.
        /// </summary>
        private SmartPanelPage SmartPanelTarget
        {
            get { return _smartPanelTarget; }
            set { _smartPanelTarget = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal int SelectedGroupIndex { set; get; }

        /// <summary>
        /// Any target other than the three listed pages builds the main panel. The groups page
        /// opens at SelectedGroupIndex.
        /// </summary>
        public IWizardNavigator CreateWizard()
        {
            switch (SmartPanelTarget)
            {
                case SmartPanelPage.ActionPage:
                    return BandedListSmartPanelBuilder.BuildBandActionSmartPanel(this);
                case SmartPanelPage.Groups:
                    return BandedListSmartPanelBuilder.BuildBandedListGroupsSmartPanel(this, SelectedGroupIndex);
                case SmartPanelPage.Filters:
                    return BandedListSmartPanelBuilder.BuildBandedListFiltersSmartPanel(this);
                default:
                    return BandedListSmartPanelBuilder.BuildMainSmartPanel(this);
            }
        }

        /// <summary>
        /// Indices are resolved to Group objects before anything is deleted, so removing one group
        /// cannot shift the meaning of later indices. Out-of-range indices are skipped. If the
        /// selected group is being deleted, the selection falls back to index 0.
        /// </summary>
        internal void DeleteGroups(IEnumerable<int> groupsToBeDeleted)
        {
            List<Group> list = new List<Group>();
            foreach (var index in groupsToBeDeleted)
            {
                if (index < 0 || index >= BandedListComponent.Groups.Count) continue;
                if (index == SelectedGroupIndex)
                {
                    SelectedGroupIndex = 0;
                }
                list.Add(BandedListComponent.Groups[index]);
            }
            DeleteGroups(list);
        }

        /// <summary>
        /// For each group, localized resources of the items in its header and footer are removed
        /// before the group is destroyed. ToList takes a snapshot first. Bands are resynchronized
        /// once after all deletions. The selected index is then clamped to the last remaining
        /// group, e.g. 3 groups with index 2 selected and one deleted gives 1, or -1 when no group
        /// is left.
        /// </summary>
        internal void DeleteGroups(IEnumerable<Group> groupsToBeDeleted)
        {
            foreach (Group g in groupsToBeDeleted)
            {
                IEnumerable<ReportItem> bandItems = Enumerable.Empty<ReportItem>();
                if (g.Header != null)
                    bandItems = bandItems.Concat(g.Header.ReportItems);
                if (g.Footer != null)
                    bandItems = bandItems.Concat(g.Footer.ReportItems);
                foreach (ReportItem ri in bandItems.ToList())
                {
                    DesignerHelper.RemoveLocalizedResources(ri);
                }
                _bandedListComponent.DestroyGroup(g);
            }
            SynchronizeBandedListWithBands(true, false);
            if (SelectedGroupIndex >= _bandedListComponent.Groups.Count)
                SelectedGroupIndex = _bandedListComponent.Groups.Count - 1;
        }

        #endregion

        #region IValidateable implementation

        /// <summary>
        /// Reports an error when no data set is named, or when the context supplies DataSetNames
        /// and the name is not among them. Page breaks in FPL or dashboard reports only draw a
        /// warning. Header and footer are always checked. When groups exist, group bands are
        /// checked and Detail is skipped; otherwise Detail is checked.
        /// </summary>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            List<ValidationEntry> entries = new List<ValidationEntry>();

            if (String.IsNullOrEmpty(DataSetName))
            {
                string message = String.Format(CommonResources.DataRegionMustSpecifyDataSet, Component.Name);
                entries.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
            }
            else if (context.ContextualInformation.Contains("DataSetNames"))
            {
                StringCollection dataSetNames = context.ContextualInformation["DataSetNames"] as StringCollection;
                if (dataSetNames != null && !dataSetNames.Contains(DataSetName))
                {
                    string message = String.Format(CommonResources.InvalidDataSetName, DataSetName);
                    entries.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
                }
            }

            if ((DesignerHelper.IsFplReport(Component) || DesignerHelper.IsDashboardReport(Component)) && (PageBreakAtEnd || PageBreakAtStart))
            {
                string message = String.Format(CommonResources.PageBreaksIgnored, Component.Type, Component.Name);
                entries.Add(new ValidationEntry(Severity.AddWarning, message, null, this));
            }
            ValidateBandExpressions(BandedListComponent.Header, entries);
            ValidateBandExpressions(BandedListComponent.Footer, entries);
            if (BandedListComponent.Groups != null && BandedListComponent.Groups.Count > 0)
            {
                ValidateGroups(BandedListComponent.Groups, entries);
            }
            else if (BandedListComponent.Detail != null)
            {
                ValidateBandExpressions(BandedListComponent.Detail, entries);
            }
            return entries.ToArray();
        }

        /// <summary>
        /// Besides each group's header and footer bands, the Parent, Label and Hidden expressions
        /// are checked for page-number references. The list's own ReportItem is passed as the
        /// component whose hosting is tested.
        /// </summary>
        private void ValidateGroups(GroupCollection groups, List<ValidationEntry> entries)
        {
            if ((groups == null) || (groups.Count == 0))
                return;
            foreach (Group group in groups)
            {
                ValidateBandExpressions(group.Header, entries);
                ValidateBandExpressions(group.Footer, entries);
                CheckIfExpressionIsBad(group.Parent, entries, group.Name + ".Parent", ReportItem);
                CheckIfExpressionIsBad(group.Label, entries, group.Name + ".Label", ReportItem);
                CheckIfExpressionIsBad(group.Visibility.Hidden, entries, group.Name + ".Hidden", ReportItem);
            }
        }

        /// <summary>
        /// Adds an error when the expression text mentions Globals!PageNumber or Globals!TotalPages
        /// and the component is not inside a PageHeaderFooter. The error is only added when the
        /// component is a ReportItem, whose name goes into the message.
        /// </summary>
        private static void CheckIfExpressionIsBad(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expressionInfo, List<ValidationEntry> entries, string text, PageReportModel.IReportComponent component)
        {
            if (component == null)
                return;

            if (expressionInfo != null)
            {
                if (!IsHostInType((PageReportModel.IReportComponent)component, typeof(PageReportModel.PageHeaderFooter)))
                {
                    if (expressionInfo.Expression.Contains("Globals!PageNumber") || expressionInfo.Expression.Contains("Globals!TotalPages"))
                    {
                        PageReportModel.ReportItem item = component as PageReportModel.ReportItem;
                        if (item != null)
                        {
                            string message = String.Format(CommonResources.InvalidUsingPageNumberReference, text, component.GetType().Name, item.Name);
                            entries.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), component));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the Parent chain. A match needs the exact type; a derived type does not count.
        /// </summary>
        private static bool IsHostInType(PageReportModel.IReportComponent target, Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            if (target == null)
                return false;
            if (target.GetType() == type)
                return true;
            PageReportModel.IReportComponent reportComponent = target.Parent;
            if (reportComponent != null)
                return IsHostInType(reportComponent, type);
            return false;
        }

        /// <summary>
        /// Applies only to FPL reports and adds one warning each when CanGrow or CanShrink is set
        /// on the band.
        /// </summary>
        private void ValidateBandExpressions(Band band, ICollection<ValidationEntry> entries)
        {
            if (band == null)
                return;
            if (DesignerHelper.IsFplReport(Component))
            {
                if (band.CanGrow)
                {
                    string message = String.Format(CommonResources.FplTextBoxHasCanGrowSet, band.Name);
                    entries.Add(new ValidationEntry(Severity.AddWarning, message, null, this));
                }
                if (band.CanShrink)
                {
                    string message = String.Format(CommonResources.FplTextBoxHasCanGrowSet, band.Name);
                    entries.Add(new ValidationEntry(Severity.AddWarning, message, null, this));
                }
            }
        }

        #endregion

        #region IComponentUpdateProvider Members

        ComponentUpdate IComponentUpdateProvider.ComponentUpdate
        {
            get { return _componentUpdate; }
        }

        /// <summary>
        /// Must be paired with EndComponentUpdate. The interface property exposes the update only
        /// between the two calls.
        /// </summary>
        private void StartComponentUpdate()
        {
            _componentUpdate = new ComponentUpdate(Component);
        }

        /// <summary>
        /// Calling this without a preceding StartComponentUpdate dereferences a null update.
        /// </summary>
        private void EndComponentUpdate()
        {
            _componentUpdate.Dispose();
            _componentUpdate = null;
        }

        #endregion

        #region IDataSetItemDropHost

        /// <summary>
        /// Opens the data region wizard with the drop location and the data set's name, then builds
        /// the item from the wizard's arguments. If no item results, nothing is added. Otherwise
        /// the item goes into the active band at the drop location, and bounds are validated only
        /// when the add succeeds.
        /// </summary>
        void IDataSetItemDropHost.Add(IDataSet dataSet, DesignPoint location)
        {
            GrapeCity.ActiveReports.PageReportModel.ReportItem item = null;
            {
                var wizardInput = new WizardArguments(location, DesignSize.Empty, ((PageReportModel.IBaseDataSet)dataSet).Name, true, ((PageReportModel.IBaseDataSet)dataSet).Name, null);
                ((IARDesignerService)GetService(typeof(IARDesignerService))).ExecuteAction(DesignerAction.OpenDataRegionWizard, wizardInput);
                IDesignerHost host = GetDesignerHost();

                item = WizardRunner.ProcessComponentDesigner(wizardInput, host).Item1;
                if (item == null)
                    return;
            }
            if (item != null)
                if (ActiveBand.Container.Add(item, location))
                {
                    ValidateBounds();
                }
        }

        /// <summary>
        /// Drops are accepted without checking the data set.
        /// </summary>
        bool IDataSetItemDropHost.CanAccept()
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Glyphs without a component are never rejected. Otherwise the glyph is rejected when
        /// CanAccept, called through the base type, refuses its component.
        /// </summary>
        private bool IsGlyphNotAcceptable(Glyph glyph)
        {
            return glyph.Component != null && !((CompositeReportItemDesignerBase)this).CanAccept(glyph.Component);
        }
    }
}
