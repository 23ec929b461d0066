using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.SpreadBuilder.Printing;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	/// <summary>Small helpers of the section Excel export.</summary>
	internal static class XlsExportTools
	{
		/// <summary>Whether the item after the current one is a border; if so, gives its border.</summary>
		public static bool IsBorderDirectlyAhead(IPeekableCanvasItemEnumerator items, out Border border)
		{
			border = (items.Peek() as BorderItem)?.InternalBorder;
			return border != null;
		}

		public static bool IsBorderEmpty(Border border) => border == null || border.IsEmpty();

		public static PagePrintOrientation GetPagePrintOrientation(Document.Section.PageOrientation orientation) =>
			orientation == Document.Section.PageOrientation.Landscape ? PagePrintOrientation.Landscape : PagePrintOrientation.Portrait;

		public static PagePrintOrientation GetPagePrintOrientation(PageOrientation orientation) =>
			orientation == PageOrientation.Landscape ? PagePrintOrientation.Landscape : PagePrintOrientation.Portrait;
	}
}
