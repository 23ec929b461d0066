/*
 * Wraps an MSApi.Range and exposes it through a 1-based row and column API. The constructor, the
 * two-index indexer and the Row and Column getters convert between 1-based and 0-based indexes,
 * while Resize, Offset and every other member pass values straight to impl. Most members are
 * one-line forwards. Properties that return ranges, fonts, borders or other objects build a new
 * wrapper on each read, so two reads never yield the same instance. Enumeration walks impl's own
 * enumerator and turns each yielded Cell or MSApi.Range into a new Range on the same worksheet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.SharpCells.MSApi;
using GrapeCity.SharpCells.Implementation;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.I;
using System.ComponentModel;

namespace GrapeCity.SharpCells
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Range : IEnumerable
	{
		/// <summary>
		/// The wrapped range. IsEmpty reports when it is null, and the other members dereference it
		/// directly.
		/// </summary>
		internal MSApi.Range impl;
		internal Range(MSApi.Range impl)
		{
			this.impl = impl;
		}

		public bool IsEmpty()
		{
			return impl == null;
		}

		public Range(WorksheetData workSheetData, int startRowNumber, int endRowNumber,
			int startColumnNumber, int endColumnNumber)
		{
			// Takes 1-based inclusive bounds and subtracts one from each; rows 1 to 3 and columns
			// 2 to 2 become rows 0 to 2 and columns 1 to 1. The argument order also changes,
			// because GetRange takes start row, start column, end row and then end column.
			impl = MSApi.Range.GetRange(workSheetData, startRowNumber - 1, startColumnNumber - 1, endRowNumber - 1, endColumnNumber - 1);
		}

		public void Group()
		{
			impl.Group();
		}

		public void Ungroup()
		{
			impl.Ungroup();
		}

		public void Merge(bool across)
		{
			impl.Merge(across);
		}

		public void Merge()
		{
			impl.Merge(false);
		}

		public void Unmerge()
		{
			impl.Unmerge();
		}

		/// <summary>
		/// This internal overload makes the address relative to another range by passing that
		/// range's impl. The public overload below passes null instead.
		/// </summary>
		internal string Address(bool rowAbsolute, bool columnAbsolute, ReferenceStyle referenceStyle, bool external, Range relativeTo)
		{
			return impl.Address(rowAbsolute, columnAbsolute, referenceStyle, external, relativeTo.impl);
		}

		public string Address(bool rowAbsolute, bool columnAbsolute, ReferenceStyle referenceStyle, bool external)
		{
			return impl.Address(rowAbsolute, columnAbsolute, referenceStyle, external, null);
		}

		public bool AllowEdit
		{
			get {
				return impl.AllowEdit;
			}
		}

		internal Ranges Areas
		{
			get {
				return new Ranges(impl.Areas);
			}
		}

		public Borders Borders
		{
			get {
				return new Borders(impl.Borders);
			}
		}

		public Range Cells
		{
			get {
				return new Range(impl.Cells);
			}
		}

		public int Column
		{
			get {
				// Converts impl's 0-based column to 1-based, matching the constructor and indexer,
				// so impl column 0 reads as 1.
				return impl.Column + 1;
			}
		}

		public double ColumnWidth
		{
			get {
				return impl.ColumnWidth;
			}
			set {
				impl.ColumnWidth = value;
			}
		}

		public Range Columns
		{
			get {
				return new Range(impl.Columns);
			}
		}

		public int Count
		{
			get {
				return impl.Count;
			}
		}

		public Range CurrentRegion
		{
			get {
				return new Range(impl.CurrentRegion);
			}
		}

		public Range EntireColumn
		{
			get {
				return new Range(impl.EntireColumn);
			}
		}

		public Range EntireRow
		{
			get {
				return new Range(impl.EntireRow);
			}
		}

		public Font Font
		{
			get {
				return new Font(impl.Font);
			}
		}

		public string Formula
		{
			get {
				return impl.Formula;
			}
			set {
				impl.Formula = value;
			}
		}

		internal BooleanWrapper FormulaHidden
		{
			get {
				return impl.FormulaHidden;
			}
			set {
				impl.FormulaHidden = value;
			}
		}

		public string FormulaR1C1
		{
			get {
				return impl.FormulaR1C1;
			}
			set {
				impl.FormulaR1C1 = value;
			}
		}

		internal BooleanWrapper HasFormula
		{
			get {
				return impl.HasFormula;
			}
		}

		public int Height
		{
			get {
				return impl.Height;
			}
		}

		internal BooleanWrapper Hidden
		{
			get {
				return impl.Hidden;
			}
			set {
				impl.Hidden = value;
			}
		}

		public HAlign HorizontalAlignment
		{
			get {
				return impl.HorizontalAlignment;
			}
			set {
				impl.HorizontalAlignment = value;
			}
		}

		internal ReadingOrder Direction
		{
			get {
				return impl.Direction;
			}
			set {
				impl.Direction = value;
			}
		}

		internal Hyperlinks Hyperlinks
		{
			get {
				// Builds the collection from this wrapper itself rather than from impl, unlike the
				// other object-valued properties.
				return new Hyperlinks(this);
			}
		}

		public void Insert()
		{
			// Shifts existing cells right and passes false for both boolean arguments.
			impl.Insert(ShiftDirection.Right, false, false);
		}

		internal void Insert(ShiftDirection shift)
		{
			impl.Insert(shift, false, false);
		}

		internal void Insert(ShiftDirection shift, bool copyOrigin)
		{
			impl.Insert(shift, copyOrigin, false);
		}

		public void InsertRangeOnly(ShiftDirection shift)
		{
			// Passes true for both boolean arguments, where the Insert overloads pass false for
			// the last one. The two-argument overload below adds skipShift as a fourth argument.
			impl.Insert(shift, true, true);
		}

		public void InsertRangeOnly(ShiftDirection shift, bool skipShift)
		{
			impl.Insert(shift, true, true, skipShift);
		}

		public void CopyStyle(Range origin)
		{
			impl.CopyStyle(origin.impl);
		}

		public void RemoveStyle()
		{
			impl.RemoveStyle();
		}

		public void Clear()
		{
			impl.Clear();
		}

		public int IndentLevel
		{
			get {
				return impl.IndentLevel;
			}
			set {
				impl.IndentLevel = value;
			}
		}

		public Interior Interior
		{
			get {
				return new Interior(impl.Interior);
			}
		}

		public Range this[int rowIndex, int columnIndex]
		{
			get {
				// Both indexes are 1-based and are reduced by one before indexing impl, so this[1,
				// 1] reaches impl[0, 0].
				return new Range(impl[rowIndex - 1, columnIndex - 1]);
			}
		}

		public Range this[string address]
		{
			get {
				// The address string reaches impl unchanged.
				return new Range(impl[address]);
			}
		}

		public int ListHeaderRows
		{
			get {
				return impl.ListHeaderRows;
			}
		}

		internal BooleanWrapper Locked
		{
			get {
				return impl.Locked;
			}
			set {
				impl.Locked = value;
			}
		}

		public Range MergeArea
		{
			get {
				return new Range(impl.MergeArea);
			}
		}

		internal BooleanWrapper MergeCells
		{
			get {
				return impl.MergeCells;
			}
			set {
				impl.MergeCells = value;
			}
		}

		internal Name Name
		{
			get {
				return new Name(impl.Name);
			}
		}

		public string NumberFormat
		{
			get {
				return impl.NumberFormat;
			}
			set {
				impl.NumberFormat = value;
			}
		}

		public IntegerWrapper Orientation
		{
			get {
				return impl.Orientation;
			}
			set {
				impl.Orientation = value;
			}
		}

		public int OutlineLevel
		{
			get {
				return impl.OutlineLevel;
			}
			set {
				impl.OutlineLevel = value;
			}
		}

		internal PageBreak PageBreak
		{
			get {
				return impl.PageBreak;
			}
			set {
				impl.PageBreak = value;
			}
		}

		internal ReadingOrder ReadingOrder
		{
			get {
				return impl.ReadingOrder;
			}
			set {
				impl.ReadingOrder = value;
			}
		}

		public Range Resize(int h, int w)
		{
			// Passes h and w to impl unchanged, with no 1-based conversion.
			return new Range(impl.Resize(h, w));
		}

		public int Row
		{
			get {
				// Same conversion as Column: impl row 0 reads as 1.
				return impl.Row + 1;
			}
		}

		public double RowHeight
		{
			get {
				return impl.RowHeight;
			}
			set {
				impl.RowHeight = value;
			}
		}

		public Range Rows
		{
			get {
				return new Range(impl.Rows);
			}
		}

		public bool ShowDetail
		{
			get {
				return impl.ShowDetail;
			}
			set {
				impl.ShowDetail = value;
			}
		}

		internal BooleanWrapper ShrinkToFit
		{
			get {
				return impl.ShrinkToFit;
			}
			set {
				impl.ShrinkToFit = value;
			}
		}

		public object Style
		{
			get {
				return new StyleWrapper(impl.Style);
			}
			set {
				// The setter acts only on string values. The string is a key into the workbook's
				// StyleTable, and impl is parented to that style's StyleXf. Values of any other
				// type are ignored, and a null value throws from GetType.
				if (value.GetType() == typeof(string)) {
					impl.SetParent(impl.Worksheet.Workbook.StyleTable[(string)value].StyleXf);
				}
			}
		}

		internal BooleanWrapper Summary
		{
			get {
				return impl.Summary;
			}
		}

		public string Text
		{
			get {
				return impl.Text;
			}
		}

		internal BooleanWrapper UseStandardHeight
		{
			get {
				return impl.UseStandardHeight;
			}
			set {
				impl.UseStandardHeight = value;
			}
		}

		internal BooleanWrapper UseStandardWidth
		{
			get {
				return impl.UseStandardWidth;
			}
			set {
				impl.UseStandardWidth = value;
			}
		}

		public object Value
		{
			get {
				return impl.Value;
			}
			set {
				impl.Value = value;
			}
		}

		public VAlign VerticalAlignment
		{
			get {
				return impl.VerticalAlignment;
			}
			set {
				impl.VerticalAlignment = value;
			}
		}

		public int Width
		{
			get {
				return impl.Width;
			}
		}

		public Worksheet Worksheet
		{
			get {
				return new Worksheet(impl.Worksheet);
			}
		}

		public BooleanWrapper WrapText
		{
			get {
				return impl.WrapText;
			}
			set {
				impl.WrapText = value;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			// The non-generic interface route, which delegates to the public GetEnumerator.
			return GetEnumerator();
		}

		/// <summary>
		/// Adapts impl's enumerator so each item comes out as a public Range bound to the worksheet
		/// captured when enumeration started.
		/// </summary>
		private class Enumerator : IEnumerator
		{
			private WorksheetData ws;
			private IEnumerator enumerator;

			public Enumerator(WorksheetData ws, IEnumerator enumerator)
			{
				this.ws = ws;
				this.enumerator = enumerator;
			}

			object IEnumerator.Current
			{
				get {
					// An exact type match on Cell: a cell becomes a one-cell range at its own row
					// and column.
					if (enumerator.Current.GetType() == typeof(Cell)) {
						Cell cell = (Cell)enumerator.Current;
						return new Range(MSApi.Range.GetRange(ws, cell.Row, cell.Column, cell.Row, cell.Column));
					}
					// Any other item is cast to MSApi.Range and rebuilt from its corner, using
					// Height and Width as counts. A range at row 2, column 3 with Height 4 and
					// Width 2 becomes rows 2 to 5 and columns 3 to 4.
					MSApi.Range range = (MSApi.Range)enumerator.Current;
					return new Range(MSApi.Range.GetRange(ws, range.Row, range.Column,
						range.Row + range.Height - 1, range.Column + range.Width - 1));
				}
			}

			bool IEnumerator.MoveNext()
			{
				return enumerator.MoveNext();
			}

			void IEnumerator.Reset()
			{
				enumerator.Reset();
			}
		}

		public IEnumerator GetEnumerator()
		{
			// Reads impl.Worksheet once, so every yielded Range belongs to that worksheet.
			return new Enumerator(impl.Worksheet, impl.GetEnumerator());
		}

		internal FormatConditionCollection FormatConditions
		{
			get {
				// Reads Worksheet, which builds a new Worksheet wrapper, only to reach its wsImpl.
				// That is paired with impl's cell references.
				return new FormatConditionCollection(
					new MSApi.FormatConditions(this.Worksheet.wsImpl, this.impl.CellReferences));
			}
		}

		public Range Offset(int rowOffset, int columnOffset)
		{
			// Both offsets pass to impl unchanged, with no index conversion.
			return new Range(impl.Offset(rowOffset, columnOffset));
		}

		internal void Delete(ShiftDirection direction)
		{
			impl.Delete(direction);
		}

		public static Range FindNamedRange(string sheetName, string rangeName, Worksheet ws)
		{
			// Resolves the name through a NamesProvider built over ws's workbook on each call.
			return new Range(MSApi.Range.FindNamedRange(sheetName, rangeName, new NamesProvider(ws.wsImpl.Workbook)));
		}

		public static bool ContainsNamedRange(string rangeName, Worksheet ws)
		{
			// Checks only the range name against the workbook's names; unlike FindNamedRange, it
			// takes no sheet name.
			return new NamesProvider(ws.wsImpl.Workbook).Contains(rangeName);
		}
	}
}
