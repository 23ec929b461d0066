/*
 * Opens a Table structure element under the given parent, or under the element found along the
 * area's name path. It seeds the Table with a rowIndex attribute of 0, which TableCellRenderer
 * uses as its row cursor.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Core.Export.Pdf.Page.Tagging
{
	using System.Collections.Generic;
	using GrapeCity.ActiveReports.Core.Export.Pdf.GcPdf.Tags;
	using GrapeCity.ActiveReports.Extensibility.Layout;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
	using GrapeCity.Documents.Pdf;
	using GrapeCity.Documents.Pdf.Spec;
	using GrapeCity.Documents.Pdf.Structure;

	internal class TableRenderer : LayoutTagger
	{
		public TableRenderer(TaggingState state) : base(state, TagType.Table)
		{
		}

		public override void PreRender(ILayoutArea area, Documents.Pdf.Page page, StructElement parentstr = null)
		{
			Stack<NamedArea> tags = BuildAreaStack(area);
			var structtree = page.Doc.StructTreeRoot.Children[0];
			var parent = parentstr ?? FindParentElement(structtree, tags);
			var str = CreateElement(page, TagKind, GetAreaName(area));
			IPdfDictExt.SetInt(str.Attrs.Add().Attr, new PdfName("rowIndex"), 0, 0);
			AddContent(parent, str, area);
		}

		public override void PostRender(ILayoutArea layoutArea, Documents.Pdf.Page page)
		{
			// A row still open from the last cell is closed first, so the Table is on top.
			if (PageState.Contents.Peek().StructElement.Type == TagType.TR.ToString())
			{
				PageState.Contents.Pop();
			}
			// Drops the rowIndex bookkeeping attribute before the Table entry is popped.
			PageState.Contents.Peek().StructElement.Attrs.Clear();
			PageState.Contents.Pop();
		}
	}
}
