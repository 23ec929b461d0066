using System.Drawing;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	/// <summary>A border drawn on its own (no text or image took it): the borders of the cells it covers.</summary>
	internal sealed class PageItemBorder : PageItem
	{
		public PageItemBorder(RectangleF bounds, ExportContext context, RectangleF itemBounds, Border border)
			: base(bounds, new PageItemStyle(context))
		{
			ItemBounds = itemBounds;
			Border = border;
		}

		public RectangleF ItemBounds { get; }
	}
}
