/*
 * Models one report table row that carries its own cell padding, cell spacing, border widths and
 * row format on top of the base row's cells and attributes. Render lets the owning table's
 * TableRender draw the row first and draws the visible cells itself only when that hook declines.
 * Clone copies the row with its own cell collection and attributes.
 */
using System;

namespace GrapeCity.ActiveReports.Win.Internal
{
	class ReportTableRow : GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.Row
	{
		private RowFormat m_tableRowInfo;
		private Margins2 m_borderWidth;
		private GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.Padding padding;
		private GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.Spacing spacing;
	  // Summary:
		//     Flag to check if the row splits.
		internal bool hasSplit;
		// Summary:
		//     Flag to check if the first row split.
		internal bool isFirstSplitDone;

		// Summary:
		//     To keep track of the number of times the split occurred.
		internal int splitCounter;

		internal ReportTableRow()
			: base()
		{
			// Each new row gets its own format, border-width, padding and spacing objects, with
			// padding and spacing values set to zero, and starts visible with a new Border.
			m_tableRowInfo = new RowFormat();
			m_borderWidth = new Margins2();
			padding = new GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.Padding();
			spacing = new GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.Spacing();
			Visible = true;
			Attributes.Border = new GrapeCity.ActiveReports.Border();
			padding.Value=0;
			spacing.Value = 0;
		}

		internal void Render(GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.IRenderContext context)
		{
			// The table-level renderer gets the first chance; a true result means it drew the row,
			// so the per-cell loop is skipped. With no table or no renderer, the cells are drawn
			// here.
			if ((this.Table != null) && (Table.TableRender != null))
			{
				if (Table.TableRender.RowRender(this, context))
				{
					return;
				}
			}

            GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellCollection cells = this.Cells;
			int count = cells.Count;
			TableCell2 cell;
			for (int c = 0; c < count; c++)
			{
				GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.ITableCell c1 = cells[c];
				cell = c1 as TableCell2;
				if (c1.Visible)
				{
					cell.Render(context);
				}
			}
		}

        internal GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.Padding CellPadding
		{
			get
			{
				return padding;
			}
			set
			{
				padding = value;
			}
		}


        internal GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.Spacing CellSpacing
		{
			get
			{
				return spacing;
			}
			set
			{
				spacing = value;
			}
		}
		internal Margins2 BorderWidth
		{
			get
			{
				return m_borderWidth;
			}
			set
			{
				m_borderWidth = value;
			}
		}

		internal RowFormat TableRowInfo
		{
			get
			{
				return m_tableRowInfo;
			}
			set
			{
				m_tableRowInfo = value;
			}
		}

		/// <summary>
		/// Return the visible cell's count ignoring the rowspan'd cells.
		/// </summary>
		/// <returns>Cell count</returns>
		internal int GetCellCount()
		{
			int count = Cells.Count;
			int cellCount = 0;
			foreach (Object o in Cells)
			{
				// Each entry is cast to TableCell2 before Visible is read; for example, three
				// cells with one hidden give a count of 2.
				if (((GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.ITableCell)(TableCell2)o).Visible)
				{
					cellCount++;
				}
			}
			return cellCount;
		}

		public override GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.Row Clone()
		{
			ReportTableRow newRow = new ReportTableRow();
			newRow.Cloned = true;
			newRow.Table = Table;
			// Cells and Attributes are cloned, while padding, spacing, row format and border
			// widths are assigned directly from this row, and the Table reference is shared.
			newRow.Cells = Cells.Clone();
			newRow.padding = padding;
			newRow.spacing = spacing;
			newRow.m_tableRowInfo = m_tableRowInfo;
			newRow.m_borderWidth = m_borderWidth;
			// When this row has no attributes, the clone keeps the attributes and the new Border
			// that its constructor set.
			if (Attributes != null)
			{
				newRow.Attributes = Attributes.Clone();
			}
			return newRow;
		}
    }
}
