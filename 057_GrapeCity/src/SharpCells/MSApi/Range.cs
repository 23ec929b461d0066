/*
 * Provides the shared behaviour of a spreadsheet range on top of a few abstract members (bounds,
 * Areas, enumeration, worksheet) that derived range types supply. Text addresses are parsed into
 * rectangles, and GetRange sorts each rectangle into a whole-sheet, single-cell, rows, columns or
 * plain rectangular range. Most style and value properties walk the range's cells and report a
 * common value or a "mixed" marker; setters write every cell. Insert and Delete run one fixed
 * order per area: references in formulas, charts and names are adjusted first, then merges,
 * conditional formats and names, and the stored cells and shapes are moved last. FontImpl,
 * InteriorImpl and BordersImpl are cached per Range instance and read or write through that
 * range's cells or areas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.SharpCells.Implementation;
using GrapeCity.ActiveReports.Core.Export.Excel.Page;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.I;

namespace GrapeCity.SharpCells.MSApi
{
	/// <summary>
	/// Represents a cell, a row, a column, a selection of cells containing one or more contiguous blocks of cells, or a 3-D range.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public abstract class Range
	{
		/// <summary>
		/// Only derived types create ranges; everything below relies on their Row, Column, Width,
		/// Height, Areas and enumerator being consistent with each other.
		/// </summary>
		protected Range()
		{
		}

		#region Abstract Members
		/// <summary>
		/// Returns the range reference.
		/// </summary>
		public abstract string Address(bool rowAbsolute, bool columnAbsolute, ReferenceStyle ReferenceStyle, bool External, Range RelativeTo);

		/// <summary>
		/// Gets the list of areas of the range.
		/// </summary>
		public abstract IList Areas
		{
			// Every area-wise loop in this class walks this list and casts each element to Range,
			// so each entry must be a Range.
			get;
		}

		/// <summary>
		/// Gets the index of the first column of the range.
		/// </summary>
		public abstract int Column
		{
			get;
		}

		/// <summary>
		/// Gets the number of cells in the range.
		/// </summary>
		public abstract int Count
		{
			get;
		}

		/// <summary>
		/// Gets the conditional formats of the range.
		/// </summary>
		public abstract FormatConditions FormatConditions
		{
			get;
		}

		/// <summary>
		/// Gets the number of rows in the range.
		/// </summary>
		public abstract int Height
		{
			get;
		}

		/// <summary>
		/// Gets the index of the first row of the range.
		/// </summary>
		public abstract int Row
		{
			get;
		}

		/// <summary>
		/// Gets the number of columns in the range.
		/// </summary>
		public abstract int Width
		{
			get;
		}

		/// <summary>
		/// Gets the worksheet the range belongs to.
		/// </summary>
		public abstract WorksheetData Worksheet
		{
			get;
		}

		/// <summary>
		/// Returns an enumerator over the cells of the range.
		/// </summary>
		public abstract IEnumerator GetEnumerator();
		#endregion Abstract Members

		#region Internal Methods
		internal static Range Parse(WorkbookData wb, string address, RangeReference.Cell baseCell)
		{
			// Uses the workbook's first worksheet as the context sheet, so an address with no
			// "Sheet!" prefix resolves against that sheet, in A1 style.
			return Parse(wb.Worksheets[0], address, baseCell);
		}

		/// <summary>
		/// Obtain the Range, which describes the given address in the context of a cell.
		/// </summary>
		internal static Range Parse(WorksheetData worksheetData, string address, RangeReference.Cell baseCell, ReferenceStyle rs)
		{
			#region if empty
			// An empty address yields null rather than an exception; callers must allow for a null
			// Range.
			if (address.Length == 0)
			{
				return null;
			}
			#endregion
			#region if start = '='

			// A leading '=' is dropped so formula-style text such as "=A1:B2" parses the same as
			// "A1:B2".
			if (address[0] == '=')
			{
				address = address.Substring(1, address.Length - 1);
			}

			#endregion

			WorkbookData wb = worksheetData.Workbook;
			// The name holder is built once per call and is only used when a part fails to parse
			// as a reference.
			NameHolder nh = new NameHolder(wb);

			// Both ',' and ';' separate areas, so "A1,B2" and "A1;B2" each give two areas and the
			// result becomes a multi-area range.
			string[] adrParts = address.Split(",;".ToCharArray());
			WorksheetData sheet;
			ArrayList arealist = new ArrayList(adrParts.Length);
			foreach (string adr in adrParts)
			{
				string curPart = adr;
				string sheetName;
				#region worksheetData determination
				// Only the text before the first '!' is the sheet name and only the text after it
				// is parsed; any further '!' pieces are ignored.
				if (curPart.IndexOf('!') != -1) // it's a multisheet range
				{
					sheetName = curPart.Split('!')[0];
					curPart = curPart.Split('!')[1];
					sheet = wb.GetWorksheet(sheetName);
				}
				else
				{
					sheet = worksheetData;
					sheetName = sheet.Name;
				}

				#endregion worksheetData determination
				// The bounds start as the whole sheet and each space-separated part narrows them,
				// so the parts are intersected. Example: "A1:C3 B2:D4" gives rows 0..2, cols 0..2,
				// then rows 1..3, cols 1..3, leaving top 1, bottom 2, left 1, right 2.
				int iTop = 0;
				int iBottom = Globals.MaxRowNumber;
				int iLeft = 0;
				int iRight = Globals.MaxColumnNumber;

				string[] areaParts = curPart.Split(' ');

				foreach (string part in areaParts)
				{
					RangeReference areaRef;
					try
					{
						// A part that parses to an empty reference, or fails with FormatException,
						// is looked up as a defined name, and that result (possibly null) is
						// returned for the whole address. Areas parsed before it are discarded.
						areaRef = RangeReference.Parse(part, rs, baseCell);
						if (areaRef.IsEmpty())
							return FindNamedRange(sheetName, part, nh);
						// A single-cell part has no valid second corner, so it is made a one-cell
						// rectangle whose two corners are the same cell before the bounds are
						// narrowed.
						if (!areaRef.Cell2.Col.IsValid && !areaRef.Cell2.Row.IsValid)
							areaRef.Cell2 = areaRef.Cell1;

					}
					catch (FormatException)
					{
						return FindNamedRange(sheetName, part, nh);
					}

					if (areaRef.Cell1.Row.Index > iTop)
						iTop = areaRef.Cell1.Row.Index;
					if (areaRef.Cell2.Row.Index < iBottom)
						iBottom = areaRef.Cell2.Row.Index;
					if (areaRef.Cell1.Col.Index > iLeft)
						iLeft = areaRef.Cell1.Col.Index;
					if (areaRef.Cell2.Col.Index < iRight)
						iRight = areaRef.Cell2.Col.Index;

					// After each part, inverted bounds are put back in order by swapping them, so
					// the rectangle passed on always has top <= bottom and left <= right.
					if (iBottom < iTop)
					{
						SwapInt(ref iBottom, ref iTop);
					}

					if (iRight < iLeft)
					{
						SwapInt(ref iRight, ref iLeft);
					}
				}

				if (iBottom < iTop || iRight < iLeft)
					throw new ArgumentException(string.Format(
						CultureInfo.InvariantCulture, ResourceHelpers.GetString("InvalidFormat"), "Range. Address: " + address));

				// The rectangle is interpreted relative to baseCell: the internal GetRange
				// overload adds the base cell's row and column to all four bounds before choosing
				// the range type.
				arealist.Add(GetRange(sheet, iTop, iLeft, iBottom, iRight, baseCell));

			}

			// One area is returned as that range itself; two or more are wrapped together in a
			// MultiAreaRange in the order they were written.
			switch (arealist.Count)
			{
				case 0:
					return null;
				case 1:
					return (Range)arealist[0];
				default:
					return new MultiAreaRange(arealist);
			}
		}

		internal static Range FindNamedRange(
			string sheetName, string s2, NameHolder wbn)
		{
			// A name matches when it is scoped to the requested sheet, or when the range it refers
			// to lies on that sheet; in any other case the lookup yields null.
			if (wbn.Contains(s2))
			{
				Name nm = wbn[s2];
				if (nm.SheetName.Length > 0 && nm.SheetName == sheetName
					|| nm.RefersToRange != null && nm.RefersToRange.Worksheet.Name == sheetName)
				{
					return nm.RefersToRange;
				}
			}
			return null;
		}

		internal static Range Parse(WorksheetData worksheetData, string address, RangeReference.Cell baseCell)
		{
			// The three-argument overload always parses in A1 reference style.
			return Parse(worksheetData, address, baseCell, ReferenceStyle.A1);
		}

		/// <summary>
		/// Exchanges the two integers through their references; Parse uses it to reorder inverted
		/// bounds.
		/// </summary>
		private static void SwapInt(ref int a, ref int b)
		{
			int temp = a;
			a = b;
			b = temp;
		}

		/// <summary>
		/// Returns a <see cref="Range"/> object that represents a range of cells.
		/// </summary>
		internal static Range GetRange(WorksheetData ws, int t, int l, int b, int r, RangeReference.Cell baseCell)
		{
			// Shifts all four bounds by the base cell. Example: base row 3, col 2 and t=1, l=0,
			// b=2, r=1 give rows 4..5, cols 2..3.
			return GetRange(ws, t + baseCell.Row.Index, l + baseCell.Col.Index, b + baseCell.Row.Index, r + baseCell.Col.Index);
		}

		/// <summary>
		/// Returns a <see cref="Range"/> object that represents a range of cells.
		/// </summary>
		public static Range GetRange(WorksheetData ws, int t, int l, int b, int r)
		{
			// The order of these tests decides the type. A full-sheet rectangle, or all four
			// bounds -1, gives a WorksheetRange; a 1x1 rectangle gives SingleRange; full-width
			// rows give RowsRange; full-height columns give ColumnsRange; anything else gives
			// AbstractRange. Example: (t=5, l=0, b=7, r=MaxColumnNumber) gives RowsRange over rows
			// 5..7.
			if ((l == 0 && r == Globals.MaxColumnNumber && t == 0 && b == Globals.MaxRowNumber) ||
				(l == -1 && r == -1 && t == -1 && b == -1))
			{
				return new WorksheetRange(ws);
			}
			// One Cell
			else if (l == r && t == b)
			{
				return new SingleRange(ws, t, l);
			}
			// Rows
			else if ((l == 0 && r == Globals.MaxColumnNumber) || (l == -1 && r == -1))
			{
				return new RowsRange(ws, t, b);
			}
			// Column
			else if ((t == 0 && b == Globals.MaxRowNumber) || (t == -1 && b == -1))
			{
				return new ColumnsRange(ws, l, r);
			}
			else
			{
				return new AbstractRange(ws, t, l, b, r);
			}
		}

		#endregion Internal Methods

		#region Public Properties

		/// <summary>
		/// Returns an IFont object that represents the font of the specified object.
		/// </summary>
		private FontImpl font;

		public virtual bool AllowEdit
		{
			// Editing is allowed exactly when the owning worksheet does not protect its contents.
			get { return !Worksheet.ProtectContents; }
		}

		/// <summary>
		/// Returns borders of range.
		/// </summary>
		private BordersImpl borders;

		public virtual GrapeCity.SharpCells.Implementation.IBorders Borders
		{
			get
			{
				// The borders wrapper is created on first use and then reused by this Range
				// instance.
				if (borders == null)
					borders = new BordersImpl(this);
				return borders;
			}
		}

		/// <summary>
		/// Returns a <see cref="Range"/> object that represents all the cells on the worksheet (not just the cells that are currently in use).
		/// </summary>
		public virtual Range Cells
		{
			get
			{
				// Returns the range itself, not a range over the whole sheet.
				return this;
			}
		}

		/// <summary>
		/// Gets or sets width of the range.
		/// </summary>
		public virtual double ColumnWidth
		{
			get
			{
				// Column width is read and written through the entire-column range built from this
				// range's areas.
				return EntireColumn.ColumnWidth;
			}
			set
			{
				EntireColumn.ColumnWidth = value;
			}
		}

		/// <summary>
		/// Returns a <see cref="Range"/> object that represents the columns in the specified range.
		/// </summary>
		public virtual Range Columns
		{
			get
			{
				// A new wrapper object is built on each access.
				return new MultipleColumnsRange(this);
			}
		}

		/// <summary>
		/// Returns a <see cref="Range"/> object that represents the current region.
		/// </summary>
		public virtual Range CurrentRegion
		{
			get
			{
				// The bounds start inverted (min at the maximum, max at 0) so the first area
				// always replaces them; the result is the bounding box of all areas.
				int minRow = Globals.MaxRowNumber;
				int maxRow = 0;
				int minCol = Globals.MaxColumnNumber;
				int maxCol = 0;

				foreach (Range r in Areas)
				{
					if (r.Row < minRow)
					{
						minRow = r.Row;
					}

					if (r.Row + r.Height - 1 > maxRow)
					{
						maxRow = r.Row + r.Height - 1;
					}

					if (r.Column < minCol)
					{
						minCol = r.Column;
					}

					if (r.Column + r.Width - 1 > maxCol)
					{
						maxCol = r.Column + r.Width - 1;
					}
				}

				// The box then grows outward one row or column at a time while the next row or
				// column holds any cell with a non-null value anywhere on the sheet. Example: a
				// box over rows 4..5 where row 3 has a value and row 2 has none grows to start at
				// row 3.
				while (!RowIsEmpty(minRow - 1))
				{
					--minRow;
				}

				while (!RowIsEmpty(maxRow + 1))
				{
					++maxRow;
				}

				while (!ColumnIsEmpty(minCol - 1))
				{
					--minCol;
				}

				while (!ColumnIsEmpty(maxCol + 1))
				{
					++maxCol;
				}

				// The grown box goes through GetRange, so a region that reaches full width or
				// height comes back as a rows, columns or whole-sheet range.
				return GetRange(Worksheet, minRow, minCol, maxRow, maxCol);
			}
		}

		/// <summary>
		/// Gets the range that covers the used area of the specified worksheet.
		/// </summary>
		/// <param name="worksheet">worksheet</param>
		/// <returns>Range that represents used area of worksheet.</returns>
		public static Range UsedRange(WorksheetData worksheet)
		{
			// Starts from inverted bounds, so with no stored rows GetRange receives top
			// MaxRowNumber, left MaxColumnNumber, bottom 0, right 0.
			int minRow = Globals.MaxRowNumber;
			int maxRow = 0;
			int minCol = Globals.MaxColumnNumber;
			int maxCol = 0;

			// Every row index below MaxRowsCount is probed; any stored row counts, and any stored
			// cell key widens the column bounds, whether or not the cell has a value.
			for (int i = 0; i < Globals.MaxRowsCount; i++)
			{
				SortedList<int, Cell> row = worksheet.GetRow(i);
				if (row != null)
				{
					if (i < minRow)
					{
						minRow = i;
					}

					if (i > maxRow)
					{
						maxRow = i;
					}

					foreach (KeyValuePair<int, Cell> pair in row)
					{
						int j = pair.Key;

						if (j < minCol)
						{
							minCol = j;
						}

						if (j > maxCol)
						{
							maxCol = j;
						}
					}
				}
			}

			return GetRange(worksheet, minRow, minCol, maxRow, maxCol);
		}

		private bool RowIsEmpty(int rowIndex)
		{
			// Indices below 0 or at or above MaxRowNumber count as empty, which stops
			// CurrentRegion's upward and downward growth at the sheet edges.
			if (rowIndex < 0)
			{
				return true;
			}

			if (rowIndex >= Globals.MaxRowNumber)
			{
				return true;
			}

			SortedList<int, Cell> row = Worksheet.GetRow(rowIndex);
			if (row == null)
			{
				return true;
			}

			if (row.Count == 0)
			{
				return true;
			}

			// A row counts as non-empty only when at least one of its stored cells has a non-null
			// Value; cells that hold only formatting do not count.
			foreach (Cell cell in row.Values)
			{
				if (cell.Value != null)
				{
					return false;
				}
			}

			return true;
		}

		private bool ColumnIsEmpty(int columnIndex)
		{
			// Indices below 0 or above MaxColumnNumber count as empty, which stops CurrentRegion's
			// sideways growth.
			if (columnIndex < 0)
			{
				return true;
			}

			if (columnIndex > Globals.MaxColumnNumber)
			{
				return true;
			}

			// Every stored row is checked, so a value in this column in any row of the sheet makes
			// the column non-empty.
			foreach (SortedList<int, Cell> row in Worksheet.InternalRows)
			{
				Cell cell;
				if (row.TryGetValue(columnIndex, out cell) && cell != null && cell.Value != null)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns an IFont object that represents the font of the specified object.
		/// </summary>
		public virtual GrapeCity.SharpCells.Implementation.IFont Font
		{
			get
			{
				// The font wrapper is created on first use and reused for later reads and writes
				// of this Range instance.
				if (font == null)
				{
					font = new FontImpl(this);
				}
				return font;
			}
		}

		internal void Insert(ShiftDirection shift, bool copyOrigin, bool onlyShiftRange, bool skipShift)
		{
			// Each area is handled completely, with references updated and then cells moved,
			// before the next area is started.
			foreach (Range range in Areas)
			{
				//Insert 3d references
				Insert3dReferences(shift, range);

				// When onlyShiftRange is set, merged areas are left untouched.
				if (!onlyShiftRange)
				{
					//Update mergings
					UpdateAllMergings(shift, range);
				}
				//Update formulas
				UpdateAllFormulas(shift, range);

				//Update conditional formattings
				UpdateAllConditionalFormattings(shift, range, copyOrigin);

				//Update names
				UpdateAllNames(shift, range);

				// With skipShift set, only references, merges, conditional formats and names
				// change and no cell or shape moves. Up and Left directions never move cells here;
				// they go to Delete.
				if (!skipShift)
				{
					//Shift!
					switch (shift)
					{
						case ShiftDirection.Down:
							ShiftToDown(range, copyOrigin, onlyShiftRange);
							break;

						case ShiftDirection.Right:
							ShiftToRight(range, copyOrigin, onlyShiftRange);
							break;
						default:
							break;
					}
				}
			}
		}

		internal void Insert(ShiftDirection shift, bool copyOrigin, bool onlyShiftRange)
		{
			// Convenience overload that always performs the physical shift.
			Insert(shift, copyOrigin, onlyShiftRange, false);
		}

		#region All references to concrete range(s) are moving as well, if those cells have been deleted or inserted.

		private void Insert3dReferences(ShiftDirection shift, Range range)
		{
			// The inserted block is described as one rectangle from the area's top-left to its
			// bottom-right cell, and every update below receives the same rectangle.
			RangeReference cr = range.CellReference;
			WorkbookData wb = Worksheet.Workbook;

			//Insert formulas
			foreach (WorksheetData ws in wb.Worksheets)
			{
				// Formula cells on every worksheet of the workbook are visited, not just this
				// sheet, and each is told which sheet the insert happened on.
				foreach (Cell cell in ws.FormulaCells)
				{
					cell.FormulaInternal.Insert3d(cr, shift, Worksheet);
				}
			}

			//Update charts
			foreach (Chart chart in wb.Charts)
			{
				foreach (ChartSeries cs in chart.SeriesCollection())
				{
					// A chart series may lack any of its three formulas; only the ones present are
					// updated.
					if (cs.NumberFormula != null)
					{
						cs.NumberFormula.Insert3d(cr, shift, Worksheet);
					}

					if (cs.FirstFormula != null)
					{
						cs.FirstFormula.Insert3d(cr, shift, Worksheet);
					}

					if (cs.SecondFormula != null)
					{
						cs.SecondFormula.Insert3d(cr, shift, Worksheet);
					}
				}
			}

			//Insert names
			foreach (DictionaryEntry de in wb.Names)
			{
				((DefinedName)de.Value).Formula.Insert3d(cr, shift, Worksheet);
			}
		}

		private void Delete3dReferences(ShiftDirection shift, Range range)
		{
			// Mirrors Insert3dReferences for deletion: the same three kinds of holders are
			// visited, but Delete3d is called with the deleted rectangle.
			RangeReference delRange = range.CellReference;
			WorkbookData wb = Worksheet.Workbook;

			//Update formulas
			foreach (WorksheetData ws in wb.Worksheets)
			{
				foreach (Cell cell in ws.FormulaCells)
				{
					cell.FormulaInternal.Delete3d(delRange, shift, Worksheet);
				}
			}

			//Update charts
			foreach (Chart chart in wb.Charts)
			{
				foreach (ChartSeries cs in chart.SeriesCollection())
				{
					if (cs.NumberFormula != null)
					{
						cs.NumberFormula.Delete3d(delRange, shift, Worksheet);
					}

					if (cs.FirstFormula != null)
					{
						cs.FirstFormula.Delete3d(delRange, shift, Worksheet);
					}

					if (cs.SecondFormula != null)
					{
						cs.SecondFormula.Delete3d(delRange, shift, Worksheet);
					}
				}
			}

			//Update names
			foreach (DictionaryEntry de in wb.Names)
			{
				((DefinedName)de.Value).Formula.Delete3d(delRange, shift, Worksheet);
			}
		}
		#endregion
		#endregion Public Properties

		#region Private Methods

		#region InsertRange and Delete concrete range
		/// <summary>
		/// Move all names.
		/// </summary>
		/// <param name="shift">Direction to move.</param>
		/// <param name="range">Range of changes.</param>
		private void UpdateAllNames(ShiftDirection shift, Range range)
		{
			// Only names whose target range lies on this worksheet (compared by sheet name) get
			// their formula moved; names with no target range are skipped.
			RangeReference changes = range.CellReference;

			NameHolder nh = new NameHolder(Worksheet.Workbook);
			foreach (DictionaryEntry de in nh)
			{
				Name name = (Name)de.Value;
				if (name.RefersToRange != null && name.RefersToRange.Worksheet.Name == this.Worksheet.Name)
				{
					name.UpdateFormula(shift, changes);
				}
			}
		}

		/// <summary>
		/// Move all mergings.
		/// </summary>
		/// <param name="shift">Direction to move.</param>
		/// <param name="range">Range of changes.</param>
		private void UpdateAllMergings(ShiftDirection shift, Range range)
		{
			// Changes are collected and applied only after the walk, so MergedAreas is not changed
			// while it is being enumerated.
			Dictionary<WorksheetData.CellAddress, WorksheetData.AreaAddress> newList = new Dictionary<WorksheetData.CellAddress, WorksheetData.AreaAddress>();
			Dictionary<WorksheetData.CellAddress, WorksheetData.AreaAddress> deleteList = new Dictionary<WorksheetData.CellAddress, WorksheetData.AreaAddress>();
			foreach (KeyValuePair<WorksheetData.CellAddress, WorksheetData.AreaAddress> cell in Worksheet.MergedAreas)
			{
				WorksheetData.CellAddress ca = cell.Key;
				WorksheetData.AreaAddress aa = cell.Value;
				switch (shift)
				{
					case ShiftDirection.Down:
						// For a downward insert, a merge starting at or after range.Row and
						// inside the range's columns is moved down by Height. A merge that only
						// partly overlaps those columns is removed, because moving it would split
						// it.
						if (aa.FirstRow >= range.Row)
						{
							if (aa.FirstColumn >= range.Column && aa.LastColumn < (range.Column + range.Width))
							{
								deleteList.Add(ca, aa);
								newList.Add(ca.Shift(range.Height, 0), aa.Shift(range.Height, 0));
							}
							else if ((aa.FirstColumn < range.Column &&
									  aa.LastColumn > range.Column + range.Width - 1) ||  //o
									 (aa.FirstColumn < range.Column &&
									  aa.LastColumn <= range.Column + range.Width - 1) || // p
									 (aa.FirstColumn >= range.Column &&
									  aa.LastColumn > range.Column + range.Width - 1) // a
									 )
							{
								deleteList.Add(ca, aa);
							}
						}


						break;

					case ShiftDirection.Left:
						// For a leftward delete only merges starting right of the deleted columns
						// are considered. Those within the range's rows move left by Width, and
						// the rest are removed. Example: deleting columns 2..4 moves a merge at
						// columns 6..7 to 3..4.
						if (aa.FirstColumn >= range.Column + range.Width)
						{
							if (aa.FirstRow >= range.Row && aa.LastRow < (range.Row + range.Height))
							{
								deleteList.Add(ca, aa);
								newList.Add(ca.Shift(0, -range.Width), aa.Shift(0, -range.Width));
							}
							else if ((aa.FirstRow < range.Row &&
									  aa.LastRow > range.Row + range.Height - 1) ||  //o
									 (aa.FirstRow < range.Row &&
									  aa.LastRow <= range.Row + range.Height - 1) || // p
									 (aa.FirstRow >= range.Row &&
									  aa.LastRow > range.Row + range.Height - 1) // a
									 )
							{
								deleteList.Add(ca, aa);
							}
						}
						break;
					case ShiftDirection.Right:

						// For a rightward insert, merges starting at or right of range.Column that
						// lie within the range's rows move right by Width; the others that start
						// there are removed.
						if (aa.FirstColumn >= range.Column)
						{
							if (aa.FirstRow >= range.Row && aa.LastRow < (range.Row + range.Height))
							{
								deleteList.Add(ca, aa);
								newList.Add(ca.Shift(0, range.Width), aa.Shift(0, range.Width));
							}
							else if ((aa.FirstRow < range.Row &&
									  aa.LastRow > range.Row + range.Height - 1) ||  //o
									 (aa.FirstRow < range.Row &&
									  aa.LastRow <= range.Row + range.Height - 1) || // p
									 (aa.FirstRow >= range.Row &&
									  aa.LastRow > range.Row + range.Height - 1) // a
									 )
							{
								deleteList.Add(ca, aa);
							}
						}
						break;
					case ShiftDirection.Up:
						// For an upward delete, a merge starting at or after range.Row and lying
						// within the columns moves up by Height, unless it starts inside the
						// deleted band, in which case it is removed.
						if (aa.FirstRow >= range.Row)
						{
							if (aa.FirstColumn >= range.Column && aa.LastColumn < range.Column + range.Width)
							{
								deleteList.Add(ca, aa);
								if (aa.FirstRow >= range.Row + range.Height)
									newList.Add(ca.Shift(-range.Height, 0), aa.Shift(-range.Height, 0));
							}
							else if ((aa.FirstColumn < range.Column &&
									  aa.LastColumn > range.Column + range.Width - 1) ||  //o
									 (aa.FirstColumn < range.Column &&
									  aa.LastColumn <= range.Column + range.Width - 1) || // p
									 (aa.FirstColumn >= range.Column &&
									  aa.LastColumn > range.Column + range.Width - 1) // a
									 )
							{
								deleteList.Add(ca, aa);
							}
						}
						break;

					default:
						break;
				}
			}

			// All removals happen before any additions, so a moved merge can take a key that an
			// old merge held before the move.
			foreach (KeyValuePair<WorksheetData.CellAddress, WorksheetData.AreaAddress> pair in deleteList)
			{
				Worksheet.MergedAreas.Remove(pair.Key);
			}

			foreach (KeyValuePair<WorksheetData.CellAddress, WorksheetData.AreaAddress> pair in newList)
			{
				Worksheet.MergedAreas.Add(pair.Key, pair.Value);
			}
		}

		/// <summary>
		/// Updates all conditions within the worksheet.
		/// </summary>
		/// <param name="shift">Shift direction</param>
		/// <param name="range">Shifting range</param>
		/// <param name="copyFormatting">If shifting down then shift range will have the same formatting as the cell above it</param>
		private void UpdateAllConditionalFormattings(ShiftDirection shift, Range range, bool copyFormatting)
		{
			ArrayList forDelete = new ArrayList();
			// Each conditional format has its formulas adjusted and its locations recomputed. For
			// Up and Left only Formula1 goes through Delete; for Down and Right both formulas go
			// through Insert.
			foreach (FormatCondition fc in Worksheet.FormatConditions)
			{
				//Update conditional formatting formulas
				foreach (Condition condition in fc.Conditions)
				{
					switch (shift)
					{
						case ShiftDirection.Up:
						case ShiftDirection.Left:
							condition.Formula1.Delete(range.CellReference, shift);
							break;
						case ShiftDirection.Down:
						case ShiftDirection.Right:
							condition.Formula1.Insert(range.CellReference, shift);
							condition.Formula2.Insert(range.CellReference, shift);
							break;
					}
				}
				// Update conditional formatting location
				ArrayList newLocationList = new ArrayList();
				foreach (RangeReference location in fc.Locations)
				{
					// One old location may map to zero, one or several new locations, so the
					// results are gathered into a fresh list.
					newLocationList.AddRange(UpdateLocation(location, shift, range.CellReference, copyFormatting));
				}

				// Delete fromatting condition if location is empty
				if (newLocationList.Count == 0)
				{
					forDelete.Add(fc);
				}
				else
				{
					fc.Locations.Clear();
					fc.Locations.AddRange(newLocationList);
				}
			}

			foreach (FormatCondition fc in forDelete)
			{
				Worksheet.FormatConditions.Remove(fc);
			}
		}

		/// <summary>
		/// Sends the location to the Utils helper for the direction; an unknown direction returns
		/// an empty list, which makes the caller drop that location.
		/// </summary>
		private ArrayList UpdateLocation(RangeReference location, ShiftDirection shift, RangeReference changes, bool copyFormatting)
		{
			ArrayList res = new ArrayList();
			switch (shift)
			{
				case ShiftDirection.Down:
					{
						res = Utils.UpdateLocationDown(changes, location);
					}
					break;
				case ShiftDirection.Up:
					{
						res = Utils.UpdateLocationUp(changes, location);
					}
					break;
				case ShiftDirection.Right:
					{
						res = Utils.UpdateLocationRight(changes, location);
					}
					break;
				case ShiftDirection.Left:
					{
						res = Utils.UpdateLocationLeft(changes, location);
					}
					break;
				default:
					break;
			}
			return res;
		}

		/// <summary>
		/// Update all formulas.
		/// </summary>
		/// <param name="shift">Direction to update.</param>
		/// <param name="range">Range of changes.</param>
		private void UpdateAllFormulas(ShiftDirection shift, Range range)
		{
			RangeReference changes = range.CellReference;
			// Only formula cells on this worksheet are adjusted here; references from other sheets
			// are handled by the 3-D update methods.
			foreach (Cell cell in Worksheet.FormulaCells)
			{
				switch (shift)
				{
					case ShiftDirection.Down:
					case ShiftDirection.Right:
						cell.FormulaInternal.Insert(changes, shift);
						break;
					case ShiftDirection.Up:
					case ShiftDirection.Left:
						cell.FormulaInternal.Delete(changes, shift);
						break;
				}
			}
		}

		private static void ColumnShiftUp(Range range, int column)
		{
			// Handles one column of an upward delete: cells below the deleted band move up by
			// Height, and cells inside the band are dropped.
			WorksheetData ws = range.Worksheet;

			int row = range.Row;
			int height = range.Height;

			ArrayList cells = new ArrayList();
			List<int> delKeys = new List<int>();

			foreach (KeyValuePair<int, SortedList<int, Cell>> dummy in ws.rows)
			{
				int key = dummy.Key;
				// Example: range.Row 5, Height 2 (rows 5..6). A cell in row 9 becomes row 7, cells
				// in rows 5 and 6 are removed, and rows above 5 are untouched.
				int shift = key - height;
				Cell cell = ws.GetCell(key, column, false);
				if (cell != null && key >= row + height)
				{
					dummy.Value.Remove(column);
					// Shift receives the target row and column; the moved cells are held in a list
					// and written back only after the walk over ws.rows ends.
					cells.Add(cell.Shift(shift, column));
				}
				else if (cell != null && key >= row)
				{
					dummy.Value.Remove(column);
					// A row left empty by removing a band cell is noted and removed afterwards, so
					// no empty row remains stored.
					if (dummy.Value.Count == 0)
						delKeys.Add(dummy.Key);
				}
			}

			for (int i = 0; i < cells.Count; i++)
			{
				ws.Add((Cell)cells[i]);
			}

			for (int i = 0; i < delKeys.Count; i++)
			{
				ws.rows.Remove(delKeys[i]);
			}
		}

		private static void ColumnShiftDown(Range range, int column, bool copyOrigin, bool onlyShiftRange)
		{
			// Handles one column of a downward insert: every cell at or below range.Row moves down
			// by Height.
			WorksheetData ws = range.Worksheet;

			int row = range.Row;

			int height = range.Height;

			ArrayList cells = new ArrayList();

			foreach (KeyValuePair<int, SortedList<int, Cell>> dummy in ws.rows)
			{
				int key = dummy.Key;

				// With onlyShiftRange, the walk stops at the first row key at or past the band's
				// end, and rows met after it in enumeration order stay where they are.
				if (onlyShiftRange && key >= row + height)
				{
					break;
				}

				int shift = key + height;

				Cell cell = ws.GetCell(key, column, false);

				if (cell != null && key >= row)
				{
					dummy.Value.Remove(column);

					// With copyOrigin, a cell inside the band is written back in place and a clone
					// is moved down, so the band keeps its content and the copy fills the shifted
					// position.
					if (copyOrigin && key >= row && key < row + height)
					{
						Cell copy = cell.Clone();
						cells.Add(cell);
						cells.Add(copy.Shift(shift, column));
					}
					else
					{
						cells.Add(cell.Shift(shift, column));
					}
				}
			}

			// Moved cells are written back only after the walk over ws.rows is over.
			for (int i = 0; i < cells.Count; i++)
			{
				ws.Add((Cell)cells[i]);
			}
		}

		private static void RowShiftToLeft(Range range, int rowNumber)
		{
			WorksheetData ws = range.Worksheet;

			// The row is rebuilt: cells left of the deleted columns keep their keys, cells inside
			// the deleted columns are dropped, and cells right of them move left by Width.
			SortedList<int, Cell> newRow = new SortedList<int, Cell>();

			if (ws.rows.ContainsKey(rowNumber))
			{
				foreach (KeyValuePair<int, Cell> dummy in ws.rows[rowNumber])
				{
					int column = dummy.Key;

					if (column < range.Column)
					{
						newRow.Add(dummy.Key, dummy.Value);
					}
					else if (column >= range.Column + range.Width)
					{
						Cell cell = dummy.Value;

						// Example: deleting columns 2..4 (Width 3) moves a cell at column 7 to
						// column 4 under both its row key and its own position.
						newRow.Add(column - range.Width, cell.Shift(cell.Row, cell.Column - range.Width));
					}
				}

				ws.rows.Remove(rowNumber);
				ws.rows.Add(rowNumber, newRow);
			}
		}

		private static void RowShiftToRight(Range range, int row, bool copyOrigin, bool onlyShiftRange)
		{
			WorksheetData ws = range.Worksheet;

			int column = range.Column;
			int width = range.Width;

			// The row must exist; ShiftToRight calls this only for rows present in ws.rows.
			SortedList<int, Cell> oldRow = ws.rows[row];

			SortedList<int, Cell> newRow = new SortedList<int, Cell>();

			foreach (KeyValuePair<int, Cell> dummy in oldRow)
			{
				int key = dummy.Key;
				// With onlyShiftRange, cells with keys greater than column + width keep their
				// position. If a moved cell already took that key, the original cell replaces it.
				if (onlyShiftRange && key > column + width)
				{
					if (!newRow.ContainsKey(dummy.Key))
					{
						newRow.Add(dummy.Key, dummy.Value);
					}
					else
					{
						newRow[dummy.Key] = dummy.Value;
					}
					continue;
				}
				// Example: column 3, width 2. A cell at key 4 moves to 6, and a cell at key 1
				// stays at 1.
				int shift = key + width;
				if (column <= key)
				{
					Cell cell = dummy.Value;

					// With copyOrigin, a clone of each cell inside the band stays at its original
					// key, and the original cell moves right.
					if (copyOrigin && key >= column && key < column + width)
					{
						Cell copy = cell.Clone();
						newRow.Add(dummy.Key, copy);
					}

					newRow.Add(shift, cell.Shift(row, shift));
				}
				else
				{
					newRow.Add(dummy.Key, dummy.Value);
				}
			}

			ws.rows.Remove(row);
			ws.rows.Add(row, newRow);
		}

		#endregion InsertRange and Delete concrete range

		public void CopyStyle(Range origin)
		{
			// Style comes only from the origin's top-left cell; when that cell is not stored,
			// nothing changes.
			Cell from = origin.Worksheet.GetCell(origin.Row, origin.Column);
			if (from == null)
			{
				return;
			}

			foreach (Range range in Areas)
			{
				WorksheetData ws = range.Worksheet;

				for (int r = range.Row; r < range.Row + range.Height; r++)
				{
					for (int c = range.Column; c < range.Column + range.Width; c++)
					{
						Cell cell = ws.GetCell(r, c);
						if (cell != null)
						{
							// Each target cell gets its own CellXf instance built from the source,
							// instead of sharing the source object.
							cell.CellXf = new CellXf(from.CellXf);
						}
					}
				}
			}
		}
		#endregion Private Methods

		#region Public Methods
		/// <summary>
		/// Clears the specified range.
		/// </summary>
		public void Clear()
		{
			// Merges are removed before the cells are reset, so the cleared area no longer has
			// merged cells.
			Unmerge();
			foreach (Range range in Areas)
			{
				WorksheetData ws = range.Worksheet;

				for (int r = range.Row; r < range.Row + range.Height; r++)
				{
					for (int c = range.Column; c < range.Column + range.Width; c++)
					{
						Cell cell = ws.GetCell(r, c);
						if (cell != null)
						{
							// Each stored cell gets a fresh format from the workbook's XF table
							// and a null value; positions where GetCell returns null are skipped.
							cell.CellXf = range.Worksheet.Workbook.XfTable.CreateCellXf();
							cell.Value = null;
						}
					}
				}
			}
		}

		public void RemoveStyle()
		{
			// Resets formatting to a fresh XF for stored cells, leaving values in place.
			foreach (Range range in Areas)
			{
				WorksheetData ws = range.Worksheet;

				for (int r = range.Row; r < range.Row + range.Height; r++)
				{
					for (int c = range.Column; c < range.Column + range.Width; c++)
					{
						//Except first cell (we should keep border).
						if (r != range.Row || c != range.Column)
						{
							Cell cell = ws.GetCell(r, c);
							if (cell != null)
							{
								cell.CellXf = range.Worksheet.Workbook.XfTable.CreateCellXf();
							}
						}
					}
				}
			}
		}
		#endregion Public Methods

		#region Methods that change worksheet
		#region Delete
		#region Delete concrete range
		private static void DeleteToLeft(Range range)
		{
			WorksheetData ws = range.Worksheet;

			// Each row of the range is rebuilt, shifting cells left over the deleted columns.
			for (int r = range.Row; r < range.Row + range.Height; r++)
			{
				RowShiftToLeft(range, r);
			}


			foreach (ShapeHelper sh in ws.ShapeHelpers)
			{
				// Only shapes lying wholly within the range's rows are moved. Shapes right of the
				// deleted columns move left by Width. Shapes that start inside the deleted columns
				// and reach at least the last deleted column are pulled left to start at
				// range.Column. Example: deleting columns 2..4 moves a shape at 3..6 by 1 to 2..5.
				if (sh.FirstRow >= range.Row && sh.LastRow < (range.Row + range.Height))
				{
					if (sh.FirstColumn >= range.Column + range.Width)
					{
						sh.FirstColumn -= (ushort)range.Width;
						sh.LastColumn -= (ushort)range.Width;
					}
					else if (sh.FirstColumn >= range.Column &&
							 sh.FirstColumn <= range.Column + range.Width - 1 &&
							 sh.LastColumn >= range.Column + range.Width - 1)
					{
						int shift = sh.FirstColumn - range.Column;
						sh.FirstColumn -= (ushort)shift;
						sh.LastColumn -= (ushort)shift;
					}
				}
			}
		}

		private static void ShiftToRight(Range range, bool copyOrigin, bool onlyShiftRange)
		{
			WorksheetData ws = range.Worksheet;

			// Rows with no stored cells are skipped, because RowShiftToRight expects the row to
			// exist.
			for (int r = range.Row; r < range.Row + range.Height; r++)
			{
				if (ws.rows.ContainsKey(r))
				{
					RowShiftToRight(range, r, copyOrigin, onlyShiftRange);
				}
			}

			foreach (ShapeHelper sh in ws.ShapeHelpers)
			{
				// Shapes that start at or right of range.Column and lie wholly within the range's
				// rows move right by Width.
				if (sh.FirstColumn >= range.Column &&
					sh.FirstRow >= range.Row &&
					sh.LastRow <= range.Row + range.Height - 1)
				{
					sh.FirstColumn += (ushort)range.Width;
					sh.LastColumn += (ushort)range.Width;
				}
			}
		}

		private static void DeleteToUp(Range range)
		{
			WorksheetData ws = range.Worksheet;

			// Each column of the range is shifted up separately over the deleted band.
			for (int i = range.Column; i < range.Column + range.Width; i++)
			{
				ColumnShiftUp(range, i);
			}

			foreach (ShapeHelper sh in ws.ShapeHelpers)
			{
				// Only shapes lying wholly within the range's columns are moved. Shapes below the
				// band move up by Height, and shapes that start inside the band and reach at least
				// its last row are pulled up to start at range.Row.
				if (sh.FirstColumn >= range.Column && sh.LastColumn < (range.Column + range.Width))
				{
					if (sh.FirstRow >= range.Row + range.Height)
					{
						sh.FirstRow -= (ushort)range.Height;
						sh.LastRow -= (ushort)range.Height;
					}
					else if (sh.FirstRow >= range.Row &&
							 sh.FirstRow <= range.Row + range.Height - 1 &&
							 sh.LastRow >= range.Row + range.Height - 1)
					{
						int shift = sh.FirstRow - range.Row;
						sh.FirstRow -= (ushort)shift;
						sh.LastRow -= (ushort)shift;
					}
				}
			}
		}

		private static void ShiftToDown(Range range, bool copyOrigin, bool onlyShiftRange)
		{
			WorksheetData ws = range.Worksheet;
			// Before anything moves, the last Height rows of the sheet are checked in the range's
			// columns. A stored cell there would be pushed past the last row, so the insert is
			// refused with ArgumentOutOfRangeException. Example: Height 2 checks rows MaxRowNumber
			// and MaxRowNumber-1.
			for (int i = Globals.MaxRowNumber; i > Globals.MaxRowNumber - range.Height; i--)
			{
				if (ws.rows.ContainsKey(i))
				{
					SortedList<int, Cell> curRow = ws.rows[i];
					for (int j = range.Column; j < range.Column + range.Width; j++)
					{
						if (curRow.ContainsKey(j))
						{
							throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, ResourceHelpers.GetString("ShiftRange"), range.Address(true, true, ReferenceStyle.A1, true, null)));
						}
					}
				}
			}

			foreach (ShapeHelper sh in ws.ShapeHelpers)
			{
				// Shapes that start at or below range.Row and lie wholly within the range's
				// columns move down by Height.
				if (sh.FirstRow >= range.Row &&
					sh.FirstColumn >= range.Column &&
					sh.LastColumn <= range.Column + range.Width - 1)
				{
					sh.FirstRow += (ushort)range.Height;
					sh.LastRow += (ushort)range.Height;
				}
			}

			for (int i = range.Column; i < range.Column + range.Width; i++)
			{
				ColumnShiftDown(range, i, copyOrigin, onlyShiftRange);
			}
		}
		#endregion Delete concrete range

		internal void Delete(ShiftDirection shift)
		{
			// Per area, references, merges, formulas, conditional formats and names are updated
			// before the cells move; unlike Insert, no step can be skipped. Only Up and Left move
			// cells.
			foreach (Range range in Areas)
			{
				//Update formulas
				Delete3dReferences(shift, range);

				//Update mergings
				UpdateAllMergings(shift, range);

				UpdateAllFormulas(shift, range);

				//Update conditional formattings
				UpdateAllConditionalFormattings(shift, range, false);

				//Update names
				UpdateAllNames(shift, range);

				//Shift
				switch (shift)
				{
					case ShiftDirection.Up:
						DeleteToUp(range);
						break;

					case ShiftDirection.Left:
						DeleteToLeft(range);
						break;
					default:
						break;
				}
			}
		}
		#endregion Delete

		#region General members
		/// <summary>
		/// Gets or sets the formula to the range.Returns or accepts a string
		/// </summary>
		public virtual string Formula
		{
			get
			{
				// Returns the common formula, or an empty string when cells differ. A null formula
				// on a leading cell is skipped. Example: formulas null, "=A1", "=B1" give "=A1",
				// then a mismatch, so the result is empty.
				string item = null;
				bool ok = true;
				foreach (Cell cell in this)
				{
					if (item == null)
					{
						item = cell.Formula;
					}
					else if (cell.Formula != item)
					{
						ok = false;
					}
				}
				return ok ? item : string.Empty;
			}
			set
			{
				// The same formula text is written to every cell of the range.
				foreach (Cell cell in this)
				{
					cell.Formula = value;
				}
			}
		}

		/// <summary>
		/// Determines if the formula within the first cell in the range is hidden
		/// </summary>
		/// <returns></returns>
		public virtual BooleanWrapper FormulaHidden
		{
			get
			{
				// All hidden gives true, none hidden gives false, and a mix gives Undefined; an
				// empty range leaves both flags set and reports true.
				bool allHidden = true;
				bool allNotHidden = true;
				foreach (Cell cell in this)
				{
					if (cell.CellXf.Hidden)
					{
						allNotHidden = false;
					}
					else
					{
						allHidden = false;
					}
				}
				return (allHidden || allNotHidden) ? (BooleanWrapper)allHidden : BooleanWrapper.Undefined;
			}
			set
			{
				foreach (Cell cell in this)
				{
					cell.CellXf.Hidden = (bool)value;
				}
			}
		}

		/// <summary>
		/// Returns the formula of the first cell in the range in R1C1-style notation.
		/// </summary>
		public virtual string FormulaR1C1
		{
			get
			{
				// Same rule as Formula, applied to the R1C1 text.
				string item = null;
				bool ok = true;
				foreach (Cell cell in this)
				{
					if (item == null)
					{
						item = cell.FormulaR1C1;
					}
					else if (cell.FormulaR1C1 != item)
					{
						ok = false;
					}
				}
				return ok ? item : string.Empty;
			}
			set
			{
				foreach (Cell cell in this)
				{
					cell.FormulaR1C1 = value;
				}
			}
		}

		/// <summary>
		/// Determines if the first cell in the range has a formula.
		/// </summary>
		public virtual BooleanWrapper HasFormula
		{
			get
			{
				// Same three-way rule as FormulaHidden: all, none, or Undefined for a mix; an
				// empty range reports true.
				bool allHasFormula = true;
				bool allNotHasFormula = true;
				foreach (Cell cell in this)
				{
					if (cell.HasFormula)
					{
						allNotHasFormula = false;
					}
					else
					{
						allHasFormula = false;
					}
				}
				return (allHasFormula || allNotHasFormula) ? (BooleanWrapper)allHasFormula : BooleanWrapper.Undefined;
			}
		}

		/// <summary>
		/// Determines if the rows or columns are hidden.
		/// </summary>
		public virtual BooleanWrapper Hidden
		{
			get
			{
				// Cell ranges do not support Hidden; derived types may override this virtual
				// member.
				throw new NotSupportedException(ResourceHelpers.GetString("EntireOnly"));
			}
			set
			{
				throw new NotSupportedException(ResourceHelpers.GetString("EntireOnly"));
			}
		}

		/// <summary>
		/// Gets or sets the alignment for the specified object.
		/// </summary>
		internal virtual HAlign HorizontalAlignment
		{
			get
			{
				// Undefined is also the marker for "nothing seen yet", so cells whose alignment is
				// Undefined are passed over until a defined one is found; any later difference
				// gives Undefined.
				HAlign hAlign = HAlign.Undefined;
				bool allAlignmentOkay = true;
				foreach (Cell cell in this)
				{
					if (hAlign == HAlign.Undefined)
					{
						hAlign = cell.CellXf.HAlign;
					}
					else if (!cell.CellXf.HAlign.Equals(hAlign))
					{
						allAlignmentOkay = false;
					}
				}

				if (allAlignmentOkay)
				{
					return hAlign;
				}
				else
				{
					return HAlign.Undefined;
				}
			}
			set
			{
				foreach (Cell cell in this)
				{
					cell.CellXf.HAlign = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the reading order for the specified object.
		/// </summary>
		internal virtual ReadingOrder Direction
		{
			get
			{
				// Same rule as HorizontalAlignment, applied to the cells' reading order.
				ReadingOrder readingOrder = ReadingOrder.Undefined;
				bool allReadingOrdersOkay = true;
				foreach (Cell cell in this)
				{
					if (readingOrder == ReadingOrder.Undefined)
					{
						readingOrder = cell.CellXf.ReadingOrder;
					}
					else if (!cell.CellXf.ReadingOrder.Equals(readingOrder))
					{
						allReadingOrdersOkay = false;
					}
				}

				if (allReadingOrdersOkay)
				{
					return readingOrder;
				}
				else
				{
					return ReadingOrder.Undefined;
				}
			}
			set
			{
				foreach (Cell cell in this)
				{
					cell.CellXf.ReadingOrder = value;
				}
			}
		}

		/// <summary>
		/// Gets a list of Hyperlink objects in the specified range.
		/// </summary>
		public virtual System.Collections.IList Hyperlinks
		{
			get
			{
				ArrayList hyperlinks = new ArrayList();
				// The test uses this range's own Row, Column, Width and Height.
				foreach (Hyperlink link in this.Worksheet.Hyperlinks)
				{
					RangeReference linkRange = link.Location;
					// A hyperlink is included when its location lies wholly within the range.
					if (linkRange.Cell1.Col.Index >= Column && linkRange.Cell2.Col.Index < (Column + Width) &&
						linkRange.Cell1.Row.Index >= Row && linkRange.Cell2.Row.Index < (Row + Height))
					{
						hyperlinks.Add(link);
					}
				}
				return hyperlinks;
			}
		}

		/// <summary>
		/// Gets or sets the indent level for the specified object.
		/// </summary>
		/// <returns></returns>
		public virtual int IndentLevel
		{
			get
			{
				//To represent undefined
				bool allIndentsOkay = true;
				// -1 is both the "not seen yet" marker and the mixed result, so differing indents
				// give -1.
				int indentLevel = -1;
				foreach (Cell cell in this)
				{
					if (indentLevel == -1)
					{
						indentLevel = cell.CellXf.Indent;
					}
					else if (cell.CellXf.Indent != indentLevel)
					{
						allIndentsOkay = false;
					}
				}

				if (allIndentsOkay)
				{
					return indentLevel;
				}
				else
				{
					return -1;
				}
			}
			set
			{
				foreach (Cell cell in this)
				{
					cell.CellXf.Indent = value;
				}
			}
		}

		/// <summary>
		/// Returns a WorksheetInterior object that represents the interior of a range.
		/// </summary>
		private InteriorImpl interior;

		public virtual GrapeCity.SharpCells.Implementation.IInterior Interior
		{
			get
			{
				// The interior wrapper is created on first use and cached for this instance.
				if (interior == null)
				{
					interior = new InteriorImpl(this);
				}
				return interior;
			}
		}

		/// <summary>
		/// Gets a range object relative to another range object.
		/// </summary>
		/// <returns></returns>
		public virtual Range this[int rowIndex, int columnIndex]
		{
			get
			{
				// The offsets count from this range's top-left cell. Example: Row 4, Column 2 and
				// [1, 1] give the cell at row 5, column 3.
				return new SingleRange(Worksheet, Row + rowIndex, Column + columnIndex);
			}
		}

		public Range this[string address]
		{
			get
			{
				// The address is parsed relative to this range's top-left cell, passed as column
				// then row.
				return Parse(Worksheet, address, new RangeReference.Cell(Column, Row));
			}
		}

		/// <summary>
		/// Returns the number of rows at the top of the list that are to be repeated at the top of each page in grouped worksheet.
		/// </summary>
		/// <returns></returns>
		public virtual int ListHeaderRows
		{
			get
			{
				// Returns 0 when summary rows are below detail rows.
				if (Worksheet.WsBoolData.RowSummaryBelow)
					return 0;
				int res = 0;
				Range rows = EntireRow.Rows;
				bool curRes = true;
				bool start = true;
				int curLevel = 0;
				// Counts leading rows whose outline level rises at each step. Once a step does not
				// rise, any later rise makes the result 0. Example: levels 0,1,2,2 give 2, while
				// levels 0,1,1,2 give 0.
				foreach (Range row in rows)
				{
					if (start)
					{
						start = false;
						curLevel = row.OutlineLevel;
					}
					else
					{
						if (row.OutlineLevel > curLevel)
						{
							if (curRes)
								res++;
							else return 0;
						}
						else curRes = false;
						curLevel = row.OutlineLevel;
					}
				}
				return res;
			}
		}

		/// <summary>
		/// Gets or sets a Boolean value that indicates whether an object is locked.
		/// </summary>
		public virtual BooleanWrapper Locked
		{
			get
			{
				bool allLocked = true;
				// Holds the first cell's state; null is returned for a mixed range and also for an
				// empty one.
				BooleanWrapper locked = null;
				foreach (Cell cell in this)
				{
					if (locked == null)
					{
						locked = (BooleanWrapper)cell.CellXf.Locked;
					}
					else
					{
						if (cell.CellXf.Locked != (bool)locked)
						{
							allLocked = false;
						}
					}
				}

				return allLocked ? locked : null;
			}
			set
			{
				foreach (Cell cell in this)
				{
					cell.CellXf.Locked = (bool)value;
				}
			}
		}

		/// <summary>
		/// Returns CellReference, that describes this instance.
		/// </summary>
		internal virtual RangeReference CellReference
		{
			get
			{
				// Spans from the top-left cell to the cell at Column + Width - 1, Row + Height -
				// 1. Example: Column 2, Row 3, Width 2, Height 4 give (2,3) to (3,6).
				return new RangeReference(
					 new RangeReference.Cell(Column, Row),
					 new RangeReference.Cell(Column + Width - 1, Row + Height - 1)
					 );
			}
		}


		/// <summary>
		/// Applies the Excel 2000 Group command to the range object.
		/// </summary>
		public virtual void Group()
		{
			// Builds one full-height column range per column of this range and groups each of
			// them.
			for (int i = Column; i < Column + Width; i++)
				GetRange(Worksheet, 0, i, Globals.MaxRowNumber, i).Group();
		}

		/// <summary>
		/// Removes a level of grouping from the range object. Available in Microsoft Excel 2000 and later versions.
		/// </summary>
		public virtual void Ungroup()
		{
			// Mirrors Group: ungroups each full-height column range covered by this range.
			for (int i = Column; i < Column + Width; i++)
				GetRange(Worksheet, 0, i, Globals.MaxRowNumber, i).Ungroup();
		}
		#endregion

		#region Merge Related
		/// <summary>
		/// Merges a range of cells into a single cell.
		/// </summary>
		public void Merge()
		{
			Merge(false);
		}

		/// <summary>
		/// Determines if a cell is a part of a merged cell range, and if so, returns rectangle to which the cell belongs, if not, returns rectangle, describing itself.
		/// </summary>
		public virtual Range MergeArea
		{
			get
			{
				// This base type always throws; derived types may override this virtual member.
				throw new NotSupportedException("The MergeArea property only works on a single-cell range.");

			}

		}

		/// <summary>
		/// Returns or sets whether a cell is merged.
		/// </summary>
		public virtual BooleanWrapper MergeCells
		{
			get
			{
				// False as soon as any cell other than an area's top-left cell is not of the
				// Merged type; an empty range reports true.
				bool b = true;
				foreach (Range range in Areas)
				{
					foreach (Cell cell in range)
					{
						if (cell.CellType != CellType.Merged)
						{
							if (cell.Column != range.Column || cell.Row != range.Row)
							{
								b = false;
							}
						}
					}
				}
				return (BooleanWrapper)b;
			}
			set
			{
				// Setting true merges the whole range (not across); false unmerges it.
				if ((bool)value)
				{
					Merge();
				}
				else
				{
					Unmerge();
				}
			}
		}
		/// <summary>
		/// Merges the cells specified in the range.
		/// </summary>
		/// <param name="across">If Across is false, merges all the cells in a multiple cell range into one cell. If across is true, performs a "Merge Across".</param>
		public abstract void Merge(bool across);
		/// <summary>
		/// Unmerge all cells in the range.
		/// </summary>
		public abstract void Unmerge();
		#endregion Merge Related

		#region Names and Style Related
		/// <summary>
		/// Returns name of range, if exists.
		/// </summary>
		public virtual Name Name
		{
			get
			{
				Name nm = null;
				NameHolder nh = new NameHolder(Worksheet.Workbook);
				// Names are matched by comparing absolute, external A1 addresses of the name's
				// target and this range, and the first match is returned. Names with no target are
				// skipped.
				foreach (DictionaryEntry de in nh)
				{
					nm = de.Value as Name;
					if (nm.RefersToRange == null)
						continue;
					if (nm.RefersToRange.Address(true, true, ReferenceStyle.A1, true, null) == Address(true, true, ReferenceStyle.A1, true, null))
						return nm;
				}
				return null;
			}
		}
		/// <summary>
		/// Gets or sets a string value that represents the format code for the object.
		/// </summary>
		public virtual string NumberFormat
		{
			get
			{
				// The first cell is compared with its own format as well; any later difference
				// returns null at once.
				bool first = true;
				string item = null;
				foreach (Cell cell in this)
				{
					if (first)
					{
						item = cell.CellXf.NumberFormat.Format;
						first = false;
					}
					if (cell.CellXf.NumberFormat.Format != item)
					{
						return null;
					}
				}
				return item;
			}
			set
			{
				foreach (Cell cell in this)
				{
					// The new format code goes through the workbook's XF table, which returns the
					// number format id stored on the cell.
					cell.CellXf.NumberFormatId = Worksheet.Workbook.XfTable.SetNumberFormat(cell.CellXf.NumberFormatId, value);
				}
			}
		}
		/// <summary>
		/// Gets or sets the Orientation property for the specified object.
		/// </summary>
		internal virtual IntegerWrapper Orientation
		{
			get
			{
				// The first cell sets the value to compare; any cell with a different orientation
				// gives null.
				IntegerWrapper orient = null;
				foreach (Cell cell in this)
				{
					if (orient == null)
					{
						orient = (IntegerWrapper)cell.CellXf.Orientation;
					}
					if ((int)orient != cell.CellXf.Orientation)
					{
						return null;
					}
				}
				return orient;
			}
			set
			{
				foreach (Cell cell in this)
				{
					cell.CellXf.Orientation = (int)value;
				}
			}
		}

		/// <summary>
		/// Returns a Range object that represents a cell or a range of cells that is offset from the specified range.
		/// </summary>
		public virtual Range Offset(int rowOffset, int columnOffset)
		{

			// The address is written in R1C1 form relative to this range's own top-left cell.
			// Parsing it against the top-left of the offset position then rebuilds the same shape
			// at the new place.
			string s = this.Address(false, false, ReferenceStyle.R1C1, false, new SingleRange(Worksheet, this.Row, this.Column));
			return Parse(Worksheet, s, this[rowOffset, columnOffset].CellReference.Cell1, ReferenceStyle.R1C1);
		}

		/// <summary>
		/// Set parent for all cells in range.
		/// </summary>
		/// <param name="parent"></param>
		internal void SetParent(StyleXf parent)
		{
			// Sets the same parent style on every cell's XF.
			foreach (Cell cell in this)
			{
				cell.CellXf.Parent = parent;
			}
		}
		#endregion Names and Style Related

		#region Rows and Columns Related
		/// <summary>
		/// Gets or sets outline level.
		/// </summary>
		public virtual int OutlineLevel
		{
			get
			{
				// Outline level is only available on whole rows or columns; derived types may
				// override this virtual member.
				throw new NotSupportedException(ResourceHelpers.GetString("EntireOnly"));
			}
			set
			{
				throw new NotSupportedException(ResourceHelpers.GetString("EntireOnly"));
			}
		}

		/// <summary>
		/// Gets or sets page breaks.
		/// </summary>
		internal virtual PageBreak PageBreak
		{
			get
			{
				throw new NotSupportedException(ResourceHelpers.GetString("EntireOnly"));
			}
			// Setting a page break applies it to both the entire rows and the entire columns of
			// the range.
			set
			{
				EntireRow.PageBreak = value;
				EntireColumn.PageBreak = value;
			}
		}

		/// <summary>
		/// Gets or sets the ReadingOrder property for the specified object.
		/// </summary>
		internal virtual ReadingOrder ReadingOrder
		{
			get
			{
				// Unlike Direction, the first cell's value is always taken, even when it is
				// Undefined, and any later difference returns Undefined at once.
				bool first = true;
				ReadingOrder readingOrder = ReadingOrder.Undefined;
				foreach (Cell cell in this)
				{
					if (first)
					{
						first = false;
						readingOrder = cell.CellXf.ReadingOrder;
					}
					if (cell.CellXf.ReadingOrder != readingOrder)
					{
						return ReadingOrder.Undefined;
					}
				}
				return readingOrder;
			}
			set
			{
				foreach (Cell cell in this)
				{
					cell.CellXf.ReadingOrder = value;
				}
			}
		}

		/// <summary>
		/// Return Range objects, with new size.
		/// </summary>
		/// <param name="rr">New row count.</param>
		/// <param name="rc">New column count.</param>
		public Range Resize(int rr, int rc)
		{
			// Keeps the top-left and sets the size. Example: Row 2, Column 1 and Resize(3, 2) give
			// rows 2..4, columns 1..2.
			return GetRange(Worksheet, Row, Column, Row + rr - 1, Column + rc - 1);
		}

		/// <summary>
		/// Gets or sets a Variant value that represents the height, in points, of all the rows in the collection.
		/// </summary>
		public virtual double RowHeight
		{
			get
			{
				// Row height is read and written through the entire-row range.
				return EntireRow.RowHeight;
			}
			set
			{
				EntireRow.RowHeight = value;
			}
		}
		/// <summary>
		/// Returns a Range object that represents the rows in this range.
		/// </summary>
		public virtual Range Rows
		{
			get
			{
				return new MultipleRowsRange(this);
			}
		}

		/// <summary>
		/// Gets or sets whether collapsed and expanded levels for rows and columns are shown in a list. Not available for chart sheets.
		/// </summary>
		public virtual bool ShowDetail
		{
			get
			{
				// This base type always throws; derived types may override this virtual member.
				throw new NotSupportedException(ResourceHelpers.GetString("NotSummary"));
			}
			set
			{
				throw new NotSupportedException(ResourceHelpers.GetString("NotSummary"));
			}
		}

		/// <summary>
		/// Gets or sets whether text shrinks to fit within the bounds of the cells in a range.
		/// </summary>
		public virtual BooleanWrapper ShrinkToFit
		{
			get
			{
				// The first cell's value is kept and compared with each later cell; a mix, or an
				// empty range, gives null.
				BooleanWrapper res = null;
				bool ok = true;
				foreach (Cell cell in this)
				{
					if (res == null)
					{
						res = (BooleanWrapper)cell.CellXf.ShrinkToFit;
					}
					else if ((bool)res != cell.CellXf.ShrinkToFit)
					{
						ok = false;
					}
				}
				return ok ? res : null;
			}
			set
			{
				foreach (Cell cell in this)
				{
					cell.CellXf.ShrinkToFit = (bool)value;
				}
			}
		}

		/// <summary>
		/// Gets the style.
		/// </summary>
		internal virtual Style Style
		{
			get
			{
				bool first = true;
				Cell model = null;
				// Every cell's parent style name must equal the first cell's, or
				// NotSupportedException is thrown; the shared name is then looked up in the
				// workbook's style table.
				foreach (Cell cell in this)
				{
					if (first)
					{
						model = cell;
						first = false;
					}
					if (model.CellXf.Parent.Style.Name != cell.CellXf.Parent.Style.Name)
					{
						throw new NotSupportedException(string.Format(
							CultureInfo.InvariantCulture, ResourceHelpers.GetString("InvalidGet"), "if all cells have the same style"));
					}
				}

				return Worksheet.Workbook.StyleTable[model.CellXf.Parent.Style.Name];
			}
		}

		/// <summary>
		/// Gets or sets if summary informations are shown in a list. Not available for chart sheets.
		/// </summary>
		public virtual BooleanWrapper Summary
		{
			get
			{
				throw new NotSupportedException(ResourceHelpers.GetString("EntireOnly"));
			}
		}

		/// <summary>
		/// Gets text of cell.
		/// </summary>
		public virtual string Text
		{
			get
			{
				// Since Value is null for a mixed range, Text is also empty when cells hold
				// different values.
				return Value == null ? string.Empty : Value.ToString();
			}
		}


		/// <summary>
		/// Gets or sets whether the width of the rows in the specified range are set to the standard height.
		/// </summary>
		public virtual BooleanWrapper UseStandardHeight
		{
			get
			{
				// Delegates to the entire-row range built from this range's areas.
				return EntireRow.UseStandardHeight;
			}
			set
			{
				EntireRow.UseStandardHeight = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the width of the columns in the range is set to the standard width.
		/// </summary>
		public virtual BooleanWrapper UseStandardWidth
		{
			get
			{
				// Delegates to the entire-column range built from this range's areas.
				return EntireColumn.UseStandardWidth;
			}
			set
			{
				EntireColumn.UseStandardWidth = value;
			}
		}

		/// <summary>
		/// Gets or sets the values(s) of a Range object.
		/// </summary>
		public virtual object Value
		{
			get
			{
				// Null cell values are passed over until a non-null one is found, and any later
				// non-equal value gives null. Example: values null, 5, 5 give 5, while 5, 6 give
				// null.
				object item = null;
				bool ok = true;
				foreach (Cell cell in this)
				{
					if (item == null)
					{
						item = cell.Value;
					}
					else if (!object.Equals(cell.Value, item))
					{
						ok = false;
					}
				}
				return ok ? item : null;
			}
			set
			{
				// The same object is written to every cell.
				foreach (Cell cell in this)
				{
					cell.Value = value;
				}
			}
		}


		/// <summary>
		/// Gets or sets the alignment for the specified object.
		/// </summary>
		internal virtual VAlign VerticalAlignment
		{
			get
			{
				// Same rule as HorizontalAlignment: Undefined cells are passed over at the start,
				// and a mix gives Undefined.
				VAlign vAlign = VAlign.Undefined;
				bool allAlignmentOkay = true;
				foreach (Cell cell in this)
				{
					if (vAlign == VAlign.Undefined)
					{
						vAlign = cell.CellXf.VAlign;
					}
					else if (!cell.CellXf.VAlign.Equals(vAlign))
					{
						allAlignmentOkay = false;
					}
				}

				if (allAlignmentOkay)
				{
					return vAlign;
				}
				else
				{
					return VAlign.Undefined;
				}

			}
			set
			{
				foreach (Cell cell in this)
				{
					cell.CellXf.VAlign = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets which text wraps within the bounds of the cells in a range.
		/// </summary>
		public virtual BooleanWrapper WrapText
		{
			get
			{
				// Same rule as ShrinkToFit: null for a mix or for an empty range.
				BooleanWrapper res = null;
				bool ok = true;
				foreach (Cell cell in this)
				{
					if (res == null)
					{
						res = (BooleanWrapper)cell.CellXf.WrapText;
					}
					else if ((bool)res != cell.CellXf.WrapText)
					{
						ok = false;
					}
				}
				return ok ? res : null;
			}
			set
			{
				foreach (Cell cell in this)
				{
					cell.CellXf.WrapText = (bool)value;
				}
			}
		}
		/// <summary>
		/// Returns a Range object that represents the entire row (or rows) that contains the specified range
		/// </summary>
		public Range EntireRow
		{
			get
			{
				// Builds a 1-based row list, one "first:last" pair per area, and parses it from
				// the top-left base. Example: Row 4, Height 2 give "5:6", and two areas give
				// "5:6,9:9".
				string s = string.Empty;
				foreach (Range range in Areas)
				{
					s += (range.Row + 1).ToString(Worksheet.Workbook.CultureInfo) + ":"
						+ (range.Row + range.Height).ToString(Worksheet.Workbook.CultureInfo) + ",";
				}
				// The trailing comma is removed by cutting at the last comma.
				s = s.Substring(0, s.LastIndexOf(","));
				return Parse(Worksheet, s, RangeReference.Cell.TopLeft);
			}
		}

		/// <summary>
		/// Returns a Range object that represents the entire column (or columns) that contains the specified range
		/// </summary>
		public Range EntireColumn
		{
			get
			{
				// Builds one column-letter pair per area from the area's first and last column,
				// then parses it the same way as EntireRow.
				string s = string.Empty;
				foreach (Range range in Areas)
				{
					s += CellNameUtils.GetLetter(range.Column) + ":"
						+ CellNameUtils.GetLetter(range.Column + range.Width - 1) + ",";
				}
				s = s.Substring(0, s.LastIndexOf(","));
				return Parse(Worksheet, s, RangeReference.Cell.TopLeft);
			}
		}

		/// <summary>
		/// Returns the cell references of all areas of the range.
		/// </summary>
		public ArrayList CellReferences
		{
			get
			{
				// One reference per area, in Areas order.
				ArrayList references = new ArrayList();
				foreach (Range range in Areas)
				{
					references.Add(range.CellReference);
				}
				return references;
			}
		}
		#endregion

		#region Private Classes

		/// <summary>
		/// Font view over a range. Each getter reads the first cell's font and returns the "mixed"
		/// value as soon as another cell differs; each setter writes every cell.
		/// </summary>
		private class FontImpl : GrapeCity.SharpCells.Implementation.IFont
		{
			private Range range;

			public FontImpl(Range range)
			{
				this.range = range;
			}

			public Background Background
			{
				get
				{
					// Assumes the range's enumerator also implements IEnumerator<Cell>; otherwise
					// the cast throws InvalidCastException.
					IEnumerator<Cell> enumerator = (IEnumerator<Cell>)range.GetEnumerator();
					if (!enumerator.MoveNext())
					{
						return Background.Undefined;
					}

					Background item = enumerator.Current.CellXf.Font.Background;
					// If the first cell is already Undefined, Undefined is returned without
					// checking the other cells.
					if (item == Background.Undefined)
					{
						return item;
					}

					while (enumerator.MoveNext())
					{
						if (item != enumerator.Current.CellXf.Font.Background)
						{
							return Background.Undefined;
						}
					}

					return item;
				}
				set
				{
					foreach (Cell cell in range)
					{
						cell.CellXf.Font.Background = value;
					}
				}
			}

			public void Rebind(int index)
			{
				// Passes the same index to every cell's font.
				foreach (Cell cell in range)
				{
					cell.CellXf.Font.Rebind(index);
				}
			}

			public BooleanWrapper Bold
			{
				get
				{
					IEnumerator<Cell> enumerator = (IEnumerator<Cell>)range.GetEnumerator();
					if (!enumerator.MoveNext())
					{
						return BooleanWrapper.Undefined;
					}

					BooleanWrapper item = enumerator.Current.CellXf.Font.Bold;
					if (item == BooleanWrapper.Undefined)
					{
						return item;
					}

					while (enumerator.MoveNext())
					{
						// Values are compared as bool after the Undefined check on the first cell.
						if ((bool)item != (bool)enumerator.Current.CellXf.Font.Bold)
						{
							return BooleanWrapper.Undefined;
						}
					}

					return item;
				}
				set
				{
					foreach (Cell cell in range)
					{
						cell.CellXf.Font.Bold = value;
					}
				}
			}

			public System.Drawing.Color Color
			{
				get
				{
					// The color comes from the workbook palette at the common ColorIndex.
					return range.Worksheet.Workbook.Colors[ColorIndex];
				}
				set
				{
					// The color is turned into a palette index, and that index is written to every
					// cell.
					ColorIndex = range.Worksheet.Workbook.Colors.GetColorIndex(value);
				}
			}

			public int ColorIndex
			{
				get
				{
					IEnumerator<Cell> enumerator = (IEnumerator<Cell>)range.GetEnumerator();
					if (!enumerator.MoveNext())
					{
						// -4142 is returned both for an empty range and when cells differ.
						return -4142;
					}

					int item = enumerator.Current.CellXf.Font.ColorIndex;
					if (item == -4142)
					{
						return item;
					}

					while (enumerator.MoveNext())
					{
						if (item != enumerator.Current.CellXf.Font.ColorIndex)
						{
							return -4142;
						}
					}

					return item;
				}
				set
				{
					foreach (Cell cell in range)
					{
						cell.CellXf.Font.ColorIndex = value;
					}
				}
			}

			public string FontStyle
			{
				get
				{
					IEnumerator<Cell> enumerator = (IEnumerator<Cell>)range.GetEnumerator();
					if (!enumerator.MoveNext())
					{
						return null;
					}

					string item = enumerator.Current.CellXf.Font.FontStyle;
					if (item == null)
					{
						return item;
					}

					while (enumerator.MoveNext())
					{
						// String.CompareTo is a culture-sensitive comparison; any non-zero result
						// counts as a mismatch.
						if (item.CompareTo(enumerator.Current.CellXf.Font.FontStyle) != 0)
						{
							return null;
						}
					}

					return item;
				}
				set
				{
					foreach (Cell cell in range)
					{
						cell.CellXf.Font.FontStyle = value;
					}
				}
			}

			public BooleanWrapper Italic
			{
				get
				{
					IEnumerator<Cell> enumerator = (IEnumerator<Cell>)range.GetEnumerator();
					if (!enumerator.MoveNext())
					{
						return BooleanWrapper.Undefined;
					}

					BooleanWrapper item = enumerator.Current.CellXf.Font.Italic;
					if (item == BooleanWrapper.Undefined)
					{
						return item;
					}

					while (enumerator.MoveNext())
					{
						if ((bool)item != (bool)enumerator.Current.CellXf.Font.Italic)
						{
							return BooleanWrapper.Undefined;
						}
					}

					return item;
				}
				set
				{
					foreach (Cell cell in range)
					{
						cell.CellXf.Font.Italic = value;
					}
				}
			}

			public BooleanWrapper OutlineFont
			{
				get
				{
					IEnumerator<Cell> enumerator = (IEnumerator<Cell>)range.GetEnumerator();
					if (!enumerator.MoveNext())
					{
						return BooleanWrapper.Undefined;
					}

					BooleanWrapper item = enumerator.Current.CellXf.Font.OutlineFont;
					if (item == BooleanWrapper.Undefined)
					{
						return item;
					}

					while (enumerator.MoveNext())
					{
						if ((bool)item != (bool)enumerator.Current.CellXf.Font.OutlineFont)
						{
							return BooleanWrapper.Undefined;
						}
					}

					return item;
				}
				set
				{
					foreach (Cell cell in range)
					{
						cell.CellXf.Font.OutlineFont = value;
					}
				}
			}

			public BooleanWrapper Shadow
			{
				get
				{
					IEnumerator<Cell> enumerator = (IEnumerator<Cell>)range.GetEnumerator();
					if (!enumerator.MoveNext())
					{
						return BooleanWrapper.Undefined;
					}

					BooleanWrapper item = enumerator.Current.CellXf.Font.Shadow;
					if (item == BooleanWrapper.Undefined)
					{
						return item;
					}

					while (enumerator.MoveNext())
					{
						if ((bool)item != (bool)enumerator.Current.CellXf.Font.Shadow)
						{
							return BooleanWrapper.Undefined;
						}
					}

					return item;
				}
				set
				{
					foreach (Cell cell in range)
					{
						cell.CellXf.Font.Shadow = value;
					}
				}
			}

			public double Size
			{
				get
				{
					IEnumerator<Cell> enumerator = (IEnumerator<Cell>)range.GetEnumerator();
					if (!enumerator.MoveNext())
					{
						// NaN is the marker for an empty or mixed range, checked with IsNaN
						// because NaN never equals itself.
						return double.NaN;
					}

					double item = enumerator.Current.CellXf.Font.Size;
					if (double.IsNaN(item))
					{
						return item;
					}

					while (enumerator.MoveNext())
					{
						if (item != enumerator.Current.CellXf.Font.Size)
						{
							return double.NaN;
						}
					}

					return item;
				}
				set
				{
					foreach (Cell cell in range)
					{
						cell.CellXf.Font.Size = value;
					}
				}
			}

			public BooleanWrapper Strikethrough
			{
				get
				{
					IEnumerator<Cell> enumerator = (IEnumerator<Cell>)range.GetEnumerator();
					if (!enumerator.MoveNext())
					{
						return BooleanWrapper.Undefined;
					}

					BooleanWrapper item = enumerator.Current.CellXf.Font.Strikethrough;
					if (item == BooleanWrapper.Undefined)
					{
						return item;
					}

					while (enumerator.MoveNext())
					{
						if ((bool)item != (bool)enumerator.Current.CellXf.Font.Strikethrough)
						{
							return BooleanWrapper.Undefined;
						}
					}

					return item;
				}
				set
				{
					foreach (Cell cell in range)
					{
						cell.CellXf.Font.Strikethrough = value;
					}
				}
			}

			public BooleanWrapper Subscript
			{
				get
				{
					IEnumerator<Cell> enumerator = (IEnumerator<Cell>)range.GetEnumerator();
					if (!enumerator.MoveNext())
					{
						return BooleanWrapper.Undefined;
					}

					BooleanWrapper item = enumerator.Current.CellXf.Font.Subscript;
					if (item == BooleanWrapper.Undefined)
					{
						return item;
					}

					while (enumerator.MoveNext())
					{
						if ((bool)item != (bool)enumerator.Current.CellXf.Font.Subscript)
						{
							return BooleanWrapper.Undefined;
						}
					}

					return item;
				}
				set
				{
					foreach (Cell cell in range)
					{
						cell.CellXf.Font.Subscript = value;
					}
				}
			}

			public BooleanWrapper Superscript
			{
				get
				{
					IEnumerator<Cell> enumerator = (IEnumerator<Cell>)range.GetEnumerator();
					if (!enumerator.MoveNext())
					{
						return BooleanWrapper.Undefined;
					}

					BooleanWrapper item = enumerator.Current.CellXf.Font.Superscript;
					if (item == BooleanWrapper.Undefined)
					{
						return item;
					}

					while (enumerator.MoveNext())
					{
						if ((bool)item != (bool)enumerator.Current.CellXf.Font.Superscript)
						{
							return BooleanWrapper.Undefined;
						}
					}

					return item;
				}
				set
				{
					foreach (Cell cell in range)
					{
						cell.CellXf.Font.Superscript = value;
					}
				}
			}

			public UnderlineStyle Underline
			{
				get
				{
					IEnumerator<Cell> enumerator = (IEnumerator<Cell>)range.GetEnumerator();
					if (!enumerator.MoveNext())
					{
						return UnderlineStyle.Undefined;
					}

					UnderlineStyle item = enumerator.Current.CellXf.Font.Underline;
					if (item == UnderlineStyle.Undefined)
					{
						return item;
					}

					while (enumerator.MoveNext())
					{
						if (item != enumerator.Current.CellXf.Font.Underline)
						{
							return UnderlineStyle.Undefined;
						}
					}

					return item;
				}
				set
				{
					foreach (Cell cell in range)
					{
						cell.CellXf.Font.Underline = value;
					}
				}
			}

			public int Index
			{
				get
				{
					// Read-only; follows the same -4142 rule as ColorIndex.
					IEnumerator<Cell> enumerator = (IEnumerator<Cell>)range.GetEnumerator();
					if (!enumerator.MoveNext())
					{
						return -4142;
					}

					int item = enumerator.Current.CellXf.Font.Index;
					if (item == -4142)
					{
						return item;
					}

					while (enumerator.MoveNext())
					{
						if (item != enumerator.Current.CellXf.Font.Index)
						{
							return -4142;
						}
					}

					return item;
				}
			}
		}

		/// <summary>
		/// Interior view over a range, using the same first-cell-then-compare pattern as FontImpl
		/// for fill color, pattern and pattern color.
		/// </summary>
		private class InteriorImpl : GrapeCity.SharpCells.Implementation.IInterior
		{
			private Range range;

			public InteriorImpl(Range range)
			{
				this.range = range;
			}

			public System.Drawing.Color Color
			{
				get
				{
					return range.Worksheet.Workbook.Colors[ColorIndex];
				}
				set
				{
					ColorIndex = range.Worksheet.Workbook.Colors.GetColorIndex(value);
				}
			}

			public int ColorIndex
			{
				get
				{
					IEnumerator<Cell> enumerator = (IEnumerator<Cell>)range.GetEnumerator();
					if (!enumerator.MoveNext())
					{
						return -4142;
					}

					// -4142 is returned for an empty range and for differing cells.
					int item = enumerator.Current.CellXf.Interior.ColorIndex;
					if (item == -4142)
					{
						return item;
					}

					while (enumerator.MoveNext())
					{
						if (item != enumerator.Current.CellXf.Interior.ColorIndex)
						{
							return -4142;
						}
					}

					return item;
				}
				set
				{
					foreach (Cell cell in range)
					{
						cell.CellXf.Interior.ColorIndex = value;
					}
				}
			}

			public BooleanWrapper InvertIfNegative
			{
				get
				{
					IEnumerator<Cell> enumerator = (IEnumerator<Cell>)range.GetEnumerator();
					if (!enumerator.MoveNext())
					{
						return BooleanWrapper.Undefined;
					}

					BooleanWrapper item = enumerator.Current.CellXf.Interior.InvertIfNegative;
					if (item == BooleanWrapper.Undefined)
					{
						return item;
					}

					while (enumerator.MoveNext())
					{
						if (item != enumerator.Current.CellXf.Interior.InvertIfNegative)
						{
							return BooleanWrapper.Undefined;
						}
					}

					return item;
				}
				set
				{
					foreach (Cell cell in range)
					{
						cell.CellXf.Interior.InvertIfNegative = value;
					}
				}
			}

			public Pattern Pattern
			{
				get
				{
					IEnumerator<Cell> enumerator = (IEnumerator<Cell>)range.GetEnumerator();
					if (!enumerator.MoveNext())
					{
						return Pattern.Undefined;
					}

					Pattern item = enumerator.Current.CellXf.Interior.Pattern;
					if (item == Pattern.Undefined)
					{
						return item;
					}

					while (enumerator.MoveNext())
					{
						if (item != enumerator.Current.CellXf.Interior.Pattern)
						{
							return Pattern.Undefined;
						}
					}

					return item;
				}
				set
				{
					foreach (Cell cell in range)
					{
						cell.CellXf.Interior.Pattern = value;
					}
				}
			}

			public System.Drawing.Color PatternColor
			{
				get
				{
					// The palette is read at the common PatternColorIndex.
					return range.Worksheet.Workbook.Colors[PatternColorIndex];
				}
				set
				{
					PatternColorIndex = range.Worksheet.Workbook.Colors.GetColorIndex(value);
				}
			}

			public int PatternColorIndex
			{
				get
				{
					IEnumerator<Cell> enumerator = (IEnumerator<Cell>)range.GetEnumerator();
					if (!enumerator.MoveNext())
					{
						return -4142;
					}

					int item = enumerator.Current.CellXf.Interior.PatternColorIndex;
					if (item == -4142)
					{
						return item;
					}

					while (enumerator.MoveNext())
					{
						if (item != enumerator.Current.CellXf.Interior.PatternColorIndex)
						{
							return -4142;
						}
					}

					return item;
				}
				set
				{
					foreach (Cell cell in range)
					{
						cell.CellXf.Interior.PatternColorIndex = value;
					}
				}
			}
		}

		/// <summary>
		/// Border view that works per area rather than per cell: getters read the first area's
		/// borders and setters fan out to every area.
		/// </summary>
		private sealed class BordersImpl : GrapeCity.SharpCells.Implementation.IBorders
		{
			private readonly Range range;

			public BordersImpl(Range range)
			{
				this.range = range;
			}

			public System.Drawing.Color Color
			{
				get
				{
					return range.Worksheet.Workbook.Colors[ColorIndex];
				}
				set
				{
					ColorIndex = range.Worksheet.Workbook.Colors.GetColorIndex(value);
				}
			}

			public int ColorIndex
			{
				get
				{
					// With no areas the result is -4142; otherwise only the first area is
					// consulted.
					IList list = range.Areas;
					if (list.Count == 0)
					{
						return -4142;
					}

					return ((Range)list[0]).Borders.ColorIndex;
				}
				set
				{
					// Each area's own Borders object receives the value.
					foreach (Range r in range.Areas)
					{
						r.Borders.ColorIndex = value;
					}
				}
			}

			public BorderLineStyle LineStyle
			{
				get
				{
					IList list = range.Areas;
					if (list.Count == 0)
					{
						return BorderLineStyle.Undefined;
					}
					return ((Range)list[0]).Borders.LineStyle;
				}
				set
				{
					foreach (Range r in range.Areas)
					{
						r.Borders.LineStyle = value;
					}
				}
			}

			public BorderWeight Weight
			{
				get
				{
					IList list = range.Areas;
					if (list.Count == 0)
					{
						return BorderWeight.Undefined;
					}
					return ((Range)list[0]).Borders.Weight;
				}
				set
				{
					foreach (Range r in range.Areas)
						r.Borders.Weight = value;
				}
			}

			public System.Drawing.Color GetColor(BordersIndex index)
			{
				// Looks up the palette color for the index returned by GetColorIndex.
				return range.Worksheet.Workbook.Colors[GetColorIndex(index)];
			}

			public void SetColor(BordersIndex index, System.Drawing.Color color)
			{
				SetColorIndex(index, range.Worksheet.Workbook.Colors.GetColorIndex(color));
			}

			public int GetColorIndex(BordersIndex index)
			{
				IList list = range.Areas;
				if (list.Count == 0)
				{
					// An empty area list returns -1 here, not the -4142 returned by the ColorIndex
					// property.
					return -1;
				}

				return ((Range)list[0]).Borders.GetColorIndex(index);
			}

			public void SetColorIndex(BordersIndex index, int colorIndex)
			{
				// Each area receives the same color index for the given border.
				foreach (Range r in range.Areas)
				{
					r.Borders.SetColorIndex(index, colorIndex);
				}
			}

			public BorderLineStyle GetLineStyle(BordersIndex index)
			{
				IList list = range.Areas;
				if (list.Count == 0)
				{
					return BorderLineStyle.Undefined;
				}
				// Only the first area's line style for this border is reported.
				return ((Range)list[0]).Borders.GetLineStyle(index);
			}

			public void SetLineStyle(BordersIndex index, BorderLineStyle lineStyle)
			{
				foreach (Range r in range.Areas)
				{
					r.Borders.SetLineStyle(index, lineStyle);
				}
			}

			public BorderWeight GetWeight(BordersIndex index)
			{
				IList list = range.Areas;
				if (list.Count == 0)
				{
					return BorderWeight.Undefined;
				}
				// Only the first area's weight for this border is reported.
				return ((Range)list[0]).Borders.GetWeight(index);
			}

			public void SetWeight(BordersIndex index, BorderWeight borderWeight)
			{
				// Each area receives the same weight for the given border.
				foreach (Range r in range.Areas)
				{
					r.Borders.SetWeight(index, borderWeight);
				}
			}
		}
		#endregion
		#endregion Methods that change worksheet
	}
}
