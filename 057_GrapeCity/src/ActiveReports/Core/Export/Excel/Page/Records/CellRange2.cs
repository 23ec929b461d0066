using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Range of worksheet cells.
	/// </summary>
	/// <example>
	/// This example shows how to use the <see cref="CellRange2"/> class.
	/// <code>
	///		CellRange2 result = new CellRange2(1, 5, 1, 5, workbook.AddWorksheet());
	///		result.Merge ();
	/// </code>
	/// </example>
	/// <seealso cref="ICellRange"/>
	internal class CellRange2 : ICellRange
	{
		#region Fields

		private bool pbMerged;

		private readonly int pbStartRowNumber;
		private readonly int pbRowCount;
		private readonly int pbStartColumnNumber;
		private readonly int pbColumnCount;
		private readonly ExcelWorksheet pbWorksheet;

		private readonly CellRange3 pbRangeImpl;
		#endregion

		#region Ctors

		/// <summary>
		/// Row and column numbers are 1-based; the last row is start + count - 1, so a range
		/// starting at row 3 with 4 rows ends at row 6.
		/// </summary>
		public CellRange2(int startRowNumber, int rowCount, int startColumnNumber, int columnCount, ExcelWorksheet worksheet)
		{
			pbStartRowNumber = startRowNumber;
			pbRowCount = rowCount;
			pbStartColumnNumber = startColumnNumber;
			pbColumnCount = columnCount;
			pbWorksheet = worksheet;

			// The inner range is built once from the constructor arguments, so the bounds of a
			// CellRange2 never change after creation.
			pbRangeImpl = new CellRange3(pbWorksheet.SheetImpl, pbStartRowNumber, pbStartRowNumber + pbRowCount - 1,
														   pbStartColumnNumber, pbStartColumnNumber + pbColumnCount - 1);
		}
		#endregion

		#region Properties

		public int Count
		{
			get { return pbRangeImpl.Count; }
		}
		#endregion

		#region Methods

		/// <summary>
		/// Define if the range of cells is empty.
		/// </summary>
		/// <returns><see langword="true"/> if the range has no start row or contains no rows or no columns; otherwise, <see langword="false"/>.</returns>
		/// <remarks>
		/// The range is empty if StartRowNumber equals -1 or RowCount or ColumnCount equals 0.
		/// </remarks>
		public bool IsEmpty()
			=> pbStartRowNumber == -1 || pbRowCount == 0 || pbColumnCount == 0;

		/// <summary>
		/// Set the cell image.
		/// </summary>
		/// <param name="imageData">The byte stream to set an image from.</param>
		public object SetImage(byte[] imageData, Color bgColor, bool autoSize = true)
		{
			this.SetBackgroundColor(bgColor);
			// The value is cleared so the picture is not drawn over cell text.
			pbRangeImpl.Value = null;

			return pbWorksheet.AddImage(imageData, this.StartRowNumber, this.StartColumnNumber, this.EndRowNumber, this.EndColumnNumber, autoSize);
		}

		/// <summary>
		/// Adds a hyperlink to a cell.
		/// </summary>
		/// <param name="address">Email address (for example: "admin@microsoft.com") or a URL (for example: "http://www.microsoft.com").</param>
		/// <param name="textToDisplay">The text to display for the hyperlink.</param>
		public void AddHyperlink(string address, string textToDisplay)
		{
			// The address is passed both as the target and as the tooltip text, with an empty
			// sub-address.
			pbWorksheet.Hyperlinks.CreateHyperlinkCore(this.pbRangeImpl.range, address, string.Empty , address, textToDisplay, false);
		}

		/// <summary>
		/// Add line object.
		/// </summary>
		/// <param name="color">Line color.</param>
		/// <param name="lineStyle">Line style as an integer value.</param>
		/// <param name="lineCap">Line cap as an integer value.</param>
		/// <param name="lineWidth">Line width.</param>
		/// <param name="flip">Flip or not.</param>
		/// <param name="compoundStyle">Compound style as an integer value.</param>
		public void SetLine(Color color, int lineStyle, int lineCap, float lineWidth, bool flip, int compoundStyle)
		{
			// The line color is stored through the cell font first so that it is registered in the
			// palette and gains a color index.
			this.SetFont(new FontInfo2 { Color = color });
			// The font color index is 1-based while AddLine takes a 0-based index, hence the minus
			// one.
			pbWorksheet.AddLine(this.pbRangeImpl.Font.ColorIndex - 1, lineStyle, lineCap, lineWidth, flip,
				this.StartRowNumber, this.StartColumnNumber, this.EndRowNumber, this.EndColumnNumber, compoundStyle);
		}

		/// <summary>
		/// Returns the index of the first row in the cell or the top row in the range of cells, or returns -1 if the range is empty.
		/// </summary>
		public int StartRowNumber
		{
			get { return pbStartRowNumber; }
		}

		/// <summary>
		/// Returns the number of total rows in the cell or range of cells.
		/// </summary>
		public int RowCount
		{
			get { return pbRowCount; }
		}

		/// <summary>
		/// Returns the index of the bottom row in the cell or the bottom row in the range of cells.
		/// </summary>
		public int EndRowNumber
		{
			get { return pbStartRowNumber + pbRowCount - 1; }
		}

		/// <summary>
		/// Returns the index of the first column in the cell or the left column in the range of cells.
		/// </summary>
		public int StartColumnNumber
		{
			get { return pbStartColumnNumber; }
		}

		/// <summary>
		/// Returns the number of total columns in the cell or range of cells.
		/// </summary>
		public int ColumnCount
		{
			get { return pbColumnCount; }
		}

		/// <summary>
		/// Returns the index of the last column in the cell or the last column in the range of cells.
		/// </summary>
		public int EndColumnNumber
		{
			get { return pbStartColumnNumber + pbColumnCount - 1; }
		}

		public string NumberFormat => this.pbRangeImpl.NumberFormat;

		public string Text
		{
			get
			{
				// "General" or an empty format means the text of the cell is used as stored; any
				// other format is applied to Value through string.Format with the current culture.
				return !HasFormat() ?
					this.pbRangeImpl.Text :
					string.Format(CultureInfo.CurrentCulture, "{0:" + this.NumberFormat + "}", Value);
			}
		}

		public object Value => this.pbRangeImpl.Value;

		private bool HasFormat()
		{
			string s = this.NumberFormat;
			return !String.IsNullOrEmpty(s) && !s.Equals("General");
		}

		/// <summary>
		/// Merge the cells in the range.
		/// Skip empty cells.
		/// </summary>
		public void Merge()
		{
			// A single cell, an already merged range or an empty range is left alone, so calling
			// Merge twice has no effect.
			if (Count <= 1 || pbMerged || IsEmpty())
				return;

			pbMerged = true;

			this.pbRangeImpl.Merge();

			// After merging, the style of the first cell of each column (or row) is copied across
			// so that borders and fill cover the whole merged area.
			if (pbRangeImpl.Rows.Count > 1)
				CopyMergedStyle(pbRangeImpl, false);

			if (pbRangeImpl.Columns.Count > 1)
				CopyMergedStyle(pbRangeImpl, true);
		}

		/// <summary>
		/// Unmerge the cells in the range.
		/// Skip empty cells.
		/// </summary>
		public void UnMerge()
		{
			if (!pbMerged || IsEmpty())
				return;

			pbMerged = false;

			// A one-cell range was never merged, so only larger ranges are unmerged and their
			// style removed.
			if (pbRangeImpl.Count > 1)
			{
				this.pbRangeImpl.Unmerge();
				this.pbRangeImpl.RemoveStyle();
			}
		}

		/// <summary>
		/// Remerge the cells in the range.
		/// In contrast to regular Merge, skips state checks.
		/// Skip empty cells.
		/// </summary>
		public void ReMerge()
		{
			// Unlike Merge, this runs for single cells and ranges already merged, and copies style
			// only along columns.
			if (IsEmpty())
				return;

			//unmerge if previously merged
			if (pbMerged && this.pbRangeImpl.Count > 1)
				this.pbRangeImpl.Unmerge();

			pbMerged = true;

			this.pbRangeImpl.Merge();
			CopyMergedStyle(pbRangeImpl, false);
		}

		public bool Merged
		{
			get { return this.pbMerged; }
		}

		/// <summary>
		/// Clears the text of all cells in the range.
		/// </summary>
		public void Clear()
		{
			this.pbRangeImpl.Clear();
		}

		/// <summary>
		/// Copy styles between cells in the range.
		/// </summary>
		/// <param name="range">Range.</param>
		/// <param name="rowMerged">Row merged or column.</param>
		private static void CopyMergedStyle(CellRange3 range, bool rowMerged)
		{
			// Only the first cell of each row or column is the style source; the break stops after
			// it.
			if (rowMerged)
			{
				foreach (CellRange3 row in range.Rows)
					foreach (CellRange3 cell in row.Cells)
					{
						row.CopyStyle(cell);
						break;
					}
			}
			else
			{
				foreach (CellRange3 column in range.Columns)
					foreach (CellRange3 cell in column.Cells)
					{
						column.CopyStyle(cell);
						break;
					}
			}
		}

		public IDelayedContext GetDelayedContext()
		{
			return new DelayedRangeContext(this.pbRangeImpl);
		}

		public void SetValue(object value) => this.pbRangeImpl.Value = value;

		public void SetNumberFormat(string format)
		{
			// Each setter below writes only when the value differs, which avoids needless style
			// changes on the cell.
			if (format != this.pbRangeImpl.NumberFormat)
				this.pbRangeImpl.NumberFormat = format;
		}

		public void SetIndentLevel(int indentLevel)
		{
			if (indentLevel != this.pbRangeImpl.IndentLevel)
				this.pbRangeImpl.IndentLevel = indentLevel;
		}

		public void SetFont(FontInfo2 fontInfo)
		{
			FontFormat font = this.pbRangeImpl.Font;

			// Colors are compared by ARGB value, so a named color and an equal unnamed color count
			// as the same.
			if (fontInfo.Color.ToArgb() != font.Color.ToArgb())
				font.Color = fontInfo.Color;

			if (fontInfo.FontStyle != font.Name)
				font.Name = fontInfo.FontStyle;

			if (fontInfo.Size != font.Size)
				font.Size = fontInfo.Size;

			if ((NullableBool) fontInfo.Italic != font.Italic)
				font.Italic = (NullableBool) fontInfo.Italic;

			if ((NullableBool) fontInfo.Bold != font.Bold)
				font.Bold = (NullableBool) fontInfo.Bold;

			// Double underline wins over single when both flags are set.
			GrapeCity.SharpCells.UnderlineStyle underline = fontInfo.DoubleUnderline ? GrapeCity.SharpCells.UnderlineStyle.Double :
				fontInfo.Underline ? GrapeCity.SharpCells.UnderlineStyle.Single : GrapeCity.SharpCells.UnderlineStyle.None;
			if (underline != font.Underline)
				font.Underline = underline;

			if ((NullableBool) fontInfo.Strikethrough != font.Strikethrough)
				font.Strikethrough = (NullableBool) fontInfo.Strikethrough;
		}

		public void SetBackgroundColor(Color color)
		{
			// A transparent color leaves the existing fill unchanged instead of clearing it.
			if (color == Color.Transparent)
				return;

			pbRangeImpl.Interior.Color = color;
		}

		Color ICellRange.BackGroundColor => pbRangeImpl.Interior.Color;

		Color ICellRange.Color => pbRangeImpl.Font.Color;

		internal int FontColorIndex => pbRangeImpl.Font.ColorIndex;

		public void SetOrientation(int angle)
		{
			pbRangeImpl.Orientation = (IntegerWrapper) angle;
		}

		public string FontName => pbRangeImpl.Font.Name;

		public double FontSize => pbRangeImpl.Font.Size;

		public void SetBorders(IReadOnlyDictionary<GrapeCity.ActiveReports.Export.Excel.DDR.Common.BorderIndex, BorderSpec> borders)
		{
			foreach (var border in borders)
			{
				BorderHelper.ApplyBorder(pbRangeImpl, border.Key, border.Value);
			}
		}

		public FormatBase GetBorder(GrapeCity.SharpCells.BordersIndex index)
		{
			var border = pbRangeImpl.Borders[index];

			return border;
		}

		bool ICellRange.WrapText
		{
			get { return (bool) pbRangeImpl.WrapText; }
		}

		bool ICellRange.Bold
		{
			get { return (bool) pbRangeImpl.Font.Bold; }
		}

		bool ICellRange.SingleUnderline
		{
			get { return this.FontUnderline == GrapeCity.SharpCells.UnderlineStyle.Single; }
		}

		bool ICellRange.DoubleUnderline
		{
			get { return this.FontUnderline == GrapeCity.SharpCells.UnderlineStyle.Double; }
		}

		private GrapeCity.SharpCells.UnderlineStyle FontUnderline => pbRangeImpl.Font.Underline;

		bool ICellRange.LineThrough
		{
			get { return (bool) pbRangeImpl.Font.Strikethrough; }
		}

		public GrapeCity.SharpCells.HAlign HorizontalAlignment => pbRangeImpl.HorizontalAlignment;

		public GrapeCity.SharpCells.VAlign VerticalAlignment => pbRangeImpl.VerticalAlignment;

		int ICellRange.Orientation
		{
			get { return (int) pbRangeImpl.Orientation; }
		}

		public void SetHorizontalAlignment(GrapeCity.ActiveReports.Export.Excel.DDR.Common.CellHorizontalAlign align)
		{
			GrapeCity.SharpCells.HAlign resolvedAlign = StyleConverter.ResolveHAlign(align);
			if (resolvedAlign != pbRangeImpl.HorizontalAlignment)
				pbRangeImpl.HorizontalAlignment = resolvedAlign;
		}

		public void SetVerticalAlignment(GrapeCity.ActiveReports.Export.Excel.DDR.Common.CellVerticalAlign align)
		{
			GrapeCity.SharpCells.VAlign resolvedAlign = StyleConverter.ResolveVAlign(align);
			if (resolvedAlign != pbRangeImpl.VerticalAlignment)
				pbRangeImpl.VerticalAlignment = resolvedAlign;
		}

		public void SetWrapText(bool wrap)
		{
			if (this.pbRangeImpl.WrapText != (NullableBool) wrap)
				pbRangeImpl.WrapText = (NullableBool) wrap;
		}

		public override string ToString()
		{
			// The "$" signs are stripped, so an absolute address such as $A$1:$B$2 is shown as
			// A1:B2.
			return this.pbRangeImpl.range.Address(true, true, GrapeCity.SharpCells.ReferenceStyle.A1, false, null).Replace("$", "");
		}

		public void SetDirection(string direction)
		{
			this.pbRangeImpl.ReadingOrderDirection = StyleConverter.ResolveReadingOrder(direction);
		}

		public GrapeCity.SharpCells.ReadingOrder Direction
		{
			get { return this.pbRangeImpl.ReadingOrderDirection; }
		}
		#endregion
	}
}
