namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.Globalization;
	using DocumentFormat.OpenXml;
	using DocumentFormat.OpenXml.Vml;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.PageReportModel;
	using Rectangle = DocumentFormat.OpenXml.Vml.Rectangle;

	/// <summary>
	/// A shape as a VML rectangle, rounded rectangle or oval inside its item group, filled with its background colour and
	/// outlined with its border. A VML group's own coordinates run from 0 to 1000 across its size.
	/// </summary>
	internal static class ShapeRenderer
	{
		public static OpenXmlElement Render(RenderedItem item, PageRenderContext context)
		{
			var shape = (IShape)item.ReportItem;
			var style = item.Style;
			OpenXmlCompositeElement element;
			switch (shape.ShapeStyle)
			{
				case ShapeStyle.Ellipse:
					element = new Oval();
					break;
				case ShapeStyle.RoundRect:
					element = new RoundRectangle();
					break;
				default:
					element = new Rectangle();
					break;
			}
			element.SetAttribute(new OpenXmlAttribute("style", string.Empty, GroupStyle(item)));
			var fill = style.BackgroundColor.HexColor();
			element.SetAttribute(new OpenXmlAttribute("filled", string.Empty, fill == "auto" ? "f" : "t"));
			if (fill != "auto")
				element.SetAttribute(new OpenXmlAttribute("fillcolor", string.Empty, "#" + fill));
			Stroke(element, BorderStyles.GetLeftBorderStyle(style), style.DefaultBorderWidth, style.DefaultBorderColor);
			return element;
		}

		/// <summary>
		/// The item's place and size in its group's coordinates.
		/// </summary>
		internal static string GroupStyle(RenderedItem item)
		{
			var parent = item.Parent;
			return string.Format(CultureInfo.InvariantCulture, "position:absolute;left:{0};top:{1};width:{2};height:{3}",
				Scale(item.Left, parent.Width), Scale(item.Top, parent.Height), Scale(item.Width, parent.Width), Scale(item.Height, parent.Height));
		}

		internal static int Scale(Length length, Length whole) =>
			whole.ToTwips() <= 0 ? 0 : (int)System.Math.Round(length.ToTwips() * 1000f / whole.ToTwips());

		internal static void Stroke(OpenXmlElement element, string borderStyle, Length width, string color)
		{
			if (BorderStyles.IsNone(borderStyle))
			{
				element.SetAttribute(new OpenXmlAttribute("stroked", string.Empty, "f"));
				return;
			}
			element.SetAttribute(new OpenXmlAttribute("strokecolor", string.Empty, "#" + color.HexColor().Replace("auto", "000000")));
			element.SetAttribute(new OpenXmlAttribute("strokeweight", string.Empty, width.ToPointsString()));
		}
	}
}
