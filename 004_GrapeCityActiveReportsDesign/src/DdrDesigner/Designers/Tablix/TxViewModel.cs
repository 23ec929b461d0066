/*
 * Keeps a grid model of a tablix designer in step with the report component, the selection and the
 * design surface. Update clears and rebuilds Columns, Rows, Cells, EmptyCells and the row and
 * column groups, in this order: the body, the column hierarchy, the row hierarchy and the corner.
 * Header rows and columns are therefore inserted in front of the body. Selection events become
 * selected cells, columns, rows and members, which drive the adorners and CreateContext.
 * PerformTablixOperation runs an edit that can be rolled back and then rebuilds the model. Sizing
 * methods redistribute widths and heights, never below each line's minimum.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Adorners;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using CanBeNull=JetBrains.Annotations.CanBeNullAttribute;

using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    using ReportItemWizard = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ReportItemWizardHelper;
    using Action = System.Action;
    /// <summary>
    /// Dispose detaches the designer event handlers and the selection callback and removes adorners
    /// and glyphs; a second call returns at once because of _isDisposed.
    /// </summary>
    internal class TxViewModel : IDisposable
    {
        /// <summary>
        /// Set at the end of Dispose so that later Dispose calls do nothing.
        /// </summary>
        private bool _isDisposed;
        /// <summary>
        /// Created lazily by the Glyph getter and removed from the behavior service in Dispose.
        /// </summary>
        private TxGlyph _glyph;
        /// <summary>
        /// Cached after the first lookup that finds a service; while the lookup finds nothing, it
        /// stays null and is looked up again on the next access.
        /// </summary>
        private CoreNotificationService _notificationService;
        /// <summary>
        /// Cell that UpdateSelection puts at index 0 of SelectedCells.Cells.
        /// </summary>
        private TxCell _firstSelectedCell;
        /// <summary>
        /// These backing lists are null until ResetSelection or UpdateSelection runs; the public
        /// getters then hand out a new empty list on each read, so adding to that list changes
        /// nothing here.
        /// </summary>
        private List<TxColumn> _selectedColumns;
        private List<TxRow> _selectedRows;
        private List<TablixMember> _selectedMembers;
        /// <summary>
        /// Created on the first read of FixedSizeGlyph and removed in Dispose only if that read
        /// ever happened.
        /// </summary>
        private FixedSizeGlyph _fixedSizeGlyph;

        #region Designer-adorners representation and control

        /// <summary>
        /// Gets Adorner with defined behaviour.
        /// </summary>
        /// <value>The behavior.</value>
        public TxGlyph Glyph
        {
            get
            {
                // The first access creates the glyph and adds it to the behavior service's default
                // adorner, so reading Glyph has that side effect once; later reads return the same
                // instance.
                if (_glyph == null)
                {
                    _glyph = new TxGlyph(this);
                    Designer.BehaviorService.AddToDefaultAdorner(_glyph);
                }

                return _glyph;
            }
        }

        /// <summary>
        /// Gets the designer.
        /// </summary>
        /// <value>
        /// The designer.
        /// </value>
        public TablixDesigner Designer { get; private set; }

        /// <summary>
        /// Gets the behavior.
        /// </summary>
        /// <value>
        /// The behavior.
        /// </value>
        public TxBehavior Behavior { get; private set; }

        /// <summary>
        /// Gets or sets the header adorner.
        /// </summary>
        /// <value>
        /// The header adorner.
        /// </value>
        private TxHeaderAdorner HeaderAdorner { get; set; }

        /// <summary>
        /// Gets or sets insert column adorner.
        /// </summary>
        /// <value>
        /// The column adorner.
        /// </value>
        private TxInsertColumnAdorner InsertColumnAdorner { get; set; }

        /// <summary>
        /// Gets or sets insert row adorner.
        /// </summary>
        /// <value>
        /// The row adorner.
        /// </value>
        private TxInsertRowAdorner InsertRowAdorner { get; set; }

        /// <summary>
        /// Gets or sets the decoration adorner.
        /// </summary>
        /// <value>
        /// The decoration adorner.
        /// </value>
        private TxDecorationAdorner DecorationAdorner { get; set; }

        /// <summary>
        /// Gets conversion service.
        /// </summary>
        /// <value>Conversion service.</value>
        public ConversionService ConversionService { get { return Designer.ConversionService; } }

        /// <summary>
        /// Gets notification service.
        /// </summary>
        /// <value>
        /// Notification service.
        /// </value>
        public CoreNotificationService NotificationService
        {
            get
            {
                if (_notificationService == null)
                {
                    // Without a designer or component there is no site to ask, so null is returned
                    // and nothing is cached.
                    if (Designer == null || Designer.Component == null)
                    {
                        return null;
                    }

                    _notificationService =
                        Designer.Component.Site.GetService(typeof (CoreNotificationService)) as CoreNotificationService;
                }

                return _notificationService;
            }
        }

        /// <summary>
        /// Read by UpdateFixedSizeGlyphVisibility, which manages the fixed size glyph only when
        /// this is true.
        /// </summary>
        public bool IsFplReport => Designer.Component.IsFplReport();

        /// <summary>
        /// In parent grid mode, ResizeRows and ResizeColumns keep the total size and take space
        /// from neighbouring lines, and PerformTablixOperation rejects any growth.
        /// </summary>
        public bool IsParentGrid => Designer.IsParentGrid;


        public bool IsInsertAdornerActive
        {
            get;
            set;
        }

        #endregion

        #region Table representation

        /// <summary>
        /// Gets columns.
        /// </summary>
        /// <value>Columns.</value>
        public List<TxColumn> Columns { get; private set; }

        /// <summary>
        /// Gets rows.
        /// </summary>
        /// <value>Rows.</value>
        public List<TxRow> Rows { get; private set; }

        /// <summary>
        /// Gets cells.
        /// </summary>
        /// <value>Cells.</value>
        public List<TxCell> Cells { get; private set; }

        /// <summary>
        /// Gets emptyCells.
        /// </summary>
        /// <value>EmptyCells.</value>
        public List<TxCell> EmptyCells { get; private set; }

        /// <summary>
        /// Index range of the body cells within the full grid. It starts at zero and is shifted
        /// down by ConvertColumnHeader and right by ConvertRowHeader by the number of header rows
        /// and columns they insert.
        /// </summary>
        public CellRange BodyRange { get; private set; }
        #endregion

        #region Descriptors

        /// <summary>
        /// Gets colunmDescriptors.
        /// </summary>
        /// <value>Columns.</value>
        public List<TablixColumnDescriptor> ColumnDescriptors { get; private set; }

        /// <summary>
        /// Gets rowDescriptors.
        /// </summary>
        /// <value>Rows.</value>
        public List<TablixRowDescriptor> RowDescriptors { get; private set; }

        #endregion

        #region Headers

        /// <summary>
        /// Gets ColGroups.
        /// </summary>
        /// <value>ColGroups.</value>
        public List<TxGroup> ColGroups { get; private set; }

        /// <summary>
        /// Gets RowGroups.
        /// </summary>
        /// <value>RowGroups.</value>
        public List<TxGroup> RowGroups { get; private set; }

        #endregion

        /// <summary>
        /// Called once from the constructor. Reset later clears these lists in place, so the same
        /// instances are reused across every Update.
        /// </summary>
        private void Initialize()
        {
            Columns = new List<TxColumn>();
            Rows = new List<TxRow>();
            Cells = new List<TxCell>();
            EmptyCells = new List<TxCell>();

            ColumnDescriptors = new List<TablixColumnDescriptor>();
            RowDescriptors = new List<TablixRowDescriptor>();

            ColGroups = new List<TxGroup>();
            RowGroups = new List<TxGroup>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TxViewModel"/> class.
        /// </summary>
        public TxViewModel(TablixDesigner designer)
        {
            Designer = designer;
            Behavior = new TxBehavior(this);

            Initialize();

            // The adorners are only created here; the Show methods add them to the behavior
            // service and the Hide methods remove them.
            HeaderAdorner = new TxHeaderAdorner(this);
            InsertColumnAdorner = new TxInsertColumnAdorner(this);
            InsertRowAdorner = new TxInsertRowAdorner(this);
            DecorationAdorner = new TxDecorationAdorner(this);

            // Dispose undoes these subscriptions. ControlAdded reports new item designers,
            // ControlRemoved detaches them from the default adorner, and SizeChanged refits
            // columns and rows.
            Designer.ControlRemoved += DesignerControlRemovedHandler;
            Designer.ControlAdded += DesignerControlAddedHandler;
            Designer.SizeChanged += DesignerSizeChangedHandler;

            // Selection changes are tracked only when the component's site offers a notification
            // service.
            if (NotificationService != null)
            {
                NotificationService.SelectionChanged += SelectionChangedCallback;
            }
        }

        /// <summary>
        /// Runs an edit of the tablix inside a component update, brings the designer in line and
        /// reports the change. If the edit throws ActionNotConfirmedException, the update is rolled
        /// back instead. keepMainAdorners is passed on to Update, which runs only if the edit is
        /// kept.
        /// </summary>
        public void PerformTablixOperation(Action tablixOperation, bool keepMainAdorners = false)
        {
            var performed = false;

            // While this flag is set, Resize does nothing and SelectionChangedCallback skips
            // UpdateSelection, so intermediate states of the edit are neither laid out nor turned
            // into a selection.
            IsTablixOperationInProgress = true;

            using (var componentUpdate = new ComponentUpdate(Designer.Component))
            {
                var changeService = Designer.Host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                // The size before the edit is kept for the parent grid check below, where any
                // growth counts as too large.
                var prevComponentWidth = Designer.ComponentWidth;
                var prevComponentHeight = Designer.ComponentHeight;

                var uiService = (IUIService)Designer.Host.GetService(typeof(IUIService));

                try
                {
                    tablixOperation();

                    // The designer is synchronised with the changed component before change
                    // listeners hear of the edit.
                    Designer.SynchronizeWithComponent();

                    if (changeService != null)
                    {
                        changeService.OnComponentChanged(Designer.Component, null, null, null);
                    }

                    performed = true;
                }
                catch (ActionNotConfirmedException)
                {
                    componentUpdate.Rollback();
                }

                var maximalSize = Designer.MaximalSize;

                // The size checks run only after a successful edit and only when a UI service can
                // show the rollback message; without that service an oversized result is kept.
                if (performed && uiService != null)
                {
                    var rollback = false;

                    if (!Designer.IsParentGrid)
                    {
                        // A standalone tablix is rolled back when either dimension exceeds
                        // Designer.MaximalSize. Example: a width beyond the maximal width rolls
                        // back the edit even if the height shrank.
                        rollback = Designer.ComponentWidth > maximalSize.Width || Designer.ComponentHeight > maximalSize.Height;
                    }
                    else
                    {
                        // Inside a parent grid the component must not grow at all; an insert that
                        // widens it by any amount is undone.
                        rollback = Designer.ComponentWidth > prevComponentWidth || Designer.ComponentHeight > prevComponentHeight;
                    }

                    if (rollback)
                    {
                        componentUpdate.Rollback();
                        performed = false;

                        uiService.ShowMessage(TablixResources.TablixOperationRollbackMessage,
                            TablixResources.TablixOperationCaption, System.Windows.Forms.MessageBoxButtons.OK);

                    }
                }
            }

            // Cleared only after the component update has been disposed.
            IsTablixOperationInProgress = false;

            if (performed)
            {
                // The model is rebuilt only after a kept edit; after a rollback the current model
                // stays as it was.
                Update(keepMainAdorners);
            }
        }

        /// <summary>
        /// Removes the header adorner (with a grid repaint), the decoration adorner and both insert
        /// markers; each Hide call does nothing when its adorner is absent.
        /// </summary>
        private void HideAllAdorners()
        {
            HideHeaderAdorner(true);
            HideDecorationAdorner();
            HideInsertAdorners();
            HideDevAdorner();
        }

        /// <summary>
        /// On first show, the header adorner is inserted at the front of the adorner list and
        /// everything is repainted. When it is already present, only a header strip that shows or
        /// showed a column or row selection is invalidated, followed by a full repaint.
        /// </summary>
        private void ShowHeaderAdorner()
        {
            if (!Designer.BehaviorService.Adorners.Contains(HeaderAdorner.Adorner))
            {
                Designer.BehaviorService.Adorners.Insert(0, HeaderAdorner.Adorner);
                Invalidate();
            }
            else
            {
                if (SelectedColumns.Any() || HeaderAdorner.ColumnsGlyph.HasSelectedColumns)
                {
                    Designer.BehaviorService.Invalidate(HeaderAdorner.ColumnsGlyph.Bounds);
                    Invalidate();
                }

                if (SelectedRows.Any() || HeaderAdorner.RowsGlyph.HasSelectedRows)
                {
                    Designer.BehaviorService.Invalidate(HeaderAdorner.RowsGlyph.Bounds);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// invalidateGrid lets callers skip the repaint; HideAllAdorners passes true.
        /// </summary>
        private void HideHeaderAdorner(bool invalidateGrid)
        {
            if (!Designer.BehaviorService.Adorners.Contains(HeaderAdorner.Adorner))
            {
                return;
            }

            Designer.BehaviorService.Adorners.Remove(HeaderAdorner.Adorner);

            if (invalidateGrid)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Only one insert marker is shown at a time: both markers are removed first, then the
        /// column marker gets position index and is inserted at the front of the adorner list.
        /// </summary>
        public void ShowInsertColumnAdorner(int index)
        {
            HideInsertAdorners();

            if (Designer.BehaviorService.Adorners.Contains(InsertColumnAdorner.Adorner))
            {
                return;
            }

            InsertColumnAdorner.Position = index;
            Designer.BehaviorService.Adorners.Insert(0, InsertColumnAdorner.Adorner);

            Invalidate();
        }

        public void ShowInsertRowAdorner(int index)
        {
            HideInsertAdorners();

            if (Designer.BehaviorService.Adorners.Contains(InsertRowAdorner.Adorner))
            {
                return;
            }

            InsertRowAdorner.Position = index;
            Designer.BehaviorService.Adorners.Insert(0, InsertRowAdorner.Adorner);

            Invalidate();
        }

        /// <summary>
        /// Repaints only if at least one insert marker was actually removed.
        /// </summary>
        public void HideInsertAdorners()
        {
            var hide = false;

            if (Designer.BehaviorService.Adorners.Contains(InsertColumnAdorner.Adorner))
            {
                Designer.BehaviorService.Adorners.Remove(InsertColumnAdorner.Adorner);
                hide = true;
            }

            if (Designer.BehaviorService.Adorners.Contains(InsertRowAdorner.Adorner))
            {
                Designer.BehaviorService.Adorners.Remove(InsertRowAdorner.Adorner);
                hide = true;
            }

            if (hide)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Adding is skipped when the decoration adorner is already present, so repeated calls
        /// cause no extra repaint.
        /// </summary>
        public void ShowDecorationAdorner()
        {
            if (Designer.BehaviorService.Adorners.Contains(DecorationAdorner.Adorner))
            {
                return;
            }

            Designer.BehaviorService.Adorners.Insert(0, DecorationAdorner.Adorner);

            Invalidate();
        }

        public void HideDecorationAdorner()
        {
            if (!Designer.BehaviorService.Adorners.Contains(DecorationAdorner.Adorner))
            {
                return;
            }

            Designer.BehaviorService.Adorners.Remove(DecorationAdorner.Adorner);

            Invalidate();
        }

        public void ShowDevAdorner(int col, int row)
        {

        }
        public void HideDevAdorner()
        {
        }

        /// <summary>
        /// Sums the display-unit widths of columns from through to, both inclusive. An index
        /// outside Columns, or from &gt; to, gives 0; GetCellBounds relies on this, because for a
        /// cell in column 0 it calls with to = -1. Example: widths of 100, 50 and 80 display units
        /// with from 1 and to 2 give 130.
        /// </summary>
        public int GetColumnIntervalWidth(int from, int to)
        {
            if (from < 0 || from >= Columns.Count
                || from > to
                || to < 0 || to >= Columns.Count)
            {
                return 0;
            }

            var width = 0;
            for (var col = from; col <= to; col++)
            {
                width += ConversionService.HorizontalLengthToDisplayUnits(Columns[col].Width);
            }

            // A negative total is reported as 0.
            return width >= 0 ? width : 0;
        }

        /// <summary>
        /// Uses the same inclusive range rules as GetColumnIntervalWidth, but adds the Length
        /// values without converting them to display units; an invalid range gives the culture's
        /// zero length.
        /// </summary>
        public Length GetColumnIntervalLength(int from, int to)
        {
            if (from < 0 || from >= Columns.Count
                || from > to
                || to < 0 || to >= Columns.Count)
            {
                return Designer.DesignerCultureService.ZeroLength;
            }

            var width = Designer.DesignerCultureService.ZeroLength;
            for (var col = from; col <= to; col++)
            {
                width += Columns[col].Width;
            }

            return width >= Length.Zero ? width : Designer.DesignerCultureService.ZeroLength;
        }

        /// <summary>
        /// Row counterpart of GetColumnIntervalWidth, converting each height with
        /// VerticalLengthToDisplayUnits.
        /// </summary>
        public int GetRowIntervalHeight(int from, int to)
        {
            if (from < 0 || from >= Rows.Count
                || from > to
                || to < 0 || to >= Rows.Count)
            {
                return 0;
            }

            var height = 0;
            for (var row = from; row <= to; row++)
            {
                height += ConversionService.VerticalLengthToDisplayUnits(Rows[row].Height);
            }

            return height >= 0 ? height : 0;
        }

        public Length GetRowIntervalLength(int from, int to)
        {
            if (from < 0 || from >= Rows.Count
                || from > to
                || to < 0 || to >= Rows.Count)
            {
                return Designer.DesignerCultureService.ZeroLength;
            }

            var height = Designer.DesignerCultureService.ZeroLength;
            for (var row = from; row <= to; row++)
            {
                height += Rows[row].Height;
            }

            return height >= Length.Zero ? height : Designer.DesignerCultureService.ZeroLength;
        }

        /// <summary>
        /// Builds the cell's rectangle in display units from the grid's top-left corner. x and y
        /// are the total width and height of the columns and rows before the cell, and width and
        /// height cover its spans. Example: column widths 100, 50 and 80 and a cell at column 1
        /// with ColSpan 2 give x = 100 and width = 130. A null cell gives an empty rectangle.
        /// </summary>
        public Rectangle GetCellBounds([CanBeNull] TxCell cell)
        {
            return new Rectangle(
                cell == null ? 0 : GetColumnIntervalWidth(0, cell.Column.Index - 1),
                cell == null ? 0 : GetRowIntervalHeight(0, cell.Row.Index - 1),
                cell == null ? 0 : GetColumnIntervalWidth(cell.Column.Index, cell.Column.Index + cell.ColSpan - 1),
                cell == null ? 0 : GetRowIntervalHeight(cell.Row.Index, cell.Row.Index + cell.RowSpan - 1));
        }

        /// <summary>
        /// Gets cell from current point.
        /// </summary>
        /// <param name="point">Point.</param>
        /// <returns>Cell.</returns>
        public TxCell GetCellFromPoint(Point point)
        {
            // Returns the first cell, in Cells order (body, column header, row header, corner),
            // whose item designer's control glyph contains the point. Cells without a designer or
            // glyph are skipped, and null means no hit.
            return
                Cells.FirstOrDefault(
                    cell =>
                        cell != null && cell.ReportItemDesigner != null && cell.ReportItemDesigner.ControlGlyph != null &&
                        cell.ReportItemDesigner.ControlGlyph.Bounds.Contains(point));
        }

        /// <summary>
        /// Gets cell from glyph.
        /// </summary>
        /// <param name="glyph">Glyph.</param>
        /// <returns>Cell.</returns>
        public TxCell GetCellForGlyph(Glyph glyph)
        {
            // Matches a cell by designer reference; a glyph without a component designer gives
            // null.
            return glyph.ComponentDesigner != null
                ? Cells.FirstOrDefault(
                    cell =>
                        cell.ReportItemDesigner != null &&
                        glyph.ComponentDesigner == cell.ReportItemDesigner)
                : null;
        }

        /// <summary>
        /// Gets the header height.
        /// </summary>
        /// <returns>Size.</returns>
        public int GetHeaderHeight()
        {
            // The header strip grows with the deepest column group but never drops below
            // TxHeaderAdorner.MinHeaderHeight.
            return Math.Max(CalcHeaderGroupsTreeSize(ColGroups), TxHeaderAdorner.MinHeaderHeight);
        }

        public int GetHeaderWidth()
        {
            return Math.Max(CalcHeaderGroupsTreeSize(RowGroups), TxHeaderAdorner.MinHeaderWidth);
        }

        public int GetHeaderGroupsTop()
        {
            // Top offset that centres the column group tree within the header strip.
            return GetHeaderGroupsStartPos(CalcHeaderGroupsTreeSize(ColGroups), TxHeaderAdorner.MinHeaderHeight);
        }

        public int GetHeaderGroupsLeft()
        {
            return GetHeaderGroupsStartPos(CalcHeaderGroupsTreeSize(RowGroups), TxHeaderAdorner.MinHeaderWidth);
        }

        /// <summary>
        /// Size needed for a group tree is (maximum depth + 1) * 3 + 4. Example: groups at depths 0
        /// and 1 give 2 * 3 + 4 = 10; an empty list gives 0.
        /// </summary>
        private int CalcHeaderGroupsTreeSize(IEnumerable<TxGroup> groups)
        {
            var innerGroups = groups as IList<TxGroup> ?? groups.ToList();

            if (groups == null || !innerGroups.Any())
            {
                return 0;
            }

            return (innerGroups.Max(x => x.Depth) + 1) * 3 + 4;
        }

        private int GetHeaderGroupsStartPos(int groupsTreeSize, int minSize)
        {
            // A tree smaller than minSize is centred, then 2 is added; a tree at least as large
            // starts at 2. Example: tree size 10 with minSize 16 gives (16 - 10) / 2 + 2 = 5.
            return (groupsTreeSize < minSize ? (minSize - groupsTreeSize) / 2 : 0) + 2;
        }

        /// <summary>
        /// Updates the main glyph with false, unlike the true that Update passes after a rebuild,
        /// and then repaints the whole behavior service.
        /// </summary>
        private void ReDraw()
        {
            Glyph.Update(false);
            Invalidate();
        }

        private void Invalidate()
        {
            Designer.BehaviorService.Invalidate();
        }

        #region Size calculations

        /// <summary>
        /// Gets the default cell width.
        /// </summary>
        /// <value>The default cell width</value>
        public Length DefaultCellWidth
        {
            get { return Designer.DesignerCultureService.MatrixCellDefaultWidth; }
        }

        /// <summary>
        /// Gets the default cell height.
        /// </summary>
        /// <value>The default cell height</value>
        public Length DefaultCellHeight
        {
            get { return Designer.DesignerCultureService.MatrixCellDefaultHeight; }
        }

        #endregion

        /// <summary>
        /// Assigns the report item to cell.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="cell">The cell.</param>
        /// <returns><c>true</c> if item is assigned; otherwise, <c>false</c>.</returns>
        public bool AssignReportItemToCell(ReportItem item, [CanBeNull] TxCell cell)
        {
            // Fails when there is no cell or no designer for the cell's current item; Line items
            // are refused outright.
            if (cell == null)
            {
                return false;
            }

            var cellDesigner = cell.ReportItemDesigner;
            if (cellDesigner == null)
            {
                return false;
            }

            if (item is Line)
            {
                return false;
            }

            // Both layout changes are announced before anything is touched; a veto on adding the
            // new item or on deleting the old one leaves the cell unchanged.
            if (!Designer.RaiseLayoutChanging(LayoutChangeType.ControlAdd, item.Name, item, null))
            {
                return false;
            }

            if (!Designer.RaiseLayoutChanging(LayoutChangeType.ControlDelete, cellDesigner.ReportItem.Name, null, null))
            {
                return false;
            }

            // The old item is deselected before it is replaced.
            if (Designer.SelectionService.GetComponentSelected(cellDesigner.ReportItem))
            {
                Designer.SelectionService.SetSelectedComponents(null);
            }

            if (!Designer.AssignReportItemToCell(item, cell))
            {
                return false;
            }

            // Designer.AssignReportItemToCell swaps the cell's item, so the designer is read again
            // before it is wired up.
            cellDesigner = cell.ReportItemDesigner;

            Designer.BehaviorService.AddToDefaultAdorner(cellDesigner);
            Designer.FixCellDesignerBounds(cell);

            cellDesigner.UpdateGrid();
            // The new glyph goes behind the tablix glyph. The changed events follow in reverse
            // order of the changing events: delete first, then add.
            Designer.BehaviorService.SendGlyphToBack(cellDesigner.ControlGlyph, Glyph);

            Designer.RaiseLayoutChanged(LayoutChangeType.ControlDelete);
            Designer.RaiseLayoutChanged(LayoutChangeType.ControlAdd);
            Designer.BehaviorService.Invalidate(GetCellBounds(cell));

            // The new item replaces the selection.
            Designer.SelectionService.SetSelectedComponents(new IComponent[] {item}, SelectionTypes.Replace);
            return true;
        }

        /// <summary>
        /// With no wizard result, the other overload runs the wizard itself; a cancelled result
        /// gives null. A component built by the wizard is returned as it is; otherwise a new item
        /// of type is created and sized by InitializeDefaults.
        /// </summary>
        public ReportItem CreateCellItem(Type type, TxCell cell, ReportItemWizard.ReportItemWizardResult wizardResult) {
			if (wizardResult == null) {
                return CreateCellItem(type, cell);
            }
            // Cancelled
            if (wizardResult.Cancelled)
            {
                return null;
            }


            var host = Designer.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            var wizardReportItem = wizardResult.Component ?? ReportHelper.CreateReportItem(host, type);

            return wizardResult.Component != null
                ? wizardReportItem
                : InitializeDefaults(wizardReportItem, host, cell, type);
        }

        /// <summary>
        /// Creates the cell item.
        /// </summary>
        /// <param name="type">The type of reportitem that user wants to add.</param>
        /// <param name="cell">The cell in which report item will be added.</param>
        /// <returns>Instance of <see cref="ReportItem"/></returns>
        public ReportItem CreateCellItem(Type type, TxCell cell)
        {
            // Without a designer host nothing can be created, so null is returned.
            var host = Designer.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host == null)
            {
                return null;
            }

            var site = Designer.Component.Site;
            // Runs the report item wizard for type with the designer's behavior service and site.
            // The result says whether it was cancelled and may carry a finished component.
            var result = new DataBindingWizard.Services.Builders.ReportItemWizardHelper(new DataBindingWizard.Services.Builders.ItemInfoContextProviders.DefaultItemInfoContextProvider(type, Designer.BehaviorService, site)).GetReportItemUsingWizard(host,
                host.GetService(typeof(IARDesignerService)) as IARDesignerService);

            // Cancelled
            if (result.Cancelled)
            {
                return null;
            }

            var wizardReportItem = result.Component ?? ReportHelper.CreateReportItem(host, type);

            return result.Component != null
                ? wizardReportItem
                : InitializeDefaults(wizardReportItem, host, cell, type);
        }

        /// <summary>
        /// Places the item at zero offset and sizes it to the cell's whole span, using
        /// GetColumnIntervalLength and GetRowIntervalLength over its start and end indices. Without
        /// a cell it uses the designer's preferable size. Returns null when the host has no
        /// ReportItemDesigner for the item. Example: a cell spanning columns of 1in and 1.5in gets
        /// a width of 2.5in.
        /// </summary>
        private ReportItem InitializeDefaults(ReportItem component, IDesignerHost host, TxCell cell, Type type)
        {
            component.Left = Designer.DesignerCultureService.ZeroLength;
            component.Top = Designer.DesignerCultureService.ZeroLength;

            var designer = host.GetDesigner(component) as ReportItemDesigner;
            if (designer == null)
            {
                return null;
            }

            var size = cell != null
                ? new DesignSize(GetColumnIntervalLength(cell.StartColumnIndex, cell.EndColumnIndex), GetRowIntervalLength(cell.StartRowIndex, cell.EndRowIndex))
                : designer.GetPreferableComponentSize();

            component.Width = size.Width;
            component.Height = size.Height;

            designer.InitializeComponentDefaults();

            //Hack to set AutoMergeProperty in AutoWidth mode and Expand mode for first textboxes of newly added Tablix.
            if (cell != null && cell.BodyCell != null && type == typeof(TextBox))
            {
                var autoMergeProperty = cell.BodyCell.AutoMergeProperty;
                if (autoMergeProperty != null)
                {
                    designer.ShadowProperties[autoMergeProperty.Name] = autoMergeProperty;
                }
            }

            return component;
        }

        /// <summary>
        /// Builds "&lt;tablix name&gt;_RowGroup&lt;n&gt;" or "&lt;tablix
        /// name&gt;_ColumnGroup&lt;n&gt;", or "&lt;tablix name&gt;_&lt;label&gt;&lt;n&gt;" when a
        /// label is given. n increases until no group on the same axis has a grouping of that name.
        /// Without a label, n starts at the current group count; with one, it starts at 1. Example:
        /// tablix T with groups T_RowGroup1 and T_RowGroup2 tries T_RowGroup2 first and returns
        /// T_RowGroup3.
        /// </summary>
        public string GenerateGroupName(bool isColumnGroup = false, string labelGroup = null)
        {
            var i = 1;

            if (string.IsNullOrEmpty(labelGroup))
            {
                i = isColumnGroup ? ColGroups.Count : RowGroups.Count;
            }

            var free = false;
            var result = "";
            while (!free)
            {
                var tablix = (GrapeCity.ActiveReports.PageReportModel.Tablix) Designer.Component;

                if (string.IsNullOrEmpty(labelGroup))
                {
                    result = string.Format("{0}_{1}Group{2}", tablix.Name, isColumnGroup ? "Column" : "Row", i);
                }
                else
                {
                    result = string.Format("{0}_{1}{2}", tablix.Name, labelGroup, i);
                }

                free = isColumnGroup
                    ? ColGroups.All(group => group.Member.Component.Grouping.Name != result)
                    : RowGroups.All(group => group.Member.Component.Grouping.Name != result);
                i++;
            }
            return result;
        }

        #region Handlers

        /// <summary>
        /// Only child controls that are report item designers are reported to the notification
        /// service, as components added under this tablix.
        /// </summary>
        private void DesignerControlAddedHandler(object sender, System.Windows.Forms.ControlEventArgs e)
        {
            var designer = e.Control as ReportItemDesigner;

            if (designer == null)
            {
                return;
            }

            NotificationService?.OnComponentAdded(Designer, designer.ReportItem);
        }

        /// <summary>
        /// A removed item designer is taken out of the default adorner, the counterpart of
        /// AddToDefaultAdorner in AssignReportItemToCell.
        /// </summary>
        private void DesignerControlRemovedHandler(object sender, System.Windows.Forms.ControlEventArgs e)
        {
            var designer = e.Control as ReportItemDesigner;

            if (designer == null)
            {
                return;
            }

            designer.BehaviorService.RemoveFromDefaultAdorner(designer);
        }

        #endregion

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            HideAllAdorners();

            Designer.ControlRemoved -= DesignerControlRemovedHandler;
            Designer.ControlAdded -= DesignerControlAddedHandler;
            Designer.SizeChanged -= DesignerSizeChangedHandler;
            
            if (NotificationService != null)
            {
                NotificationService.SelectionChanged -= SelectionChangedCallback;
            }

            // The fixed size glyph is removed only if FixedSizeGlyph was ever read.
            Designer.BehaviorService.RemoveGlyph(_glyph);
            if(_fixedSizeGlyph != null)
            {
                Designer.BehaviorService.RemoveGlyph(_fixedSizeGlyph);
            }
            
            _isDisposed = true;
        }

        /// <summary>
        /// Set by PerformTablixOperation for the length of an edit. While it is true, Resize
        /// returns at once and SelectionChangedCallback does not rebuild the selection.
        /// </summary>
        public bool IsTablixOperationInProgress
        {
            get;
            set;
        }
        /// <summary>
        /// Reset to Rectangle.Empty on every designer size change that is not ignored because of
        /// InitSize.
        /// </summary>
        public Rectangle LastResizeBounds
        {
            get;
            set;
        }
        /// <summary>
        /// While this is true, DesignerSizeChangedHandler ignores size changes entirely.
        /// </summary>
        public bool InitSize
        {
            get;
            set;
        }

        /// <summary>
        /// While this is true, Resize leaves columns and rows untouched.
        /// </summary>
        public bool IsComponentChanging
        {
            get;
            set;
        }

        /// <summary>
        /// Captures the designer's display size and every column width and row height in index
        /// order, for RestoreSizes to put back.
        /// </summary>
        public TxSizesSnapshot GetSizesSnapshot()
        {
            return new TxSizesSnapshot
            {
                DisplaySize = Designer.Size,
                ColumnWidths = Columns.Select(col => col.Width).ToList(),
                RowHeights = Rows.Select(row => row.Height).ToList()
            };
        }

        /// <summary>
        /// Writes the snapshot back by index and redraws. The snapshot must hold at least as many
        /// widths and heights as there are columns and rows now.
        /// </summary>
        public void RestoreSizes(TxSizesSnapshot snapshot)
        {
            Designer.Size = snapshot.DisplaySize;

            for (var i = 0; i < Columns.Count; i++)
            {
                Columns[i].Width = snapshot.ColumnWidths[i];
            }

            for (var i = 0; i < Rows.Count; i++)
            {
                Rows[i].Height = snapshot.RowHeights[i];
            }

            ReDraw();
        }

        /// <summary>
        /// A standalone tablix snaps widths and heights to the report designer's
        /// MinimalSizingIncrement; inside a parent grid no snapping is done.
        /// </summary>
        public void FinishResize(DesignSize size)
        {
            var increment = IsParentGrid ? Length.Zero : Designer.ReportDesigner.MinimalSizingIncrement;

            Resize(size, increment);
        }

        /// <summary>
        /// Refits without snapping.
        /// </summary>
        public void Resize(DesignSize size)
        {
            Resize(size, Length.Zero);
        }

        /// <summary>
        /// Fits the column widths to size.Width and the row heights to size.Height in Length units,
        /// never taking a line below GetMinWidth or GetMinHeight. Both axes use the same steps and
        /// are handled independently. A single column or row simply takes the new size, clamped to
        /// its minimum, and an empty axis is left alone.
        /// </summary>
        private void Resize(DesignSize size, Length minIncrement)
        {
            if (IsTablixOperationInProgress || IsComponentChanging)
            {
                return;
            }

            var width = Columns.Select(c => c.Width)
                .Aggregate(Designer.DesignerCultureService.ZeroLength, (c, w) => c + w);
            var height = Rows.Select(r => r.Height)
                .Aggregate(Designer.DesignerCultureService.ZeroLength, (c, h) => c + h);

            if (Columns.Count > 1)
            {
                // Nothing changes while the widths already add up to within half a display unit of
                // the target.
                if (Math.Abs(Designer.ConversionService.ToDisplayWidth(width - size.Width)) >= 0.5)
                {
                    // Sum of the per-column minimums; once the total reaches this floor, the
                    // correction loop stops.
                    var maxMinimalColumnsWidth = Columns.Select(c => GetMinWidth(c))
                        .Aggregate(Designer.DesignerCultureService.ZeroLength, (c, w) => c + w);

                    Func<TxColumn, Length> columnResizer;
                    // All columns have zero width: each gets an equal share of the target, raised
                    // to its own minimum. Example: a target of 3000 twips over 3 columns gives
                    // 1000 each.
                    if (width.ApproxEquals(Length.Zero))
                    {
                        var width1 = Length.Multiply(size.Width, 1f / Columns.Count);
                        columnResizer = c =>
                        {
                            var minWidth = GetMinWidth(c);
                            return width1 < minWidth ? minWidth : width1;
                        };
                    }
                    else if (width.ApproxLess(maxMinimalColumnsWidth))
                    {
                        // The columns are narrower in total than their minimums: each starts from
                        // its own minimum and is stretched by the scale only when the target is
                        // larger than the current total.
                        var scaleWidth = size.Width.ToTwips() / width.ToTwips();
                        columnResizer = c => Length.Multiply(GetMinWidth(c), Math.Max(1, scaleWidth));
                    }
                    else
                    {
                        // Usual case: every width is multiplied by target / total. Example: widths
                        // of 1440 and 2880 twips with a target of 6480 scale by 1.5 to 2160 and
                        // 4320.
                        var scaleWidth = size.Width.ToTwips() / width.ToTwips();
                        columnResizer = c =>
                        {
                            var width1 = c.Width;
                            var newWidth = Length.Multiply(width1, scaleWidth);
                           
                            // With snapping, the scaled width is rounded down to a whole number of
                            // increments; a result below one increment keeps the unsnapped value.
                            // Example: 2300 twips with a 144-twip increment gives 15 steps, or
                            // 2160 twips.
                            if (minIncrement.ApproxGreater(Length.Zero))
                            {
                                var dividerWidth = (int)Math.Floor(newWidth.ToTwips() / minIncrement.ToTwips());
                                if (dividerWidth > 0)
                                {
                                    newWidth = Length.FromTwips(minIncrement.ToTwips() * dividerWidth, width1.OriginalUnit);
                                }
                            }

                            var minWidth = GetMinWidth(c);
                            return newWidth < minWidth
                                ? minWidth
                                : newWidth;
                        };
                    }

                    foreach (var column in Columns)
                    {
                        var width1 = columnResizer(column);
                        column.Width = width1;
                    }

                    // Correction passes close the gap that snapping and minimums leave. With
                    // snapping, the bound is the original gap divided by the increment, plus one;
                    // without snapping, it is twice the column count.
                    var iterationsCount = 0;
                    var maxIterationsCount = minIncrement.ApproxGreater(Length.Zero)
                        ? Math.Abs((size.Width - width).ToTwips()) / minIncrement.ToTwips() + 1
                        : Columns.Count*2;

                    do
                    {
                        // Each pass recomputes the total and stops when it matches the target or
                        // has reached the sum of the minimums.
                        width = Columns.Select(c => c.Width)
                            .Aggregate(Designer.DesignerCultureService.ZeroLength, (c, w) => c + w);
                        var deltaWidth = size.Width - width;

                        if (width.ApproxLessOrEquals(maxMinimalColumnsWidth) ||
                            deltaWidth.ApproxEquals(Length.Zero))
                        {
                            break;
                        }

                        // Too wide: the rightmost column with the most room above its minimum
                        // loses one increment, or else the remaining gap, but never more than that
                        // room.
                        if (deltaWidth.ApproxLess(Length.Zero))
                        {
                            deltaWidth = Length.Multiply(deltaWidth, -1);
                            var maxDeltaWidth = Columns[0].Width - GetMinWidth(Columns[0]);
                            // Last runs the predicate over every column while maxDeltaWidth tracks
                            // the running maximum of room. The last match is therefore the
                            // rightmost column with the greatest room, and maxDeltaWidth ends
                            // equal to that room. Example: rooms of 200, 500, 500 and 100 select
                            // the third column.
                            var rightmostPossibleColumn = Columns.Last(
                                c => {
                                    var columnDeltaWidth = c.Width - GetMinWidth(c);

                                    var columnWithMaxDeltaWidth =
                                        columnDeltaWidth.ApproxGreaterOrEquals(maxDeltaWidth);
                                    if (columnWithMaxDeltaWidth)
                                    {
                                        maxDeltaWidth = columnDeltaWidth;
                                    }

                                    return columnWithMaxDeltaWidth;
                                });

                            if (minIncrement.ApproxGreater(Length.Zero) && deltaWidth.ApproxGreaterOrEquals(minIncrement))
                            {
                                rightmostPossibleColumn.Width -= maxDeltaWidth > minIncrement ? minIncrement : maxDeltaWidth;
                            }
                            else
                            {
                                rightmostPossibleColumn.Width -= maxDeltaWidth > deltaWidth ? deltaWidth : maxDeltaWidth;
                            }
                        }
                        else
                        {
                            // Too narrow: the rightmost of the narrowest columns gains one
                            // increment, or else the whole remaining gap. minSucWidth tracks a
                            // running minimum the same way maxDeltaWidth tracks a maximum above.
                            var minSucWidth = width;
                            var narrowestPossibleColumn =
                                Columns.Last(
                                    c =>
                                        {
                                            var narrowestColumn = c.Width.ApproxLessOrEquals(minSucWidth);
                                            if (narrowestColumn)
                                            {
                                                minSucWidth = c.Width;
                                            }

                                            return narrowestColumn;
                                        });

                            if (minIncrement.ApproxGreater(Length.Zero) && deltaWidth.ApproxGreaterOrEquals(minIncrement))
                            {
                                narrowestPossibleColumn.Width += minIncrement;
                            }
                            else
                            {
                                narrowestPossibleColumn.Width += deltaWidth;
                            }                            
                        }
                    }
                    while (iterationsCount++ < maxIterationsCount);
                }
            }
            else
            {
                // A single column takes the target width directly, but not less than its minimum.
                if (Columns.Count == 1)
                {
                    var minWidth = GetMinWidth(Columns[0]);
                    Columns[0].Width = size.Width < minWidth ? minWidth : size.Width;
                }
            }

            // Rows go through the same steps as the columns above, with GetMinHeight,
            // ToDisplayHeight and the row heights.
            if (Rows.Count > 1)
            {
                if (Math.Abs(Designer.ConversionService.ToDisplayHeight(height - size.Height)) >= 0.5)
                {
                    var maxMinimalRowsHeight = Rows.Select(r => GetMinHeight(r))
                        .Aggregate(Designer.DesignerCultureService.ZeroLength, (c, h) => c + h);

                    Func<TxRow, Length> rowResizer;
                    if (height.ApproxEquals(Length.Zero))
                    {
                        var height1 = Length.Multiply(size.Height, 1f / Rows.Count);
                        rowResizer = r =>
                        {
                            var minHeight = GetMinHeight(r);
                            return height1 < minHeight ? minHeight : height1;
                        };
                    }

                    else if (height.ApproxLess(maxMinimalRowsHeight))
                    {
                        var scaleHeight = size.Height.ToTwips() / height.ToTwips();
                        rowResizer = r => Length.Multiply(GetMinHeight(r), Math.Max(1, scaleHeight));
                    }
                    else
                    {
                        var scaleHeight = size.Height.ToTwips() / height.ToTwips();

                        rowResizer = r =>
                        {
                            var height1 = r.Height;
                            var newHeight = Length.Multiply(height1, scaleHeight);

                            if (minIncrement.ApproxGreater(Length.Zero))
                            {
                                var dividerHeight =
                                    (int) Math.Floor(newHeight.ToTwips() / minIncrement.ToTwips());
                                if (dividerHeight > 0)
                                {
                                    newHeight = Length.FromTwips(minIncrement.ToTwips()*dividerHeight,
                                        height1.OriginalUnit);
                                }
                            }

                            var minHeight = GetMinHeight(r);
                            return newHeight < minHeight
                                ? minHeight
                                : newHeight;
                        };
                    }

                    foreach (var row in Rows)
                    {
                        var height1 = rowResizer(row);
                        row.Height = height1;
                    }

                    var iterationsCount = 0;
                    var maxIterationsCount = minIncrement.ApproxGreater(Length.Zero)
                        ? Math.Abs((size.Height - height).ToTwips()) / minIncrement.ToTwips() + 1
                        : Rows.Count*2;

                    do
                    {
                        height = Rows.Select(r => r.Height)
                            .Aggregate(Designer.DesignerCultureService.ZeroLength, (c, h) => c + h);
                        var deltaHeight = size.Height - height;

                        if (height.ApproxLessOrEquals(maxMinimalRowsHeight) ||
                            deltaHeight.ApproxEquals(Length.Zero))
                        {
                            break;
                        }

                        if (deltaHeight.ApproxLess(Length.Zero))
                        {
                            deltaHeight = Length.Multiply(deltaHeight, -1);
                            var maxDeltaHeight = Rows[0].Height - GetMinHeight(Rows[0]);
                            // The same running-maximum pass picks the lowest row with the most
                            // room above its minimum.
                            var lowestPossibleRow = Rows.Last(
                                r =>
                                {
                                    var rowDeltaHeight = r.Height - GetMinHeight(r);

                                    var rowWithMaxDeltaHeight = rowDeltaHeight.ApproxGreaterOrEquals(maxDeltaHeight);
                                    if (rowWithMaxDeltaHeight)
                                    {
                                        maxDeltaHeight = rowDeltaHeight;
                                    }

                                    return rowWithMaxDeltaHeight;
                                });

                            if (minIncrement.ApproxGreater(Length.Zero) && deltaHeight.ApproxGreaterOrEquals(minIncrement))
                            {
                                lowestPossibleRow.Height -= maxDeltaHeight > minIncrement
                                    ? minIncrement
                                    : maxDeltaHeight;
                            }
                            else
                            {
                                lowestPossibleRow.Height -= maxDeltaHeight > deltaHeight ? deltaHeight : maxDeltaHeight;
                            }
                        }
                        else
                        {
                            var minSucHeight = height;
                            // The lowest of the shortest rows grows, found with a running minimum.
                            var thinnestPossibleRow =
                                Rows.Last(
                                    r =>
                                    {
                                        var thiestRow = r.Height.ApproxLessOrEquals(minSucHeight);
                                        if (thiestRow)
                                        {
                                            minSucHeight = r.Height;
                                        }

                                        return thiestRow;
                                    });

                            if (minIncrement.ApproxGreater(Length.Zero) && deltaHeight.ApproxGreaterOrEquals(minIncrement))
                            {
                                thinnestPossibleRow.Height += minIncrement;
                            }
                            else
                            {
                                thinnestPossibleRow.Height += deltaHeight;
                            }
                            
                        }
                    }
                    while (iterationsCount++ < maxIterationsCount);
                }
            }
            else
            {
                if (Rows.Count == 1)
                {
                    var minHeight = GetMinHeight(Rows[0]);
                    Rows[0].Height = size.Height < minHeight ? minHeight : size.Height;
                }
            }
        }

        /// <summary>
        /// Sizing is allowed when the main glyph's behavior can move that glyph; reading Glyph
        /// creates and registers it on first use.
        /// </summary>
        internal bool CanSizeColumn(TxColumn column)
        {
            return Glyph != null && Glyph.Behavior != null && Glyph.Behavior.CanMoveGlyph(Glyph);
        }

        internal bool CanSizeRow(TxRow row)
        {
            return Glyph != null && Glyph.Behavior != null && Glyph.Behavior.CanMoveGlyph(Glyph);
        }

        /// <summary>
        /// Applies a height change to every selected row, clamped at its minimum, where the floor
        /// is at least the grid's minimum cell height. A standalone tablix then resizes its
        /// designer to the new row total. Inside a parent grid the rows below the last selected row
        /// absorb the change instead.
        /// </summary>
        public void ResizeRows(Length heightIncrease, Length minRowSize)
        {
            var localSize = minRowSize > Designer.DesignerCultureService.GridUIMinCellSize.Height ? minRowSize : Designer.DesignerCultureService.GridUIMinCellSize.Height;

            if (IsParentGrid)
            {
                // Nothing happens without a selected row, or when the lowest selected row is the
                // last row, since no row below it could absorb the change.
                var currentIndex = SelectedRows.Any() ? SelectedRows.Max(row => row.Index) : -1;
                if(currentIndex == -1 || currentIndex == Rows.Count - 1)
                {
                    return;
                }

                var deltaHeight = heightIncrease.ToTwips();
                // Shrinking: shifted collects what the selected rows give up, either the full
                // amount or only down to their minimum, and is split evenly over the rows below.
                // Example: -100 twips on two selected 500-twip rows with 200-twip minimums frees
                // 200, so two rows below gain 100 each.
                if(deltaHeight < 0)
                {
                    var shifted = Designer.DesignerCultureService.ZeroLength;
                    foreach(var row in SelectedRows)
                    {
                        var newHeight = row.Height + heightIncrease;
                        var minHeight = GetMinHeight(row, localSize);
                        if(newHeight < minHeight)
                        {
                            shifted += (row.Height - minHeight);
                            row.Height = minHeight;
                        }
                        else
                        {
                            shifted -= heightIncrease;
                            row.Height = newHeight;
                        }
                    }

                    var rowsToShift = Rows.Where(row => row.Index > currentIndex).ToList();
                    var shiftValue = Length.FromTwips(shifted.ToTwips() / rowsToShift.Count, heightIncrease.OriginalUnit);
                    foreach (var row in rowsToShift)
                    {
                        row.Height += shiftValue;
                    }
                }
                else
                {
                    // Growing: the rows below must together have at least the requested amount
                    // above the floor, or nothing changes. They then give it up from the top down,
                    // each down to its own minimum. Example: 300 twips with rooms of 200 and 400
                    // takes 200 from the first row and 100 from the second.
                    var followedRows = Rows.Where(row => row.Index > currentIndex).ToList();
                    if(!followedRows.Any())
                    {
                        return;
                    }

                    var fullResizePossibility =
                        followedRows.Aggregate(Designer.DesignerCultureService.ZeroLength, (current, row) => current + (row.Height - localSize));
                    if (fullResizePossibility.ToTwips() < deltaHeight)
                    {
                        return;
                    }

                    foreach (var row in SelectedRows)
                    {
                        row.Height += heightIncrease;
                    }

                    foreach (var row in followedRows)
                    {
                        if (deltaHeight <= 0)
                        {
                            break;
                        }

                        var minHeight = GetMinHeight(row, localSize);
                        var resizeDelta = (row.Height - minHeight).ToTwips();
                        if (resizeDelta >= deltaHeight)
                        {
                            row.Height -= Length.FromTwips(deltaHeight, heightIncrease.OriginalUnit);
                            deltaHeight = 0;
                        }
                        else
                        {
                            row.Height -= Length.FromTwips(resizeDelta, heightIncrease.OriginalUnit);
                            deltaHeight -= resizeDelta;
                        }
                    }

                }

                // The selection geometry is recomputed and the view redrawn, because the designer
                // size does not change in this branch.
                if (SelectionHelper != null)
                {
                    SelectionHelper.UpdateMatrix(this);
                }

                ReDraw();
                return;
            }

            foreach (var row in SelectedRows)
            {
                var newHeight = row.Height + heightIncrease;
                var minHeight = GetMinHeight(row, localSize);
                row.Height = newHeight < minHeight ? minHeight : newHeight;
            }

            // Standalone: the designer's display size becomes the current component width and the
            // new sum of all row heights.
            Designer.Size = Designer.ConversionService.ToDisplaySize(Designer.ComponentWidth,
                Rows.Aggregate(Designer.DesignerCultureService.ZeroLength,
                    (current, row) => Length.Add(row.Height, current)));
        }

        /// <summary>
        /// Column counterpart of ResizeRows. It uses the same floor and the same parent grid
        /// handling, with the columns right of the last selected column absorbing the change;
        /// otherwise it resizes the designer in the same way.
        /// </summary>
        public void ResizeColumns(Length widthIncrease, Length minColumnSize)
        {
            var localSize = minColumnSize > Designer.DesignerCultureService.GridUIMinCellSize.Width ? minColumnSize : Designer.DesignerCultureService.GridUIMinCellSize.Width;

            if (IsParentGrid)
            {
                var currentIndex = SelectedColumns.Any() ? SelectedColumns.Max(row => row.Index) : -1;
                if (currentIndex == -1 || currentIndex == Columns.Count - 1)
                {
                    return;
                }

                var deltaWidth = widthIncrease.ToTwips();
                if (deltaWidth < 0)
                {
                    var shifted = Designer.DesignerCultureService.ZeroLength;
                    foreach (var column in SelectedColumns)
                    {
                        var newWidth = column.Width + widthIncrease;
                        var minWidth = GetMinWidth(column, localSize);
                        if (newWidth < minWidth)
                        {
                            shifted += (column.Width - minWidth);
                            column.Width = minWidth;
                        }
                        else
                        {
                            shifted -= widthIncrease;
                            column.Width = newWidth;
                        }
                    }

                    var columnsToShift = Columns.Where(col => col.Index > currentIndex).ToList();
                    var shiftValue = Length.FromTwips(shifted.ToTwips() / columnsToShift.Count, widthIncrease.OriginalUnit);
                    foreach (var col in columnsToShift)
                    {
                        col.Width += shiftValue;
                    }
                }
                else
                {
                    var followedCols = Columns.Where(col => col.Index > currentIndex).ToList();
                    if (!followedCols.Any())
                    {
                        return;
                    }

                    var fullResizePossibility =
                        followedCols.Aggregate(Designer.DesignerCultureService.ZeroLength, (current, col) => current + (col.Width - localSize));
                    if (fullResizePossibility.ToTwips() < deltaWidth)
                    {
                        return;
                    }

                    foreach (var column in SelectedColumns)
                    {
                        column.Width += widthIncrease;
                    }

                    foreach (var col in followedCols)
                    {
                        if (deltaWidth <= 0)
                        {
                            break;
                        }

                        var minWidth = GetMinWidth(col, localSize);
                        var resizeDelta = (col.Width - minWidth).ToTwips();
                        if (resizeDelta >= deltaWidth)
                        {
                            col.Width -= Length.FromTwips(deltaWidth, widthIncrease.OriginalUnit);
                            deltaWidth = 0;
                        }
                        else
                        {
                            col.Width -= Length.FromTwips(resizeDelta, widthIncrease.OriginalUnit);
                            deltaWidth -= resizeDelta;
                        }
                    }

                }

                if (SelectionHelper != null)
                {
                    SelectionHelper.UpdateMatrix(this);
                }

                ReDraw();
                return;
            }

            foreach (var columns in SelectedColumns)
            {
                var newWidth = columns.Width + widthIncrease;
                var minWidth = GetMinWidth(columns, localSize);
                columns.Width = newWidth < minWidth ? minWidth : newWidth;
            }

            Designer.Size = Designer.ConversionService.ToDisplaySize(Columns.Aggregate(
                Designer.DesignerCultureService.ZeroLength, (current, column) => Length.Add(column.Width, current)), Designer.ComponentHeight);
        }

        /// <summary>
        /// Changes one row by heightIncrease, clamped to GetMinHeight with a floor of at least the
        /// grid's minimum cell height. Unlike ResizeRows, it touches no other row and not the
        /// designer size.
        /// </summary>
        public void ResizeRow(TxRow row, Length heightIncrease, Length minRowSize)
        {
            var localSize = minRowSize > Designer.DesignerCultureService.GridUIMinCellSize.Height ? minRowSize : Designer.DesignerCultureService.GridUIMinCellSize.Height;

            var minHeight = GetMinHeight(row, localSize);

            var newHeight = row.Height + heightIncrease;
            row.Height = newHeight < minHeight ? minHeight : newHeight;
        }

        /// <summary>
        /// Column counterpart of ResizeRow.
        /// </summary>
        public void ResizeColumn(TxColumn column, Length widthIncrease, Length minColumnSize)
        {
            var localSize = minColumnSize > Designer.DesignerCultureService.GridUIMinCellSize.Width ? minColumnSize : Designer.DesignerCultureService.GridUIMinCellSize.Width;

            var minWidth = GetMinWidth(column, localSize);

            var newWidth = column.Width + widthIncrease;
            column.Width = newWidth < minWidth ? minWidth : newWidth;
        }

        public Length GetMinWidth(TxColumn column)
        {
            return GetMinWidth(column, Designer.DesignerCultureService.GridUIMinCellSize.Width);
        }

        /// <summary>
        /// A column's minimum is the largest minimal width among item designers of cells that start
        /// in this column, less the widths of the further columns they span. It is never below the
        /// grid's minimum cell width or minWidth. Example: a two-column cell whose item needs 3000
        /// twips, beside a 1000-twip column, requires 2000 twips here.
        /// </summary>
        public Length GetMinWidth(TxColumn column, Length minWidth)
        {
            var mw = Designer.DesignerCultureService.GridUIMinCellSize.Width;
            foreach (var cell in Cells)
            {
                if (cell != null && cell.ReportItemDesigner != null && cell.Column == column)
                {
                    var w = cell.ReportItemDesigner.MinimalSize.Width;
                    for (var j = 1; j < cell.ColSpan; j++)
                    {
                        w -= Columns[column.Index + j].Width;
                    }
                    if (mw < w)
                    {
                        mw = w;
                    }
                }
            }

            return mw < minWidth ? minWidth : mw;
        }

        public Length GetMinHeight(TxRow row)
        {
            return GetMinHeight(row, Designer.DesignerCultureService.GridUIMinCellSize.Height);
        }

        /// <summary>
        /// Row counterpart of GetMinWidth, using MinimalSize.Height and the heights of the further
        /// rows a cell spans.
        /// </summary>
        public Length GetMinHeight(TxRow row, Length minHeight)
        {
            var mh = Designer.DesignerCultureService.GridUIMinCellSize.Height;
            foreach (var cell in Cells)
            {
                if (cell != null && cell.ReportItemDesigner != null && cell.Row == row)
                {
                    var h = cell.ReportItemDesigner.MinimalSize.Height;
                    for (var j = 1; j < cell.RowSpan; j++)
                    {
                        h -= Rows[row.Index + j].Height;
                    }
                    if (mh < h)
                    {
                        mh = h;
                    }
                }
            }

            return mh < minHeight ? minHeight : mh;
        }

        #region Additional handlers

        /// <summary>
        /// Runs after every designer size change unless InitSize is set, and ends by recomputing
        /// the selection geometry and redrawing.
        /// </summary>
        private void DesignerSizeChangedHandler(object sender, EventArgs e)
        {
            if (InitSize)
            {
                return;
            }

            LastResizeBounds = Rectangle.Empty;

            // For a standalone tablix outside an undo, the new display size is converted to design
            // twips in the item's own units. Columns and rows are refitted without snapping, and
            // then every cell designer is repositioned. During an undo nothing is refitted.
            if (!IsParentGrid && !Designer.UndoService.UndoInProgress)
            {
                Resize(new DesignSize(
                           Length.FromTwips(ConversionService.XToDesignTwips(Designer.Width),
                               Designer.ReportItem.Width.OriginalUnit),
                           Length.FromTwips(ConversionService.YToDesignTwips(Designer.Height),
                               Designer.ReportItem.Height.OriginalUnit)));

                foreach (var cell in Cells)
                {
                    Designer.FixCellDesignerBounds(cell);
                }
            }
            else if (IsParentGrid)
            {
                // Inside a parent grid, the tablix item takes the parent cell's size and is
                // refitted with FinishResize, which does no snapping in grid mode.
                Length parentWidth, parentHeight;
                Designer.GetParentCellSize(out parentWidth, out parentHeight);

                Designer.ReportItem.Width = parentWidth;
                Designer.ReportItem.Height = parentHeight;

                FinishResize(new DesignSize(parentWidth, parentHeight));

                Designer.FixDesignerBounds();
            }

            if (SelectionHelper != null)
            {
                SelectionHelper.UpdateMatrix(this);
            }
            ReDraw();
        }

        /// <summary>
        /// Shares the total height of the selected sizable rows as evenly as steps of the grid's
        /// minimum cell height allow, inside one component update. Each row starts at its minimum.
        /// Then one step at a time goes to the currently shortest row, the first on ties, until the
        /// free height, rounded up to whole steps, is used. Fewer than two rows means nothing to
        /// do.
        /// </summary>
        public void DistributeRowsEvenly()
        {
            var selectedRows = SelectedRows.Where(CanSizeRow).ToList();
            if (selectedRows.Count <= 1)
            {
                return;
            }

            using (new ComponentUpdate(Designer.Component))
            {
                var totalSelected = selectedRows.Sum(x => x.Height.ToTwips());
                var minHeights = selectedRows.Select(x => GetMinHeight(x)).ToList();
                var newHeights = new List<Length>(minHeights);
                var freeHeight = totalSelected - newHeights.Sum(x => x.ToTwips());
                // Example: rows of 1000 and 2000 twips with 200-twip minimums and a 200-twip step
                // leave 2600 free. 13 steps are handed out, and the rows end at 1600 and 1400,
                // which again add up to 3000.
                var minSizeRoundResult = (int)Math.Ceiling(freeHeight / Designer.DesignerCultureService.GridUIMinCellSize.Height.ToTwips());

                for (var i = 0; i < minSizeRoundResult; ++i)
                {
                    var indexOfThinnestRow = newHeights.IndexOf(newHeights.Min());
                    newHeights[indexOfThinnestRow] = newHeights[indexOfThinnestRow] +
                                                          Length.FromTwips(
                                                              Designer.DesignerCultureService.GridUIMinCellSize.Height.ToTwips(),
                                                              newHeights[indexOfThinnestRow].OriginalUnit);
                }

                var totalNew = selectedRows.Sum(x => x.Height.ToTwips());
                var totalNewHeights = newHeights.Sum(x => x.ToTwips());
                var remainder = totalNew - totalNewHeights;
                // Rounding up can overshoot. A negative remainder is taken from the row with the
                // smallest minimum, and a positive one is added to the shortest new row.
                if (remainder != 0)
                {
                    var index = remainder > 0 ? newHeights.IndexOf(newHeights.Min()) : minHeights.IndexOf(minHeights.Min());
                    newHeights[index] = newHeights[index] + Length.FromTwips(remainder, newHeights[index].OriginalUnit);
                }

                for (var i = 0; i < selectedRows.Count; i++)
                {
                    selectedRows[i].Height = newHeights[i];
                }

                // The component is updated from the new view model sizes before the component
                // update ends.
                Designer.SyncSizesWithViewModel();
            }
        }

        /// <summary>
        /// Column counterpart of DistributeRowsEvenly, using widths, GetMinWidth and the grid's
        /// minimum cell width.
        /// </summary>
        public void DistributeColumnsEvenly()
        {
            var selectedColumns = SelectedColumns.Where(CanSizeColumn).ToList();
            if (selectedColumns.Count <= 1)
            {
                return;
            }

            using (new ComponentUpdate(Designer.Component))
            {
                var totalSelected = selectedColumns.Sum(x => x.Width.ToTwips());
                var minWidths = selectedColumns.Select(x => GetMinWidth(x)).ToList();
                var newWidths = new List<Length>(minWidths);
                var freeWidth = totalSelected - newWidths.Sum(x => x.ToTwips());
                var minSizeRoundResult = (int)Math.Ceiling(freeWidth / Designer.DesignerCultureService.GridUIMinCellSize.Width.ToTwips());

                for (var i = 0; i < minSizeRoundResult; ++i)
                {
                    var indexOfThinnestColumn = newWidths.IndexOf(newWidths.Min());
                    newWidths[indexOfThinnestColumn] = newWidths[indexOfThinnestColumn] +
                                                       Length.FromTwips(
                                                           Designer.DesignerCultureService.GridUIMinCellSize.Width.ToTwips(),
                                                           newWidths[indexOfThinnestColumn].OriginalUnit);
                }

                var totalNew = selectedColumns.Sum(x => x.Width.ToTwips());
                var totalNewWidths = newWidths.Sum(x => x.ToTwips());
                var remainder = totalNew - totalNewWidths;
                if (remainder != 0)
                {
                    var index = remainder > 0 ? newWidths.IndexOf(newWidths.Min()) : minWidths.IndexOf(minWidths.Min());
                    newWidths[index] = newWidths[index] + Length.FromTwips(remainder, newWidths[index].OriginalUnit);
                }

                for (var i = 0; i < selectedColumns.Count; i++)
                {
                    selectedColumns[i].Width = newWidths[i];
                }

                Designer.SyncSizesWithViewModel();
            }
        }

        #endregion

        #region Selection
        /// <summary>
        /// Represents first selected cell.
        /// </summary>
        public TxCell FirstSelectedCell
        {
            get
            {
                return _firstSelectedCell;
            }
            // Setting the first selected cell rebuilds the whole selection, so that cell moves to
            // the front of SelectedCells.Cells.
            set
            {
                _firstSelectedCell = value;
                UpdateSelection();
            }
        }

        /// <summary>
        /// Represents range of selected cells.
        /// </summary>
        public CellRange SelectedCells { get; private set; }

        /// <summary>
        /// Replaced whenever the selection is reset or updated; the resize paths call its
        /// UpdateMatrix after changing sizes.
        /// </summary>
        public TxSelectionHelper SelectionHelper { get; private set; }

        public List<TxColumn> SelectedColumns { get { return _selectedColumns ?? new List<TxColumn>(); } }

        public List<TxRow> SelectedRows { get { return _selectedRows ?? new List<TxRow>(); } }

        public List<TablixMember> SelectedMembers { get { return _selectedMembers ?? new List<TablixMember>(); } }

        /// <summary>
        /// Created on first read for the designer with AdjustWidthAndHeight behaviour.
        /// UpdateFixedSizeGlyphVisibility adds it to the default adorner or removes it.
        /// </summary>
        internal FixedSizeGlyph FixedSizeGlyph =>
            _fixedSizeGlyph ?? (_fixedSizeGlyph = new FixedSizeGlyph(Designer.BehaviorService, Designer, FixedSizeGlyphBehavior.AdjustWidthAndHeight));

        /// <summary>
        /// Empties the selection; a cell range of -1 on every bound stands for no selected cells.
        /// </summary>
        private void ResetSelection()
        {
            _selectedColumns = new List<TxColumn>();
            _selectedRows = new List<TxRow>();
            _selectedMembers = new List<TablixMember>();
            SelectedCells = new CellRange(-1, -1, -1, -1) {Cells = new List<TxCell>()};
            SelectionHelper = new TxSelectionHelper(this);
        }

        /// <summary>
        /// Rebuilds the selection from the selection service. Selected cell items come first, with
        /// FirstSelectedCell at index 0, then cells that stand for selected row or column members
        /// are added without duplicates. Selected columns and rows are found through their
        /// descriptors. Any selection shows the header and decoration adorners; no selection resets
        /// the behavior's selection info and hides all adorners.
        /// </summary>
        private void UpdateSelection()
        {
            var selectedCells = new List<TxCell>();

            foreach (var cell in Cells.Where(cell => cell != null && cell.ReportItem != null).Where(
                cell => Designer.SelectionService.GetComponentSelected(cell.ReportItem)))
            {
                if (cell == FirstSelectedCell)
                {
                    selectedCells.Insert(0, cell);
                }
                else
                {
                    selectedCells.Add(cell);
                }
            }

            foreach (var memberDesigner in Designer.SelectionService.GetSelectedComponents().OfType<TxMemberDesigner>())
            {
                // A grouping member without a header selects every cell on its group's level
                // across the group's span.
                if (memberDesigner.Component.Grouping != null && memberDesigner.Component.TablixHeader == null)
                {
                    // empty group
                    GetCellsForEmptyGrouping(memberDesigner.Component, selectedCells);
                }
                else if (memberDesigner.Component.Grouping == null && memberDesigner.Component.TablixHeader == null)
                {
                    // empty static
                    var emptyCell = EmptyCells.FirstOrDefault(ec => ec.Member.Component == memberDesigner.Component);
                    // A static member without a header has only a placeholder in EmptyCells, so
                    // the real cell at that placeholder's column and row is selected instead.
                    if (emptyCell != null)
                    {
                        var cell =
                            Cells.FirstOrDefault(
                                c => c.Column == emptyCell.Column && c.Row == emptyCell.Row && !selectedCells.Contains(c));
                        if (cell != null)
                        {
                            selectedCells.Add(cell);
                        }
                    }
                }
                else
                {
                    // static or normal group
                    GetCellsForStatic(memberDesigner.Component, selectedCells);
                }
            }

            // Only each cell's starting row and column count toward the bounds, not its spans.
            // Example: cells at column 2, row 1 and column 3, row 4 give columns 2 to 3 and rows 1
            // to 4.
            var minColumnIndex = int.MaxValue;
            var minRowIndex = int.MaxValue;
            var maxColumnIndex = -1;
            var maxRowIndex = -1;

            foreach (var item in selectedCells)
            {
                minRowIndex = item.Row.Index < minRowIndex ? item.Row.Index : minRowIndex;
                minColumnIndex = item.Column.Index < minColumnIndex ? item.Column.Index : minColumnIndex;
                maxRowIndex = item.Row.Index > maxRowIndex ? item.Row.Index : maxRowIndex;
                maxColumnIndex = item.Column.Index > maxColumnIndex ? item.Column.Index : maxColumnIndex;
            }

            SelectedCells = selectedCells.Count > 0
                ? new CellRange(minColumnIndex, maxColumnIndex, minRowIndex, maxRowIndex) {Cells = selectedCells}
                : new CellRange(-1, -1, -1, -1) {Cells = selectedCells};

            // Descriptors are looked up by column or row index, so ColumnDescriptors and
            // RowDescriptors must match Columns and Rows in count, which
            // UpdateRowColumnDescriptors ensures during Update.
            _selectedColumns =
                Columns.Where(column => Designer.SelectionService.GetComponentSelected(ColumnDescriptors[column.Index]))
                    .ToList();
            _selectedRows = Rows.Where(row => Designer.SelectionService.GetComponentSelected(RowDescriptors[row.Index]))
                .ToList();
            // Members of row groups come before those of column groups.
            _selectedMembers =
                RowGroups.Concat(ColGroups).Select(g => g.Member).Where(m => Designer.SelectionService.GetComponentSelected(m))
                    .Select(m => m.Component).ToList();

            SelectionHelper = new TxSelectionHelper(this);

            if (SelectedCells.Cells.Any() || SelectedColumns.Any() || SelectedRows.Any())
            {
                ShowHeaderAdorner();
                ShowDecorationAdorner();
                HideInsertAdorners();
            }
            else
            {
                Behavior.ResetSelectionInfo();
               HideAllAdorners();
            }
        }

        /// <summary>
        /// Only for an IsFplReport tablix: the fixed size glyph is shown while the tablix is the
        /// only selected component and removed otherwise.
        /// </summary>
        private void UpdateFixedSizeGlyphVisibility()
        {
            if(!IsFplReport)
            {
                return;
            }

            if (Designer.IsComponentSelected && Designer.SelectionService.SelectionCount == 1)
            {
                Designer.BehaviorService.AddToDefaultAdorner(FixedSizeGlyph);
            }
            else
            {
                Designer.BehaviorService.RemoveGlyph(FixedSizeGlyph);
            }

            Designer.BehaviorService.Invalidate();
        }

        /// <summary>
        /// Concatenates, column by column in the given order, the cells whose starting column is
        /// one of the given columns; a cell that only spans into a column is not included. The
        /// result is evaluated lazily against Cells.
        /// </summary>
        public IEnumerable<TxCell> GetCellsForColumns(List<TxColumn> columns)
        {
            return columns.Aggregate(Enumerable.Empty<TxCell>(),
                (current, column) => current.Concat(Cells.Where(cell => cell.Column == column)));
        }

        public IEnumerable<TxCell> GetCellsForRows(List<TxRow> rows)
        {
            return rows.Aggregate(Enumerable.Empty<TxCell>(),
                (current, row) => current.Concat(Cells.Where(cell => cell.Row == row)));
        }

        /// <summary>
        /// Same as GetCellsForColumns, but over the placeholder cells of members without headers.
        /// </summary>
        public IEnumerable<TxCell> GetEmptyCellsForColumns(List<TxColumn> columns)
        {
            return columns.Aggregate(Enumerable.Empty<TxCell>(),
                (current, column) => current.Concat(EmptyCells.Where(cell => cell.Column == column)));
        }

        public IEnumerable<TxCell> GetEmptyCellsForRows(List<TxRow> rows)
        {
            return rows.Aggregate(Enumerable.Empty<TxCell>(),
                (current, row) => current.Concat(EmptyCells.Where(cell => cell.Row == row)));
        }

        /// <summary>
        /// Adds the first cell owned by member that is not already in selectedCells; nothing is
        /// added when no such cell is left.
        /// </summary>
        public void GetCellsForStatic(TablixMember member, List<TxCell> selectedCells)
        {
            var cell = Cells.FirstOrDefault(
                c => c.Member != null && c.Member.Component == member && !selectedCells.Contains(c));

            if (cell != null)
            {
                selectedCells.Add(cell);
            }
        }

        /// <summary>
        /// Column groups are searched first. For a column group, the cells on row group.Level from
        /// column Start to End are added; for a row group, the cells in column group.Level from row
        /// Start to End. Cells already in the list are skipped.
        /// </summary>
        public void GetCellsForEmptyGrouping(TablixMember member, List<TxCell> selectedCells)
        {
            var group = ColGroups.FirstOrDefault(cg => cg.Group.Component == member.Grouping);

            if (group != null)
            {
                selectedCells.AddRange(
                    Cells.Where(c =>
                                c.Row.Index == group.Level &&
                                c.Column.Index >= group.Start &&
                                c.Column.Index <= group.End &&
                                !selectedCells.Contains(c)));
                return;
            }

            group = RowGroups.FirstOrDefault(cg => cg.Group.Component == member.Grouping);

            if (group != null)
            {
                selectedCells.AddRange(
                    Cells.Where(c =>
                                c.Column.Index == group.Level &&
                                c.Row.Index >= group.Start &&
                                c.Row.Index <= group.End &&
                                !selectedCells.Contains(c)));
            }
        }

        /// <summary>
        /// When the tablix item itself is selected, the selection is set to a cell whose item is
        /// also selected, and the cell range is cleared. During a tablix operation the rebuild is
        /// skipped, since PerformTablixOperation rebuilds the model when the edit is kept. The
        /// fixed size glyph is refreshed on every call.
        /// </summary>
        private void SelectionChangedCallback(object sender, EventArgs e)
        {
            ICoreSelectionTrackService selSrv = Designer.SelectionService;

            if (selSrv.GetComponentSelected(Designer.ReportItem)) // select cell instead
            {
                foreach (var cell in Cells)
                {
                    if (selSrv.GetComponentSelected(cell.ReportItem))
                    {
                        selSrv.SetSelectedComponents(new object[] { cell.ReportItem });
                    }
                }

                SelectedCells = new CellRange(new List<TxCell>());
            }

            if (!IsTablixOperationInProgress)
            {
                UpdateSelection();
            }

            UpdateFixedSizeGlyphVisibility();
        }
        #endregion

        #region Operation Context

        /// <summary>
        /// Creates operation context.
        /// </summary>
        /// <returns></returns>
        public TablixOperationContext CreateContext()
        {
            // The column header group for the selection is the deepest group (highest Level) whose
            // span and level contain the selected cells; the row header group is chosen the same
            // way. Either is null when no group fits.
            var selectionHeader =
                ColGroups.Where(group => SelectedCells.IsSubsetOfColumns(group.Start, group.End, group.Level))
                    .OrderByDescending(group => group.Level)
                    .FirstOrDefault();

            var rowHeader =
                RowGroups.Where(group => SelectedCells.IsSubsetOfRows(group.Start, group.End, group.Level))
                    .OrderByDescending(group => @group.Level)
                    .FirstOrDefault();


            // The intersecting group lists are passed as deferred queries, so they are filtered
            // against SelectedCells each time they are enumerated.
            return new TablixOperationContext(this, selectionHeader, rowHeader,
                // ReSharper disable PossibleMultipleEnumeration
                ColGroups.Where(group => SelectedCells.IsIntersectColumns(group.Start, group.End, group.Level)),
                RowGroups.Where(group => SelectedCells.IsIntersectRows(group.Start, group.End, group.Level)),
                // ReSharper restore PossibleMultipleEnumeration
                SelectedColumns, SelectedRows, SelectedCells.Cells, SelectedMembers);
        }

        #endregion

        /// <summary>
        /// Updates ViewModel.
        /// </summary>
        public void Update(bool keepMainAdorners = false)
        {
            // Full rebuild: adorners, selection and all lists are cleared first, and without body
            // columns or rows the model stays empty. Otherwise the grid is rebuilt, each cell item
            // gets its designer, and descriptors are matched to the new counts before the
            // selection is read back through them. keepMainAdorners shows the header and
            // decoration adorners again even if UpdateSelection hid them.
            var internalDesigner = Designer.InternalDesigner;

            HideAllAdorners();
            ResetSelection();
            Reset();

            if (internalDesigner.Body.BodyColumns.Count == 0 || internalDesigner.Body.BodyRows.Count == 0)
            {
                return;
            }

            ConvertTablix();
            InitCellDesigners();

            UpdateRowColumnDescriptors();

            UpdateSelection();

            Glyph.Update(true);

            if (keepMainAdorners)
            {
                ShowHeaderAdorner();
                ShowDecorationAdorner();
            }
        }

        /// <summary>
        /// Converts the Tablix by re-creating Colums, Rows from the whole Tablix.
        /// </summary>
        internal void ConvertTablix()
        {
            // The order is required. The headers insert lines in front of the body and shift
            // existing indices, the row header also shifts the column groups made by the column
            // header, and the corner uses the top-left indices the headers create.
            ConvertBody();
            ConvertColumnHeader();
            ConvertRowHeader();
            ConvertCorner();
        }

        /// <summary>
        /// Creates one column and one row per body column and row, sized from the component's
        /// TablixBody, at indices from 0. Each body cell with contents becomes a cell anchored at
        /// its column and row with its contents' spans.
        /// </summary>
        private void ConvertBody()
        {
            var internalDesigner = Designer.InternalDesigner;
            var component = (GrapeCity.ActiveReports.PageReportModel.Tablix) Designer.Component;

            for (var columnIndex = 0; columnIndex < internalDesigner.Body.BodyColumns.Count; columnIndex++)
            {
                Columns.Add(new TxColumn
                {
                    Index = columnIndex,
                    Width = component.TablixBody.TablixColumns[columnIndex].Width
                });
            }

            for (var rowIndex = 0; rowIndex < internalDesigner.Body.BodyRows.Count; rowIndex++)
            {
                Rows.Add(new TxRow {Index = rowIndex, Height = component.TablixBody.TablixRows[rowIndex].Height});
            }

            BodyRange = new CellRange(
                0, internalDesigner.Body.BodyColumns.Count - 1,
                0, internalDesigner.Body.BodyRows.Count - 1)
            {
                Cells = new List<TxCell>()
            };

            var rowIdx = 0;
            foreach (var bodyRow in internalDesigner.Body.BodyRows)
            {
                var columnIdx = 0;
                foreach (var bodyCell in bodyRow.Cells)
                {
                    if (bodyCell.CellContents != null)
                    {
                        var txCell = new TxCell(Columns[columnIdx], Rows[rowIdx], Designer.Host)
                            {
                                RowSpan = bodyCell.CellContents.RowSpan,
                                ColSpan = bodyCell.CellContents.ColSpan,
                                BodyCell = bodyCell,
                                Area = Areas.Body
                            };

                        if (bodyCell.CellContents.Component.ReportItem == null)
                        {
                            return;
                        }

                        txCell.Contents = bodyCell.CellContents.Component;
                        Cells.Add(txCell);

                        BodyRange.Cells.Add(txCell);

                        // The column index moves on by the span, so a cell with ColSpan 2 at
                        // column 0 puts the next cell at column 2.
                        columnIdx += bodyCell.CellContents.ColSpan;
                    }
                }
                rowIdx++;
            }
        }

        /// <summary>
        /// Turns the column hierarchy into header rows above the body. Distinct start offsets of
        /// all member headers, plus the deepest end offset, become level boundaries, and each
        /// header row is as tall as the gap between two boundaries. Example: a 0.25in header with a
        /// 0.3in child header gives boundaries 0, 0.25in and 0.55in, so two header rows of 0.25in
        /// and 0.3in, and every body row moves down by two.
        /// </summary>
        private void ConvertColumnHeader()
        {
            var internalDesigner = Designer.InternalDesigner;
            var currentStart = Designer.DesignerCultureService.ZeroLength;
            var rootEnd = currentStart;
            var distances = new HashSet<Length>();

            foreach (TxMemberDesigner member in internalDesigner.ColumnHierarchy.Members)
            {
                var end = CollectDistances(member.Component, currentStart, currentStart, distances);
                if (end > rootEnd)
                {
                    rootEnd = end;
                }
            }

            var headerRowLevels = distances.OrderBy(d => d)
                .Select((d, i) => new { Index = i, Distance = d })
                .ToDictionary(a => a.Index, a => a.Distance);
            headerRowLevels.Add(headerRowLevels.Count, rootEnd);

            // Level sizes above one twip are kept for the visibility lookup; a first boundary at
            // offset zero gives a zero size and drops out.
            var rowSizes = headerRowLevels.Values
                .Select((o, i) => i > 0 ? o - headerRowLevels[i - 1] : o)
                .Where(size => size.ToTwips() > 1)
                .ToArray();

            var visibilities =
                CollectLevelVisibilities(internalDesigner.ColumnHierarchy.Component.TablixMembers, rowSizes);

            // headerRowLevels.Count - 1 is the number of header rows.
            BodyRange.StartRow += headerRowLevels.Count - 1;
            BodyRange.EndRow += headerRowLevels.Count - 1;
            foreach (var row in Rows)
            {
                row.Index += headerRowLevels.Count - 1;
            }

            // Header rows are inserted at the front from the bottom level up, so they end at
            // indices 0 to count - 1. Each takes the Hidden expression of its level, or an empty
            // expression past the end of the list.
            for (var i = headerRowLevels.Count - 2; i >= 0; i--)
            {
                var row = new TxRow {Index = i, Height = headerRowLevels[i + 1] - (headerRowLevels[i])};
                row.Hidden = (i < visibilities.Length ? visibilities[i] : (ExpressionInfo)string.Empty);
                Rows.Insert(0, row);
            }

            var index = 0;
            var cellCurrentStart = Designer.DesignerCultureService.ZeroLength;

            // Cells are laid out from column 0; EnumerateCells returns how many columns each top
            // member covered, which moves the next member along.
            foreach (TxMemberDesigner member in internalDesigner.ColumnHierarchy.Members)
            {
                index += EnumerateCells(member, index, 0, 0, cellCurrentStart, headerRowLevels, null);
            }
        }

        /// <summary>
        /// Mirror of ConvertColumnHeader for the row hierarchy, inserting header columns to the
        /// left of the body.
        /// </summary>
        private void ConvertRowHeader()
        {
            var internalDesigner = Designer.InternalDesigner;
            var currentStart = Designer.DesignerCultureService.ZeroLength;
            var rootEnd = currentStart;
            var distances = new HashSet<Length>();

            foreach (TxMemberDesigner member in internalDesigner.RowHierarchy.Members)
            {
                var end = CollectDistances(member.Component, currentStart, currentStart, distances);
                if (end > rootEnd)
                {
                    rootEnd = end;
                }
            }

            var headerColLevels = distances.OrderBy(d => d)
                .Select((d, i) => new { Index = i, Distance = d })
                .ToDictionary(a => a.Index, a => a.Distance);
            headerColLevels.Add(headerColLevels.Count, rootEnd);

            var columnSizes = headerColLevels.Values
                .Select((o, i) => i > 0 ? o - headerColLevels[i - 1] : o)
                .Where(size => size.ToTwips() > 1)
                .ToArray();

            var visibilities =
                CollectLevelVisibilities(internalDesigner.RowHierarchy.Component.TablixMembers, columnSizes);


            // The column groups built by ConvertColumnHeader are shifted right along with the body
            // columns and BodyRange.
            BodyRange.StartColumn += headerColLevels.Count - 1;
            BodyRange.EndColumn += headerColLevels.Count - 1;
            foreach (var column in Columns)
            {
                column.Index += headerColLevels.Count - 1;
            }
            foreach (var group in ColGroups)
            {
                group.Start += headerColLevels.Count - 1;
                group.End += headerColLevels.Count - 1;
            }

            for (var i = headerColLevels.Count - 2; i >= 0; i--)
            {
                var column = new TxColumn { Index = i, Width = headerColLevels[i + 1] - (headerColLevels[i]) };
                column.Hidden = (i < visibilities.Length ? visibilities[i] : (ExpressionInfo)string.Empty);
                Columns.Insert(0, column);
            }

            // Row header cells start at the first body row, which comes after the header rows
            // already inserted.
            var index = Rows.Count - internalDesigner.Body.BodyRows.Count;
            var cellCurrentStart = Designer.DesignerCultureService.ZeroLength;

            foreach (TxMemberDesigner member in internalDesigner.RowHierarchy.Members)
            {
                index += EnumerateCells(member, index, 0, 0, cellCurrentStart, headerColLevels, null, true);
            }
        }

        /// <summary>
        /// Returns the Hidden expression of the member starting at each level; a level where no
        /// member starts stays null.
        /// </summary>
        private static ExpressionInfo[] CollectLevelVisibilities(IEnumerable<TablixMember> members,
            Length[] levelSizes)
        {
            var visibilities = new ExpressionInfo[levelSizes.Length];

            CollectLevelVisibilities(members, levelSizes, 0, visibilities);

            return visibilities;
        }

        private static void CollectLevelVisibilities(IEnumerable<TablixMember> members, Length[] levelSizes, int start,
            ExpressionInfo[] levelVisibilities)
        {
            // Each member with a header records its Hidden expression (the member's visibility in
            // the page model) at the level where it starts; a later sibling starting on the same
            // level overwrites it. Children start after the levels the member's size covers.
            foreach (var member in members)
            {
                // A member covers ExtraTotalSize when that is set, else its header size, else
                // nothing.
                var size = member.ExtraTotalSize ?? member.TablixHeader?.Size ?? Length.Zero;
                // A leftover of at most levelSizes.Length + 1 twips counts as fully spanned.
                var span = CalculateSpan(levelSizes, start, size, levelSizes.Length + 1);

                if (start < levelVisibilities.Length)
                {
                    levelVisibilities[start] = member.TablixHeader == null ? null : member.Visibility?.Hidden;
                }

                if (member.TablixMembers.Count > 0)
                {
                    CollectLevelVisibilities(member.TablixMembers, levelSizes, start + span, levelVisibilities);
                }
            }
        }

        /// <summary>
        /// Counts how many levels from startIndex the size fills by subtracting each level's size
        /// until what is left is within tolerance twips or the levels run out. Example: sizes of
        /// 360 and 432 twips, a size of 792 and a tolerance of 3 leave 792, then 432, then 0, for a
        /// span of 2.
        /// </summary>
        private static int CalculateSpan(Length[] levelSizes, int startIndex, Length totalSize, int tolerance)
        {
            var resultSpan = 0;

            for (var occupied = totalSize; occupied.ToTwips() > tolerance && startIndex + resultSpan < levelSizes.Length; occupied -= levelSizes[startIndex + resultSpan], resultSpan++)
            {
            }

            return resultSpan;
        }

        /// <summary>
        /// Corner cells use their row and column positions directly as grid indices, which point at
        /// the header rows and columns inserted by the two hierarchy conversions.
        /// </summary>
        private void ConvertCorner()
        {
            var internalDesigner = Designer.InternalDesigner;

            if (internalDesigner.Corner.CornerRows.Count == 0) return;

            for (var rowIndex = 0; rowIndex < internalDesigner.Corner.CornerRows.Count; rowIndex++)
            {
                for (var columnIndex = 0;
                     columnIndex < internalDesigner.Corner.CornerRows[rowIndex].CornerCells.Count;
                     columnIndex++)
                {
                    var cornerCell = internalDesigner.Corner.CornerRows[rowIndex].CornerCells[columnIndex];
                    if (cornerCell.CellContents != null)
                    {
                        var txCell = new TxCell(Columns[columnIndex], Rows[rowIndex], Designer.Host)
                            {
                                RowSpan = cornerCell.CellContents.RowSpan,
                                ColSpan = cornerCell.CellContents.ColSpan,
                                CornerCell = cornerCell,
                                Area = Areas.Corner
                            };

                        if (cornerCell.CellContents.Component.ReportItem == null)
                        {
                            return;
                        }

                        txCell.Contents = cornerCell.CellContents.Component;
                        Cells.Add(txCell);
                    }
                }
            }
        }

        /// <summary>
        /// Clears every list except the descriptors, which UpdateRowColumnDescriptors reconciles so
        /// that existing descriptor components are kept across a rebuild.
        /// </summary>
        internal void Reset()
        {
            EmptyCells.Clear();
            Cells.Clear();
            Columns.Clear();
            Rows.Clear();
            ColGroups.Clear();
            RowGroups.Clear();
        }

        /// <summary>
        /// Recursively records the offset where each member with a header begins, skipping offsets
        /// almost equal to one already seen, and returns the farthest end offset in the subtree.
        /// Children start after their parent's header; callers pass a zero start, so a headerless
        /// parent passes its own offset on. Example: a 0.25in header with a 0.3in child header
        /// records 0 and 0.25in and returns 0.55in.
        /// </summary>
        internal static Length CollectDistances(TablixMember member, Length start, Length currentStart, HashSet<Length> distances)
        {
            if (member.TablixHeader != null && !distances.Any(d => d.AlmostEquals(currentStart)))
            {
                distances.Add(currentStart);
            }

            var end = member.TablixHeader != null ? currentStart + member.TablixHeader.Size : start;

            foreach (TablixMember childMember in member.TablixMembers)
            {
                var currentEnd = CollectDistances(childMember, start,
                    currentStart + (member.TablixHeader != null ? member.TablixHeader.Size : start), distances);

                if (currentEnd > end)
                {
                    end = currentEnd;
                }
            }

            return end;
        }

        /// <summary>
        /// Finds the level index whose boundary almost equals start; an offset matching no boundary
        /// gives 0.
        /// </summary>
        private static int GetLevel(Length start, Dictionary<int, Length> levels)
        {
            var level =
                levels.Where(level => level.Value.AlmostEquals(start))
                    .Select(level => level.Key)
                    .FirstOrDefault();
            return level;
        }

        /// <summary>
        /// Places a member and its descendants. hp is the position along the hierarchy and vp the
        /// header level. Returns hs, the number of leaf positions covered, which is 1 for a
        /// childless member. A grouped member adds a TxGroup spanning hp to hp + hs - 1 at level
        /// vp, with Depth counting enclosing groups. A header cell spans size levels and hs
        /// positions; a member with neither header nor group gets a placeholder in EmptyCells.
        /// </summary>
        private int EnumerateCells(TxMemberDesigner member, int hp, int vp, int depth, Length start, Dictionary<int, Length> levels, TxGroup parentGroup, bool isRowHeader = false)
        {
            TxGroup group = null;

            if (member.Group != null)
            {
                group = new TxGroup { Member = member, Group = member.Group, Level = vp, Depth = depth };
                depth++;
            }

            TablixMember staticMember = member.Component;

            var start1 = hp;
            // Levels covered by the header: the level index at its end minus the one at its start.
            // Example: boundaries 0, 0.25in and 0.55in with a 0.3in header starting at 0.25in give
            // 2 - 1 = 1.
            var size = staticMember.TablixHeader != null
                ? GetLevel(start + staticMember.TablixHeader.Size, levels) - GetLevel(start, levels)
                : 1;
            var hs = staticMember.TablixMembers.Any() ? 0 : 1;

            foreach (TxMemberDesigner childMember in member.ChildMembers)
            {
                // Children of a headed member sit on the level after its header and start at its
                // end offset; under a headerless member they stay on the same level. Each child
                // starts after the positions its earlier siblings took.
                hs += staticMember.TablixHeader != null
                    ? EnumerateCells(childMember, start1 + hs, vp + size, depth, start + staticMember.TablixHeader.Size, levels, group ?? parentGroup, isRowHeader)
                    : EnumerateCells(childMember, start1 + hs, vp, depth, start, levels, group ?? parentGroup, isRowHeader);
            }

            if (group != null)
            {
                group.Start = hp;
                group.End = hp + hs - 1; // -1 - for counting from 0

                if (isRowHeader)
                {
                    RowGroups.Add(group);
                }
                else
                {
                    ColGroups.Add(group);
                }
            }

            // For row headers the axes swap: hp picks the row and vp the column.
            var row = isRowHeader ? Rows[hp] : Rows[vp];
            var column = isRowHeader ? Columns[vp] : Columns[hp];

            // A headerless member produces no real cell; its hs still advances the caller's
            // position.
            if (staticMember.TablixHeader == null)
            {
                if (member.Group == null)
                {
                    EmptyCells.Add(
                        new TxCell(column, row, Designer.Host)
                            {
                                RowSpan = 1,
                                ColSpan = 1,
                                Member = member,
                                Area = (isRowHeader ? Areas.RowHierarchy : Areas.ColumnHierarchy)
                            });
                }

                return hs;
            }

            var txCell = new TxCell(column, row, Designer.Host)
                {
                    RowSpan = isRowHeader ? hs : size,
                    ColSpan = isRowHeader ? size : hs,
                    Member = member,
                    Area = (isRowHeader ? Areas.RowHierarchy : Areas.ColumnHierarchy)
                };

            txCell.Contents = staticMember.TablixHeader.CellContents;
            Cells.Add(txCell);

            return hs;
        }

        /// <summary>
        /// For each cell, makes the tablix the parent of the cell's item and sites the item in the
        /// designer host; when a ReportItemDesigner results, it applies the extra properties.
        /// </summary>
        private void InitCellDesigners()
        {
            foreach (var cell in Cells)
            {
                if (cell.Contents == null || cell.Contents.ReportItem == null)
                {
                    return;
                }

                var host = Designer.Host;
                if (host == null)
                {
                    return;
                }

                cell.Contents.ReportItem.Parent = (GrapeCity.ActiveReports.PageReportModel.Tablix)Designer.Component;
                host.SiteReportComponent(cell.Contents.ReportItem);

                var itemDesigner = host.GetDesigner(cell.Contents.ReportItem) as ReportItemDesigner;
                if (itemDesigner == null)
                {
                    return;
                }

                SetAdditionalProperties(cell, itemDesigner);
            }
        }

        /// <summary>
        /// A body cell holding a TextBox gets the body cell's AutoMerge property as a shadow
        /// property on the item designer.
        /// </summary>
        private static void SetAdditionalProperties(TxCell txCell, ReportItemDesigner itemDesigner)
        {
            if (txCell.BodyCell != null)
            {
                if (txCell.ReportItem is TextBox)
                {
                    var autoMergeProperty = txCell.BodyCell.AutoMergeProperty;
                    itemDesigner.ShadowProperties[autoMergeProperty.Name] = autoMergeProperty;
                }
            }
        }

        /// <summary>
        /// Brings the descriptor lists to the same counts as Rows and Columns so that selection can
        /// look descriptors up by index. New descriptors are created through the designer host and
        /// inserted at the index of a descriptor marked KeepSelected, pushing it further down, or
        /// else appended; surplus descriptors are removed from the front. Example: 4 row
        /// descriptors and 6 rows create 2 more.
        /// </summary>
        private void UpdateRowColumnDescriptors()
        {
            var rowsDelta = Rows.Count - RowDescriptors.Count;
            var columnsDelta = Columns.Count - ColumnDescriptors.Count;

            if (rowsDelta > 0)
            {
                while (rowsDelta > 0)
                {
                    var rowDescriptor = Designer.Host.CreateComponent(typeof(TablixRowDescriptor)) as TablixRowDescriptor;
                    rowDescriptor.Initialize(this);

                    var reservedRow = RowDescriptors.FirstOrDefault(r => r.KeepSelected);
                    if (reservedRow != null)
                    {
                        RowDescriptors.Insert(reservedRow.Index, rowDescriptor);
                    }
                    else
                    {
                        RowDescriptors.Add(rowDescriptor);
                    }
                    rowsDelta--;
                }
            }
            else if (rowsDelta < 0)
            {
                RowDescriptors.RemoveRange(0, Math.Abs(rowsDelta));
            }

            if (columnsDelta > 0)
            {
                while (columnsDelta > 0)
                {
                    var columnDescriptor = Designer.Host.CreateComponent(typeof(TablixColumnDescriptor)) as TablixColumnDescriptor;
                    columnDescriptor.Initialize(this);

                    var reservedColumn = ColumnDescriptors.FirstOrDefault(r => r.KeepSelected);
                    if (reservedColumn != null)
                    {
                        ColumnDescriptors.Insert(reservedColumn.Index, columnDescriptor);
                    }
                    else
                    {
                        ColumnDescriptors.Add(columnDescriptor);
                    }
                    columnsDelta--;
                }
            }
            else if (columnsDelta < 0)
            {
                ColumnDescriptors.RemoveRange(0, Math.Abs(columnsDelta));
            }

            // Indices are renumbered to list positions and every KeepSelected mark is cleared, so
            // a mark lasts for one rebuild only.
            for (var i = 0; i < RowDescriptors.Count; i++)
            {
                RowDescriptors[i].Index = i;
                if (RowDescriptors[i].KeepSelected)
                {
                    RowDescriptors[i].KeepSelected = false;
                }
            }

            for (var i = 0; i < ColumnDescriptors.Count; i++)
            {
                ColumnDescriptors[i].Index = i;
                if (ColumnDescriptors[i].KeepSelected)
                {
                    ColumnDescriptors[i].KeepSelected = false;
                }
            }
        }
    }
}
