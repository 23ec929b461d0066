/*
 * Keeps a table designer's grid and its report model in step. UpdateGridAdapter recomputes the
 * cached column widths and row heights so they fit the table's displayed size or its parent cell.
 * It nudges them in small steps while keeping each column and row at its minimum, then writes them
 * back to the model and refreshes ActualComponentSize. Column insertion and removal first change
 * the model's TableColumns, then PatchAllRows visits every row section and adds or removes cells
 * using a row-by-column cell matrix, so column and row spans stay consistent. Group replacement,
 * cell clearing and cut or copy to the clipboard work on the same model rows and designer cell
 * regions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    /// <summary>Represents a table report item designer.</summary>
    internal sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridDesigner, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider, ILocalizationResources
    {
        #region [Private Methods]

        #region [Methods added in ddrdesigner]

        /// <summary>
        /// Rebuilds _columnWidths and _rowHeights and can write them back to the model's columns
        /// and rows; the grid view's new size becomes ActualComponentSize at the end.
        /// </summary>
        void UpdateGridAdapter(bool isNesting)
        {
            var zero = DesignerCultureService.ZeroLength;
            var cw = zero;
            var rh = zero;

            // When nesting, the starting size is the sum of the cached sizes; otherwise both sums
            // stay zero and fall back to the model's Width and Height below.
            if (isNesting)
            {
                cw = _columnWidths.Aggregate(zero, (bb, b) => (bb + b));
                rh = _rowHeights.Aggregate(zero, (bc, b) => (bc + b));
            }

            if (cw == zero)
                cw = ReportItem.Width;
            if (rh == zero)
                rh = ReportItem.Height;

            var parentW = zero;
            var parentH = zero;
            // Inside a parent grid, column and row sizes are calculated against the parent cell
            // rather than this item's own displayed size.
            if (IsParentGrid)
                GetParentCellSize(out parentW, out parentH);

            var allRows = new List<PageReportModel.TableRow>();
            // Collects rows in the order PatchAllRows visits them, so allRows[j] lines up with
            // rowMin[j] and _rowHeights[j]; the column argument is not used by this lambda.
            PatchAllRows((bd, b) => { if (bd != null) allRows.AddRange(bd.Cast<PageReportModel.TableRow>()); }, 0);

            int colCount = ReportItem.TableColumns.Count;
            int rowCount = allRows.Count;

            // Sizes are only recomputed when the table is nested, sits in a parent grid, or its
            // model size no longer matches the displayed size; otherwise the cached lists are
            // reused as they are.
            if (IsParentGrid || isNesting || ConversionService.ToDisplayWidth(cw) != ActualComponentSize.Width || ConversionService.ToDisplayHeight(rh) != ActualComponentSize.Height)
            {
                // getting new size from a grid view
                Length parentWidth = ConversionService.DisplayXToDesignX(ActualComponentSize.Width, cw.OriginalUnit);
                // The target width is capped at the parent's MaximalSize, but only when that
                // maximum is positive.
                if (Parent != null && Parent.MaximalSize.Width.ToTwips() > 0 && parentWidth > Parent.MaximalSize.Width)
                    parentWidth = Parent.MaximalSize.Width;
                if (parentWidth.ToTwips() == 0 && isNesting)
                    parentWidth = cw;

                Length parentHeight = ConversionService.DisplayYToDesignY(ActualComponentSize.Height, rh.OriginalUnit);
                if (Parent != null && Parent.MaximalSize.Height.ToTwips() > 0 && parentHeight > Parent.MaximalSize.Height)
                    parentHeight = Parent.MaximalSize.Height;
                if (parentHeight.ToTwips() == 0 && isNesting)
                    parentHeight = rh;

                // Outside nesting the distribution target is the model's own Width and Height, not
                // the displayed size.
                Length parentWidth2 = isNesting ? parentWidth : ReportItem.Width;
                Length parentHeight2 = isNesting ? parentHeight : ReportItem.Height;

                // Step of 20 twips, expressed in points, that limits how far one balancing pass
                // may move the total width or height.
                Length _col_delta_step = Length.FromTwips(20f, Length.Unit.Points);

                // min sizes
                var colMin = new Length[colCount];
                // Minimums are read by index from tableRows and tableColumns, so those arrays must
                // use the same order as allRows and the model's TableColumns.
                var rowMin = new Length[rowCount];
                for (var i = 0; i < colMin.Length; i++)
                    colMin[i] = tableColumns[i].GetMinWidth();
                for (var i = 0; i < rowMin.Length; i++)
                    rowMin[i] = tableRows[i].GetMinHeight();
                // column widths
                _columnWidths = new List<Length>();
                var cwa = zero;
                for (var j = 0; j < colCount; j++)
                {
                    // A width that comes out as zero is replaced by an equal share of the target;
                    // for example, four columns and a 4-inch target give 1 inch each, and any
                    // minimum larger than that wins.
                    Length c1 = ConversionService.CalculateWidth(ReportItem.Width, IsParentGrid ? ConversionService.ToDisplayWidth(parentW) : ActualComponentSize.Width, ReportItem.TableColumns[j].Width, isNesting);
                    // initial distribution
                    if (c1.ApproxEquals(Length.Zero))
                        c1 = Length.Multiply(parentWidth2, 1f / colCount);

                    c1 = c1 < colMin[j] ? colMin[j] : c1;
                    _columnWidths.Add(c1);
                    cwa = cwa + c1;
                }

                // row heights
                _rowHeights = new List<Length>();
                var rha = zero;
                for (var j = 0; j < rowCount; j++)
                {
                    // Rows use the same rule as columns: the calculated height, or an equal share
                    // of the target height, and never less than the row's minimum.
                    Length r = ConversionService.CalculateHeight(ReportItem.Height, IsParentGrid ? ConversionService.ToDisplayHeight(parentH) : ActualComponentSize.Height, allRows[j].Height, isNesting);
                    if (r.ApproxEquals(Length.Zero))
                        r = Length.Multiply(parentHeight2, 1f / rowCount);

                    r = r < rowMin[j] ? rowMin[j] : r;
                    _rowHeights.Add(r);
                    rha = rha + r;
                }

                // column widths
                if (colCount > 0)
                {
                    Length delta = parentWidth2 - cwa;
                    // The pass count is the gap divided by the step, rounded up; a 100-twip gap
                    // with the 20-twip step gives 5, and because the loop uses <= it may run 6
                    // passes.
                    var n = (int)Math.Ceiling(Math.Abs(delta.ToTwips()) / _col_delta_step.ToTwips());
                    if (delta.ApproxLess(Length.Zero))
                    {
                        for (var i = 0; i <= n; i++)
                        {
                            // The gap is measured again on every pass because clamping to minimums
                            // can stop some columns from shrinking, so the total can stay above
                            // the target once the loop ends.
                            delta = _columnWidths.Aggregate(zero, (be, b) => (be + b)) - parentWidth2;
                            if (delta.ApproxLessOrEquals(Length.Zero))
                                break;
                            // Each pass moves the total by at most one step, split evenly; with 2
                            // columns and a 100-twip gap, each column changes by 10 twips per
                            // pass.
                            delta = Length.FromTwips((delta > _col_delta_step ? _col_delta_step.ToTwips() : delta.ToTwips()) / colCount, delta.OriginalUnit);
                            for (var j = 0; j < colCount; j++)
                            {
                                var w1 = _columnWidths[j] - delta;
                                w1 = w1 < colMin[j] ? colMin[j] : w1;
                                _columnWidths[j] = w1;
                            }
                        }
                    }
                    else if (delta.ApproxGreater(Length.Zero))
                    {
                        for (var i = 0; i <= n; i++)
                        {
                            // Growing needs no clamping; with a 100-twip gap and 2 columns, five
                            // passes of +10 twips per column close it, and the next pass breaks.
                            delta = parentWidth2 - _columnWidths.Aggregate(zero, (bf, b) => (bf + b));
                            if (delta.ApproxLessOrEquals(Length.Zero)) break;
                            delta = Length.FromTwips((delta > _col_delta_step ? _col_delta_step.ToTwips() : delta.ToTwips()) / colCount, delta.OriginalUnit);
                            for (var j = 0; j < colCount; j++)
                                _columnWidths[j] = _columnWidths[j] + delta;
                        }
                    }
                }

                if (rowCount > 0)
                {
                    Length delta = parentHeight2 - rha;
                    // Unlike the column pass, the row pass count is not rounded, and the loop runs
                    // while i is below the exact ratio; a 90-twip gap gives 4.5 and so 5 passes.
                    var n = Math.Abs(delta.ToTwips()) / _col_delta_step.ToTwips();
                    if (delta.ApproxLess(Length.Zero))
                        for (var i = 0; i < n; i++)
                        {
                            delta = _rowHeights.Aggregate(zero, (bg, b) => (bg + b)) - parentHeight2;
                            if (delta.ApproxLessOrEquals(Length.Zero))
                                break;
                            delta = Length.FromTwips((delta > _col_delta_step ? _col_delta_step.ToTwips() : delta.ToTwips()) / rowCount, delta.OriginalUnit);
                            for (var j = 0; j < rowCount; j++)
                            {
                                var w1 = _rowHeights[j] - delta;
                                w1 = w1 < rowMin[j] ? rowMin[j] : w1;
                                _rowHeights[j] = w1;
                            }
                        }
                    else if (delta.ApproxGreater(Length.Zero))
                        for (var i = 0; i < n; i++)
                        {
                            delta = parentHeight2 - _rowHeights.Aggregate(zero, (bs, b) => (bs + b));
                            if (delta.ApproxLessOrEquals(Length.Zero)) break;
                            delta = Length.FromTwips((delta > _col_delta_step ? _col_delta_step.ToTwips() : delta.ToTwips()) / rowCount, delta.OriginalUnit);
                            for (var j = 0; j < rowCount; j++)
                                _rowHeights[j] = _rowHeights[j] + delta;
                        }
                }
            }

            var controlGlyph = GetControlGlyph();

            // The computed sizes are written to the model when not nesting, when inside a parent
            // grid, or when the control glyph's behavior reports that the glyph cannot move.
            if (!isNesting || IsParentGrid || (controlGlyph != null && controlGlyph.Behavior != null && !controlGlyph.Behavior.CanMoveGlyph(controlGlyph)))
            {
                for (var j = 0; j < colCount; j++)
                    ReportItem.TableColumns[j].Width = _columnWidths[j];

                for (var j = 0; j < rowCount; j++)
                    allRows[j].Height = _rowHeights[j];

                // A parent grid is told its child changed, so it can lay out again; this is
                // skipped while the host is loading.
                if (IsParentGrid && !Host.Loading)
                {
                    NotificationService.ForceOnComponentsChanged(this, NotificationService.EmptyComponentChangedEventArgs);
                }
            }

            var sw = _columnWidths.Aggregate(zero, (by, b) => (by + b));
            var sh = _rowHeights.Aggregate(zero, (ca, b) => (ca + b));

            // The display size is taken from the sums of the balanced lists, which can differ from
            // the target where minimums stopped shrinking.
            ActualComponentSize = new Size(ConversionService.ToDisplayWidth(sw), ConversionService.ToDisplayHeight(sh));
        }

        /// <summary>
        /// During undo, the getter returns the size that was last stored, unless none has been
        /// stored yet; at any other time it returns the current Size, and the setter then stores
        /// Size and ignores the given value.
        /// </summary>
        Size ActualComponentSize
        {
            get => UndoService.UndoInProgress && !_actualComponentSize.IsEmpty ? _actualComponentSize : Size;
            set => _actualComponentSize = UndoService.UndoInProgress ? value : Size;
        }

        #endregion [Methods added in ddrdesigner]

        #region [IRowManipulator Methods]

        /// <summary>
        /// Replaces one group. Only a change between having and not having header rows, or footer
        /// rows, counts as a layout change; going from 2 rows to 3 leaves sizeDiff at zero and
        /// skips reinitialization.
        /// </summary>
        internal void SetTableGroup(int groupNumber, TableGroup groupDefinition)
        {
            if (groupDefinition == null)
                throw new ArgumentNullException(nameof(groupDefinition));

            if (groupNumber < 0 || groupNumber >= ReportItem.TableGroups.Count)
                throw new ArgumentOutOfRangeException(nameof(groupNumber));

            bool needInitialization = false;
            var sizeDiff = DesignerCultureService.ZeroLength;

            // Example: an old header of two 0.25-inch rows replaced by a header with no rows gives
            // sizeDiff of -0.5 inch.
            if (ReportItem.TableGroups[groupNumber].Header.TableRows.Count > 0 && groupDefinition.Header.TableRows.Count == 0 ||
                ReportItem.TableGroups[groupNumber].Header.TableRows.Count == 0 && groupDefinition.Header.TableRows.Count > 0)
            {
                // Removed heights come from the group currently in the model, so they must be read
                // before the group is replaced below. Added heights come from the new definition.
                var rowsHeight = GetRowCollectionHeight(groupDefinition.Header.TableRows.Count == 0 ? ReportItem.TableGroups[groupNumber].Header.TableRows : groupDefinition.Header.TableRows);
                if (groupDefinition.Header.TableRows.Count == 0)
                {
                    sizeDiff -= rowsHeight;
                }
                else
                {
                    sizeDiff += rowsHeight;
                }
                needInitialization = true;
            }

            if (ReportItem.TableGroups[groupNumber].Footer.TableRows.Count > 0 && groupDefinition.Footer.TableRows.Count == 0 || ReportItem.TableGroups[groupNumber].Footer.TableRows.Count == 0 && groupDefinition.Footer.TableRows.Count > 0)
            {
                var rowsHeight = GetRowCollectionHeight(groupDefinition.Footer.TableRows.Count == 0 ? ReportItem.TableGroups[groupNumber].Footer.TableRows : groupDefinition.Footer.TableRows);

                if (groupDefinition.Footer.TableRows.Count == 0)
                {
                    sizeDiff -= rowsHeight;
                }
                else
                {
                    sizeDiff += rowsHeight;
                }
                needInitialization = true;
            }

            // The replacement must come after both height reads above, because removed heights are
            // taken from the group that is still in the model.
            ReportItem.TableGroups[groupNumber] = groupDefinition;

            // The order matters: columns and rows are rebuilt from the new model, then the grid UI
            // is reset, then its height is changed by the net difference.
            if (needInitialization)
            {
                InitializeColumnsAndRows(false, false);
                gridUI.Reset(false);
                gridUI.AdjustHeight(sizeDiff);
            }
        }

        /// <summary>
        /// Sums the heights of the rows and returns zero for a null or empty collection;
        /// CalculateRowsHeight works the same way.
        /// </summary>
        Length GetRowCollectionHeight(TableRowCollection tableRows)
        {
            var heightDiff = DesignerCultureService.ZeroLength;
            if (tableRows == null || tableRows.Count == 0)
                return heightDiff;

            foreach (PageReportModel.TableRow row in tableRows)
                heightDiff += row.Height;

            return heightDiff;
        }

        /// <summary>
        /// Height of a group's header rows plus its footer rows; a null group counts as zero.
        /// </summary>
        Length GetGroupHeight(TableGroup group)
        {
            var heightDiff = DesignerCultureService.ZeroLength;
            if (group == null)
                return heightDiff;

            heightDiff += CalculateRowsHeight(group.Header.TableRows);
            heightDiff += CalculateRowsHeight(group.Footer.TableRows);
            return heightDiff;
        }

        Length CalculateRowsHeight(TableRowCollection rows)
        {
            var heightDiff = DesignerCultureService.ZeroLength;
            if (rows == null || rows.Count == 0)
                return heightDiff;
            foreach (PageReportModel.TableRow row in rows)
                heightDiff += row.Height;
            return heightDiff;
        }

        #endregion [IRowManipulator Methods]

        #region [IColumnManipulator Methods]

        /// <summary>
        /// Finds the designer row index by reference identity with the model row, not by equality;
        /// returns -1 when the row is absent or no rows have been built.
        /// </summary>
        private int FindRow(PageReportModel.TableRow tr)
        {
            if (tr == null || tableRows == null)
                return -1;
            for (var i = 0; i < tableRows.Length; i++)
            {
                if (tableRows[i] != null)
                {
                    if (ReferenceEquals(tableRows[i].Row, tr))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        private int FindColumn(PageReportModel.TableColumn tc)
        {
            if (tc == null || tableColumns == null)
                return -1;
            for (var i = 0; i < tableColumns.Length; i++)
            {
                if (tableColumns[i] != null)
                {
                    if (ReferenceEquals(tableColumns[i].Column, tc))
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The column is inserted into the model first, so that AddCellToRows sees the new count
        /// and can tell an append at the end from a middle insert; listeners are notified last.
        /// </summary>
        private void InsertColumn(int columnNumberZeroRel, PageReportModel.TableColumn tc)
        {
            ReportItem.TableColumns.Insert(columnNumberZeroRel, tc);

            PatchAllRows(AddCellToRows, columnNumberZeroRel);
            addedColumnListeners?.Invoke(columnNumberZeroRel);
        }

        /// <summary>
        /// The column is removed from the model first; RemoveCellFromRows then adds one back to the
        /// count to rebuild the matrix at its old width.
        /// </summary>
        private void RemoveColumn(int columnNumberZeroRel)
        {
            ReportItem.TableColumns.RemoveAt(columnNumberZeroRel);
            PatchAllRows(RemoveCellFromRows, columnNumberZeroRel);
            columnRemovedHandler?.Invoke(columnNumberZeroRel);
        }

        /// <summary>
        /// Visits sections from top to bottom: table header, group headers from outer to inner,
        /// details, group footers from inner to outer, then table footer. Null group sections are
        /// passed through and the callback has to handle them.
        /// </summary>
        private void PatchAllRows(RowPatchAction patchRows, int columnNumberZeroRel)
        {
            patchRows(ReportItem.Header.TableRows, columnNumberZeroRel);
            foreach (TableGroup tg in ReportItem.TableGroups)
            {
                patchRows(tg.Header?.TableRows, columnNumberZeroRel);
            }

            if (ReportItem.Details != null)
            {
                patchRows(ReportItem.Details.TableRows, columnNumberZeroRel);
            }

            foreach (TableGroup tg in ReportItem.TableGroups.Reverse())
            {
                patchRows(tg.Footer?.TableRows, columnNumberZeroRel);
            }

            patchRows(ReportItem.Footer.TableRows, columnNumberZeroRel);
        }

        private void AddCellToRows(TableRowCollection trc, int columnNumberZeroRel)
        {
            if (trc == null || trc.Count == 0)
                return;

            // After the insert, Count - 1 is the old column count, which is both the matrix width
            // and the index of an append at the end.
            int columnCount = ReportItem.TableColumns.Count - 1;
            TableCell[,] cellMatrix = GetMatrix(trc, columnCount);

            for (int i = 0; i < trc.Count; i++)
            {
                if (columnNumberZeroRel == columnCount)
                {
                    //Column is inserting in the end. 
                    trc[i].TableCells.Add(CreateDefaultCell());
                }
                else if (columnNumberZeroRel == 0)
                {
                    //Column is inserting in the beginning.
                    trc[i].TableCells.Insert(0, CreateDefaultCell());
                }
                else
                {
                    //Column is inserting in the middle.
                    TableCell colspannedCell = cellMatrix[i, columnNumberZeroRel];
                    // A null matrix entry means a cell starting further left spans this position,
                    // so the walk moves left to the cell that owns it.
                    int colspannedCellColumnIndex = columnNumberZeroRel;

                    if (colspannedCell == null)
                    {
                        while (colspannedCellColumnIndex != 0 && cellMatrix[i, colspannedCellColumnIndex] == null)
                            colspannedCellColumnIndex--;
                        colspannedCell = cellMatrix[i, colspannedCellColumnIndex];
                    }

                    // If the owner starts left of the insertion point and spans columns, widening
                    // it by one fills the new column, and no cell is added.
                    if (colspannedCell.ColSpan > 1 && colspannedCellColumnIndex != columnNumberZeroRel)
                    {
                        //If column size is bigger than 1 we do not need to insert empty cell, because cell, with column size one bigger,
                        //that exists will fill empty space 
                        colspannedCell.ColSpan++;
                    }
                    else
                    {
                        // Otherwise a new cell goes into every row the owner spans; in each row it
                        // is placed before the first cell found to the right of the insertion
                        // point.
                        for (int k = 0; k < colspannedCell.RowSpan; k++)
                        {
                            //If row span is bigger than 1 we need to find cell, which to the right from inserted column 
                            colspannedCellColumnIndex = columnNumberZeroRel;
                            // The walk stops at the matrix width before it reads an entry past the
                            // last column.
                            while (colspannedCellColumnIndex != columnCount && cellMatrix[i + k, colspannedCellColumnIndex] == null)
                                colspannedCellColumnIndex++;

                            if (colspannedCellColumnIndex == columnCount)
                            {
                                //If cell we do not find in this row, we are insertion cell to the end of row.
                                trc[i + k].TableCells.Add(CreateDefaultCell());
                            }
                            else
                            {
                                //In row, where row span is bigger than one, each row is owner only one cell.
                                TableCell cellToRight = cellMatrix[i + k, colspannedCellColumnIndex];

                                // The cell's position in TableCells differs from its matrix column
                                // when spans are present, so the insert position is looked up in
                                // the row's own list.
                                int cellToRightIndex = trc[i + k].TableCells.IndexOf(cellToRight);
                                trc[i + k].TableCells.Insert(cellToRightIndex, CreateDefaultCell());
                            }
                        }
                    }

                    //Row span cell will duplicate for each row, that it is owner.
                    //We are skipping rows, till we reach last of rows own by cell.
                    i = i + colspannedCell.RowSpan - 1;
                }
            }
        }

        private void RemoveCellFromRows(TableRowCollection trc, int columnNumberZeroRel)
        {
            if (trc == null || trc.Count == 0)
                return;

            // The column is already gone from the model, so Count + 1 restores the old width the
            // cell matrix needs.
            int columnCount = ReportItem.TableColumns.Count + 1;
            TableCell[,] cellMatrix = GetMatrix(trc, columnCount);

            for (int i = 0; i < trc.Count; i++)
            {
                // When the removed column is covered by a span from the left, the walk finds the
                // owning cell; a spanning cell loses one column instead of being deleted.
                TableCell currentCell = cellMatrix[i, columnNumberZeroRel];
                if (currentCell == null)
                {
                    int colspannedCellColumnIndex = columnNumberZeroRel;
                    while (cellMatrix[i, colspannedCellColumnIndex] == null)
                        colspannedCellColumnIndex--;
                    currentCell = cellMatrix[i, colspannedCellColumnIndex];
                }

                if (currentCell.ColSpan > 1)
                {
                    //Shrink cell span by 1
                    currentCell.ColSpan--;
                }
                else
                {
                    // The cell is removed from the row before its first report item and that
                    // item's children are destroyed in the designer host.
                    trc[i].TableCells.Remove(currentCell);
                    DesignerHelpers.DestroyRecursively(GetDesignerHost(), currentCell.ReportItems[0], null, true);
                }

                //Go to the next cell in column.
                i = i + currentCell.RowSpan - 1;
            }
        }

        /// <summary>
        /// Makes a new default text-box cell that uses a clone of the style of the source cell's
        /// first report item; other content of the cell is not copied.
        /// </summary>
        private TableCell CloneCell(TableCell cell)
        {
            return CreateDefaultCell(DesignerHelpers.Clone(cell.ReportItems[0].Style) as Style);
        }

        /// <summary>
        /// Destroys only the first report item of each cell, and skips cells that have no items.
        /// </summary>
        private void DestroyRowCells(PageReportModel.TableRow row)
        {
            var host = GetDesignerHost();
            foreach (TableCell cell in row.TableCells)
            {
                if (cell.ReportItems.Count > 0)
                    DesignerHelpers.DestroyRecursively(host, cell.ReportItems[0], null, true);
            }
        }

        #endregion [IColumnManipulator Methods]

        #region [Cell Deleting]

        /// <summary>
        /// Every new cell holds exactly one item made by CreateDefaultCellItem.
        /// </summary>
        private TableCell CreateDefaultCell(Style style = null)
        {
            return new TableCell
            {
                ReportItems =
                {
                    CreateDefaultCellItem(style)
                }
            };
        }

        /// <summary>
        /// The text box is added to the host container before its designer is looked up, because
        /// the designer only exists once the component is sited; its layer is set to match the
        /// table's.
        /// </summary>
        private ReportItem CreateDefaultCellItem(Style style = null)
        {
            var host = GetDesignerHost();
            if (host == null) return null;

            var rItem = new TextBox();
            if (style != null)
                rItem.Style = style;

            rItem.Top = rItem.Left = DesignerCultureService.ZeroLength;
            host.Container.Add(rItem);
            rItem.LayerName = LayerName;
            if (host.GetDesigner(rItem) is ReportItemDesigner fixedItem)
            {
                fixedItem.InitializeComponentDefaults();
            }
            return rItem;
        }

        private void DeleteCellContent(CellRegion cell)
        {
            // The model cell is found through a matrix built from the designer's rows, using the
            // region's top-left position.
            TableCell tableCell = GetMatrix(tableRows.Select(f => f.Row).ToList(), tableColumns.Length)[cell.FirstRow, cell.FirstColumn];

            if (tableCell == null)
                return;

            // The old designer control is removed before its item is destroyed; a fresh default
            // text box then takes the cell's place.
            Controls.Remove(cell.Designer);
            IDesignerHost host = GetDesignerHost();
            var rItem = cell.Designer.Component as ReportItem;
            DesignerHelpers.DestroyRecursively(host, rItem, null, true);
            tableCell.ReportItems.Clear();
            ReportItem rrr = CreateDefaultCellItem();
            cell.Designer = host.GetDesigner(rrr) as ReportItemDesigner;
            if (cell.Designer != null)
            {
                // The new designer shadows AutoMergeMode with the value read through a
                // TableCellDesigner that wraps the same model cell.
                cell.Designer.ShadowProperties["AutoMergeMode"] = new TableCellDesigner(tableCell).AutoMergeProperty;
            }
            tableCell.ReportItems.Add(rrr);
            Controls.Add(cell.Designer);
            ReinitializeRowAndColumn(cell);
        }
        #endregion [Methods]

        #region Copy, Cut and Paste methods

        /// <summary>
        /// Serializes the report items of the selected cells to the clipboard and returns false
        /// when nothing was collected. When cutting, each cell is serialized before its content is
        /// cleared.
        /// </summary>
        private bool SerializeSelected(bool cut)
        {
            var selection = ((IGridDesigner)this).GetSelection();
            if (selection.Cells == null || selection.Cells.Length == 0)
                return false;
            var items = new SerializedReportItemCollection();
            foreach (CellRegion cell in selection.Cells)
            {
                if (cell.Designer != null)
                {
                    var rItem = cell.Designer.Component as ReportItem;
                    if (rItem != null)
                    {
                        var newSrItem = new SerializedReportItem(rItem, null);
                        items.Add(newSrItem);

                        // The item that is the primary selection is marked as such, so a later
                        // paste can restore it as primary.
                        if (rItem == SelectionService.PrimarySelection)
                            items.PrimarySelection = newSrItem;

                        if (cut)
                            DeleteCellContent(cell);
                    }
                }
            }
            if (items.Count == 0)
                return false;
            // Passing false to SetDataObject means the data is not kept on the clipboard after the
            // application exits.
            System.Windows.Forms.Clipboard.SetDataObject(items, false);
            return true;
        }

        #endregion Copy, Cut and paste

        #region [Row and column operation helpers]
        /// <summary>
        /// Returns the first cell region that starts exactly on the given row, or null when none
        /// does.
        /// </summary>
        private CellRegion GetFirstRowCell(int rowIndex)
        {
            return (from CellRegion b in cells where b.FirstRow == rowIndex select b).FirstOrDefault();
        }

        /// <summary>
        /// Unlike the row lookup, this also matches regions that only span the column without
        /// starting on it.
        /// </summary>
        private CellRegion GetFirstColumnCell(int columnIndex)
        {
            return (from CellRegion b in cells where b.FirstColumn <= columnIndex && b.LastColumn >= columnIndex select b).FirstOrDefault();
        }

        #endregion

        #endregion [Private Methods]
    }
}
