/*
 * Keeps the child controls of one layout control in step with the report items of one report-item
 * container, and decides whether, where and at what size items may be placed in it. The
 * container's item-added and item-removed events and the designer host's transaction-closed event
 * drive the rebuilding of those child controls, and they also record undo units and send
 * add/remove notifications. A removal inside a designer transaction defers the rebuild until the
 * outermost transaction closes. Add, Remove, TransferItems and ReplaceItem change the model's item
 * collection and let those events refresh the display, while the CanAccept overloads decide what
 * may be dropped or created. The Z-order helpers renumber ZIndex values, and the bounds routines
 * grow this container, and through NotifyChildBoundsUpdate its ancestors, to fit their children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Provides collection accessor object for ReportItemDesigners.
    /// </summary>
    internal sealed class ReportItemDesignerCollection : ICollection, IDisposable
    {
        #region Declarations

        /// <summary>
        /// The constructor resolves the services below once from the container's site, and any of
        /// them is null when the site does not provide it. The item event handlers and
        /// CanAccept(object) call the notification, undo and master-content services with no null
        /// check, so those services must be present; the behavior and selection services are
        /// checked before use.
        /// </summary>
        private readonly CoreNotificationService _notificationService;
        private readonly UndoService _undoService;
        private readonly BehaviorService _behaviorService;
        private readonly ICoreSelectionTrackService _selectionService;
        /// <summary>
        /// The WinForms control whose Controls collection is the actual storage of this collection:
        /// the indexer, Count, enumeration and CopyTo all read it, and it holds one designer
        /// control per displayed report item.
        /// </summary>
        private readonly Control _layoutContainer;
        /// <summary>
        /// The model side: its ReportItems collection is authoritative, and the designer controls
        /// are rebuilt from it whenever items are added or removed.
        /// </summary>
        private readonly IRdlContainer _reportComponentContainer;
        private readonly IMasterContentService _masterContentService;
        /// <summary>
        /// Set when an item is removed while the host is inside a transaction;
        /// Host_TransactionClosed clears it and runs the deferred UpdateVisuals once the outermost
        /// transaction has closed.
        /// </summary>
        private bool _updateVisualsPending;
        /// <summary>
        /// Cached by the Host property the first time it is read.
        /// </summary>
        private IDesignerHost _host;
        /// <summary>
        /// Cached by the EUDService property; while it is null, layout-change notifications are
        /// skipped and every change is allowed to go ahead.
        /// </summary>
        private IARDesignerService _eudService;
        /// <summary>
        /// Makes Dispose run only once, so child controls are disposed and events are detached a
        /// single time.
        /// </summary>
        private bool _isDisposed;

        #endregion

        #region Constructors and class init

        /// <summary>
        /// Returns before storing anything or subscribing to any event when either argument is
        /// null, so such an instance has no fields set.
        /// </summary>
        public ReportItemDesignerCollection(Control layoutContainer, IRdlContainer reportComponentContainer)
        {
            if ((layoutContainer == null) || (reportComponentContainer == null))
                return;
            this._layoutContainer = layoutContainer;
            this._reportComponentContainer = reportComponentContainer;

            // AttachEvents reads Host, so the designer host is resolved from the site and cached
            // at this point, before the other services are looked up.
            this.AttachEvents();

            this._notificationService = this._reportComponentContainer.Site.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
            _undoService = this._reportComponentContainer.Site.GetService(typeof(UndoService)) as UndoService;
            _behaviorService = this._reportComponentContainer.Site.GetService(typeof(BehaviorService)) as BehaviorService;
            _selectionService = this._reportComponentContainer.Site.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
            _masterContentService = this._reportComponentContainer.Site.GetService(typeof(IMasterContentService)) as IMasterContentService;
        }

        #endregion

        #region Support routines

        /// <summary>
        /// The rebuild must come first, because the second step iterates the controls that the
        /// rebuild has just created and sets their display bounds from component coordinates.
        /// </summary>
        internal void UpdateVisuals()
        {
            this.InitContainedReportItemsDisplay();
            this.UpdateContainedItemVisuals();
        }

        /// <summary>
        /// Brings the given items to the front or sends them to the back by rewriting ZIndex;
        /// entries that are not ReportItem are ignored. Returns false only for null arguments.
        /// Example of sending items back: C=0, A=1, B=2, moving A then B. EnsureFreeLowZIndices
        /// shifts every item by 2, giving C=2, A=3, B=4. A then gets min-1=1, and B then gets
        /// min-1=0. So the item processed last ends up backmost; when bringing items to front, each
        /// takes max+1, so the last one ends up frontmost.
        /// </summary>
        internal static bool MoveItems(IRdlContainer reportItems, ICollection newIndices, bool bToFront)
        {
            if (newIndices == null || reportItems == null)
                return false;

            ReportItem[] changingItems = newIndices.OfType<ReportItem>().ToArray();

            // Sending items back first frees one low index per moved item, so the min-1 step in
            // AdjustZorder normally stays at or above zero and skips the shift-everyone path.
            if (!bToFront)
                EnsureFreeLowZIndices(reportItems, changingItems.Length);

            foreach (ReportItem ri in changingItems)
            {
                AdjustZorder(reportItems, ri, bToFront);
            }
            return true;
        }

        /// <summary>
        /// Shifts every item's ZIndex by requiredZIndexCount minus the current minimum, so the new
        /// minimum equals requiredZIndexCount and indices below it are free. Example: minimum 1 and
        /// 3 required, so every item gets +2 and the lowest becomes 3. Nothing changes when the
        /// minimum already reaches the requirement. Enumerable.Min throws on an empty sequence, so
        /// the container must hold at least one item.
        /// </summary>
        internal static void EnsureFreeLowZIndices(IRdlContainer reportItems, int requiredZIndexCount)
        {
            int minIndex = reportItems.ReportItems.Select(item => item.ZIndex).Min();
            if (requiredZIndexCount <= minIndex)
                return;

            // SetZIndex goes through the property descriptor, which raises the component-change
            // notifications for a sited component that a direct assignment would not.
            reportItems.ReportItems.ForEach(item => SetZIndex(item, item.ZIndex + requiredZIndexCount - minIndex));
        }

        /// <summary>
        /// Adds the report item to the specified control
        /// </summary>
        internal void AddToLayoutContainer(ReportItemDesigner component)
        {
            // A null designer or a designer with no report item is ignored.
            if (component == null || component.ReportItem == null)
                return;
            // WinForms paints child index 0 on top, so a higher ZIndex must end up at a lower
            // child index. The control is appended at the back first. The loop then scans from the
            // back toward the front for the first other control whose item ZIndex is at least the
            // new one, and places the new control just behind it. Example: controls [Z5, Z3, Z1]
            // and a new Z2 control appended at index 3. The scan skips index 3 (itself), passes Z1
            // and stops at Z3 (index 1), so the new control moves to index 2, giving [Z5, Z3, Z2,
            // Z1].
            _layoutContainer.Controls.Add(component);
            for (int i = this._layoutContainer.Controls.Count - 1; i >= 0; i--)
            {
                if (this._layoutContainer.Controls[i] is ReportItemDesigner tr && tr.ReportItem != null && tr != component &&
                    tr.ReportItem.ZIndex >= component.ReportItem.ZIndex)
                {
                    // SetChildIndex is skipped when the slot behind the found control would be
                    // past the end of the collection.
                    if (i < this._layoutContainer.Controls.Count - 1)
                        this._layoutContainer.Controls.SetChildIndex(component, i + 1);
                    return;
                }
            }
            // No control has an equal or higher ZIndex, so the new control is the topmost and
            // moves to index 0; a ZIndex of 0 leaves it at the back.
            if (component.ReportItem.ZIndex != 0)
                this._layoutContainer.Controls.SetChildIndex(component, 0);
        }

        /// <summary>
        /// Rebuilds the child controls from scratch: clears the layout, asks the designer factory
        /// for each model item's designer, inserts each designer in z-order and then gives focus
        /// back to the control that had it.
        /// </summary>
        private void InitContainedReportItemsDisplay()
        {
            // Focus is captured before clearing, because removing the children takes focus away
            // from a focused child.
            bool hadFocus = false;
            Control focusedControl;
            if (_layoutContainer.HasFocusedControl(out focusedControl))
                hadFocus = true;

            // Clearing raises ControlRemoved for each child, which DesignerRemoved uses to drop it
            // from the default adorner. Clearing happens before the null checks below, so with no
            // item collection or no designer factory the layout is left empty.
            _layoutContainer.Controls.Clear();

            if (_reportComponentContainer == null || _reportComponentContainer.ReportItems == null)
                return;

            IReportDesignerFactory designerFactory = _reportComponentContainer.Site.GetService(typeof(IReportDesignerFactory)) as IReportDesignerFactory;
            if (designerFactory == null)
                return;
            foreach (object itemObject in _reportComponentContainer.ReportItems)
            {
                // Items whose designer is not a ReportItemDesigner get no control here, so Count
                // can be lower than the number of model items.
                if (designerFactory.GetDesigner((ReportItem) itemObject) is ReportItemDesigner tr)
                    AddToLayoutContainer(tr);
            }

            if (hadFocus && focusedControl != null)
                focusedControl.Focus();
        }

        /// <summary>
        /// Converts each control's component-space bounds (Length values) to display pixels through
        /// that designer's conversion service. The foreach cast requires every child control to be
        /// a ReportComponentDesigner.
        /// </summary>
        internal void UpdateContainedItemVisuals()
        {
            foreach (ReportComponentDesigner des in this._layoutContainer.Controls)
            {
                des.Size = des.ConversionService.ToDisplaySize(des.ComponentWidth, des.ComponentHeight);
                des.Location = des.ConversionService.ToDisplayPoint(des.ComponentLeft, des.ComponentTop);
            }
        }

        /// <summary>
        /// Resolved from the container's site on first use and cached in _host.
        /// </summary>
        private IDesignerHost Host
        {
            get
            {
                if (_host == null)
                {
                    _host = _reportComponentContainer.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                }
                return _host;
            }
        }

        #endregion

        #region Implementation of ICollection

        #region Properties

        /// <summary>
        /// Index bounds follow the layout control's Controls collection; a child control that is
        /// not a ReportItemDesigner yields null.
        /// </summary>
        public ReportItemDesigner this[int index]
        {
            get { return _layoutContainer.Controls[index] as ReportItemDesigner; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Determines whether the container holds this ReportItemDesigner
        /// </summary>
        public bool Contains(ReportItemDesigner component)
        {
            // Checks the displayed controls, not the model's item collection.
            return this._layoutContainer.Controls.Contains(component);
        }

        /// <summary>
        /// Removes the designer control from the container
        /// </summary>
        /// <param name="designer"></param>
        public void Remove(ReportItemDesigner designer)
        {
            // Removes only the control; the model item stays, unlike Remove(ReportItem), which
            // removes the item from the model and lets the removal handler refresh the display.
            _layoutContainer.Controls.Remove(designer);
        }

        /// <summary>
        /// Adds a component instance of the specified type to the container.
        /// </summary>
        /// <param name="reportItemType">Report type</param>
        /// <returns></returns>
        public ReportItem Add(Type reportItemType)
        {
            // Passes a default-constructed point and size; the private Add replaces the size with
            // the designer's preferable size when it equals DesignSize.Empty.
            return Add(reportItemType, new DesignPoint(), new DesignSize());
        }

        /// <summary>
        /// Decides drop acceptance by the kind of dragged data, checked in this order: report item,
        /// item type, library item, then data navigator; anything else is rejected. A protected
        /// container rejects everything, and the master-content service must be present for this
        /// check.
        /// </summary>
        public CompositionCapabilities CanAccept(object data)
        {
            if (data == null || _masterContentService.IsItemProtected(_reportComponentContainer))
                return new CompositionCapabilities(false);

            // is a ReportItem
            if (data is ReportItem rpt)
            {
                return new CompositionCapabilities(CanAccept(rpt));

                // is a ReportItem type
            }

            if (data is Type type)
            {
                return new CompositionCapabilities(CanAccept(type));

                // is a report library item 
            }

            if (data is LibraryItemInfo libraryItemInfo)
            {
                return new CompositionCapabilities(CanAccept(libraryItemInfo));
            }
            
            if (data is DataObjectNavigator navigator)
            {
                // Report data is accepted anywhere except a data set, which is refused inside a
                // page header or footer or anywhere below one.
                if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
                {
                    // is a data set
                    var dataSetResolver = (IDataSetResolver) navigator;
                    return new CompositionCapabilities(!dataSetResolver.IsDataSet() || !IsInHeaderFooter(_reportComponentContainer));
                    
                }

                if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
                {
                    // is a ReportItem
                    return new CompositionCapabilities(CanAccept(navigator.ObjectType));
                }
                if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
                {
                    // is a report library item
                    var rli = (LibraryItemInfo) navigator.SerializedData;
                    return new CompositionCapabilities(CanAccept(rli));
                }
                // The remaining navigators carry a glyph collection for a dragged selection. Every
                // glyph must have a component that passes CanAccept(object); the
                // CompositionCapabilities result is cast to bool. An empty collection is accepted
                // because Any finds no failing glyph.
                if (!(navigator.GetObject() is GlyphCollection glyphs)) 
                    return new CompositionCapabilities(false);
                
                var multiselection = !glyphs.Cast<Glyph>().Any(g => g.Component == null || !(bool)CanAccept((object)g.Component));

                return new CompositionCapabilities(multiselection);
            }
            return new CompositionCapabilities(false);
        }

        /// <summary>
        /// Library items are checked against the master report and against header/footer placement,
        /// recursing into the library item's children.
        /// </summary>
        private bool CanAccept(LibraryItemInfo item)
        {
            // don't allow to drag remote reports items onto local ones;
            var masterReport = ((PageReport) this.Host.RootComponent).Report;
            // A local library item is refused when the master report is a server report.
            if (!item.IsRemote && masterReport.IsServerReport())
                return false;

            // performing check for report item incompatibility
            if (!IsInHeaderFooter(_reportComponentContainer))
                return true;

            // Inside a header or footer the listed data-region types are refused by their type
            // string; any other item passes only if all its library children pass, and All over no
            // children is true.
            switch (item.Type)
            {
                case "Chart":
                case "Calendar":
                case "Matrix":
                case "Sparkline":
                case "Bullet":
                case "List":
                case "BandedList":
                case "Table":
                case "TableOfContents":
                case "Tablix":
                    return false;
            }

            return item.Children.OfType<LibraryItemInfo>().All(CanAccept);
        }

        /// <summary>
        /// Accepts an item when either the item's type or its designer's type passes the type
        /// check, then requires every nested child of a container item to pass, and finally checks
        /// that the item's size fits the container.
        /// </summary>
        public bool CanAccept(ReportItem item)
        {
            // Resolves possible composition dependency
            var itemDesigner = this.Host.GetDesigner(item) as ReportItemDesigner;
            if (item == null || (!CanAccept(item.GetType()) && (itemDesigner == null || !CanAccept(itemDesigner.GetType()))))
                return false;

            var container = item as IRdlContainer;
            if (container != null)
            {
                // Recursively checking whether nested items can be accepted into the container
                foreach (ReportItem childItem in container.ReportItems)
                {
                    if (!CanAccept(childItem))
                        return false;
                }
            }

            if (itemDesigner == null)
                return true;
            // The item's size is clamped to the container designer's MaximalSize; if clamping
            // shrank either dimension, the item does not fit. Example: a 3in-wide item and a 2in
            // maximum width clamp to 2in, which is below 3in, so the item is refused. Unlike
            // Resize and the private Add, this check does not subtract the item's position from
            // the maximum.
            var itemSize = new DesignSize(itemDesigner.ComponentWidth, itemDesigner.ComponentHeight);

            var descendantDesigner = this.Host.GetDesigner(this._reportComponentContainer) as ReportComponentDesigner;
            if (descendantDesigner != null)
            {
                DesignSize maxSize = descendantDesigner.MaximalSize;
                var maxAvailableSize = new DesignSize(maxSize.Width, maxSize.Height);

                // Dropped item should fit the container
                itemSize = itemSize.RestrictAtMaxSize(maxAvailableSize);
            }

            // Check if item fit into other artificial constraints
            if (itemSize.Width < itemDesigner.ComponentWidth || itemSize.Height < itemDesigner.ComponentHeight)
                return false;

            return true;
        }

        /// <summary>
        /// A DataSet type is accepted only when the container's designer implements
        /// IDataSetItemDropHost and that host agrees. Any other type is accepted outside headers
        /// and footers, and inside them only if the type reports that it is allowed there.
        /// </summary>
        public bool CanAccept(Type type)
        {
            if (type == typeof(DataSet))
            {
                if (!(this.Host.GetDesigner(this._reportComponentContainer) is IDataSetItemDropHost host))
                    return false;
                return host.CanAccept();
            }
            return !IsInHeaderFooter(this._reportComponentContainer) || type.IsItemAllowedInHeaderFooter();
        }

        private IARDesignerService EUDService
        {
            get
            {
                return _eudService ?? (_eudService = Host.GetService(typeof(IARDesignerService)) as IARDesignerService);
            }
        }

        /// <summary>
        /// Lets the designer service veto a layout change through the ref flag, which starts at
        /// true; callers abort the change when this returns false.
        /// </summary>
        private bool RaiseLayoutChanging(LayoutChangeType change, string controlName, object newControl)
        {
            bool continueWithAction = true;
            if (EUDService != null)
            {
                EUDService.OnLayoutChanging(change, SelectionType.Control, controlName, newControl, null, string.Empty, string.Empty, ref continueWithAction);
            }
            return continueWithAction;
        }

        /// <summary>
        /// Sent only after a change has been applied, as the follow-up to RaiseLayoutChanging.
        /// </summary>
        private void RaiseLayoutChanged(LayoutChangeType change)
        {
            if (EUDService != null)
            {
                EUDService.OnLayoutChanged(change);
            }
        }

        /// <summary>
        /// Adds a existing RB item instance which is not contained in any other ActiveReport
        /// </summary>
        /// <param name="item">Specifies an existing report item.</param>
        /// <param name="point">If not empty, uses the item.Top and item.Left values specified in point.</param>
        /// <returns></returns>
        internal bool Add(ReportItem item, DesignPoint point)
        {
            // Uses the item's own size as the requested size, with no wizard and no default
            // initialization.
            return Add(item, point, new DesignSize(item.Width, item.Height), false);
        }

        /// <summary>
        /// Adds a existing RB item instance which is not contained in any other ActiveReport
        /// </summary>
        /// <param name="item">Specifies an existing report item.</param>
        /// <param name="point">If not empty, uses the Top and Left values specified in point.</param>
        /// <returns></returns>
        internal ReportItem Add(IDataSet item, DesignPoint point)
        {
            // Goes through the type-based path with the data set's name, and a default size so the
            // designer supplies its preferable size.
            return this.Add(item.GetType(), point, new DesignSize(), item.Name);
        }

        /// <summary>
        /// Adds a component instance of the specified type to the container.
        /// </summary>
        /// <param name="reportItemType">Reporting item type</param>
        /// <param name="point">Point specified where item should be placed. If DesignPoint.Empty is used,
        /// the container's values Top = 0, Left = 0 will be used</param>
        /// <param name="designSize">Report item size</param>
        /// <returns>Created component or null.</returns>
        public ReportItem Add(Type reportItemType, DesignPoint point, DesignSize designSize)
        {
            return Add(reportItemType, point, designSize, null);
        }

        /// <summary>
        /// Runs the creation wizard for the type, stops on cancellation, takes an updated type if
        /// the wizard changed it, creates the item through the host when the wizard produced none,
        /// and then places it with the private Add. Example: the wizard returns no component and
        /// not FromWizard for a non-DataSet type, so hasDesigner is false, the host creates the
        /// item, and suspendRecalc is true, so the designer's defaults are initialized before the
        /// item is added.
        /// </summary>
        private ReportItem Add(Type reportItemType, DesignPoint point, DesignSize designSize, string name)
        {
            if (!CanAccept(reportItemType))
                return null;

            var itemCreator = new ReportItemCreator(new DesignItemInfo(reportItemType, _behaviorService, _reportComponentContainer.Site, point, designSize, name));

            var item = itemCreator.GetReportItemUsingWizard(Host, EUDService);
            var component = item.Component;

            // Computed for the wizard's component before the fallback creation below, so an item
            // created here always counts as having no prior designer.
            var hasDesigner = component != null && Host.GetDesigner(component) != null;
            if (item.Cancelled)
            {
                // A cancelled wizard still reports the selected toolbox item as used before
                // returning null.
                this._behaviorService.SelectedToolboxItemUsed();
                return null;
            }

            if (item.UpdatedType != null)
                reportItemType = item.UpdatedType;
            // DataSet types and wizard runs never get a fallback item, so such a request with no
            // component returns null.
            if (component == null && !item.FromWizard && reportItemType != typeof(DataSet))
            {
                component = Host.CreateReportItem(reportItemType);
            }

            if (component == null || !Add(component, point, designSize, item.FromWizard, !hasDesigner))
                return null;

            return component;
        }

        /// <summary>
        /// Returns suggested size for an item bounded with the area provided by the container.
        /// </summary>
        /// <param name="item">Report item to be resized</param>
        /// <returns>Suggested size for an item bounded with the area provided by the container.</returns>
        internal DesignSize Resize(ReportItem item)
        {
            // Returns the designer's size clamped to the space between the item's position and the
            // container's MaximalSize, or an empty size when the item has no designer. Example: a
            // maximum width of 6in, Left 2in and a width of 5in leave 4in available, so the width
            // becomes 4in.
            var designer = this.Host.GetDesigner(item) as ReportItemDesigner;
            if (designer == null)
                return new DesignSize();
            var size = new DesignSize(designer.ComponentWidth, designer.ComponentHeight);

            var containerDesigner = this.Host.GetDesigner(this._reportComponentContainer) as ReportComponentDesigner;
            if (containerDesigner != null)
            {
                DesignSize maxSize = containerDesigner.MaximalSize;
                var maxAvailableSize = new DesignSize(maxSize.Width - item.Left, maxSize.Height - item.Top);
                size = size.RestrictAtMaxSize(maxAvailableSize);
            }

            return size;
        }

        /// <summary>
        /// Deletes existing report item
        /// </summary>
        /// <param name="item">Specifies an existing report item.</param>
        /// <returns>true if the item is deleted; false otherwise.</returns>
        public bool Remove(ReportItem item)
        {
            // Order matters: the checks and the layout veto come first; the glyph outline is
            // captured while the designer still exists; then the item is removed from the model,
            // which fires the removal handler (undo unit, notification, refresh). Localized
            // resources are removed next, the change is reported, the old area is repainted and
            // the selection is repaired.
            if (item == null)
                throw new ArgumentNullException(nameof(item));
            // An item that belongs to another container is not removed, and the call returns
            // false.
            if (!_reportComponentContainer.ReportItems.Contains(item))
                return false;

            //Getting actual controlDesigner for the report item.
            var designer = this.Host.GetDesigner(item) as ReportItemDesigner;
            ReportComponentDesigner containerDesigner;
            if (designer == null || (containerDesigner = designer.Parent) == null)
                return false;

            if (!RaiseLayoutChanging(LayoutChangeType.ControlDelete, item.Name, null))
                return false;

            // The outline is captured before removal so the area the item occupied can be
            // repainted after it is gone.
            var glyphBounds = _behaviorService == null ? new Rectangle() : _behaviorService.GetAllGlyphsOutline(designer);

            _reportComponentContainer.ReportItems.Remove(item);
            item.RemoveLocalizedResources();
            RaiseLayoutChanged(LayoutChangeType.ControlDelete);

            // Invalidates parent container region
            if (_behaviorService != null)
            {
                // The repaint area also covers the parent container's glyph and is inflated by the
                // selection frame so the removed frame is erased too.
                glyphBounds = Rectangle.Union(glyphBounds, containerDesigner.ControlGlyph.ClipBounds);
                glyphBounds.Inflate(ControlBodyGlyph.SelectionFrameSize);
                this._behaviorService.Invalidate(glyphBounds);
            }

            // Updates selection if currently selected are deleted also
            if (_selectionService != null && _selectionService.SelectionCount == 1 && _selectionService.PrimarySelection == item)
            {
                var component = GetComponentForSelection(containerDesigner);
                this._selectionService.SetSelectedComponents(new[] { component }, SelectionTypes.Replace);
            }
            return true;
        }

        /// <summary>
        /// Chooses what to select after a deletion. A container designer with children gives its
        /// first child whose item is active; one with an empty designer list falls through. A
        /// non-composite designer gives its own component if that is active, else null. A composite
        /// designer gives the last active item across all its container glyphs, or itself when
        /// there is none.
        /// </summary>
        private IComponent GetComponentForSelection(IDesigner designer)
        {
            if (designer is IReportItemContainerDesigner containerDesigner && containerDesigner.Designers != null)
            {
                if (containerDesigner.Designers.Count > 0)
                {
                    return containerDesigner.Designers.OfType<ReportItemDesigner>().Select(f => f.Component)
                        .FirstOrDefault(g => (g as ReportItem).IsActiveItem());
                }
            }

            var innerContainerDesigner = designer as CompositeReportItemDesignerBase;
            if (innerContainerDesigner == null)
            {
                return (designer.Component as ReportItem).IsActiveItem()
                    ? designer.Component
                    : null;
            }

            var innerContainerItems = innerContainerDesigner.ContainerGlyphs.OfType<ReportItemContainerGlyph>()
                .SelectMany(h => h.Container.ReportItems).Where(i => i.IsActiveItem()).ToList();

            return innerContainerItems.Count > 0
                ? innerContainerItems.Last()
                : innerContainerDesigner.Component;
        }

        /// <summary>
        ///  Copies all elements to the existing one-dimensional Array.
        /// </summary>
        /// <param name="array">The destination array</param>
        /// <param name="index">Index at which the copying begins.</param>
        public void CopyTo(ReportItemDesigner[] array, int index)
        {
            // Copies the child controls in their current child-index order, which is front to
            // back.
            this._layoutContainer.Controls.CopyTo(array, index);
        }

        /// <summary>
        /// Adds components and controls to the container as unowned by reusing this container.
        /// </summary>
        /// <param name="reportItems">Children items to be transferred from _reportComponentContainer to desrired one</param>
        /// <param name="location">Shift for placed items</param>
        /// <param name="delete">Determines should items be copied into container or transferred into it</param>
        /// <returns>True</returns>
        internal bool TransferItems(ReportItemCollection reportItems, Point location, bool delete)
        {
            // Moves (delete true) or copies (delete false) items into this container, placing each
            // one at its glyph's position relative to location. The first item must have a parent,
            // and its parent container's designer must exist, or nothing happens and false is
            // returned. A moved item keeps its instance and its localized resources, and a copied
            // item is a recursive clone. Afterwards the container is grown to fit, repainted if it
            // was not resized, and the selection is replaced.
            if (reportItems == null)
                throw new ArgumentNullException(nameof(reportItems));
            if (reportItems.Count == 0 || reportItems[0].Parent == null)
                return false;
            //Our reportItems collection may be copied from another ActiveReport which originally contains the items.
            //Therefore we need to use report, that contains the item, when calling TransferItems method.
            IReportItemCompositeDesigner containerDesigner = this.Host.GetParentContainerDesigner(reportItems[0]);
            if (containerDesigner == null)
                return false;
            foreach (var reportItem in reportItems)
            {
                // Null entries, items with no ReportItemDesigner, items vetoed by the
                // layout-change check and items that fail to copy are skipped without stopping the
                // loop.
                if (reportItem == null)
                    continue;
                if (!(this.Host.GetDesigner(reportItem) is ReportItemDesigner itemDesigner))
                    continue;

                // Value should be saved during deleting
                Point location1 = itemDesigner.ControlGlyph.Bounds.Location;
                ReportItem newItem;
                SerializedLocalizationResources resources = null;
                Dictionary<string, ReportItem> itemsMap = null;

                if (delete)
                {
                    newItem = reportItem;
                    if (!RaiseLayoutChanging(LayoutChangeType.ControlAdd, newItem.Name, newItem))
                        continue;

                    // It's the only way to restore compressed localization resources since they are crippled in cloned report.
                    resources = reportItem.GetSerializedLocalizationResources();
                    // The map is taken before the delete below so the resources can be applied
                    // again at 623, once the same instance has been added here.
                    itemsMap = resources.GetItemsMapForLocalizationResources(newItem);
                    // Remove original item
                    containerDesigner.Delete(reportItem);
                }
                else
                {
                    newItem = reportItem.CopyItemRecursively();
                    if (newItem == null || !RaiseLayoutChanging(LayoutChangeType.ControlAdd, newItem.Name, newItem))
                        continue;
                }

                // Converts the glyph's display position into one relative to the destination
                // origin. Example: a glyph at (120,80) and a location of (100,50) give (20,30)
                // pixels.
                var point = new Point(location1.X - location.X, location1.Y - location.Y);
                DesignPoint newDesignPoint;
                // When snapping to lines, pixels are converted to twips and then to a Length in
                // the item's original unit; otherwise the point is snapped to the grid.
                if (itemDesigner.ControlGlyph.Component.Site.GetService<IMoveResizeCapture>("Unable to retrieve IDesignSurfaceConstraintsService").IsSnappingToLine)
                {
                    var designerTwips1 = itemDesigner.ConversionService.XToDesignTwips(point.X);
                    var inches = Length.FromTwips(designerTwips1, itemDesigner.ComponentLeft.OriginalUnit);
                    var designerTwips2 = itemDesigner.ConversionService.YToDesignTwips(point.Y);
                    var inches1 = Length.FromTwips(designerTwips2, itemDesigner.ComponentTop.OriginalUnit);
                    newDesignPoint = new DesignPoint(inches, inches1);
                }
                else
                {
                    newDesignPoint = itemDesigner.ConversionService.ToGridPoint(point);
                }
                // The designer gets the last word on the final position before it is written to
                // the item.
                var rp1 = itemDesigner.ValidateComponentLocation(newDesignPoint);
                newItem.Left = rp1.Left;
                newItem.Top = rp1.Top;

                var rcDesigner =
                    this.Host.GetDesigner(_reportComponentContainer) as ReportComponentDesigner;
                // Fixed-page-layout reports pull the item back inside the container's MaximalSize.
                // Example: a maximum width of 8in, Left 7in and a width of 2in give Left 6in.
                if (rcDesigner != null && rcDesigner.Component.IsFplReport())
                {
                    var r = rcDesigner.MaximalSize;
                    if (newItem.Left + newItem.Width > r.Width)
                        newItem.Left = r.Width - newItem.Width;
                    if (newItem.Top + newItem.Height > r.Height)
                        newItem.Top = r.Height - newItem.Height;
                }
                // Give new ZIndex to item if needed
                int nextZindex = GetNextZindex(_reportComponentContainer);
                if (nextZindex > 0)
                    newItem.ZIndex = nextZindex;

                // Adding fires the item-added handler (bounds growth, undo unit, display rebuild),
                // so the designer is looked up only afterwards.
                _reportComponentContainer.ReportItems.Add(newItem);
                itemDesigner = this.Host.GetDesigner(newItem) as ReportItemDesigner;
                if (delete)
                {
                    resources.ApplyLocalizationResources(newItem, itemsMap);
                }

                if (itemDesigner != null)
                {
                    itemDesigner.SynchronizeWithDesigner();
                    // A transfer with delete is reported as a move and a copy as an add, and only
                    // for items that have a designer.
                    RaiseLayoutChanged(delete ? LayoutChangeType.ControlMove : LayoutChangeType.ControlAdd);
                }
            }

            // Once every item is placed, the children's bounding box is used to grow the
            // container. EnsureBounds returns false when it did not resize, and then the layout
            // area is invalidated explicitly.
            DesignPoint point1;
            DesignSize summarySize;
            this.GetMinimalBounds(out point1, out summarySize);
            if (this.EnsureBounds(point1, summarySize) == false && this._behaviorService != null)
            {
                // if the size of parent container has been updated then 
                // EnsureBounds invalidate the whole paren container
                // otherwise we need to invalidate explicitely
                this._behaviorService.Invalidate(this._behaviorService.ControlRectInAdornerWindow(this._layoutContainer));
            }
            if (this._selectionService != null)
            {
                this._selectionService.SetSelectedComponents(reportItems, SelectionTypes.Replace);
            }
            // Returns true after the loop even when every item was skipped.
            return true;
        }

        /// <summary>
        /// Tries to set size for an item.
        /// </summary>
        /// <param name="item">RB report item containing design information</param>
        /// <param name="point">prefered point</param>
        /// <param name="size">designer size</param>
        /// <param name="fromWizard">Item is generated inside Activereport instance</param>
        /// <returns>true if destination size fits container size; false otherwise</returns>
        private bool Add(ReportItem item, DesignPoint point, DesignSize size, bool fromWizard , bool suspendRecalc = false)
        {
            // Negative coordinates are refused. Then the layout veto runs, the position and size
            // are chosen, the item is clamped to the container, given a ZIndex and optionally
            // initialized, and only then added to the model and selected.
            if (!CanAccept(item) || point.Top < Length.Zero || point.Left < Length.Zero)
                return false;

            if (this._reportComponentContainer == null)
            {
                throw new InvalidOperationException("_reportComponentContainer is null");
            }

            if (!RaiseLayoutChanging(LayoutChangeType.ControlAdd, item.Name, item))
                return false;

            // A wizard-built item keeps the position the wizard gave it; otherwise the requested
            // point is applied.
            if (!fromWizard)
            {
                item.Left = point.Left;
                item.Top = point.Top;
            }

            var designer = Host.GetDesigner(item) as ReportItemDesigner;
            if (designer == null)
                return false;

            // Size precedence: a wizard item keeps its own size; an empty requested size falls
            // back to the designer's preferable size; otherwise the requested size is used.
            if (fromWizard)
                size = new DesignSize(item.Width, item.Height);
            else if (size == DesignSize.Empty) // If supplied size is empty, try using a value from Toolbox
                size = designer.GetPreferableComponentSize();

            // The size is clamped to the space to the right of and below the item's position
            // inside the container's MaximalSize, the same way Resize does.
            var containerDesigner = this.Host.GetDesigner(this._reportComponentContainer) as ReportComponentDesigner;
            if (containerDesigner != null)
            {
                DesignSize maxSize = containerDesigner.MaximalSize;
                var maxAvailableSize = new DesignSize(maxSize.Width - item.Left, maxSize.Height - item.Top);
                size = DesignerHelpers.RestrictAtMaxSize(designer, size, maxAvailableSize);
            }

            item.Width = size.Width;
            item.Height = size.Height;

            // Give new ZIndex to created Designer
            int nextZindex = GetNextZindex(_reportComponentContainer);
            if (nextZindex > 0)
                item.ZIndex = nextZindex;
            // Defaults are initialized only for items without a prior designer and not built by
            // the wizard, and before the item enters the collection, so the item-added handler
            // sees the initialized item.
            if (!fromWizard && suspendRecalc)
            {
                designer.InitializeComponentDefaults();
            }
            // Adding fires the item-added handler, which grows the container, records undo and
            // rebuilds the controls before the designer is selected.
            this._reportComponentContainer.ReportItems.Add(item);
            designer.Select();
            RaiseLayoutChanged(LayoutChangeType.ControlAdd);
            _selectionService?.SetSelectedComponents(new[] { item }, SelectionTypes.Replace);
            _behaviorService?.Invalidate(designer.ControlGlyph.ClipBounds);

            return true;
        }

        /// <summary>
        /// Walks the Parent chain up to null and reports whether the component or any ancestor is a
        /// PageHeaderFooter.
        /// </summary>
        private static bool IsInHeaderFooter(IReportComponent report)
        {
            if (report == null)
                return false;
            var parentIsHF = report is PageHeaderFooter;
            return parentIsHF || IsInHeaderFooter(report.Parent);
        }

        /// <summary>
        /// Returns one more than the highest ZIndex, skipping null entries, or 0 when no item has a
        /// ZIndex of 0 or more. Example: ZIndex values 0, 4 and 2 give 5.
        /// </summary>
        private static int GetNextZindex(IRdlContainer container)
        {
            int zmax = 0;

            for (int i = 0; i < container.ReportItems.Count; i++)
                if (container.ReportItems[i] != null && container.ReportItems[i].ZIndex >= zmax)
                    zmax = container.ReportItems[i].ZIndex + 1;
            return zmax;
        }

        /// <summary>
        /// Writes through the type's property descriptor and does nothing when the type has no
        /// ZIndex property.
        /// </summary>
        private static void SetZIndex(ReportItem item, int zindex)
        {
            var pd = TypeDescriptor.GetProperties(item.GetType())["ZIndex"];
            if (pd != null)
                pd.SetValue(item, zindex);
        }

        /// <summary>
        /// Bringing to front gives the item the current maximum plus one, which also applies when
        /// the item already holds the maximum. Sending to back gives it the minimum minus one; if
        /// that is negative, the item gets 0 and every other item moves up by one. Example: values
        /// 0, 1 and 2 with the item at 2: min-1 is -1, so the item becomes 0 and the others become
        /// 1 and 2.
        /// </summary>
        private static void AdjustZorder(IRdlContainer container, ReportItem changingItem, bool bToFront)
        {
            var item = changingItem;

            var zIndex = item.ZIndex;
            int newZindex = zIndex;
            if (bToFront)
            {
                // move item in front of all others
                int maxIndex = container.ReportItems.Select(d => d.ZIndex).Max();
                if (zIndex <= maxIndex)
                {
                    newZindex = maxIndex + 1;
                }
            }
            else
            {
                // move item to the back of all others
                int minIndex = container.ReportItems.Select(i => i.ZIndex).Min();
                if (zIndex >= minIndex)
                {
                    newZindex = minIndex - 1;
                    if (newZindex < 0)
                    {
                        newZindex = 0;
                        container.ReportItems.ForEach(j =>
                        {
                            if (j != item)
                                SetZIndex(j, j.ZIndex + 1);
                        });
                    }
                }
            }

            SetZIndex(item, newZindex);
        }

        /// <summary>
        /// True only when the layout control is itself a ReportComponentDesigner that suppresses
        /// validation or is in the middle of an undo; EnsureBounds(point, size) then does nothing.
        /// </summary>
        private bool SuppressValidation => this._layoutContainer is ReportComponentDesigner container && (container.SuppressValidation || container.UndoService.UndoInProgress);
        #endregion

        #region Event handling

        /// <summary>
        /// Outside host loading, grows the container to fit the new item and records an undo unit;
        /// in every case it notifies listeners and rebuilds the display.
        /// </summary>
        private void ReportItems_ItemAddedHandler(object sender, ReportItemCollectionEventArgs e)
        {
#pragma warning disable 0252
            if (e == null)
                return;
            if (!Host.Loading && e.Value != null)
            {
                var designSize = new DesignSize(e.Value.Width, e.Value.Height);
                // Fixed-size items are measured by their fixed-size glyph when one exists, not by
                // their model width and height.
                if (e.Value.IsFixedSizeApplicable())
                {
                    // _host is read directly; Host on the line above has already cached it.
                    var fixedSizeDesigner = _host.GetDesigner(e.Value) as IFixedSizeDesigner;
                    if (fixedSizeDesigner != null && fixedSizeDesigner.FixedSizeGlyph != null)
                        designSize = fixedSizeDesigner.FixedSizeGlyph.FixedSize;
                }
                 this.EnsureBounds(new DesignPoint(e.Value.Left, e.Value.Top), designSize);

                if (_undoService.CanAddUndoUnit)
                    _undoService.AddUndoUnit(new ReportItemUndoUnit(e.Value));
            }

            // The notification and rebuild also run while the host is loading.
            _notificationService.OnComponentAdded(_reportComponentContainer, e.Value);
            UpdateVisuals();
#pragma warning restore 0252
        }

        /// <summary>
        /// Records undo and notifies listeners first. Inside a transaction only this item's control
        /// is removed and the full rebuild waits for the transaction to close; otherwise the
        /// display is rebuilt at once.
        /// </summary>
        private void ReportItems_ItemRemovedHandler(object sender, ReportItemCollectionEventArgs e)
        {
            if (_undoService.CanAddUndoUnit)
                _undoService.AddUndoUnit(new ReportItemUndoUnit(e.Value, false));

            _notificationService.OnComponentRemoved(_reportComponentContainer, e.Value);
            if (Host.InTransaction)
            {
                _updateVisualsPending = true;
                // _host is already cached by the Host read just above.
                _layoutContainer.Controls.Remove(this._host.GetDesigner(e.Value) as Control);
            }
            else
            {
                UpdateVisuals();
            }
        }

        /// <summary>
        /// Runs for each removed child, including every control cleared during a rebuild, so the
        /// adorner never keeps glyphs for controls that are gone.
        /// </summary>
        private void DesignerRemoved(object sender, ControlEventArgs e)
        {
            if (_behaviorService != null)
            {
                _behaviorService.RemoveFromDefaultAdorner(e.Control as ReportComponentDesigner);
            }
        }

        /// <summary>
        /// Nested transactions close one by one; only when none is left open does the pending
        /// rebuild run, and only once per deferral.
        /// </summary>
        private void Host_TransactionClosed(object sender, DesignerTransactionCloseEventArgs e)
        {
            if (Host.InTransaction)
                return;
            if (!_updateVisualsPending)
                return;
            _updateVisualsPending = false;
            UpdateVisuals();
        }

        /// <summary>
        /// Must be paired with DetachEvents, which Dispose calls, so the container's collection and
        /// the host do not keep this instance alive.
        /// </summary>
        private void AttachEvents()
        {
            if (_reportComponentContainer.ReportItems != null)
            {
                _reportComponentContainer.ReportItems.ItemAdded += ReportItems_ItemAddedHandler;
                _reportComponentContainer.ReportItems.ItemRemoved += ReportItems_ItemRemovedHandler;
            }

            if (this._layoutContainer != null)
            {
                this._layoutContainer.ControlRemoved += DesignerRemoved;
            }
            // A new delegate for the same method and target compares equal, which lets the
            // matching -= in DetachEvents remove it.
            this.Host.TransactionClosed += new DesignerTransactionCloseEventHandler(this.Host_TransactionClosed);
        }

        /// <summary>
        /// Assumes the same container and host as AttachEvents, since Host returns the cached
        /// instance.
        /// </summary>
        private void DetachEvents()
        {
            if (_reportComponentContainer.ReportItems != null)
            {
                _reportComponentContainer.ReportItems.ItemAdded -= this.ReportItems_ItemAddedHandler;
                _reportComponentContainer.ReportItems.ItemRemoved -= this.ReportItems_ItemRemovedHandler;
            }
            if (this._layoutContainer != null)
            {
                this._layoutContainer.ControlRemoved -= DesignerRemoved;
            }
            this.Host.TransactionClosed -= new DesignerTransactionCloseEventHandler(this.Host_TransactionClosed);
        }

        #endregion

        #endregion

        #region Implementation of ICollection

        #region Properties

        public bool IsSynchronized
        {
            // Synchronization is taken from the underlying control collection.
            get { return ((ICollection) this._layoutContainer.Controls).IsSynchronized; }
        }

        public int Count
        {
            // Counts child controls, not model items.
            get { return this._layoutContainer.Controls.Count; }
        }

        #endregion

        #region Methods

        public void CopyTo(Array array, int index)
        {
            // Copies the child controls in child-index order.
            this._layoutContainer.Controls.CopyTo(array, index);
        }

        public object SyncRoot
        {
            get { return ((ICollection) this._layoutContainer.Controls).SyncRoot; }
        }

        #endregion

        #endregion

        #region Implementation of IEnumerable

        #region Methods

        public IEnumerator GetEnumerator()
        {
            // Enumerates every child control of the layout control.
            return this._layoutContainer.Controls.GetEnumerator();
        }

        #endregion

        #endregion

        #region Implementation of IDisposable

        #region Method

        /// <summary>
        /// The children are copied to an array before disposing because a disposed control leaves
        /// its parent's collection, which would change the collection during enumeration.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
                return;
            foreach (Control tmpControl in this._layoutContainer.Controls.Cast<Control>().ToArray())
            {
                tmpControl.Dispose();
            }
            this._layoutContainer.Controls.Clear();
            this.DetachEvents();

            _isDisposed = true;
        }

        #endregion

        #endregion

        #region Postion and Location calculations

        /// <summary>
        /// Returns the control's current display location, or empty when the item has no
        /// ReportItemDesigner; offSet is always empty.
        /// </summary>
        public Point GetDesignerPosition(ReportItem item, out Point offSet)
        {
            offSet = Point.Empty;
            var itemDesigner = Host.GetDesigner(item) as ReportItemDesigner;
            if (itemDesigner == null)
                return Point.Empty;
            offSet = Point.Empty;
            return itemDesigner.Location;
        }

        /// <summary>
        /// Computes the display point from the component's model coordinates, which can differ from
        /// the control's Location until the display is synchronized; offSet is always empty.
        /// </summary>
        public Point GetComponentPosition(ReportItem item, out Point offSet)
        {
            offSet = Point.Empty;
            var itemDesigner = Host.GetDesigner(item) as ReportItemDesigner;
            if (itemDesigner == null)
                return Point.Empty;
            offSet = Point.Empty;
            return itemDesigner.ConversionService.ToDisplayPoint(itemDesigner.ComponentLeft, itemDesigner.ComponentTop);
        }

        /// <summary>
        /// Updates report item position and/or size in the successor's container.
        /// </summary>
        /// <param name="item">Specifies the report item for which llocation of the corresponding design element has to be adjusted.</param>
        /// <param name="point">true to updates Left and Top values; false otherwise</param>
        /// <param name="size">true to updates Width and Height values; false otherwise</param>
        public void RePositionInContainer(ReportItem item, bool point, bool size)
        {
            // Acts only when the item is in this container's model, has a ReportItemDesigner and
            // that designer is hosted here; the other parts of the bounds are kept as they are.
            ReportItemDesigner designer;
            if (_reportComponentContainer.ReportItems.Contains(item) 
                && (Host.GetDesigner(item) is ReportItemDesigner r)
                && _layoutContainer.Controls.Contains(designer = r))
            {
                var bounds = designer.Bounds;
                if (point)
                {
                    bounds.Location = designer.ConversionService.ToDisplayPoint(designer.ComponentLeft, designer.ComponentTop);
                }
                if (size)
                {
                    bounds.Size = designer.ConversionService.ToDisplaySize(designer.ComponentWidth, designer.ComponentHeight);
                }

                designer.Bounds = bounds;
            }
        }

        /// <summary>
        /// Replaces item with a new one
        /// </summary>
        /// <param name="oldInstance">Item to be replaced</param>
        /// <param name="newItem">Item to be pinned on</param>
        public void ReplaceItem(ReportItem oldInstance, ReportItem newItem)
        {
            // Either argument may be null, giving a pure insert or a pure removal. The old item
            // must belong to this container, or ArgumentException is thrown.
            if (oldInstance != null)
            {
                if (!_reportComponentContainer.ReportItems.Contains(oldInstance))
                {
                    throw new ArgumentException(@"Container doesn't have the specified instance", nameof(oldInstance));
                }
                _reportComponentContainer.ReportItems.Remove(oldInstance);

                // Localized resources are kept only when the new item has the same type and name.
                // Example: replacing a textbox with a textbox of the same name keeps them, and a
                // rename removes them.
                var removeResources = newItem == null ||
                                      oldInstance.GetType() != newItem.GetType() ||
                                      oldInstance.Name != newItem.Name;

                if (Host.GetDesigner(oldInstance) is ILocalizationResources designer && !removeResources)
                {
                    // When resources are kept, destruction runs under the designer's resource
                    // lock.
                    designer.RunActionWithLockResource(() =>
                    Host.DestroyRecursively(oldInstance, null, removeResources));
                }
                else
                {
                    Host.DestroyRecursively(oldInstance, null, removeResources);
                }
            }
            if (newItem != null)
            {
                // The new item is sited before it is added, so the item-added handler can find its
                // designer.
                Host.SiteReportComponent(newItem);
                _reportComponentContainer.ReportItems.Add(newItem);
            }
        }

        /// <summary>
        /// Grows the container to the bounding box of its children, starting at their top-left
        /// corner.
        /// </summary>
        internal void ValidateBounds()
        {
            DesignPoint point;
            DesignSize summarySize;
            this.GetMinimalBounds(out point, out summarySize);
            this.EnsureBounds(point, summarySize);
        }

        internal void EnsureBounds()
        {
            DesignPoint point;
            DesignSize summarySize;
            this.EnsureBounds(out point, out summarySize);
        }

        /// <summary>
        /// Works out the size needed to hold every child, starting from the container's own
        /// rectangle when it is a report item, and asks the container designer to ensure it. Nested
        /// container designers are handled first through their own collection, so sizes grow from
        /// the bottom up. Example: a summary of 4in x 2in and a child at (3in, 1in) of size 2in x
        /// 0.5in give a width of 5in, while the height stays 2in. The outputs are set even when
        /// there is no container designer.
        /// </summary>
        internal void EnsureBounds(out DesignPoint point, out DesignSize summarySize)
        {
            if (_reportComponentContainer is ReportItem rptItem)
            {
                point = new DesignPoint(rptItem.Left, rptItem.Top);
                summarySize = new DesignSize(rptItem.Width, rptItem.Height);
            }
            else
            {
                point = new DesignPoint();
                summarySize = new DesignSize();
            }

            ReportComponentDesigner containerDesigner =
                this.Host.GetDesigner(this._reportComponentContainer) as ReportComponentDesigner;
            if (containerDesigner == null) return;


            foreach (var item in _reportComponentContainer.ReportItems)
            {
                DesignPoint itemPoint;
                DesignSize itemSize;
                var containerdesigner = this.Host.GetDesigner(item);
                if (containerdesigner is IReportItemContainerDesigner innerContainerDesigner && innerContainerDesigner.Designers != null)
                {
                    innerContainerDesigner.Designers.EnsureBounds(out itemPoint, out itemSize);
                }
                else
                {
                    itemPoint = new DesignPoint(item.Left, item.Top);
                    itemSize = new DesignSize(item.Width, item.Height);
                }

                if (summarySize.Width < itemPoint.Left + itemSize.Width
                    || summarySize.Height < itemPoint.Top + itemSize.Height)
                {
                    summarySize = new DesignSize(
                        summarySize.Width >= itemPoint.Left + itemSize.Width
                            ? summarySize.Width
                            : itemPoint.Left + itemSize.Width,
                        summarySize.Height >= itemPoint.Top + itemSize.Height
                            ? summarySize.Height
                            : itemPoint.Top + itemSize.Height);
                }
            }

            containerDesigner.EnsureBounds(summarySize);
        }

        internal bool EnsureBounds(DesignPoint point, DesignSize summarySize)
        {
            // No growth happens during suppressed validation or undo, for a container with no
            // parent, for a designer that is not a container, or when the glyph behavior forbids
            // auto-resize. False then tells callers that nothing was resized.
            if (SuppressValidation)
                return false;

            if (this._reportComponentContainer.Parent == null) return false;

            var containerDesigner =
                this.Host.GetDesigner(this._reportComponentContainer) as ReportComponentDesigner;

            // Triple check for container as children container was sometimes checked, as Composite, but wasn't
            if (!(containerDesigner is IReportItemContainerDesigner) || containerDesigner is ReportItemDesigner && containerDesigner.ControlGlyph != null && containerDesigner.ControlGlyph.Behavior != null && !containerDesigner.ControlGlyph.Behavior.CanAutoResizeGlyph(containerDesigner.ControlGlyph))
                return false;

            // Negative sizes are clamped to zero in twips and converted back to the original unit.
            // Example: Top 1in and a height of -0.5in give a height of 1in.
            var containerHeight = point.Top + Length.FromTwips(Math.Max(0, summarySize.Height.ToTwips()), summarySize.Height.OriginalUnit);
            var containerWidth = point.Left + Length.FromTwips(Math.Max(0, summarySize.Width.ToTwips()), summarySize.Width.OriginalUnit);

            return containerDesigner.EnsureBounds(containerWidth, containerHeight);
        }

        /// <summary>
        /// Grows this container to cover a child's extent and passes the new size up the chain of
        /// report-item containers. It uses the same guards as EnsureBounds but has no suppression
        /// check.
        /// </summary>
        internal void NotifyChildBoundsUpdate(ReportItem item, DesignPoint point, DesignSize summarySize)
        {
            if (this._reportComponentContainer.Parent == null) return;
            var containerDesigner =
                this.Host.GetDesigner(this._reportComponentContainer) as ReportComponentDesigner;

            // Triple check for container as children container was sometimes checked, as Composite, but wasn't
            if (!(containerDesigner is IReportItemContainerDesigner) ||  containerDesigner is ReportItemDesigner && (containerDesigner.ControlGlyph != null && containerDesigner.ControlGlyph.Behavior != null && !containerDesigner.ControlGlyph.Behavior.CanAutoResizeGlyph(containerDesigner.ControlGlyph))) 
                return;

            var childBottom = point.Top + Length.FromTwips(Math.Max(0, summarySize.Height.ToTwips()), summarySize.Height.OriginalUnit);
            var childRight = point.Left + Length.FromTwips(Math.Max(0, summarySize.Width.ToTwips()), summarySize.Width.OriginalUnit);
            // Do nothing if container is oversized for nested item
            if (containerDesigner.ComponentHeight >= childBottom && containerDesigner.ComponentWidth >= childRight)
                return;
            // Each dimension takes the larger of the current size and the child's extent. Example:
            // a 3in x 2in container with a child reaching bottom 2.5in and right 1in becomes 3in x
            // 2.5in.
            var height = containerDesigner.ComponentHeight < childBottom ? childBottom : containerDesigner.ComponentHeight;
            var width = containerDesigner.ComponentWidth < childRight ? childRight : containerDesigner.ComponentWidth;

            // summarySize is reassigned so the parent receives this container's new size, not the
            // child's.
            containerDesigner.SetShadowProperty("ComponentSize", summarySize = new DesignSize(width, height));

            // Notify parent that its child container changed its size
            if (!(this._reportComponentContainer is ReportItem selfAsChild)) return;
            // The parent designer is looked up through the model parent first and falls back to
            // the designer's control parent.
            var parentDesigner = this.Host.GetDesigner(selfAsChild.Parent) as IReportItemCompositeDesigner ?? containerDesigner.Parent as IReportItemCompositeDesigner;
            parentDesigner?.NotifyChildBoundsUpdate(selfAsChild, new DesignPoint(selfAsChild.Left, selfAsChild.Top), summarySize);
        }

        /// <summary>
        /// Enlarges a rectangle given in the layout control's parent coordinates so it covers every
        /// child control, and never shrinks it. Example: with the layout at (0,0), bounds
        /// (10,10,50,50) and a children box (5,20,40,80) give X 5 with width 55, and then height
        /// 90, so the result is (5,10,55,90).
        /// </summary>
        internal Rectangle EnsureFitMinimalDesignersBounds(Rectangle bounds)
        {
            if (_layoutContainer.Controls.Count == 0)
                return bounds;
            Rectangle minDesignerBounds = this.GetMinimumDesignersBounds();
            var containerBounds = new Rectangle(bounds.Location, bounds.Size);
            containerBounds.Offset(-this._layoutContainer.Left, -this._layoutContainer.Top);

            if (containerBounds.Left > minDesignerBounds.Left ||
                containerBounds.Top > minDesignerBounds.Top)
            {
                if (containerBounds.Left > minDesignerBounds.Left)
                {
                    containerBounds.Width += containerBounds.Left - minDesignerBounds.Left;
                    containerBounds.X = minDesignerBounds.Left;
                }

                if (containerBounds.Top > minDesignerBounds.Top)
                {
                    containerBounds.Height += containerBounds.Top - minDesignerBounds.Top;
                    containerBounds.Y = minDesignerBounds.Top;
                }
            }

            if (containerBounds.Right < minDesignerBounds.Right) containerBounds.Width = minDesignerBounds.Right -
                                                                                         containerBounds.Left;
            if (containerBounds.Bottom < minDesignerBounds.Bottom)
                containerBounds.Height = minDesignerBounds.Bottom - containerBounds.Top;
            containerBounds.Offset(this._layoutContainer.Left, this._layoutContainer.Top);

            return containerBounds;
        }

        /// <summary>
        /// Computes the children's bounding box in model units, using the fixed size where it
        /// applies. For a negative width or height the two edges swap roles, so the item still
        /// contributes its real extent; for example, Left 2in with a width of -1in covers 1in to
        /// 2in. Undefined lengths mean no value yet, and with no items all four outputs keep their
        /// initial values.
        /// </summary>
        private void GetContainedItemsBounds(out Length rangeLeft, out Length rangeRight, out Length rangeTop, out Length rangeBottom)
        {
            rangeLeft = new Length();
            rangeRight = new Length();
            rangeTop = new Length();
            rangeBottom = new Length();

            foreach (ReportItem item in this._reportComponentContainer.ReportItems)
            {
                var size = item.IsFixedSizeApplicable()
                    ? item.GetFixedSize(new DesignSize(item.Width, item.Height))
                    : new DesignSize(item.Width, item.Height);

                if (size.Width.ToTwips() >= 0)
                {
                    if (rangeLeft.IsUndefined || rangeLeft > item.Left)
                    {
                        rangeLeft = item.Left;
                    }

                    if (rangeRight.IsUndefined || item.Left + size.Width > rangeRight)
                    {
                        rangeRight = item.Left + size.Width;
                    }
                }
                else
                {
                    if (rangeLeft.IsUndefined || item.Left + size.Width < rangeLeft)
                    {
                        rangeLeft = item.Left + size.Width;
                    }

                    if (rangeRight.IsUndefined || item.Left > rangeRight)
                    {
                        rangeRight = item.Left;
                    }
                }

                if (size.Height.ToTwips() >= 0)
                {
                    if (rangeTop.IsUndefined || rangeTop > item.Top)
                    {
                        rangeTop = item.Top;
                    }
                    if (rangeBottom.IsUndefined || item.Top + size.Height > rangeBottom)
                    {
                        rangeBottom = item.Top + size.Height;
                    }
                }
                else
                {
                    if (rangeTop.IsUndefined || item.Top + size.Height < rangeTop)
                    {
                        rangeTop = item.Top + size.Height;
                    }
                    if (rangeBottom.IsUndefined || item.Top > rangeBottom)
                    {
                        rangeBottom = item.Top;
                    }
                }
            }
        }

        /// <summary>
        /// Calculate necessary position and size for its parent container to fit the manipulated report item.
        /// </summary>
        /// <param name="point">Report item's location</param>
        /// <param name="size">Report item's size</param>
        internal void GetMinimalBounds(out DesignPoint point, out DesignSize size)
        {
            // Example: children spanning 1in to 4in horizontally and 0.5in to 2in vertically give
            // the point (1in, 0.5in) and the size 3in x 1.5in.
            GetContainedItemsBounds(out var rangeLeft, out var rangeRight, out var rangeTop, out var rangeBottom);
            point = new DesignPoint(rangeLeft, rangeTop);
            size = new DesignSize(rangeRight - rangeLeft, rangeBottom - rangeTop);
        }

        internal DesignSize GetMinimalContainerSize()
        {
            // Measures from the container's origin rather than from the top-left child, so items
            // at (1in, 0.5in) reaching right 4in and bottom 2in need 4in x 2in.
            GetContainedItemsBounds(out _, out var right, out _, out var bottom);
            return new DesignSize(right, bottom);
        }

        /// <summary>
        /// Returns the pixel bounding box of the child controls, with -1 marking an edge not yet
        /// set; with no children an empty rectangle is returned.
        /// </summary>
        internal Rectangle GetMinimumDesignersBounds()
        {
            if (_layoutContainer.Controls.Count == 0)
                return new Rectangle();

            int left = -1;
            int top = -1;
            int right = -1;
            int bottom = -1;
            foreach (Control ctyCtrl in this._layoutContainer.Controls)
            {
                if (left < 0 || left > ctyCtrl.Left)
                    left = ctyCtrl.Left;
                if (top < 0 || top > ctyCtrl.Top)
                    top = ctyCtrl.Top;
                if (right < 0 || ctyCtrl.Left + ctyCtrl.Width > right)
                    right = ctyCtrl.Left + ctyCtrl.Width;
                if (bottom < 0 || ctyCtrl.Top + ctyCtrl.Height > bottom)
                    bottom = ctyCtrl.Top + ctyCtrl.Height;
            }
            return new Rectangle(left, top, right - left, bottom - top);
        }

        /// <summary>
        /// Moves only the display locations; the model coordinates are untouched, so a later
        /// UpdateContainedItemVisuals or RePositionInContainer puts the controls back where the
        /// model says.
        /// </summary>
        internal void Offset(Point offsetPoint)
        {
            foreach (Control ctrl in this._layoutContainer.Controls)
            {
                if (ctrl != null)
                    ctrl.Location = new Point(ctrl.Location.X + offsetPoint.X, ctrl.Location.Y + offsetPoint.Y);
            }
        }

        #endregion

    }
}
