/*
 * Stores one worksheet's cells and sheet-level settings on top of the SheetData base. Cells live
 * in a two-level sorted map from row number to column number to Cell. Add is the single place that
 * inserts cells and widens the MinRow/MaxRow/MinCol/MaxCol bounds, and GetCell and GetCells call
 * it when they create missing cells. Row formatting and column formatting sit in number-indexed
 * GridInfoCollection lists, and a new cell takes its format from these lists. Row insert and
 * remove move cell lists in place and leave empty lists behind, which GetRowBlocks skips. Page
 * breaks, shapes, conditional formats and the drawing container are created lazily on first
 * access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using DocumentFormat.OpenXml;
namespace GrapeCity.SharpCells.Implementation
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class WorksheetData : SheetData
    {
        /// <summary>
        /// Set only by SetProtection; it holds the allow-flags passed to Protect.
        /// </summary>
        internal Protection protection;
        private ArrayList hPageBreaks;
        private ArrayList vPageBreaks;
        private bool _protected;
        internal bool protectionMode;
        internal bool protectScenarios;
        private ArrayList formatConditions;
        private WsBool wsBoolData;
        private ArrayList shapeHelpers;
        private ArrayList shapes;
        private MsoDrawingContainer drawingContainer;
        private readonly ArrayList hyperlinks = new ArrayList();
        /// <summary>
        /// Outer key is the row number and inner key the column number; both levels are
        /// SortedLists, so enumeration is in ascending order.
        /// </summary>
        internal SortedList<int, SortedList<int, Cell>> rows = new SortedList<int, SortedList<int, Cell>>();
        /// <summary>
        /// Keyed by a CellAddress struct, which compares by its row and column fields when used as
        /// a dictionary key.
        /// </summary>
        private readonly Dictionary<CellAddress, AreaAddress> mergedAreas = new Dictionary<CellAddress, AreaAddress>();
        private readonly ColumnInfoCollection columnInfo = new ColumnInfoCollection();
        private readonly RowInfoCollection rowInfos = new RowInfoCollection();
        internal ArrayList MsoDrawingRecords = new ArrayList();
        private readonly List<Cell> _formulaCells = new List<Cell>();

        public WorksheetData(WorkbookData workbook, int idx, string name)
            : base(workbook)
        {
            index = idx;
            Name = name;
            codeName = name;
            type = SheetType.Worksheet;
        }

        /// <summary>
        /// Returns the stored cell at (row, column), or null when it is absent and createIfNotExist
        /// is false.
        /// </summary>
        public Cell GetCell(int row, int column, bool createIfNotExist)
        {
            Cell cell = null;

            SortedList<int, Cell> row1;
            if (rows.TryGetValue(row, out row1))
            {
                row1.TryGetValue(column, out cell);
            }
            // A new cell's format comes from the row's info first, then the column's, and
            // otherwise from a fresh cell Xf from the workbook table. So a row with its own
            // formatting wins over a formatted column.
            if (cell == null & createIfNotExist)
            {
                var rowInfo = RowInfos[row];
                var columnInfo = ColumnInfos[column];

                Xf xf;
                if (rowInfo != null)
                    xf = new Xf(rowInfo.Xf);
                else if (columnInfo != null)
                    xf = new Xf(columnInfo.Xf);
                else
                    xf = wb.XfTable.CreateCellXf();
                cell = new Cell(this, row, column, xf);
                // Add stores the cell and widens the sheet bounds, so later lookups find it.
                Add(cell);
            }
            return cell;
        }

        internal Cell GetCell(int row, int column)
        {
            return GetCell(row, column, true);
        }

        /// <summary>
        /// Lazily yields the anchor cell first, then every other cell of the rowHeight by
        /// columnWidth rectangle in row-major order. For example, row 1, column 2, height 2 and
        /// width 2 yields (1,2), (1,3), (2,2), (2,3). Cells are created only as the caller
        /// enumerates.
        /// </summary>
        internal IEnumerable<Cell> GetCells(int row, int rowHeight, int column, int columnWidth, bool createIfNotExist)
        {
            // The anchor is yielded even when the height or width is zero; only then does the
            // method stop.
            yield return GetCell(row, column, createIfNotExist);
            if (rowHeight == 0 || columnWidth == 0) yield break;
            for (var rowIndex = row; rowIndex < row + rowHeight; rowIndex++)
            {
                rows.TryGetValue(rowIndex, out var rowCells);
                var rowInfo = RowInfos[rowIndex];
                for (var columnIndex = column; columnIndex < column + columnWidth; columnIndex++)
                {
                    if (rowIndex == row && columnIndex == column) continue;
                    // If the row had no list, a cell created earlier in this same row made Add
                    // insert one, so the list is looked up again to find it.
                    if(rowCells == null) rows.TryGetValue(rowIndex, out rowCells);
                    Cell cell = null;
                    if (rowCells != null)
                    {
                        rowCells.TryGetValue(columnIndex, out cell);
                    }
                    // With createIfNotExist false, missing cells come out as null entries rather
                    // than being skipped, so the yield count always matches the rectangle.
                    if (cell == null & createIfNotExist)
                    {
                        if (rowInfo == null) rowInfo = RowInfos[rowIndex];
                        var columnInfo = ColumnInfos[columnIndex];

                        Xf xf;
                        if (rowInfo != null)
                            xf = new Xf(rowInfo.Xf);
                        else if (columnInfo != null)
                            xf = new Xf(columnInfo.Xf);
                        else
                            xf = wb.XfTable.CreateCellXf();
                        cell = new Cell(this, rowIndex, columnIndex, xf);
                        Add(cell);
                    }
                    yield return cell;
                }

                // Both are reset so the next row looks up its own cell list and row info.
                rowCells = null;
                rowInfo = null;
            }
        }

        /// <summary>
        /// MaxRow and MaxCol are exclusive bounds, one past the last used index.
        /// </summary>
        internal void Add(Cell cell)
        {
            // An empty range (min equal to max) means no bounds yet, so they are set to just this
            // cell. For example, cell (5,3) on an empty sheet gives rows 5 to 6 and columns 3 to
            // 4. A later cell (2,10) widens this to rows 2 to 6 and columns 3 to 11.
            if (MinRow == MaxRow || MinCol == MaxCol)
            {
                MinRow = cell.Row;
                MaxRow = cell.Row + 1;

                // Column bounds are stored as short, so the column number is cast.
                MinCol = (short)cell.Column;
                MaxCol = (short)(cell.Column + 1);
            }
            else
            {
                if (MinRow > cell.Row)
                {
                    MinRow = cell.Row;
                }
                if (MaxRow <= cell.Row)
                {
                    MaxRow = cell.Row + 1;
                }

                if (MinCol > cell.Column)
                {
                    MinCol = (short)cell.Column;
                }
                if (MaxCol <= cell.Column)
                {
                    MaxCol = (short)(cell.Column + 1);
                }
            }

            SortedList<int, Cell> row;
            if (rows.TryGetValue(cell.Row, out row))
            {
                // An existing cell at the same column is replaced.
                row[cell.Column] = cell;
            }
            else
            {
                row = new SortedList<int, Cell> {{cell.Column, cell}};
                rows.Add(cell.Row, row);
            }
        }
        /// <summary>
        /// Removes one cell if present; a missing row or column does nothing.
        /// </summary>
        internal void RemoveAt(int rowIndex, int columnIndex)
        {
            SortedList<int, Cell> row;
            if (rows.TryGetValue(rowIndex, out row))
            {
                row.Remove(columnIndex);
            }
        }
        /// <summary>
        /// Drops the row's key entirely, unlike RemoveRow, which clears it and shifts the rows
        /// below.
        /// </summary>
        internal void RemoveFullRow(int rowIndex)
        {
            if (rows.ContainsKey(rowIndex))
            {
                var index = rows.IndexOfKey(rowIndex);
                rows.RemoveAt(index);
            }
        }
        /// <summary>
        /// Walks stored row keys from the highest down to rowIndex and moves each row's cells one row
        /// lower. Going downward means row i moves into i + 1 before row i - 1 moves into i, so no
        /// row is overwritten before it has moved. The list at rowIndex is left empty, not removed.
        /// </summary>
        internal void InsertBlankRow(int rowIndex)
        {
            // The keys are copied because the loop adds new keys to rows. Since they are
            // ascending, walking from the end stops at the first key below rowIndex.
            var keys = new List<int>(rows.Keys);
            for (var k = keys.Count - 1; k >= 0 && keys[k] >= rowIndex; k--)
            {
                var i = keys[k];
                SortedList<int, Cell> row;
                rows.TryGetValue(i, out row);
                if (row != null)
                {
                    SortedList<int, Cell> tar;
                    var newIdx = i + 1;
                    if (!rows.TryGetValue(newIdx, out tar))
                    {
                        tar = new SortedList<int, Cell>();
                        rows.Add(newIdx, tar);
                    }
                    else
                    {
                        // Any cells still in the target slot are dropped so that tar.Add meets no
                        // duplicate column keys.
                        tar.Clear();
                    }
                    foreach (var kvp in row)
                    {
                        var c = kvp.Value;
                        // The value that Shift returns for the next row is stored under the same
                        // column key.
                        tar.Add(kvp.Key, c.Shift(c.Row + 1, c.Column));
                    }
                    // The source list is emptied rather than removed, so its key stays in rows.
                    row.Clear();
                }

            }
        }
        /// <summary>
        /// Moves the rows after rowIndex up by one, replacing the cells of rowIndex. Going upward
        /// means each row is read before the next iteration overwrites it. A missing row key i - 1
        /// is created before the move.
        /// </summary>
        internal void RemoveRow(int rowIndex)
        {
            // The removed row's cells are discarded first. For rows 3, 4 and 7, RemoveRow(3)
            // clears row 3, moves 4 into 3, and moves 7 into a newly created key 6, leaving 4 and
            // 7 empty.
            if (rows.TryGetValue(rowIndex, out var removedRow)) removedRow.Clear();
            // The keys are copied because the loop can add keys, and they come in ascending order.
            foreach (var i in new List<int>(rows.Keys))
            {
                if (i <= rowIndex) continue;
                SortedList<int, Cell> currentRow;
                rows.TryGetValue(i, out currentRow);
                if (currentRow != null)
                {
                    var prevIndex = i - 1;
                    if (!rows.TryGetValue(prevIndex, out var prevRow))
                    {
                        prevRow = new SortedList<int, Cell>();
                        rows.Add(prevIndex, prevRow);
                    }
                    // The previous row's old cells are dropped so that the Add calls cannot clash
                    // on column keys.
                    prevRow.Clear();
                    foreach (var kvp in currentRow)
                    {
                        var c = kvp.Value;
                        prevRow.Add(kvp.Key, c.Shift(c.Row - 1, c.Column));
                    }
                    currentRow.Clear();
                }
            }
        }

        /// <summary>
        /// Returns the row's live cell list, or null when the row has no key.
        /// </summary>
        internal SortedList<int, Cell> GetRow(int rowIndex)
        {
            rows.TryGetValue(rowIndex, out var sl);
            return sl;
        }

        /// <summary>
        /// A live view of the row lists in ascending row order, including rows left empty by insert
        /// or remove.
        /// </summary>
        internal ICollection<SortedList<int, Cell>> InternalRows => rows.Values;

        /// <summary>
        /// Groups the numbers of non-empty rows into ascending lists of at most 32. For example, 70
        /// non-empty rows give blocks of 32, 32 and 6, and a sheet with no cells gives an empty
        /// list.
        /// </summary>
        public IList GetRowBlocks()
        {
            ArrayList rowBlockList = new ArrayList();

            List<int> rowList = new List<int>();
            foreach (KeyValuePair<int, SortedList<int, Cell>> kvp in rows)
            {
                // Rows emptied by InsertBlankRow or RemoveRow keep their keys but are skipped
                // here.
                if (kvp.Value.Count >= 1)
                {
                    if (rowList.Count == 32)
                    {
                        rowBlockList.Add(rowList);
                        rowList = new List<int>();
                    }
                    rowList.Add(kvp.Key);
                }
            }

            if (rowList.Count > 0)
                rowBlockList.Add(rowList);

            return rowBlockList;
        }

        public IList Hyperlinks
        {
            get
            {
                // Returns the backing list itself, so changes made by callers affect the sheet.
                return hyperlinks;
            }
        }

        public ArrayList HPageBreaks
        {
            get
            {
                if (hPageBreaks == null)
                    hPageBreaks = new ArrayList();
                return hPageBreaks;
            }
        }
        public ArrayList VPageBreaks
        {
            get
            {
                if (vPageBreaks == null)
                    vPageBreaks = new ArrayList();
                return vPageBreaks;
            }
        }

        internal bool Protected
        {
            get
            {
                return _protected;
            }
            set
            {
                _protected = value;
            }
        }
        internal Protection Protection
        {
            get
            {
                return protection;
            }
        }
        public bool ProtectionMode
        {
            get { return protectionMode; }
        }
        public bool ProtectScenarios
        {
            get { return protectScenarios; }
        }

        public double StandardHeight
        {
            // With the default height of 255, this gives 12.75.
            get { return (RowInfo.DefaultHeight / 20.0); }
        }
        public double StandardWidth
        {
            // With the default width of 2340, this gives about 7.615.
            get { return (ColumnInfo.DefaultWidth / 307.2829); }
        }

        /// <summary>
        /// Records the settings but does not set Protected; Protect sets it after calling this.
        /// </summary>
        internal void SetProtection(string password, bool drawingObjects, bool contents, bool scenarios, bool userInterfaceOnly,
            bool allowFormattingCells, bool allowFormattingColumns, bool allowFormattingRows, bool allowInsertingColumns,
            bool allowInsertingRows, bool allowInsertingHyperlinks, bool allowDeletingColumns, bool allowDeletingRows,
            bool allowSorting, bool allowFiltering, bool allowUsingPivotTables)
        {
            protection = new Protection(allowFormattingCells, allowFormattingColumns, allowFormattingRows, allowInsertingColumns,
                                        allowInsertingRows, allowInsertingHyperlinks, allowDeletingColumns, allowDeletingRows,
                                        allowSorting, allowFiltering, allowUsingPivotTables);
            protectDrawingObjects = drawingObjects;
            protectContents = contents;
            protectScenarios = scenarios;

            protectionMode = userInterfaceOnly;

            // A null or empty password stores a hash of 0; any other password stores the result of
            // Hash.
            if (password != null && password.Length > 0)
                passwordHash = Hash(password);
            else
                passwordHash = 0;
        }
        /// <summary>
        /// Sets or removes a protection on this sheet. After calling this method 
        /// any changes to the protected cells in Excel will require a correct password.
        /// </summary>
        /// <param name="password">A password.</param>
        /// <param name="drawingObjects">Protect shapes</param>
        /// <param name="contents">Protect sheet contents</param>
        /// <param name="scenarios">Protect scenarios</param>
        /// <param name="userInterfaceOnly">Allows this sheet to be modified via this object model.</param>
        /// <param name="allowFormattingCells">Allow formatting cells</param>
        /// <param name="allowFormattingColumns">Allow formatting columns</param>
        /// <param name="allowFormattingRows">Allow formatting rows</param>
        /// <param name="allowInsertingColumns">Allow inserting columns</param>
        /// <param name="allowInsertingRows">Allow inserting rows</param>
        /// <param name="allowInsertingHyperlinks">Allow inserting hyperlinks</param>
        /// <param name="allowDeletingColumns">Allow deleting columns</param>
        /// <param name="allowDeletingRows">Allow deleting rows</param>
        /// <param name="allowSorting">Allow sorting</param>
        /// <param name="allowFiltering">Allow filtering</param>
        /// <param name="allowUsingPivotTables">Allow using pivot tables</param>
        public void Protect(string password, bool drawingObjects, bool contents, bool scenarios, bool userInterfaceOnly,
                            bool allowFormattingCells, bool allowFormattingColumns, bool allowFormattingRows, bool allowInsertingColumns,
                            bool allowInsertingRows, bool allowInsertingHyperlinks, bool allowDeletingColumns, bool allowDeletingRows,
                            bool allowSorting, bool allowFiltering, bool allowUsingPivotTables)
        {
            SetProtection(password, drawingObjects, contents, scenarios, userInterfaceOnly, allowFormattingCells, allowFormattingColumns, allowFormattingRows, allowInsertingColumns, allowInsertingRows, allowInsertingHyperlinks, allowDeletingColumns, allowDeletingRows, allowSorting, allowFiltering, allowUsingPivotTables);
            Protected = true;
        }

        /// <summary>
        /// Removes a protection from this sheet. After calling this method 
        /// it will be possible to modify any protected cell in Excel.
        /// </summary>
        /// <param name="password">A password.</param>
        public void Unprotect(string password)
        {
            // Only clears the Protected flag. The Protection object, the protect flags and the
            // password hash set by SetProtection keep their values.
            Protected = false;
        }

        internal IDictionary<CellAddress, AreaAddress> MergedAreas
        {
            get
            {
                return mergedAreas;
            }
        }

        internal ColumnInfoCollection ColumnInfos
        {
            get
            {
                return columnInfo;
            }
        }
        internal RowInfoCollection RowInfos
        {
            get
            {
                return rowInfos;
            }
        }

        public ArrayList FormatConditions
        {
            get
            {
                if (formatConditions == null)
                    formatConditions = new ArrayList();
                return formatConditions;
            }
        }

        /// <summary>
        /// Deletes a NumberFormat.
        /// </summary>
        /// <param name="idx">An index of the NumberFormat which shoud be deleted.</param>
        public void DeleteNumberFormat(int idx)
        {
            // Only cells stored in rows are visited. Each one whose number format has index idx is
            // reset to entry 0 of the workbook's number format table.
            foreach (KeyValuePair<int, SortedList<int, Cell>> kvp in rows)
            {
                SortedList<int, Cell> r = kvp.Value;
                foreach (KeyValuePair<int, Cell> kvp1 in r)
                {
                    Cell c = kvp1.Value;
                    if (c.CellXf.NumberFormat.Index == idx)
                    {
                        c.CellXf.NumberFormat = wb.NumberFormatTable[0];
                    }
                }
            }
        }

        internal WsBool WsBoolData
        {
            get
            {
                if (wsBoolData == null)
                    wsBoolData = new WsBool();
                return wsBoolData;
            }
        }

        public ArrayList ShapeHelpers
        {
            get
            {
                if (shapeHelpers == null)
                    shapeHelpers = new ArrayList();
                return shapeHelpers;
            }
        }
        public ArrayList Shapes
        {
            get
            {
                if (shapes == null)
                    shapes = new ArrayList();
                return shapes;
            }
        }
        internal MsoDrawingContainer MsoDrawingContainer
        {
            get
            {
                if (drawingContainer == null)
                    drawingContainer = new MsoDrawingContainer();
                return drawingContainer;
            }
        }

        internal List<Cell> FormulaCells
        {
            get { return _formulaCells; }
        }

        /// <summary>
        /// Per-row formatting and layout stored in RowInfoCollection. Clone is a shallow
        /// MemberwiseClone, so a clone shares its Xf reference with the original.
        /// </summary>
        internal class RowInfo : ICloneable
        {
            public static int DefaultHeight = 255;
            /// <summary>
            /// Copied from the static DefaultHeight when the instance is created, so later changes
            /// to the default do not affect existing rows.
            /// </summary>
            public int Height = DefaultHeight;
            public Xf Xf;
            public bool Collapsed;
            public bool Toggle;
            public int OutLevel;
            public bool Hidden;

            public RowInfo(WorksheetData worksheet)
            {
                Xf = worksheet.Workbook.XfTable.CreateCellXf();
            }

            public object Clone()
            {
                return MemberwiseClone();
            }
        }

        /// <summary>
        /// The per-column counterpart of RowInfo. It is cloned the same shallow way, so its Xf
        /// instance is shared too.
        /// </summary>
        internal class ColumnInfo : ICloneable
        {
            public static int DefaultWidth = 2340;
            public int Width = DefaultWidth;
            public Xf Xf;
            public bool Hidden;
            public int OutLevel;
            public bool Collapsed;

            public ColumnInfo(WorksheetData worksheet)
            {
                Xf = worksheet.Workbook.XfTable.CreateCellXf();
            }

            public object Clone()
            {
                return MemberwiseClone();
            }
        }

        /// <summary>
        /// A row and column pair used as the key of MergedAreas. Shift returns a new offset value
        /// and leaves this one unchanged.
        /// </summary>
        internal struct CellAddress
        {
            public int row;
            public int col;

            public CellAddress(int row, int col)
            {
                this.row = row;
                this.col = col;
            }

            public CellAddress Shift(int drow, int dcol)
            {
                return new CellAddress(row + drow, col + dcol);
            }
        }
        /// <summary>
        /// A rectangle given by inclusive-looking first and last row and column fields. Shift moves
        /// all four by the given deltas.
        /// </summary>
        internal struct AreaAddress
        {
            public int FirstRow;
            public int LastRow;
            public int FirstColumn;
            public int LastColumn;

            public AreaAddress(int firstRow, int lastRow, int firstColumn, int lastColumn)
            {
                FirstRow = firstRow;
                LastRow = lastRow;
                FirstColumn = firstColumn;
                LastColumn = lastColumn;
            }

            public AreaAddress Shift(int drow, int dcol)
            {
                return new AreaAddress(FirstRow + drow, LastRow + drow, FirstColumn + dcol, LastColumn + dcol);
            }
        }

        internal class RowInfoCollection : GridInfoCollection<RowInfo>
        {
        }
        internal class ColumnInfoCollection : GridInfoCollection<ColumnInfo>
        {
        }

        /// <summary>
        /// A list indexed directly by row or column number, with null for numbers that have no
        /// info. Gaps are filled with nulls as higher indices are set.
        /// </summary>
        internal class GridInfoCollection<T>
            where T : class, ICloneable
        {
            private readonly List<T> _values = new List<T>();

            /// <summary>
            /// Builds a new list of the indices that hold non-null entries, in ascending order.
            /// </summary>
            public ICollection<int> Keys
            {
                get
                {
                    var list = new List<int>(_values.Count);
                    for (int i = 0; i < _values.Count; i++)
                    {
                        if (_values[i] != null)
                        {
                            list.Add(i);
                        }
                    }
                    return list;
                }
            }

            public T this[int index]
            {
                get
                {
                    // Reading outside the stored range returns null instead of throwing, so
                    // callers treat it as no info.
                    if (index < 0 || index >= _values.Count) return null;

                    T value = _values[index];
                    return value;
                }
                set { Add(index, value); }
            }

            /// <summary>
            /// Pads with nulls up to index. For example, with 2 entries, Add(5, v) appends nulls at
            /// 2 to 5 and then sets 5.
            /// </summary>
            public void Add(int index, T value)
            {
                if (index >= _values.Count)
                {
                    for (int i = _values.Count; i <= index; i++)
                    {
                        _values.Add(null);
                    }
                }
                _values[index] = value;
            }

            /// <summary>
            /// Replaces each non-null entry in the range with its own clone, so slots filled by
            /// copying no longer share instances with the slots they came from.
            /// </summary>
            private void ReCloneRange(int startAt, int count)
            {
                for (int i = 0; i < count; i++)
                {
                    T col1 = _values[startAt + i];
                    if (col1 != null)
                    {
                        _values[startAt + i] = (T)col1.Clone();
                    }
                }
            }

            /// <summary>
            /// Duplicates the block at startAt and pushes the originals forward by count. For
            /// example, [A,B,C] with ShiftForward(1,1) becomes [A,B',B,C], where B' is a clone of
            /// B.
            /// </summary>
            public void ShiftForward(int startAt, int count)
            {
                if (startAt < 0 || count <= 0) return;
                // Pads with nulls so that GetRange has count entries to read from startAt.
                for (int i = _values.Count; i < startAt + count; i++)
                {
                    _values.Add(null);
                }

                _values.InsertRange(startAt, _values.GetRange(startAt, count));

                ReCloneRange(startAt, count);
            }

            public void ShiftBackward(int startAt, int count)
            {
                // Overwrites entries startAt to startAt + count - 1 with the ones after them, then
                // trims count entries from the end. A count reaching past the list end is cut at
                // the end.
                if (startAt < 0 || count < 1) return;
                // Starting past the end changes nothing. For example, [A,B,C,D,E] with
                // ShiftBackward(1,2) becomes [A,D,E,D,E] and then [A,D,E].
                if (startAt >= _values.Count) return;
                if (startAt + count > _values.Count) count = _values.Count - startAt;
                for (int i = startAt + count; i < _values.Count; i++)
                {
                    _values[i - count] = _values[i];
                }
                _values.RemoveRange(_values.Count - count, count);
            }

            /// <summary>
            /// Copies count entries from from to to, with the destination entries cloned
            /// afterwards.
            /// </summary>
            internal void CopyFromTo(int from, int to, int count)
            {
                if (from < 0 || to == from || count < 1) return;
                if (to > from)
                {
                    // Padding is done only when copying forward, so that to + count - 1 exists.
                    for (int i = _values.Count; i < to+count; i++)
                    {
                        _values.Add(null);
                    }
                }

                for (var n = 0; n < count; n++)
                {
                    // When copying forward, the loop goes from the last element back, so
                    // overlapping source entries are read before they are overwritten. For
                    // example, [A,B,C] with from 1, to 2 and count 2 is padded to [A,B,C,null] and
                    // becomes [A,B,B,C].
                    var i = to > from ? count - 1 - n : n;
                    _values[to + i] = _values[from + i];
                }
                ReCloneRange(to, count);
            }
        }
    }
}
