namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.Collections.Generic;
	using System.Linq;
	using DocumentFormat.OpenXml;

	/// <summary>
	/// Writes a layout element by its kind, with the page breaks it asks for before and after it.
	/// </summary>
	internal static class ItemRenderer
	{
		public static IEnumerable<OpenXmlElement> Render(ILayoutElement item, PageRenderContext context)
		{
			if (item == null)
				return Enumerable.Empty<OpenXmlElement>();
			var elements = Elements(item, context);
			if (item is LayoutElement element && (element.PageBreakBefore || element.PageBreakAfter))
			{
				var list = elements.ToList();
				if (element.PageBreakBefore)
					list.Insert(0, ParagraphFactory.PageBreak());
				if (element.PageBreakAfter)
					list.Add(ParagraphFactory.PageBreak());
				return list;
			}
			return elements;
		}

		private static IEnumerable<OpenXmlElement> Elements(ILayoutElement item, PageRenderContext context)
		{
			switch (item)
			{
				case CheckBoxLayout _:
					return CheckBoxRenderer.Render(item, context);
				case TextLayout _:
					return TextRenderer.Render(item, context);
				case ImageLayoutItem image:
					return ImageRenderer.Render(image, context);
				case ItemContainer _:
					return GroupRenderer.Render(item, context);
				case LayoutGrid grid:
					return TableRenderer.Render(grid, context);
				case LayoutContainer _:
					return LayoutRenderer.Render(item, context);
				default:
					return Enumerable.Empty<OpenXmlElement>();
			}
		}
	}
}
