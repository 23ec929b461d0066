/*
 * Renders a report table either into page objects or straight onto a Graphics surface. For a
 * PageSegment, TableRender builds a PageTable, draws the outer border and renders each row. Before
 * each row it stores the new page row in pageSegment.tag; RowRender reads that tag to add one
 * PageCell per cell, then renders the cell into that cell's page. For a GraphicsRenderContext2
 * both methods just render their children; any other context makes them return false.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi;
using GrapeCity.ActiveReports.Document.Section;
namespace GrapeCity.ActiveReports.Win.Internal
{
	internal sealed class TableRenderer : ITableRender
	{
		bool ITableRender.TableRender(BaseTable table, IRenderContext context)
		{
			if (context is PageSegment)
			{
				PageSegment pageSegment = (PageSegment)context;
				RectangleF bounds = pageSegment.bounds;
				// Paired with RestoreClip after the rows, so the clip in force before the table
				// returns once all rows are rendered.
				pageSegment.page.SaveClip();
				PageTable pageTable = pageSegment.page.DrawTable(bounds);
				pageTable.SuspendLayout();
				pageTable.Attributes.Width.Type = table.Attributes.Width.Type;
				pageTable.Attributes.Width.Value = table.Attributes.Width.Value;
				pageTable.Attributes.Height.Type = table.Attributes.Height.Type;
				pageTable.Attributes.Height.Value = table.Attributes.Height.Value;
				pageTable.Attributes.CellPadding.Top.Value = table.Attributes.CellPadding.Top.Value;
				pageTable.Attributes.CellPadding.Left.Value = table.Attributes.CellPadding.Left.Value;
				pageTable.Attributes.CellPadding.Bottom.Value = table.Attributes.CellPadding.Bottom.Value;
				pageTable.Attributes.CellPadding.Right.Value = table.Attributes.CellPadding.Right.Value;
				pageTable.CellSpacing = table.CellSpacing;
				pageTable.Summary = table.Summary;
				ReportTableRow firstVisibleRow = null;
				foreach (ReportTableRow candidateRow in table.Rows)
				{
					if (candidateRow.Visible)
					{
						firstVisibleRow = candidateRow;
						break;
					}
				}
				// For tables not flagged as HTML, the first visible row's border replaces the
				// source table's own Border, and the page table and outer border below use it;
				// with no visible row the table keeps its border.
				if (!((ReportTable)(object)table).IsHTMLTable && firstVisibleRow != null)
				{
					table.Border = firstVisibleRow.Border;
				}
				pageTable.Border = table.Border;
				// The border area is the table bounds grown by the border, shifted by the
				// segment's page offset, then drawn with the four per-side border widths.
				RectangleF borderBounds = table.Border.InflateInches(DeviceInfo.Default, table.Bounds);
				borderBounds.Offset(pageSegment.pageOffset);
				float top = ((ReportTable)(object)table).BorderWidth.Top;
				float left = ((ReportTable)(object)table).BorderWidth.Left;
				float bottom = ((ReportTable)(object)table).BorderWidth.Bottom;
				float right = ((ReportTable)(object)table).BorderWidth.Right;
				pageSegment.page.DrawBorder(table.Border, borderBounds, top, left, bottom, right);
				pageTable.Rules = table.Rules;
				int count = table.Rows.Count;
				for (int i = 0; i < count; i++)
				{
					ReportTableRow pageRow = new ReportTableRow();
					Row row = table.Rows[i];
					// Only rows with a LayoutRow at the same index are rendered, so no rows appear
					// when LayoutRows is empty; a null layout entry adds the row with its default
					// height.
					if (table.LayoutRows.Count != 0 && i < table.LayoutRows.Count)
					{
						LayoutRow layoutRow = table.LayoutRows[i];
						if (layoutRow != null)
						{
							pageRow.Height = layoutRow.ActualHeight;
						}
						pageTable.Rows.Add(pageRow);
						// RowRender finds this row through the tag, so the tag must be set before
						// Render is called.
						pageSegment.tag = pageRow;
						((ReportTableRow)(object)row).Render((IRenderContext)pageSegment);
					}
				}
				pageSegment.page.RestoreClip();
				return true;
			}
			if (context is GraphicsRenderContext2)
			{
				foreach (object rowObject in table.Rows)
				{
					((ReportTableRow)rowObject).Render(context);
				}
				RectangleF tableBounds = table.Bounds;
				// A negative X is clamped to 0 before the context offset is applied; the border is
				// drawn after the rows, so it lies over their content.
				if (tableBounds.X < 0.0)
				{
					tableBounds.X = 0f;
				}
				tableBounds.Offset(((GraphicsRenderContext2)(object)context).Offset);
				BorderRenderer.Render(table.Attributes.Border, ((GraphicsRenderContext2)(object)context).Graphics, tableBounds);
				return true;
			}
			return false;
		}

		bool ITableRender.RowRender(GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.Row row, IRenderContext context)
		{
			if (context is PageSegment)
			{
				PageSegment pageSegment = (PageSegment)context;
				// Read into a local now because each cell below overwrites pageSegment.tag with
				// its own page, yet later cells must still go into this row.
				Row tag = (Row)pageSegment.tag;
				foreach (IInternalTableCell cell in row.Cells)
				{
					ITableCell tc = cell as TableCell2;
					if (tc != null)
					{
						PageCell pageCell = new PageCell();
						tag.Cells.Add(pageCell);
						((ITableCell)pageCell).Visible = tc.Visible;
						pageCell.Attributes.Align = tc.Attributes.Align;
						pageCell.Attributes.VAlign = tc.Attributes.VAlign;
						pageCell.Attributes.ColSpan = tc.Attributes.ColSpan;
						pageCell.Attributes.RowSpan = tc.Attributes.RowSpan;
						pageCell.Attributes.Width.Type = tc.Attributes.Width.Type;
						pageCell.Attributes.Width.Value = tc.Attributes.Width.Value;
						pageCell.Attributes.Height.Type = tc.Attributes.Height.Type;
						pageCell.Attributes.Height.Value = tc.Attributes.Height.Value;
						pageCell.Attributes.Border = tc.Attributes.Border;
						pageCell.Bounds = tc.Bounds;
						pageCell.Attributes.Padding.Top.Value = tc.Attributes.Padding.Top.Value;
						pageCell.Attributes.Padding.Bottom.Value = tc.Attributes.Padding.Bottom.Value;
						pageCell.Attributes.Padding.Left.Value = tc.Attributes.Padding.Left.Value;
						pageCell.Attributes.Padding.Right.Value = tc.Attributes.Padding.Right.Value;
						pageCell.SetResource(pageSegment.page);
						// Switching the tag before Render makes the cell's content land in the
						// cell's own page.
						pageSegment.tag = pageCell.Page;
						((TableCell2)(object)cell).Render((IRenderContext)pageSegment);
					}
				}
				return true;
			}
			if (context is GraphicsRenderContext2)
			{
				GraphicsRenderContext2 graphicsContext = context as GraphicsRenderContext2;
				// Every cell must be a TableCell2 here; any other type makes the cast throw
				// InvalidCastException.
				foreach (object cellObject in row.Cells)
				{
					((TableCell2)(IInternalTableCell)cellObject).Render(graphicsContext);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Always returns false.
		/// </summary>
		bool ITableRender.CellRender(ITableCell tc, IRenderContext context)
		{
			return false;
		}
	}
}
