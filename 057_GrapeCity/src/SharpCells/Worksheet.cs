/*
 * Adds worksheet-only features to Sheet over a WorksheetData: ranges, page setup, page breaks,
 * protection, names, shapes, and low-level row, column and cell moves. Range-returning members use
 * the 1-based Range wrapper, while the Shift, Copy and Remove helpers pass indexes straight to
 * wsImpl with no conversion. The row-data helpers change the rows first and then shift the
 * matching row infos by the same count.
 */
using System;
using GrapeCity.SharpCells.Implementation;
using GrapeCity.SharpCells.MSApi;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.I;
using System.ComponentModel;

namespace GrapeCity.SharpCells
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class Worksheet : Sheet
	{
		internal const int MaxRowsPerSheet = 65536;

		/// <summary>
		/// The same object passed to the base class as impl, kept here with its worksheet type.
		/// </summary>
		public WorksheetData wsImpl;
		private Shapes shapes;

		internal Worksheet(WorksheetData impl) : base(impl)
		{
			wsImpl = impl;
		}

		public PageSetup PageSetup
		{
			get {
				return new PageSetup(wsImpl.PageSetup);
			}
		}

		public Range Cells
		{
			get {
				// Wraps a WorksheetRange over the whole sheet, unlike Range, which goes through
				// GetRange.
				return new Range(new WorksheetRange(this.wsImpl));
			}
		}

		public Range Columns
		{
			get {
				// Reads Range, so each call builds a new sheet range before taking its columns.
				return Range.Columns;
			}
		}

		internal HPageBreaks HPageBreaks
		{
			get {
				return new HPageBreaks(wsImpl);
			}
		}

		internal Hyperlinks Hyperlinks
		{
			get {
				return new Hyperlinks(wsImpl);
			}
		}

		public int Index
		{
			get {
				return wsImpl.Index;
			}
		}

		public bool ProtectContents {
			get {
				return wsImpl.ProtectContents;
			}
		}

		internal Protection Protection
		{
			get {
				return new Protection(wsImpl.Protection);
			}
		}

		public bool ProtectionMode {
			get {
				return wsImpl.ProtectionMode;
			}
		}

		public Range Range
		{
			get {
				// All four bounds pass as -1 straight to GetRange, bypassing the 1-based public
				// constructor.
				return new Range(MSApi.Range.GetRange(wsImpl, -1, -1, -1, -1));
			}
		}

		public Range Rows
		{
			get {
				return Range.Rows;
			}
		}

		public double StandardHeight {
			get {
				return wsImpl.StandardHeight;
			}
		}

		public double StandardWidth {
			get {
				return wsImpl.StandardWidth;
			}
		}

		public Range UsedRange
		{
			get {
				return new Range(MSApi.Range.UsedRange(wsImpl));
			}
		}

		internal SheetVisibility Visible {
			get {
				return wsImpl.Visible;
			}
			set {
				wsImpl.Visible = value;
			}
		}

		internal VPageBreaks VPageBreaks
		{
			get {
				return new VPageBreaks(wsImpl);
			}
		}

		internal Names Names
		{
			get {
				return new Names(null, wsImpl);
			}
		}

		public void Protect(string password, bool drawingObjects, bool contents, bool scenarios, bool userInterfaceOnly, bool allowFormattingCells, bool allowFormattingColumns, bool allowFormattingRows, bool allowInsertingColumns, bool allowInsertingRows, bool allowInsertingHyperlinks, bool allowDeletingColumns, bool allowDeletingRows, bool allowSorting, bool allowFiltering, bool allowUsingPivotTables)
		{
			wsImpl.Protect(password, drawingObjects, contents, scenarios, userInterfaceOnly, allowFormattingCells, allowFormattingColumns, allowFormattingRows, allowInsertingColumns, allowInsertingRows, allowInsertingHyperlinks, allowDeletingColumns, allowDeletingRows, allowSorting, allowFiltering, allowUsingPivotTables);
		}

		public void ResetAllPageBreaks()
		{
			// Deletes each horizontal break and then each vertical break, iterating collections
			// built fresh by each property read.
			foreach (IHPageBreak hbreak in HPageBreaks) {
				hbreak.Delete();
			}

			foreach (IVPageBreak vbreak in VPageBreaks) {
				vbreak.Delete();
			}
		}

		public void Unprotect(string password)
		{
			wsImpl.Unprotect(password);
		}

		internal Outline Outline
		{
			get {
				return new Outline(wsImpl.WsBoolData);
			}
		}

		public Shapes Shapes
		{
			get {
				// Cached, so every read returns the same Shapes instance.
				if (shapes == null) {
					shapes = new Shapes(wsImpl);
				}
				return shapes;
			}
		}

		public void ShiftRightColumnInfos(int startAt, int count)
		{
			wsImpl.ColumnInfos.ShiftForward(startAt, count);
		}

		public void ShiftLeftColumnInfos(int startAt, int count)
		{
			wsImpl.ColumnInfos.ShiftBackward(startAt, count);
		}

		public void CopyColumnInfos(int from, int to, int count)
		{
			wsImpl.ColumnInfos.CopyFromTo(from, to, count);
		}

		public void ShiftDownRowInfos(int startAt, int count)
		{
			wsImpl.RowInfos.ShiftForward(startAt, count);
		}

		public void ShiftUpRowInfos(int startAt, int count)
		{
			wsImpl.RowInfos.ShiftBackward(startAt, count);
		}

		public void CopyRowInfos(int from, int to, int count)
		{
			wsImpl.RowInfos.CopyFromTo(from, to, count);
		}

		public void CopyCell(int fromRowIndex, int fromColumnIndex, int toRowIndex, int toColumnIndex, bool doMove)
		{
			// Indexes reach wsImpl unchanged. GetCell with false yields null for an absent cell,
			// and then nothing is copied or removed. Otherwise a clone is shifted to the target
			// position; with doMove, the source is removed before the clone is added.
			Cell cell = wsImpl.GetCell(fromRowIndex, fromColumnIndex, false);
			if (cell == null) {
				return;
			}

			Cell newCell = cell.Clone();
			newCell.Shift(toRowIndex, toColumnIndex);

			if (doMove) {
				wsImpl.RemoveAt(fromRowIndex, fromColumnIndex);
			}

			wsImpl.Add(newCell);
		}

		public void ShiftUpRowData(int startAt, int count)
		{
			int i = 0;
			// The postfix test runs the body exactly count times, and not at all for zero or less.
			// Each pass removes at the same startAt, and afterwards the row infos shift up by
			// count.
			while (i++ < count) {
				wsImpl.RemoveRow(startAt);
			}
			ShiftUpRowInfos(startAt, count);
		}

		public void ShiftDownRowData(int startAt, int count)
		{
			int i = 0;
			while (i++ < count) {
				// Inserts count blank rows at startAt, then shifts the row infos down by the same
				// count.
				wsImpl.InsertBlankRow(startAt);
			}
			ShiftDownRowInfos(startAt, count);
		}

		public void RemoveFullRows(int startRowIndex, int count)
		{
			for (int i = 0; i < count; i++) {
				// Unlike ShiftUpRowData, each pass targets startRowIndex + i, so startRowIndex 4
				// with count 3 calls RemoveFullRow for 4, 5 and 6.
				wsImpl.RemoveFullRow(startRowIndex + i);
			}
			ShiftUpRowInfos(startRowIndex, count);
		}
	}
}
