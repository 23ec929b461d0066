/*
 * A table row that can be split, holding row info, border widths, cell padding and spacing on top
 * of the base Row, plus split-tracking flags and a counter. Render first offers the row to the
 * owning table's row renderer and only falls back to drawing each visible cell itself. Clone
 * builds a new row flagged as cloned with cloned cells and attributes.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
namespace GrapeCity.ActiveReports.Win.Internal
{
	internal class SplittableTableRow : Row
	{
		private RowInfo m_tableRowInfo;

		private RowBorderWidth m_borderWidth;

		private Padding padding;

		private Spacing spacing;

		internal bool hasSplit;

		internal bool isFirstSplitDone;

		internal int splitCounter;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal Padding CellPadding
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

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal Spacing CellSpacing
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

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal RowBorderWidth BorderWidth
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

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal RowInfo TableRowInfo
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

		internal SplittableTableRow()
		{
			// Every new row starts visible with a fresh border and with padding and spacing set to
			// zero.
			m_tableRowInfo = new RowInfo();
			m_borderWidth = new RowBorderWidth();
			padding = new Padding();
			spacing = new Spacing();
			base.Visible = true;
			base.Attributes.Border = new Border();
			((Edges)padding).Value = 0f;
			((Edges)spacing).Value = 0f;
		}

		internal void Render(IRenderContext context)
		{
			// When the table has a renderer and its RowRender returns true, the row counts as
			// drawn and the per-cell loop is skipped; a missing table or renderer falls through to
			// it.
			if (base.Table != null && base.Table.TableRender != null && base.Table.TableRender.RowRender((Row)(object)this, context))
			{
				return;
			}
			CellCollection cells = base.Cells;
			int count = ((System.Collections.CollectionBase)cells).Count;
			for (int i = 0; i < count; i++)
			{
				ITableCell tableCell = cells[i];
				RenderableCell renderableCell = tableCell as RenderableCell;
				if (tableCell.Visible)
				{
					renderableCell.Render(context);
				}
			}
		}

		/// <summary>
		/// Counts only visible cells: a row of three cells with one hidden gives 2.
		/// </summary>
		internal int GetCellCount()
		{
			int num = 0;
			foreach (object item in (System.Collections.CollectionBase)base.Cells)
			{
				if (((ITableCell)(RenderableCell)item).Visible)
				{
					num++;
				}
			}
			return num;
		}

		public override Row Clone()
		{
			// Cells are cloned and the table reference is shared, while padding and spacing are
			// assigned directly with no Clone call.
			SplittableTableRow obj = new SplittableTableRow
			{
				Cloned = true,
				Table = base.Table,
				Cells = base.Cells.Clone(),
				padding = padding,
				spacing = spacing
			};
			// Attributes are cloned only when present; otherwise the new row keeps the attributes
			// its own constructor set up.
			if (base.Attributes != null)
			{
				obj.Attributes = base.Attributes.Clone();
			}
			return obj;
		}
	}
}
