namespace GrapeCity.ActiveReports.Export.Word.Page.Renderers
{
	using System.Globalization;
	using System.Text;
	using GrapeCity.ActiveReports.Export.Word.Page.Tools;
	using GrapeCity.ActiveReports.Extensibility.Layout;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.Rendering.Components;

	/// <summary>
	/// A text item's area as an absolutely placed block with its text in the item's font, colour and alignment.
	/// </summary>
	internal sealed class TextBoxRenderer : ReportItemRenderer
	{
		public static readonly TextBoxRenderer Instance = new TextBoxRenderer();

		public override void Render(ILayoutArea area, WordRendererContext context) => RenderWithId(area, context, null);

		/// <summary>
		/// Writes the block; an id makes it a link target.
		/// </summary>
		public void RenderWithId(ILayoutArea area, WordRendererContext context, string id)
		{
			var item = (ITextItem)area.ReportItem;
			var style = area.GetStyle() ?? item.Style;
			var writer = context.WordHtmlWriter;
			var css = new StringBuilder(GetLocationStyle(area, context, area.Left, area.Top));
			if (!string.IsNullOrEmpty(style.FontFamily))
				css.Append("font-family:'").Append(style.FontFamily).Append("';");
			if (style.FontSize.IsValid && !style.FontSize.IsUndefined)
				css.Append("font-size:").Append(style.FontSize.ToPoints().ToString(CultureInfo.InvariantCulture)).Append("pt;");
			if (!style.Color.GetCSSColor().IsNoneOrEmpty())
				css.Append("color:").Append(style.Color.GetCSSColor()).Append(';');
			if (!style.BackgroundColor.GetCSSColor().IsNoneOrEmpty())
				css.Append("background:").Append(style.BackgroundColor.GetCSSColor()).Append(';');
			if (!string.IsNullOrEmpty(style.FontWeight))
				css.Append("font-weight:").Append(style.FontWeight).Append(';');
			if (!string.IsNullOrEmpty(style.FontStyle))
				css.Append("font-style:").Append(style.FontStyle).Append(';');
			var align = style.TextAlign;
			if (!string.IsNullOrEmpty(align) && align != "General")
				css.Append("text-align:").Append(align.ToLowerInvariant()).Append(';');
			writer.WriteBeginTag("div");
			if (!string.IsNullOrEmpty(id))
				writer.WriteAttribute("id", id);
			writer.WriteStyle(css.ToString());
			writer.CloseTag();
			writer.WriteText(item.ContentValue);
			writer.WriteEndTag("div");
			writer.WriteLine();
		}
	}
}
