namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.Globalization;
	using DocumentFormat.OpenXml;
	using DocumentFormat.OpenXml.Vml;

	/// <summary>
	/// A line as a VML line in its item group, from the item's start (left, top) to its end (left + width, top + height:
	/// the width and height may be negative), in the line's colour and width.
	/// </summary>
	internal static class LineRenderer
	{
		public static OpenXmlElement Render(RenderedItem item)
		{
			var parent = item.Parent;
			var line = new Line
			{
				From = string.Format(CultureInfo.InvariantCulture, "{0},{1}", ShapeRenderer.Scale(item.Left, parent.Width), ShapeRenderer.Scale(item.Top, parent.Height)),
				To = string.Format(CultureInfo.InvariantCulture, "{0},{1}", ShapeRenderer.Scale(item.Left + item.Width, parent.Width), ShapeRenderer.Scale(item.Top + item.Height, parent.Height)),
			};
			line.SetAttribute(new OpenXmlAttribute("style", string.Empty, "position:absolute"));
			var style = item.Style;
			ShapeRenderer.Stroke(line, style.DefaultBorderStyle, style.DefaultBorderWidth, style.DefaultBorderColor);
			return line;
		}
	}
}
