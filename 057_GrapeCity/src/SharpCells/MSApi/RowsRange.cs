/*
 * Exposes a block of whole worksheet rows, top through bottom inclusive, as a range that reads and
 * writes per-row data in the worksheet's RowInfos table. Row-wide values such as height, hidden
 * state, outline level and summary status are gathered over every row, and several getters return
 * a mixed marker (NaN, Undefined) when rows disagree. Font, Interior and Borders are created
 * lazily. Each captures, once, the row formats plus the formats of the cells the nested Enumerator
 * finds. Their getters compare every captured format and their setters write to all of them. The
 * constructor adds any missing RowInfo for the rows, and the other members then index RowInfos for
 * those rows without null checks.
 */
using System;
namespace GrapeCity.SharpCells.MSApi
{
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using GrapeCity.SharpCells.Implementation;
	using GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal;
	
	
	/// <summary>
	/// Row Api is not meant to be used programmatically inside the application directly
	/// it is mainly used by XML parser for performance.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class RowsRange : GrapeCity.SharpCells.MSApi.WorksheetRange
	{
		
		/// <summary>
		/// Cached font wrapper, built on the first read of Font and reused afterwards, so its
		/// format list reflects only the cells present at that first read.
		/// </summary>
		IFont font;
		
		/// <summary>
		/// Cached interior wrapper; like font, its format list is captured once, on the first read
		/// of Interior.
		/// </summary>
		IInterior interior;
		
		/// <summary>
		/// Cached borders wrapper; like font, its format list is captured once, on the first read
		/// of Borders.
		/// </summary>
		IBorders borders;
		
		/// <summary>
		/// Same worksheet that is passed to the base range; the nested format classes reach
		/// RowInfos through this field.
		/// </summary>
		WorksheetData worksheet;
		
		/// <summary>
		/// First row of the range, inclusive; Row returns this value and single-row getters such as
		/// OutlineLevel read this row only.
		/// </summary>
		int top;
		
		/// <summary>
		/// Last row, inclusive; Height is bottom - top + 1, so top == bottom covers exactly one
		/// row.
		/// </summary>
		int bottom;
		
		/// <summary>
		/// Adds a new RowInfo for every row in the range where RowInfos returns null, and calls
		/// GetCell for column 0 of each row. Later members index RowInfos[i] for these rows without
		/// checking for null, so they rely on this loop having run.
		/// </summary>
		public RowsRange(WorksheetData ws, int top, int bottom) : 
				base(ws)
		{
			this.top = top;
			this.bottom = bottom;
			worksheet = ws;
			for (int r = top; r <= bottom; r++)
			{
				if (worksheet.RowInfos[r] == null)
				{
					worksheet.RowInfos.Add(r, new WorksheetData.RowInfo(ws));
				}
				ws.GetCell(r, 0);
			}
		}
		
		/// <summary>
		/// Joins two single-cell addresses with a colon: column 0 of the top row and column
		/// MaxColumnNumber of the bottom row. The inner calls pass false for External, so the sheet
		/// name and "!" are prefixed only once, here.
		/// </summary>
		public override string Address(bool rowAbsolute, bool columnAbsolute, ReferenceStyle ReferenceStyle, bool External, Range RelativeTo)
		{
			string top = Range.GetRange(this.Worksheet,  this.top,  0, this.top, 0).Address(rowAbsolute, columnAbsolute, ReferenceStyle, false, RelativeTo) ;
			string bottom = Range.GetRange(this.Worksheet, this.bottom, GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.ExcelIO.MaxColumnNumber, this.bottom, GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.ExcelIO.MaxColumnNumber) .Address(rowAbsolute, columnAbsolute, ReferenceStyle, false, RelativeTo) ;
			string rangeName = top + ":" + bottom;
			
			if (External)
			{
				rangeName = Worksheet.Name + "!" + rangeName;
			}
			
			return rangeName;
		}
		
		/// <summary>
		/// Returns MaxColumnNumber whatever the number of rows or stored cells, while Width uses
		/// MaxColumnsCount.
		/// </summary>
		public override int Count
		{
			get
			{
				return GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.ExcelIO.MaxColumnNumber;
			}
		}
		
		public override double RowHeight
		{
			get
			{
				// int.MaxValue marks that no row height has been read yet; the first row in the
				// loop replaces it, and every later row is compared against that value.
				int height = int.MaxValue;
				for (int i = top; i <= bottom; i++)
				{
					if (height.Equals(int.MaxValue))
					{
						height = worksheet.RowInfos[i].Height;
					}
					if (!height.Equals(worksheet.RowInfos[i].Height))
					{
						//not all rows have the same height.
						return double.NaN;
					}
				}
				// Stored heights are ints in twentieths, so a stored 300 reads back as 15.0.
				return TransformHeightToDouble(height);
			}
			set
			{
				for (int i = top; i <= bottom; i++)
				{
					// Every row gets the same converted value; for example, 15.0 is stored as 300
					// on each row.
					worksheet.RowInfos[i].Height = TransformHeightFromDouble(value);
				}
			}
		}
		
		public override int Row
		{
			get
			{
				// Only the top row is reported, whatever the height of the range.
				return top;
			}
		}
		
		public override int Width
		{
			get
			{
				// Reports the full column count, while Count and Address use MaxColumnNumber.
				return GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.ExcelIO.MaxColumnsCount;
			}
		}
		
		public override int Height
		{
			get
			{
				return bottom - top + 1;
			}
		}
		
		public override BooleanWrapper Hidden
		{
			get
			{
				// True only when every row is hidden; a single visible row makes the getter false,
				// so a mixed block reads as not hidden.
				for (int i = top; i <= bottom; i++)
				{
					if (!worksheet.RowInfos[i].Hidden)
					{
						return false;
					}
				}
				return true;
			}
			set
			{
				for (int i = top; i <= bottom; i++)
				{
					// The setter hides or shows every row alike.
					worksheet.RowInfos[i].Hidden = value;
				}
			}
		}
		
		public override void Group()
		{
			// Each row goes one outline level deeper; this loop applies no upper limit.
			for (int i = top; i <= bottom; i++)
			{
				worksheet.RowInfos[i].OutLevel++;
			}
		}
		
		
		/// <summary>
		/// Collapse
		/// </summary>
		public void Collapse()
		{
			// Marks nested detail rows for collapsing. The stack holds the outline levels of runs
			// deeper than the top row that are still open, and a row whose level is below the
			// stack's top closes that run and gets Toggle. Example with levels 0,1,1,2,1,0 and no
			// flags set: the first 1 is pushed, the 2 is pushed, the next 1 closes the level-2 run
			// and the final 0 closes the level-1 run. Those two rows end with Collapsed false and
			// the others with Collapsed true.
			Stack<int> outlevelStack = new Stack<int>();
			// The top row's level is the base; only rows deeper than it can open a run.
			int extraLevel = worksheet.RowInfos[top].OutLevel;
			for (int i = top; i <= bottom; i++)
			{
				if (worksheet.RowInfos[i].OutLevel > extraLevel)
				{
					if (!worksheet.RowInfos[i].Collapsed)
					{
						if ((!worksheet.RowInfos[i].Toggle))
						{
							// A level is pushed only when the stack is empty or the level is
							// deeper than the current top, so a run of equal levels is pushed
							// once.
							if (((outlevelStack.Count == 0) 
										|| (outlevelStack.Peek() < worksheet.RowInfos[i].OutLevel)))
							{
								outlevelStack.Push(worksheet.RowInfos[i].OutLevel);
							}
						}
					}
				}
				// This check runs for every row, including rows that were skipped above, and pops
				// one level per row; a row that drops two levels at once closes only one run.
				if (((outlevelStack.Count > 0) 
							&& (outlevelStack.Peek() > worksheet.RowInfos[i].OutLevel)))
				{
					worksheet.RowInfos[i].Toggle = true;
					outlevelStack.Pop();
				}
				// Rows that already carried Toggle, and rows that get it here, stay uncollapsed;
				// all other rows become collapsed.
				worksheet.RowInfos[i].Collapsed = (!worksheet.RowInfos[i].Toggle);
			}
			// After the flags are set, every row of the range is hidden through the Hidden setter.
			Hidden = true;
		}
		
		public override void Ungroup()
		{
			for (int i = top; i <= bottom; i++)
			{
				// Levels never go below 0, so ungrouping a row that is already at level 0 leaves
				// it unchanged.
				if (worksheet.RowInfos[i].OutLevel > 0)
				{
					worksheet.RowInfos[i].OutLevel--;
				}
			}
		}
		
		public override int OutlineLevel
		{
			get
			{
				// Reads only the top row's level, even if the other rows differ; the setter writes
				// the same level to all rows.
				return worksheet.RowInfos[top].OutLevel;
			}
			set
			{
				for (int i = top; i <= bottom; i++)
				{
					worksheet.RowInfos[i].OutLevel = value;
				}
			}
		}
		
		public override BooleanWrapper UseStandardHeight
		{
			get
			{
				// True only if every row has exactly DefaultHeight.
				for (int i = top; i < (bottom + 1); i++)
				{
					if (worksheet.RowInfos[i].Height != WorksheetData.RowInfo.DefaultHeight)
					{
						return false;
					}
				}
				return true;
			}
			set
			{
				// Setting false does nothing; existing heights are kept.
				if (value)
				{
					for (int i = top; i < (bottom + 1); i++)
					{
						worksheet.RowInfos[i].Height = WorksheetData.RowInfo.DefaultHeight;
					}
				}
			}
		}
		
		public override GrapeCity.SharpCells.Implementation.IFont Font
		{
			get
			{
				// Built on first use and then reused, so later changes to which cells exist are
				// not picked up by this instance.
				if ((font == null))
				{
					font = new FontImplementation(this);
				}
				return font;
			}
		}
		
		public override GrapeCity.SharpCells.Implementation.IInterior Interior
		{
			get
			{
				if ((interior == null))
				{
					interior = new InteriorImplementation(this);
				}
				return interior;
			}
		}
		
		public override GrapeCity.SharpCells.Implementation.IBorders Borders
		{
			get
			{
				if ((borders == null))
				{
					borders = new BordersImpl(this);
				}
				return borders;
			}
		}
		
		public override bool ShowDetail
		{
			get
			{
				// Only a single row can be queried; a taller range throws NotSupportedException.
				if (Height > 1)
				{
					throw new System.NotSupportedException(GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.ExcelResources.GetString("NotSummary"));
				}
				
				bool bBelow = false;
				if (!worksheet.WsBoolData.RowSummaryBelow)
				{
					// Summary Row is above ot the below details.
					bBelow = true;
				}
				// When summaries are not below, the details are taken to be the row after this one
				// (offset +1), otherwise the row before (offset -1). That neighbour must sit
				// exactly one outline level deeper, or the row is not a summary and this throws.
				// For example, a level-1 row needs a level-2 neighbour.
				if (this[bBelow ? 1 : - 1, 0].EntireRow.OutlineLevel != OutlineLevel + 1)
				{
					throw new System.NotSupportedException(GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.ExcelResources.GetString("NotSummary"));
				}
				// Detail is shown when the summary row is not marked Collapsed.
				return !Worksheet.RowInfos[Row].Collapsed;
			}
			set
			{
				// The setter applies the same single-row and neighbour-level checks as the getter
				// before changing anything.
				if (Height > 1)
				{
					throw new System.NotSupportedException(GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.ExcelResources.GetString("NotSummary"));
				}
				
				bool bBelow = false;
				if (!worksheet.WsBoolData.RowSummaryBelow)
				{
					// Summary Row is above ot the below details.
					bBelow = true;
				}
				if (this[bBelow ? 1 : - 1, 0].EntireRow.OutlineLevel != OutlineLevel + 1)
				{
					throw new System.NotSupportedException(GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.ExcelResources.GetString("NotSummary"));
				}
				// Only the summary row's Collapsed flag changes; the detail rows' Hidden flags are
				// left as they are.
				Worksheet.RowInfos[Row].Collapsed = (!value);
			}
		}
		
		private int TransformHeightFromDouble(double value)
		{
			// Converts to twentieths and truncates toward zero: 12.34 gives 246.8, stored as 246,
			// which reads back as 12.3.
			return (int) (value * 20);
		}
		
		private double TransformHeightToDouble(int width)
		{
			// Exact inverse for whole twentieths: 246 / 20.0 = 12.3.
			return width / 20.0;
		}
		
		public override System.Collections.IEnumerator GetEnumerator()
		{
			// Enumerates the range's existing cells column by column; see Enumerator.
			return new Enumerator(this);
		}
		
		public override BooleanWrapper Summary
		{
			get
			{
				// Both flags start true and each row clears one of them, so all summary rows give
				// true, none give false, and a mix gives Undefined. A range with no rows keeps
				// both flags and returns true.
				bool allSummary = true;
				bool noneSummary = true;
				for (int i = top; i <= bottom; i++)
				{
					if (IsSummary(i))
					{
						noneSummary = false;
					}
					else
					{
						allSummary = false;
					}
				}
				if (!allSummary && !noneSummary)
				{
					return BooleanWrapper.Undefined;
				}
				return allSummary;
			}
		}
		
		private bool IsSummary(int i)
		{
			// A row with no RowInfo is never a summary.
			WorksheetData.RowInfo rowInfo = worksheet.RowInfos[i];
			if (rowInfo == null)
			{
				return false;
			}
			// When summaries are above, a row is a summary if the next row is exactly one level
			// deeper. For example, level 0 followed by level 1 counts, but level 0 followed by
			// level 2 does not.
			if (!worksheet.WsBoolData.RowSummaryBelow)
			{
				WorksheetData.RowInfo next = worksheet.RowInfos[i + 1];
				if (next != null && rowInfo.OutLevel + 1 == next.OutLevel)
				{
					return true;
				}
			}
			else
			{
				WorksheetData.RowInfo previous = worksheet.RowInfos[i - 1];
				// When summaries are below, the previous row must be exactly one level deeper, and
				// row 0 is never a summary.
				if (i != 0 && previous != null && rowInfo.OutLevel + 1 == previous.OutLevel)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Walks the cells of the range column-major: rows top to bottom in column 0, then the same
		/// rows in column 1, up to MaxColumnNumber, skipping positions where GetCell with false
		/// returns null.
		/// </summary>
		sealed class Enumerator : IEnumerator<Cell>
		{
			
			RowsRange range;
			
			WorksheetData ws;
			
			/// <summary>
			/// Current row position; MoveNext returns false at once only when this is -1.
			/// </summary>
			int r;
			
			/// <summary>
			/// Current column position; -1 means not started (after Reset) or finished, and
			/// MoveNext then restarts from the top row of column 0.
			/// </summary>
			int c;
			
			// As column format setting may cause valid column.
			bool nextCell;
			
			public Enumerator(RowsRange range)
			{
				this.range = range;
				this.ws = range.Worksheet;
				Reset();
			}
			
			Cell IEnumerator<Cell>.Current
			{
				get
				{
					// The cell is looked up again on each read instead of being stored.
					return ws.GetCell(r, c, false);
				}
			}
			
			object IEnumerator.Current
			{
				get
				{
					return ws.GetCell(r, c, false);
				}
			}
			
			bool Iterate()
			{
				// The loop advances while the current position has no cell, or while nextCell
				// forces a step past the cell just returned. When the row passes bottom it wraps
				// to top and moves one column right. Example with top = bottom = 5 and a cell only
				// at column 0: the first call stops at (5,0), and the next call steps right until
				// the column exceeds MaxColumnNumber, setting c to -1.
				while ((ws.GetCell(r, c, false) == null) && (c != -1) || nextCell)
				{
					nextCell = false;
					r++;
					if (r > range.bottom)
					{
						r = range.top;
						c++;
					}
					if (c > GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.ExcelIO.MaxColumnNumber)
					{
						c = -1;
						break;
					}
				}
				// nextCell is set only when a cell was found, so the next call knows it must first
				// move off this position.
				nextCell = (c != -1) && (ws.GetCell(r, c, false) != null);
				return nextCell;
			}
			
			public bool MoveNext()
			{
				if (r == -1)
				{
					return false;
				}
				// A not-started enumerator begins at the top row of column 0; Iterate then moves
				// forward to the first existing cell.
				if (c == -1)
				{
					r = range.top;
					c = 0;
					return Iterate();
				}
				else
				{
					return Iterate();
				}
			}
			
			public void Reset()
			{
				// Puts the enumerator back to the not-started state; Reset is also called by the
				// constructor.
				r = range.top;
				c = -1;
			}
			
			public void Dispose()
			{
				
			}
		}
		
		/// <summary>
		/// Interior view over a fixed list of formats: each row's Xf in order, then the CellXf of
		/// every cell the enumerator finds at construction. Getters read xfs[0], so the range needs
		/// at least one row.
		/// </summary>
		internal class InteriorImplementation : GrapeCity.SharpCells.Implementation.IInterior
		{
			
			RowsRange range;
			
			System.Collections.ArrayList xfs;
			
			public InteriorImplementation(RowsRange range)
			{
				this.range = range;
				xfs = new System.Collections.ArrayList();
				for (int r = range.top; r <= range.bottom; r++)
				{
					xfs.Add(range.worksheet.RowInfos[r].Xf);
				}
				foreach (Cell cell in range)
				{
					xfs.Add(cell.CellXf);
				}
			}
			
			public System.Drawing.Color Color
			{
				get
				{
					int index = ColorIndex;
					// -1 from ColorIndex means the formats disagree and maps to Color.Empty; any
					// other index is looked up in the workbook palette.
					return index == -1 ? System.Drawing.Color.Empty : range.Worksheet.Workbook.Colors[index];
				}
				set
				{
					// The color is turned into a palette index and written to every format through
					// ColorIndex.
					ColorIndex = range.Worksheet.Workbook.Colors.GetColorIndex(value);
				}
			}
			
			public int ColorIndex
			{
				get
				{
					// Every format is compared with the first; any difference returns -1 instead
					// of an index.
					int index = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Interior.ColorIndex;
					for (int i = 0; (i < xfs.Count); i++)
					{
						if (index != ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[i])).Interior.ColorIndex)
						{
							return -1;
						}
					}
					return index;
				}
				set
				{
					// Writes the same index into every captured row and cell format.
					foreach (object xf in xfs)
					{
						((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xf)).Interior.ColorIndex = value;
					}
				}
			}
			
			public BooleanWrapper InvertIfNegative
			{
				get
				{
					// Returns Undefined unless every format has the same value.
					BooleanWrapper b = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Interior.InvertIfNegative;
					for (int i = 0; (i < xfs.Count); i++)
					{
						if (b != ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[i])).Interior.InvertIfNegative)
						{
							return BooleanWrapper.Undefined;
						}
					}
					return b;
				}
				set
				{
					foreach (object xf in xfs)
					{
						((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xf)).Interior.InvertIfNegative = value;
					}
				}
			}
			
			public Pattern Pattern
			{
				get
				{
					// Returns Pattern.Undefined as soon as one format's pattern differs from the
					// first.
					Pattern p = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Interior.Pattern;
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						if (p != xf.Interior.Pattern)
						{
							return Pattern.Undefined;
						}
					}
					return p;
				}
				set
				{
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						xf.Interior.Pattern = value;
					}
				}
			}
			
			public System.Drawing.Color PatternColor
			{
				get
				{
					int index = PatternColorIndex;
					// Same mapping as Color: -1 becomes Color.Empty, any other index is read from
					// the palette.
					return index == -1 ? System.Drawing.Color.Empty : range.Worksheet.Workbook.Colors[index];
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
					// Returns -1 when the pattern colors disagree.
					int index = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Interior.PatternColorIndex;
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						if (index != xf.Interior.PatternColorIndex)
						{
							return -1;
						}
					}
					return index;
				}
				set
				{
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						xf.Interior.PatternColorIndex = value;
					}
				}
			}
		}
		
		/// <summary>
		/// Font view built like the interior view: the row Xfs first, then the Xf of each existing
		/// cell, captured once. Getters return a per-type marker when the formats disagree.
		/// </summary>
		internal sealed class FontImplementation : GrapeCity.SharpCells.Implementation.IFont
		{
			
			readonly System.Collections.ArrayList xfs;
			
			readonly RowsRange range;
			
			public FontImplementation(RowsRange range)
			{
				this.range = range;
				xfs = new System.Collections.ArrayList();
				for (int r = range.top; r <= range.bottom; r++)
				{
					xfs.Add(range.worksheet.RowInfos[r].Xf);
				}
				foreach (Cell cell in range)
				{
					xfs.Add(cell.CellXf);
				}
			}
			
			public Background Background
			{
				get
				{
					// Returns Background.Undefined when any format's background differs from the
					// first.
					Background b = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Font.Background;
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						if (b != xf.Font.Background)
						{
							return Background.Undefined;
						}
					}
					return b;
				}
				set
				{
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						xf.Font.Background = value;
					}
				}
			}
			
			public BooleanWrapper Bold
			{
				get
				{
					BooleanWrapper b = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Font.Bold;
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						if (b != xf.Font.Bold)
						{
							return BooleanWrapper.Undefined;
						}
					}
					return b;
				}
				set
				{
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						xf.Font.Bold = value;
					}
				}
			}
			
			public System.Drawing.Color Color
			{
				get
				{
					int colorIndex = ColorIndex;
					// -1 from ColorIndex becomes Color.Empty; otherwise the palette entry is
					// returned.
					return colorIndex == -1 ? System.Drawing.Color.Empty : range.Worksheet.Workbook.Colors[colorIndex];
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
					int i = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Font.ColorIndex;
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						if (i != xf.Font.ColorIndex)
						{
							return -1;
						}
					}
					return i;
				}
				set
				{
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						xf.Font.ColorIndex = value;
					}
				}
			}
			
			public string FontStyle
			{
				get
				{
					// A mismatch returns null instead of a style name.
					string s = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Font.FontStyle;
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						if (s != xf.Font.FontStyle)
						{
							return null;
						}
					}
					return s;
				}
				set
				{
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						xf.Font.FontStyle = value;
					}
				}
			}
			
			public BooleanWrapper Italic
			{
				get
				{
					BooleanWrapper b = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Font.Italic;
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						if (b != xf.Font.Italic)
						{
							return BooleanWrapper.Undefined;
						}
					}
					return b;
				}
				set
				{
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						xf.Font.Italic = value;
					}
				}
			}
			
			public BooleanWrapper OutlineFont
			{
				get
				{
					BooleanWrapper b = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Font.OutlineFont;
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						if (b != xf.Font.OutlineFont)
						{
							return BooleanWrapper.Undefined;
						}
					}
					return b;
				}
				set
				{
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						xf.Font.OutlineFont = value;
					}
				}
			}
			
			public BooleanWrapper Shadow
			{
				get
				{
					BooleanWrapper b = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Font.Shadow;
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						if (b != xf.Font.Shadow)
						{
							return BooleanWrapper.Undefined;
						}
					}
					return b;
				}
				set
				{
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						xf.Font.Shadow = value;
					}
				}
			}
			
			public double Size
			{
				get
				{
					// A mismatch returns NaN, so callers should test with double.IsNaN rather than
					// ==.
					double s = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Font.Size;
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						if (s != xf.Font.Size)
						{
							return double.NaN;
						}
					}
					return s;
				}
				set
				{
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						xf.Font.Size = value;
					}
				}
			}
			
			public BooleanWrapper Strikethrough
			{
				get
				{
					BooleanWrapper b = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Font.Strikethrough;
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						if (b != xf.Font.Strikethrough)
						{
							return BooleanWrapper.Undefined;
						}
					}
					return b;
				}
				set
				{
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						xf.Font.Strikethrough = value;
					}
				}
			}
			
			public BooleanWrapper Subscript
			{
				get
				{
					BooleanWrapper b = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Font.Subscript;
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						if (b != xf.Font.Subscript)
						{
							return BooleanWrapper.Undefined;
						}
					}
					return b;
				}
				set
				{
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						xf.Font.Subscript = value;
					}
				}
			}
			
			public BooleanWrapper Superscript
			{
				get
				{
					BooleanWrapper b = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Font.Superscript;
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						if (b != xf.Font.Superscript)
						{
							return BooleanWrapper.Undefined;
						}
					}
					return b;
				}
				set
				{
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						xf.Font.Superscript = value;
					}
				}
			}
			
			public UnderlineStyle Underline
			{
				get
				{
					UnderlineStyle u = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Font.Underline;
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						if (u != xf.Font.Underline)
						{
							return UnderlineStyle.Undefined;
						}
					}
					return u;
				}
				set
				{
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						xf.Font.Underline = value;
					}
				}
			}
			
			public int Index
			{
				get
				{
					// A mismatch returns -4142 instead of a shared font index; there is no setter.
					int i = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Font.Index;
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						if (i != xf.Font.Index)
						{
							return -4142;
						}
					}
					return i;
				}
			}
			
			public void Rebind(int index)
			{
				foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in range)
				{
					xf.Font.Rebind(index);
				}
			}
		}
		
		internal override PageBreak PageBreak
		{
			get
			{
				// Reports Manual only for a break on the top row whose column span matches this
				// range exactly, from Column to Column + Width - 1.
				foreach (HPageBreak hpb in Worksheet.HPageBreaks)
				{
					if (hpb.Row == Row && hpb.FirstColumn == Column && hpb.LastColumn == (Column + Width - 1))
					{
						return PageBreak.Manual;
					}
				}
				return PageBreak.None;
			}
			set
			{
				if (value == PageBreak.None)
				{
					// Matching breaks are gathered first and removed afterwards, so HPageBreaks is
					// not changed while it is being enumerated. Every break on the top row is
					// removed, whatever its column span.
					ArrayList breaksToBeRemoved = new ArrayList();
					foreach (HPageBreak hpb in Worksheet.HPageBreaks)
					{
						if (hpb.Row == Row)
						{
							breaksToBeRemoved.Add(hpb);
						}
					}
					foreach (HPageBreak hpb in breaksToBeRemoved)
					{
						worksheet.HPageBreaks.Remove(hpb);
					}
				}
				else if (value == PageBreak.Manual)
				{
					// Only None and Manual are handled; any other value leaves the breaks
					// unchanged.
					Worksheet.HPageBreaks.Add(new HPageBreak(Row));
				}
			}
		}
		
		public override void Merge(bool across)
		{
			// Merges rows top to bottom across columns 0 to MaxColumnNumber through a MergeRange.
			new MergeRange(Worksheet, top, 0, bottom, GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.ExcelIO.MaxColumnNumber).Merge(across);
		}
		
		/// <summary>
		/// Borders view with the same captured list of row and cell formats as the font and
		/// interior views. The edge-less members act on every format's Borders, and the
		/// BordersIndex members act on one edge.
		/// </summary>
		class BordersImpl : GrapeCity.SharpCells.Implementation.IBorders
		{
			RowsRange range;
			ArrayList xfs;
			
			public BordersImpl(RowsRange range)
			{
				this.range = range;
				xfs = new ArrayList();
				for (int r = range.top; r <= range.bottom; r++)
				{
					xfs.Add(range.worksheet.RowInfos[r].Xf);
				}
				foreach (Cell cell in range)
				{
					xfs.Add(cell.CellXf);
				}
			}
			
			public System.Drawing.Color Color
			{
				get
				{
					int index = ColorIndex;
					return index == -1 ? System.Drawing.Color.Empty : range.Worksheet.Workbook.Colors[index];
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
					// Returns -1 when the formats' border color indexes disagree.
					int i = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Borders.ColorIndex;
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						if (i != xf.Borders.ColorIndex)
						{
							return -1;
						}
					}
					return i;
				}
				set
				{
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						xf.Borders.ColorIndex = value;
					}
				}
			}
			
			
			public BorderLineStyle LineStyle
			{
				get
				{
					// Returns BorderLineStyle.Undefined unless every format has the same line
					// style.
					BorderLineStyle ls = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Borders.LineStyle;
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						if (ls != xf.Borders.LineStyle)
						{
							return BorderLineStyle.Undefined;
						}
					}
					return ls;
				}
				set
				{
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						xf.Borders.LineStyle = value;
					}
				}
			}
			
			
			public BorderWeight Weight
			{
				get
				{
					// Returns BorderWeight.Undefined when the weights differ.
					BorderWeight w = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Borders.Weight;
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						if (w != xf.Borders.Weight)
						{
							return BorderWeight.Undefined;
						}
					}
					return w;
				}
				set
				{
					foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
					{
						xf.Borders.Weight = value;
					}
				}
			}
			
			public System.Drawing.Color GetColor(BordersIndex index)
			{
				int colorIndex = GetColorIndex(index);
				// A shared index takes the color for that edge from the first format; a mismatch
				// (-1) gives Color.Empty.
				return colorIndex == -1 ? System.Drawing.Color.Empty : ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Borders.GetColor(index);
			}
			
			public void SetColor(BordersIndex index, System.Drawing.Color color)
			{
				// The color is turned into a palette index and written to that edge of every
				// format.
				SetColorIndex(index, range.Worksheet.Workbook.Colors.GetColorIndex(color));
			}
			
			public int GetColorIndex(BordersIndex index)
			{
				// Per-edge version of ColorIndex: -1 when any format's color for this edge
				// differs.
				int i = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Borders.GetColorIndex(index);
				foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
				{
					if (i != xf.Borders.GetColorIndex(index))
					{
						return -1;
					}
				}
				return i;
			}
			
			public void SetColorIndex(BordersIndex index, int colorIndex)
			{
				foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
				{
					xf.Borders.SetColorIndex(index, colorIndex);
				}
			}
			
			public BorderLineStyle GetLineStyle(BordersIndex index)
			{
				// Per-edge line style, Undefined when the formats disagree.
				BorderLineStyle ls = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Borders.GetLineStyle(index);
				foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
				{
					if (ls != xf.Borders.GetLineStyle(index))
					{
						return BorderLineStyle.Undefined;
					}
				}
				return ls;
			}
			
			public void SetLineStyle(BordersIndex index, BorderLineStyle lineStyle)
			{
				foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
				{
					xf.Borders.SetLineStyle(index, lineStyle);
				}
			}
			public BorderWeight GetWeight(BordersIndex index)
			{
				// Per-edge weight, Undefined when the formats disagree.
				BorderWeight w = ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf) (xfs[0])).Borders.GetWeight(index);
				foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
				{
					if (w != xf.Borders.GetWeight(index))
					{
						return BorderWeight.Undefined;
					}
				}
				return w;
			}
			
			public void SetWeight(BordersIndex index, BorderWeight borderWeight)
			{
				// Writes the weight to the same edge of every captured format.
				foreach (GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.Xf xf in xfs)
				{
					xf.Borders.SetWeight(index, borderWeight);
				}
			}
		}
	}
}
