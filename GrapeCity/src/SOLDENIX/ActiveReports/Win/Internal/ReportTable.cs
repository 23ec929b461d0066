/*
 * Lays out and draws a report table whose rows and cells come from either an HTML-style source or,
 * when the constructor flag is false, from RTF-style row data measured in twips. The layout steps
 * each branch on that flag. ComputeRowColSpans rebuilds RTF row and column spans from recorded
 * merge positions and cell edge widths. ComputePadding and UpdateBordersForCell fill in cell
 * padding and borders from table-level values. SetWidthAndLocation places the table and calls one
 * of the two ComputeCellWidths methods, which take the visible row with the most cells as the
 * column model, classify each column by how its width was given, distribute or scale the widths,
 * and write inch widths back into every visible row. Render lets TableRender draw the table and,
 * if it declines, draws each visible row and then the border lines, while several flags gate
 * one-time or optional steps shared across these calls.
 */
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Utility;
using GrapeCity.ActiveReports.Document.Section;
using System.Globalization;
using System.Text;

namespace GrapeCity.ActiveReports.Win.Internal 
{
	/// <summary>
	/// Holds both layout paths in one type; the HTML flag fixed at construction selects the branch
	/// each layout method takes, and ICloneable is met by Clone.
	/// </summary>
	internal class ReportTable:BaseTable, ICloneable
    {
		/// <summary>
		/// Content position of the table, reported by PrintCpAndEndP next to endPos and each cell's
		/// current and end positions, and carried over by Clone.
		/// </summary>
		internal System.Int32 ContentPosition;
		internal System.Int32 endPos;
		/// <summary>
		/// Positions that DoRowSpans treats as the top cells of vertical merges; each entry's row
		/// and column index the Rows collection and that row's Cells directly.
		/// </summary>
		private CellPositionList m_mrcl = new CellPositionList();
		/// <summary>
		/// Chooses HTML or RTF handling in every layout method; it is readonly, so a table keeps
		/// its kind for life.
		/// </summary>
		private readonly Boolean m_isHtmlTable;
		/// <summary>
		/// Table border widths in inches; the width methods and SetWidthAndLocation take Left plus
		/// Right off the space given to cells.
		/// </summary>
		private Margins2 m_BorderWidth;
		/// <summary>
		/// One-shot request for ComputePadding to push the table CellPadding into HTML cells
		/// without their own padding; ComputePadding clears it once done.
		/// </summary>
		internal System.Boolean m_bUpdateCellPadding;
		/// <summary>
		/// Lets UpdateBordersForCell copy the table border into HTML cells; that method leaves the
		/// flag set.
		/// </summary>
		internal System.Boolean updateBorderForCells;
		/// <summary>
		/// Set once ComputeRowColSpans has run, so RTF spans are not rebuilt on later calls.
		/// </summary>
		internal Boolean m_bRowColSpanComputed;
		internal Boolean NeedsReLayout;
		internal Boolean isDesignTime;
		/// <summary>
		/// Explicit table width; when it converts to a non-positive value the width methods fall
		/// back to the available width, and a larger value is capped to it.
		/// </summary>
		private NumericUnit realWidth = new NumericUnit();
		/// <summary>
		/// Text justification - left
		/// </summary>
		internal const System.Int32 TROWJUST_LEFT = 0;
		/// <summary>
		/// right
		/// </summary>
		internal const System.Int32 TROWJUST_RIGHT = 1;
		/// <summary>
		/// center
		/// </summary>
		internal const System.Int32 TROWJUST_CENTER = 2;
		/// <summary>
		/// alignment(justification) of the table within the available width.
		/// </summary>
		internal System.Byte Justification = 6;

		/// <summary>
		/// the four borders are indexed as follows:
		/// </summary>
		internal const System.Int32 TCELLBORDER_TOP = 0;
        internal const System.Int32 TCELLBORDER_BOTTOM = 1;
        internal const System.Int32 TCELLBORDER_LEFT = 2;
        internal const System.Int32 TCELLBORDER_RIGHT = 3;
        /// <summary>
        /// the six borders of the whole row
        /// </summary>
        internal const System.Int32 TROWBORDER_TOP = 0;
        /// <summary>
        /// Row borders reuse the four cell border indices and add the horizontal and vertical
        /// borders at 4 and 5.
        /// </summary>
        internal const System.Int32 TROWBORDER_BOTTOM = 1;
        internal const System.Int32 TROWBORDER_LEFT = 2;
        internal const System.Int32 TROWBORDER_RIGHT = 3;
        internal const System.Int32 TROWBORDER_HORZ = 4;
        internal const System.Int32 TROWBORDER_VERT = 5;
        /// <summary>
        /// Pattern indices 0 to 5 are the plain patterns and 6 to 11 the DARK ones in the same
        /// order, so adding 6 maps one onto the other.
        /// </summary>
        internal const System.Int32 TCELLPATTERN_HORIZ = 0;
        internal const System.Int32 TCELLPATTERN_VERT = 1;
        internal const System.Int32 TCELLPATTERN_FDIAG = 2;
        internal const System.Int32 TCELLPATTERN_BDIAG = 3;
        internal const System.Int32 TCELLPATTERN_CROSS = 4;
        internal const System.Int32 TCELLPATTERN_DCROSS = 5;
        internal const System.Int32 TCELLPATTERN_DARKHORZ = 6;
        internal const System.Int32 TCELLPATTERN_DARKVERT = 7;
        internal const System.Int32 TCELLPATTERN_DARKFDIAG = 8;
        internal const System.Int32 TCELLPATTERN_DARKBDIAG = 9;
        internal const System.Int32 TCELLPATTERN_DARKCROSS = 10;
        internal const System.Int32 TCELLPATTERN_DARKDCROSS = 11;
        internal const System.Int32 TCELLVERTALIGN_TOP = 0;
        internal const System.Int32 TCELLVERTALIGN_CENTER = 1;
        internal const System.Int32 TCELLVERTALIGN_BOTTOM = 2;
        internal const System.Int32 TCELLVERTALIGN_LRTB = 3;
        internal const System.Int32 TCELLVERTALIGN_RLTB = 4;
        internal const System.Int32 TCELLVERTALIGN_LRBT = 5;
        internal const System.Int32 TCELLVERTALIGN_LRTBV = 6;
        internal const System.Int32 TCELLVERTALIGN_RLTBV = 7;
        /// <summary>
        /// Padding, padding-unit and spacing indices all follow top, bottom, left, right order, the
        /// same as the border indices.
        /// </summary>
        internal const System.Int32 TCELLPAD_TOP = 0;
        internal const System.Int32 TCELLPAD_BOTTOM = 1;
        internal const System.Int32 TCELLPAD_LEFT = 2;
        internal const System.Int32 TCELLPAD_RIGHT = 3;
        internal const System.Int32 TCELLPADU_TOP = 0;
        internal const System.Int32 TCELLPADU_BOTTOM = 1;
        internal const System.Int32 TCELLPADU_LEFT = 2;
        internal const System.Int32 TCELLPADU_RIGHT = 3;
        internal const System.Int32 TROWPAD_TOP = 0;
        internal const System.Int32 TROWPAD_BOTTOM = 1;
        internal const System.Int32 TROWPAD_LEFT = 2;
        internal const System.Int32 TROWPAD_RIGHT = 3;
        internal const System.Int32 TROWPADU_TOP = 0;
        internal const System.Int32 TROWPADU_BOTTOM = 1;
        internal const System.Int32 TROWPADU_LEFT = 2;
        internal const System.Int32 TROWPADU_RIGHT = 3;
        internal const System.Int32 TCELLSPACING_TOP = 0;
        internal const System.Int32 TCELLSPACING_BOTTOM = 1;
        internal const System.Int32 TCELLSPACING_LEFT = 2;
        internal const System.Int32 TCELLSPACING_RIGHT = 3;
        internal const System.Int32 TCELLSPACINGU_TOP = 0;
        internal const System.Int32 TCELLSPACINGU_BOTTOM = 1;
        internal const System.Int32 TCELLSPACINGU_LEFT = 2;
        internal const System.Int32 TCELLSPACINGU_RIGHT = 3;
        /// <summary>
        /// Start and end markers nest by value: table 1 and 6 enclose row 2 and 5, which enclose
        /// cell 3 and 4.
        /// </summary>
        internal const System.Int32 TABLESTART = 1;
        internal const System.Int32 TABLEEND = 6; /* end of table */
        internal const System.Int32 TABLECELLSTART = 3;
        internal const System.Int32 TABLECELLEND = 4; /* end of table cell */
        internal const System.Int32 TABLEROWSTART = 2;
        internal const System.Int32 TABLEROWEND = 5; /* end of table row */
        
        /// <summary>
        /// a selects HTML mode. HTML tables start with 0.01-inch padding and spacing and RTF tables
        /// with none, and both get inch units afterwards.
        /// </summary>
        internal ReportTable(System.Boolean a)
            : base(DeviceInfo.Default)
		{
			m_isHtmlTable = a;
			FixedWidth = false;
			TableRender = new TableRenderer();
			m_BorderWidth = new Margins2();
			CalculateOutsideBorder = true;
			Attributes = new TableAttributes();
			realWidth = new NumericUnit();
			if (m_isHtmlTable)
			{
				CellPadding = 0.01f;
				CellSpacing = 0.01f;
			}
			else
			{
				CellSpacing = 0f;
				CellPadding = 0f;
			}
			Attributes.CellPadding.Type = UnitType.Inches;
			Attributes.CellSpacing.Type = UnitType.Inches;
		}

		/// <summary>
		/// Builds an RTF-style table, that is one with the HTML flag off.
		/// </summary>
		internal ReportTable():this(false)
		{
		}

		/// <summary>
		/// TableRender gets the first chance; a true result means it drew the table itself and
		/// nothing else happens here.
		/// </summary>
		internal virtual void Render(IRenderContext objRenderContext)
		{
			if (TableRender!= null)
			{
                if(TableRender.TableRender(this, objRenderContext))
				    return;
			}
			// Fallback path: hidden rows are skipped, and border lines are drawn after all rows so
			// they lie over the row content.
			foreach (ReportTableRow row in Rows)
			{
				if (row.Visible)
				{
					row.Render(objRenderContext);
				}
			}
			// Border lines need a GDI+ Graphics, so other render contexts get the rows without
			// them.
			GraphicsRenderContext2 graphicsContext = objRenderContext as GraphicsRenderContext2;
			if (graphicsContext != null)
			{
				RenderBorderLines(BorderLines, graphicsContext.Graphics,
					graphicsContext.Offset);
			}
		}

		/// <summary>
		/// Draws each BorderLine, whose points and thickness are in inches, by scaling with the
		/// Graphics DPI; for example at 96 DPI a start X of 1 inch plus an offset X of 0.5 inch
		/// lands at 96 + 48 = 144 pixels.
		/// </summary>
		private static void RenderBorderLines(ArrayList borderLines,
			Graphics g, PointF offset)
		{
			float xdpi = g.DpiX;
			float ydpi = g.DpiY;
			PointF start = PointF.Empty;
			PointF end = PointF.Empty;
			// One pen serves every line, with color, width and dash style reset per line; square
			// caps make lines that meet at a corner join without a gap.
			Pen p = new Pen( Color.Black);
			p.SetLineCap( LineCap.Square, LineCap.Square, DashCap.Flat);

			// The caller's smoothing mode is saved here and restored after the loop.
			SmoothingMode drawMode = g.SmoothingMode;
			g.SmoothingMode = SmoothingMode.HighQuality;
			int counter = borderLines.Count;
			for( int i=0; i<counter; i++)
			{
				var borderLine = borderLines[i] as BorderLine;

				start.X = borderLine.StartPoint.X * xdpi;
				start.Y = borderLine.StartPoint.Y * ydpi;
				start.X += offset.X * xdpi;
				start.Y += offset.Y * ydpi;

				end.X = borderLine.EndPoint.X * xdpi;
				end.Y = borderLine.EndPoint.Y * ydpi;
				end.X += offset.X * xdpi;
				end.Y += offset.Y * ydpi;

				p.Color = borderLine.Color;
				// Thickness is scaled by horizontal DPI only, so horizontal and vertical lines get
				// the same pen width.
				p.Width = borderLine.Thickness * xdpi;
				p.DashStyle = FontExtensions.ToGdi(borderLine.Style);
				g.DrawLine( p, start, end);
			}
			p.Dispose();
			g.SmoothingMode = drawMode;
		}

		/// <summary>
		/// Clears the split state of every row after currentIndex so those rows are laid out from
		/// their start again; an index at or past the end does nothing.
		/// </summary>
		internal void ResetComingRows(int currentIndex)
		{
			int count = Rows.Count;
			if (currentIndex >= count)
				return;

			for (int i = currentIndex + 1; i < count; i++)
			{
				if (1 < count)
				{
					((ReportTableRow)Rows[i]).hasSplit = false;
					((ReportTableRow)Rows[i]).splitCounter = 0;
				}
			}
		}

		/// <summary>
		/// Places the table and sets its width, then divides that width among cells. RTF tables
		/// take position and preferred width from the row's twip values, while HTML tables take
		/// their width from Attributes and their X from Justification within maxwidth, in inches.
		/// </summary>
		internal void SetWidthAndLocation(ReportTableRow row, float maxwidth)
		{
			if (!IsHTMLTable)
			{
				// Twips are divided by 1440 to get inches; the X set here is replaced on the next
				// line by the row's left offset, so only Y is kept from it.
				Location = new PointF(row.TableRowInfo.m_trowX/1440f, row.TableRowInfo.m_trowY/1440f);
				// the X of the table is the same as the X of the rows
				Location = new PointF( row.TableRowInfo.m_leftOffset / 1440f, Location.Y);
				// Negative offsets are clamped so the table never starts left of zero.
				if (Location.X <= 0)
				{
					Location = new PointF(0, Location.Y);
				}
				// A realWidth of -1 on the row means no explicit width, and RealWidth keeps its
				// current value.
				if (row.TableRowInfo.realWidth != -1)
				{
					RealWidth.Type = UnitType.Twips ;
					RealWidth.Value = row.TableRowInfo.realWidth ;
				}
				// Preferred width in twips converted to inches, capped at maxwidth, then reduced
				// by the row's side borders and the X position. Example: 11520 twips is 8 inches;
				// with maxwidth 7.5 and borders of 0.05 each it becomes 7.4, and with X 0.5 the
				// table width is 6.9.
				float w = CalculateValue(null, row.TableRowInfo.m_preferredWidth, UnitType.Twips);
				TableLayout = TableLayoutType.FixedLayout;
				if (w >= maxwidth)
					w = maxwidth;
				w -= row.BorderWidth.Left + row.BorderWidth.Right;

				Attributes.Width.Type = UnitType.Inches ;

				Attributes.Width.Value = w - Location.X;
				// Cells are fitted to the space right of the table's X.
				ComputeCellWidthsForRTFTables(maxwidth - Location.X);
			}
			else
			{
				// A non-positive HTML width means none was given, so the table switches to auto
				// layout and the cell method gets zero, which also caps any RealWidth to zero. A
				// width at or over maxwidth becomes maxwidth minus the table borders.
				float w = CalculateValue(null, Attributes.Width.Value, UnitType.Inches);
				Attributes.Width.Type = UnitType.Inches;

				float sum = BorderWidth.Left + BorderWidth.Right;

				if (w <= 0)
				{
					TableLayout = TableLayoutType.AutoLayout;
					w = 0;
					ComputeCellWidthsForHtmlTables(w);
				}
				else if (w >= maxwidth)
				{
					w = maxwidth - sum;

					ComputeCellWidthsForHtmlTables(w);
				}
				else
				{
					w -= sum;
					ComputeCellWidthsForHtmlTables(w);
				}
				// Read again because ComputeCellWidthsForHtmlTables rewrites Attributes.Width as
				// usable width minus cell border sums.
				w = CalculateValue(null, Attributes.Width.Value, UnitType.Inches);

				float temp = w;

				// Case 1 centers and case 2 right-aligns, counting borders and Bounds.Width; any
				// other value, including the initial 6, leaves Location as it is. Example:
				// maxwidth 8, width 5, borders 0.1 each and Bounds.Width 0 give temp 5.2 and, for
				// case 1, X = 1.4.
				switch (Justification)
				{
					case 0:
						break;
					case 1:
						temp += BorderWidth.Left + BorderWidth.Right + this.Bounds.Width;
						float x = (maxwidth - temp) / 2;
						Location = new PointF(x, Location.Y);
						break;
					case 2:
						temp += BorderWidth.Left + BorderWidth.Right + this.Bounds.Width;
						x = (maxwidth - temp);
						Location = new PointF(x, Location.Y);
						break;
				}
			}
		}

		/// <summary>
		/// Fills unset cell padding from table-level values. Negative padding on an RTF cell counts
		/// as unset and takes the padding of the first visible row; HTML cells take the table
		/// CellPadding only when m_bUpdateCellPadding is set.
		/// </summary>
		internal void ComputePadding()
		{
			if (Rows.Count <= 0)
			{
				return;
			}
			if (!IsHTMLTable)
			{
				int count = Rows.Count;
				ReportTableRow tempRow = null;
				// If no row is visible the loop ends on the last row, whose padding is then used.
				for (int counter = 0; counter < count; counter++)
				{
					tempRow = ((ReportTableRow)Rows[counter]);
					if (tempRow.Visible)
					{
						break;
					}
				}
				if (tempRow == null)
				{
					return;
				}
				Attributes.CellPadding.Top.Value = tempRow.CellPadding.Top.Value;
				Attributes.CellPadding.Bottom.Value = tempRow.CellPadding.Bottom.Value;
				Attributes.CellPadding.Left.Value = tempRow.CellPadding.Left.Value;
				Attributes.CellPadding.Right.Value = tempRow.CellPadding.Right.Value ;
				// The table keeps half of that row's cell spacing.
				Attributes.CellSpacing.Value = tempRow.CellSpacing.Value / 2f;

				foreach(ReportTableRow row in Rows)
				{
					foreach (TableCell2 cell in row.Cells)
					{
						if (cell.Attributes.Padding.Top.Value < 0)
						{
							cell.Attributes.Padding.Top.Value = Attributes.CellPadding.Top.Value;
						}
						if (cell.Attributes.Padding.Right.Value < 0)
						{
							cell.Attributes.Padding.Right.Value = Attributes.CellPadding.Right.Value;
						}
						if (cell.Attributes.Padding.Bottom.Value < 0)
						{
							cell.Attributes.Padding.Bottom.Value =	Attributes.CellPadding.Bottom.Value;
						}
						if (cell.Attributes.Padding.Left.Value < 0)
						{
							cell.Attributes.Padding.Left.Value = Attributes.CellPadding.Left.Value;
						}
						float top = cell.Attributes.Padding.Top.Value;
						float bottom = cell.Attributes.Padding.Bottom.Value;
						float left = cell.Attributes.Padding.Left.Value;
						float right = cell.Attributes.Padding.Right.Value;

						// Cells whose four sides end up equal are flagged as using uniform
						// whole-table padding.
						if (top == bottom && top == left && top == right)
						{
							cell.Attributes.Padding.SameAsWholeTable = true;
						}
					}
				}
			}
			else
			{
				if (m_bUpdateCellPadding)
				{
					foreach (ReportTableRow row  in Rows)
					{
						foreach (TableCell2 cell in row.Cells)
						{
							if (!cell.HasOwnPadding )
							{
								cell.Attributes.Padding.Value = CellPadding ;
								cell.Attributes.Padding.SameAsWholeTable = true;
							}
						}
					}
					m_bUpdateCellPadding = false;
				}
			}
		}

		/// <summary>
		/// Pushes the table border, spacing and padding into every row of an HTML table; RTF rows
		/// keep their own values.
		/// </summary>
		internal void UpdateRowsForHTMLTables()
		{
			if (IsHTMLTable)
			{
				foreach (ReportTableRow row in Rows)
				{
					Attributes.Border.CopyTo(row.Border);
					row.CellSpacing = Attributes.CellSpacing;
					row.CellPadding = Attributes.CellPadding;
				}
			}
		}
		internal CellPositionList CellPositions
		{
			get
			{
				return  m_mrcl;
			}
			set
			{
				m_mrcl = value;
			}
		}

		/// <summary>
		/// Picks the visible cell with the most text lines, the first one on ties. When no visible
		/// cell has any line, cell 0 is returned even if hidden; null comes back only for a null
		/// row or one without cells.
		/// </summary>
		internal static TableCell2 GetCellWithMaxLines(ReportTableRow row)
		{
			if (row == null)
			{
				return null;
			}
			int cellCount = row.Cells.Count;
			if (cellCount <= 0)
			{
				return null;
			}
			int maxIndex = 0;
			int maxLines = 0;
			for (int index = 0; index < cellCount; index++)
			{
				TableCell2 cell = (TableCell2)row.Cells[index];
				if (((ITableCell)cell).Visible)
				{
					if (cell.Lines.Count  > maxLines)
					{
						maxLines = cell.Lines.Count;
						maxIndex = index;
					}
				}
			}
			return (TableCell2) row.Cells[maxIndex];
		}

		/// <summary>
		/// Copies the table border onto cells of visible HTML rows that ask for it through
		/// ShouldUpdateBorder; RTF tables, or an unset updateBorderForCells, leave cells unchanged.
		/// </summary>
		internal void UpdateBordersForCell()
		{
			if (!IsHTMLTable)
			{
				return;
			}
			if (!updateBorderForCells)
			{
				return;
			}
			int rowsCount = Rows.Count;

			for (int rowindex = 0; rowindex < rowsCount; rowindex++ )
			{
				ReportTableRow row = (ReportTableRow)Rows[rowindex];
				if (!row.Visible)
					continue;
				int count = row.Cells.Count;
				for (int index = 0; index < count; index++)
				{
					var cell = (TableCell2)row.Cells[index];
					if (cell.ShouldUpdateBorder)
					{
						Attributes.Border.CopyTo(cell.Attributes.Border);
					}
				}
			}
		}

		/// <summary>
		/// Plain index lookup: -1 tells FindTableCellAt to skip width matching, and out-of-range
		/// indices give null.
		/// </summary>
		internal TableCell2 GetCellAt(int row, int col)
		{
			return FindTableCellAt(row, col, -1);
		}

		/// <summary>
		/// When a cell spans several rows, the index returned is the given row plus the largest
		/// RowSpan minus 1. newRowIndex reports the index that was actually used.
		/// </summary>
		internal LayoutRow GetLayoutRow(int row, out int newRowIndex)
		{
			var realRow = (ReportTableRow)Rows[row];

			int count = realRow.Cells.Count;
			int noOfRowSpanRows = 1, tempRowSpan = 0;
			for (int index = 0; index < count; index++)
			{
				tempRowSpan = ((TableCell2)realRow.Cells[index]).Attributes.RowSpan;
				if (tempRowSpan > noOfRowSpanRows)
				{
					noOfRowSpanRows = tempRowSpan;
				}
			}
			// For example, row 4 with a cell that has RowSpan 3 gives layout row 6.
			int i = (noOfRowSpanRows == 1) ? row : (row + noOfRowSpanRows - 1);
			// The shifted index must lie inside LayoutRows.
			LayoutRow tempLayoutRow = LayoutRows[i];
			newRowIndex = i;
			return tempLayoutRow;
		}

		/// <summary>
		/// Rescales cells whose width is in inches so that, in each row, they share what is left of
		/// the table width after the widths of the other cells. Example: 6 inches left and inch
		/// cells of 1 and 2 become 2 and 4.
		/// </summary>
		internal void UpdateCellWidthsForTable(float availableWidth)
		{
			int rowsCount = Rows.Count;
			if (rowsCount < 0)
			{
				return;
			}
			// Usable width is RealWidth in inches, or availableWidth when that is not positive or
			// is smaller.
			float usableWidth = CalculateValue(null, realWidth.Value, realWidth.Type);
			if (usableWidth <= 0)
			{
				usableWidth = availableWidth;
			}
			else if (usableWidth > availableWidth)
			{
				usableWidth = availableWidth;
			}
			for (int rowindex = 0; rowindex < rowsCount ; rowindex ++)
			{
				var row = (ReportTableRow) Rows[rowindex];

				// A null or empty row ends the whole method, so rows after it keep their widths.
				if (row == null || row.Cells.Count ==0)
				{
					return ;
				}
				int count = row.Cells.Count;

				float sumProvidedWidthValue = 0;
				float sumWidthValue = 0;

				for (int index = 0; index < count; index++)
				{
					var current = (TableCell2) row.Cells[index];
					if (current.Attributes.Width.Type == UnitType.Inches)
					{
						sumProvidedWidthValue += current.Attributes.Width.Value;
					}
					else
					{
						sumWidthValue += current.Attributes.Width.Value;
					}
				}

				float remainingWidth;

				// A zero RealWidth means the usable width is used; otherwise RealWidth itself is
				// taken, without the cap applied above.
				if (this.RealWidth.Value == 0)
				{
					remainingWidth = usableWidth;
				}
				else
				{
					remainingWidth = CalculateValue(null, RealWidth.Value, RealWidth.Type);
				}
				remainingWidth -= sumWidthValue;

				// Nothing is rescaled when the other cells already use up the width.
				if (remainingWidth > 0)
				{
					for (int index = 0; index < count; index++)
					{
						var current = (TableCell2) row.Cells[index];
						if (current.Attributes.Width.Type == UnitType.Inches)
						{
							current.Attributes.Width.Type = UnitType.Inches;
							if (sumProvidedWidthValue != 0)
							{
								current.Attributes.Width.Value = (remainingWidth * current.Attributes.Width.Value) / sumProvidedWidthValue;
							}
						}
						else
						{
							sumWidthValue += current.Attributes.Width.Value;
						}
					}
				}
			}
		}

		internal NumericUnit RealWidth
		{
			get
			{
				return realWidth;
			}
			set
			{
				realWidth = value;
			}
		}

		/// <summary>
		/// Diagnostic text listing the table's and each cell's content and end positions.
		/// </summary>
		internal string PrintCpAndEndP()
		{
			System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
			strBuilder.AppendFormat("table->cp:{0} endPos: {1}", ContentPosition, endPos.ToString() + "\r\n\t");
			for (int rowIndex = 0, cnt = Rows.Count; rowIndex < cnt; rowIndex++)
			{
				ReportTableRow row = (ReportTableRow)Rows[rowIndex];
				for (int colCount = 0, colIndex = row.Cells.Count; colCount < colIndex; colCount++)
				{
					var cell = Rows[rowIndex].Cells[colCount] as TableCell2;
					if (cell != null)
						strBuilder.Append(
							string.Format(CultureInfo.InvariantCulture, "\r\ncell({0},{1})->cp:{2} endPos:{3}", rowIndex,
								colCount, cell.CurrentPosition, cell.EndPosition));
				}
			}
			return strBuilder.ToString();
		}

		internal Boolean IsHTMLTable
		{
			get
			{
				return m_isHtmlTable;
			}
		}

		internal Margins2 BorderWidth
		{
			get
			{
				return m_BorderWidth;
			}
			set
			{
				m_BorderWidth = value;
			}
		}

		/// <summary>
		/// Typed access to Rows; the cast requires every row to be a ReportTableRow.
		/// </summary>
		internal ReportTableRow this[int index]
		{
			get
			{
				return (ReportTableRow)Rows[index];
			}
		}

		internal string PrintRowColSpans()
		{
			StringBuilder strBuilder = new StringBuilder();
			for (int rowIndex = 0, cnt = Rows.Count; rowIndex < cnt; rowIndex++)
			{
				ReportTableRow row = (ReportTableRow)Rows[rowIndex];
				for (int colIndex = 0, colCount = row.Cells.Count; colIndex < colCount; colIndex++)
				{
					ITableCell cell = row.Cells[colIndex];
					strBuilder.Append(
						string.Format(CultureInfo.InvariantCulture, "\r\ncell({0},{1}):RowSpan:{2} ColSpan:{3} Visible:{4}", rowIndex,
							colIndex, cell.Attributes.RowSpan, cell.Attributes.ColSpan, cell.Visible));
				}
			}
			return strBuilder.ToString();
		}

		/// <summary>
		/// Sets every cell to a single row span before DoRowSpans rebuilds the spans.
		/// </summary>
		private void ResetRowSpans()
		{
			int rowsCount = Rows.Count ;
			for (int rowIndex = 0; rowIndex < rowsCount; rowIndex++)
			{
				int colsCount = ((ReportTableRow)Rows[rowIndex]).Cells.Count;
				for (int colIndex = 0; colIndex < colsCount; colIndex++)
				{
					((TableCell2)((ReportTableRow)Rows[rowIndex]).Cells[colIndex]).Attributes.RowSpan = 1;
				}
			}
		}

		/// <summary>
		/// Sets every cell to a single column span before DoColSpans rebuilds the spans.
		/// </summary>
		private void ResetColSpans()
		{
			int rowsCount = Rows.Count ;
			for (int rowIndex = 0; rowIndex < rowsCount; rowIndex ++)
			{
				int colsCount = ( (ReportTableRow)Rows[rowIndex]).Cells.Count;
				for( int colIndex = 0; colIndex < colsCount; colIndex ++)
				{
					((TableCell2)((ReportTableRow)Rows[rowIndex]).Cells[colIndex]).Attributes.ColSpan = 1;
				}
			}
		}

		/// <summary>
		/// Derives each cell's ColSpan from its xWidth. All distinct xWidth values in the table,
		/// sorted ascending, act as column edges, and a cell spans from the columns already used in
		/// its row up to the first nonzero edge at or beyond its own xWidth. Example: edges 1000,
		/// 2000, 3000 and a row with cells at 2000 and 3000 give spans 2 and 1.
		/// </summary>
		private void DoColSpans()
		{
			int rowsCount = Rows.Count ;
			ArrayList	uniqueWidths = new ArrayList();
			for (int rowIndex = 0 ; rowIndex < rowsCount ; rowIndex ++)
			{
				var row =(ReportTableRow) Rows[rowIndex];

				foreach(TableCell2 cell in row.Cells)
				{
					if (!uniqueWidths.Contains(cell.TableCellInfo.xWidth))
					{
						uniqueWidths.Add(cell.TableCellInfo.xWidth) ;
					}
				}
			}
			//sorting the unique widths
			var comparer = new ColumnWidthComparer() ;
			uniqueWidths.Sort(comparer);
			var totalWidths = new int[uniqueWidths.Count];
			int writeIndex = 0;
			foreach (int i in uniqueWidths)
			{
				totalWidths[writeIndex] = i;
				writeIndex ++;
			}
			int totalwidthsLength = totalWidths.GetLength(0);

			for (int rowIndex = 0; rowIndex < rowsCount; rowIndex++)
			{
				int colSpan = 0;
				var row = (ReportTableRow)Rows[rowIndex];
				int colCount = row.Cells.Count;

				for (int cellCount = 0; cellCount < colCount; cellCount++)
				{
					var cell = (TableCell2) row.Cells[cellCount];

					var xWidth = cell.TableCellInfo.xWidth;

					for (int totalWidthIndex = 0; totalWidthIndex < totalwidthsLength; totalWidthIndex++)
					{
						// Zero edges and edges left of the cell are skipped; the first remaining
						// edge decides the span.
						if (totalWidths[totalWidthIndex]== 0 || totalWidths [totalWidthIndex]  < xWidth)
						{
							continue;
						}

					    var tempColSpan = 0;
						// An edge past the cell's xWidth means the cell ends before that column,
						// so the index itself is the count; an exact match includes the column,
						// hence index + 1.
						if (totalWidths[totalWidthIndex] > xWidth)
						{
							if (cell.Attributes.RowSpan != -1)
							{
								cell.Attributes.ColSpan = (totalWidthIndex - colSpan);
							}
							else
							{
								tempColSpan = (totalWidthIndex - colSpan);
							}
						}
						else
						{
							if (cell.Attributes.RowSpan != -1)
							{
								cell.Attributes.ColSpan = (totalWidthIndex + 1 - colSpan);
							}
							else
							{
								tempColSpan = (totalWidthIndex + 1- colSpan);
							}
						}

						// Cells marked -1 by DoRowSpans continue a vertical merge: they still
						// advance the column count so later cells line up, but they are hidden and
						// reset to 1 by 1.
						if (cell.Attributes.RowSpan != -1)
						{
							colSpan += cell.Attributes.ColSpan;
							break;
						}
						else
						{
							colSpan += tempColSpan;
							((ITableCell)cell).Visible = false;
							cell.Attributes.RowSpan=  1;
							cell.Attributes.ColSpan = 1;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// For each recorded merge start, walks down the rows below, matching the column by xWidth,
		/// while the cells found carry bVMerge. Each one adds 1 to the start cell's RowSpan and is
		/// hidden with RowSpan -1, which DoColSpans reads later. Example: a start in row 0 with
		/// merged cells in rows 1 and 2 ends with RowSpan 3.
		/// </summary>
		private void DoRowSpans()
		{
			int count = CellPositions.Count;

			for (int index = 0; index < count; index++)
			{
				var position = CellPositions[index];
				int rowCount = Rows.Count;
			    var width = ((TableCell2)((ReportTableRow)Rows[position.RowIndex ]).Cells[position.ColIndex ]).TableCellInfo.xWidth;

				for (int marCounter = position.RowIndex + 1; marCounter < rowCount; marCounter++)
				{
					// Matching by xWidth finds the same column even when cell indexes differ
					// between rows; the first cell that is missing or not merged ends the walk.
					var tempCell = FindTableCellAt(marCounter, position.ColIndex, width);
					if (tempCell == null || !tempCell.TableCellInfo.bVMerge)
					{
						break;
					}
					var tempObject = ((TableCell2)((ReportTableRow)Rows[position.RowIndex ]).Cells[position.ColIndex ]);
					tempObject.Attributes.RowSpan++;
					tempCell.Attributes.RowSpan = -1;
					((ITableCell)tempCell).Visible = false;
				}
			}
		}

        /// <summary>
        /// Finds a cell by index when xWidth is -1, otherwise as the first cell in the row whose
        /// xWidth is at least the given one, with col only range-checked. Returns null for an
        /// out-of-range row or column or when no cell is wide enough.
        /// </summary>
        private TableCell2 FindTableCellAt(int row, int col, int xWidth)
		{
			int rowsCount = Rows.Count;
			int colsCount;

			if (row >= rowsCount) 
			{
				return null;
			}
			colsCount = Rows[row].Cells.Count;
			if (col < 0 || col >= colsCount) 
			{
				return null;
			}
			if (xWidth == -1)
			// if we don't have a TableCellInfo for this table...
			{
				return (TableCell2)Rows[row].Cells[col];
			}

			var currentRow =(ReportTableRow) Rows[row];
			colsCount = currentRow.Cells.Count;
			for (int colIndex = 0; colIndex < colsCount; colIndex++)
			{
				var tempCell = (TableCell2) currentRow.Cells[colIndex];
				if (tempCell.TableCellInfo.xWidth >= xWidth)
				{
					return tempCell;
				}
			}
			return null;
		}

        /// <summary>
        /// RTF spans are built once in a fixed order: row spans reset, rows merged, column spans
        /// reset, then column spans computed, which depends on the -1 marks DoRowSpans leaves. HTML
        /// tables keep their spans and only set the flag.
        /// </summary>
        internal void ComputeRowColSpans()
		{
			if (!IsHTMLTable)
			{
				if (m_bRowColSpanComputed)
					return;
				ResetRowSpans ();
				DoRowSpans();
				ResetColSpans();
				DoColSpans();
				m_bRowColSpanComputed = true;
			}
			else
			{
				m_bRowColSpanComputed = true;
			}
		}

        /// <summary>
        /// Returns a new row holding what each cell's Clone returns for the given row; an empty
        /// table, an out-of-range index or a null row give an empty row, never null.
        /// </summary>
        internal ReportTableRow GetRowAt(int rowindex)
		{
			var partlyfilledrow = new ReportTableRow();
			int rowcount = Rows.Count;

			if (rowcount <= 0)
			{

				return partlyfilledrow;
			}
			if (rowindex < 0 || rowindex >= rowcount)
			{

				return partlyfilledrow;
			}

			var currentrow =(ReportTableRow) Rows[rowindex];
			if (currentrow == null)
			{
				return partlyfilledrow;
			}
			int colcount = currentrow.Cells.Count;
			for (int colindex = 0; colindex < colcount; colindex++)
			{
				var tempCell =currentrow.Cells[colindex].Clone() as TableCell2;
				if (tempCell !=null)
					partlyfilledrow.Cells.Add(tempCell);
			}

			return partlyfilledrow;
		}

		/// <summary>
		/// Rows, Columns, BorderLines and CellPositions go through their own Clone methods, the
		/// remaining members are assigned as they are, and ClonePrivateTo is then called on the new
		/// table.
		/// </summary>
		public object Clone()
		{
            var newTable = new ReportTable(m_isHtmlTable)
            {
                Attributes = Attributes,
                CellPositions = (CellPositionList)CellPositions.Clone(),
                Justification = Justification,
                ContentPosition = ContentPosition,
                Border = Border,
                BorderLines = (ArrayList) BorderLines.Clone(),
                m_BorderWidth = m_BorderWidth,
                Rows = Rows.Clone(),
                Columns = Columns.Clone(),
                Location = Location,
                CalculateOutsideBorder = CalculateOutsideBorder,
                Summary = Summary,
                Tag = Tag,
                endPos = endPos,
                isDesignTime = isDesignTime,
                m_bRowColSpanComputed = m_bRowColSpanComputed,
                m_bUpdateCellPadding = m_bUpdateCellPadding,
                NeedsReLayout = NeedsReLayout,
                RealWidth = RealWidth,
                updateBorderForCells = updateBorderForCells,
                TableRender = TableRender,
                TableLayout = TableLayout
            };
            ClonePrivateTo(newTable);
			return newTable;
		}

		/// <summary>
		/// Spreads the usable width over HTML columns. The visible row with the most cells is the
		/// column model; each visible model cell's width plus side borders marks its column -3 when
		/// HasNoWidthUnit is set, -1 when zero, and otherwise fixed and counted in totalcolumns.
		/// Widths are then written to every visible row; false is returned only when there is no
		/// row to work with.
		/// </summary>
		internal Boolean ComputeCellWidthsForHtmlTables(float availablewidth)
		{
			int rowcount = Rows.Count;
			if (rowcount <= 0)
				return false;
			int greatestcellcount = 0;
			int correctrow = 0;
			for (int i = 0; i < rowcount; i++)
			{
			    var currentrow = (ReportTableRow)Rows[i];

			    if (!currentrow.Visible) continue;

			    int currentcellcount = currentrow.Cells.Count;
			    if (currentcellcount > greatestcellcount)
			    {
			        correctrow = i;
			        greatestcellcount = currentcellcount;
			    }
			}
			// If no row is visible, row 0 becomes the model and greatestcellcount stays 0, so no
			// column is classified.
			var  row = (ReportTableRow) Rows[correctrow];

			if (row ==null)
				return false;
			float usablewidth = CalculateValue(null, realWidth.Value, realWidth.Type);
			if (usablewidth <= 0)
			{
				usablewidth = availablewidth;
			}
			else if (usablewidth > availablewidth)
			{
				usablewidth = availablewidth;
			}
			int totalcolumns = 0, nototalcols = 0;
			float totalwidthofcols = 0;

			var arrtype = new int[greatestcellcount];
			var individualwidths = new float[greatestcellcount];
			for (int cell = 0; cell < greatestcellcount; cell++)
			{
				var colCell =(TableCell2) row.Cells[cell];
				if (((ITableCell)colCell).Visible == false)
					continue;
			    var calwidth = TableCell2.CalculateValue(null, colCell.Attributes.Width.Value, colCell.Attributes.Width.Type);
			    // Side borders are added only when neither of them is negative.
			    if (colCell.BorderWidth.Right >= 0 && colCell.BorderWidth.Left >= 0)
			    {
			        calwidth += colCell.BorderWidth.Right + colCell.BorderWidth.Left;
			    }
			    if (calwidth < 0)
			    {
			        calwidth = 0;
			    }
			    if (colCell.HasNoWidthUnit)
			    {
			        arrtype[cell] = -3;
			        individualwidths[cell] = calwidth;
			        nototalcols++;
			        totalwidthofcols += calwidth;
			    }
			    else if (calwidth == 0)
			    {
			        arrtype[cell] = -1;
			    }
			    else if (calwidth < 0)
			    {
			        arrtype[cell] = -2;
			    }
			    else
			    {
			        if (calwidth > 0)
			        {
			            individualwidths[cell] = calwidth;
			            totalwidthofcols += calwidth;
			        }
			        totalcolumns++;
			    }
			}

			// With fixed columns, width left over is shared equally among the columns not counted
			// as fixed. Example: usable 6 and model widths 2, 0 and 0 give (6 - 2) / 2 = 2 for
			// each zero column. When every column is counted as fixed the divisor becomes 1, and
			// fixed widths that overflow are left as they are.
			if (totalcolumns != 0)
			{
				if (totalwidthofcols != usablewidth && !(usablewidth < totalwidthofcols) && usablewidth > totalwidthofcols)
				{
					int numberOfWidthsNotSpecified = greatestcellcount - totalcolumns;
					if (numberOfWidthsNotSpecified == 0)
						numberOfWidthsNotSpecified = 1;
					var remainingWidthForSpecifiedWidths = (usablewidth - totalwidthofcols)/numberOfWidthsNotSpecified;
					for (int colcount = 0; colcount < individualwidths.Length; colcount ++ )
					{
						if (individualwidths[colcount] == 0)
						{
							individualwidths[colcount] =remainingWidthForSpecifiedWidths;
						}
					}
				}
			}
			else if (nototalcols != 0)
			{
				usablewidth = System.Math.Min(totalwidthofcols, usablewidth);
				if (totalwidthofcols > usablewidth)
				{
					float multiplier = usablewidth/totalwidthofcols;
					for (int i = 0; i < individualwidths.Length; i++)
					{
						if (arrtype[i] == -3)
						{
							individualwidths[i] = individualwidths[i]*multiplier;
						}
					}
				}
			}
			else
			{
				// there are no columns with any width specifiation
				//lets split everything in standard width
				for (int i=0; i < individualwidths.Length; i++)
				{
					arrtype[i] = 0;
					individualwidths[i] = usablewidth / greatestcellcount;
				}
			}
     
			//now update all rows and cell widths
			rowcount = Rows.Count;
			float sumwidth = 0;
			// arrtype is indexed by cell position and sized by the model row's cell count, so no
			// visible row may have more cells than the model row.
			for (int rowindex = 0; rowindex < rowcount; rowindex++)
			{
				row = (ReportTableRow) Rows[rowindex];
				if (!row.Visible)
					continue;
				
				int colcount = row.Cells.Count;

				sumwidth = 0;
				for (int colcounter = 0; colcounter < colcount; colcounter ++)
				{
					var colCell = (TableCell2) row.Cells[colcounter];

					// Each cell's side borders come off its share, never going below zero, so
					// border plus content fills the column.
					var cellBorderSumWidth = colCell.BorderWidth.Right + colCell.BorderWidth.Left;
					if (cellBorderSumWidth < 0)
						cellBorderSumWidth = 0;
					{
						if (arrtype[colcounter] ==-1)
						{
							colCell.Attributes.Width.Value = 0;
							colCell.Attributes.Width.Type= UnitType.Inches;
						}
						else if (arrtype[colcounter] == -2)
						{
						    var tempVar1 = individualwidths[colcounter] - cellBorderSumWidth;
						    if (tempVar1 < 0)
						        tempVar1 = 0;
						    colCell.Attributes.Width.Value = tempVar1;
						    colCell.Attributes.Width.Type=UnitType.Inches;
						}
						else if (arrtype[colcounter] == -3)
						{
						    // A unit-less column left with no width is hidden.
						    if (individualwidths[colcounter] == 0)
						    {
						        ((ITableCell)colCell).Visible = false;
						    }
						    var tempVar1 = individualwidths[colcounter] - cellBorderSumWidth;
						    if (tempVar1 < 0)
						        tempVar1 = 0;
						    colCell.Attributes.Width.Value = tempVar1;
						    colCell.Attributes.Width.Type=UnitType.Inches;
						}
						else
						{
						    var widthTemp = individualwidths[colcounter] - cellBorderSumWidth;
						    if (widthTemp < 0)
						        widthTemp = 0;
						    colCell.Attributes.Width.Value = widthTemp;
						    colCell.Attributes.Width.Type= UnitType.Inches;
						}
					}
					// sumwidth restarts for every row, so only the last visible row's border total
					// reaches the table width.
					sumwidth += cellBorderSumWidth;
					
					// Spanning cells get the per-column width times ColSpan.
					colCell.Attributes.Width.Value *= colCell.Attributes.ColSpan;
				}
			}
			// Table content width: usable width less the last visible row's cell border sums.
			Attributes.Width.Value = usablewidth - sumwidth;
			return true;
		}

		/// <summary>
		/// RTF counterpart of the HTML method. Each model cell's preferred width from TableCellInfo
		/// is used, or its Attributes width when that is zero, and borders are not added to it but
		/// subtracted per cell at write-back unless isDesignTime is set. Overflowing fixed widths
		/// are trimmed evenly, short ones shrink the usable width to their total, unit-less widths
		/// are scaled down, and with no widths the space is split equally.
		/// </summary>
		internal Boolean ComputeCellWidthsForRTFTables(float availablewidth)
		{
			int rowcount = Rows.Count;
			if (rowcount <= 0)
				return false;
			int greatestcellcount = 0;
			int correctrow = 0;
			for (int i = 0; i < rowcount; i++)
			{
				var currentrow = (ReportTableRow) Rows[i];

				if (!currentrow.Visible)
					continue;
				int currentcellcount = currentrow.Cells.Count;
				if (currentcellcount > greatestcellcount)
				{
					correctrow = i;
					greatestcellcount = currentcellcount;
				}
			}
			// If no row is visible, row 0 becomes the model and greatestcellcount stays 0.
			var  row = (ReportTableRow) Rows[correctrow];
			if (row ==null)
				return false;
			float usablewidth = CalculateValue(null, realWidth.Value, realWidth.Type);
			if (usablewidth <= 0)
			{
				usablewidth = availablewidth;
			}
			else if (usablewidth > availablewidth)
			{
				usablewidth = availablewidth;
			}
			int totalcolumns = 0, nototalcols = 0;
			float totalwidthofcols = 0;

			var arrtype = new int[greatestcellcount];
			var individualwidths = new float[greatestcellcount];
			// Unlike the HTML method, hidden model cells are classified too.
			for (int cell = 0; cell < greatestcellcount; cell++)
			{
				var colCell = (TableCell2) row.Cells[cell];

				float calwidth = TableCell2.CalculateValue(null, colCell.TableCellInfo.prefWidth.Value, colCell.TableCellInfo.prefWidth.Type);
				if (calwidth == 0)
					calwidth = TableCell2.CalculateValue(null, colCell.Attributes.Width.Value, colCell.Attributes.Width.Type);
				
				if (colCell.HasNoWidthUnit)
				{
					arrtype[cell] = -3;
					individualwidths[cell] = calwidth;
					nototalcols++;
					totalwidthofcols += calwidth;
				}
				else if (calwidth == 0)
				{
					arrtype[cell] = -1;
				}
				else if (calwidth < 0)
				{
					arrtype[cell] = -2;
				}
				else
				{
					if (calwidth > 0)
					{
						individualwidths[cell] = calwidth;
						totalwidthofcols += calwidth;
					}
					totalcolumns++;
				}
			}

			// if the design environment is VS.NET then there will no need
			// to adjust the width according to the border width sums
			// WYSIWYG 
			if (isDesignTime)
				usablewidth = totalwidthofcols;
				
			float adjuster =-1;

			if (totalcolumns != 0)
			{
				if (totalwidthofcols != usablewidth)
				{
					// Overflow is spread evenly as a negative amount over every column, and
					// columns with zero width receive that amount itself. Example: usable 5 and
					// three columns of 2 give (5 - 6) / 3, about -0.33, so each becomes about
					// 1.67.
					if (usablewidth < totalwidthofcols)
					{
						// in this case i should truncate the widths
						int numtruncate = totalcolumns;
					    //just to make sure
					    if (numtruncate == 0)
					    {
					        numtruncate = 1;
					    }
               
					    float truncateval = ((usablewidth - totalwidthofcols)/numtruncate);
						if (truncateval == 0)
							truncateval = -1f;
						for (int colcount = 0; colcount < individualwidths.Length; colcount ++ )
						{
							if (individualwidths[colcount] == 0)
							{
								individualwidths[colcount] = truncateval;
							}
							else
							{
								individualwidths[colcount] += truncateval;
							}
						}
				
					}
					else if (totalwidthofcols < usablewidth)
					{
						usablewidth = totalwidthofcols;
						
					}
					else if (usablewidth > totalwidthofcols)
					{
						int numberOfWidthsNotSpecified = greatestcellcount - totalcolumns;
						if (numberOfWidthsNotSpecified == 0)
							numberOfWidthsNotSpecified = 1;
						float remainingWidthForSpecifiedWidths = (usablewidth - totalwidthofcols)
							/ numberOfWidthsNotSpecified;
						for (int colcount = 0; colcount < individualwidths.Length; colcount ++ )
						{
							if (individualwidths[colcount] == 0)
							{
								individualwidths[colcount] = remainingWidthForSpecifiedWidths;
							}
						}
					}
				}
			}
			else if (nototalcols != 0)
			{
				// there are columns with no width specifiation
				usablewidth = System.Math.Min(totalwidthofcols, usablewidth);

				// Example: unit-less widths of 3 and 5 with 6 inches usable are scaled by 0.75 to
				// 2.25 and 3.75; if they total less than the usable width, that width shrinks to
				// their total.
				if (totalwidthofcols > usablewidth)
				{
					//| the multiplier is always less than 1 so when you multiple the widths
					//| in the next step they always get smaller
					float multiplier = usablewidth / totalwidthofcols;
					for (int i = 0; i < individualwidths.Length; i++)
					{
						if (arrtype[i] == -3)
						{
							individualwidths[i] = individualwidths[i] * multiplier;
						}
					}
				}
			}
			else
			{
				// there are no columns with any width specifiation
				//lets split everything in standard width
				for (int i = 0; i < individualwidths.Length; i++)
				{
					arrtype[i] = 0;
					individualwidths[i] = usablewidth / greatestcellcount;
				}
			}
     
			//now update all rows and cell widths
			rowcount = Rows.Count;
			float sumwidth = 0;
			for (int rowindex = 0; rowindex < rowcount; rowindex++)
			{
				row = (ReportTableRow) Rows[rowindex];
				if (!row.Visible)
					continue;
				int colcount = row.Cells.Count;

				sumwidth = 0;
				for (int colcounter = 0; colcounter < colcount; colcounter ++)
				{
					var colCell = (TableCell2) row.Cells[colcounter];

					float tempVal = 0;
					
					// Zero-width columns are hidden in every row.
					if (arrtype[colcounter] ==-1)
					{
						((ITableCell)colCell).Visible = false;
						colCell.Attributes.Width.Value = 0;
						colCell.Attributes.Width.Type= UnitType.Inches;
					}
					else if (arrtype[colcounter] == -2)
					{
						if (individualwidths[colcounter] == 0)
						{
							((ITableCell)colCell).Visible = false;
						}
						
						// At design time the computed width is used as is; otherwise the cell's
						// side borders are subtracted so that border plus content fills the
						// column.
						if (isDesignTime == true)
						{
							colCell.Attributes.Width.Value = individualwidths[colcounter];
						}
						else
						{
							colCell.Attributes.Width.Value = individualwidths[colcounter] -
								(colCell.BorderWidth.Right + colCell.BorderWidth.Left);
						}
						colCell.Attributes.Width.Type=UnitType.Inches;
					}
					else if (arrtype[colcounter] == -3)
					{
						if (individualwidths[colcounter] == 0)
						{
							((ITableCell)colCell).Visible = false;
						}
						
						if (isDesignTime == true)
						{
							colCell.Attributes.Width.Value = individualwidths[colcounter];
						}
						else
						{
							colCell.Attributes.Width.Value = individualwidths[colcounter] -
								(colCell.BorderWidth.Right + colCell.BorderWidth.Left);
						}
						colCell.Attributes.Width.Type=UnitType.Inches;
					}
					else
					{
						if (isDesignTime == true)
						{
							colCell.Attributes.Width.Value = individualwidths[colcounter];
						}
						else
						{
							colCell.Attributes.Width.Value = individualwidths[colcounter] -
								(colCell.BorderWidth.Right + colCell.BorderWidth.Left);
						}
						colCell.Attributes.Width.Type= UnitType.Inches;
					}
					// Border sums restart for each row, so as in the HTML method only the last
					// visible row's total reaches the table width.
					sumwidth += colCell.BorderWidth.Right + colCell.BorderWidth.Left;
					if (!isDesignTime && adjuster != -1f)
					{
						tempVal = CalculateValue(null, 
							colCell.Attributes.Padding.Left.Value + colCell.Attributes.Padding.Right.Value,
							colCell.Attributes.Padding.Type);
						tempVal *= adjuster;
						colCell.Attributes.Width.Value += tempVal;
					}
					sumwidth -= tempVal;
				}
			}
			float temp = (BorderWidth.Left + BorderWidth.Right);
			if (temp < 0)
				temp = 0;
			// At design time the table width is the column total; otherwise it is usable width
			// minus the cell border sums and the table border sum, with a negative table border
			// sum counted as zero.
			if (isDesignTime == true)
			{
				Attributes.Width.Value = usablewidth;
			}
			else
			{
				Attributes.Width.Value = usablewidth - sumwidth - temp;
			}
			return true;
		}

		/// <summary>
		/// Converts a width to inches: inches and other units pass through, twips divide by 1440
		/// (2880 twips is 2 inches), and pixels divide by the horizontal DPI of g, the only case
		/// that reads g; calls in this class pass null for g.
		/// </summary>
		internal static float CalculateValue(Graphics g, float width, UnitType UnitIn)
		{
			switch (UnitIn)
			{
				case UnitType.Inches:
					return width;
				case UnitType.Pixel:
					return width / g.DpiX;
				case UnitType.Twips:
					return (width/1440);
				default:
					return width;
			}
		}

		public override System.String ToString()
		{
			return "";
		}

		/// <summary>
		/// Adds the first row's top and bottom border widths to the bound height when they are not
		/// negative; an empty table gives the bound height alone.
		/// </summary>
		internal float GetHeight()
		{
			int count = Rows.Count;
			if (count<1)
				return Bounds.Height;
			float tempheight = Bounds.Height;
			if (((ReportTableRow)Rows[0]).BorderWidth.Top >= 0)
			{
				tempheight += ((ReportTableRow)Rows[0]).BorderWidth.Top;
			}
			if (((ReportTableRow)Rows[0]).BorderWidth.Bottom >= 0)
			{
				tempheight += ((ReportTableRow)Rows[0]).BorderWidth.Bottom;
			}
			return tempheight;
		}

		/// <summary>
		/// Shrinks a rectangle by four insets. Example: (0, 0, 10, 5) with left 1, right 2, top 0.5
		/// and bottom 0.5 becomes (1, 0.5, 7, 4).
		/// </summary>
		internal static RectangleF OffSet(RectangleF rect, float la, float ra, float ta, float ba)
		{
			RectangleF temp = rect;

			temp.X += la;
			temp.Width -= la + ra;
			temp.Y += ta;
			temp.Height -= ta + ba;

			return temp;
		}

		/// <summary>
		/// List of cell positions that can clone itself; Clone builds a new list from the entries,
		/// and since CellPosition is a struct each entry is copied.
		/// </summary>
		internal sealed class CellPositionList:System.Collections.Generic.List<CellPosition>, System.ICloneable
		{
			public   CellPositionList()
			{}
			private  CellPositionList(System.Collections.Generic.IEnumerable<CellPosition> collection) : base(collection)
			{}

            /// <summary>
            /// Returns the nearest recorded row above curRowIndex in column colIndex, that is the
            /// largest RowIndex smaller than it, or -1 when there is none.
            /// </summary>
            internal int GetRowIndex(int curRowIndex,int colIndex)
			{
				int retRowIndex =-1;
				foreach (CellPosition mar in this)
				{
					if (mar.ColIndex ==colIndex && (mar.RowIndex < curRowIndex && mar.RowIndex > retRowIndex))
					{
						retRowIndex = mar.RowIndex;
					}
				}
				if (retRowIndex == curRowIndex)
				{
					return -1;
				}
				return retRowIndex;
			}
			public object Clone()
			{
				return new CellPositionList(this );
			}
		}

		/// <summary>
		/// Row and column index pair that cannot change once built.
		/// </summary>
		internal struct CellPosition
		{
		    public readonly int RowIndex;
		    public readonly int ColIndex;

		    internal CellPosition(int iRowIndex, int iColIndex)
			{
				RowIndex = iRowIndex;
				ColIndex = iColIndex;
			}
		}

		/// <summary>
		/// Orders boxed int values ascending for the column edge sort in DoColSpans; a null first
		/// argument sorts first.
		/// </summary>
		internal class ColumnWidthComparer: System.Collections.IComparer
		{
			#region IComparer Members

		    public int Compare(object x, object y)
		    {
		        if (x == null && y == null)
		        {
		            return -1;
		        }
		        if (x == null)
		        {
		            return -1;
		        }
		        int intValueFirst = (int) x;
		        int intValueSecond = (int) y;
		        if (intValueFirst < intValueSecond)
		        {
		            return -1;
		        }
		        return 1;
		    }

		    #endregion
		}
	}
}
