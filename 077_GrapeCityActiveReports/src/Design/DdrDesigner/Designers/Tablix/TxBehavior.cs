/*
 * Handles mouse and drag-and-drop input for a grid of cells exposed by a TxViewModel. Clicks and
 * drags on cells build rectangular cell selections, and drags on header glyphs build row or column
 * selections or resize the selected rows and columns. Items dropped onto a cell are placed into
 * it: fields, images, datasets, library report items, or report items moved or copied from
 * elsewhere. The anchor fields (_start*) are set on mouse down and read on later mouse moves. The
 * _last* fields record the element most recently under the pointer so each move only reacts to a
 * change. A sizes snapshot is taken on a left press so a resize ended with another button can be
 * rolled back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Adorners;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using Image = GrapeCity.ActiveReports.PageReportModel.Image;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    using DataSet = GrapeCity.ActiveReports.PageReportModel.DataSet;
    /// <summary>
    /// Tablix designer behavior.
    /// </summary>
    internal class TxBehavior : DefaultControlBehavior
    {
        /// <summary>
        /// Header glyphs are the row and column header strips; leaving one of them may hide the
        /// insert adorners.
        /// </summary>
        private static bool IsHeaderGlyph(Glyph glyph) => glyph is TxHeaderAdorner.TxHeaderGlyph;


        /// <summary>
        /// Row and column sizes captured at the start of a press, restored in OnMouseUp when a
        /// resize ends with a non-left button.
        /// </summary>
        private TxSizesSnapshot _sizesSnapshot;

        /// <summary>
        /// Anchor cell of a range selection; Shift-click and left-drag select the rectangle from
        /// here to the cell under the pointer.
        /// </summary>
        private TxCell _startCell;
        /// <summary>
        /// Cell last seen under the pointer, so OnMouseMove acts only when the pointer enters a
        /// different cell; also the target for OnFieldSelected.
        /// </summary>
        private TxCell _lastCell;

        /// <summary>
        /// Column and row anchors for header drag selection, paired with the last column or row
        /// reached so repeated moves over the same one do nothing.
        /// </summary>
        private TxColumn _startColumn;
        private TxColumn _lastColumn;

        private TxRow _startRow;
        private TxRow _lastRow;

        /// <summary>
        /// Selection captured after mouse down; a Shift-drag extends it instead of replacing it,
        /// and mouse up sets it back to null.
        /// </summary>
        private List<object> _prevSelectedCells;

        /// <summary>
        /// Tablix designer behavior constructor.
        /// </summary>
        /// <param name="viewmodel">Tablix designer VM.</param>
        public TxBehavior(TxViewModel viewmodel)
        {
            ViewModel = viewmodel;
            // Subscribing to Leave lets the anchors be dropped when focus leaves the designer.
            viewmodel.Designer.Leave += DesignerOnLeave;
        }

        private TxViewModel ViewModel { get; set; }

        private void DesignerOnLeave(object sender, EventArgs e)
        {
            // Clears the anchors so the next Shift-click starts a new range instead of extending
            // from a cell chosen before focus was lost; the _last* fields are kept.
            _startCell = null;
            ViewModel.FirstSelectedCell = _startCell;
            _startColumn = null;
            _startRow = null;
        }

        /// <summary>
        /// Grows the rectangle spanned by start and end until no merged cell sticks out of it.
        /// Found report items are appended to selectedCells, and that same list instance is
        /// returned. Example: start spans column 0 row 0, end spans column 2 row 1, giving range
        /// columns 0–2 and rows 0–1. A cell accepted by IsInRange that spans rows 1–3 is added to
        /// the seed list, so the next pass widens the range to rows 0–3 and checks again.
        /// </summary>
        private List<object> GetIntermediateCells(TxCell start, TxCell end, List<object> selectedCells)
        {
            var result = selectedCells;
            // With no start or end cell the given list comes back unchanged.
            if (start == null || end == null)
                return result;

            var cells = new List<TxCell> { start, end };
            bool needContinue;
            do
            {
                var aimingRange = new CellRange(
                                   cells.Min(d => d.StartColumnIndex),
                                   cells.Max(d => d.EndColumnIndex),
                                   cells.Min(d => d.StartRowIndex),
                                   cells.Max(d => d.EndRowIndex));
                needContinue = false;
                // Items already in the list are skipped, so each cell is added once and each pass
                // only looks at new cells.
                foreach (var cell in ViewModel.Cells.Where((n) => !selectedCells.Contains(n.ReportItem)).Where(aimingRange.IsInRange))
                {
                    result.Add(cell.ReportItem);
                    // A cell lying wholly inside the current range needs no widening; only cells
                    // reaching past an edge extend the seed list and force another pass.
                    if (cell.EndRowIndex <= aimingRange.EndRow && cell.EndColumnIndex <= aimingRange.EndColumn && cell.StartColumnIndex >= aimingRange.StartColumn && cell.StartRowIndex >= aimingRange.StartRow)
                        continue;
                    cells.Add(cell);
                    needContinue = true;
                }
            }
            while (needContinue);
            return result;
        }

        /// <summary>
        /// Returns the row or column descriptors between two indices inclusive, in either order.
        /// Example: start 3, end 1 gives descriptors 1, 2 and 3. The indices must be valid
        /// positions in the descriptor list.
        /// </summary>
        private List<object> GetGridRowColumnsFromInterval(int start, int end, bool isDealWithColumns)
        {
            var result = new List<object>();
            var min = Math.Min(start, end);
            var max = Math.Max(start, end);
            for (var i = min; i <= max; i++)
                result.Add(!isDealWithColumns
                    ? (object)ViewModel.RowDescriptors[i]
                    : ViewModel.ColumnDescriptors[i]);
            return result;
        }

        /// <summary>
        /// Drops all anchors and hover state and starts an empty previous-selection list.
        /// </summary>
        internal void ResetSelectionInfo()
        {
            _startCell = _lastCell = null;
            _startColumn = _lastColumn = null;
            _startRow = _lastRow = null;
            _prevSelectedCells = new List<object>();
        }

        /// <summary>
        /// Mouse down behavior.
        /// </summary>
        /// <param name="glyph">Corresponding glyph.</param>
        /// <param name="button">Mouse button.</param>
        /// <param name="mouseLoc">Mouse location.</param>
        /// <returns>true if message has been processed, false otherwise.</returns>
        public override bool OnMouseDown(Glyph glyph, MouseButtons button, Point mouseLoc)
        {
            // Both tests use equality, so Shift+Ctrl counts as neither multiselect nor Ctrl.
            var multiselect = (Control.ModifierKeys == Keys.Shift);
            var isCtrlPressed = (Control.ModifierKeys == Keys.Control);
            var cell = ViewModel.GetCellFromPoint(mouseLoc);
            if (button == MouseButtons.Left)
            {
                var column = GetColumnFromHeaderGlyph(glyph, mouseLoc);
                var row = GetRowFromHeaderGlyph(glyph, mouseLoc);
                // Snapshot taken on every left press so OnMouseUp can restore sizes if a resize is
                // cancelled.
                _sizesSnapshot = ViewModel.GetSizesSnapshot();
                // A plain or Ctrl press moves the anchor to the clicked cell, which may be null
                // when the press is outside any cell. A Shift press keeps an existing anchor so
                // the range extends from it.
                if (!multiselect || _startCell == null)
                {
                    _startCell = cell;
                    ViewModel.FirstSelectedCell = _startCell;
                }
                if (multiselect)
                {
                    ViewModel.FirstSelectedCell = _startCell;
                    // Shift-click replaces the selection with the full rectangle from the anchor
                    // to the clicked cell, including cells pulled in by merged spans.
                    ViewModel.Designer.SelectionService.SetSelectedComponents(GetIntermediateCells(_startCell, cell, new List<object>()), SelectionTypes.Replace);
                }
                // A plain click selects only the anchor cell's item; a Ctrl click leaves the
                // selection to the cell's own behavior or the base handler.
                if (!isCtrlPressed && !multiselect && _startCell != null)
                {
                    ViewModel.FirstSelectedCell = _startCell;
                    ViewModel.Designer.SelectionService.SetSelectedComponents(new object[] { _startCell.ReportItemDesigner.ReportItem });
                }
                // Column and row anchors come from the header hit at the press point, which is
                // null when the press was not on a header. With Shift or Ctrl held, an anchor is
                // set only if none existed and at most one component is selected; otherwise it
                // becomes null.
                _startColumn = CanChangeStartColumnRow(_startColumn == null) ? column : null;
                _startRow = CanChangeStartColumnRow(_startRow == null) ? row : null;
                // Records the selection as it stands after this press, for a Shift-drag in
                // OnMouseMove to extend.
                _prevSelectedCells = ViewModel.Designer.SelectionService.GetSelectedComponents().Cast<object>().ToList();
            }
            if (cell != null)
            {
                var rd = cell.ReportItemDesigner;
                // A cell holding a plain item gets the press through its own control glyph. Cells
                // holding grid, tablix or list designers fall through to the base handler instead.
                if (rd != null && rd.ControlGlyph != null && rd.ControlGlyph.Behavior != null && !(rd.ControlGlyph.ComponentDesigner is IGridDesigner)
                    && !(rd.ControlGlyph.ComponentDesigner is TablixDesigner) && !(rd.ControlGlyph.ComponentDesigner is ListDesigner))
                {
                    return rd.ControlGlyph.Behavior.OnMouseDown(rd.ControlGlyph, button, mouseLoc);
                }
            }
            return base.OnMouseDown(glyph, button, mouseLoc);
        }

        private bool CanChangeStartColumnRow(bool rowIsNull)
        {
            // True when neither Shift nor Ctrl is held alone, or when the current anchor is null
            // and no more than one component is selected.
            return Control.ModifierKeys != Keys.Shift && Control.ModifierKeys != Keys.Control || rowIsNull && ViewModel.Designer.SelectionService.SelectionCount <= 1;
        }

        /// <summary>
        /// Mouse up behavior.
        /// </summary>
        /// <param name="glyph">Corresponding glyph.</param>
        /// <param name="button">Mouse button.</param>
        /// <returns>true if message has been processed, false otherwise.</returns>
        public override bool OnMouseUp(Glyph glyph, MouseButtons button)
        {
            // Any release ends the Shift-extend state captured at mouse down.
            _prevSelectedCells = null;
            if (TrackingInfo.TrackSize)
            {
                // During a resize, a left release commits the new sizes through ResizeComponent.
                // Any other button restores the snapshot taken at mouse down.
                ClearDraggedGlyphs(glyph);
                if (button == MouseButtons.Left)
                    ResizeComponent(ViewModel.Glyph);
                else
                    ViewModel.RestoreSizes(_sizesSnapshot);
            }
            else
            {
                return base.OnMouseUp(glyph, button);
            }
            // Resetting tracking info and the last resize bounds makes the next resize measure
            // from the control's own bounds.
            TrackingInfo = new MouseTrackingInfo();
            ViewModel.LastResizeBounds = Rectangle.Empty;
            return true;
        }

        /// <summary>
        /// Mouse move behavior.
        /// </summary>
        /// <param name="glyph">Corresponding glyph.</param>
        /// <param name="button">Mouse button.</param>
        /// <param name="mouseLoc">Mouse location.</param>
        /// <returns>true if message has been processed, false otherwise.</returns>
        public override bool OnMouseMove(Glyph glyph, MouseButtons button, Point mouseLoc)
        {
            ICoreSelectionTrackService selectionService = ViewModel.Designer.SelectionService;

            var cell = ViewModel.GetCellFromPoint(mouseLoc);
            // The cell block only runs when the pointer enters a new cell, which keeps selection
            // updates and hover notifications from repeating within one cell.
            if (cell != null && cell != _lastCell)
            {
                if (MouseButtons.Left == button && _startCell != null)
                {
                    ViewModel.FirstSelectedCell = _startCell;
                    // Left-drag from an anchor replaces the selection with the rectangle up to
                    // this cell. With Shift held and a stored selection, the rectangle is appended
                    // to that stored list so earlier picks stay selected.
                    selectionService.SetSelectedComponents(GetIntermediateCells(_startCell, cell, Control.ModifierKeys != Keys.Shift || _prevSelectedCells == null ? new List<object>() : _prevSelectedCells), SelectionTypes.Replace);
                    _lastCell = cell;
                    return true;
                }

                // Without a drag, moving between cells sends leave and enter notifications to
                // cells whose designers show a field selector.
                if (_lastCell != null)
                {
                    var lastRid = _lastCell.ReportItemDesigner;
                    if (lastRid is IFieldSelectorDesigner)
                        lastRid.ControlGlyph.Behavior.OnMouseLeave(glyph);
                }

                var rid = cell.ReportItemDesigner;

                if (rid is IFieldSelectorDesigner)
                    rid.ControlGlyph.Behavior.OnMouseEnter(glyph);
                _lastCell = cell;
            }
            if (button == MouseButtons.Left)
            {
                // The index check skips an anchor that no longer lies within the current column
                // count.
                if (_startColumn != null && _startColumn.Index < ViewModel.Columns.Count)
                {
                    // The column under the pointer is read from the cell there or, off the cells,
                    // from the column header glyph.
                    var column = cell != null ? cell.Column : GetColumnFromHeaderGlyph(glyph, mouseLoc);
                    if (column != null && column != _lastColumn)
                    {
                        // Dragging across columns replaces the selection with every column
                        // descriptor between the anchor and the current column.
                        selectionService.SetSelectedComponents(GetGridRowColumnsFromInterval(_startColumn.Index, column.Index, true), SelectionTypes.Replace);
                        _lastColumn = column;
                        return true;
                    }
                }
                if (_startRow != null && _startRow.Index < ViewModel.Rows.Count)
                {
                    // Same as the column case, using the row anchor, the row under the pointer and
                    // the row descriptors.
                    var row = cell != null ? cell.Row : GetRowFromHeaderGlyph(glyph, mouseLoc);
                    if (row != null && row != _lastRow)
                    {
                        selectionService.SetSelectedComponents(GetGridRowColumnsFromInterval(_startRow.Index, row.Index, false), SelectionTypes.Replace);
                        _lastRow = row;
                        return true;
                    }
                }
            }
            // A resize in progress takes the move; otherwise the base behavior handles it.
            if (ResizeColumnRow(glyph))
                return true;
            return base.OnMouseMove(glyph, button, mouseLoc);
        }

        /// <summary>
        /// Moues leave behavior.
        /// </summary>
        /// <param name="glyph">Corresponding glyph.</param>
        /// <returns>true if message has been processed, false otherwise.</returns>
        public override bool OnMouseLeave(Glyph glyph)
        {
            // Insert adorners shown over a header are hidden on leaving it, unless an insert
            // adorner is currently active.
            if (IsHeaderGlyph(glyph) && !ViewModel.IsInsertAdornerActive)
                ViewModel.HideInsertAdorners();
            if (_lastCell != null)
            {
                // Hides the field selector of the last hovered cell so it does not stay open after
                // the pointer leaves.
                var fieldSelectorDesigner = _lastCell.ReportItemDesigner as IFieldSelectorDesigner;
                if (fieldSelectorDesigner != null)
                    fieldSelectorDesigner.ShowFieldSelector = false;
            }
            // Clearing the hover trackers makes the next move into any cell, column or row count
            // as a change.
            _lastCell = null;
            _lastColumn = null;
            _lastRow = null;
            // Every cell's control glyph gets the leave notification, not only the last hovered
            // one; null cells and cells without a glyph are skipped.
            foreach (var cell in ViewModel.Cells)
            {
                if (cell == null)
                    continue;
                if (cell.ReportItemDesigner?.ControlGlyph != null)
                    cell.ReportItemDesigner.ControlGlyph.Behavior.OnMouseLeave(glyph);
            }
            return base.OnMouseLeave(glyph);
        }

        /// <summary>
        /// OnDragOver behavior.
        /// </summary>
        /// <param name="glyph">Corresponding glyph.</param>
        /// <param name="e"> OnDragOver e.</param>
        public override void OnDragOver(Glyph glyph, DragEventArgs e)
        {
            if (e == null)
                return;

            // Drops are accepted only while a move is being tracked over the grid's own glyph and
            // the event carries data.
            if (!TrackingInfo.TrackMove || !(glyph is TxGlyph) || e.Data == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            var dragDrop = new DragDropInfo(this, glyph, e, true);
            var cell = ViewModel.GetCellFromPoint(dragDrop.Location);
            // A drop needs a target cell. A drop without glyphs (data rather than designer items)
            // also needs the container to accept it.
            if (cell == null || (dragDrop.Glyphs == null && !dragDrop.CanContainerAccept(true)))
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            var rid = cell.ReportItemDesigner;
            if (dragDrop.Glyphs != null)
            {
                // Several dragged glyphs can only go into a cell whose designer is composite;
                // other cells take at most one item.
                if (!(rid is IReportItemCompositeDesigner) && dragDrop.Glyphs.Count > 1)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
            }
            else if (dragDrop.DataObjectNavigator != null && rid != null)
                ViewModel.Designer.SelectionService.LogicalSelection = rid.Component;
            // The info built here is kept for OnDragDrop, and its effect is reported back to the
            // drag source.
            DragDrop = dragDrop;
            e.Effect = DragDrop.Effects;
        }

        /// <summary>
        /// OnDragLeave behavior.
        /// </summary>
        /// <param name="glyph">Corresponding glyph.</param>
        /// <param name="e">OnDragLeave e.</param>
        public override void OnDragLeave(Glyph glyph, EventArgs e)
        {
            base.OnDragLeave(glyph, e);
        }

        /// <summary>
        /// OnDragDrop behavior.
        /// </summary>
        /// <param name="glyph">Corresponding glyph.</param>
        /// <param name="e">OnDragDrop e.</param>
        public override void OnDragDrop(Glyph glyph, DragEventArgs e)
        {
            var dragDrop = DragDrop;
            // Drops that are not an active tracked move or copy, or that land outside the grid's
            // own glyph, are left to the base behavior.
            if (!dragDrop.Dragging || !TrackingInfo.TrackMove || e == null || e.Data == null
               || (e.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) == 0)
            {
                base.OnDragDrop(glyph, e);
                return;
            }
            if (!(glyph is TxGlyph))
            {
                base.OnDragDrop(glyph, e);
                return;
            }

            // ProcessingMove stays set while the wizard runs and the item is placed; the finally
            // block clears it even on an early return.
            ProcessingMove = true;
            try
            {
                dragDrop = DragDrop;
                if (dragDrop.DataObjectNavigator?.Nodes.Count > 0)
                {
                    dragDrop = DragDrop;
                    var dataSet = dragDrop.DataObjectNavigator?.Nodes[0]?.GetObject() as DataSet;
                    if (dataSet != null)
                    {
                        // Dropping a nested dataset returns here without placing anything;
                        // tracking and drag state are not reset on this path.
                        if (dataSet.IsNested())
                        {
                            return;
                        }
                    }
                }
                // The drag info is rebuilt from the drop event so the drop location is where the
                // button was released.
                DragDrop = new DragDropInfo(this, glyph, e, true);
                var reportItemBySmartTag = new DataBindingWizard.Services.Builders.ReportItemWizardHelper(new DataBindingWizard.Services.Builders.ItemInfoContextProviders.DragDropItemInfoContextProvider(DragDrop));
                var designerHost = ViewModel.Designer.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                var designerService = designerHost.GetService(typeof(IARDesignerService)) as IARDesignerService;
                // The wizard may build a component from the dropped data; a cancelled wizard
                // leaves the cell unchanged.
                var wizardResult = reportItemBySmartTag.GetReportItemUsingWizard(designerHost, designerService);
                if (!wizardResult.Cancelled)
                    DropItemToCell(wizardResult.Component, wizardResult);
            }
            finally
            {
                ProcessingMove = false;
            }
            TrackingInfo = new MouseTrackingInfo();
            DragDrop = default(DragDropInfo);
        }

        private TxColumn GetColumnFromHeaderGlyph(Glyph glyph, Point loc)
        {
            // Only the column header glyph yields a column, and hits on a resize zone are ignored
            // so grabbing a border does not start a column selection.
            var colsGlyph = glyph as TxHeaderAdorner.TxHeaderColumnsGlyph;
            var hitTestResult = colsGlyph?.GetHitTestResult(loc);
            if (hitTestResult != null && hitTestResult.HitState != HeaderHitStates.Resize && hitTestResult.Index >= 0)
                return ViewModel.Columns[hitTestResult.Index];
            return null;
        }

        private TxRow GetRowFromHeaderGlyph(Glyph glyph, Point loc)
        {
            // Row counterpart of GetColumnFromHeaderGlyph, using the row header glyph and the Rows
            // list.
            var rowsGlyph = glyph as TxHeaderAdorner.TxHeaderRowsGlyph;
            var hitTestResult = rowsGlyph?.GetHitTestResult(loc);
            if (hitTestResult != null && hitTestResult.HitState != HeaderHitStates.Resize && hitTestResult.Index >= 0)
                return ViewModel.Rows[hitTestResult.Index];
            return null;
        }

        /// <summary>
        /// Places the dragged or created item into the cell under the drop point. The branches
        /// handle, in order: binding data onto an existing text cell, inserting a report library
        /// item, creating or reusing an item, and moving or copying an existing one. conductedItem
        /// is the wizard's component and may be null.
        /// </summary>
        private void DropItemToCell(ReportItem conductedItem, DataBindingWizard.Services.Builders.ReportItemWizardHelper.ReportItemWizardResult wizardResult)
        {
            var dragDrop = DragDrop;
            if (!dragDrop.Dragging || dragDrop.Effects == 0 || dragDrop.BehaviorService == null)
                return;
            dragDrop = DragDrop;
            // Dropping more than one designer item at once is not supported here.
            if (dragDrop.Glyphs != null && dragDrop.Glyphs.Count != 1)
                return;

            var cell = ViewModel.GetCellFromPoint(DragDrop.Location);

            if (cell == null)
                return;
            dragDrop = DragDrop;
            
            // These flags classify the dropped data: image data, a valid dataset navigator, or
            // other report data that is not a single embedded image, which becomes text.
            var isImage = DesignerUtilities.IsDataSuitableForImage(dragDrop.DataObjectNavigator);
            dragDrop = DragDrop;
            var isDataSet = dragDrop.DataObjectNavigator != null && dragDrop.DataObjectNavigator.ObjectType == typeof(DataSet) && DataBindingWizard.Services.Builders.ReportItemWizardHelper.IsValidDataObjectNavigator(dragDrop.DataObjectNavigator);
            dragDrop = DragDrop;
            var isExtractedText = (!isImage && !isDataSet && dragDrop.DataObjectNavigator != null && dragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData && (dragDrop.DataObjectNavigator.Nodes.Count != 1 || dragDrop.DataObjectNavigator.Nodes[0].ObjectType != typeof(EmbeddedImage)));
            // Dropping report data onto a cell that already holds a text item rebinds that item
            // instead of replacing it.
            if (isExtractedText && cell.ReportItemDesigner is TextItemDesigner)
            {
                var report = false;
                dragDrop = DragDrop;
                object obj = dragDrop.DataObjectNavigator.GetObject();
                // Report and parameter objects are first tried through AdjustDataBinding; if that
                // returns false, the data is assigned to the cell the usual way.
                if (obj is Report || obj is ReportParameterCollection)
                    report = DesignerUtilities.AdjustDataBinding(cell.ReportItemDesigner, DragDrop.DataObjectNavigator);
                if (!report)
                    ViewModel.Designer.AssignDataToCell(DragDrop.DataObjectNavigator, cell);
                ViewModel.Designer.Focus();
                if (ViewModel.Designer.SelectionService != null)
                    ViewModel.Designer.SelectionService.SetSelectedComponents(new object[] { cell.ReportItem }, SelectionTypes.Replace);
                return;
            }

            ReportItem reportItem = null;

            var host = ViewModel.Designer.Host;
            if (host == null)
                return;
            dragDrop = DragDrop;
            ReportItem reportComponent;
            if (dragDrop.Glyphs != null)
            {
                dragDrop = DragDrop;
                reportItem = dragDrop.Glyphs[0].Component as ReportItem;
            }
            else
            {
                dragDrop = DragDrop;
                if (dragDrop.DataObjectNavigator != null)
                {
                    dragDrop = DragDrop;
                    // A report library entry is deserialized into the host and its dependencies
                    // are added to the target report. Each deserialized item is passed to
                    // RenameRecursively with the report and the host container.
                    if (dragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
                    {
                        using (new ComponentUpdate(ViewModel.Designer.Component))
                        {
                            dragDrop = DragDrop;
                            var sri = (ReportItemEntry)dragDrop.DataObjectNavigator.SerializedData;
                            var pageReport = DesignerUtilities.GetReportDefinition(ViewModel.Designer.ReportItem);
                            var item = sri.Data.Deserialize(host, deserializedItem => DependencyStreamHelper.RenameRecursively(deserializedItem, pageReport, host.Container));
                            pageReport.AddDependencies((ReportItemEntry)DragDrop.DataObjectNavigator.SerializedData, item);
                            ViewModel.AssignReportItemToCell(item, cell);
                            // Remote library items copy their server URI onto a report that is not
                            // yet a server report.
                            if (sri.IsRemote && !ServerReportChecker.IsServerReport(pageReport.Report))
                                ServerReportChecker.SetReportServerUri(pageReport.Report, sri.ServerUri);
                        }
                        // The view is refreshed after the ComponentUpdate scope closes and the new
                        // item is in place.
                        ViewModel.Update(false);
                        return;
                    }
                }
                dragDrop = DragDrop;
                if (dragDrop.DataObjectNavigator != null)
                {
                    dragDrop = DragDrop;
                    // A report item from the toolbox uses the wizard's component when there is
                    // one; otherwise a new item of the dragged type is created for the cell.
                    if (dragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
                    {
                        if (conductedItem != null)
                            reportItem = conductedItem;
                        else
                        {
                            dragDrop = DragDrop;
                            reportItem = ViewModel.CreateCellItem(dragDrop.DataObjectNavigator.ObjectType, cell, wizardResult);
                        }
                    }
                    else if (isImage)
                        reportItem = ViewModel.CreateCellItem(typeof(Image), cell);
                    else if (isExtractedText)
                        reportItem = ViewModel.CreateCellItem(typeof(GrapeCity.ActiveReports.PageReportModel.TextBox), cell);
                    else if (isDataSet)
                        reportItem = conductedItem;
                }
                else if (isImage)
                    reportItem = ViewModel.CreateCellItem(typeof(Image), cell);
                else if (isExtractedText)
                    reportItem = ViewModel.CreateCellItem(typeof(GrapeCity.ActiveReports.PageReportModel.TextBox), cell);
                else if (isDataSet)
                    reportItem = conductedItem;
            }
            if (reportItem == null)
                return;

            IReportItemCompositeDesigner rid = null;
            Rectangle rdesignerBounds = new Rectangle();
            var hasDesigner = false;
            SerializedLocalizationResources resources = null;
            Dictionary<string, ReportItem> mapForResources = null;
            dragDrop = DragDrop;
            // For a move, the old bounds are widened by the selection frame plus 2 pixels so the
            // whole old selection frame is repainted. The owner designer is looked up, skipping a
            // Page parent so its container is used.
            if (dragDrop.MoveOrCopy)
            {
                dragDrop = DragDrop;
                rdesignerBounds = dragDrop.Glyphs[0].Bounds;
                rdesignerBounds.Inflate(ControlBodyGlyph.SelectionFrameSize.Width + 2, ControlBodyGlyph.SelectionFrameSize.Height + 2);
                reportComponent = reportItem;
                IReportComponentContainer parent = reportItem.Parent is Page ? reportItem.Parent.Parent : reportItem.Parent;
                rid = host.GetDesigner((System.ComponentModel.IComponent)parent) as IReportItemCompositeDesigner;
                if (rid == null)
                    return;
            }
            else
            {
                dragDrop = DragDrop;
                if (dragDrop.Glyphs != null)
                {
                    // A copy of designer items deep-copies the item; data drops use the created
                    // item directly.
                    reportComponent = DesignerUtilities.CopyItemRecursively(reportItem);
                    if (reportComponent == null)
                        return;
                }
                else
                {
                    reportComponent = reportItem;
                }
            }

            // Update scoping is applied only to a sited component; a null using resource is
            // permitted and disposes nothing.
            using (reportComponent.Site != null ? new ComponentUpdate(reportComponent) : null)
            {
                dragDrop = DragDrop;
                if (dragDrop.MoveOrCopy)
                {
                    // Localization resources are captured before the item leaves its old owner,
                    // then reapplied to the same item after it lands in the cell.
                    resources = DesignerUtilities.GetSerializedLocalizationResources(reportItem);
                    mapForResources = DesignerUtilities.GetItemsMapForLocalizationResources(resources, reportComponent);
                    // The moved item is detached from its old container's designer list when there
                    // is one; otherwise the owner designer deletes it.
                    if (rid is IReportItemContainerDesigner container2 && container2.Designers != null)
                        container2.Designers.Remove(reportItem);
                    else
                        rid.Delete(reportItem);
                    hasDesigner = true;
                    ViewModel.Designer.BehaviorService.Invalidate(rdesignerBounds);
                }
                using (new ComponentUpdate(ViewModel.Designer.Component))
                {
                    // If the cell rejects the item and the item was already detached by a move, it
                    // is destroyed so it does not linger outside any container.
                    if (!ViewModel.AssignReportItemToCell(reportComponent, cell))
                    {
                        if (hasDesigner)
                            DesignerUtilities.DestroyRecursively(host, reportItem, (FixedPageDesigner)null, true);
                        return;
                    }
                    dragDrop = DragDrop;
                    if (dragDrop.MoveOrCopy)
                        DesignerUtilities.ApplyLocalizationResources(resources, reportComponent, mapForResources);
                }
            }
            // New image or text items still need the dropped data bound to them.
            if (isImage | isExtractedText)
                ViewModel.Designer.AssignDataToCell(DragDrop.DataObjectNavigator, cell);
            ViewModel.Designer.Focus();
            // Focus and selection move to the placed item so it is ready to edit.
            if (ViewModel.Designer.SelectionService != null)
                ViewModel.Designer.SelectionService.SetSelectedComponents(new object[] { reportComponent }, SelectionTypes.Replace);
        }

        /// <summary>
        /// OnFieldSelected behavior.
        /// </summary>
        /// <param name="glyph">Corresponding glyph.</param>
        /// <param name="data">DataObject.</param>
        /// <returns> true, if OnFieldSelected can be used, false overwise.</returns>
        public override bool OnFieldSelected(Glyph glyph, IDataObject data)
        {
            // Without a site or a navigator factory the field cannot be resolved, so the base
            // behavior handles it.
            if (glyph.Component == null || glyph.Component.Site == null)
                return base.OnFieldSelected(glyph, data);
            var behaviorService = glyph.Component.Site.GetService(typeof(IDataObjectNavigatorFactory)) as IDataObjectNavigatorFactory;
            if (behaviorService == null)
                return base.OnFieldSelected(glyph, data);
            var dataNavigator = behaviorService.GetDataObjectNavigator(data);
            // The field goes to the cell last hovered; if that assignment reports false, the base
            // behavior gets a chance.
            return ViewModel.Designer.AssignDataToCell(dataNavigator, _lastCell) || base.OnFieldSelected(glyph, data);
        }

        /// <summary>
        /// Used this method to update parent report item designer if it's need when the component is changed.
        /// </summary>
        public void UpdateParentDesigners()
        {
            base.UpdateParentDesigners();
        }

        private bool ResizeColumnRow(Glyph targetGlyph)
        {
            // Only acts while a resize is tracked. A missing snapshot is taken on first use so a
            // cancelled resize can still be restored. Rows are checked before columns.
            if (!TrackingInfo.TrackSize)
                return false;
            var isRowGlyph = targetGlyph is TxHeaderAdorner.TxHeaderRowsGlyph;
            var isColGlyph = targetGlyph is TxHeaderAdorner.TxHeaderColumnsGlyph;
            if ((isColGlyph || isRowGlyph) && _sizesSnapshot == null)
                _sizesSnapshot = ViewModel.GetSizesSnapshot();

            if (isRowGlyph)
                return ResizeRow(targetGlyph);
            return isColGlyph && ResizeColumn(targetGlyph);
        }

        private bool ResizeRow(Glyph targetGlyph)
        {
            // Needs at least one selected row, since the height change is shared among them.
            if (!TrackingInfo.TrackSize || targetGlyph == null || ViewModel.SelectedRows == null || ViewModel.SelectedRows.Count == 0)
                return false;
            var conversionService = DesignerUtilities.GetService<ConversionService>(targetGlyph.Component.Site, "Unable to retrieve ConversionService");
            var sizeMoveLayer = DesignerUtilities.GetService<IMoveResizeCapture>(targetGlyph.Component.Site, "Unable to retrieve SizeMoveLayer");

            // In a parent grid the change is measured from the bounds of the previous move, so
            // each move applies only its increment; otherwise it is measured from the control's
            // current bounds.
            var prevBounds = ViewModel.IsParentGrid && !ViewModel.LastResizeBounds.IsEmpty ?
                                            ViewModel.LastResizeBounds :
                                            ViewModel.Glyph.ControlBounds;
            var newBounds = TrackingInfo.GetNewBounds(ViewModel.Glyph, conversionService.ToDisplaySize(sizeMoveLayer.ConstrainedDelta));
            var diffHeightPx = newBounds.Height - prevBounds.Height;
            // A zero change still counts as handled, so the move is not passed on.
            if (diffHeightPx == 0)
                return true;

            var designer = ViewModel.Designer;
            var minimalIncrement = designer.ReportDesigner.MinimalSizingIncrement;
            // The pixel change is split evenly with integer division: a 10-pixel change over 3
            // selected rows gives 3 pixels per row.
            var diffHeightPxForOneRow = diffHeightPx / ViewModel.SelectedRows.Count;
            // The per-row pixel change is converted to a design length in the unit the component
            // height was written in, and rows are resized in steps of the designer's minimal
            // sizing increment.
            var heightDifference = ViewModel.ConversionService.YToDesignLength(diffHeightPxForOneRow, designer.ComponentHeight.OriginalUnit);
            ViewModel.ResizeRows(heightDifference, minimalIncrement);
            if (ViewModel.IsParentGrid)
                ViewModel.LastResizeBounds = newBounds;
            return true;
        }

        private bool ResizeColumn(Glyph targetGlyph)
        {
            // Column counterpart of ResizeRow: the width change is split among the selected
            // columns and converted with the component width's original unit.
            if (!TrackingInfo.TrackSize || targetGlyph == null || ViewModel.SelectedColumns == null || ViewModel.SelectedColumns.Count == 0)
                return false;
            var conversionService = DesignerUtilities.GetService<ConversionService>(targetGlyph.Component.Site, "Unable to retrieve ConversionService");
            var sizeMoveLayer = DesignerUtilities.GetService<IMoveResizeCapture>(targetGlyph.Component.Site, "Unable to retrieve SizeMoveLayer");

            var prevBounds = ViewModel.IsParentGrid && !ViewModel.LastResizeBounds.IsEmpty ?
                                                        ViewModel.LastResizeBounds :
                                                        ViewModel.Glyph.ControlBounds;
            var newBounds = TrackingInfo.GetNewBounds(ViewModel.Glyph, conversionService.ToDisplaySize(sizeMoveLayer.ConstrainedDelta));
            var diffWidthPx = newBounds.Width - prevBounds.Width;
            if (diffWidthPx == 0)
                return true;

            var designer = ViewModel.Designer;
            var minimalIncrement = designer.ReportDesigner.MinimalSizingIncrement;
            // Example: a 7-pixel widening over 2 selected columns gives 3 pixels per column.
            var diffWidthPxForOneColumn = diffWidthPx / ViewModel.SelectedColumns.Count;
            var widthDifference = ViewModel.ConversionService.XToDesignLength(diffWidthPxForOneColumn, designer.ComponentWidth.OriginalUnit);
            ViewModel.ResizeColumns(widthDifference, minimalIncrement);
            if (ViewModel.IsParentGrid)
                ViewModel.LastResizeBounds = newBounds;
            return true;
        }

        /// <summary>
        /// Resize component behavior.
        /// </summary>
        /// <param name="glyph">Corresponding glyph.</param>
        protected override void ResizeComponent(Glyph glyph)
        {
            if (glyph == null || glyph.Component == null || glyph.Component.Site == null)
                return;
            // The base resize, the view model update and the designer sync run as one component
            // update.
            using (new ComponentUpdate(glyph.Component))
            {
                var designer = ViewModel.Designer;
                base.ResizeComponent(glyph);
                // The view model completes the resize using the designer's final width and height,
                // then the designer syncs its sizes back from the view model.
                ViewModel.FinishResize(new DesignSize(designer.ComponentWidth, designer.ComponentHeight));
                designer.SyncSizesWithViewModel();
                ViewModel.Update(false);
            }
        }

        /// <summary>
        /// Returns the control glyph of the item in the cell at the point, or null when no cell is
        /// there or the cell has no designer.
        /// </summary>
        internal Glyph GetControlGlyphFromPoint(Point pt)
        {
            var cell = ViewModel.GetCellFromPoint(pt);

            if (cell == null)
                return null;

            var rid = cell.ReportItemDesigner;

            return rid == null ? null : rid.ControlGlyph;
        }

        protected override bool DisableSizeMoveCapabilities(Glyph glyph, ReportComponentDesigner reportComponentDesigner)
        {
          // Size and move handling is turned off for the grid's own glyph when it sits inside a
          // parent grid.
          return (glyph is TxGlyph && reportComponentDesigner.IsParentGrid);
        }
    }
}
