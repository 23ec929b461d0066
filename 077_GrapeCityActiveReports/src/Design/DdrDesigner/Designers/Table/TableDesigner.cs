/*
 * Provides design-time support for a table report item. It builds a default table of three columns
 * and one header, detail and footer row, and derives a minimal size from the cell designers. Drops
 * and new items are routed into grid cells, and a selection of the table is narrowed to a selected
 * cell, column or row component. Table settings are exposed to the property grid and passed
 * through to the report item. Initialize creates the GridController, the internal designer and the
 * selection and size subscriptions, and Dispose releases them, so members that use the grid
 * controller without a null check need Initialize to have run first. The column and resize events
 * keep their handler lists with lock-free compare-and-swap accessors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Internal;
using System.Collections;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    using FplOnlyAttribute = GrapeCity.ActiveReports.PageReportModel.FplOnlyAttribute;
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]

    internal sealed partial class TableDesigner :
        ReportItemDesigner,
        IReportItemCompositeDesigner,
        IDesigner,
        IGridDesigner,
        IComponentUpdateProvider,
        IFixedSizeDesigner,
        IWizardProvider,
        ILocalizationResources
    {
        #region Declarations

        /// <summary>
        /// Set at the end of a Dispose call. A later call returns at once, without calling
        /// base.Dispose again.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Style properties of grid
        /// </summary>
        static readonly Styles[] StylesArray = new Styles[]{
                                                               Styles.BackgroundColor, Styles.BackgroundImage, Styles.BorderColor,
                                                               Styles.BorderStyle,Styles.BorderWidth,Styles.Font, Styles.Padding, Styles.Format, Styles.TextDecoration,
                                                               Styles.TextAlign, Styles.VerticalAlign, Styles.Color, Styles.Direction, Styles.WritingMode,
                                                               Styles.Language, Styles.UnicodeBiDi, Styles.Calendar, Styles.NumeralLanguage, Styles.NumeralVariant, Styles.StyleName
                                                          };

        /// <summary>
        /// Handed to the OnResized listeners by DesignerSizeChangedHandler each time the designer
        /// size changes.
        /// </summary>
        private IList<Length> _columnWidths;
        /// <summary>
        /// Its Count divides the component height in InitializeComponentDefaults, where it is read
        /// right after InitializeGridAdapter, so it must not be null by then.
        /// </summary>
        private IList<Length> _rowHeights;

        /// <summary>
        /// Grid designer
        /// </summary>
        GridController gridUI;
        /// <summary>
        /// True if we are initializing grid default glphs
        /// </summary>
        bool initializingDefaultGlyph;

        private Size _actualComponentSize;
        /// <summary>
        /// When this or tableRows is null, MinimalSize calls InitializeColumnsAndRows(false, false)
        /// before it reads any cells.
        /// </summary>
        internal TableColumn[] tableColumns;
        internal TableRow[] tableRows;
        /// <summary>
        /// Cleared, but not replaced, when the designer is disposed with disposing set to true.
        /// </summary>
        private IDictionary rowHeaderImages;
        private TableCells cells;
        private ComponentUpdate _componentUpdate;

        #endregion

        #region Events

        #region AddedColumn event

        /// <summary>
        /// Backing delegate for OnAddedColumn. It is changed only through the compare-and-swap
        /// loops below, so it is null while nobody is subscribed.
        /// </summary>
        private AddedColumnHandler addedColumnListeners;
        /// <summary>
        /// Occurs when adding column to the table
        /// </summary>
        public event AddedColumnHandler OnAddedColumn
        {
            // Combines the handler into a snapshot of the field and publishes the result only if
            // the field still holds that snapshot. If another thread changed the field in between,
            // CompareExchange returns a different value and the loop retries, so no concurrent
            // subscription is lost.
            add
            {
                AddedColumnHandler original;
                AddedColumnHandler check;
                do
                {
                    original = addedColumnListeners;
                    var combined = Delegate.Combine(original, value) as AddedColumnHandler;
                    check = Interlocked.CompareExchange(ref addedColumnListeners, combined, original);
                }
                while (check != original);
            }
            // Mirrors the add accessor with Delegate.Remove. Removing the last handler yields
            // null, which puts the field back to its unsubscribed state.
            remove
            {
                AddedColumnHandler original;
                AddedColumnHandler check;
                do
                {
                    original = addedColumnListeners;
                    var removed = Delegate.Remove(original, value) as AddedColumnHandler;
                    check = Interlocked.CompareExchange(ref addedColumnListeners, removed, original);
                }
                while (check != original);
            }
        }

        #endregion

        #region RemovedColumn event

        /// <summary>
        /// Backing delegate for OnRemovedColumn. It uses the same lock-free add and remove pattern
        /// as the added-column event.
        /// </summary>
        private RemovedColumnHandler columnRemovedHandler;
        /// <summary>
        /// Occurs when column is removed from the table
        /// </summary>
        public event RemovedColumnHandler OnRemovedColumn
        {
            // Retries until CompareExchange sees the field unchanged since it was read, so racing
            // subscribers cannot overwrite each other.
            add
            {
                RemovedColumnHandler original;
                RemovedColumnHandler check;
                do
                {
                    original = columnRemovedHandler;
                    var combined = Delegate.Combine(original, value) as RemovedColumnHandler;
                    check = Interlocked.CompareExchange(ref columnRemovedHandler, combined, original);
                }
                while (check != original);
            }
            // Delegate.Remove leaves the list unchanged when the handler was never added, and the
            // swap still succeeds.
            remove
            {
                RemovedColumnHandler original;
                RemovedColumnHandler check;
                do
                {
                    original = columnRemovedHandler;
                    var removed = Delegate.Remove(original, value) as RemovedColumnHandler;
                    check = Interlocked.CompareExchange(ref columnRemovedHandler, removed, original);
                }
                while (check != original);
            }
        }

        #endregion

        #region Resized event

        /// <summary>
        /// Invoked with _columnWidths from DesignerSizeChangedHandler whenever the designer's
        /// SizeChanged event fires.
        /// </summary>
        private ResizedTableHandler resizedTableListeners;
        /// <summary>
        /// Occurs when table is resized
        /// </summary>
        public event ResizedTableHandler OnResized
        {
            // Uses the same compare-and-swap retry as the column events, so concurrent
            // subscriptions all land.
            add
            {
                ResizedTableHandler original;
                ResizedTableHandler check;
                do
                {
                    original = resizedTableListeners;
                    var combined = Delegate.Combine(original, value) as ResizedTableHandler;
                    check = Interlocked.CompareExchange(ref resizedTableListeners, combined, original);
                }
                while (check != original);
            }
            // A handler that was added twice is removed once per call, because Delegate.Remove
            // drops only its last occurrence.
            remove
            {
                ResizedTableHandler original;
                ResizedTableHandler check;
                do
                {
                    original = resizedTableListeners;
                    var removed = Delegate.Remove(original, value) as ResizedTableHandler;
                    check = Interlocked.CompareExchange(ref resizedTableListeners, removed, original);
                }
                while (check != original);
            }
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Get the current internal designer for table
        /// </summary>
        internal TableInternalDesigner InternalDesigner { get; private set; }

        /// <summary>Gets an instance of the DesignerHost interface. </summary>
        /// <returns>An instance of the <see cref="T:System.ComponentModel.Design.IDesignerHost"></see> interface.</returns>
        internal IDesignerHost Host
        {
            // Resolved through GetDesignerHost on every read and never cached in a field.
            get { return GetDesignerHost(); }
        }

        #endregion

        #region Fixed Size

        /// <summary>
        /// Returns null while gridUI is null, which is before Initialize and after Dispose.
        /// </summary>
        FixedSizeGlyph IFixedSizeDesigner.FixedSizeGlyph => gridUI?.FixedSizeGlyph;

        DesignPoint IFixedSizeDesigner.CurrentLocation => CurrentLocation;

        #endregion

        #region Wizard support

        /// <summary>
        /// Chooses which panel CreateWizard builds. Its private setter is the only way to change
        /// it.
        /// </summary>
        private SmartPanelPage SmartPanelTarget { get; set; }

        /// <summary>
        /// Passed on only when the TableGroups page is built.
        /// </summary>
        internal int SelectedGroupIndex { get; set; }
        
        public IWizardNavigator CreateWizard()
        {
            // Any value without a case, including the enum's default, falls through to the main
            // panel.
            switch (SmartPanelTarget)
            {
                case SmartPanelPage.ActionPage:
                    return TableSmartPanelBuilder.BuildTableRowActionSmartPanel(this);
                case SmartPanelPage.TableGroups:
                    return TableSmartPanelBuilder.BuildTableGroupsSmartPanel(this, SelectedGroupIndex);
                case SmartPanelPage.DetailGroup:
                    return TableSmartPanelBuilder.BuildDetailGroupSmartPanel(this);
                case SmartPanelPage.Filters:
                    return TableSmartPanelBuilder.BuildFiltersSmartPanel(this);
                default: return TableSmartPanelBuilder.BuildMainSmartPanel(this);
            }
        }

        #endregion

        #region Synchronization

        /// <summary>
        /// Allows to update the behavior when its container was resized.
        /// </summary>
        internal override void SynchronizeWithDesigner(bool isResized)
        {
            // All synchronization is delegated to the grid UI. The isResized flag is passed
            // through unchanged.
            SynchronizeGridUIWithDesigner(isResized);
        }

        /// <summary>
        /// Gets the reference to table report item
        /// </summary>
        internal GrapeCity.ActiveReports.PageReportModel.Table ReportItem
        {
            get
            {
                // The as-cast yields null when the base report item is not a table, rather than
                // throwing.
                return base.ReportItem as GrapeCity.ActiveReports.PageReportModel.Table;
            }
        }

        #endregion

        #region Glyph

        /// <summary>
        /// Returns control glyph
        /// </summary>
        public override Glyph ControlGlyph
        {
            get
            {
                // Before Initialize and after Dispose there is no grid controller, so there is no
                // glyph to return.
                if (gridUI == null)
                    return null;
                // Re-entrancy guard. If gridUI.ControlGlyph reads this property again while
                // building the glyph, the nested read returns null instead of recursing.
                if (initializingDefaultGlyph)
                    return null;

                initializingDefaultGlyph = true;
                try
                {
                    return gridUI.ControlGlyph;
                }
                finally
                {
                    // Reset in finally so that an exception from the grid controller cannot leave
                    // the guard stuck and make every later read return null.
                    initializingDefaultGlyph = false;
                }
            }
        }

        internal Glyph GetControlGlyph()
        {
            // Unlike ControlGlyph, this does not check gridUI for null. It therefore needs the
            // designer to be initialized and not yet disposed.
            return gridUI.GetControlGlyph();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Runs once for the type. When the global culture service exists, it registers that
        /// service's default table width and height as the preferred initial size. Otherwise no
        /// preference is registered.
        /// </summary>
        static TableDesigner()
        {
            var culture = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            if (culture != null)
            {
                culture.AddPreferableComponentSize(
                    typeof(TableDesigner),
                    new DesignSize(
                        culture.TableDefaultWidth, culture.TableDefaultHeight));
            }
        }

        /// <summary>
        /// Obtained from the component's site in Initialize. It is kept so that Dispose can detach
        /// SelectionChangedCallback from the same instance.
        /// </summary>
        private CoreNotificationService notificationService = null;

        #endregion

        /// <summary>
        /// The minimal width is the widest row of cells: cells are grouped by their first row, each
        /// cell's minimal width is summed within the group, and the largest sum wins. A cell whose
        /// designer reports zero contributes GridUIMinCellSize width times the columns it spans.
        /// For example, a zero-width cell spanning 2 columns with a 360-twip minimum cell gives
        /// 720, and a neighbor reporting 500 raises that row to 1220. The height is computed the
        /// same way with columns and rows swapped. With no cells, both are 0.
        /// </summary>
        protected internal override DesignSize MinimalSize
        {
            get
            {
                // Lazily builds the column and row arrays on first use, so the cell enumeration
                // below has data to work on.
                if (this.tableColumns == null || this.tableRows == null)
                    this.InitializeColumnsAndRows(false, false);

                // This local shadows the gridUI field. It is this designer seen through its own
                // IGridDesigner interface, not the GridController.
                var gridUI = this as IGridDesigner;

                var width = gridUI.Cells.Any() ? gridUI.Cells.GroupBy(a => a.FirstRow).Select(a => a.Sum(b => b.NumberOfColumns != 1 ? b.Designer.MinimalSize.Width.ToTwips() == 0 ? DesignerCultureService.GridUIMinCellSize.Width.ToTwips() * b.NumberOfColumns : b.Designer.MinimalSize.Width.ToTwips() : b.Designer.MinimalSize.Width.ToTwips() == 0 ? DesignerCultureService.GridUIMinCellSize.Width.ToTwips() : b.Designer.MinimalSize.Width.ToTwips())).Max() : 0;
                var height = gridUI.Cells.Any() ? gridUI.Cells.GroupBy(a => a.FirstColumn).Select(a => a.Sum(b => b.NumberOfRows != 1 ? b.Designer.MinimalSize.Height.ToTwips() == 0 ? DesignerCultureService.GridUIMinCellSize.Height.ToTwips() * b.NumberOfRows : b.Designer.MinimalSize.Height.ToTwips() : b.Designer.MinimalSize.Height.ToTwips() == 0 ? DesignerCultureService.GridUIMinCellSize.Height.ToTwips() : b.Designer.MinimalSize.Height.ToTwips())).Max() : 0;

                // The twip totals are converted back into the unit of the minimal cell height, so
                // both dimensions share one unit.
                var unit = DesignerCultureService.GridUIMinCellSize.Height.OriginalUnit;
                var minimalSize = new DesignSize(
                    Length.FromTwips(width, unit),
                    Length.FromTwips(height, unit));
                // A table inside a parent is capped at the parent's maximal size. A top-level
                // table gets the raw minimum.
                return Parent == null ? minimalSize : DesignerHelpers.RestrictAtMaxSize(minimalSize, Parent.MaximalSize);
            }
        }

        #region InitializeComponentDefaults -->

        #region Private fields

        /// <summary>
        /// Number of columns a newly created table receives in InitializeComponentDefaults.
        /// </summary>
        private const int defaultColumns = 3;

        #endregion

        #region Initiliazation

        /// <summary>
        /// Initializes component default properties. 
        /// </summary>
        public override void InitializeComponentDefaults()
        {
            // The base defaults run first, so ComponentWidth and ComponentHeight already hold the
            // initial size when they are divided below.
            base.InitializeComponentDefaults();

            // Each of the three sections gets exactly one row. The height assignment below writes
            // only row 0 of each section, which relies on that.
            ReportItem.Header = new Header();
            ReportItem.Header.TableRows.Add(CreateDefaultRow());
            ReportItem.Details = new Details();
            ReportItem.Details.TableRows.Add(CreateDefaultRow());
            ReportItem.Footer = new Footer();
            ReportItem.Footer.TableRows.Add(CreateDefaultRow());

            for (int i = 0; i < defaultColumns; i++)
                ReportItem.TableColumns.Add(new TableColumn());
            // Must run after the rows and columns exist and before _rowHeights is read below.
            InitializeGridAdapter();

            // With a zero width, the columns keep whatever width new TableColumn objects have, and
            // the heights and the grid update are skipped as well.
            if (ComponentWidth.IsZero)
                return;

            // The width is split evenly: for example, 4320 twips over 3 columns gives 1440 twips
            // per column, written back in the component's original unit.
            var columnWidth = ComponentWidth.ToTwips() / ReportItem.TableColumns.Count;
            foreach (var col in ReportItem.TableColumns)
            {
                col.Width = Length.FromTwips(columnWidth, ComponentWidth.OriginalUnit);
            }

            // Guards the division. If the list holds three entries, a height of 1440 twips gives
            // each row 480 twips.
            if (_rowHeights.Count != 0)
            {
                var rowHeight = ComponentHeight.ToTwips() / _rowHeights.Count;

                var height = Length.FromTwips(rowHeight, ComponentHeight.OriginalUnit);
                ReportItem.Header.TableRows[0].Height = height;
                ReportItem.Details.TableRows[0].Height = height;
                ReportItem.Footer.TableRows[0].Height = height;
            }

            // Called once the column widths and row heights are written, so the grid adapter sees
            // the final values.
            UpdateGridAdapter(false);
        }

        #endregion Initiliazation

        #endregion -->

        #region OnComponentChanged region -->

        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
        {
            // The grid adapter is resynchronized only for changes to this table's own component,
            // and only for members that GetSynchSize flags. The fixed-size area is invalidated for
            // every change.
            if (ce != null && ce.Component == Component && DesignerHelpers.GetSynchSize(ce.Member))
                UpdateGridAdapter(isResized: false);
            InvalidateFixedSizeArea(ce, Component);
            base.OnComponentChanged(sender, ce);
        }

        /// <summary>
        /// Every table edit opens its transaction with complete serialization, as
        /// StartTableTransaction does.
        /// </summary>
        private void StartTransaction()
        {
            StartTableTransaction();
        }

        internal void StartTableTransaction()
        {
            // CompleteSerialization is the option every table transaction started here uses.
            StartTransaction(TransactionOption.CompleteSerialization);
        }

        #endregion OnComponentChanged region -->

        #region Class init/dispose region -->

        /// <summary>
        /// Forwarded only when the grid controller exists, which is after Initialize and before
        /// Dispose.
        /// </summary>
        internal override void OnControlGlyphInitialized()
        {
            if (gridUI != null)
                gridUI.OnContainerInitialized();
        }

        #endregion -->

        #region Initilization (public only)

        /// <summary>
        /// Initializes a new instance of the TableDesigner class.
        /// </summary>
        public TableDesigner()
        {

        }

        #endregion

        #region Initialize/dispose region -->

        /// <summary>
        /// Initializes the designer properties. 
        /// </summary>
        public override void Initialize(IComponent c)
        {
            // The base initialization must run first, because ReportItem and the services used
            // below come from it. The component must also be sited, since its Site.Name is read
            // next.
            base.Initialize(c);
            AccessibleName = c.Site.Name;
            AddShadowProxies(c);

            DatasetParametersDesigner<GrapeCity.ActiveReports.PageReportModel.Table> datasetParameterDesigner = new DatasetParametersDesigner<GrapeCity.ActiveReports.PageReportModel.Table>(ReportItem);
            // Property descriptors of the dataset parameters designer are taken over so that they
            // appear on this designer.
            GrabProperties(datasetParameterDesigner);

            InternalDesigner = new TableInternalDesigner(ReportItem);
            // The internal designer created for this table contributes its properties in the same
            // way.
            GrabProperties(InternalDesigner);

            notificationService = c.Site.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
            // Selection narrowing works only when the site provides the notification service.
            // Without it the callback is never attached.
            if (notificationService != null)
            {
                notificationService.SelectionChanged += SelectionChangedCallback;
            }

            this.ActionLists.Add(new TableActionList(this));

            // The grid controller is created last, after the properties and action list are set
            // up, and it receives this designer.
            gridUI = new GridController(this);

            SizeChanged += DesignerSizeChangedHandler;
        }

        private void DesignerSizeChangedHandler(object sender, EventArgs e)
        {
            // Does nothing when no OnResized listener is attached. Listeners receive the current
            // column width list.
            resizedTableListeners?.Invoke(_columnWidths);
        }

        /// <summary>
        /// Ensures that component selection in the designer surface correlation with report explorer an properties window
        /// </summary>
        /// <remarks>Called when <see cref="ICoreSelectionTrackService.SelectionChanged"/> is raised
        /// on design surface that hosts table components.
        /// Makes selection of table cell content if the table component associated with designer if the cell content is not selected yet,
        /// because component of the cell moves into selection automaticaly (see <see cref="ICoreSelectionTrackService.GetComponentSelected(object)"/>)</remarks>
        private void SelectionChangedCallback(object sender, EventArgs ev)
        {
            // Narrows the selection only while the table itself is selected. It then checks cells,
            // columns and rows in that order, and each match replaces the whole selection with
            // that one component.
            var srvSelTrack = this.SelectionService;
            var gridUI = this as IGridDesigner;

            // If the table is not part of the selection, the selection is left untouched.
            if (!srvSelTrack.GetComponentSelected(this.ReportItem))
                return;

            foreach (var cell in gridUI.Cells)
            {
                var component = cell.Designer.Component;
                if (srvSelTrack.GetComponentSelected(component))
                {
                    srvSelTrack.SetSelectedComponents(new object[] { component });
                }
            }

            // Column components are looked up by index over the current column width count.
            for (int i = 0; i < gridUI.ColumnWidths.Count; ++i)
            {
                var component = gridUI.GetComponentForColumn(i);
                if (SelectionService.GetComponentSelected(component) == true)
                {
                    srvSelTrack.SetSelectedComponents(new object[] { component });
                }
            }

            // Row components are handled like columns, by index over the row height count.
            for (int i = 0; i < gridUI.RowHeights.Count; ++i)
            {
                var component = gridUI.GetComponentForRow(i);
                if (SelectionService.GetComponentSelected(component) == true)
                {
                    srvSelTrack.SetSelectedComponents(new object[] { component });
                }
            }
        }

        /// <summary>
        /// Dispose lists
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the first call does any work. Later calls return before reaching base.Dispose.
            if (_isDisposed)
                return;
            try
            {
                if (disposing)
                {
                    // The grid controller is disposed and the field cleared, so ControlGlyph and
                    // the fixed-size glyph return null afterwards.
                    if (gridUI != null)
                    {
                        gridUI.Dispose();
                        gridUI = null;
                    }

                    if (rowHeaderImages != null)
                    {
                        rowHeaderImages.Clear();
                    }

                    // Column, row and cell components are destroyed only while the report item is
                    // still sited.
                    if (ReportItem.Site != null)
                    {
                        DestroyColumns();
                        DestroyRows();
                        DestroyCells();
                    }
                }

                // The event subscriptions are detached even when disposing is false.
                if (notificationService != null)
                {
                    notificationService.SelectionChanged -= SelectionChangedCallback;
                }

                SizeChanged -= DesignerSizeChangedHandler;
                _isDisposed = true;
            }
            finally
            {
                // The base class is disposed even if the cleanup above throws.
                base.Dispose(disposing);
            }
        }

        #endregion -->

        #region CopyReportItemProperties region -->

        public override void CopyReportItemProperties(ReportItem item)
        {
            GrapeCity.ActiveReports.PageReportModel.Table srcTable = item as GrapeCity.ActiveReports.PageReportModel.Table;

            if (this.ReportItem != null)
            {
            }
        }

        #endregion -->

        #region IReportItemCompositeDesigner interface implementation region -->

        /// <summary>
        /// The drop location is ignored. The item goes into the cell chosen by
        /// GetCellForItemAdding, and the method returns false when no cell is available.
        /// </summary>
        bool IReportItemCompositeDesigner.Add(ReportItem reportItem, DesignPoint location)
        {
            CellRegion cell = GetCellForItemAdding();
            if (cell == null)
                return false;
            return gridUI.AssignReportItemToCell(reportItem, cell);
        }

        /// <summary>
        /// Implements IReportItemComposite.Add(Type) interface method.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public ReportItem Add(Type type)
        {
            // Returns null when there is no target cell or when the grid cannot create an item of
            // this type. Otherwise it returns the new item once it has been placed in the cell.
            CellRegion cell = GetCellForItemAdding();
            if (cell == null)
                return null;
            ReportItem item = gridUI.CreateCellItem(type, cell);
            if (item == null)
                return null;

            gridUI.AssignReportItemToCell(item, cell);
            return item;
        }

        /// <summary>
        /// Implements IReportItemComposite.Add(Type, location) interface method.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="point"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public ReportItem Add(Type type, DesignPoint point, DesignSize size)
        {
            // The point and size are ignored. Placement follows the cell selection rules of
            // Add(Type).
            return Add(type);
        }

        /// <summary>
        /// Implements IReportItemComposite.Delete(ReportItem) interface method.
        /// </summary>
        /// <param name="reportItem"></param>
        /// <returns></returns>
        public bool Delete(ReportItem reportItem)
        {
            return false;
        }

        /// <summary>
        /// Returns true if the given designer is one of the table's controls
        /// </summary>
        public bool Contains(ReportItemDesigner reportItem)
        {
            // Membership is checked against this designer's Controls collection.
            return Controls.Contains(reportItem);
        }

        #endregion

        #region IDragHandler implementation region -->

        /// <summary>
        /// Checks if container can accept the drag data. 
        /// </summary>
        /// <param name="obj">The drag data.</param>
        /// <returns>true if container can accept the drag data, otherwise false.</returns>
        public CompositionCapabilities CanAccept(object obj)
        {
            // A null object, or data containing a content placeholder, is refused before any type
            // test.
            if (obj == null
                || DesignerHelpers.DataContainsContentPlaceHolder(GetDesignerHost(), obj))
                return new CompositionCapabilities(false);
            if (obj is ReportItem)
                return new CompositionCapabilities(CanAccept(obj.GetType()));
            if (obj is Type)
                return new CompositionCapabilities(CanAccept(obj as Type));
            if (obj is LibraryItemInfo)
                return new CompositionCapabilities(CanAccept(obj as LibraryItemInfo));

            // Library items, report data and report items from the navigator are checked first. A
            // glyph collection is handled last.
            if (obj is DataObjectNavigator dataObjectNavigator)
            {
                if (dataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
                {
                    var data = (LibraryItemInfo)dataObjectNavigator.SerializedData;
                    return new  CompositionCapabilities(CanAccept(data));
                }

                // Report data is always accepted, without checking the type.
                if (dataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
                    return new CompositionCapabilities(canAccept: true);

                if (dataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
                    return new CompositionCapabilities(CanAccept(dataObjectNavigator.ObjectType));

                var glyphs = dataObjectNavigator.GetObject() as GlyphCollection;
                if (glyphs != null)
                {
                    // Only a single glyph with a component can be dropped. Multi-item drags are
                    // refused.
                    if (glyphs.Count > 1 || glyphs[0] == null || glyphs[0].Component == null)
                        return new CompositionCapabilities(false);

                    var targetComponent = glyphs[0].Component;
                    return new CompositionCapabilities(CanAccept(targetComponent.GetType()));
                }
            }

            return new CompositionCapabilities(false);
        }

        public CompositionCapabilities CanAccept(Point pt, object obj)
        {
            // The object must pass the type check before the grid controller is asked whether the
            // point is a valid target.
            return (bool)CanAccept(obj) ? new CompositionCapabilities(gridUI.CanAccept(pt, obj)) : new CompositionCapabilities(false);
        }

        #endregion

        #region Bounds region -->

        public void ValidateBounds()
        {

        }

        public void SetBounds(DesignPoint location, DesignSize size)
        {

        }

        public void NotifyChildBoundsUpdate(ReportItem reportItem, DesignPoint location, DesignSize size)
        {
            SetBounds(location, size);
        }

        #endregion

        public bool TransferItems(ReportItemCollection items, Point operationStartLocation, bool copy)
        {
            return false;
        }

        public Point GetDesignerPosition(ReportItem item, out Point startDragPoint)
        {
            startDragPoint = Point.Empty;
            return Point.Empty;
        }

        public Point GetComponentPosition(ReportItem item, out Point startDragPoint)
        {
            startDragPoint = Point.Empty;
            return Point.Empty;
        }

        public void RePositionInContainer(ReportItem item, bool isResize, bool isFirst)
        {
        }

        /// <summary>
        /// Does nothing when the old item is null or is not in any cell. Otherwise the new item
        /// takes over the same cell and the grid is reset.
        /// </summary>
        public void ReplaceItem(ReportItem itemToReplace, ReportItem newItem)
        {
            if (itemToReplace == null)
                return;
            CellRegion cell = gridUI.GetItemCell(itemToReplace);
            if (cell == null)
                return;
            ((IGridDesigner)this).AssignReportItemToCell(newItem, cell);
            gridUI.Reset(false);
        }

        #region StyleProperty

        public override Styles[] StyleProperties
        {
            // Returns the shared static array.
            get { return StylesArray; }
        }

        #endregion

        #region Designer's properties --->

        [GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty("PropertyRepeatFooterOnNewPage", "PropertyRepeatFooterOnNewPageDescription")]
        [System.ComponentModel.Category("Layout")]
        internal bool RepeatFooterOnNewPage
        {
            get
            {
                // Reads as false when the table has no footer. The setter, however, requires a
                // footer to exist.
                return ReportItem.Footer != null && ReportItem.Footer.RepeatOnNewPage;
            }
            set
            {
                ReportItem.Footer.RepeatOnNewPage = value;
            }
        }

        [GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty("PropertyRepeatHeaderOnNewPage", "PropertyRepeatHeaderOnNewPageDescription")]
        [System.ComponentModel.Category("Layout")]
        internal bool RepeatHeaderOnNewPage
        {
            get
            {
                // Reads as false when the table has no header. The setter requires a header to
                // exist.
                return ReportItem.Header != null && ReportItem.Header.RepeatOnNewPage;
            }
            set
            {
                ReportItem.Header.RepeatOnNewPage = value;
            }
        }

        [GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty("PropertyNewSection", "PropertyNewSectionDescription")]
        [LocalizedCategory("Layout")]
        internal bool NewSection
        {
            get
            {
                // Reads and writes the report item's value directly.
                return ReportItem.NewSection;
            }
            set
            {
                ReportItem.NewSection = value;
            }
        }

        [GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty("PropertyPreventOrphanedFooter", "PropertyPreventOrphanedFooterDescription")]
        [LocalizedCategory("Layout")]
        internal bool PreventOrphanedFooter
        {
            get
            {
                // Passes straight through to the report item.
                return ReportItem.PreventOrphanedFooter;
            }
            set
            {
                ReportItem.PreventOrphanedFooter = value;
            }
        }

        [GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty("PropertyPreventOrphanedHeader", "PropertyPreventOrphanedHeaderDescription")]
        [LocalizedCategory("Layout")]
        internal bool PreventOrphanedHeader
        {
            get
            {
                // Passes straight through to the report item.
                return ReportItem.PreventOrphanedHeader;
            }
            set
            {
                ReportItem.PreventOrphanedHeader = value;
            }
        }

        [GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty("PropertyRepeatBlankRows", "PropertyRepeatBlankRowsTableDescription")]
        [LocalizedCategory("Layout")]
        [FplOnly]
        private RepeatBlankRows RepeatBlankRows
        {
            get
            {
                // Passes straight through to the report item.
                return ReportItem.RepeatBlankRows;
            }
            set
            {
                ReportItem.RepeatBlankRows = value;
            }
        }

        [GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty("PropertySize", "PropertySizeDescription", true)]
        [LocalizedCategory("Layout")]
        [DisplayName("Size")]
        [RefreshProperties(RefreshProperties.All)]
        protected override DesignSize ComponentSize
        {
            get
            {
                return base.ComponentSize;
            }

            set
            {
                // The requested size is clamped first, so the fixed size and the base size are
                // both derived from the clamped value.
                value = RestrictToMinMaxSize(value);

                // The fixed size is derived from the current FixedWidth and FixedHeight and the
                // new size, and it is stored before the base size is replaced.
                var scale = UpdateFixedSize(new DesignSize(ReportItem.FixedWidth, ReportItem.FixedHeight), value);
                // Outside an undo operation, the fixed size goes through the shadow property.
                // During undo it is assigned directly to the FixedSize property.
                if (!UndoService.UndoInProgress)
                    SetShadowProperty("FixedSize", scale);
                else
                    FixedSize = scale;
                base.ComponentSize = value;
            }
        }

        [GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty("PropertyFixedSize", "PropertyFixedSizeDescription")]
        [LocalizedCategory("Layout")]
        [FplOnly]
        private DesignSize FixedSize
        {
            get
            {
                // Computed from the report item's FixedWidth and FixedHeight on each read.
                return GetComponentFixedSize(ReportItem.FixedWidth, ReportItem.FixedHeight);
            }

            set
            {
                // Clamped by RestrictFixedSize before the width and height are written to the
                // report item.
                value = RestrictFixedSize(value);
                ReportItem.FixedWidth = value.Width;
                ReportItem.FixedHeight = value.Height;
            }
        }

        #endregion <--- Designer's properties

    }
}
