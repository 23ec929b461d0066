using System;
using System.Drawing;
using System.Globalization;
using System.Web.UI;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
	/// <summary>
	/// Writes the page items of a section report page into the render context's writer: each item kind goes to its
	/// own RenderPageItem; links, bookmark anchors and borders are written here for all of them.
	/// </summary>
	internal abstract class PageItemRenderer
	{
		protected static readonly NumberFormatInfo invariantNumberFormat = CultureInfo.InvariantCulture.NumberFormat;

		private readonly Func<string, string> _onHyperlink;

		protected PageItemRenderer(HtmlRenderContext renderContext, Func<string, string> onHyperlink)
		{
			RenderContext = renderContext;
			_onHyperlink = onHyperlink;
		}

		protected HtmlRenderContext RenderContext { get; }

		protected HtmlTagWriter HtmlWriter => RenderContext.HtmlWriter;

		/// <summary>Writes the items in their order, moved by the offset (the items of a table cell are placed in the cell).</summary>
		public void RenderPageItems(ItemList items, PointF offset)
		{
			foreach (var item in items)
			{
				if (!offset.IsEmpty)
					item.Offset(offset);
				switch (item)
				{
					case TextPageItem text:
						RenderPageItem(text);
						break;
					case ImagePageItem image:
						RenderPageItem(image);
						break;
					case SvgPageItem svg:
						RenderPageItem(svg);
						break;
					case BackgroundPageItem background:
						RenderPageItem(background);
						break;
					case TablePageItem table:
						RenderPageItem(table);
						break;
					case EllipsePageItem ellipse:
						RenderPageItem(ellipse);
						break;
					case RoundRectPageItem roundRect:
						RenderPageItem(roundRect);
						break;
					case ClipStartPageItem clipStart:
						RenderPageItem(clipStart);
						break;
					case ClipEndPageItem clipEnd:
						RenderPageItem(clipEnd);
						break;
				}
			}
		}

		protected abstract void RenderPageItem(TextPageItem piText);
		protected abstract void RenderPageItem(SvgPageItem piSvg);
		protected abstract void RenderPageItem(ImagePageItem piImage);
		protected abstract void RenderPageItem(BackgroundPageItem piBackColor);
		protected abstract void RenderPageItem(TablePageItem piTable);
		protected abstract void RenderPageItem(EllipsePageItem piEllipse);
		protected abstract void RenderPageItem(RoundRectPageItem piRoundRect);
		protected abstract void RenderPageItem(ClipStartPageItem piClipStart);
		protected abstract void RenderPageItem(ClipEndPageItem piClipEnd);

		/// <summary>The link as the page writes it: the caller's hyperlink handler may change it; none gives null.</summary>
		protected string TryEncodeUrl(string hyperlink)
		{
			if (string.IsNullOrEmpty(hyperlink))
				return null;
			return _onHyperlink != null ? _onHyperlink(hyperlink) : hyperlink;
		}

		/// <summary>Opens the link around an item (in the item's text colour) and gives the number of elements opened.</summary>
		protected int BeginHyperlinkAnchor(PageItem item, string encodedHyperlink, Color color)
		{
			// The writer escapes attribute values itself, so the link is handed on as it is.
			HtmlWriter.AddAttribute(HtmlTextWriterAttribute.Href, encodedHyperlink, false);
			ColorStyleWriter.WriteColor(HtmlWriter, HtmlTextWriterStyle.Color, color);
			HtmlWriter.RenderBeginTag(HtmlTextWriterTag.A);
			return 1;
		}

		protected void EndHyperlinkAnchor()
		{
			HtmlWriter.RenderEndTag();
		}

		/// <summary>Writes the anchors of the table of contents entries that point at the item.</summary>
		protected void RenderBookmarkAnchors(PageItem item)
		{
			foreach (var entry in RenderContext.TocEntries)
			{
				if (entry.LinkedPageItem != item)
					continue;
				HtmlWriter.AddAttribute("name", entry.AnchorName);
				HtmlWriter.RenderBeginTag(HtmlTextWriterTag.A);
				HtmlWriter.RenderEndTag();
			}
		}

		/// <summary>Each side's line as a CSS border: style, width and colour.</summary>
		protected void AddBorderStyleAttributes(Border border)
		{
			if (border == null)
				return;
			AddBorderSide(border.TopStyle, border.TopColor, HtmlTextWriterStyle.BorderTop);
			AddBorderSide(border.LeftStyle, border.LeftColor, HtmlTextWriterStyle.BorderLeft);
			AddBorderSide(border.BottomStyle, border.BottomColor, HtmlTextWriterStyle.BorderBottom);
			AddBorderSide(border.RightStyle, border.RightColor, HtmlTextWriterStyle.BorderRight);
		}

		private void AddBorderSide(BorderLineStyle style, Color color, HtmlTextWriterStyle side)
		{
			if (style == BorderLineStyle.None)
				return;
			float points = Border.GetBorderLineWidth(style, 1f);
			HtmlWriter.AddStyleAttribute(side, (points > 0 ? points : 1f).ToString(invariantNumberFormat) + "pt " + CssLineStyle(style) + " " + ColorStyleWriter.ToCss(color));
		}

		private static string CssLineStyle(BorderLineStyle style)
		{
			switch (style)
			{
				case BorderLineStyle.Dash:
				case BorderLineStyle.ThickDash:
				case BorderLineStyle.DashDot:
				case BorderLineStyle.ThickDashDot:
				case BorderLineStyle.DashDotDot:
				case BorderLineStyle.ThickDashDotDot:
				case BorderLineStyle.DashLargeGap:
					return "dashed";
				case BorderLineStyle.Dot:
				case BorderLineStyle.ThickDot:
					return "dotted";
				case BorderLineStyle.Double:
				case BorderLineStyle.ThickDouble:
					return "double";
				default:
					return "solid";
			}
		}
	}
}
