/*
 * Exposes a workbook's sheet list as Worksheet objects, creating a new wrapper around the
 * underlying WorksheetData on every indexer read and every enumeration step. Besides lookup and
 * Add, it copies a range's values, formats or both from the range's own sheet to the same
 * addresses on every other sheet. That fill walks the sheets with the enumerator defined at the
 * end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.SharpCells.Implementation;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal;

namespace GrapeCity.SharpCells
{
	/// <summary>
	/// Represents the collection of sheets in a Microsoft Excel workbook
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public sealed class Worksheets : IEnumerable
	{
		private WorkbookData workbook;

		internal Worksheets( WorkbookData workbook )
		{
			this.workbook = workbook;
		}

		public int Count
		{
			get
			{
				return workbook.Worksheets.Count;
			}
		}
		
		internal RowBreaks HPageBreaks
		{ 
			get
			{
				// Built over a snapshot list of every sheet, upcast to SheetData; a new collection
				// is made on each read.
				return new RowBreaks( workbook.Worksheets.Select<WorksheetData, SheetData>( x => x ).ToList() );
			}
		}

		internal ColumnBreaks VPageBreaks
		{
			get 
			{
				// Same snapshot approach as HPageBreaks, for column breaks.
				return new ColumnBreaks( workbook.Worksheets.Select<WorksheetData, SheetData>( x => x ).ToList() );
			}
		}

		/// <summary>
		/// Indexer method
		/// </summary>
		/// <param name="index">Index of requared <see cref="Worksheet"/></param>
		/// <returns>required <see cref="Worksheet"/> object</returns>
		public Worksheet this[ int index ] 
		{ 
			get 
			{ 
				// One-based: index 1 maps to element 0 of the underlying list.
				return new Worksheet( workbook.Worksheets[ index - 1 ] );
			}
		}

		/// <summary>
		/// Indexer method
		/// </summary>
		/// <param name="name">Sheet name of requared <see cref="Worksheet"/> object</param>
		/// <returns>required <see cref="Worksheet"/> object</returns>
		public Worksheet this[ string name ] 
		{
			get 
			{
				// Lookup by name is handled by the workbook; the result is wrapped without a null
				// check here.
				return new Worksheet( workbook.GetWorksheetByNames( name ) );
			}
		}

		/// <summary>
		/// Adds new sheet to <see cref="Worksheets"/> collection
		/// </summary>
		/// <returns>Newly created <see cref="Worksheet"/> object</returns>
		public Worksheet Add()
		{
			// Creates the sheet in the workbook and wraps it.
			return new Worksheet( workbook.AddWorksheet() );
		}

		#region FillAcrossSheets
		internal void FillAcrossSheets(Range range, FillWith fillWithType)
		{
			// FillWith values other than All, Contents and Formats do nothing; with All, values
			// are copied before formats.
			switch (fillWithType)
			{
				case FillWith.All:
					FillContent(range);
					FillFormat(range);
					break;

				case FillWith.Contents:
					FillContent(range);
					break;

				case FillWith.Formats:
					FillFormat(range);
					break;
			}
		}

		private void FillContent(Range range)
		{
			// Sheets are compared by name, so the source sheet is skipped, and each cell's value
			// is written to the same address on every other sheet.
			foreach (Worksheet ws in this)
				if (ws.Name != range.Worksheet.Name)
				{
					foreach(Range cell in range)
					{
						// The address is absolute in row and column and in A1 style, then resolved
						// through the target sheet's Range.
						ws.Range[cell.Address(true, true, ReferenceStyle.A1, false)].Value = cell.Value;
					}
				}
		}

		private void FillFormat(Range range)
		{
			// Same walk as FillContent, but each target cell receives the source cell's formatting
			// instead of its value.
			foreach (Worksheet ws in this)
				if (ws.Name != range.Worksheet.Name)
				{
					foreach(Range cell in range)
					{
						CopyFormat(cell, ws.Range[cell.Address(true, true, ReferenceStyle.A1, false)]);
					}
				}
		}

		/// <summary>
		/// Copies font settings, the color, weight and line style of six border positions (both
		/// diagonals and the four edges), and the interior color and pattern; no other formatting
		/// is copied.
		/// </summary>
		private void CopyFormat(Range from, Range to)
		{
			to.Font.Name = from.Font.Name;
			to.Font.Bold = from.Font.Bold;
			to.Font.Italic = from.Font.Italic;
			to.Font.ColorIndex = from.Font.ColorIndex;
			to.Font.OutlineFont = from.Font.OutlineFont;
			to.Font.Shadow = from.Font.Shadow;
			to.Font.Size = from.Font.Size;
			to.Font.Strikethrough = from.Font.Strikethrough;
			to.Font.Subscript = from.Font.Subscript;
			to.Font.Superscript = from.Font.Superscript;
			to.Font.Underline = from.Font.Underline;
			to.Borders[BordersIndex.DiagonalDown].ColorIndex = from.Borders[BordersIndex.DiagonalDown].ColorIndex;
			to.Borders[BordersIndex.DiagonalDown].Weight = from.Borders[BordersIndex.DiagonalDown].Weight;
			to.Borders[BordersIndex.DiagonalDown].LineStyle = from.Borders[BordersIndex.DiagonalDown].LineStyle;
			to.Borders[BordersIndex.DiagonalUp].ColorIndex = from.Borders[BordersIndex.DiagonalUp].ColorIndex;
			to.Borders[BordersIndex.DiagonalUp].Weight = from.Borders[BordersIndex.DiagonalUp].Weight;
			to.Borders[BordersIndex.DiagonalUp].LineStyle = from.Borders[BordersIndex.DiagonalUp].LineStyle;
			to.Borders[BordersIndex.EdgeBottom].ColorIndex = from.Borders[BordersIndex.EdgeBottom].ColorIndex;
			to.Borders[BordersIndex.EdgeBottom].Weight = from.Borders[BordersIndex.EdgeBottom].Weight;
			to.Borders[BordersIndex.EdgeBottom].LineStyle = from.Borders[BordersIndex.EdgeBottom].LineStyle;
			to.Borders[BordersIndex.EdgeLeft].ColorIndex = from.Borders[BordersIndex.EdgeLeft].ColorIndex;
			to.Borders[BordersIndex.EdgeLeft].Weight = from.Borders[BordersIndex.EdgeLeft].Weight;
			to.Borders[BordersIndex.EdgeLeft].LineStyle = from.Borders[BordersIndex.EdgeLeft].LineStyle;
			to.Borders[BordersIndex.EdgeRight].ColorIndex = from.Borders[BordersIndex.EdgeRight].ColorIndex;
			to.Borders[BordersIndex.EdgeRight].Weight = from.Borders[BordersIndex.EdgeRight].Weight;
			to.Borders[BordersIndex.EdgeRight].LineStyle = from.Borders[BordersIndex.EdgeRight].LineStyle;
			to.Borders[BordersIndex.EdgeTop].ColorIndex = from.Borders[BordersIndex.EdgeTop].ColorIndex;
			to.Borders[BordersIndex.EdgeTop].Weight = from.Borders[BordersIndex.EdgeTop].Weight;
			to.Borders[BordersIndex.EdgeTop].LineStyle = from.Borders[BordersIndex.EdgeTop].LineStyle;
			to.Interior.ColorIndex = from.Interior.ColorIndex;
			to.Interior.Pattern = from.Interior.Pattern;
			to.Interior.PatternColorIndex = from.Interior.PatternColorIndex;
		}
		#endregion

		#region IEnumerable Members

		/// <summary>
		/// The enumerator walks the workbook's live sheet list rather than a copy.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return new WorksheetEnumerator( workbook.Worksheets.GetEnumerator() );
		}

		/// <summary>
		/// Adapts an enumerator of WorksheetData to yield Worksheet objects; both Current members
		/// create a new wrapper on each read.
		/// </summary>
		internal class WorksheetEnumerator : IEnumerator
		{
			private IEnumerator wsde;

			public WorksheetEnumerator( IEnumerator worksheetDataEnumerator )
			{
				wsde = worksheetDataEnumerator;
			}

			#region IEnumerator Members

			public void Reset()
			{
				wsde.Reset();
			}

			object IEnumerator.Current
			{
				get
				{
					return Current;
				}
			}

			public Worksheet Current
			{
				get
				{
					return new Worksheet( (WorksheetData)wsde.Current );
				}
			}

			public bool MoveNext()
			{
				return wsde.MoveNext();
			}

			#endregion
		}
		#endregion
	}
}
