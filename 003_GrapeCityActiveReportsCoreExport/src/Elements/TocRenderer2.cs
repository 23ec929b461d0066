/*
 * Renders a table-of-contents entry as a div holding linked text, optional leader characters and a
 * page number. BeginElement and EndElement do nothing; RenderContent opens the div and closes it
 * at the end. A license banner is written with a fixed red style. Any other entry renders its
 * owner's text through the text renderer and wraps it with FormatLink on the first horizontal
 * piece only. It then hands a callback to LinkRenderer.RenderLink that writes text, leaders and,
 * on the last piece, the page number resolved through the bookmark service. Flex layout is used
 * when a page number is shown and leader characters are set.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
	internal sealed class TocRenderer2 : ComponentRendererBase
	{
		#region Overrides

		protected override void BeginElement(ILayoutArea layoutArea, RenderContext context, RenderFlags flags, NameValueCollection attributes)
		{
		}

		protected override void EndElement(RenderContext context)
		{
		}

		internal override void RenderContent(RenderContext context, ILayoutArea layoutArea, RenderFlags flags)
		{
			if (layoutArea.ContentRange == null || layoutArea.ContentRange.Owner == null)
				return;
			var tocItem = layoutArea.ReportItem as ITocItem;
			if (tocItem == null || tocItem.TocLevel == null)
				return;
			var writer = context.BodyWriter;
			var textBox = layoutArea.ReportItem as ITextBox;
			// Flex needs page numbers on, a non-blank leading character on the item, and either a
			// non-textbox item or a textbox with at least one tab stop that has a leading
			// character.
			var useFlex = tocItem.TocLevel.Style.DisplayPageNumber
				&& (textBox == null || textBox.TabStops.Any(tabStop => !string.IsNullOrWhiteSpace(tabStop.LeadingChar)))
				&& !string.IsNullOrWhiteSpace(tocItem.LeadingChar);
			var attributes = new NameValueCollection
			{
				{ "style", useFlex ? "display: flex; overflow: hidden;" : "display:inline-block;box-sizing:border-box;" }
			};
			// A deferred-content id is added only for an HtmlPage context whose main context has
			// deferred contents.
			if (context is HtmlPage && context.MainContext.DeferredContents != null)
				attributes.Add("id", context.MainContext.DeferredContents.Add(layoutArea, flags, context.PageNumber));
			OpenElement(context, layoutArea, flags, "div", attributes);
			if (tocItem.IsLicenceBanner)
			{
				writer.RenderStartTag("span", "style", "float: left; white-space: normal;");
				writer.AddAttribute("class", context.MainContext.StyleManager.GetStyleName(GetLicenseBannerStyle(), context.PageNumber));
				writer.RenderString(tocItem.Text);
				writer.RenderEndTag("span");
			}
			else
			{
				var owner = layoutArea.ContentRange.Owner;
				var textRenderer = RenderersFactory.Instance.GetRenderer<ITextRenderer>(owner);
				if (textRenderer == null)
					return;
				string text;
				using (var stringWriter = new StringWriter(CultureInfo.InvariantCulture))
				{
					textRenderer.Render(stringWriter, layoutArea, null);
					text = stringWriter.ToString();
				}
				// On the last vertical piece the text is cut at its last "???"; for example
				// "Intro???" becomes "Intro".
				if (layoutArea.IsLastVertically && text.Contains("???"))
					text = text.Substring(0, text.LastIndexOf("???"));
				// Pieces after the first horizontal one start with no text of their own.
				text = layoutArea.IsFirstHorizontally ? FormatLink(text, layoutArea) : "";
				var textAlign = GetTextAlign(tocItem.TocLevel.Style, tocItem);
				LinkRenderer.RenderLink(context, isTarget =>
				{
					var itemStyle = GetItemStyle(tocItem);
					if (layoutArea.IsLastHorizontally)
					{
						if (useFlex)
						{
							text += GetLeadingChars(context, layoutArea);
						}
						writer.RenderStartTag("span");
						writer.AddAttribute("class", context.MainContext.StyleManager.GetStyleName(itemStyle, context.PageNumber));
						writer.RenderString(text);
						writer.RenderEndTag("span");
						// The page number appears only on the piece that is both last horizontally
						// and last vertically. It stays "???" when there is no bookmark service or
						// the bookmark link does not resolve.
						if (tocItem.TocLevel.Style.DisplayPageNumber && layoutArea.IsLastVertically)
						{
							string pageNumber = "???";
							if (context.MainContext.BookmarkService != null)
							{
								int? resolvedPage = context.MainContext.BookmarkService.ResolvePageNumber(tocItem.Action.BookmarkLink);
								if (resolvedPage.HasValue)
								{
									pageNumber = resolvedPage.ToString();
								}
							}
							writer.RenderStartTag("span", "style", useFlex ? "align-self: self-end; word-break: normal;" : "float: right;");
							writer.AddAttribute("class", context.MainContext.StyleManager.GetStyleName(itemStyle, context.PageNumber));
							writer.RenderString(pageNumber);
							writer.RenderEndTag("span");
						}
					}
					else
					{
						if (useFlex)
						{
							// In flex mode a middle piece gets its own text only if it is also the
							// first horizontally, followed by the leaders.
							text = (layoutArea.IsFirstHorizontally ? text : String.Empty) + GetLeadingChars(context, layoutArea);
						}
						// A piece that would write no text produces no div.
						if (!String.IsNullOrEmpty(text))
						{
							writer.RenderStartTag("div");
							var divStyle = itemStyle + "overflow:hidden;width:100%;height:100%;box-sizing:border-box;";
							writer.AddAttribute("class", context.MainContext.StyleManager.GetStyleName(divStyle, context.PageNumber));
							writer.RenderString(text);
							writer.RenderClosingTag();
						}
					}
				}, tocItem.Action, tocItem.Bookmark, null, null,
					String.IsNullOrEmpty(textAlign) ? null : "text-align:" + textAlign + ";width: 100%; height: 100%; display: " + (useFlex ? "flex; overflow: hidden;" : "block;"),
					false);
			}
			context.BodyWriter.RenderClosingTag();
		}
		#endregion

		private static string GetLeadingChars(RenderContext context, ILayoutArea layoutArea)
		{
			var item = (ITocItem)layoutArea.ReportItem;
			var style = layoutArea.GetStyle();
			var font = new FontInfo(style.FontFamily, style.FontSize.ToPoints(), style.FontStyle, style.FontWeight, style.TextDecoration);
			var metrics = context.MainContext.MetricsProvider.MeasureString(font, item.LeadingChar, StringFormatEx.GetGenericTypographic, float.MaxValue, float.MaxValue);
			// Repeats the leading character enough times to cover twice the area width, each copy
			// preceded by a wbr break point. Example: width 100 and character width 8 gives
			// Math.Ceiling(25), which is 25 copies.
			var count = (int)Math.Ceiling(2f * layoutArea.Width / metrics.Width);
			var result = new StringBuilder();
			for (var index = 0; index < count; index++)
			{
				result.Append("<wbr />");
				result.Append(item.LeadingChar);
			}
			return result.ToString();
		}

		private string GetLicenseBannerStyle()
		{
			// The license banner always uses red 10pt Arial, centered, with a transparent
			// background, regardless of report styles.
			return String.Format(CultureInfo.InvariantCulture, "color:{0};text-decoration:{1};font-style:{2};font-weight:{3};background-color:{4};font-family:{5};font-size:{6};text-align:{7};line-height:{8};",
				CssColor.Color("Red"), CssColor.TextDecoration("None"), CssColor.FontStyle("Normal"), CssColor.FontWeight("Normal"), "transparent", "Arial", "10pt", "center", "normal");
		}

		/// <summary>
		/// word-break:break-word is added so long entry text wraps inside the cell.
		/// </summary>
		private string GetItemStyle(ITocItem item) => String.Format(CultureInfo.InvariantCulture, "color:{0};{1}{2}",
			GetStyleColorCrossBrowser(item), CssColor.TextDecorationCrossBrowser(item.TocLevel.Style.TextDecoration), "word-break:break-word;");

		private string GetStyleColorCrossBrowser(ITocItem item)
		{
			// The TOC level's color wins; otherwise the item's own color is used, and Black when
			// both are empty.
			return CssColor.Color(string.IsNullOrEmpty(item.TocLevel.Style.Color)
				? (String.IsNullOrEmpty(item.Style.Color) ? "Black" : item.Style.Color)
				: item.TocLevel.Style.Color);
		}
	}
}
