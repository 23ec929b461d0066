/*
 * Keeps the table designer's cached column widths and row heights in step with the table report
 * model, and edits the model's columns, groups and cells. UpdateGridAdapter rebuilds _columnWidths
 * and _rowHeights from the model and the control's display size, raises each entry to its column
 * or row minimum, steps the totals toward an expected size, sometimes writes them back to the
 * model, and stores the resulting display size in ActualComponentSize. Inserting or removing a
 * column goes through PatchAllRows, which hands every row collection, in layout order, to a
 * cell-adding or cell-removing action that respects column and row spans. SetTableGroup replaces a
 * group and rebuilds the grid when a header or footer appears or disappears. Other helpers create
 * default text box cells, clear a cell's content, copy selected cells to the clipboard and find
 * rows, columns or cell ranges.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    /// <summary>
    /// Class that defines the designer view for a Table report item.
    /// </summary>
    public sealed partial class TableDesigner : IReportItemCompositeDesigner, IComponentUpdateProvider
    {
        #region Methods

        /// <summary>
        /// Update controller to accommodate new/removed columns or rows.
        /// </summary>
        private void UpdateGridAdapter(bool stretch)
        {
            // zeroLength is the start value of every sum below and also the marker for "no size
            // found yet".
            var zeroLength = DesignerCultureService.ZeroLength;

            var parentCellWidth = zeroLength;
            var parentCellHeight = zeroLength;
            // When stretching, the size starts as the sum of the cached widths and heights;
            // otherwise it stays zero and falls back to the model size below.
            if (stretch)
            {
                parentCellWidth = _columnWidths.Aggregate(zeroLength, (x, y) => x + y);
                parentCellHeight = _rowHeights.Aggregate(zeroLength, (m, n) => m + n);
            }

            // A zero sum (no cached columns or rows, or no stretch) falls back to the report
            // item's own width and height.
            if (parentCellWidth == zeroLength)
                parentCellWidth = ReportItem.Width;
            if (parentCellHeight == zeroLength)
                parentCellHeight = ReportItem.Height;

            // These are filled only for a table nested in a parent grid; the loops below read them
            // only in that case.
            Length neededParentCellWidth = zeroLength, neededParentCellHeight = zeroLength;
            if (IsParentGrid)
            {
                GetParentCellSize(out neededParentCellWidth, out neededParentCellHeight);
            }

            var allRows = new List<PageReportModel.TableRow>();
            // Rows are gathered in the order PatchAllRows visits them (header, group headers,
            // details, footers), so allRows[i] pairs with _rowHeights[i]; the start index is
            // ignored.
            PatchAllRows((item, startIndex) => allRows.AddRange(item.Cast<PageReportModel.TableRow>()), 0);

            var columnNumber = ReportItem.TableColumns.Count;
            var rowNumber = allRows.Count;

            Length parentComponentWidth;

            // Sizes are recomputed only when nested, stretching, or when the converted cell size
            // differs from the control's size; otherwise the cached lists are kept and only
            // ActualComponentSize is refreshed at the end.
            if (IsParentGrid || stretch ||
                ConversionService.ToDisplayWidth(parentCellWidth) != ActualComponentSize.Width ||
                ConversionService.ToDisplayHeight(parentCellHeight) != ActualComponentSize.Height)
            {
                var componentActualSize = ActualComponentSize;
                // Converts the control's display width back to design units, in the unit of
                // parentCellWidth.
                parentComponentWidth = ConversionService.DisplayXToDesignX(componentActualSize.Width, parentCellWidth.OriginalUnit);

                //Limit parent width to the parent's maximal size
                if (Parent != null &&
                    Parent.MaximalSize.Width.ToTwips() > 0 &&
                    parentComponentWidth > Parent.MaximalSize.Width)
                {
                    // Clamping applies only when the parent reports a positive maximal width.
                    parentComponentWidth = Parent.MaximalSize.Width;
                }

                //If the parent component width is zero while stretching, use parentCellWidth.
                if (parentComponentWidth.ToTwips() == 0 && stretch)
                {
                    // A control that has no width yet would otherwise make the expected width
                    // zero, so the summed cell width is used.
                    parentComponentWidth = parentCellWidth;
                }

                // Height follows the same steps as width: convert, clamp to the parent's maximal
                // height, fall back when zero.
                var parentComponentHeight = ConversionService.DisplayYToDesignY(componentActualSize.Height, parentCellHeight.OriginalUnit);

                //Limit parent height to the parent's maximal size
                if (Parent != null && Parent.MaximalSize.Height.ToTwips() > 0 &&
                    parentComponentHeight > Parent.MaximalSize.Height)
                {
                    parentComponentHeight = Parent.MaximalSize.Height;
                }

                //If the parent component height is zero while stretching, use parentCellHeight.
                if (parentComponentHeight.ToTwips() == 0 && stretch)
                {
                    parentComponentHeight = parentCellHeight;
                }

                // Stretching aims at the control's size; otherwise the targets are the model's
                // declared width and height.
                var expectedWidth = stretch ? parentComponentWidth : ReportItem.Width;
                var expectedHeight = stretch ? parentComponentHeight : ReportItem.Height;

                // A twip is a twentieth of a point, so this step is one point; it caps how far one
                // correction pass moves the total, for heights as well as widths.
                var tempMinWidth = Length.FromTwips(20, Length.Unit.Points);
                //Correct width and height
                var minColumnWidths = new Length[columnNumber];
                // The minimums come from tableColumns[i] and tableRows[i], so those arrays must
                // hold at least columnNumber and rowNumber entries in model order.
                var minRowHeights = new Length[rowNumber];

                for (var i = 0; i < minColumnWidths.Length; i++)
                    minColumnWidths[i] = tableColumns[i].GetMinWidth();

                for (var i = 0; i < minRowHeights.Length; i++)
                    minRowHeights[i] = tableRows[i].GetMinHeight();

                //Correct column widths
                _columnWidths = new List<Length>();
                var maxWidths = zeroLength;
                for (var i = 0; i < columnNumber; i++)
                {
                    // ConversionService derives each width from the model width, a reference
                    // display width (the parent cell's needed width when nested, else the control
                    // width), the column's model width and the stretch flag.
                    var colWidth = ConversionService.CalculateWidth(
                        ReportItem.Width,
                        IsParentGrid ? ConversionService.ToDisplayWidth(neededParentCellWidth) : ActualComponentSize.Width,
                        ReportItem.TableColumns[i].Width, stretch);

                    //to avoid Zero width
                    if (ReportDesignHelpers.ApproxEquals(colWidth, Length.Zero))
                    {
                        // A width of about zero is replaced by an even share, e.g. an expected
                        // width of 6in over 3 columns gives 2in each.
                        colWidth = Length.Multiply(expectedWidth, 1f / columnNumber);
                    }

                    // No column ends up narrower than its minimum, so the total can exceed the
                    // expected width.
                    colWidth = colWidth < minColumnWidths[i] ? minColumnWidths[i] : colWidth;

                    _columnWidths.Add(colWidth);
                    // maxWidths is the total before correction and sets the size of the gap to
                    // close.
                    maxWidths += colWidth;
                }


                // row heights
                _rowHeights = new List<Length>();
                var maxHeights = zeroLength;
                for (var i = 0; i < rowNumber; i++)
                {
                    var rowHeight = ConversionService.CalculateHeight(
                        ReportItem.Height,
                        IsParentGrid ? ConversionService.ToDisplayHeight(neededParentCellHeight) : ActualComponentSize.Height,
                        allRows[i].Height, stretch);

                    //to avoid Zero height
                    if (ReportDesignHelpers.ApproxEquals(rowHeight, Length.Zero))
                    {
                        rowHeight = Length.Multiply(expectedHeight, 1f / rowNumber);
                    }

                    rowHeight = rowHeight < minRowHeights[i] ? minRowHeights[i] : rowHeight;

                    _rowHeights.Add(rowHeight);
                    maxHeights += rowHeight;
                }

                if (columnNumber > 0)
                {
                    // A negative gap means the columns are too wide, a positive one that they are
                    // too narrow.
                    var wastedWidth = expectedWidth - maxWidths;
                    // n is the number of one-point steps in the gap, rounded up; the loops run at
                    // most n + 1 passes, e.g. a 50-twip gap gives ceil(2.5) = 3 and so up to 4
                    // passes.
                    int n = (int)Math.Ceiling((double)(Math.Abs(wastedWidth.ToTwips()) / tempMinWidth.ToTwips()));
                    if (ReportDesignHelpers.ApproxLess(wastedWidth, Length.Zero))
                    {
                        // Each pass recomputes the overflow, stops when none remains, and takes
                        // the smaller of the overflow and one point, split evenly, off every
                        // column; e.g. 30 twips over 3 columns removes 20/3 twips each, then 10/3
                        // each on the next pass. Columns held at their minimum absorb none of it.
                        for (var j = 0; j <= n; j++)
                        {
                            wastedWidth = _columnWidths.Aggregate(zeroLength, (ns, b) => ns + b) - expectedWidth;
                            if (ReportDesignHelpers.ApproxLessOrEquals(wastedWidth, Length.Zero))
                            {
                                break;
                            }
                            wastedWidth = Length.FromTwips(
                                (wastedWidth > tempMinWidth ? tempMinWidth.ToTwips() : wastedWidth.ToTwips()) / columnNumber,
                                wastedWidth.OriginalUnit);
                            for (int i = 0; i < columnNumber; i++)
                            {
                                var newWidth = _columnWidths[i] - wastedWidth;
                                var cW = newWidth < minColumnWidths[i] ? minColumnWidths[i] : newWidth;
                                _columnWidths[i] = cW;
                            }

                        }
                    }
                    else if (ReportDesignHelpers.ApproxGreater(wastedWidth, Length.Zero))
                    {
                        // The growing pass mirrors the shrinking one but adds the share to every
                        // column, so no minimum check is needed.
                        for (var j = 0; j <= n; j++)
                        {
                            wastedWidth = expectedWidth - (_columnWidths.Aggregate(zeroLength, (on, b) => on + b));
                            if (ReportDesignHelpers.ApproxLessOrEquals(wastedWidth, Length.Zero))
                            {
                                break;
                            }
                            wastedWidth = Length.FromTwips(
                                (wastedWidth > tempMinWidth ? tempMinWidth.ToTwips() : wastedWidth.ToTwips()) / columnNumber,
                                wastedWidth.OriginalUnit);
                            for (int i = 0; i < columnNumber; i++)
                            {
                                _columnWidths[i] = _columnWidths[i] + wastedWidth;
                            }
                        }
                    }
                }

                //correct but heights cannot be less then minimal
                if (rowNumber > 0)
                {
                    // Heights use the same steps, with the one-point step taken from tempMinWidth.
                    var wastedHeight = expectedHeight - maxHeights;

                    // n1 stays fractional and the loops test j < n1, so a 50-twip gap gives 2.5
                    // and at most 3 passes.
                    float n1 = Math.Abs(wastedHeight.ToTwips()) / tempMinWidth.ToTwips();
                    if (ReportDesignHelpers.ApproxLess(wastedHeight, Length.Zero))
                    {
                        for (var j = 0; j < n1; j++)
                        {
                            wastedHeight = _rowHeights.Aggregate(zeroLength, (op, b) => op + b) - expectedHeight;
                            if (ReportDesignHelpers.ApproxLessOrEquals(wastedHeight, Length.Zero))
                            {
                                break;
                            }
                            wastedHeight = Length.FromTwips(
                                (wastedHeight > tempMinWidth ? tempMinWidth.ToTwips() : wastedHeight.ToTwips()) / rowNumber,
                                wastedHeight.OriginalUnit);
                            for (int i = 0; i < rowNumber; i++)
                            {
                                var newHeight = _rowHeights[i] - wastedHeight;
                                var cH = newHeight < minRowHeights[i] ? minRowHeights[i] : newHeight;
                                _rowHeights[i] = cH;
                            }
                        }
                    }
                    else if (ReportDesignHelpers.ApproxGreater(wastedHeight, Length.Zero))
                    {
                        for (var j = 0; j < n1; j++)
                        {
                            wastedHeight = expectedHeight - (_rowHeights.Aggregate(zeroLength, (or, b) => or + b));
                            if (ReportDesignHelpers.ApproxLessOrEquals(wastedHeight, Length.Zero))
                            {
                                break;
                            }
                            wastedHeight = Length.FromTwips(
                                (wastedHeight > tempMinWidth ? tempMinWidth.ToTwips() : wastedHeight.ToTwips()) / rowNumber,
                                wastedHeight.OriginalUnit);
                            for (int i = 0; i < rowNumber; i++)
                            {
                                _rowHeights[i] = _rowHeights[i] + wastedHeight;
                            }
                        }
                    }
                }
            }

            //if handle is dragged then do not set any size
            var glyph = GetControlGlyph();
            // The model is updated when not stretching, when nested, or when the glyph's behavior
            // refuses to move it; otherwise only the cached lists change.
            if (!stretch || IsParentGrid || (glyph != null && glyph.Behavior != null && !glyph.Behavior.CanMoveGlyph(glyph)))
            {
                for (int i = 0; i < columnNumber; i++)
                    ReportItem.TableColumns[i].Width = _columnWidths[i];

                for (var i = 0; i < rowNumber; i++)
                    allRows[i].Height = _rowHeights[i];

                // Nested tables outside document loading force a change notification so the parent
                // table patches in the new sizes.
                if (IsParentGrid && !Host.Loading)
                {
                    //Proccess patching of items into parent Table with new width/height
                    NotificationService.ForceOnComponentsChanged(this, NotificationService.EmptyComponentChangedEventArgs);
                }
            }

            // The stored display size is the sum of the cached lists, converted to display units.
            var totalWidth = _columnWidths.Aggregate(zeroLength, (ph, b) => ph + b);
            var totalHeight = _rowHeights.Aggregate(zeroLength, (pn, b) => pn + b);
            ActualComponentSize = new System.Drawing.Size(ConversionService.ToDisplayWidth(totalWidth), ConversionService.ToDisplayHeight(totalHeight));
        }
        /// <summary>
        /// Outside an undo the getter returns the control's current Size and the setter stores Size
        /// instead of the value; an assigned value is kept and returned only while an undo is in
        /// progress and it is non-empty.
        /// </summary>
        private System.Drawing.Size ActualComponentSize
        {
            get
            {
                if (!UndoService.UndoInProgress || _actualComponentSize.IsEmpty)
                    return Size;
                return _actualComponentSize;
            }
            set
            {
                _actualComponentSize = UndoService.UndoInProgress ? value : Size;
            }
        }

        /// <summary>
        /// Validates the arguments, works out the vertical shift moveY from a header or footer that
        /// appears or disappears, replaces the group, and rebuilds the grid only when such a change
        /// was found. E.g. dropping a 0.25in header and adding a 0.5in footer gives moveY =
        /// +0.25in. A header or footer whose row count changes but stays above zero does not set
        /// the flag.
        /// </summary>
        internal void SetTableGroup(int groupNumber, TableGroup groupDefinition)
        {
            if (groupDefinition == null)
                throw new ArgumentNullException(nameof(groupDefinition));
            if (groupNumber < 0 || groupNumber >= ReportItem.TableGroups.Count)
                throw new ArgumentOutOfRangeException(nameof(groupNumber));

            var headerFooterSizeChanged = false;
            var moveY = DesignerCultureService.ZeroLength;
            if(ReportItem.TableGroups[groupNumber].Header.TableRows.Count > 0 && groupDefinition.Header.TableRows.Count == 0 ||
                ReportItem.TableGroups[groupNumber].Header.TableRows.Count == 0 && groupDefinition.Header.TableRows.Count > 0)
            {
                // A removed header is measured from the current rows, an added one from the new
                // definition's rows.
                var headerHeight = GetRowCollectionHeight(groupDefinition.Header.TableRows.Count == 0 ? ReportItem.TableGroups[groupNumber].Header.TableRows : groupDefinition.Header.TableRows);
                // A removed header shrinks the table (negative shift), an added one grows it.
                if (groupDefinition.Header.TableRows.Count == 0)
                    moveY -= headerHeight;
                else
                    moveY += headerHeight;

                headerFooterSizeChanged = true;
            }

            // Footers follow the same rule as headers, with their shift added to the same moveY.
            if (ReportItem.TableGroups[groupNumber].Footer.TableRows.Count > 0 && groupDefinition.Footer.TableRows.Count == 0 ||
                    ReportItem.TableGroups[groupNumber].Footer.TableRows.Count == 0 && groupDefinition.Footer.TableRows.Count > 0)
            {
                var footerHeight = GetRowCollectionHeight(groupDefinition.Footer.TableRows.Count == 0 ? ReportItem.TableGroups[groupNumber].Footer.TableRows : groupDefinition.Footer.TableRows);
                if (groupDefinition.Footer.TableRows.Count == 0)
                    moveY -= footerHeight;
                else
                    moveY += footerHeight;

                headerFooterSizeChanged = true;
            }

            // The group is replaced before the rebuild so InitializeColumnsAndRows reads the new
            // header and footer rows.
            ReportItem.TableGroups[groupNumber] = groupDefinition;
            if (headerFooterSizeChanged)
            {
                // The grid is rebuilt from the model, the UI is reset, and only then is the height
                // shifted by moveY.
                InitializeColumnsAndRows(false, false);
                gridUI.Reset(false);
                gridUI.AdjustHeight(moveY);
            }
        }

        /// <summary>
        /// Sums the rows' model heights; a null or empty collection gives zero.
        /// </summary>
        private Length GetRowCollectionHeight(TableRowCollection rows)
        {
            var result = DesignerCultureService.ZeroLength;
            if (rows == null || rows.Count == 0)
                return result;

            foreach (PageReportModel.TableRow row in rows)
                result += row.Height;
            return result;
        }

        /// <summary>
        /// Counts only the group's header and footer rows, not the details; a null group gives
        /// zero.
        /// </summary>
        private Length GetGroupHeight(TableGroup group)
        {
            var result = DesignerCultureService.ZeroLength;
            if (group == null)
                return result;

            result += CalculateRowsHeight(group.Header.TableRows);
            result += CalculateRowsHeight(group.Footer.TableRows);
            return result;
        }

        /// <summary>
        /// Sums row heights the same way as GetRowCollectionHeight, returning zero for null or
        /// empty input.
        /// </summary>
        private Length CalculateRowsHeight(TableRowCollection rows)
        {
            var result = DesignerCultureService.ZeroLength;
            if (rows == null || rows.Count == 0)
                return result;

            foreach (PageReportModel.TableRow row in rows)
                result += row.Height;

            return result;
        }

        /// <summary>
        /// Linear search of the designer rows for the one wrapping this model row, compared by
        /// reference; -1 when the row or the array is null or no match is found.
        /// </summary>
        private int FindRow(PageReportModel.TableRow row)
        {
            if (row == null || tableRows == null)
                return -1;

            for (int i = 0; i < tableRows.Length; i++)
            {
                if (tableRows[i] != null && tableRows[i].Row == row)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Same reference search over the designer columns; -1 when not found.
        /// </summary>
        private int FindColumn(PageReportModel.TableColumn column)
        {
            if (column == null || tableColumns == null)
                return -1;

            for (int i = 0; i < tableColumns.Length; i++)
            {
                if (tableColumns[i] != null && tableColumns[i].Column == column)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// The model column is inserted first, so AddCellToRows sees the new count; cells are
        /// patched next and the handler is told last.
        /// </summary>
        private void InsertColumn(int index, PageReportModel.TableColumn column)
        {
            ReportItem.TableColumns.Insert(index, column);
            PatchAllRows(AddCellToRows, index);
            addedColumnHandler?.Invoke(index);
        }

        /// <summary>
        /// The model column is removed first, so RemoveCellFromRows sees the reduced count and
        /// widens its matrix to make up for it.
        /// </summary>
        private void RemoveColumn(int index)
        {
            ReportItem.TableColumns.RemoveAt(index);
            PatchAllRows(RemoveCellFromRows, index);
            columnRemovedHandler?.Invoke(index);
        }

        /// <summary>
        /// Visits row collections top to bottom; group footers are walked in reverse so the
        /// innermost group's footer comes first, mirroring the header order.
        /// </summary>
        private void PatchAllRows(RowPatchAction action, int index)
        {
            action(ReportItem.Header.TableRows, index);

            foreach (var group in ReportItem.TableGroups)
            {
                action(group.Header.TableRows, index);
            }

            if (ReportItem.Details != null)
            {
                action(ReportItem.Details.TableRows, index);
            }

            foreach (var group in ((IEnumerable<TableGroup>)ReportItem.TableGroups).Reverse())
            {
                action(group.Footer.TableRows, index);
            }

            action(ReportItem.Footer.TableRows, index);
        }

        /// <summary>
        /// Expects the new column to be in the model already. The code treats a null matrix entry
        /// as a slot covered by a span and walks left to the cell that owns it.
        /// </summary>
        private void AddCellToRows(TableRowCollection rows, int columnIndex)
        {
            if (rows == null || rows.Count == 0)
                return;

            var rightColumnIndex = ReportItem.TableColumns.Count - 1;
            var itemMatrix = GetMatrix(rows, rightColumnIndex);

            for (int i = 0; i < rows.Count; i++)
            {
                // At the right edge or at column 0 every row just gets a plain cell, with no span
                // handling.
                if (columnIndex == rightColumnIndex)
                {
                    rows[i].TableCells.Add(CreateDefaultCell());
                    continue;
                }

                if (columnIndex == 0)
                {
                    rows[i].TableCells.Insert(0, CreateDefaultCell());
                    continue;
                }

                //If new cell inserts between merged cells, break merging and split cells.
                TableCell neighborCell = itemMatrix[i, columnIndex];
                // checkColIndex ends at the owning cell's column, or stays at columnIndex when a
                // cell starts there.
                int checkColIndex = columnIndex;

                if (neighborCell == null)
                {
                    for (; checkColIndex != 0 && itemMatrix[i, checkColIndex] == null; checkColIndex--)
                    {
                    }
                    neighborCell = itemMatrix[i, checkColIndex];
                }

                // A spanning cell that starts left of the new column widens to cover it, e.g. a
                // cell over columns 1–2 with a new column at 2 goes from ColSpan 2 to 3. Otherwise
                // each row the cell spans gets a new cell before the next cell at or right of
                // columnIndex, or at the end when none is found.
                if (neighborCell.ColSpan > 1 && checkColIndex != columnIndex)
                    neighborCell.ColSpan++;
                else
                {
                    for (int j = 0; j < neighborCell.RowSpan; j++)
                    {
                        checkColIndex = columnIndex;

                        for (; checkColIndex != rightColumnIndex && itemMatrix[i + j, checkColIndex] == null; checkColIndex++)
                        {
                        }

                        if (checkColIndex == rightColumnIndex)
                        {
                            rows[i + j].TableCells.Add(CreateDefaultCell());
                        }
                        else
                        {
                            var cell = itemMatrix[i + j, checkColIndex];
                            var cellIndex = rows[i + j].TableCells.IndexOf(cell);
                            rows[i + j].TableCells.Insert(cellIndex, CreateDefaultCell());
                        }
                    }
                }

                // Skips the rows already handled through the neighbor cell's RowSpan.
                i += neighborCell.RowSpan - 1;
            }
        }

        private void RemoveCellFromRows(TableRowCollection rows, int columnIndex)
        {
            if (rows == null || rows.Count == 0)
                return;

            // When columnIndex is TableColums.Count, removing last cell calls.
            // Extend itemMatrix to make it work,
            var rightColumnIndex = ReportItem.TableColumns.Count + 1;
            var itemMatrix = GetMatrix(rows, rightColumnIndex);

            for (int i = 0; i < rows.Count; i++)
            {
                // A null entry is a slot covered by a span, so the walk goes left to the cell that
                // owns it.
                var cell = itemMatrix[i, columnIndex];
                if (cell == null)
                {
                    var checkColIndex = columnIndex;
                    for (; itemMatrix[i, checkColIndex] == null; checkColIndex--)
                    {
                    }
                    cell = itemMatrix[i, checkColIndex];
                }

                //If cell.ColSpan == 1, we need to remove cell from the row,
                //else only minus cell.ColSpan.
                if (cell.ColSpan > 1)
                    cell.ColSpan--;
                else
                {
                    // The cell leaves the row and its first report item is destroyed through the
                    // designer host.
                    rows[i].TableCells.Remove(cell);
                    ReportDesignHelpers.DestroyRecursively(GetDesignerHost(), cell.ReportItems[0]);
                }
                // Rows covered by the cell's RowSpan were handled with it and are skipped.
                i += cell.RowSpan - 1;
            }
        }

        /// <summary>
        /// Only the style of the cell's first item is cloned into a fresh text box cell; content is
        /// not copied.
        /// </summary>
        private TableCell CloneCell(TableCell cell)
        {
            return CreateDefaultCell(ReportDesignHelpers.Clone(cell.ReportItems[0].Style) as Style);
        }

        /// <summary>
        /// Destroys the first report item of each cell that has one; the cells themselves stay in
        /// the row.
        /// </summary>
        private void DestroyRowCells(PageReportModel.TableRow row)
        {
            IDesignerHost host = GetDesignerHost();

            foreach (TableCell cell in row.TableCells)
            {
                if (cell.ReportItems.Count > 0)
                    ReportDesignHelpers.DestroyRecursively(host, cell.ReportItems[0]);
            }
        }

        /// <summary>
        /// A default cell holds one text box from CreateDefaultCellItem, styled with the given
        /// style when one is passed.
        /// </summary>
        private TableCell CreateDefaultCell(Style style = null)
        {
            return new TableCell {ReportItems = { CreateDefaultCellItem(style) }};
        }

        /// <summary>
        /// Returns null without a host. The text box is added to the host container before its
        /// designer is requested, then put on this designer's layer and given its defaults.
        /// </summary>
        private ReportItem CreateDefaultCellItem(Style style = null)
        {
            IDesignerHost host = GetDesignerHost();
            if (host == null)
                return null;

            var textBox = new PageReportModel.TextBox();
            if (style != null)
                textBox.Style = style;

            textBox.Top = textBox.Left = DesignerCultureService.ZeroLength;
            host.Container.Add(textBox);
            textBox.LayerName = LayerName;
            
            if (host.GetDesigner(textBox) is ReportItemDesigner designer)
                designer.InitializeComponentDefaults();

            return textBox;
        }

        private void DeleteCellContent(CellRange2 cellRange)
        {
            // The matrix is built over every designer row so cellRange coordinates index it
            // directly; a null slot there means nothing is done.
            var rows = tableRows.Select(r => r.Row).ToList();
            var matrix = GetMatrix(rows, tableColumns.Length);
            var cell = matrix[cellRange.FirstRow, cellRange.FirstColumn];

            if (cell == null)
                return;

            // The old control is removed and its item destroyed before the new text box is made,
            // then the new designer keeps the cell's AutoMergeMode through a shadow property.
            Controls.Remove(cellRange.Designer);
            var host = GetDesignerHost();
            var item = cellRange.Designer.Component as ReportItem;
            ReportDesignHelpers.DestroyRecursively(host, item);
            cell.ReportItems.Clear();
            var textBox = CreateDefaultCellItem();
            cellRange.Designer = host.GetDesigner(textBox) as ReportItemDesigner;
            if (cellRange.Designer != null)
                cellRange.Designer.ShadowProperties["AutoMergeMode"] = new TableCellDesigner(cell).AutoMergeProperty;

            cell.ReportItems.Add(textBox);
            Controls.Add(cellRange.Designer);
            // The new control is added back and the cell range's row and column are set up again.
            ReinitializeRowAndColumn(cellRange);
        }

        private bool SerializeSelected(bool cut)
        {
            // Returns false when nothing is selected or no selected cell has a report item.
            var selection = ((IGridDesigner)this).GetSelection();
            if (selection.Cells == null || selection.Cells.Length == 0)
                return false;

            var selectedItems = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.SerializedReportItemCollection();

            foreach (var cell in selection.Cells)
            {
                if (cell.Designer == null)
                    continue;

                var item = cell.Designer.Component as ReportItem;
                if (item == null)
                    continue;

                var serItem = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.SerializedReportItem(item);
                selectedItems.Add(serItem);
                if (item == SelectionService.PrimarySelection)
                    selectedItems.PrimarySelection = serItem;

                // Each item is serialized before its cell is cleared, so a cut still places the
                // original content on the clipboard.
                if (cut)
                    DeleteCellContent(cell);
            }

            if (selectedItems.Count == 0)
                return false;
            // Passing false means the clipboard data is not kept after the application exits.
            Clipboard.SetDataObject(selectedItems, false);
            return true;
        }

        private CellRange2 GetFirstRowCell(int rowIndex)
        {
            // First cell range starting on the row, or null if none.
            return cells.Cast<CellRange2>().FirstOrDefault(c => c.FirstRow == rowIndex);
        }

        private CellRange2 GetFirstColumnCell(int columnIndex)
        {
            // First cell range with FirstColumn <= columnIndex <= LastColumn, or null if none.
            return cells.Cast<CellRange2>()
                .FirstOrDefault(c => c.FirstColumn <= columnIndex && !(c.LastColumn < columnIndex));
        }

        #endregion Methods
    }
}
