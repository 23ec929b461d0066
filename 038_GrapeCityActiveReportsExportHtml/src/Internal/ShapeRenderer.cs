using System.Globalization;
using System.Web.UI;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
	/// <summary>Draws the ellipses and round rectangles of a page as positioned boxes with rounded CSS borders.</summary>
	internal static class ShapeRenderer
	{
		private static readonly Painter Instance = new Painter();

		public static Painter ShapePainter() => Instance;

		internal sealed class Painter
		{
			public void DrawEllipse(EllipsePageItem item, HtmlTagWriter writer)
			{
				Draw(item, item.LineColor, item.LineWidth, item.Filled, "50%", writer);
			}

			public void DrawRoundRectEx(RoundRectPageItem item, HtmlTagWriter writer)
			{
				var radius = string.Format(CultureInfo.InvariantCulture, "{0}in/{1}in", item.RadiusX, item.RadiusY);
				Draw(item, item.LineColor, item.LineWidth, item.Filled, radius, writer);
			}

			private static void Draw(PageItem item, System.Drawing.Color lineColor, float lineWidth, bool filled, string radius, HtmlTagWriter writer)
			{
				var b = item.Bounds;
				writer.AddStyleAttribute(HtmlTextWriterStyle.Position, "absolute");
				writer.AddStyleAttribute(HtmlTextWriterStyle.Top, b.Top.ToString(CultureInfo.InvariantCulture) + "in");
				writer.AddStyleAttribute(HtmlTextWriterStyle.Left, b.Left.ToString(CultureInfo.InvariantCulture) + "in");
				writer.AddStyleAttribute(HtmlTextWriterStyle.Width, b.Width.ToString(CultureInfo.InvariantCulture) + "in");
				writer.AddStyleAttribute(HtmlTextWriterStyle.Height, b.Height.ToString(CultureInfo.InvariantCulture) + "in");
				writer.AddStyleAttribute(HtmlTextWriterStyle.BoxSizing, "border-box");
				writer.AddStyleAttribute(HtmlTextWriterStyle.BorderRadius, radius);
				if (lineWidth > 0)
				{
					writer.AddStyleAttribute(HtmlTextWriterStyle.BorderStyle, "solid");
					writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, lineWidth.ToString(CultureInfo.InvariantCulture) + "in");
					ColorStyleWriter.WriteColor(writer, HtmlTextWriterStyle.BorderColor, lineColor);
				}
				if (filled)
					ColorStyleWriter.WriteColor(writer, HtmlTextWriterStyle.BackgroundColor, item.Style.BackColor);
				writer.RenderBeginTag(HtmlTextWriterTag.Span);
				writer.RenderEndTag();
			}
		}
	}
}
