using System.Drawing;
using System.IO;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	/// <summary>A picture of the page (PNG data), placed over the cells it covers.</summary>
	internal sealed class PageItemImage : PageItem
	{
		public PageItemImage(MemoryStream imageData, ExportContext context, ImageFormat format)
			: base(format.OutBounds, new PageItemStyle(context))
		{
			ImageData = imageData;
			Format = format;
		}

		public MemoryStream ImageData { get; }

		public ImageFormat Format { get; }

		public RectangleF ImageBounds
		{
			get => Format.ImageBounds;
			set => Format.ImageBounds = value;
		}
	}
}
