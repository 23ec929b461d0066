/*
 * Computes pixel sizes for a sheet's columns and rows, and maps a pixel distance to a row or
 * column index plus an offset within it. Column widths come from the stored widths, scaled by the
 * book's pixels per character. Rows with a fixed height convert their stored twips to pixels.
 * Auto-sized rows are measured through the book's MeasureString delegate as their tallest cell and
 * cached per instance. LocateRowOrColumn walks forward from a start position using these sizes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.SpreadBuilder;
using GrapeCity.SpreadBuilder.Cells;
using GrapeCity.SpreadBuilder.Style;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	internal sealed class SheetMetrics
	{
		internal const float DefaultXlRowHeightInches = 0.17708f;
		/// <summary>
		/// Converts the inches constant to twips (1440 per inch) before converting to pixels.
		/// </summary>
		internal static readonly int DefaultRowHeightInPixel = (int)SheetConversions.TwipsToPixels((int)Math.Round(DefaultXlRowHeightInches * 1440f));

		private readonly DDSheet sheet;
		/// <summary>
		/// Holds measured heights of auto-sized rows only; each entry is added once and reused for
		/// the life of this instance.
		/// </summary>
		private readonly IDictionary<int, int> rowHeightCache;

		public SheetMetrics(DDSheet sheet)
		{
			this.sheet = sheet;
			rowHeightCache = new Dictionary<int, int>();
		}

		public int GetColumnWidthInPixel(int columnIndex)
		{
			return SheetConversions.ColumnWidthToPixels(sheet.ColInfos.GetColumnWidth((short)columnIndex), sheet.ParentSheets.OwnerBook.PixelsPerChar);
		}

		public int GetRowHeightInPixel(int rowIndex)
		{
			if (!sheet.GetRowAutoSize(rowIndex))
			{
				return (int)SheetConversions.TwipsToPixels(sheet.GetRowHeight(rowIndex));
			}

			// The cache is checked after the auto-size test, so fixed-height rows always read
			// their current stored height.
			if (rowHeightCache.TryGetValue(rowIndex, out var rowHeightInPixel))
			{
				return rowHeightInPixel;
			}

			SheetRow biffRow = sheet.BiffRows[rowIndex, false];
			// Returning the default here skips the cache, so this row is examined again on later
			// calls.
			if (biffRow == null || sheet.ParentSheets.OwnerBook.MeasureString == null)
			{
				return DefaultRowHeightInPixel;
			}

			var rowHeight = DefaultRowHeightInPixel;
			foreach (BiffCellBase cell in biffRow.BiffCells)
			{
				if (cell == null)
				{
					continue;
				}

				var columnIndex = cell.Column;
				var ddCell = sheet.Cell(rowIndex, columnIndex);
				// Cells merged across several rows are skipped, so their text cannot stretch this
				// single row.
				if (IsCellInMultiRowMerge(ddCell))
				{
					continue;
				}

				var cellHeight = GetCellHeightInPixel(ddCell);
				// The row never ends up shorter than the default height, even if every cell
				// measures smaller.
				rowHeight = Math.Max(rowHeight, cellHeight);
			}

			rowHeightCache.Add(rowIndex, rowHeight);
			return rowHeight;
		}

		private int GetCellHeightInPixel(DDCell cell)
		{
			var value = cell.GetValue();
			var text = value as string;
			// Non-text values, unwrapped text, Fill alignment and multi-column merges are sized as
			// one line of the cell's font, ignoring the actual text.
			var needAdapt = (text == null || !cell.WrapText ||
							 cell.Alignment == HorzAlignments.Fill ||
							 IsCellInMultiColumnMerge(cell));
			var measureString = cell.ParentSheet.ParentSheets.OwnerBook.MeasureString;
			if (needAdapt)
			{
				return AdaptOnHeight(new StringMeasurementParams()
				{
					FontName = cell.FontName,
					FontSize = (float)cell.FontSize,
					FontBold = cell.FontBold,
					FontItalic = cell.FontItalic,
					MaxWidth = 0,
				}, measureString);
			}
			else
			{
				var columnWidthInPixel = GetColumnWidthInPixel(cell.Column);

				// Wrapped text is measured with the column width as the wrap limit, so longer text
				// gives more lines and a taller cell.
				var textSize = measureString(text, new StringMeasurementParams()
				{
					FontName = cell.FontName,
					FontSize = (float)cell.FontSize,
					FontBold = cell.FontBold,
					FontItalic = cell.FontItalic,
					MaxWidth = columnWidthInPixel,
				});
				return (int)Math.Ceiling(textSize.Height);
			}
		}

		private static int AdaptOnHeight(StringMeasurementParams param, Func<string, StringMeasurementParams, SizeF> measureString)
		{
			// Measuring a single space gives the line height of the font, whatever the cell holds.
			var size = measureString(" ", param);
			return (int)Math.Ceiling(size.Height);
		}

		internal static bool IsCellInMultiRowMerge(DDCell cell)
		{
			if (!cell.IsMerged)
			{
				return false;
			}

			var mergeArea = cell.MergeArea;
			return mergeArea.RowFrom != mergeArea.RowTo;
		}

		internal static bool IsCellInMultiColumnMerge(DDCell cell)
		{
			if (!cell.IsMerged)
			{
				return false;
			}

			var mergeArea = cell.MergeArea;
			return mergeArea.ColumnFrom != mergeArea.ColumnTo;
		}

		/// <summary>
		/// Offsets are fractions of a cell, in units of 256 for rows and 1024 for columns. The loop
		/// always measures at least one cell. Example: rows 20 pixels high, startOffset 128,
		/// distance 30; the first row adds 20 - 10 = 10 and the second brings the total to 30,
		/// giving index startIndex+1 and offset 20, scaled to 256.
		/// </summary>
		internal static void LocateRowOrColumn(SheetMetrics metrics, int startIndex, int startOffset, int distance, bool isRow, out int index, out int offset)
		{
			int size = isRow ? 256 : 1024;
			int total = 0;
			index = startIndex;
			int lastSize;
			do
			{
				int current = isRow ? metrics.GetRowHeightInPixel(index) : metrics.GetColumnWidthInPixel(index);
				if (index == startIndex)
				{
					int skipped = (int)((float)current * ((float)startOffset / (float)size));
					total = current - skipped;
				}
				else
				{
					total += current;
				}

				lastSize = current;
				index++;
			}
			while (total < distance);

			// The loop leaves index one past the cell that reached the distance; step back to it
			// and turn the overshoot into a position within that cell.
			index--;
			offset = lastSize - (total - distance);
			offset = (int)((float)offset / (float)lastSize * size);
		}
	}
}
