/*
 * Tags one table cell as a TD or TH structure element, opening a TR row element whenever the cell
 * starts a new grid row. The current row number is kept in a rowIndex attribute on the enclosing
 * Table element. It is read from whichever Table or TR sits on top of the shared
 * PageState.Contents stack.
 */
#nullable disable
using System;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Page.Tagging
{
	using System.Linq;
	using GrapeCity.ActiveReports.Core.Export.Pdf.GcPdf.Tags;
	using GrapeCity.ActiveReports.Extensibility.Layout;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
	using GrapeCity.Documents.Pdf;
	using GrapeCity.Documents.Pdf.Spec;
	using GrapeCity.Documents.Pdf.Structure;

	internal class TableCellRenderer : LayoutTagger
	{
		private ILayoutArea _parent;
		internal readonly LayoutTagger ContentRenderer;

		public TableCellRenderer(TaggingState state, LayoutTagger content, ILayoutArea parentTable) : base(state, TagType.TD)
		{
			_parent = parentTable;
			ContentRenderer = content;
		}

		public override void PreRender(ILayoutArea area, Documents.Pdf.Page page, StructElement parentstr = null)
		{
			// A cell counts as a header cell when its first report item's name matches the first
			// report item of any header-row cell.
			var headerNames = ((ITable)_parent.ContentRange.Owner).Header.SelectMany(r => r.Cells.Select(c => c.ReportItems.First().Name));
			var count = ((ITable)_parent.ContentRange.Owner).Header.Count;
			var str = PageState.Contents.Peek().StructElement;
			var current = GetRowIndex(str);
			var cell = GetTableCell(_parent, area, current, out var row);
			var rowSpan = cell.RowSpan;
			var colSpan = cell.ColumnSpan;
			bool isth = headerNames.Contains(cell.Content.ReportItem.Name);

			// Example: with one header row, the first cell (row 0, Table on top) opens HeaderRow0.
			// A later cell found at row 1 while rowIndex is 0 closes that row and opens
			// DetailRow1.
			if (row > current || (row == 0 && PageState.Contents.Peek().StructElement.Type == TagType.Table.ToString()))
			{
				// The previous row stays open on the stack until a cell from a later row arrives.
				if (PageState.Contents.Peek().StructElement.Type == TagType.TR.ToString())
				{
					PageState.Contents.Pop();
				}
				var parent = PageState.Contents.Peek().StructElement;
				str = CreateTableRow(parent, row, page, row < count ? "HeaderRow" + row : "DetailRow" + row);
			}

			var tdId = isth ? TagType.TH : TagType.TD;
			var td = CreateElement(page, tdId, GetAreaName(area));
			AttrRevision attr = null;
			// Header cells are marked as column headers under the Table attribute owner.
			if (isth)
			{
				attr = td.Attrs.Add();
				IPdfDictExt.Set(attr.Attr, new PdfName("O"), new PdfName("Table"));
				IPdfDictExt.Set(attr.Attr, new PdfName("Scope"), new PdfName("Column"));
			}

			if (rowSpan > 1 || colSpan > 1)
			{
				// Reuses the header's attribute set when present, so a spanning header cell gets a
				// single attribute dictionary.
				attr ??= td.Attrs.Add();
				if (!isth)
				{
					IPdfDictExt.Set(attr.Attr, new PdfName("O"), new PdfName("Table"));
				}
				IPdfDictExt.SetInt(attr.Attr, new PdfName("RowSpan"), rowSpan, 1);
				IPdfDictExt.SetInt(attr.Attr, new PdfName("ColSpan"), colSpan, 1);
			}

			AddContent(str, td, area);
			ContentRenderer.PreRender(area, page, td);
		}

		public override void PostRender(ILayoutArea layoutArea, Documents.Pdf.Page page)
		{
			ContentRenderer.PostRender(layoutArea, page);
			PageState.Contents.Pop();
		}

		/// <summary>
		/// Reads rowIndex from the Table above an open TR, or from the Table itself. Returns 0 when
		/// neither holds it.
		/// </summary>
		private int GetRowIndex(StructElement str)
		{
			if (str.Type == TagType.TR.ToString() && str.Parent.Attrs.Count > 0)
			{
				return IPdfDictExt.GetInt(str.Parent.Attrs[0].Attr, new PdfName("rowIndex"), 0);
			}

			if (str.Type == TagType.Table.ToString())
			{
				if (str.Attrs.Count > 0)
				{
					return IPdfDictExt.GetInt(str.Attrs[0].Attr, new PdfName("rowIndex"), 0);
				}
			}

			return 0;
		}

		private StructElement CreateTableRow(StructElement parent, int index, Documents.Pdf.Page page, string cls)
		{
			var tr = CreateElement(page, TagType.TR, cls);
			// Records the new row number on the Table's first attribute, which TableRenderer adds
			// in its PreRender.
			IPdfDictExt.SetInt(parent.Attrs[0].Attr, new PdfName("rowIndex"), index, 0);
			AddContent(parent, tr, null);

			return tr;
		}

		/// <summary>
		/// Scans row by row from start, so rows already tagged are skipped. Returns null with
		/// rowIndex 0 when no cell holds the content.
		/// </summary>
		private static IGridCell GetTableCell(ILayoutArea headerArea, ILayoutArea content, int start, out int rowIndex)
		{
			var table = (IGrid) headerArea;
			rowIndex = 0;
			for (int row = start; row < table.Rows; row++)
			{
				for (int col = 0; col < table.Columns; col++)
				{
					var cell = table.GetCellAt(row, col);
					if (cell != null && cell.Content == content)
					{
						rowIndex = row;
						return cell;
					}
				}
			}
			return null;
		}
	}
}
