using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
	/// <summary>
	/// A picture: its data (or the document resource that holds it), where the picture is drawn (ImageBounds) inside
	/// the item's bounds, and the clip that cuts it.
	/// </summary>
	internal sealed class ImagePageItem : PageItem
	{
		public ImagePageItem(RectangleF bounds, CellStyle style, ResourcedCanvasItem imageRes, MemoryStream image, RectangleF? clipBounds, string hyperlink)
			: base(clipBounds.HasValue ? RectangleF.Intersect(bounds, clipBounds.Value) : bounds, style)
		{
			ImageRes = imageRes;
			Image = image;
			ImageBounds = bounds;
			ClipBounds = clipBounds.HasValue ? Bounds : (RectangleF?)null;
			Hyperlink = hyperlink;
		}

		public ResourcedCanvasItem ImageRes { get; }
		public MemoryStream Image { get; }
		public RectangleF ImageBounds { get; private set; }
		public RectangleF? ClipBounds { get; private set; }
		public string Hyperlink { get; }

		public override void Offset(PointF offset)
		{
			base.Offset(offset);
			var b = ImageBounds;
			b.Offset(offset);
			ImageBounds = b;
			if (ClipBounds.HasValue)
				ClipBounds = Bounds;
		}
	}

	/// <summary>An SVG drawing, placed as the picture is.</summary>
	internal sealed class SvgPageItem : PageItem
	{
		private readonly string _svg;

		public SvgPageItem(RectangleF bounds, CellStyle style, string svg, RectangleF? clipBounds)
			: base(clipBounds.HasValue ? RectangleF.Intersect(bounds, clipBounds.Value) : bounds, style)
		{
			_svg = svg;
			ImageBounds = bounds;
			ClipBounds = clipBounds.HasValue ? Bounds : (RectangleF?)null;
		}

		public RectangleF ImageBounds { get; private set; }
		public RectangleF? ClipBounds { get; private set; }

		/// <summary>
		/// The SVG sized to the item, its ids made unique on the page by the index (several SVGs share one HTML page).
		/// </summary>
		public string GetSvgData(int index)
		{
			// The document's SVG text may begin with a byte order mark, which the XML reader refuses.
			var doc = System.Xml.Linq.XDocument.Parse(_svg.TrimStart('\uFEFF'));
			var root = doc.Root;
			root.SetAttributeValue("width", ImageBounds.Width.ToString(System.Globalization.CultureInfo.InvariantCulture) + "in");
			root.SetAttributeValue("height", ImageBounds.Height.ToString(System.Globalization.CultureInfo.InvariantCulture) + "in");
			foreach (var e in root.DescendantsAndSelf())
			{
				var id = e.Attribute("id");
				if (id != null)
					id.Value = "svg" + index + "_" + id.Value;
			}
			return doc.ToString();
		}

		public override void Offset(PointF offset)
		{
			base.Offset(offset);
			var b = ImageBounds;
			b.Offset(offset);
			ImageBounds = b;
			if (ClipBounds.HasValue)
				ClipBounds = Bounds;
		}
	}
}
