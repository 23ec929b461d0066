namespace GrapeCity.ActiveReports.Export.Word.Page.Renderers
{
	using System.Globalization;
	using System.Text;
	using GrapeCity.ActiveReports.Export.Word.Page.Tools;
	using GrapeCity.ActiveReports.Extensibility.Layout;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// Writes a report item's area into the Word HTML document; the static helpers write the CSS and VML that places
	/// areas on the page and draws their borders and backgrounds. Positions are twips, written in inches.
	/// </summary>
	internal abstract class ReportItemRenderer
	{
		public abstract void Render(ILayoutArea area, WordRendererContext context);

		/// <summary>
		/// Absolute position on the page at the given place (areas are placed on the page), with the area's size and
		/// stacking order when there is one.
		/// </summary>
		public static string GetLocationStyle(ILayoutArea area, WordRendererContext context, float left, float top)
		{
			var style = new StringBuilder("position:absolute;mso-position-horizontal-relative:page;mso-position-vertical-relative:page;");
			style.AppendFormat(CultureInfo.InvariantCulture, "margin-left:{0}in;margin-top:{1}in;", left / 1440f, top / 1440f);
			if (area != null)
			{
				style.AppendFormat(CultureInfo.InvariantCulture, "width:{0}in;height:{1}in;", area.Width / 1440f, area.Height / 1440f);
				if (context != null)
					style.AppendFormat(CultureInfo.InvariantCulture, "z-index:{0};", area.GetZIndex(context));
			}
			return style.ToString();
		}

		/// <summary>
		/// All four sides draw the default border (no side has a style of its own).
		/// </summary>
		public static bool UseDefaultBorder(IStyle style) =>
			style.LeftBorderStyle.IsNoneOrEmpty() && style.TopBorderStyle.IsNoneOrEmpty()
			&& style.RightBorderStyle.IsNoneOrEmpty() && style.BottomBorderStyle.IsNoneOrEmpty();

		/// <summary>
		/// The VML outline of a shape: the default border's colour and weight, or no outline.
		/// </summary>
		public static void RenderBorder(WordHtmlWriter writer, IStyle style, bool closeTag)
		{
			if (style.DefaultBorderStyle.IsNoneOrEmpty())
				writer.WriteAttribute("stroked", "f");
			else
			{
				writer.WriteAttribute("strokecolor", style.DefaultBorderColor.GetCSSColor());
				writer.WriteAttribute("strokeweight", style.DefaultBorderWidth.ToPoints().ToString(CultureInfo.InvariantCulture) + "pt");
			}
			if (closeTag)
				writer.CloseTag();
		}

		/// <summary>
		/// A picture fill of the shape with the saved background image.
		/// </summary>
		public static void RenderBackgroundImage(string imageKey, ILayoutArea area, WordRendererContext context, string name, Length width, IStyle style)
		{
			var writer = context.WordHtmlWriter;
			writer.WriteBeginTag("v:fill");
			writer.WriteAttribute("src", context.ImageManager.GetImageSrc(imageKey));
			writer.WriteAttribute("o:title", name);
			writer.WriteAttribute("type", string.Equals(style.BackgroundRepeat, "NoRepeat", System.StringComparison.OrdinalIgnoreCase) ? "frame" : "tile");
			writer.EndTag();
		}

		/// <summary>
		/// Each side with a border of its own as a VML line along the area's edge (the position style is the area's).
		/// </summary>
		public static void RenderGroupBorder(ILayoutArea area, WordHtmlWriter writer, IStyle style, string positionStyle)
		{
			var w = area.Width / 1440f;
			var h = area.Height / 1440f;
			Side(writer, positionStyle, style.TopBorderStyle, style.TopBorderColor, style.TopBorderWidth, 0, 0, w, 0);
			Side(writer, positionStyle, style.BottomBorderStyle, style.BottomBorderColor, style.BottomBorderWidth, 0, h, w, h);
			Side(writer, positionStyle, style.LeftBorderStyle, style.LeftBorderColor, style.LeftBorderWidth, 0, 0, 0, h);
			Side(writer, positionStyle, style.RightBorderStyle, style.RightBorderColor, style.RightBorderWidth, w, 0, w, h);
		}

		private static void Side(WordHtmlWriter writer, string positionStyle, string borderStyle, string color, Length width, float x1, float y1, float x2, float y2)
		{
			if (borderStyle.IsNoneOrEmpty())
				return;
			writer.WriteBeginTag("v:line");
			writer.WriteStyle(positionStyle);
			writer.WriteAttribute("from", string.Format(CultureInfo.InvariantCulture, "{0}in,{1}in", x1, y1));
			writer.WriteAttribute("to", string.Format(CultureInfo.InvariantCulture, "{0}in,{1}in", x2, y2));
			writer.WriteAttribute("strokecolor", color.GetCSSColor());
			writer.WriteAttribute("strokeweight", width.ToPoints().ToString(CultureInfo.InvariantCulture) + "pt");
			writer.EndTag();
		}
	}
}
