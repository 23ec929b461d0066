/*
 * Implements worksheet range objects for the Excel page export. SingleCellRange reads and writes
 * one cell, fetched from the worksheet by a fixed row and column. RowRange wraps another range and
 * enumerates it as one range per column. ColumnRange covers whole columns and applies its settings
 * to each column's ColumnInfo entry; its constructor first adds any missing entry in its span, and
 * every later loop over ColumnInfos depends on that. ColumnRange's Font, Interior and Borders
 * objects gather the column formats plus the format of each existing cell, report a value only
 * when all of them agree, and write a value to all of them.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// A range of exactly one cell at a fixed row and column. Height, Width and Count are
	/// constants, Areas holds only this range, and most other members pass straight through to the
	/// target cell's value, formula or format.
	/// </summary>
	internal class SingleCellRange : WorksheetRange2
	{
		readonly int row;
		readonly int column;
		/// <summary>
		/// Built on the first GetEnumerator call, holding the single target cell, and reused on
		/// each later enumeration.
		/// </summary>
		IList<WorksheetCell> cells;
		public SingleCellRange(Worksheet4 worksheet, int row, int column) : base(worksheet)
		{
			this.row = row;
			this.column = column;
		}
		/// <summary>
		/// Not cached: each property access looks the cell up again through
		/// Worksheet.GetOrCreateCell, using the row and column fields.
		/// </summary>
		WorksheetCell TargetCell
		{
			get
			{
				return Worksheet.GetOrCreateCell(row, column);
			}
		}
		public override int Height
		{
			get
			{
				return 1;
			}
		}
		public override int Width
		{
			get
			{
				return 1;
			}
		}
		/// <summary>
		/// Builds the cell address from Row and Column, which are zero-based, so both are printed
		/// plus one. In A1 style, a '$' goes before the letters and/or the number when that part is
		/// absolute. In R1C1 style, an absolute part prints its one-based number, and a relative
		/// part prints its offset from RelativeTo in brackets. RelativeTo is read only in that
		/// relative R1C1 case.
		/// </summary>
		public override string Address(bool rowAbsolute, bool columnAbsolute, GrapeCity.SharpCells.ReferenceStyle referenceStyle, bool external, Range RelativeTo)
		{
			string a;
			if (referenceStyle == GrapeCity.SharpCells.ReferenceStyle.A1)
			{
				string b = ColumnLetters.GetLetter(Column);
				string c = (Row + 1).ToString(Worksheet.Workbook.CultureInfo);
				if (rowAbsolute)
				{
					c = "$" + c;
				}
				if (columnAbsolute)
				{
					b = "$" + b;
				}
				a = b + c;
			}
			else
			{
				string e;
				if (rowAbsolute)
				{
					e = (Row + 1).ToString(Worksheet.Workbook.CultureInfo);
				}
				else
				{
					// Example: Row 5 relative to a RelativeTo on row 2 gives "[3]". The same row
					// gives an empty string, so the address reads just "R".
					e = Row - RelativeTo.Row == 0 ? string.Empty : "[" + (Row - RelativeTo.Row).ToString(Worksheet.Workbook.CultureInfo) + "]";
				}
				string f;
				if (columnAbsolute)
				{
					f = (Column + 1).ToString(Worksheet.Workbook.CultureInfo);
				}
				else
				{
					f = Column - RelativeTo.Column == 0 ? string.Empty : "[" + (Column - RelativeTo.Column).ToString(Worksheet.Workbook.CultureInfo) + "]";
				}
				// Example: both parts absolute at row 4, column 2 give "R5C3". Both parts relative
				// to the same cell give "RC".
				a = "R" + e + "C" + f;
			}
			if (external)
			{
				// The sheet name is joined to the address with '!' exactly as it is, with no
				// quoting added.
				a = Worksheet.Name + "!" + a;
			}
			return a;
		}
		public override System.Collections.IList Areas
		{
			get
			{
				// A single cell is its own only area, so the list has one element: this range.
				return new Range[]
				{
					this
				};
			}
		}
		public override IBorders Borders
		{
			get
			{
				return TargetCell.Format.Borders;
			}
		}
		public override int Column
		{
			get
			{
				return TargetCell.Column;
			}
		}
		public override int Count
		{
			get
			{
				return 1;
			}
		}
		public override IFontFormat Font
		{
			get
			{
				return TargetCell.Format.Font;
			}
		}
		public override string Formula
		{
			get
			{
				return TargetCell.Formula;
			}
			set
			{
				TargetCell.Formula = value;
			}
		}
		public override string FormulaR1C1
		{
			get
			{
				return TargetCell.FormulaR1C1;
			}
			set
			{
				TargetCell.FormulaR1C1 = value;
			}
		}
		public override NullableBool Hidden
		{
			get
			{
				return (NullableBool)TargetCell.Format.Hidden;
			}
			set
			{
				TargetCell.Format.Hidden = (bool)value;
			}
		}
		internal override GrapeCity.SharpCells.HAlign HorizontalAlignment
		{
			get
			{
				return TargetCell.Format.HAlign;
			}
			set
			{
				TargetCell.Format.HAlign = value;
			}
		}
		public override int IndentLevel
		{
			get
			{
				return TargetCell.Format.Indent;
			}
			set
			{
				TargetCell.Format.Indent = value;
			}
		}
		public override IInteriorFormat Interior
		{
			get
			{
				return TargetCell.Format.Interior;
			}
		}
		public override void Merge(bool across)
		{
		}
		/// <summary>
		/// Removes every merged region that contains the target cell, then clears the cell's merge
		/// state and turns off MergeCells in its format.
		/// </summary>
		public override void Unmerge()
		{
			System.Collections.Generic.List<Worksheet4.CellKey> list = new System.Collections.Generic.List<Worksheet4.CellKey>();
			foreach (System.Collections.Generic.KeyValuePair<Worksheet4.CellKey, Worksheet4.CellRange> item in Worksheet.MergedRanges) {
				Worksheet4.CellRange value = item.Value;
				// A region is skipped if the cell falls outside its column span or its row span.
				// Only regions that pass all four bound tests are collected.
				if (value.FirstColumn > TargetCell.Column || value.LastColumn < TargetCell.Column || value.FirstRow > TargetCell.Row || value.LastRow < TargetCell.Row) {
					continue;
				}
				list.Add(item.Key);
			}
			// Keys are removed after the foreach has finished, because that loop enumerates the
			// same MergedRanges collection.
			for (int i = 0; i < list.Count; i++)
			{
				Worksheet.MergedRanges.Remove(list[i]);
			}
			TargetCell.ClearMerged();
			// A CellFormat is built from the cell's current format with MergeCells set to false,
			// and the cell's format is then reset to that format's Index.
			CellFormat format = new CellFormat(TargetCell.Format);
			format.MergeCells = false;
			TargetCell.Format.Reset(format.Index);
		}
		public override NullableBool Locked
		{
			get
			{
				return (NullableBool)TargetCell.Format.Locked;
			}
			set
			{
				TargetCell.Format.Locked = (bool)value;
			}
		}
		/// <summary>
		/// Returns the first merged region that contains this cell's row and column, as a range
		/// spanning that region's bounds. If no region contains the cell, the result is this range.
		/// Example: a region covering rows 2–4 and columns 1–3 contains the cell (3, 2), so the
		/// result is GetRange(ws, 2, 1, 4, 3).
		/// </summary>
		public override Range MergeArea
		{
			get
			{
				Range result = this;
				foreach (System.Collections.Generic.KeyValuePair<Worksheet4.CellKey, Worksheet4.CellRange> item in Worksheet.MergedRanges) {
					Worksheet4.CellRange value = item.Value;
					if (row >= value.FirstRow && row <= value.LastRow && column >= value.FirstColumn && column <= value.LastColumn)
					{
						return Range.GetRange(Worksheet, value.FirstRow, value.FirstColumn, value.LastRow, value.LastColumn);
					}
				}
				return result;
			}
		}
		public override string NumberFormat
		{
			get
			{
				return TargetCell.Format.NumberFormat.Format;
			}
			set
			{
				// The format code is applied through the workbook's XfTable, which gives back the
				// value that replaces the format's impl.
				TargetCell.Format.impl = Worksheet.Workbook.XfTable.WithFormatCode(TargetCell.Format.impl, value);
			}
		}
		public override int Row
		{
			get
			{
				return TargetCell.Row;
			}
		}
		public override object Value
		{
			get
			{
				return TargetCell.Value;
			}
			set
			{
				TargetCell.Value = value;
			}
		}
		public override NullableBool WrapText
		{
			get
			{
				return (NullableBool)TargetCell.Format.WrapText;
			}
			set
			{
				TargetCell.Format.WrapText = (bool)value;
			}
		}
		/// <summary>
		/// Enumeration yields the one target cell, fetched once and kept in the cells list.
		/// </summary>
		public override System.Collections.IEnumerator GetEnumerator()
		{
			if (cells == null)
			{
				cells = new System.Collections.Generic.List<WorksheetCell>(1);
				cells.Add(TargetCell);
			}
			return cells.GetEnumerator();
		}
		public override NullableBool HasFormula
		{
			get
			{
				return (NullableBool)TargetCell.HasFormula;
			}
		}
		/// <summary>
		/// Reads and writes the same Format.Hidden flag that the Hidden property uses.
		/// </summary>
		public override NullableBool FormulaHidden
		{
			get
			{
				return (NullableBool)TargetCell.Format.Hidden;
			}
			set
			{
				TargetCell.Format.Hidden = (bool)value;
			}
		}
	}

	/// <summary>
	/// Wraps a range so that enumerating it yields one range per column. Each yielded range is
	/// itself a RowRange spanning all the wrapped rows of that column.
	/// </summary>
	internal class RowRange : RangeWrapper
	{
		public RowRange(Range range) : base(range)
		{
		}
		/// <summary>
		/// Matches the enumerator, which yields one item per column.
		/// </summary>
		public override int Count
		{
			get
			{
				return Width;
			}
		}
		public override System.Collections.IEnumerator GetEnumerator()
		{
			return new RowRange.RowRangeEnumerator(this);
		}
		/// <summary>
		/// Walks the columns of the wrapped range from its first column to Column + Width - 1. The
		/// row span is fixed when the enumerator is created.
		/// </summary>
		class RowRangeEnumerator : System.Collections.IEnumerator
		{
			private RowRange range = null;
			/// <summary>
			/// -1 means MoveNext has not been called yet, or Reset has just run.
			/// </summary>
			private int column = -1;
			private int firstRow;
			private int lastRow;
			public RowRangeEnumerator(RowRange range)
			{
				this.range = range;
				firstRow = range.Row;
				// Example: Row 3 and Height 4 give rows 3 through 6.
				lastRow = range.Height + range.Row - 1;
			}
			public void Reset()
			{
				column = -1;
			}
			public object Current
			{
				get
				{
					// A new RowRange is built on each read, covering the current column from
					// firstRow to lastRow.
					return new RowRange(Range.GetRange(range.Worksheet, firstRow, column, lastRow, column));
				}
			}
			public bool MoveNext()
			{
				// The first call always succeeds and moves to range.Column. Later calls step one
				// column at a time. Example: Column 3 and Width 2 yield columns 3 and 4, then
				// false.
				if (column == -1)
				{
					column = range.Column;
					return true;
				}
				else
				{
					if (column < range.Column + range.Width - 1)
					{
						column++;
						return true;
					}
					else
					{
						return false;
					}
				}
			}
		}
	}

	/// <summary>
	/// A range of whole columns from firstColumn to lastColumn. Column-level properties are stored
	/// in the sheet's ColumnInfos entries. Font, Interior and Borders also reach the formats of
	/// existing cells in the span.
	/// </summary>
	internal class ColumnRange : WorksheetRange2
	{
		protected Worksheet4 sheet;
		private IFontFormat font;
		private IInteriorFormat interior;
		private IBorders borders;
		private int firstColumn;
		private int lastColumn;
		/// <summary>
		/// Adds a ColumnInfo for each column in left..right that has none, so the loops below can
		/// read ColumnInfos[i] without null checks. If left is greater than right, nothing is added
		/// and Width is zero or negative.
		/// </summary>
		public ColumnRange(Worksheet4 ws, int left, int right) : base(ws)
		{
			firstColumn = left;
			lastColumn = right;
			sheet = ws;
			int i = left;
			while (i <= right)
			{
				if (sheet.ColumnInfos[i] == null)
				{
					sheet.ColumnInfos.Add(i, new Worksheet4.ColumnInfo(ws));
				}
				i++;
			}
		}
		public override string Address(bool rowAbsolute, bool columnAbsolute, GrapeCity.SharpCells.ReferenceStyle ReferenceStyle, bool External, Range RelativeTo)
		{
			// The address runs from row 0 of the first column to row MaxRowNumber of the last
			// column, joined by ':'. Each end is formatted with External false, so the sheet name
			// is added at most once, below.
			string text = Range.GetRange(Worksheet, 0, firstColumn, 0, firstColumn).Address(rowAbsolute, columnAbsolute, ReferenceStyle, false, RelativeTo);
			string rightCol = Range.GetRange(Worksheet, WorksheetLimits.MaxRowNumber, lastColumn, WorksheetLimits.MaxRowNumber, lastColumn).Address(rowAbsolute, columnAbsolute, ReferenceStyle, false, RelativeTo);
			string result = text + ":" + rightCol;
			if (External)
			{
				result = Worksheet.Name + "!" + result;
			}
			return result;
		}
		public override NullableBool Hidden
		{
			get
			{
				// True only if every column in the span is hidden. The first visible column gives
				// false.
				for (int i = firstColumn; i <= lastColumn; i++)
				{
					if (!sheet.ColumnInfos[i].Hidden)
					{
						return (NullableBool)false;
					}
				}
				return (NullableBool)true;
			}
			set
			{
				int i = firstColumn;
				while (i <= lastColumn)
				{
					sheet.ColumnInfos[i].Hidden = (bool)value;
					i++;
				}
			}
		}
		public override int Column
		{
			get
			{
				return firstColumn;
			}
		}
		public override double ColumnWidth
		{
			get
			{
				// int.MaxValue marks that no width has been taken yet. The first column's width is
				// stored, and any column with a different width gives NaN. Example: stored widths
				// 2560 and 2560 give 2560 / 307.2829 ≈ 8.33.
				int num = int.MaxValue;
				for (int i = firstColumn; i <= lastColumn; i++)
				{
					if (num == int.MaxValue)
					{
						num = sheet.ColumnInfos[i].Width;
					}
					if (num != sheet.ColumnInfos[i].Width)
					{
						return double.NaN;
					}
				}
				return FromWidthUnits(num);
			}
			set
			{
				int i = firstColumn;
				while (i <= lastColumn)
				{
					// The same converted width is written to every column in the span.
					sheet.ColumnInfos[i].Width = ToWidthUnits(value);
					i++;
				}
			}
		}
		public override int Count
		{
			get
			{
				return WorksheetLimits.MaxRowNumber;
			}
		}
		/// <summary>
		/// Truncates toward zero. Example: 10.0 gives (int)3072.829 = 3072, and FromWidthUnits
		/// turns 3072 back into about 9.997, so a round trip can lose a little.
		/// </summary>
		int ToWidthUnits(double d)
		{
			return (int)(d * 307.2829);
		}
		double FromWidthUnits(int i)
		{
			return (double)i / 307.2829;
		}
		public override int OutlineLevel
		{
			get
			{
				// The first column's level is the reference. Any column with a different level
				// gives -1.
				int outLevel = sheet.ColumnInfos[firstColumn].OutLevel;
				for (int i = firstColumn; i <= lastColumn; i++)
				{
					if (outLevel != sheet.ColumnInfos[i].OutLevel)
					{
						return -1;
					}
				}
				return outLevel;
			}
			set
			{
				int i = firstColumn;
				while (i <= lastColumn)
				{
					sheet.ColumnInfos[i].OutLevel = value;
					i++;
				}
			}
		}
		public override IFontFormat Font
		{
			get
			{
				// Created on first access and then cached. The cached object's format list is
				// built once, so cells created later are not in it.
				if (font == null)
				{
					font = new ColumnRange.ColumnFont(this);
				}
				return font;
			}
		}
		public override IInteriorFormat Interior
		{
			get
			{
				if (interior == null)
				{
					interior = new ColumnRange.ColumnInterior(this);
				}
				return interior;
			}
		}
		public override IBorders Borders
		{
			get
			{
				if (borders == null)
				{
					borders = new ColumnRange.ColumnBorders(this);
				}
				return borders;
			}
		}
		/// <summary>
		/// Valid only on a single column whose neighbour is one outline level deeper. Otherwise
		/// NotSupportedException is thrown. The value is the inverse of the column's Collapsed
		/// flag.
		/// </summary>
		public override bool ShowDetail
		{
			get
			{
				if (Width > 1)
				{
					throw new System.NotSupportedException(ResourceStrings.GetString("NotSummary"));
				}
				bool summaryRight = false;
				if (!sheet.OutlineSettings.ColSummaryRight)
				{
					summaryRight = true;
				}
				// When ColSummaryRight is set, the neighbour checked is at column offset -1;
				// otherwise it is at +1. The setter below checks the same way. The neighbour's
				// EntireColumn outline level must equal this level plus one.
				if (this[0, (!summaryRight) ? -1 : 1].EntireColumn.OutlineLevel != OutlineLevel + 1)
				{
					throw new System.NotSupportedException(ResourceStrings.GetString("NotSummary"));
				}
				return !Worksheet.ColumnInfos[Column].Collapsed;
			}
			set
			{
				if (Width > 1)
				{
					throw new System.NotSupportedException(ResourceStrings.GetString("NotSummary"));
				}
				bool summaryRight = false;
				if (!sheet.OutlineSettings.ColSummaryRight)
				{
					summaryRight = true;
				}
				if (this[0, (!summaryRight) ? -1 : 1].EntireColumn.OutlineLevel != OutlineLevel + 1)
				{
					throw new System.NotSupportedException(ResourceStrings.GetString("NotSummary"));
				}
				Worksheet.ColumnInfos[Column].Collapsed = !value;
			}
		}
		public override NullableBool UseStandardWidth
		{
			// True only if every column has ColumnInfo.DefaultWidth.
			get
			{
				for (int i = firstColumn; i < lastColumn + 1; i++)
				{
					if (sheet.ColumnInfos[i].Width != Worksheet4.ColumnInfo.DefaultWidth)
					{
						return (NullableBool)false;
					}
				}
				return (NullableBool)true;
			}
			set
			{
				// Setting false changes nothing; only true resets the widths.
				if ((bool)value)
				{
					int i = firstColumn;
					while (i < lastColumn + 1)
					{
						sheet.ColumnInfos[i].Width = Worksheet4.ColumnInfo.DefaultWidth;
						i++;
					}
				}
			}
		}
		public override System.Collections.IEnumerator GetEnumerator()
		{
			// Yields only cells that already exist in the span, scanning row by row. See
			// CellEnumerator.
			return new ColumnRange.CellEnumerator(this);
		}
		public override int Width
		{
			get
			{
				return lastColumn - firstColumn + 1;
			}
		}
		public override int Height
		{
			get
			{
				return WorksheetLimits.MaxRowsCount;
			}
		}
		/// <summary>
		/// Goes through OutlineLevel's getter and setter. When the columns' levels differ, the
		/// getter gives -1, so Group sets every column to level 0.
		/// </summary>
		public override void Group()
		{
			OutlineLevel++;
		}
		public override void Ungroup()
		{
			// A mixed span reads as -1, so Ungroup leaves it unchanged, just as it does at level
			// 0.
			if (OutlineLevel > 0)
			{
				OutlineLevel--;
			}
		}
		/// <summary>
		/// flag stays true only if every column is a summary column, and flag2 only if none is. A
		/// mix gives Undefined. A span with no columns keeps both flags true and gives true.
		/// </summary>
		public override NullableBool Summary
		{
			get
			{
				bool flag = true;
				bool flag2 = true;
				for (int i = firstColumn; i <= lastColumn; i++)
				{
					if (IsSummaryColumn(i))
					{
						flag2 = false;
					}
					else
					{
						flag = false;
					}
				}
				if (!flag && !flag2)
				{
					return NullableBool.Undefined;
				}
				return (NullableBool)flag;
			}
		}
		/// <summary>
		/// A column counts as a summary column when the neighbour on its detail side is exactly one
		/// outline level deeper. That neighbour is col + 1 when ColSummaryRight is off, and col - 1
		/// when it is on.
		/// </summary>
		bool IsSummaryColumn(int col)
		{
			Worksheet4.ColumnInfo columnFormat = sheet.ColumnInfos[col];
			if (columnFormat == null)
			{
				return false;
			}
			if (!sheet.OutlineSettings.ColSummaryRight)
			{
				Worksheet4.ColumnInfo columnFormat2 = sheet.ColumnInfos[col + 1];
				if (columnFormat2 != null && columnFormat.OutLevel + 1 == columnFormat2.OutLevel)
				{
					return true;
				}
			}
			else
			{
				Worksheet4.ColumnInfo columnFormat3 = sheet.ColumnInfos[col - 1];
				// Column 0 has no left neighbour, so it is never a summary column in this case.
				if (col != 0 && columnFormat3 != null && columnFormat.OutLevel + 1 == columnFormat3.OutLevel)
				{
					return true;
				}
			}
			return false;
		}
		internal override GrapeCity.SharpCells.PageBreak PageBreak
		{
			get
			{
				// Manual is reported only when a vertical break sits at this column and its row
				// span matches Row through Row + Height - 1 exactly.
				foreach (ColumnSpan pageBreakInfo in Worksheet.VPageBreaks)
				{
					if (pageBreakInfo.Column != Column)
					{
						continue;
					}
					if (pageBreakInfo.FirstRow != Row || pageBreakInfo.LastRow != Row + Height - 1)
					{
						continue;
					}
					return GrapeCity.SharpCells.PageBreak.Manual;
				}
				return GrapeCity.SharpCells.PageBreak.None;
			}
			set
			{
				// None removes every vertical break at this column, whatever its row span. The
				// breaks are gathered first and removed after the loop over VPageBreaks.
				if (value == GrapeCity.SharpCells.PageBreak.None)
				{
					System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
					foreach (ColumnSpan pageBreakInfo in Worksheet.VPageBreaks)
					{
						if (pageBreakInfo.Column == Column)
						{
							arrayList.Add(pageBreakInfo);
						}
					}
					foreach (ColumnSpan value2 in arrayList)
					{
						sheet.VPageBreaks.Remove(value2);
					}
				}
				else if (value == GrapeCity.SharpCells.PageBreak.Manual)
				{
					// Manual appends a new ColumnSpan for this column without looking for an
					// existing one.
					Worksheet.VPageBreaks.Add(new ColumnSpan(Column));
				}
			}
		}
		public override void Merge(bool across)
		{
			// Merging is handed to a WorksheetRange covering every row, from 0 to MaxRowNumber, of
			// this column span.
			new WorksheetRange(Worksheet, 0, firstColumn, WorksheetLimits.MaxRowNumber, lastColumn).Merge(across);
		}

		/// <summary>
		/// Combines the interior formats of the span. A getter returns a value only when every
		/// gathered format agrees; otherwise it returns -1, Undefined or Color.Empty. A setter
		/// writes the value to each format.
		/// </summary>
		internal class ColumnInterior : IInteriorFormat
		{
			ColumnRange owner;
			System.Collections.ArrayList formats;
			public ColumnInterior(ColumnRange range)
			{
				owner = range;
				// The list holds one Xf per column first, then the format of each cell that exists
				// when the object is built. With at least one column, formats[0] is always there.
				formats = new System.Collections.ArrayList();
				for (int i = range.firstColumn; i <= range.lastColumn; i++)
				{
					formats.Add(range.sheet.ColumnInfos[i].Xf);
				}
				foreach (WorksheetCell cell in range)
				{
					formats.Add(cell.Format);
				}
			}
			public System.Drawing.Color Color
			{
				get
				{
					// A mixed color index of -1 maps to Color.Empty. Otherwise the color is looked
					// up in the workbook's Pictures palette by index.
					if (ColorIndex == -1)
					{
						return System.Drawing.Color.Empty;
					}
					return owner.Worksheet.Workbook.Pictures[ColorIndex];
				}
				set
				{
					// The color becomes a palette index first, and that index is then written to
					// every format through ColorIndex.
					ColorIndex = owner.Worksheet.Workbook.Pictures.GetColorIndex(value);
				}
			}
			public int ColorIndex
			{
				get
				{
					// The loop starts at index 0, so the first format is compared with itself. Any
					// difference gives -1.
					int colorIndex = ((CellFormat)formats[0]).Interior.ColorIndex;
					for (int i = 0; i < formats.Count; i++)
					{
						if (colorIndex != ((CellFormat)formats[i]).Interior.ColorIndex)
						{
							return -1;
						}
					}
					return colorIndex;
				}
				set
				{
					foreach (object current in formats)
					{
						((CellFormat)current).Interior.ColorIndex = value;
					}
				}
			}
			public NullableBool InvertIfNegative
			{
				get
				{
					NullableBool invertIfNegative = ((CellFormat)formats[0]).Interior.InvertIfNegative;
					for (int i = 0; i < formats.Count; i++)
					{
						if (invertIfNegative != ((CellFormat)formats[i]).Interior.InvertIfNegative)
						{
							return NullableBool.Undefined;
						}
					}
					return invertIfNegative;
				}
				set
				{
					foreach (object current in formats)
					{
						((CellFormat)current).Interior.InvertIfNegative = value;
					}
				}
			}
			public GrapeCity.SharpCells.Pattern Pattern
			{
				get
				{
					GrapeCity.SharpCells.Pattern pattern = ((CellFormat)formats[0]).Interior.Pattern;
					foreach (CellFormat formatting in formats)
					{
						if (pattern != formatting.Interior.Pattern)
						{
							return GrapeCity.SharpCells.Pattern.Undefined;
						}
					}
					return pattern;
				}
				set
				{
					foreach (object current in formats)
					{
						((CellFormat)current).Interior.Pattern = value;
					}
				}
			}
			public System.Drawing.Color PatternColor
			{
				get
				{
					if (PatternColorIndex == -1)
					{
						return System.Drawing.Color.Empty;
					}
					return owner.Worksheet.Workbook.Pictures[PatternColorIndex];
				}
				set
				{
					PatternColorIndex = owner.Worksheet.Workbook.Pictures.GetColorIndex(value);
				}
			}
			public int PatternColorIndex
			{
				get
				{
					int patternColorIndex = ((CellFormat)formats[0]).Interior.PatternColorIndex;
					foreach (CellFormat formatting in formats)
					{
						if (patternColorIndex != formatting.Interior.PatternColorIndex)
						{
							return -1;
						}
					}
					return patternColorIndex;
				}
				set
				{
					foreach (object current in formats)
					{
						((CellFormat)current).Interior.PatternColorIndex = value;
					}
				}
			}
		}
		/// <summary>
		/// Combines font settings across the column Xfs and the existing cell formats, in the same
		/// way as ColumnInterior. Each property has its own "mixed" result.
		/// </summary>
		internal class ColumnFont : IFontFormat
		{
			private readonly System.Collections.ArrayList formats;
			private readonly ColumnRange owner;
			public ColumnFont(ColumnRange range)
			{
				owner = range;
				formats = new System.Collections.ArrayList();
				for (int i = range.firstColumn; i <= range.lastColumn; i++)
				{
					formats.Add(range.sheet.ColumnInfos[i].Xf);
				}
				foreach (WorksheetCell cell in range)
				{
					formats.Add(cell.Format);
				}
			}
			public GrapeCity.SharpCells.Background Background
			{
				get
				{
					GrapeCity.SharpCells.Background background = ((CellFormat)formats[0]).Font.Background;
					foreach (CellFormat formatting in formats)
					{
						if (background != formatting.Font.Background)
						{
							return GrapeCity.SharpCells.Background.Undefined;
						}
					}
					return background;
				}
				set
				{
					foreach (object current in formats)
					{
						((CellFormat)current).Font.Background = value;
					}
				}
			}
			public NullableBool Bold
			{
				get
				{
					NullableBool bold = ((CellFormat)formats[0]).Font.Bold;
					foreach (CellFormat formatting in formats)
					{
						if (bold != formatting.Font.Bold)
						{
							return NullableBool.Undefined;
						}
					}
					return bold;
				}
				set
				{
					foreach (object current in formats)
					{
						((CellFormat)current).Font.Bold = value;
					}
				}
			}
			public System.Drawing.Color Color
			{
				get
				{
					int colorIndex = ColorIndex;
					if (colorIndex == -1)
					{
						return System.Drawing.Color.Empty;
					}
					return owner.Worksheet.Workbook.Pictures[colorIndex];
				}
				set
				{
					ColorIndex = owner.Worksheet.Workbook.Pictures.GetColorIndex(value);
				}
			}
			public int ColorIndex
			{
				get
				{
					int colorIndex = ((CellFormat)formats[0]).Font.ColorIndex;
					foreach (CellFormat formatting in formats)
					{
						if (colorIndex != formatting.Font.ColorIndex)
						{
							return -1;
						}
					}
					return colorIndex;
				}
				set
				{
					foreach (object current in formats)
					{
						((CellFormat)current).Font.ColorIndex = value;
					}
				}
			}
			public string FontStyle
			{
				get
				{
					string fontStyle = ((CellFormat)formats[0]).Font.FontStyle;
					foreach (CellFormat formatting in formats)
					{
						if (fontStyle != formatting.Font.FontStyle)
						{
							// Differing style strings give null.
							return null;
						}
					}
					return fontStyle;
				}
				set
				{
					foreach (object current in formats)
					{
						((CellFormat)current).Font.FontStyle = value;
					}
				}
			}
			public NullableBool Italic
			{
				get
				{
					NullableBool italic = ((CellFormat)formats[0]).Font.Italic;
					foreach (CellFormat formatting in formats)
					{
						if (italic != formatting.Font.Italic)
						{
							return NullableBool.Undefined;
						}
					}
					return italic;
				}
				set
				{
					foreach (object current in formats)
					{
						((CellFormat)current).Font.Italic = value;
					}
				}
			}
			public NullableBool OutlineFont
			{
				get
				{
					NullableBool outlineFont = ((CellFormat)formats[0]).Font.OutlineFont;
					foreach (CellFormat formatting in formats)
					{
						if (outlineFont != formatting.Font.OutlineFont)
						{
							return NullableBool.Undefined;
						}
					}
					return outlineFont;
				}
				set
				{
					foreach (object current in formats)
					{
						((CellFormat)current).Font.OutlineFont = value;
					}
				}
			}
			public NullableBool Shadow
			{
				get
				{
					NullableBool shadow = ((CellFormat)formats[0]).Font.Shadow;
					foreach (CellFormat formatting in formats)
					{
						if (shadow != formatting.Font.Shadow)
						{
							return NullableBool.Undefined;
						}
					}
					return shadow;
				}
				set
				{
					foreach (object current in formats)
					{
						((CellFormat)current).Font.Shadow = value;
					}
				}
			}
			public double Size
			{
				get
				{
					double size = ((CellFormat)formats[0]).Font.Size;
					foreach (CellFormat formatting in formats)
					{
						if (size != formatting.Font.Size)
						{
							// Differing sizes give NaN.
							return double.NaN;
						}
					}
					return size;
				}
				set
				{
					foreach (object current in formats)
					{
						((CellFormat)current).Font.Size = value;
					}
				}
			}
			public NullableBool Strikethrough
			{
				get
				{
					NullableBool strikethrough = ((CellFormat)formats[0]).Font.Strikethrough;
					foreach (CellFormat formatting in formats)
					{
						if (strikethrough != formatting.Font.Strikethrough)
						{
							return NullableBool.Undefined;
						}
					}
					return strikethrough;
				}
				set
				{
					foreach (object current in formats)
					{
						((CellFormat)current).Font.Strikethrough = value;
					}
				}
			}
			public NullableBool Subscript
			{
				get
				{
					NullableBool subscript = ((CellFormat)formats[0]).Font.Subscript;
					foreach (CellFormat formatting in formats)
					{
						if (subscript != formatting.Font.Subscript)
						{
							return NullableBool.Undefined;
						}
					}
					return subscript;
				}
				set
				{
					foreach (object current in formats)
					{
						((CellFormat)current).Font.Subscript = value;
					}
				}
			}
			public NullableBool Superscript
			{
				get
				{
					NullableBool superscript = ((CellFormat)formats[0]).Font.Superscript;
					foreach (CellFormat formatting in formats)
					{
						if (superscript != formatting.Font.Superscript)
						{
							return NullableBool.Undefined;
						}
					}
					return superscript;
				}
				set
				{
					foreach (object current in formats)
					{
						((CellFormat)current).Font.Superscript = value;
					}
				}
			}
			public GrapeCity.SharpCells.UnderlineStyle Underline
			{
				get
				{
					GrapeCity.SharpCells.UnderlineStyle underline = ((CellFormat)formats[0]).Font.Underline;
					foreach (CellFormat formatting in formats)
					{
						if (underline != formatting.Font.Underline)
						{
							return GrapeCity.SharpCells.UnderlineStyle.Undefined;
						}
					}
					return underline;
				}
				set
				{
					foreach (object current in formats)
					{
						((CellFormat)current).Font.Underline = value;
					}
				}
			}
			public int Index
			{
				get
				{
					int index = ((CellFormat)formats[0]).Font.Index;
					foreach (CellFormat formatting in formats)
					{
						if (index != formatting.Font.Index)
						{
							// Differing font indexes give the fixed value -4142 instead of an
							// index.
							return -4142;
						}
					}
					return index;
				}
			}
			public void Rebind(int index)
			{
				// Every gathered format is rebound to the same font index.
				foreach (object current in formats)
				{
					((CellFormat)current).Font.Rebind(index);
				}
			}
		}
		/// <summary>
		/// Yields each existing cell in the column span. It goes left to right within a row, then
		/// on to the next row, up to WorksheetLimits.MaxRowNumber. Positions with no cell are
		/// skipped. row -1 means not started, and column -1 means finished.
		/// </summary>
		sealed class CellEnumerator : System.Collections.Generic.IEnumerator<WorksheetCell>, System.Collections.IEnumerator, System.IDisposable
		{
			private readonly ColumnRange range;
			private readonly Worksheet4 worksheet;
			private int row;
			private int column;
			private bool hasCurrent;
			/// <summary>
			/// Uses GetOrCreateCell, but Advance stops only on positions where GetCell with false
			/// already returned a cell.
			/// </summary>
			WorksheetCell System.Collections.Generic.IEnumerator<WorksheetCell>.Current
			{
				get
				{
					return worksheet.GetOrCreateCell(row, column);
				}
			}
			object System.Collections.IEnumerator.Current
			{
				get
				{
					return worksheet.GetOrCreateCell(row, column);
				}
			}
			public CellEnumerator(ColumnRange range)
			{
				this.range = range;
				worksheet = range.Worksheet;
				Reset();
			}
			/// <summary>
			/// Steps forward until it reaches an existing cell or passes the last row. Example:
			/// with columns 2–3 and cells only at (0,3) and (1,2), the first call moves from (0,2)
			/// to (0,3) and stops. The next call steps from column 3 to column 4, which wraps to
			/// column 2 on row 1, and stops there.
			/// </summary>
			private bool Advance()
			{
				// This reads as (no cell here AND not finished) OR hasCurrent. hasCurrent forces
				// at least one step away from the cell yielded last time.
				while (worksheet.GetCell(row, column, false) == null && column != -1 || hasCurrent)
				{
					hasCurrent = false;
					column++;
					if (column > range.lastColumn)
					{
						column = range.firstColumn;
						row++;
					}
					if (row > WorksheetLimits.MaxRowNumber)
					{
						// Setting column to -1 marks the scan as finished, so later MoveNext calls
						// return false at once.
						column = -1;
						break;
					}
				}
				hasCurrent = (column != -1 && worksheet.GetCell(row, column, false) != null);
				return hasCurrent;
			}
			public bool MoveNext()
			{
				if (column == -1)
				{
					return false;
				}
				if (row != -1)
				{
					return Advance();
				}
				// The first MoveNext starts at row 0 in the first column of the span. That cell is
				// tested before any step is taken.
				row = 0;
				column = range.firstColumn;
				return Advance();
			}
			public void Reset()
			{
				// column is set to 0 rather than -1, so the next MoveNext is not seen as finished
				// and starts the scan again.
				row = -1;
				column = 0;
			}
			public void Dispose()
			{
			}
		}

		/// <summary>
		/// Combines border settings across the column Xfs and the existing cell formats. Each
		/// per-side getter and setter takes a BordersIndex, and each agrees-or-mixed check is done
		/// separately for that side.
		/// </summary>
		sealed class ColumnBorders : IBorders
		{
			private readonly ColumnRange owner;
			private readonly System.Collections.ArrayList formats;
			public ColumnBorders(ColumnRange range)
			{
				owner = range;
				formats = new System.Collections.ArrayList();
				for (int i = range.firstColumn; i <= range.lastColumn; i++)
				{
					formats.Add(range.sheet.ColumnInfos[i].Xf);
				}
				foreach (WorksheetCell cell in range)
				{
					formats.Add(cell.Format);
				}
			}
			public System.Drawing.Color Color
			{
				get
				{
					int colorIndex = ColorIndex;
					if (colorIndex == -1)
					{
						return System.Drawing.Color.Empty;
					}
					return owner.Worksheet.Workbook.Pictures[colorIndex];
				}
				set
				{
					ColorIndex = owner.Worksheet.Workbook.Pictures.GetColorIndex(value);
				}
			}
			public int ColorIndex
			{
				get
				{
					int colorIndex = ((CellFormat)formats[0]).Borders.ColorIndex;
					foreach (CellFormat formatting in formats)
					{
						if (colorIndex != formatting.Borders.ColorIndex)
						{
							return -1;
						}
					}
					return colorIndex;
				}
				set
				{
					foreach (object current in formats)
					{
						((CellFormat)current).Borders.ColorIndex = value;
					}
				}
			}
			public GrapeCity.SharpCells.BorderLineStyle LineStyle
			{
				get
				{
					GrapeCity.SharpCells.BorderLineStyle lineStyle = ((CellFormat)formats[0]).Borders.LineStyle;
					foreach (CellFormat formatting in formats)
					{
						if (lineStyle != formatting.Borders.LineStyle)
						{
							return GrapeCity.SharpCells.BorderLineStyle.Undefined;
						}
					}
					return lineStyle;
				}
				set
				{
					foreach (object current in formats)
					{
						((CellFormat)current).Borders.LineStyle = value;
					}
				}
			}
			public GrapeCity.SharpCells.BorderWeight Weight
			{
				get
				{
					GrapeCity.SharpCells.BorderWeight weight = ((CellFormat)formats[0]).Borders.Weight;
					foreach (CellFormat formatting in formats)
					{
						if (weight != formatting.Borders.Weight)
						{
							return GrapeCity.SharpCells.BorderWeight.Undefined;
						}
					}
					return weight;
				}
				set
				{
					foreach (object current in formats)
					{
						((CellFormat)current).Borders.Weight = value;
					}
				}
			}
			public System.Drawing.Color GetColor(GrapeCity.SharpCells.BordersIndex index)
			{
				if (GetColorIndex(index) == -1)
				{
					return System.Drawing.Color.Empty;
				}
				// After confirming that all formats share one color index for this side, the color
				// is read from the first format.
				return ((CellFormat)formats[0]).Borders.GetColor(index);
			}
			public void SetColor(GrapeCity.SharpCells.BordersIndex index, System.Drawing.Color color)
			{
				SetColorIndex(index, owner.Worksheet.Workbook.Pictures.GetColorIndex(color));
			}
			public int GetColorIndex(GrapeCity.SharpCells.BordersIndex index)
			{
				int colorIndex = ((CellFormat)formats[0]).Borders.GetColorIndex(index);
				foreach (CellFormat formatting in formats)
				{
					if (colorIndex != formatting.Borders.GetColorIndex(index))
					{
						return -1;
					}
				}
				return colorIndex;
			}
			public void SetColorIndex(GrapeCity.SharpCells.BordersIndex index, int colorIndex)
			{
				// The index is written to the given side of every gathered format, column Xfs and
				// cell formats alike.
				foreach (object current in formats)
				{
					((CellFormat)current).Borders.SetColorIndex(index, colorIndex);
				}
			}
			public GrapeCity.SharpCells.BorderLineStyle GetLineStyle(GrapeCity.SharpCells.BordersIndex index)
			{
				GrapeCity.SharpCells.BorderLineStyle lineStyle = ((CellFormat)formats[0]).Borders.GetLineStyle(index);
				foreach (CellFormat formatting in formats)
				{
					if (lineStyle != formatting.Borders.GetLineStyle(index))
					{
						return GrapeCity.SharpCells.BorderLineStyle.Undefined;
					}
				}
				return lineStyle;
			}
			public void SetLineStyle(GrapeCity.SharpCells.BordersIndex index, GrapeCity.SharpCells.BorderLineStyle lineStyle)
			{
				foreach (object current in formats)
				{
					((CellFormat)current).Borders.SetLineStyle(index, lineStyle);
				}
			}
			public GrapeCity.SharpCells.BorderWeight GetWeight(GrapeCity.SharpCells.BordersIndex index)
			{
				GrapeCity.SharpCells.BorderWeight weight = ((CellFormat)formats[0]).Borders.GetWeight(index);
				foreach (CellFormat formatting in formats)
				{
					if (weight != formatting.Borders.GetWeight(index))
					{
						return GrapeCity.SharpCells.BorderWeight.Undefined;
					}
				}
				return weight;
			}
			public void SetWeight(GrapeCity.SharpCells.BordersIndex index, GrapeCity.SharpCells.BorderWeight borderWeight)
			{
				foreach (object current in formats)
				{
					((CellFormat)current).Borders.SetWeight(index, borderWeight);
				}
			}
		}
	}
}
