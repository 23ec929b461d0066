using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.SharpCells;
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records {
/// <summary>
/// Represents an user created worksheet. Contains, formats and manages elements such as columns, rows, cells, page breaks, and drawings.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal class Worksheet4 : Worksheet3 {
	// Fields
	internal SortedList<int, SortedList<int, WorksheetCell>> cellRows = new SortedList<int, System.Collections.Generic.SortedList<int, WorksheetCell>>();
	private readonly System.Collections.ArrayList hyperlinks = new ArrayList();
	internal SheetProtection Protection;
	private System.Collections.ArrayList hPageBreaks;
	private System.Collections.ArrayList vPageBreaks;
	private bool isProtected;
	internal bool protectionMode;
	internal bool protectScenarios;
	private readonly System.Collections.Generic.Dictionary<Worksheet4.CellKey, Worksheet4.CellRange> mergedRanges = new System.Collections.Generic.Dictionary<Worksheet4.CellKey,Worksheet4.CellRange>();
	private readonly Worksheet4.ColumnInfoStore columnInfos = new Worksheet4.ColumnInfoStore();
	private readonly Worksheet4.RowInfoStore rowInfos = new Worksheet4.RowInfoStore();
	internal System.Collections.ArrayList notes = new System.Collections.ArrayList();
	private System.Collections.ArrayList formatConditions;
	private SheetLayoutOptions outlineSettings;
	private System.Collections.ArrayList shapeHelpers;
	private System.Collections.ArrayList shapes;
	private RecordBuffer drawingObjects;
	private readonly System.Collections.Generic.List<WorksheetCell> cellList = new System.Collections.Generic.List<WorksheetCell>();

	/// <summary>
	/// Creates a new worksheet.
	/// </summary>
	/// <param name="workbook">The workbook that will contain the new worksheet.</param>
	/// <param name="idx">The index number of the worksheet on the sheet tab.</param>
	/// <param name="name">The name of the new worksheet.</param>
	public Worksheet4(Workbook3 workbook, int idx, string name) : base(workbook) {
		sheetIndex = idx;
		this.Name = name;
		this.codeName = name;
		this.sheetType = GrapeCity.SharpCells.SheetType.Worksheet;
	}

	/// <summary>
	/// Gets the specified <see cref="WorksheetCell"/> object.
	/// </summary>
	/// <param name="row">The row index.</param>
	/// <param name="column">The column index.</param>
	/// <param name="createIfNotExist">
	///   <p>
	///     A boolean value specifying whether to always return an object.
	///   </p>
	///   <p>
	///     <b>true</b> to create the cell if it does not exist yet, otherwise <b>false</b>.
	///   </p>
	/// </param>
	/// <returns>A <see cref="WorksheetCell"/> object at the specified location.</returns>
	public WorksheetCell GetCell(int row, int column, bool createIfNotExist) {
		WorksheetCell localCell = null;
		Worksheet4.RowInfo rowInfo;
		Worksheet4.ColumnInfo colInfo;
		SortedList<int, WorksheetCell> rowsList;
		if (this.cellRows.TryGetValue(row, out rowsList)) {
			rowsList.TryGetValue(column, out localCell);
		}
		// Non-short-circuit & is used, but both operands are plain bools, so the result matches
		// &&.
		if ((localCell == null) & createIfNotExist) {
			// Row formatting takes precedence over column formatting for a new cell; the workbook
			// default format from the table is used only when neither the row nor the column has
			// an info entry. The format is copied, so later edits to the cell do not reach the row
			// or column.
			rowInfo = this.RowInfos[row];
			colInfo = this.ColumnInfos[column];
			CellFormat xf;
			if (rowInfo != null) {
				xf = new CellFormat(rowInfo.Xf);
			} else if (colInfo != null) {
				xf = new CellFormat(colInfo.Xf);
			} else {
				xf = this.workbook.XfTable.GetDefaultCellFormat();
			}
			localCell = new WorksheetCell(this, row, column, xf);
			this.AddCell(localCell);
		}
		return localCell;
	}

	internal WorksheetCell GetOrCreateCell(int row, int column) {
		return this.GetCell(row, column, true);
	}

	internal System.Collections.Generic.IEnumerable<WorksheetCell> EnumerateCells(int firstRow, int rowCount, int firstColumn, int columnCount, bool createIfNotExist) {
		for (int i  = firstRow; i < firstRow + rowCount; i++) {
			for (int j = firstColumn; j < firstColumn + columnCount; j++) {
				yield return this.GetCell(i, j, createIfNotExist);
			}
		}
	}

	internal void AddCell(WorksheetCell cell) {
		// MinRow == MaxRow or MinCol == MaxCol is taken to mean the used range is empty, so the
		// first cell resets the bounds instead of widening them. Max bounds are exclusive: a
		// single cell at row 3, column 5 gives rows 3..4 and columns 5..6.
		if ((this.MinRow == this.MaxRow) || (this.MinCol == this.MaxCol)) {
			this.MinRow = cell.Row;
			this.MaxRow = cell.Row + 1;
			// Column bounds are narrowed to short, so a column index above short.MaxValue would
			// wrap.
			this.MinCol = (short)(cell.Column);
			this.MaxCol = (short)(cell.Column + 1);
		} else {
			if (this.MinRow > cell.Row) {
				this.MinRow = cell.Row;
			}
			if (this.MaxRow <= cell.Row) {
				this.MaxRow = cell.Row + 1;
			}
			if (this.MinCol > cell.Column) {
				this.MinCol = (short)(cell.Column);
			}
			if (this.MaxCol <= cell.Column) {
				this.MaxCol = (short)(cell.Column + 1);
			}
		}
		SortedList<int, WorksheetCell> rowsList;
		if (this.cellRows.TryGetValue(cell.Row, out rowsList)) {
			// Adding a cell at an occupied position replaces the earlier cell in the row list.
			rowsList[cell.Column] = cell;
		} else {
			rowsList = new SortedList<int, WorksheetCell>();
			rowsList.Add(cell.Column, cell);
			this.cellRows.Add(cell.Row, rowsList);
		}
	}

	/// <summary>
	/// Only the row and column storage changes; the used-range bounds are left as they are.
	/// </summary>
	internal void RemoveCell(int row, int column) {
		SortedList<int, WorksheetCell> rowsList;
		if (this.cellRows.TryGetValue(row, out rowsList)) {
			rowsList.Remove(column);
		}
	}

	/// <summary>
	/// Drops the whole row list; the used-range bounds are not recomputed.
	/// </summary>
	internal void RemoveRow(int row) {
		if (this.cellRows.ContainsKey(row)) {
			int rowIndex = this.cellRows.IndexOfKey(row);
			cellRows.RemoveAt(rowIndex);
		}
	}

	internal void ShiftRowsDown(int startRow) {
		// The loop starts from the highest stored row key. Rows are walked from the
		// bottom up, so each target row is emptied before it receives the row above it.
		for (int i = (this.cellRows.Count > 0 ? this.cellRows.Keys[this.cellRows.Count - 1] : -1); i >= startRow; i--) {
			SortedList<int, WorksheetCell> rowList;
			this.cellRows.TryGetValue(i, out rowList);
			if (rowList != null) {
				SortedList<int, WorksheetCell> shiftToRowList;
				int newIndex = i+1;
				if (!this.cellRows.TryGetValue(newIndex, out shiftToRowList)) {
					shiftToRowList = new SortedList<int, WorksheetCell>();
					this.cellRows.Add(newIndex, shiftToRowList);
				} else {
					shiftToRowList.Clear();
				}
				foreach (KeyValuePair<int, WorksheetCell> pair in rowList) {
					WorksheetCell value = pair.Value;
					// MoveTo's return value is stored, so the stored cell is whatever MoveTo
					// returns for the new position.
					shiftToRowList.Add(pair.Key, value.MoveTo(value.Row + 1, value.Column));
				}
				// The emptied source list stays in cellRows as a key with no cells. Readers such
				// as GetRowBlocks skip such empty lists.
				rowList.Clear();
			}
		}
	}

	internal void ShiftRowsUp(int startRow) {
		// The removed row is emptied first, in case no row list follows it. Rows are walked from
		// the top down, so each row is copied before it is overwritten. The bound is the highest
		// stored row key.
		this.GetRow(startRow)?.Clear();
		for (int i = startRow+1; i <= (this.cellRows.Count > 0 ? this.cellRows.Keys[this.cellRows.Count - 1] : -1); i++) {
			SortedList<int, WorksheetCell> rowList;
			this.cellRows.TryGetValue(i, out rowList);
			if (rowList != null) {
				int newIndex = i-1;
				// A list is created for row i - 1 when it has none, for example
				// when rows are not contiguous.
				SortedList<int, WorksheetCell> shiftToRowList;
				if (!this.cellRows.TryGetValue(newIndex, out shiftToRowList)) {
					shiftToRowList = new SortedList<int, WorksheetCell>();
					this.cellRows.Add(newIndex, shiftToRowList);
				}
				shiftToRowList.Clear();
				foreach (KeyValuePair<int, WorksheetCell> pair in rowList) {
					WorksheetCell value = pair.Value;
					shiftToRowList.Add(pair.Key, value.MoveTo(value.Row - 1, value.Column));
				}
				rowList.Clear();
			}
		}
	}

	/// <summary>
	/// Returns null when the row has no cell list.
	/// </summary>
	internal System.Collections.Generic.SortedList<int, WorksheetCell> GetRow(int row) {
		SortedList<int, WorksheetCell> rowsList;
		this.cellRows.TryGetValue(row, out rowsList);
		return rowsList;
	}

	internal System.Collections.Generic.ICollection<SortedList<int, WorksheetCell>> RowCellGroups { get { return this.cellRows.Values; } }

	/// <summary>
	/// Gets a list of lists the rows indexes in the current worksheet.
	/// </summary>
	public IList GetRowBlocks() {
		System.Collections.ArrayList blockList = new System.Collections.ArrayList();
		System.Collections.Generic.List<int> rowIndexList = new System.Collections.Generic.List<int>();
		// Groups the indexes of non-empty rows into lists of at most 32, in ascending row order.
		// For example, 70 populated rows give blocks of 32, 32 and 6. Rows whose list exists but
		// is empty are skipped.
		foreach (KeyValuePair<int, System.Collections.Generic.SortedList<int, WorksheetCell>> rowIndexListPair in this.cellRows) {
			System.Collections.Generic.SortedList<int, WorksheetCell> rowList = (rowIndexListPair).Value;
			if (rowList.Count >= 1) {
				if (rowIndexList.Count == 32) {
					blockList.Add(rowIndexList);
					rowIndexList = new System.Collections.Generic.List<int>();
				}
				rowIndexList.Add(rowIndexListPair.Key);
			}
		}
		if (rowIndexList.Count > 0) {
			blockList.Add(rowIndexList);
		}
		return blockList;
	}

	/// <summary>
	/// Gets a list of the worksheet hyperlinks.
	/// </summary>
	public IList Hyperlinks { get { return this.hyperlinks; } }

	/// <summary>
	/// Specifies the position of manual horizontal page breaks for the current worksheet.
	/// </summary>
	public ArrayList HPageBreaks {
		get {
			if (this.hPageBreaks == null) {
				this.hPageBreaks = new ArrayList();
			}
			return this.hPageBreaks;
		}
	}

	/// <summary>
	/// Specifies the position of manual vertical page breaks for the current worksheet.
	/// </summary>
	public ArrayList VPageBreaks {
		get {
			if (this.vPageBreaks == null) {
				this.vPageBreaks = new ArrayList();
			}
			return this.vPageBreaks;
		}
	}

	internal bool IsProtected {
		get { return this.isProtected; }
		set { this.isProtected = value; }
	}

	internal SheetProtection Protection2 {
		get { return this.Protection; }
	}

	/// <summary>
	/// Gets whether only the user interface of the current worksheet is protected.
	/// </summary>
	public bool ProtectionMode {
		get {
			return protectionMode;
		}
	}

	/// <summary>
	/// Gets whether the scenarios of the current worksheet are protected.
	/// </summary>
	public bool ProtectScenarios {
		get {
			return protectScenarios;
		}
	}

	/// <summary>
	/// Returns a standard height size.
	/// </summary>
	public double StandardHeight {
		get {
			// DefaultHeight is in twentieths of a point, so 255 / 20 = 12.75.
			return (double)((double)(Worksheet4.RowInfo.DefaultHeight) / 20);
		}
	}

	/// <summary>
	/// Returns a standard width size.
	/// </summary>
	public double StandardWidth {
		get {
			// DefaultWidth 2340 divided by 307.2829 gives about 7.615 as the standard width.
			return (double)((double)(Worksheet4.ColumnInfo.DefaultWidth) / 307.2829);
		}
	}

	internal void SetProtection(string password, bool drawingObjects, bool contents, bool scenarios, bool userInterfaceOnly, bool allowFormattingCells, bool allowFormattingColumns, bool allowFormattingRows, bool allowInsertingColumns, bool allowInsertingRows, bool allowInsertingHyperlinks, bool allowDeletingColumns, bool allowDeletingRows, bool allowSorting, bool allowFiltering, bool allowUsingPivotTables) {
		this.Protection = new SheetProtection(allowFormattingCells, allowFormattingColumns, allowFormattingRows, allowInsertingColumns, allowInsertingRows, allowInsertingHyperlinks, allowDeletingColumns, allowDeletingRows, allowSorting, allowFiltering, allowUsingPivotTables);
		this.protectDrawingObjects = drawingObjects;
		this.protectContents = contents;
		this.protectScenarios = scenarios;
		this.protectionMode = userInterfaceOnly;
		// Both a null and an empty password store a sheet code of 0.
		if ((password != null) && (password.Length != 0)) {
			this.sheetCode = Worksheet3.ComputeNameHash(password);
		} else {
			this.sheetCode = 0;
		}
	}

	/// <summary>
	/// Protects the current worksheet to protect its changing.
	/// </summary>
	public void Protect(string password, bool drawingObjects, bool contents, bool scenarios, bool userInterfaceOnly, bool allowFormattingCells, bool allowFormattingColumns, bool allowFormattingRows, bool allowInsertingColumns, bool allowInsertingRows, bool allowInsertingHyperlinks, bool allowDeletingColumns, bool allowDeletingRows, bool allowSorting, bool allowFiltering, bool allowUsingPivotTables) {
		this.SetProtection(password, drawingObjects, contents, scenarios, userInterfaceOnly, allowFormattingCells, allowFormattingColumns, allowFormattingRows, allowInsertingColumns, allowInsertingRows, allowInsertingHyperlinks, allowDeletingColumns, allowDeletingRows, allowSorting, allowFiltering, allowUsingPivotTables);
		this.IsProtected = true;
	}

	/// <summary>
	/// Removes the protection from the current worksheet.
	/// </summary>
	public void Unprotect(string password) {
		// The password argument is not checked. Protection settings and the stored code stay
		// unchanged, and only the flag is cleared.
		this.IsProtected = false;
	}

	internal System.Collections.Generic.IDictionary<Worksheet4.CellKey, Worksheet4.CellRange> MergedRanges { get { return this.mergedRanges; } }

	internal Worksheet4.ColumnInfoStore ColumnInfos { get { return this.columnInfos; } }

	internal Worksheet4.RowInfoStore RowInfos { get { return this.rowInfos; } }

	/// <summary>
	/// Gets the collection of conditional formatting objects.
	/// </summary>
	public ArrayList FormatConditions {
		get {
			if (this.formatConditions == null) {
				this.formatConditions = new ArrayList();
			}
			return this.formatConditions;
		}
	}

	/// <summary>
	/// Deletes the specified number format from the current worksheet.
	/// </summary>
	public void DeleteNumberFormat(int idx) {
		foreach (KeyValuePair<int, SortedList<int, WorksheetCell>> rowPair in this.cellRows) {
			foreach (KeyValuePair<int, WorksheetCell> cellPair in rowPair.Value) {
				WorksheetCell cell = cellPair.Value;
				// Cells that use the deleted number format fall back to entry 0 of the workbook's
				// number format table.
				if (cell.Format.NumberFormat.Index == idx) {
					cell.Format.NumberFormat = this.workbook.NumberFormatTable[0];
				}
			}
		}
	}

	internal SheetLayoutOptions OutlineSettings {
		get {
			if (this.outlineSettings == null) {
				this.outlineSettings = new SheetLayoutOptions();
			}
			return this.outlineSettings;
		}
	}

	/// <summary>
	/// Gets the collection of graphic objects.
	/// </summary>
	public ArrayList ShapeHelpers {
		get {
			if (this.shapeHelpers == null) {
				this.shapeHelpers = new ArrayList();
			}
			return this.shapeHelpers;
		}
	}

	/// <summary>
	/// Gets the collection of graphic objects.
	/// </summary>
	public ArrayList Shapes {
		get {
			if (this.shapes == null) {
				this.shapes = new ArrayList();
			}
			return this.shapes;
		}
	}

	internal RecordBuffer DrawingObjectsCollection {
		get {
			if (this.drawingObjects == null) {
				this.drawingObjects = new RecordBuffer();
			}
			return this.drawingObjects;
		}
	}

	internal System.Collections.Generic.List<WorksheetCell> CellList {
		get { return this.cellList; }
	}

	#region Nested Types
	/// <summary>
	/// These are per-row settings held in a RowInfoStore. Clone is shallow, so clones share the
	/// same CellFormat instance in Xf.
	/// </summary>
	internal class RowInfo : ICloneable {
		public static int DefaultHeight = 255;
		public int Height = DefaultHeight;
		public CellFormat Xf;
		public bool Collapsed;
		public bool Toggle;
		public int OutLevel;
		public bool Hidden;

		public RowInfo(Worksheet4 worksheet) {
			this.Xf = worksheet.Workbook.XfTable.GetDefaultCellFormat();
		}

		public object Clone() {
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// These are per-column settings. Width 2340 is the default column width, in the units
	/// StandardWidth divides by 307.2829. Clone is shallow and shares the Xf instance.
	/// </summary>
	internal class ColumnInfo : ICloneable {
		public static int DefaultWidth = 2340;
		public int Width = DefaultWidth;
		public CellFormat Xf;
		public bool Hidden;
		public int OutLevel;
		public bool Collapsed;

		public ColumnInfo(Worksheet4 worksheet) {
			this.Xf = worksheet.Workbook.XfTable.GetDefaultCellFormat();
		}

		public object Clone() {
			return this.MemberwiseClone();
		}
	}
	/// <summary>
	///     Represents the row and column indexes of a cell in the worksheet.
	/// </summary>
	internal struct CellKey {
		public int row;
		public int col;
		public CellKey(int row, int col) {
			this.row = row;
			this.col = col;
		}
		public CellKey Shift(int drow, int dcol) {
			return new CellKey(this.row + drow, this.col + dcol);
		}
	}

	internal struct CellRange {
		public int FirstRow;
		public int LastRow;
		public int FirstColumn;
		public int LastColumn;
		public CellRange(int firstRow, int lastRow, int firstColumn, int lastColumn) {
			this.FirstRow = firstRow;
			this.LastRow = lastRow;
			this.FirstColumn = firstColumn;
			this.LastColumn = lastColumn;
		}
		public CellRange Shift(int drow, int dcol) {
			return new CellRange(this.FirstRow + drow, this.LastRow + drow, this.FirstColumn + dcol, this.LastColumn + dcol);
		}
	}

	internal class RowInfoStore : Worksheet4.SparseList<Worksheet4.RowInfo> {
	}

	internal class ColumnInfoStore : Worksheet4.SparseList<Worksheet4.ColumnInfo> {
	}

	/// <summary>
	/// The list is indexed directly by row or column number, and null marks an index with no entry.
	/// Reads outside the list return null rather than throwing.
	/// </summary>
	internal class SparseList<T> where T : class, ICloneable {

		/// <summary>
		/// Builds a new list of the indexes that hold an entry, in ascending order.
		/// </summary>
		public ICollection<int> Keys {
			get {
				var keys = new List<int>(this.items.Count);
				for (var i = 0; i < this.items.Count; i++) {
					if (this.items[i] != null) {
						keys.Add(i);
					}
				}
				
				return keys;
			}
		}

		public T this[int index] {
			get {
				if (index < 0 || index >= this.items.Count) {
					return null;
				}

				return this.items[index];
			}

			set {
				this.Add(index, value);
			}
		}

		public void Add(int index, T value) {

			// Pads the list with nulls up to the index so the assignment works. A negative index
			// throws.
			for (var i = this.items.Count; i <= index; i++) {
				this.items.Add(null);
			}

			this.items[index] = value;
		}

		private void CloneRange(int startAt, int count) {
			// Clone the shifted elements as they belong to different columns/rows
			for (int i = 0; i < count; i++) {
				T obj = this.items[startAt + i];
				if (obj != null) {
					this.items[startAt + i] = (T)obj.Clone();
				}
			}
		}

		readonly System.Collections.Generic.List<T> items = new System.Collections.Generic.List<T>();

		public void ShiftForward(int startAt, int count) {
			if (startAt < 0 || count <= 0) {
				return;
			}
			for (var i = this.items.Count; i < startAt + count; i++) {
				this.items.Add(null);
			}
			// Duplicates the entries at [startAt, startAt + count) in place, pushing later entries
			// back by count. The list is padded first so GetRange has that many items. The
			// inserted copies are cloned so they do not share objects with the originals.
			this.items.InsertRange(startAt, this.items.GetRange(startAt, count));
			this.CloneRange(startAt, count);
		}

		public void ShiftBackward(int startAt, int count) {
			if (startAt < 0 || count < 1) {
				return;
			}
			// Entries move down by count over the removed span, then the list is trimmed at the
			// end. Only the entries from startAt onward are removed when the span runs past the
			// end of the list.
			for (var i = startAt + count; i < this.items.Count; i++) {
				this.items[i - count] = this.items[i];
			}
			int removeCount = Math.Min(count, Math.Max(0, this.items.Count - startAt));
			this.items.RemoveRange(this.items.Count - removeCount, removeCount);
		}

		internal void CopyRange(int source, int destination, int count) {
			if (source < 0 || destination == source || count < 1) {
				return;
			}
			// Only a forward copy may run past the end, so padding is done only then. A forward
			// copy runs from the last entry to the first and a backward copy from the first to
			// the last, which keeps overlapping copies correct. Copied entries are cloned so the
			// source and destination do not share objects.
			if (destination > source) {
				for (int i = this.items.Count; i < destination + count; i++) {
					this.items.Add(null);
				}
			}
			for (int k = 0; k < count; k++) {
				int i = destination > source ? count - 1 - k : k;
				this.items[destination + i] = this.items[source + i];
			}
			this.CloneRange(destination, count);
		}
	}
	#endregion
}
}
