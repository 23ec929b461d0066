/*
 * Opens a TOC structure element under the given parent, or under the one found along the area's
 * name path. PostRender unwinds every TOC and TOCI entry left on top of PageState.Contents.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Core.Export.Pdf.Page.Tagging
{
	using System.Collections.Generic;
	using GrapeCity.ActiveReports.Core.Export.Pdf.GcPdf.Tags;
	using GrapeCity.ActiveReports.Extensibility.Layout;
	using GrapeCity.Documents.Pdf;
	using GrapeCity.Documents.Pdf.Structure;

	internal class TocRenderer : LayoutTagger
	{
		public TocRenderer(TaggingState state) : base(state, TagType.TOC)
		{
		}

		public override void PreRender(ILayoutArea area, Documents.Pdf.Page page, StructElement parent = null)
		{
			Stack<NamedArea> tags = BuildAreaStack(area);
			var structtree = page.Doc.StructTreeRoot.Children[0];
			var tocparent = parent ?? FindParentElement(structtree, tags);
			var str = CreateElement(page, TagKind, GetAreaName(area));
			AddContent(tocparent, str, area);
		}

		public override void PostRender(ILayoutArea layoutArea, Documents.Pdf.Page page)
		{
			while (IsTocElement(PageState.Contents.Peek().StructElement))
			{
				// The loop stops at the first entry that is neither TOC nor TOCI.
				CloseMarkedElement(page);
			}
		}

		internal void CloseMarkedElement(Documents.Pdf.Page page)
		{
			var content = PageState.Contents.Pop();
			if (content.IsMarked)
			{
				// For a marked entry, the marked-content sequence is closed on the page, and its
				// id is then linked to the element.
				page.Graphics.EndMarkedContent();
				content.StructElement.ContentItems.Add(new McidContentItemLink(content.Id));
			}
		}

		private static bool IsTocElement(StructElement str)
		{
			return str.Type == TagType.TOC.ToString() || str.Type == TagType.TOCI.ToString();
		}
	}
}
