using System.Drawing;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	/// <summary>A filled area of the page: it colours the cells it covers.</summary>
	internal sealed class PageItemBackColor : PageItem
	{
		public PageItemBackColor(RectangleF bounds, ExportContext context, RectangleF originalBounds)
			: base(bounds, new PageItemStyle(context))
		{
			OriginalBounds = originalBounds;
		}

		/// <summary>The bounds before clipping.</summary>
		public RectangleF OriginalBounds { get; }

		public override bool IsBackColor => true;
	}
}
