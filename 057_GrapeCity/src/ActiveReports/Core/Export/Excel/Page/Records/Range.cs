/*
 * Represents a block of worksheet cells, possibly made of several rectangular areas, and gives it
 * spreadsheet-style properties and editing operations. Static helpers turn A1 or R1C1 address text
 * into ranges. Comma- or semicolon-separated parts become areas, space-separated tokens are
 * intersected, tokens that fail to parse fall back to defined names, and GetRange picks the
 * concrete subclass from the resulting bounds. Aggregate getters walk the cells a subclass
 * enumerates and return one shared value or a marker meaning mixed, while setters write every
 * cell. Inserting (ShiftCells) and deleting (DeleteCells) work area by area, rewriting formulas,
 * chart links, defined names, merges and conditional formats before moving stored cells and shape
 * anchors.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records {
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal abstract class Range {
        /// <summary>
        /// Created by the Borders getter on first access and reused afterwards, so every read of
        /// Borders on this instance returns the same wrapper object.
        /// </summary>
        private Range.RangeBorders borders;
        /// <summary>
        /// Cached the same way by the Font getter; the wrapper keeps only this range and enumerates
        /// its cells on each property access.
        /// </summary>
        private Range.RangeFont font;
        /// <summary>
        /// Cached the same way by the Interior getter.
        /// </summary>
        private Range.RangeInterior interior;

        /// <summary>
        /// Subclasses render the address text. Name compares the absolute, external A1 form of two
        /// ranges, ShiftCellsDown puts that form in its error message, and Offset asks for a
        /// relative R1C1 form measured from the top-left cell.
        /// </summary>
        public abstract string Address(bool rowAbsolute,
            bool columnAbsolute,
            GrapeCity.SharpCells.ReferenceStyle ReferenceStyle,
            bool External,
            Range RelativeTo);

        /// <summary>
        /// One Range per rectangular block. The shift, delete, clear, style, EntireRow and
        /// EntireColumn code walk this list, so a composite range is processed block by block.
        /// </summary>
        public abstract System.Collections.IList Areas {
            get;
        }

        /// <summary>
        /// Zero-based column index of the top-left cell; CellRangeOfRange uses it directly as a
        /// cell index, and GetRange treats column 0 as the sheet's left edge.
        /// </summary>
        public abstract int Column {
            get;
        }

        public abstract int Count {
            get;
        }

        public abstract FormatConditionCollection FormatConditions {
            get;
        }

        /// <summary>
        /// Row count; the last covered row is Row + Height - 1, the form used by CellRangeOfRange,
        /// Hyperlinks and the shift helpers.
        /// </summary>
        public abstract int Height {
            get;
        }

        public abstract void Merge(bool across);

        public abstract void Unmerge();

        /// <summary>
        /// Zero-based row index of the top-left cell; EntireRow adds 1 to it to produce an A1 row
        /// number, so row 0 is written as 1.
        /// </summary>
        public abstract int Row {
            get;
        }

        /// <summary>
        /// Column count; the last covered column is Column + Width - 1.
        /// </summary>
        public abstract int Width {
            get;
        }

        /// <summary>
        /// Sheet that owns the cells; reference and cell updates in this class are scoped to it or
        /// to its workbook.
        /// </summary>
        public abstract Worksheet4 Worksheet {
            get;
        }

        /// <summary>
        /// Must yield WorksheetCell items. The aggregate getters iterate this range as
        /// WorksheetCell, and the font and interior wrappers cast the result to
        /// IEnumerator&lt;WorksheetCell&gt; before reading Current.Format.
        /// </summary>
        public abstract System.Collections.IEnumerator GetEnumerator();

        /// <summary>
        /// Parses in A1 style against the sheet at index 0; unqualified parts resolve there, while
        /// a part with a sheet prefix is looked up through GetWorksheet.
        /// </summary>
        internal static Range GetRangeFromFirstSheet(Workbook3 workbook, string address, CellRange4.Cell origin) {
            return ParseRangeA1(workbook.Worksheets[0], address, origin);
        }

        /// <summary>
        /// Parses address text into a Range. Parts separated by ',' or ';' become separate areas.
        /// Within a part, space-separated tokens are intersected, and a token that does not parse
        /// as a cell reference is looked up as a defined name. Each area's bounds are offset by
        /// origin before the concrete range is built.
        /// </summary>
        internal static Range ParseRange(Worksheet4 worksheet, string address, CellRange4.Cell origin, GrapeCity.SharpCells.ReferenceStyle style) {
            // An empty string yields null before any sheet or name lookup happens.
            if (address.Length == 0) {
                return null;
            }
            // A leading '=' is stripped, so formula text such as "=A1:B2" is handled exactly like
            // "A1:B2".
            if (address[0] == '=') {
                address = address.Substring(1, (address.Length - 1));
            }
            Workbook3 workbook = worksheet.Workbook;
            // Built once per call and used only for the defined-name fallback.
            WorkbookNames2 names = new WorkbookNames2(workbook);
            // Both characters end an area: "A1:B2,D4;F6" splits into three parts and, if all
            // parse, three areas.
            string[] parts = address.Split(",;".ToCharArray());
            Worksheet4 sheet;
            System.Collections.ArrayList ranges = new System.Collections.ArrayList(parts.Length);
            foreach (string part in parts) {
                string reference = part;
                string sheetName;
                // With a sheet prefix, the text before the first '!' names the sheet and the text
                // after it, up to any second '!', is the reference. For example, "Data!B2:C3"
                // gives sheet "Data" and reference "B2:C3".
                if (reference.IndexOf('!') != -1) {
                    sheetName = reference.Split(new char[] {
                                '!'})[0];
                    reference = reference.Split(new char[] {
                                '!'})[1];
                    sheet = workbook.GetWorksheet(sheetName);
                }
                else {
                    // Unqualified parts belong to the sheet passed in; its name is still needed
                    // for the defined-name fallback.
                    sheet = worksheet;
                    sheetName = sheet.Name;
                }
                // Bounds start at the whole sheet, and each token can only shrink them. For "A1:C3
                // B2:D4" the first token gives rows 0-2 and columns 0-2. The second raises top and
                // left to 1 and keeps bottom and right at 2, so the part becomes rows 1-2, columns
                // 1-2.
                int top = 0;
                int bottom = WorksheetLimits.MaxRowNumber;
                int left = 0;
                int right = WorksheetLimits.MaxColumnNumber;
                foreach (string token in reference.Split(new char[] {
                                ' '
                })) {
                    CellRange4 cellRange;
                    try {
                        cellRange = CellRange4.Parse(token, style, origin);
                        // An empty parse result is treated as a name. The method returns that
                        // name's range at once, so neither later tokens nor areas collected from
                        // earlier parts reach the result.
                        if (cellRange.IsEmpty()) {
                            return FindNamedRange(sheetName, token, names);
                        }
                        // A lone cell reference such as "B3" leaves the second corner invalid;
                        // copying the first corner turns it into B3:B3 so the bound arithmetic
                        // below works.
                        if (!cellRange.Cell2.Col.IsValid && !cellRange.Cell2.Row.IsValid) {
                            cellRange.Cell2 = cellRange.Cell1;
                        }
                    }
                    catch (System.FormatException) {
                        // Text the parser rejects, such as a bare name, goes through the same
                        // named-range lookup, which returns null when no matching name exists.
                        return FindNamedRange(sheetName, token, names);
                    }
                    int tokenTop = cellRange.Cell1.Row.Index;
                    int tokenBottom = cellRange.Cell2.Row.Index;
                    int tokenLeft = cellRange.Cell1.Col.Index;
                    int tokenRight = cellRange.Cell2.Col.Index;
                    // Each token's own bounds are reordered so that bottom >= top and right >=
                    // left before the token narrows the bounds.
                    if (tokenBottom < tokenTop) {
                        Swap(ref tokenBottom, ref tokenTop);
                    }
                    if (tokenRight < tokenLeft) {
                        Swap(ref tokenRight, ref tokenLeft);
                    }
                    if (tokenTop > top) {
                        top = tokenTop;
                    }
                    if (tokenBottom < bottom) {
                        bottom = tokenBottom;
                    }
                    if (tokenLeft > left) {
                        left = tokenLeft;
                    }
                    if (tokenRight < right) {
                        right = tokenRight;
                    }
                }
                // An intersection with nothing in common ends up inverted. "A1 C3" gives top 2 and
                // bottom 0, which is reported as a format error naming the whole address.
                if ((bottom < top) || (right < left)) {
                    throw new System.ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        ResourceStrings.GetString("InvalidFormat"),
                        ("Range. Address: " + address)));
                }
                // The bounds here are relative to origin; CreateOffsetRange adds origin's row and
                // column before the concrete range type is chosen.
                ranges.Add(CreateOffsetRange(sheet, top, left, bottom, right, origin));
            }
            int count = ranges.Count;
            if (count == 0) {
                return null;
            }
            // A single area is returned as it is; only a multi-part address is wrapped in
            // CompositeRange.
            if (count == 1) {
                return ((Range)(ranges[0]));
            }
            return new CompositeRange(ranges);
        }

        /// <summary>
        /// Returns the name's range only when the name is scoped to sheetName or its range lies on
        /// a sheet called sheetName. An unknown name, or one bound to another sheet, gives null. A
        /// match by SheetName alone still returns RefersToRange, which may itself be null.
        /// </summary>
        internal static Range FindNamedRange(string sheetName, string name, WorkbookNames2 names) {
            if (names.Contains(name)) {
                DefinedName2 definedName = names[name];
                if (((definedName.SheetName.Length > 0) && (definedName.SheetName == sheetName)) || ((definedName.RefersToRange != null)
                            && (definedName.RefersToRange.Worksheet.Name == sheetName))) {
                    return definedName.RefersToRange;
                }
            }
            return null;
        }

        /// <summary>
        /// Shorthand for ParseRange in A1 style; the string indexer, EntireRow and EntireColumn use
        /// it.
        /// </summary>
        internal static Range ParseRangeA1(Worksheet4 worksheet, string address, CellRange4.Cell origin) {
            return ParseRange(worksheet, address, origin, GrapeCity.SharpCells.ReferenceStyle.A1);
        }

        private static void Swap(ref int first, ref int second) {
            int temp = first;
            first = second;
            second = temp;
        }

        /// <summary>
        /// Shifts all four bounds by origin. With origin at row 4, column 2, bounds of rows 0-1 and
        /// columns 0-1 become rows 4-5 and columns 2-3.
        /// </summary>
        internal static Range CreateOffsetRange(Worksheet4 worksheet, int top, int left, int bottom, int right, CellRange4.Cell origin) {
            return GetRange(worksheet, (top + origin.Row.Index), (left + origin.Col.Index), (bottom + origin.Row.Index), (right
                            + origin.Col.Index));
        }

        /// <summary>
        /// Picks the concrete type from the bounds in this order: whole sheet, all four bounds -1,
        /// single cell, full-width rows, full-height columns, then a plain block. The -1 test comes
        /// before the single-cell test because all -1 also satisfies l == r and t == b. For
        /// example, (3, 0, 5, MaxColumnNumber) yields a RowSpan over rows 3-5.
        /// </summary>
        public static Range GetRange(Worksheet4 ws, int t, int l, int b, int r) {
            if ((((l == 0) && (r == WorksheetLimits.MaxColumnNumber)) && (t == 0)) && (b == WorksheetLimits.MaxRowNumber)) {
                return new WorksheetRange2(ws);
            }
            if ((l == -1) && (r == -1) && (t == -1) && (b == -1)) {
                return new WorksheetRange2(ws);
            }
            // Tested after the whole-sheet cases, so any 1x1 block becomes a SingleCellRange.
            if (l == r && t == b) {
                return new SingleCellRange(ws, t, l);
            }
            // A left edge of 0 and a right edge at the last column mean whole rows; a -1 on both
            // column bounds is read the same way below.
            if ((l == 0) && (r == WorksheetLimits.MaxColumnNumber)) {
                return new RowSpan(ws, t, b);
            }
            if (l == -1 && r == -1) {
                return new RowSpan(ws, t, b);
            }
            // Likewise, rows 0 through MaxRowNumber, or -1 on both row bounds, mean whole columns.
            if ((t == 0) && (b == WorksheetLimits.MaxRowNumber)) {
                return new ColumnRange(ws, l, r);
            }
            if (t == -1 && b == -1) {
                return new ColumnRange(ws, l, r);
            }
            return new WorksheetRange(ws, t, l, b, r);
        }

        /// <summary>
        /// Editing is allowed exactly when the sheet's ProtectContents flag is off; the cell-level
        /// Locked flag is not consulted here.
        /// </summary>
        public virtual bool AllowEdit {
            get {
                return !Worksheet.ProtectContents;
            }
        }

        public virtual IBorders Borders {
            get {
                if ((borders == null)) {
                    borders = new RangeBorders(this);
                }
                return borders;
            }
        }

        public virtual Range Cells {
            get {
                return this;
            }
        }

        /// <summary>
        /// Both reads and writes go to the columns the range spans, through EntireColumn.
        /// </summary>
        public virtual double ColumnWidth {
            get {
                return EntireColumn.ColumnWidth;
            }
            set {
                EntireColumn.ColumnWidth = value;
            }
        }

        public virtual Range Columns {
            get {
                return new RowRange(this);
            }
        }

        /// <summary>
        /// Starts from the bounding box of all areas. It then grows each edge one row or column at
        /// a time while the next row or column outside holds a non-null value anywhere on the
        /// sheet. Growth stops at the sheet edges because IsRowEmpty and IsColumnEmpty treat
        /// out-of-range indices as empty. For a range at B2 with values in B1 and B3, top moves to
        /// row 0 and bottom to row 2.
        /// </summary>
        public virtual Range CurrentRegion {
            get {
                // The bounds start inverted so that the first area replaces all four of them.
                int top = WorksheetLimits.MaxRowNumber;
                int bottom = 0;
                int left = WorksheetLimits.MaxColumnNumber;
                int right = 0;
                foreach (Range area in Areas) {
                    if (area.Row < top) {
                        top = area.Row;
                    }
                    if (((area.Row + area.Height) - 1) > bottom) {
                        bottom = (area.Row + area.Height) - 1;
                    }
                    if (area.Column < left) {
                        left = area.Column;
                    }
                    if (((area.Column + area.Width) - 1) > right) {
                        right = (area.Column + area.Width) - 1;
                    }
                }
                // Each loop body is empty; the condition does the work, and the counter stops on
                // the last occupied neighbour.
                for (; !IsRowEmpty(top - 1); top--) {
                }
                for (; !IsRowEmpty(bottom + 1); bottom++) {
                }
                for (; !IsColumnEmpty(left - 1); left--) {
                }
                for (; !IsColumnEmpty(right + 1); right++) {
                }
                // The result is built as one block even when the range had several areas.
                return GetRange(Worksheet, top, left, bottom, right);
            }
        }

        /// <summary>
        /// Finds the bounding box of every stored cell. A row counts as soon as GetRow returns a
        /// list for it, whatever the cell values, which differs from IsRowEmpty. Every row index
        /// from 0 to MaxRowsCount - 1 is probed. With no stored rows the bounds keep their starting
        /// values, top MaxRowNumber and bottom 0, and are passed to GetRange as they are.
        /// </summary>
        public static Range UsedRange(Worksheet4 worksheet) {
            int top = WorksheetLimits.MaxRowNumber;
            int bottom = 0;
            int left = WorksheetLimits.MaxColumnNumber;
            int right = 0;
            for (int row = 0; (row < WorksheetLimits.MaxRowsCount); row++) {
                System.Collections.Generic.SortedList<int, WorksheetCell> cells = worksheet.GetRow(row);
                if (cells != null) {
                    if (row < top) {
                        top = row;
                    }
                    if (row > bottom) {
                        bottom = row;
                    }
                    foreach (System.Collections.Generic.KeyValuePair<int, WorksheetCell> entry in cells) {
                        int column = entry.Key;
                        if (column < left) {
                            left = column;
                        }
                        if (column > right) {
                            right = column;
                        }
                    }
                }
            }
            return GetRange(worksheet, top, left, bottom, right);
        }

        /// <summary>
        /// A row is empty when it lies outside 0 to MaxRowNumber - 1, has no stored list, has an
        /// empty list, or holds only cells whose Value is null. Formatted but blank cells therefore
        /// do not extend CurrentRegion.
        /// </summary>
        private bool IsRowEmpty(int row) {
            if (row < 0) {
                return true;
            }
            if (row >= WorksheetLimits.MaxRowNumber) {
                return true;
            }
            System.Collections.Generic.SortedList<int, WorksheetCell> cells = Worksheet.GetRow(row);
            if (cells == null) {
                return true;
            }
            if (cells.Count == 0) {
                return true;
            }
            foreach (WorksheetCell cell in cells.Values) {
                if (cell.Value != null) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A column is empty when it is negative, beyond MaxColumnNumber, or when no stored row has
        /// a cell in that column with a non-null Value. Each call walks every row group on the
        /// sheet.
        /// </summary>
        private bool IsColumnEmpty(int column) {
            if (column < 0) {
                return true;
            }
            if (column > WorksheetLimits.MaxColumnNumber) {
                return true;
            }
            foreach (System.Collections.Generic.SortedList<int, WorksheetCell> cells in Worksheet.RowCellGroups) {
                WorksheetCell cell;
                cells.TryGetValue(column, out cell);
                if (cell != null) {
                    if (cell.Value != null) {
                        return false;
                    }
                }
            }
            return true;
        }

        public virtual IFontFormat Font {
            get {
                if ((font == null)) {
                    font = new RangeFont(this);
                }
                return font;
            }
        }

        /// <summary>
        /// Inserts space for each area. Per area, the order is: 3-D references in every sheet,
        /// chart and name; merged ranges (skipped when localOnly is set); formulas on this sheet;
        /// conditional formats; defined names. Last come the stored cells and shape anchors, unless
        /// referencesOnly is set. keepCells and localOnly are passed on to the cell movers.
        /// </summary>
        internal void ShiftCells(GrapeCity.SharpCells.ShiftDirection direction,
            bool keepCells,
            bool localOnly,
            bool referencesOnly) {
            foreach (Range area in Areas) {
                InsertReferences3d(direction, area);
                if (!localOnly) {
                    ShiftMergedRanges(direction, area);
                }
                ShiftFormulas(direction, area);
                ShiftFormatConditions(direction, area, keepCells);
                ShiftDefinedNames(direction, area);
                if (!referencesOnly) {
                    // Only Down and Right move cells here; any other direction still has its
                    // references rewritten, but the cells stay where they are.
                    switch (direction) {
                        case GrapeCity.SharpCells.ShiftDirection.Down: {
                                ShiftCellsDown(area, keepCells, localOnly);
                                continue;
                            }
                        case GrapeCity.SharpCells.ShiftDirection.Right: {
                                ShiftCellsRight(area, keepCells, localOnly);
                                continue;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Shifts both references and cells; callers that want only references use ShiftCells with
        /// referencesOnly set.
        /// </summary>
        internal void ShiftCellsBasic(GrapeCity.SharpCells.ShiftDirection direction,
            bool keepCells,
            bool localOnly) {
            ShiftCells(direction, keepCells, localOnly, false);
        }

        /// <summary>
        /// Adjusts references that may point into this sheet from anywhere in the workbook. These
        /// are every cell formula on every sheet, the bubble size, values and X values links of
        /// each chart series when present, and every workbook name formula. Each Insert3d call
        /// receives this worksheet as the sheet where the insertion happens.
        /// </summary>
        private void InsertReferences3d(GrapeCity.SharpCells.ShiftDirection direction, Range area) {
            CellRange4 cellRange = area.CellRangeOfRange;
            Workbook3 workbook = Worksheet.Workbook;
            foreach (Worksheet4 sheet in workbook.Worksheets) {
                foreach (WorksheetCell cell in sheet.CellList) {
                    cell.ParsedFormula.Insert3d(cellRange, direction, Worksheet);
                }
            }
            foreach (ChartSheet chart in workbook.Charts) {
                foreach (ChartSeries series in chart.SeriesCollection()) {
                    if ((series.BubbleSizeLink != null)) {
                        series.BubbleSizeLink.Insert3d(cellRange, direction, Worksheet);
                    }
                    if ((series.ValuesLink != null)) {
                        series.ValuesLink.Insert3d(cellRange, direction, Worksheet);
                    }
                    if ((series.XValuesLink != null)) {
                        series.XValuesLink.Insert3d(cellRange, direction, Worksheet);
                    }
                }
            }
            // Entries of workbook.Names are cast to DefinedName3, so the table has to hold only
            // that type.
            foreach (System.Collections.DictionaryEntry entry in workbook.Names) {
                ((DefinedName3)(entry.Value)).Formula.Insert3d(cellRange, direction, Worksheet);
            }
        }

        /// <summary>
        /// Counterpart of InsertReferences3d for deletions, calling Delete3d on the same three
        /// sources; DeleteCells uses it.
        /// </summary>
        private void DeleteReferences3d(GrapeCity.SharpCells.ShiftDirection direction, Range area) {
            CellRange4 cellRange = area.CellRangeOfRange;
            Workbook3 workbook = Worksheet.Workbook;
            foreach (Worksheet4 sheet in workbook.Worksheets) {
                foreach (WorksheetCell cell in sheet.CellList) {
                    cell.ParsedFormula.Delete3d(cellRange, direction, Worksheet);
                }
            }
            foreach (ChartSheet chart in workbook.Charts) {
                foreach (ChartSeries series in chart.SeriesCollection()) {
                    if ((series.BubbleSizeLink != null)) {
                        series.BubbleSizeLink.Delete3d(cellRange, direction, Worksheet);
                    }
                    if ((series.ValuesLink != null)) {
                        series.ValuesLink.Delete3d(cellRange, direction, Worksheet);
                    }
                    if ((series.XValuesLink != null)) {
                        series.XValuesLink.Delete3d(cellRange, direction, Worksheet);
                    }
                }
            }
            foreach (System.Collections.DictionaryEntry entry in workbook.Names) {
                ((DefinedName3)(entry.Value)).Formula.Delete3d(cellRange, direction, Worksheet);
            }
        }

        /// <summary>
        /// Shifts only names whose target range sits on a sheet with this sheet's name; names with
        /// no target range, or on other sheets, are left alone. The comparison is by sheet name,
        /// not by object.
        /// </summary>
        private void ShiftDefinedNames(GrapeCity.SharpCells.ShiftDirection direction, Range area) {
            CellRange4 cellRange = area.CellRangeOfRange;
            foreach (System.Collections.DictionaryEntry entry in new WorkbookNames2(Worksheet.Workbook)) {
                DefinedName2 definedName = ((DefinedName2)(entry.Value));
                if ((definedName.RefersToRange != null) && definedName.RefersToRange.Worksheet.Name == Worksheet.Name) {
                    definedName.Shift(direction, cellRange);
                }
            }
        }

        /// <summary>
        /// Moves or drops merged areas for the given direction. Changes are gathered into two
        /// dictionaries and applied after the scan, so MergedRanges is not modified while it is
        /// enumerated. Removals go first, so a merge can move into a key another merge has just
        /// left. With B5 moving to B7 and B7 moving to B9, B5 and B7 are removed, then B7 and B9
        /// are added.
        /// </summary>
        private void ShiftMergedRanges(GrapeCity.SharpCells.ShiftDirection direction, Range area) {
            System.Collections.Generic.Dictionary<Worksheet4.CellKey, Worksheet4.CellRange> added = new System.Collections.Generic.Dictionary<Worksheet4.CellKey, Worksheet4.CellRange>();
            System.Collections.Generic.Dictionary<Worksheet4.CellKey, Worksheet4.CellRange> removed = new System.Collections.Generic.Dictionary<Worksheet4.CellKey, Worksheet4.CellRange>();
            foreach (System.Collections.Generic.KeyValuePair<Worksheet4.CellKey, Worksheet4.CellRange> entry in Worksheet.MergedRanges) {
                Worksheet4.CellKey key = entry.Key;
                Worksheet4.CellRange merged = entry.Value;
                switch (direction) {
                    case GrapeCity.SharpCells.ShiftDirection.Down: {
                            // Down rule: a merged area starting at or below the block's top row moves
                            // down by the block height when it lies within the block's columns. If
                            // it crosses either column edge, it is dropped. For example, with
                            // block B2:C3 (row 1, column 1, height 2, width 2), a merge at B5:C5
                            // becomes B7:C7, while A5:B5 is removed.
                            if (merged.FirstRow >= area.Row) {
                                if (merged.FirstColumn >= area.Column && merged.LastColumn < area.Column + area.Width) {
                                    removed.Add(key, merged);
                                    added.Add(key.Shift(area.Height, 0), merged.Shift(area.Height, 0));
                                }
                                else if ((merged.FirstColumn < area.Column && merged.LastColumn > area.Column + area.Width - 1)
                                    || (merged.FirstColumn < area.Column && merged.LastColumn <= area.Column + area.Width - 1)
                                    || (merged.FirstColumn >= area.Column && merged.LastColumn > area.Column + area.Width - 1)) {
                                    removed.Add(key, merged);
                                }
                            }
                            break;
                        }
                    // Left rule for deleted columns: a merge starting at or right of the first
                    // column after the block moves left by the width when it lies within the
                    // block's rows. It is dropped when it extends above or below them. With block
                    // B2:C3, D2:E3 becomes B2:C3, while D2:D4 is removed. Merges starting inside
                    // the block are not touched here.
                    case GrapeCity.SharpCells.ShiftDirection.Left: {
                            if (merged.FirstColumn >= area.Column + area.Width) {
                                if (merged.FirstRow >= area.Row && merged.LastRow < area.Row + area.Height) {
                                    removed.Add(key, merged);
                                    added.Add(key.Shift(0, -area.Width), merged.Shift(0, -area.Width));
                                }
                                else if ((merged.FirstRow < area.Row && merged.LastRow > area.Row + area.Height - 1) || (merged.FirstRow < area.Row
                                            && merged.LastRow <= area.Row + area.Height - 1)
                                    || (merged.FirstRow >= area.Row && merged.LastRow > area.Row + area.Height - 1)) {
                                    // Reached for any merge that starts right of the block but
                                    // extends above or below its rows.
                                    removed.Add(key, merged);
                                }
                            }
                            break;
                        }
                    // Right rule for inserted columns: a merge starting at or right of the block's
                    // first column moves right by the width when it lies within the block's rows.
                    // It is dropped when it crosses a row edge. With block B2:C3, the merge B2:B3
                    // becomes D2:D3.
                    case GrapeCity.SharpCells.ShiftDirection.Right: {
                            if (merged.FirstColumn >= area.Column) {
                                if (merged.FirstRow >= area.Row && merged.LastRow < area.Row + area.Height) {
                                    removed.Add(key, merged);
                                    added.Add(key.Shift(0, area.Width), merged.Shift(0, area.Width));
                                }
                                else if ((merged.FirstRow < area.Row && merged.LastRow > area.Row + area.Height - 1) || (merged.FirstRow < area.Row
                                            && merged.LastRow <= area.Row + area.Height - 1)
                                    || (merged.FirstRow >= area.Row && merged.LastRow > area.Row + area.Height - 1)) {
                                    removed.Add(key, merged);
                                }
                            }
                            break;
                        }
                    case GrapeCity.SharpCells.ShiftDirection.Up: {
                            // Up rule: a merged area starting below the deleted block moves up by
                            // its height; one starting inside the block is removed.
                            if (merged.FirstRow >= area.Row) {
                                if (merged.FirstColumn >= area.Column && merged.LastColumn < area.Column + area.Width) {
                                    removed.Add(key, merged);
                                    // Merges that start inside the deleted rows are already in
                                    // removed and are not added back.
                                    if (merged.FirstRow >= area.Row + area.Height)
                                        added.Add(key.Shift(-area.Height, 0), merged.Shift(-area.Height, 0));
                                }
                                else if ((merged.FirstColumn < area.Column && merged.LastColumn > area.Column + area.Width - 1)
                                    || (merged.FirstColumn < area.Column && merged.LastColumn <= area.Column + area.Width - 1)
                                    || (merged.FirstColumn >= area.Column && merged.LastColumn > area.Column + area.Width - 1)) {
                                    removed.Add(key, merged);
                                }
                            }
                            break;
                        }
                }
            }
            foreach (System.Collections.Generic.KeyValuePair<Worksheet4.CellKey, Worksheet4.CellRange> entry in removed) {
                Worksheet.MergedRanges.Remove(entry.Key);
            }
            foreach (System.Collections.Generic.KeyValuePair<Worksheet4.CellKey, Worksheet4.CellRange> entry in added) {
                Worksheet.MergedRanges.Add(entry.Key, entry.Value);
            }
        }

        /// <summary>
        /// Rewrites both formulas of every condition, then recomputes the locations of each
        /// conditional format. A format whose locations all vanish is collected and removed only
        /// after the loop, because Worksheet.FormatConditions is still being enumerated.
        /// </summary>
        private void ShiftFormatConditions(GrapeCity.SharpCells.ShiftDirection direction,
            Range area,
            bool keepCells) {
            System.Collections.ArrayList emptyConditions = new System.Collections.ArrayList();
            foreach (ConditionalFormatData data in Worksheet.FormatConditions) {
                foreach (FormatCondition2 condition in data.Conditions) {
                    // Deleting or inserting rewrites both Formula1 and Formula2 of each
                    // condition.
                    switch (direction) {
                        case GrapeCity.SharpCells.ShiftDirection.Up:
                        case GrapeCity.SharpCells.ShiftDirection.Left: {
                                condition.Formula1.Delete(area.CellRangeOfRange, direction);
                                condition.Formula2.Delete(area.CellRangeOfRange, direction);
                                continue;
                            }
                        case GrapeCity.SharpCells.ShiftDirection.Down:
                        case GrapeCity.SharpCells.ShiftDirection.Right: {
                                condition.Formula1.Insert(area.CellRangeOfRange, direction);
                                condition.Formula2.Insert(area.CellRangeOfRange, direction);
                                continue;
                            }
                    }
                }
                // Each old location may map to zero, one or several new locations, so the results
                // are concatenated.
                System.Collections.ArrayList locations = new System.Collections.ArrayList();
                foreach (CellRange4 location in data.Locations) {
                    locations.AddRange(UpdateLocation(location, direction, area.CellRangeOfRange, keepCells));
                }
                if ((locations.Count == 0)) {
                    emptyConditions.Add(data);
                }
                else {
                    // The location list is replaced as a whole rather than edited in place.
                    data.Locations.Clear();
                    data.Locations.AddRange(locations);
                }
            }
            foreach (ConditionalFormatData data in emptyConditions) {
                Worksheet.FormatConditions.Remove(data);
            }
        }

        /// <summary>
        /// Dispatches to RangeShifter by direction. Any other direction returns an empty list, so
        /// the location disappears. If that happens to every location, the caller removes the whole
        /// conditional format.
        /// </summary>
        private System.Collections.ArrayList UpdateLocation(CellRange4 location,
            GrapeCity.SharpCells.ShiftDirection direction,
            CellRange4 cellRange,
            bool keepCells) {
            System.Collections.ArrayList empty = new System.Collections.ArrayList();
            switch (direction) {
                case GrapeCity.SharpCells.ShiftDirection.Down: {
                        return RangeShifter.UpdateLocationDown(cellRange, location);
                    }
                case GrapeCity.SharpCells.ShiftDirection.Up: {
                        return RangeShifter.UpdateLocationUp(cellRange, location);
                    }
                case GrapeCity.SharpCells.ShiftDirection.Right: {
                        return RangeShifter.UpdateLocationRight(cellRange, location);
                    }
                case GrapeCity.SharpCells.ShiftDirection.Left: {
                        return RangeShifter.UpdateLocationLeft(cellRange, location);
                    }
                default: {
                        return empty;
                    }
            }
        }

        /// <summary>
        /// Adjusts only formulas on this sheet: Insert for Down and Right, Delete for Up and Left.
        /// Other directions leave formulas unchanged.
        /// </summary>
        private void ShiftFormulas(GrapeCity.SharpCells.ShiftDirection direction, Range area) {
            CellRange4 cellRange = area.CellRangeOfRange;
            foreach (WorksheetCell cell in Worksheet.CellList) {
                switch (direction) {
                    case GrapeCity.SharpCells.ShiftDirection.Down:
                    case GrapeCity.SharpCells.ShiftDirection.Right: {
                            cell.ParsedFormula.Insert(cellRange, direction);
                            continue;
                        }
                    case GrapeCity.SharpCells.ShiftDirection.Up:
                    case GrapeCity.SharpCells.ShiftDirection.Left: {
                            cell.ParsedFormula.Delete(cellRange, direction);
                            continue;
                        }
                }
            }
        }

        /// <summary>
        /// For one column, deletes the cells in the block's rows and moves cells below the block up
        /// by its height. With top 2 and height 2, row indices 2 and 3 are cleared, and a cell at
        /// row 6 moves to row 4. Moved cells are added back only after the scan, so the row table
        /// is not changed while it is enumerated.
        /// </summary>
        private static void DeleteColumnCellsUp(Range area, int column) {
            Worksheet4 sheet = area.Worksheet;
            int top = area.Row;
            int height = area.Height;
            System.Collections.ArrayList moved = new System.Collections.ArrayList();
            System.Collections.Generic.List<int> emptyRows = new System.Collections.Generic.List<int>();
            foreach (System.Collections.Generic.KeyValuePair<int, System.Collections.Generic.SortedList<int, WorksheetCell>> row in sheet.cellRows) {
                int rowIndex = row.Key;
                int newRow = rowIndex - height;
                WorksheetCell cell = sheet.GetCell(rowIndex, column, false);
                // Below the block, the cell is detached from its old row now and reinserted at its
                // new row later.
                if ((cell != null) && rowIndex >= top + height) {
                    row.Value.Remove(column);
                    moved.Add(cell.MoveTo(newRow, column));
                }
                else if (cell != null && rowIndex >= top) {
                    // Inside the block, the cell is dropped; a row left with no cells is
                    // remembered so its entry can be removed after the loop.
                    row.Value.Remove(column);
                    if (row.Value.Count == 0) {
                        emptyRows.Add(row.Key);
                    }
                }
            }
            for (int index = 0; index < moved.Count; index++) {
                sheet.AddCell(((WorksheetCell)(moved[index])));
            }
            for (int index = 0; (index < emptyRows.Count); index++) {
                sheet.cellRows.Remove(emptyRows[index]);
            }
        }

        /// <summary>
        /// For one column, moves every cell at or below the block's top down by its height, adding
        /// them back after the scan. With keepCells, a cell inside the block stays where it is and
        /// a clone moves down instead. With top 2 and height 2, a cell at row 3 is kept at row 3
        /// and its copy lands at row 5.
        /// </summary>
        private static void ShiftColumnCellsDown(Range area, int column, bool keepCells, bool localOnly) {
            Worksheet4 sheet = area.Worksheet;
            int top = area.Row;
            int height = area.Height;
            System.Collections.ArrayList moved = new System.Collections.ArrayList();
            foreach (System.Collections.Generic.KeyValuePair<int, System.Collections.Generic.SortedList<int, WorksheetCell>> row in sheet.cellRows) {
                int rowIndex = row.Key;
                // break ends the scan at the first row key at or past the block's bottom, so with
                // localOnly only the rows met before that point are moved.
                if (localOnly && rowIndex >= top + height) {
                    break;
                }
                int newRow = rowIndex + height;
                WorksheetCell cell = sheet.GetCell(rowIndex, column, false);
                if ((cell != null) && rowIndex >= top) {
                    row.Value.Remove(column);
                    if (keepCells && rowIndex >= top && rowIndex < top + height) {
                        WorksheetCell copy = cell.Clone();
                        // The original goes back to its own position when the list is replayed
                        // below.
                        moved.Add(cell);
                        moved.Add(copy.MoveTo(newRow, column));
                    }
                    else {
                        moved.Add(cell.MoveTo(newRow, column));
                    }
                }
            }
            for (int index = 0; (index < moved.Count); index++) {
                sheet.AddCell(((WorksheetCell)(moved[index])));
            }
        }

        /// <summary>
        /// Rebuilds one row. Cells left of the block keep their columns, cells inside it are
        /// dropped, and cells right of it move left by the width. With a block over columns 2-3, a
        /// cell at column 5 moves to column 3. A row with no stored cells is left untouched.
        /// </summary>
        private static void DeleteRowCellsLeft(Range area, int row) {
            Worksheet4 sheet = area.Worksheet;
            System.Collections.Generic.SortedList<int, WorksheetCell> cells = new System.Collections.Generic.SortedList<int, WorksheetCell>();
            if (sheet.cellRows.ContainsKey(row)) {
                foreach (System.Collections.Generic.KeyValuePair<int, WorksheetCell> entry in sheet.cellRows[row]) {
                    int column = entry.Key;
                    if (column < area.Column) {
                        cells.Add(entry.Key, entry.Value);
                    }
                    else if (column >= (area.Column + area.Width)) {
                        WorksheetCell cell = entry.Value;
                        cells.Add((column - area.Width), cell.MoveTo(cell.Row, (cell.Column - area.Width)));
                    }
                }
                // The stored list is swapped for the rebuilt one instead of being edited while it
                // was read.
                sheet.cellRows.Remove(row);
                sheet.cellRows.Add(row, cells);
            }
        }

        /// <summary>
        /// Rebuilds one row with the cells from the block's left column onward moved right by the
        /// width. The row must already exist in cellRows, which ShiftCellsRight checks. With
        /// keepCells, a clone stays in each block column while the original moves: with left 2 and
        /// width 2, a cell at column 3 leaves a copy at 3 and moves to 5.
        /// </summary>
        private static void ShiftRowCellsRight(Range area, int row, bool keepCells, bool localOnly) {
            Worksheet4 sheet = area.Worksheet;
            int left = area.Column;
            int width = area.Width;
            System.Collections.Generic.SortedList<int, WorksheetCell> cells = sheet.cellRows[row];
            System.Collections.Generic.SortedList<int, WorksheetCell> shifted = new System.Collections.Generic.SortedList<int, WorksheetCell>();
            foreach (System.Collections.Generic.KeyValuePair<int, WorksheetCell> entry in cells) {
                int column = entry.Key;
                // With localOnly, cells past left + width keep their column. If a moved cell
                // already took that key, the moved cell is overwritten by this one.
                if (localOnly && column > left + width) {
                    if (!shifted.ContainsKey(entry.Key)) {
                        shifted.Add(entry.Key, entry.Value);
                    }
                    else {
                        shifted[entry.Key] = entry.Value;
                    }
                }
                else {
                    int newColumn = column + width;
                    if (left <= column) {
                        WorksheetCell cell = entry.Value;
                        if (keepCells && column >= left && column < left + width) {
                            WorksheetCell copy = cell.Clone();
                            shifted.Add(entry.Key, copy);
                        }
                        shifted.Add(newColumn, cell.MoveTo(row, newColumn));
                    }
                    else {
                        // Cells left of the block are copied across unchanged.
                        shifted.Add(entry.Key, entry.Value);
                    }
                }
            }
            sheet.cellRows.Remove(row);
            sheet.cellRows.Add(row, shifted);
        }

        /// <summary>
        /// Applies the format of origin's top-left cell, which is created if needed, to every cell
        /// of every area. Each target gets a new CellFormat built from the source format, and
        /// missing target cells are created.
        /// </summary>
        public void CopyStyle(Range origin) {
            WorksheetCell source = origin.Worksheet.GetOrCreateCell(origin.Row, origin.Column);
            if (source == null) {
                return;
            }
            foreach (Range area in Areas) {
                Worksheet4 sheet = area.Worksheet;
                for (int row = area.Row; (row < (area.Row + area.Height)); row++) {
                    for (int column = area.Column; (column < (area.Column + area.Width)); column++) {
                        WorksheetCell cell = sheet.GetOrCreateCell(row, column);
                        if (cell != null) {
                            cell.Format = new CellFormat(source.Format);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unmerges first, then resets every cell of every area to the workbook's default format
        /// and a null value; cells that did not exist are created in the process.
        /// </summary>
        public void Clear() {
            Unmerge();
            foreach (Range area in Areas) {
                Worksheet4 sheet = area.Worksheet;
                for (int row = area.Row; (row < (area.Row + area.Height)); row++) {
                    for (int column = area.Column; (column < (area.Column + area.Width)); column++) {
                        WorksheetCell cell = sheet.GetOrCreateCell(row, column);
                        if (cell != null) {
                            cell.Format = area.Worksheet.Workbook.XfTable.GetDefaultCellFormat();
                            cell.Value = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets formats to the workbook default for every cell except the top-left cell of each
        /// area, whose format is kept. Values are not touched.
        /// </summary>
        public void RemoveStyle() {
            foreach (Range area in Areas) {
                Worksheet4 sheet = area.Worksheet;
                for (int row = area.Row; (row < (area.Row + area.Height)); row++) {
                    for (int column = area.Column; (column < (area.Column + area.Width)); column++) {
                        if ((row != area.Row) || (column != area.Column)) {
                            WorksheetCell cell = sheet.GetOrCreateCell(row, column);
                            if (cell != null) {
                                cell.Format = area.Worksheet.Workbook.XfTable.GetDefaultCellFormat();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the block from each of its rows, then adjusts shape anchors lying wholly within
        /// the block's rows. An anchor starting right of the block moves left by the width. One
        /// starting inside the block and reaching at least its last column slides left to start at
        /// the block's first column. With a block over columns 2-3, an anchor over columns 3-6
        /// moves by 1 to columns 2-5.
        /// </summary>
        private static void DeleteCellsLeft(Range area) {
            Worksheet4 sheet = area.Worksheet;
            for (int row = area.Row; (row < (area.Row + area.Height)); row++) {
                DeleteRowCellsLeft(area, row);
            }
            foreach (ClientAnchorReader anchor in sheet.ShapeHelpers) {
                if (anchor.FirstRow >= area.Row && anchor.LastRow < (area.Row + area.Height)) {
                    if (anchor.FirstColumn >= (area.Column + area.Width)) {
                        anchor.FirstColumn -= ((ushort)(area.Width));
                        anchor.LastColumn -= ((ushort)(area.Width));
                    }
                    else if (anchor.FirstColumn >= area.Column && anchor.FirstColumn <= ((area.Column + area.Width) - 1) && anchor.LastColumn >= ((area.Column + area.Width) - 1)) {
                        int offset = (anchor.FirstColumn - area.Column);
                        anchor.FirstColumn -= ((ushort)(offset));
                        anchor.LastColumn -= ((ushort)(offset));
                    }
                }
            }
        }

        /// <summary>
        /// Shifts each row of the block that has stored cells. It then moves right by the width
        /// every anchor that starts at or right of the block's first column and lies within its
        /// rows.
        /// </summary>
        private static void ShiftCellsRight(Range area, bool keepCells, bool localOnly) {
            Worksheet4 sheet = area.Worksheet;
            for (int row = area.Row; (row < (area.Row + area.Height)); row++) {
                if (sheet.cellRows.ContainsKey(row)) {
                    ShiftRowCellsRight(area, row, keepCells, localOnly);
                }
            }
            foreach (ClientAnchorReader anchor in sheet.ShapeHelpers) {
                if (((anchor.FirstColumn >= area.Column) && (anchor.FirstRow >= area.Row)) && (anchor.LastRow <= (area.Row + area.Height - 1))) {
                    anchor.FirstColumn += ((ushort)(area.Width));
                    anchor.LastColumn += ((ushort)(area.Width));
                }
            }
        }

        /// <summary>
        /// Column-wise counterpart of DeleteCellsLeft. Cells are deleted per column, and anchors
        /// within the block's columns either move up by the height or slide up to start at the
        /// block's top row.
        /// </summary>
        private static void DeleteCellsUp(Range area) {
            Worksheet4 sheet = area.Worksheet;
            for (int column = area.Column; (column < (area.Column + area.Width)); column++) {
                DeleteColumnCellsUp(area, column);
            }
            foreach (ClientAnchorReader anchor in sheet.ShapeHelpers) {
                if (anchor.FirstColumn >= area.Column && anchor.LastColumn < (area.Column + area.Width)) {
                    if (anchor.FirstRow >= (area.Row + area.Height)) {
                        anchor.FirstRow -= ((ushort)(area.Height));
                        anchor.LastRow -= ((ushort)(area.Height));
                    }
                    else if (anchor.FirstRow >= area.Row && anchor.FirstRow <= ((area.Row + area.Height) - 1) && anchor.LastRow >= ((area.Row + area.Height) - 1)) {
                        int offset = (anchor.FirstRow - area.Row);
                        anchor.FirstRow -= ((ushort)(offset));
                        anchor.LastRow -= ((ushort)(offset));
                    }
                }
            }
        }

        /// <summary>
        /// Before anything moves, the last Height rows of the sheet are checked for cells in the
        /// block's columns, which would be pushed past the sheet end. Any such cell raises
        /// ArgumentOutOfRangeException with the block's absolute A1 address. With Height 3, rows
        /// MaxRowNumber - 2 through MaxRowNumber are checked. Anchors starting at or below the top
        /// and lying within the columns then move down, followed by the cells, column by column.
        /// </summary>
        private static void ShiftCellsDown(Range area, bool keepCells, bool localOnly) {
            Worksheet4 sheet = area.Worksheet;
            for (int row = WorksheetLimits.MaxRowNumber; (row > (WorksheetLimits.MaxRowNumber - area.Height)); row--) {
                if (sheet.cellRows.ContainsKey(row)) {
                    System.Collections.Generic.SortedList<int, WorksheetCell> cells = sheet.cellRows[row];
                    for (int column = area.Column; (column < (area.Column + area.Width)); column++) {
                        if (cells.ContainsKey(column)) {
                            throw new System.ArgumentOutOfRangeException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    ResourceStrings.GetString("ShiftRange"),
                                    area.Address(true,
                                        true,
                                        GrapeCity.SharpCells.ReferenceStyle.A1,
                                        true,
                                        null)));
                        }
                    }
                }
            }
            foreach (ClientAnchorReader anchor in sheet.ShapeHelpers) {
                if (anchor.FirstRow >= area.Row && anchor.FirstColumn >= area.Column && anchor.LastColumn <= ((area.Column + area.Width) - 1)) {
                    anchor.FirstRow += ((ushort)(area.Height));
                    anchor.LastRow += ((ushort)(area.Height));
                }
            }
            for (int column = area.Column; (column < (area.Column + area.Width)); column++) {
                ShiftColumnCellsDown(area, column, keepCells, localOnly);
            }
        }

        /// <summary>
        /// Deletes each area and closes the gap. Per area, 3-D references, merged ranges, formulas,
        /// conditional formats (with keepCells false) and defined names are rewritten first. Then
        /// Up and Left move cells and anchors, while Down and Right rewrite only references.
        /// </summary>
        internal void DeleteCells(GrapeCity.SharpCells.ShiftDirection direction) {
            foreach (Range area in Areas) {
                DeleteReferences3d(direction, area);
                ShiftMergedRanges(direction, area);
                ShiftFormulas(direction, area);
                ShiftFormatConditions(direction, area, false);
                ShiftDefinedNames(direction, area);
                switch (direction) {
                    case GrapeCity.SharpCells.ShiftDirection.Up: {
                            DeleteCellsUp(area);
                            continue;
                        }
                    case GrapeCity.SharpCells.ShiftDirection.Left: {
                            DeleteCellsLeft(area);
                            continue;
                        }
                }
            }
        }

        /// <summary>
        /// The candidate is the first non-null formula. Any later cell whose formula differs, null
        /// included, makes the result an empty string. An empty range, or one with only null
        /// formulas, returns null.
        /// </summary>
        public virtual string Formula {
            get {
                string formula = null;
                bool same = true;
                foreach (WorksheetCell cell in this) {
                    if (formula == null) {
                        formula = cell.Formula;
                    }
                    else if (cell.Formula != formula) {
                        same = false;
                    }
                }
                if (same) {
                    return formula;
                }
                return string.Empty;
            }
            // Writes the same text to every enumerated cell.
            set {
                foreach (WorksheetCell cell in this) {
                    cell.Formula = value;
                }
            }
        }

        /// <summary>
        /// Returns true when every cell is hidden, false when none is, and Undefined when they are
        /// mixed. An empty range leaves both flags set and returns true.
        /// </summary>
        public virtual NullableBool FormulaHidden {
            get {
                bool allHidden = true;
                bool noneHidden = true;
                foreach (WorksheetCell cell in this) {
                    if (cell.Format.Hidden) {
                        noneHidden = false;
                    }
                    else {
                        allHidden = false;
                    }
                }
                if (!allHidden && !noneHidden) {
                    return NullableBool.Undefined;
                }
                return (NullableBool)allHidden;
            }
            set {
                foreach (WorksheetCell cell in this) {
                    cell.Format.Hidden = (bool)value;
                }
            }
        }

        /// <summary>
        /// Same agreement rule as Formula, using each cell's R1C1 text.
        /// </summary>
        public virtual string FormulaR1C1 {
            get {
                string formula = null;
                bool same = true;
                foreach (WorksheetCell cell in this) {
                    if (formula == null) {
                        formula = cell.FormulaR1C1;
                    }
                    else if (cell.FormulaR1C1 != formula) {
                        same = false;
                    }
                }
                if (same) {
                    return formula;
                }
                return string.Empty;
            }
            set {
                foreach (WorksheetCell cell in this) {
                    cell.FormulaR1C1 = value;
                }
            }
        }
        /// <summary>
        /// Same three-way rule as FormulaHidden: true when every cell has a formula, false when
        /// none does, Undefined when mixed.
        /// </summary>
        public virtual NullableBool HasFormula {
            get {
                bool allFormulas = true;
                bool noFormulas = true;
                foreach (WorksheetCell cell in this) {
                    if (cell.HasFormula) {
                        noFormulas = false;
                    }
                    else {
                        allFormulas = false;
                    }
                }
                if (!allFormulas && !noFormulas) {
                    return NullableBool.Undefined;
                }
                return (NullableBool)allFormulas;
            }
        }

        /// <summary>
        /// Both accessors throw NotSupportedException at this level; a subclass has to override
        /// them for the property to work.
        /// </summary>
        public virtual NullableBool Hidden {
            get {
                throw new System.NotSupportedException(ResourceStrings.GetString("EntireOnly"));
            }
            set {
                throw new System.NotSupportedException(ResourceStrings.GetString("EntireOnly"));
            }
        }

        /// <summary>
        /// Undefined doubles as the "no candidate yet" marker, so cells whose alignment is
        /// Undefined are skipped until one has a value. Any later cell that differs makes the
        /// result Undefined.
        /// </summary>
        internal virtual GrapeCity.SharpCells.HAlign HorizontalAlignment {
            get {
                GrapeCity.SharpCells.HAlign alignment =
                    GrapeCity.SharpCells.HAlign.Undefined;
                bool same = true;
                foreach (WorksheetCell cell in this) {
                    if (alignment == GrapeCity.SharpCells.HAlign.Undefined) {
                        alignment = cell.Format.HAlign;
                    }
                    else if (!cell.Format.HAlign.Equals(alignment)) {
                        same = false;
                    }
                }
                if (same) {
                    return alignment;
                }
                return GrapeCity.SharpCells.HAlign.Undefined;
            }
            set {
                foreach (WorksheetCell cell in this) {
                    cell.Format.HAlign = value;
                }
            }
        }

        /// <summary>
        /// Same agreement rule as HorizontalAlignment, for reading order. ReadingOrderUniform below
        /// differs in that it takes the first cell's value even when that value is Undefined.
        /// </summary>
        internal virtual GrapeCity.SharpCells.ReadingOrder ReadingOrderShared {
            get {
                GrapeCity.SharpCells.ReadingOrder order =
                    GrapeCity.SharpCells.ReadingOrder.Undefined;
                bool same = true;
                foreach (WorksheetCell cell in this) {
                    if (order == GrapeCity.SharpCells.ReadingOrder.Undefined) {
                        order = cell.Format.ReadingOrder;
                    }
                    else if (!cell.Format.ReadingOrder.Equals(order)) {
                        same = false;
                    }
                }
                if (same) {
                    return order;
                }
                return GrapeCity.SharpCells.ReadingOrder.Undefined;
            }
            set {
                foreach (WorksheetCell cell in this) {
                    cell.Format.ReadingOrder = value;
                }
            }
        }

        /// <summary>
        /// Builds a new list on each call by testing every hyperlink on the sheet against this
        /// range's Row, Column, Height and Width.
        /// </summary>
        public virtual System.Collections.IList Hyperlinks {
            get {
                System.Collections.ArrayList hyperlinks = new System.Collections.ArrayList();
                foreach (HyperlinkInfo hyperlink in Worksheet.Hyperlinks) {
                    CellRange4 location = hyperlink.Location;
                    // The far edges are compared with the last column and row index, so a link
                    // must lie wholly inside the range.
                    if (location.Cell1.Col.Index >= Column && location.Cell2.Col.Index < Column + Width && location.Cell1.Row.Index >= Row && location.Cell2.Row.Index < (Row + Height)) {
                        hyperlinks.Add(hyperlink);
                    }
                }
                return hyperlinks;
            }
        }

        /// <summary>
        /// -1 marks both "no candidate yet" and a mixed result, so an empty range also returns -1.
        /// </summary>
        public virtual int IndentLevel {
            get {
                bool same = true;
                int indent = -1;
                foreach (WorksheetCell cell in this) {
                    if (indent == -1) {
                        indent = cell.Format.Indent;
                    }
                    else if (cell.Format.Indent != indent) {
                        same = false;
                    }
                }
                if (same) {
                    return indent;
                }
                return -1;
            }
            set {
                foreach (WorksheetCell cell in this) {
                    cell.Format.Indent = value;
                }
            }
        }

        public virtual IInteriorFormat Interior {
            get {
                if ((interior == null)) {
                    interior = new RangeInterior(this);
                }
                return interior;
            }
        }

        /// <summary>
        /// Indices are offsets from the top-left cell and are not checked against the range size.
        /// On a range starting at B2, [2, 0] gives B4.
        /// </summary>
        public virtual Range this[int rowIndex, int columnIndex] {
            get {
                return new SingleCellRange(Worksheet, (Row + rowIndex), (Column + columnIndex));
            }
        }

        /// <summary>
        /// Parses relative to this range: origin is the range's top-left cell, and
        /// CreateOffsetRange adds its row and column to the parsed bounds.
        /// </summary>
        public Range this[string address] {
            get {
                return ParseRangeA1(Worksheet, address, new CellRange4.Cell(Column, Row));
            }
        }

        /// <summary>
        /// Counts leading header rows from the outline levels of the rows this range spans. With
        /// summaries below, the answer is 0. Otherwise, each row whose level is higher than the
        /// previous row's adds one while the leading run lasts. The first row that does not rise
        /// ends the run, and any later rise returns 0. Levels 0,1,2,2 give 2; levels 0,1,1,2 give
        /// 0.
        /// </summary>
        public virtual int ListHeaderRows {
            get {
                if (Worksheet.OutlineSettings.RowSummaryBelow) {
                    return 0;
                }
                int headerRows = 0;
                Range rows = EntireRow.Rows;
                bool leading = true;
                bool first = true;
                int level = 0;
                foreach (Range row in rows) {
                    if (first) {
                        first = false;
                        level = row.OutlineLevel;
                    }
                    else {
                        if (row.OutlineLevel > level) {
                            if (leading) {
                                headerRows++;
                            }
                            else {
                                return 0;
                            }
                        }
                        else {
                            leading = false;
                        }
                        level = row.OutlineLevel;
                    }
                }
                return headerRows;
            }
        }

        /// <summary>
        /// Same agreement rule, with null as the "no candidate yet" marker; a difference gives
        /// null.
        /// </summary>
        public virtual NullableBool Locked {
            get {
                bool same = true;
                NullableBool locked = null;
                foreach (WorksheetCell cell in this) {
                    if (locked == null) {
                        locked = (NullableBool)cell.Format.Locked;
                    }
                    else if (cell.Format.Locked != (bool)locked) {
                        same = false;
                    }
                }
                if (same) {
                    return locked;
                }
                return null;
            }
            set {
                foreach (WorksheetCell cell in this) {
                    cell.Format.Locked = (bool)value;
                }
            }
        }

        /// <summary>
        /// Inclusive zero-based corners: Column 1, Row 1, Width 2 and Height 2 give (1,1) to (2,2).
        /// The shift and reference updates use this form.
        /// </summary>
        internal virtual CellRange4 CellRangeOfRange {
            get {
                return new CellRange4(new CellRange4.Cell(Column, Row),
                    new CellRange4.Cell((Column + Width - 1), (Row + Height - 1)));
            }
        }

        /// <summary>
        /// Groups column by column. Each column becomes a full-height range, which GetRange turns
        /// into a ColumnRange, and Group is called on that object.
        /// </summary>
        public virtual void Group() {
            for (int column = Column; (column < (Column + Width)); column++) {
                GetRange(Worksheet, 0, column, WorksheetLimits.MaxRowNumber, column).Group();
            }
        }

        /// <summary>
        /// Same per-column pattern, for ungrouping.
        /// </summary>
        public virtual void Ungroup() {
            for (int column = Column; (column < (Column + Width)); column++) {
                GetRange(Worksheet, 0, column, WorksheetLimits.MaxRowNumber, column).Ungroup();
            }
        }

        public void Merge() {
            Merge(false);
        }

        /// <summary>
        /// At this level it always throws; the message says only single-cell ranges support the
        /// property.
        /// </summary>
        public virtual Range MergeArea {
            get {
                throw new System.NotSupportedException("The MergeArea property " +
                    "only works on a single-cell range.");
            }
        }

        /// <summary>
        /// True unless some cell other than an area's top-left cell has a CellType other than
        /// Merged; the top-left cell is exempt. An empty range returns true. Setting true merges
        /// without across, and setting false unmerges.
        /// </summary>
        public virtual NullableBool MergeCells {
            get {
                bool merged = true;
                foreach (Range area in Areas) {
                    foreach (WorksheetCell cell in area) {
                        if (cell.CellType != GrapeCity.SharpCells.Implementation.CellType.Merged && (cell.Column != area.Column || cell.Row != area.Row)) {
                            merged = false;
                        }
                    }
                }
                return (NullableBool)merged;
            }
            set {
                if ((bool)value) {
                    Merge();
                    return;
                }
                Unmerge();
            }
        }

        /// <summary>
        /// Returns the first workbook name whose target range produces the same absolute, external
        /// A1 address text as this range, or null. The match is made on text.
        /// </summary>
        public virtual DefinedName2 Name {
            get {
                DefinedName2 definedName = default;
                foreach (System.Collections.DictionaryEntry entry in new WorkbookNames2(
                    Worksheet.Workbook)) {
                    definedName = entry.Value as DefinedName2;
                    if ((definedName.RefersToRange != null) && (definedName.RefersToRange.Address(true,
                                true,
                                GrapeCity.SharpCells.ReferenceStyle.A1,
                                true,
                                null) == Address(true,
                            true,
                            GrapeCity.SharpCells.ReferenceStyle.A1,
                            true,
                            null))) {
                        return definedName;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns null when any two cells differ, and also for an empty range; otherwise returns
        /// the shared format code.
        /// </summary>
        public virtual string NumberFormat {
            get {
                bool first = true;
                string format = null;
                foreach (WorksheetCell cell in this) {
                    if (first) {
                        format = cell.Format.NumberFormat.Format;
                        first = false;
                    }
                    if ((cell.Format.NumberFormat.Format != format)) {
                        return null;
                    }
                }
                return format;
            }
            // Each cell's format is replaced with the XfTable entry that carries the new format
            // code, derived from the cell's current entry.
            set {
                foreach (WorksheetCell cell in this) {
                    cell.Format.impl = Worksheet.Workbook.XfTable.WithFormatCode(cell.Format.impl,
                        value);
                }
            }
        }

        /// <summary>
        /// Returns null when the range is empty or when any cell's orientation differs from the
        /// first cell's.
        /// </summary>
        internal virtual IntegerWrapper TextOrientationValue {
            get {
                IntegerWrapper orientation = null;
                foreach (WorksheetCell cell in this) {
                    if ((orientation == null)) {
                        orientation = ((IntegerWrapper)(cell.Format.Orientation));
                    }
                    if (((int)(orientation)) != cell.Format.Orientation) {
                        return null;
                    }
                }
                return orientation;
            }
            set {
                foreach (WorksheetCell cell in this) {
                    cell.Format.Orientation = ((int)(value));
                }
            }
        }

        /// <summary>
        /// Builds this range's address as relative R1C1 text measured from its own top-left cell.
        /// It then parses that text back with the cell rowOffset rows and columnOffset columns away
        /// as origin, so the relative parts resolve from that cell instead.
        /// </summary>
        public virtual Range Offset(int rowOffset,
            int columnOffset) {
            string address = Address(false,
                false,
                GrapeCity.SharpCells.ReferenceStyle.R1C1,
                false,
                new SingleCellRange(Worksheet, Row, Column));
            return ParseRange(Worksheet,
                address,
                this[rowOffset, columnOffset].CellRangeOfRange.Cell1,
                GrapeCity.SharpCells.ReferenceStyle.R1C1);
        }

        /// <summary>
        /// Sets the same parent style on every enumerated cell.
        /// </summary>
        internal void SetStyleParent(CellFormat2 parent) {
            foreach (WorksheetCell cell in this) {
                cell.Format.Parent = parent;
            }
        }

        /// <summary>
        /// Both accessors throw here; a subclass has to override them for outline levels to be read
        /// or set.
        /// </summary>
        public virtual int OutlineLevel {
            get {
                throw new System.NotSupportedException(ResourceStrings.GetString("EntireOnly"));
            }
            set {
                throw new System.NotSupportedException(ResourceStrings.GetString("EntireOnly"));
            }
        }

        /// <summary>
        /// Reading throws, but a write is forwarded to both the rows and the columns the range
        /// spans.
        /// </summary>
        internal virtual GrapeCity.SharpCells.PageBreak PageBreak {
            get {
                throw new System.NotSupportedException(ResourceStrings.GetString("EntireOnly"));
            }
            set {
                EntireRow.PageBreak = value;
                EntireColumn.PageBreak = value;
            }
        }

        /// <summary>
        /// Takes the first cell's value even if it is Undefined, and returns Undefined at the first
        /// cell that differs.
        /// </summary>
        internal virtual GrapeCity.SharpCells.ReadingOrder ReadingOrderUniform {
            get {
                bool first = true;
                GrapeCity.SharpCells.ReadingOrder order =
                    GrapeCity.SharpCells.ReadingOrder.Undefined;
                foreach (WorksheetCell cell in this) {
                    if (first) {
                        first = false;
                        order = cell.Format.ReadingOrder;
                    }
                    if (cell.Format.ReadingOrder != order) {
                        return GrapeCity.SharpCells.ReadingOrder.Undefined;
                    }
                }
                return order;
            }
            set {
                foreach (WorksheetCell cell in this) {
                    cell.Format.ReadingOrder = value;
                }
            }
        }

        /// <summary>
        /// Keeps the top-left cell and sets the size to rr rows by rc columns. B2 resized to (3, 2)
        /// covers B2:C4, and (1, 1) yields a SingleCellRange. Values of zero or below put bottom or
        /// right before top or left and are passed to GetRange as they are.
        /// </summary>
        public Range Resize(int rr, int rc) {
            return GetRange(Worksheet, Row, Column, ((Row + rr) - 1), ((Column + rc) - 1));
        }

        /// <summary>
        /// Delegates to the rows the range spans.
        /// </summary>
        public virtual double RowHeight {
            get {
                return EntireRow.RowHeight;
            }
            set {
                EntireRow.RowHeight = value;
            }
        }

        public virtual Range Rows {
            get {
                return new RowRange2(this);
            }
        }

        /// <summary>
        /// Both accessors throw NotSupportedException at this level.
        /// </summary>
        public virtual bool ShowDetail {
            get {
                throw new System.NotSupportedException(ResourceStrings.GetString("NotSummary"));
            }
            set {
                throw new System.NotSupportedException(ResourceStrings.GetString("NotSummary"));
            }
        }

        /// <summary>
        /// Same agreement rule as Locked.
        /// </summary>
        public virtual NullableBool ShrinkToFit {
            get {
                NullableBool shrink = null;
                bool same = true;
                foreach (WorksheetCell cell in this) {
                    if (shrink == null) {
                        shrink = (NullableBool)cell.Format.ShrinkToFit;
                    }
                    else if ((bool)shrink != cell.Format.ShrinkToFit) {
                        same = false;
                    }
                }
                if (same) {
                    return shrink;
                }
                return null;
            }
            set {
                foreach (WorksheetCell cell in this) {
                    cell.Format.ShrinkToFit = (bool)value;
                }
            }
        }

        /// <summary>
        /// Every cell must share the first cell's parent style name, or NotSupportedException is
        /// thrown. The result is looked up in the workbook's SharedStrings by that name.
        /// </summary>
        internal virtual StyleBase SharedStyle {
            get {
                bool first = true;
                WorksheetCell firstCell = null;
                foreach (WorksheetCell cell in this) {
                    if (first) {
                        firstCell = cell;
                        first = false;
                    }
                    if (firstCell.Format.Parent.Style.Name != cell.Format.Parent.Style.Name) {
                        throw new System.NotSupportedException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                ResourceStrings.GetString("InvalidGet"),
                                "if all cells have the same style"));
                    }
                }
                return Worksheet.Workbook.SharedStrings[firstCell.Format.Parent.Style.Name];
            }
        }

        public virtual NullableBool Summary {
            get {
                throw new System.NotSupportedException(ResourceStrings.GetString("EntireOnly"));
            }
        }

        /// <summary>
        /// Built from Value, so a mixed range or an empty one, where Value is null, shows as an
        /// empty string.
        /// </summary>
        public virtual string Text {
            get {
                if (Value == null) {
                    return string.Empty;
                }
                return Value.ToString();
            }
        }

        /// <summary>
        /// Delegated to the rows; the width flag below is delegated to the columns.
        /// </summary>
        public virtual NullableBool UseStandardHeight {
            get {
                return EntireRow.UseStandardHeight;
            }
            set {
                EntireRow.UseStandardHeight = value;
            }
        }

        public virtual NullableBool UseStandardWidth {
            get {
                return EntireColumn.UseStandardWidth;
            }
            set {
                EntireColumn.UseStandardWidth = value;
            }
        }

        /// <summary>
        /// The candidate is the first non-null value. A later cell whose value differs under
        /// object.Equals, null included, makes the result null, which is also what an empty range
        /// returns.
        /// </summary>
        public virtual object Value {
            get {
                object result = null;
                bool same = true;
                foreach (WorksheetCell cell in this) {
                    if (result == null) {
                        result = cell.Value;
                    }
                    else if (!object.Equals(cell.Value, result)) {
                        same = false;
                    }
                }
                if (same) {
                    return result;
                }
                return null;
            }
            set {
                foreach (WorksheetCell cell in this) {
                    cell.Value = value;
                }
            }
        }

        /// <summary>
        /// Same agreement rule as HorizontalAlignment.
        /// </summary>
        internal virtual GrapeCity.SharpCells.VAlign VerticalAlignment {
            get {
                GrapeCity.SharpCells.VAlign alignment =
                    GrapeCity.SharpCells.VAlign.Undefined;
                bool same = true;
                foreach (WorksheetCell cell in this) {
                    if (alignment == GrapeCity.SharpCells.VAlign.Undefined) {
                        alignment = cell.Format.VAlign;
                    }
                    else if (!cell.Format.VAlign.Equals(alignment)) {
                        same = false;
                    }
                }
                if (same) {
                    return alignment;
                }
                return GrapeCity.SharpCells.VAlign.Undefined;
            }
            set {
                foreach (WorksheetCell cell in this) {
                    cell.Format.VAlign = value;
                }
            }
        }

        /// <summary>
        /// Same agreement rule as Locked.
        /// </summary>
        public virtual NullableBool WrapText {
            get {
                NullableBool wrap = null;
                bool same = true;
                foreach (WorksheetCell cell in this) {
                    if (wrap == null) {
                        wrap = (NullableBool)cell.Format.WrapText;
                    }
                    else if ((bool)wrap != cell.Format.WrapText) {
                        same = false;
                    }
                }
                if (same) {
                    return wrap;
                }
                return null;
            }
            set {
                foreach (WorksheetCell cell in this) {
                    cell.Format.WrapText = (bool)value;
                }
            }
        }

        /// <summary>
        /// Builds one "first:last" entry per area with one-based row numbers formatted in the
        /// workbook culture, joins the entries with commas and drops the trailing comma. Areas over
        /// rows 1-2 and row 4 give "2:3,5:5". Parsing at the top-left origin applies no offset.
        /// </summary>
        public Range EntireRow {
            get {
                string address = string.Empty;
                foreach (Range area in Areas) {
                    address = (address + ((area.Row + 1).ToString(Worksheet.Workbook.CultureInfo) + (":" + ((area.Row
                                                            + area.Height).ToString(Worksheet.Workbook.CultureInfo) + ","))));
                }
                address = address.Substring(0, address.LastIndexOf(","));
                return ParseRangeA1(Worksheet, address, CellRange4.Cell.TopLeft);
            }
        }

        /// <summary>
        /// Same as EntireRow but with column letters, from Column to Column + Width - 1 for each
        /// area.
        /// </summary>
        public Range EntireColumn {
            get {
                string address = string.Empty;
                foreach (Range area in Areas) {
                    address = (address + ((ColumnLetters.GetLetter(area.Column) + (":"
                                    + ColumnLetters.GetLetter(area.Column + area.Width - 1))) + ","));
                }
                address = address.Substring(0, address.LastIndexOf(","));
                return ParseRangeA1(Worksheet, address, CellRange4.Cell.TopLeft);
            }
        }

        /// <summary>
        /// One CellRange4 per area, in the order of Areas.
        /// </summary>
        public System.Collections.ArrayList CellReferences {
            get {
                System.Collections.ArrayList references = new System.Collections.ArrayList();
                foreach (Range area in Areas) {
                    references.Add(area.CellRangeOfRange);
                }
                return references;
            }
        }
        /// <summary>
        /// Font view of a range. Each getter reads the first enumerated cell and returns that value
        /// when every other cell matches. It returns an undefined marker when the range is empty,
        /// when the first value is already undefined, or when any cell differs. Setters write to
        /// every cell.
        /// </summary>
        private class RangeFont : IFontFormat {
            private Range range;
            public RangeFont(Range range) {
                this.range = range;
            }
            /// <summary>
            /// Stops at once when the first cell's value is Undefined, without scanning the rest.
            /// </summary>
            public GrapeCity.SharpCells.Background Background {
                get {
                    System.Collections.Generic.IEnumerator<WorksheetCell> cells = (System.Collections.Generic.IEnumerator<WorksheetCell>)(range.GetEnumerator());
                    if (!cells.MoveNext()) {
                        return GrapeCity.SharpCells.Background.Undefined;
                    }
                    GrapeCity.SharpCells.Background background = cells.Current.Format.Font.Background;
                    if (background == GrapeCity.SharpCells.Background.Undefined) {
                        return background;
                    }
                    while (cells.MoveNext()) {
                        if (background != cells.Current.Format.Font.Background) {
                            return GrapeCity.SharpCells.Background.Undefined;
                        }
                    }
                    return background;
                }
                set {
                    foreach (WorksheetCell cell in range) {
                        cell.Format.Font.Background = value;
                    }
                }
            }
            /// <summary>
            /// Forwards the index to each cell's font.
            /// </summary>
            public void Rebind(int index) {
                foreach (WorksheetCell cell in range) {
                    cell.Format.Font.Rebind(index);
                }
            }

            public NullableBool Bold {
                get {
                    System.Collections.Generic.IEnumerator<WorksheetCell> cells = (System.Collections.Generic.IEnumerator<WorksheetCell>)(range.GetEnumerator());
                    if (!cells.MoveNext()) {
                        return NullableBool.Undefined;
                    }
                    NullableBool bold = cells.Current.Format.Font.Bold;
                    if (bold == NullableBool.Undefined) {
                        return bold;
                    }
                    while (cells.MoveNext()) {
                        // Values are compared as bool only after the first cell has been checked
                        // for Undefined.
                        if ((bool)bold != (bool)cells.Current.Format.Font.Bold) {
                            return NullableBool.Undefined;
                        }
                    }
                    return bold;
                }
                set {
                    foreach (WorksheetCell cell in range) {
                        cell.Format.Font.Bold = value;
                    }
                }
            }

            /// <summary>
            /// Translated through the workbook palette in Pictures, so a mixed range returns the
            /// palette entry for -4142.
            /// </summary>
            public System.Drawing.Color Color {
                get {
                    return range.Worksheet.Workbook.Pictures[ColorIndex];
                }
                set {
                    ColorIndex = range.Worksheet.Workbook.Pictures.GetColorIndex(value);
                }
            }

            /// <summary>
            /// -4142 is returned for an empty range, for a mixed range, and when the first cell
            /// itself holds -4142.
            /// </summary>
            public int ColorIndex {
                get {
                    System.Collections.Generic.IEnumerator<WorksheetCell> cells = (System.Collections.Generic.IEnumerator<WorksheetCell>)(range.GetEnumerator());
                    if (!cells.MoveNext()) {
                        return -4142;
                    }
                    int colorIndex = cells.Current.Format.Font.ColorIndex;
                    if (colorIndex == -4142) {
                        return colorIndex;
                    }
                    while (cells.MoveNext()) {
                        if (colorIndex != cells.Current.Format.Font.ColorIndex) {
                            return -4142;
                        }
                    }
                    return colorIndex;
                }
                set {
                    foreach (WorksheetCell cell in range) {
                        cell.Format.Font.ColorIndex = value;
                    }
                }
            }

            /// <summary>
            /// null plays the undefined role here, and CompareTo is used to test equality.
            /// </summary>
            public string FontStyle {
                get {
                    System.Collections.Generic.IEnumerator<WorksheetCell> cells = (System.Collections.Generic.IEnumerator<WorksheetCell>)(range.GetEnumerator());
                    if (!cells.MoveNext()) {
                        return null;
                    }
                    string fontStyle = cells.Current.Format.Font.FontStyle;
                    if (fontStyle == null) {
                        return fontStyle;
                    }
                    while (cells.MoveNext()) {
                        if (fontStyle.CompareTo(cells.Current.Format.Font.FontStyle) != 0) {
                            return null;
                        }
                    }
                    return fontStyle;
                }
                set {
                    foreach (WorksheetCell cell in range) {
                        cell.Format.Font.FontStyle = value;
                    }
                }
            }

            public NullableBool Italic {
                get {
                    System.Collections.Generic.IEnumerator<WorksheetCell> cells = (System.Collections.Generic.IEnumerator<WorksheetCell>)(range.GetEnumerator());
                    if (!cells.MoveNext()) {
                        return NullableBool.Undefined;
                    }
                    NullableBool italic = cells.Current.Format.Font.Italic;
                    if (italic == NullableBool.Undefined) {
                        return italic;
                    }
                    while (cells.MoveNext()) {
                        if ((bool)italic != (bool)cells.Current.Format.Font.Italic) {
                            return NullableBool.Undefined;
                        }
                    }
                    return italic;
                }
                set {
                    foreach (WorksheetCell cell in range) {
                        cell.Format.Font.Italic = value;
                    }
                }
            }

            public NullableBool OutlineFont {
                get {
                    System.Collections.Generic.IEnumerator<WorksheetCell> cells = (System.Collections.Generic.IEnumerator<WorksheetCell>)(range.GetEnumerator());
                    if (!cells.MoveNext()) {
                        return NullableBool.Undefined;
                    }
                    NullableBool outline = cells.Current.Format.Font.OutlineFont;
                    if (outline == NullableBool.Undefined) {
                        return outline;
                    }
                    while (cells.MoveNext()) {
                        if ((bool)outline != (bool)cells.Current.Format.Font.OutlineFont) {
                            return NullableBool.Undefined;
                        }
                    }
                    return outline;
                }
                set {
                    foreach (WorksheetCell cell in range) {
                        cell.Format.Font.OutlineFont = value;
                    }
                }
            }

            public NullableBool Shadow {
                get {
                    System.Collections.Generic.IEnumerator<WorksheetCell> cells = (System.Collections.Generic.IEnumerator<WorksheetCell>)(range.GetEnumerator());
                    if (!cells.MoveNext()) {
                        return NullableBool.Undefined;
                    }
                    NullableBool shadow = cells.Current.Format.Font.Shadow;
                    if (shadow == NullableBool.Undefined) {
                        return shadow;
                    }
                    while (cells.MoveNext()) {
                        if ((bool)shadow != (bool)cells.Current.Format.Font.Shadow) {
                            return NullableBool.Undefined;
                        }
                    }
                    return shadow;
                }
                set {
                    foreach (WorksheetCell cell in range) {
                        cell.Format.Font.Shadow = value;
                    }
                }
            }

            /// <summary>
            /// NaN is the marker; IsNaN is needed for the early check because NaN never equals
            /// itself.
            /// </summary>
            public double Size {
                get {
                    System.Collections.Generic.IEnumerator<WorksheetCell> cells = (System.Collections.Generic.IEnumerator<WorksheetCell>)(range.GetEnumerator());
                    if (!cells.MoveNext()) {
                        return double.NaN;
                    }
                    double size = cells.Current.Format.Font.Size;
                    if (double.IsNaN(size)) {
                        return size;
                    }
                    while (cells.MoveNext()) {
                        if (size != cells.Current.Format.Font.Size) {
                            return double.NaN;
                        }
                    }
                    return size;
                }
                set {
                    foreach (WorksheetCell cell in range) {
                        cell.Format.Font.Size = value;
                    }
                }
            }

            public NullableBool Strikethrough {
                get {
                    System.Collections.Generic.IEnumerator<WorksheetCell> cells = (System.Collections.Generic.IEnumerator<WorksheetCell>)(range.GetEnumerator());
                    if (!cells.MoveNext()) {
                        return NullableBool.Undefined;
                    }
                    NullableBool strikethrough = cells.Current.Format.Font.Strikethrough;
                    if (strikethrough == NullableBool.Undefined) {
                        return strikethrough;
                    }
                    while (cells.MoveNext()) {
                        if ((bool)strikethrough != (bool)cells.Current.Format.Font.Strikethrough) {
                            return NullableBool.Undefined;
                        }
                    }
                    return strikethrough;
                }
                set {
                    foreach (WorksheetCell cell in range) {
                        cell.Format.Font.Strikethrough = value;
                    }
                }
            }

            public NullableBool Subscript {
                get {
                    System.Collections.Generic.IEnumerator<WorksheetCell> cells = (System.Collections.Generic.IEnumerator<WorksheetCell>)(range.GetEnumerator());
                    if (!cells.MoveNext()) {
                        return NullableBool.Undefined;
                    }
                    NullableBool subscript = cells.Current.Format.Font.Subscript;
                    if (subscript == NullableBool.Undefined) {
                        return subscript;
                    }
                    while (cells.MoveNext()) {
                        if ((bool)subscript != (bool)cells.Current.Format.Font.Subscript) {
                            return NullableBool.Undefined;
                        }
                    }
                    return subscript;
                }
                set {
                    foreach (WorksheetCell cell in range) {
                        cell.Format.Font.Subscript = value;
                    }
                }
            }

            public NullableBool Superscript {
                get {
                    System.Collections.Generic.IEnumerator<WorksheetCell> cells = (System.Collections.Generic.IEnumerator<WorksheetCell>)(range.GetEnumerator());
                    if (!cells.MoveNext()) {
                        return NullableBool.Undefined;
                    }
                    NullableBool superscript = cells.Current.Format.Font.Superscript;
                    if (superscript == NullableBool.Undefined) {
                        return superscript;
                    }
                    while (cells.MoveNext()) {
                        if ((bool)superscript != (bool)cells.Current.Format.Font.Superscript) {
                            return NullableBool.Undefined;
                        }
                    }
                    return superscript;
                }
                set {
                    foreach (WorksheetCell cell in range) {
                        cell.Format.Font.Superscript = value;
                    }
                }
            }

            public GrapeCity.SharpCells.UnderlineStyle Underline {
                get {
                    System.Collections.Generic.IEnumerator<WorksheetCell> cells = (System.Collections.Generic.IEnumerator<WorksheetCell>)(range.GetEnumerator());
                    if (!cells.MoveNext()) {
                        return GrapeCity.SharpCells.UnderlineStyle.Undefined;
                    }
                    GrapeCity.SharpCells.UnderlineStyle underline = cells.Current.Format.Font.Underline;
                    if (underline == GrapeCity.SharpCells.UnderlineStyle.Undefined) {
                        return underline;
                    }
                    while (cells.MoveNext()) {
                        if (underline != cells.Current.Format.Font.Underline) {
                            return GrapeCity.SharpCells.UnderlineStyle.Undefined;
                        }
                    }
                    return underline;
                }
                set {
                    foreach (WorksheetCell cell in range) {
                        cell.Format.Font.Underline = value;
                    }
                }
            }
            /// <summary>
            /// Read-only; it follows the same -4142 rule as ColorIndex.
            /// </summary>
            public int Index {
                get {
                    System.Collections.Generic.IEnumerator<WorksheetCell> cells = (System.Collections.Generic.IEnumerator<WorksheetCell>)(range.GetEnumerator());
                    if (!cells.MoveNext()) {
                        return -4142;
                    }
                    int index = cells.Current.Format.Font.Index;
                    if (index == -4142) {
                        return index;
                    }
                    while (cells.MoveNext()) {
                        if (index != cells.Current.Format.Font.Index) {
                            return -4142;
                        }
                    }
                    return index;
                }
            }
        }

        /// <summary>
        /// Interior view with the same first-cell agreement rule as the font wrapper.
        /// </summary>
        private class RangeInterior : IInteriorFormat {
            private Range range;
            public RangeInterior(Range range) {
                this.range = range;
            }
            public System.Drawing.Color Color {
                get {
                    return range.Worksheet.Workbook.Pictures[ColorIndex];
                }
                set {
                    ColorIndex = range.Worksheet.Workbook.Pictures.GetColorIndex(value);
                }
            }
            /// <summary>
            /// Returns -4142 for an empty range, a mixed range, or a first cell that already holds
            /// -4142.
            /// </summary>
            public int ColorIndex {
                get {
                    System.Collections.Generic.IEnumerator<WorksheetCell> cells = (System.Collections.Generic.IEnumerator<WorksheetCell>)(range.GetEnumerator());
                    if (!cells.MoveNext()) {
                        return -4142;
                    }
                    int colorIndex = cells.Current.Format.Interior.ColorIndex;
                    if (colorIndex == -4142) {
                        return colorIndex;
                    }
                    while (cells.MoveNext()) {
                        if (colorIndex != cells.Current.Format.Interior.ColorIndex) {
                            return -4142;
                        }
                    }
                    return colorIndex;
                }
                set {
                    foreach (WorksheetCell cell in range) {
                        cell.Format.Interior.ColorIndex = value;
                    }
                }
            }

            public NullableBool InvertIfNegative {
                get {
                    System.Collections.Generic.IEnumerator<WorksheetCell> cells = (System.Collections.Generic.IEnumerator<WorksheetCell>)(range.GetEnumerator());
                    if (!cells.MoveNext()) {
                        return NullableBool.Undefined;
                    }
                    NullableBool invert = cells.Current.Format.Interior.InvertIfNegative;
                    if (invert == NullableBool.Undefined) {
                        return invert;
                    }
                    while (cells.MoveNext()) {
                        if (invert != cells.Current.Format.Interior.InvertIfNegative) {
                            return NullableBool.Undefined;
                        }
                    }
                    return invert;
                }
                set {
                    foreach (WorksheetCell cell in range) {
                        cell.Format.Interior.InvertIfNegative = value;
                    }
                }
            }

            public GrapeCity.SharpCells.Pattern Pattern {
                get {
                    System.Collections.Generic.IEnumerator<WorksheetCell> cells = (System.Collections.Generic.IEnumerator<WorksheetCell>)(range.GetEnumerator());
                    if (!cells.MoveNext()) {
                        return GrapeCity.SharpCells.Pattern.Undefined;
                    }
                    GrapeCity.SharpCells.Pattern pattern = cells.Current.Format.Interior.Pattern;
                    if (pattern == GrapeCity.SharpCells.Pattern.Undefined) {
                        return pattern;
                    }
                    while (cells.MoveNext()) {
                        if (pattern != cells.Current.Format.Interior.Pattern) {
                            return GrapeCity.SharpCells.Pattern.Undefined;
                        }
                    }
                    return pattern;
                }
                set {
                    foreach (WorksheetCell cell in range) {
                        cell.Format.Interior.Pattern = value;
                    }
                }
            }

            /// <summary>
            /// Palette lookup like Color, using PatternColorIndex.
            /// </summary>
            public System.Drawing.Color PatternColor {
                get {
                    return range.Worksheet.Workbook.Pictures[PatternColorIndex];
                }
                set {
                    PatternColorIndex = range.Worksheet.Workbook.Pictures.GetColorIndex(value);
                }
            }

            public int PatternColorIndex {
                get {
                    System.Collections.Generic.IEnumerator<WorksheetCell> cells = (System.Collections.Generic.IEnumerator<WorksheetCell>)(range.GetEnumerator());
                    if (!cells.MoveNext()) {
                        return -4142;
                    }
                    int colorIndex = cells.Current.Format.Interior.PatternColorIndex;
                    if (colorIndex == -4142) {
                        return colorIndex;
                    }
                    while (cells.MoveNext()) {
                        if (colorIndex != cells.Current.Format.Interior.PatternColorIndex) {
                            return -4142;
                        }
                    }
                    return colorIndex;
                }
                set {
                    foreach (WorksheetCell cell in range) {
                        cell.Format.Interior.PatternColorIndex = value;
                    }
                }
            }
        }

        /// <summary>
        /// Border view that does not read cells: getters report only the first area's borders, and
        /// setters write to the Borders of every area.
        /// </summary>
        private sealed class RangeBorders : IBorders {
            private readonly Range range;
            public RangeBorders(Range range) {
                this.range = range;
            }
            public System.Drawing.Color Color {
                get {
                    return range.Worksheet.Workbook.Pictures[ColorIndex];
                }
                set {
                    ColorIndex = range.Worksheet.Workbook.Pictures.GetColorIndex(value);
                }
            }
            /// <summary>
            /// An empty Areas list returns -4142.
            /// </summary>
            public int ColorIndex {
                get {
                    System.Collections.IList areas = range.Areas;
                    if ((areas.Count == 0)) {
                        return -4142;
                    }
                    return ((Range)(areas[0])).Borders.ColorIndex;
                }
                set {
                    foreach (Range area in range.Areas) {
                        area.Borders.ColorIndex = value;
                    }
                }
            }
            public GrapeCity.SharpCells.BorderLineStyle LineStyle {
                get {
                    System.Collections.IList areas = range.Areas;
                    if ((areas.Count == 0)) {
                        return
                            GrapeCity.SharpCells.BorderLineStyle.Undefined;
                    }
                    return ((Range)(areas[0])).Borders.LineStyle;
                }
                set {
                    foreach (Range area in range.Areas) {
                        area.Borders.LineStyle = value;
                    }
                }
            }
            public GrapeCity.SharpCells.BorderWeight Weight {
                get {
                    System.Collections.IList areas = range.Areas;
                    if ((areas.Count == 0)) {
                        return GrapeCity.SharpCells.BorderWeight.Undefined;
                    }
                    return ((Range)(areas[0])).Borders.Weight;
                }
                set {
                    foreach (Range area in range.Areas) {
                        area.Borders.Weight = value;
                    }
                }
            }
            /// <summary>
            /// The per-side color accessors convert through the palette, like Color.
            /// </summary>
            public System.Drawing.Color GetColor(GrapeCity.SharpCells.BordersIndex index) {
                return range.Worksheet.Workbook.Pictures[GetColorIndex(index)];
            }

            public void SetColor(GrapeCity.SharpCells.BordersIndex index, System.Drawing.Color color) {
                SetColorIndex(index, range.Worksheet.Workbook.Pictures.GetColorIndex(color));
            }

            /// <summary>
            /// With no areas this returns -1, unlike the ColorIndex property, which returns -4142.
            /// </summary>
            public int GetColorIndex(GrapeCity.SharpCells.BordersIndex index) {
                System.Collections.IList areas = range.Areas;
                if ((areas.Count == 0)) {
                    return -1;
                }
                return ((Range)(areas[0])).Borders.GetColorIndex(index);
            }

            /// <summary>
            /// Writes the same side to every area.
            /// </summary>
            public void SetColorIndex(GrapeCity.SharpCells.BordersIndex index,
                int colorIndex) {
                foreach (Range area in range.Areas) {
                    area.Borders.SetColorIndex(index, colorIndex);
                }
            }

            public GrapeCity.SharpCells.BorderLineStyle GetLineStyle(GrapeCity.SharpCells.BordersIndex index) {
                System.Collections.IList areas = range.Areas;
                if ((areas.Count == 0)) {
                    return GrapeCity.SharpCells.BorderLineStyle.Undefined;
                }
                return ((Range)(areas[0])).Borders.GetLineStyle(index);
            }

            public void SetLineStyle(GrapeCity.SharpCells.BordersIndex index,
                GrapeCity.SharpCells.BorderLineStyle lineStyle) {
                foreach (Range area in range.Areas) {
                    area.Borders.SetLineStyle(index, lineStyle);
                }
            }

            public GrapeCity.SharpCells.BorderWeight GetWeight(GrapeCity.SharpCells.BordersIndex index) {
                System.Collections.IList areas = range.Areas;
                if ((areas.Count == 0)) {
                    return GrapeCity.SharpCells.BorderWeight.Undefined;
                }
                return ((Range)(areas[0])).Borders.GetWeight(index);
            }

            public void SetWeight(GrapeCity.SharpCells.BordersIndex index,
                GrapeCity.SharpCells.BorderWeight borderWeight) {
                foreach (Range area in range.Areas) {
                    area.Borders.SetWeight(index, borderWeight);
                }
            }
        }
    }
}
