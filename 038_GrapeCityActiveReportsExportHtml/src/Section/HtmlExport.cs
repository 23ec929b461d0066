using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web.UI;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Document.Section.Document.Filters;
using GrapeCity.ActiveReports.Export.Excel.Section.InternalC;
using GrapeCity.ActiveReports.Export.Html.Internal;
using GrapeCity.ActiveReports.Internal;
using HtmlTextWriterStyle = GrapeCity.ActiveReports.Export.Html.Internal.HtmlTextWriterStyle;

namespace GrapeCity.ActiveReports.Export.Html.Section
{
	/// <summary>
	/// Exports a section document to HTML: each page is a box of the page's size holding its texts, pictures, lines
	/// and fills at their places (absolute positions in inches). The pages and the pictures go to an
	/// <see cref="IOutputHtml"/>: files beside the chosen file (OutputHtmlFiles), or one page with its pictures
	/// embedded for a stream.
	/// </summary>
	[ToolboxItem(false)]
	public class HtmlExport : Component, IDocumentExport
	{
		/// <summary>One HTML page for each page of the document; otherwise all pages go into one HTML page.</summary>
		public bool MultiPage { get; set; }

		/// <summary>The page boxes take the whole paper, margins included; otherwise only the printable area.</summary>
		public bool IncludePageMargins { get; set; }

		/// <summary>Changes each hyperlink as the page writes it (the web viewer points them at itself).</summary>
		public Func<string, string> OnHyperlink { get; set; }

		/// <summary>The output is shown inside the web viewer.</summary>
		public bool WebView { get; set; }

		/// <summary>The title of the HTML pages.</summary>
		public string Title { get; set; } = string.Empty;

		/// <summary>Where the bookmarks go (the web viewer sets Top: it shows them in its own panel).</summary>
		public BookmarkStyle BookmarkStyle { get; set; }

		public void Export(SectionDocument document, string filePath)
		{
			Export(document, filePath, string.Empty);
		}

		public void Export(SectionDocument document, string filePath, string pageRange)
		{
			if (document == null)
				throw new ArgumentNullException(nameof(document));
			if (filePath == null)
				throw new ArgumentNullException(nameof(filePath));
			if (filePath.Length < 1)
				throw new ArgumentException(nameof(filePath));
			Export(document, new OutputHtmlFiles(filePath, this), pageRange);
		}

		public void Export(SectionDocument document, Stream stream)
		{
			Export(document, stream, string.Empty);
		}

		/// <summary>Writes one HTML page, its pictures embedded, into the stream.</summary>
		public void Export(SectionDocument document, Stream stream, string pageRange)
		{
			if (document == null)
				throw new ArgumentNullException(nameof(document));
			if (stream == null)
				throw new ArgumentNullException(nameof(stream));
			var multiPage = MultiPage;
			MultiPage = false;
			try
			{
				Export(document, new HtmlOutputHandler(stream), pageRange);
			}
			finally
			{
				MultiPage = multiPage;
			}
		}

		public void Export(SectionDocument document, IOutputHtml outputHandler, string pageRange)
		{
			if (document == null)
				throw new ArgumentNullException(nameof(document));
			if (outputHandler == null)
				throw new ArgumentNullException(nameof(outputHandler));

			var filteredDocument = FilteredDocumentFactory.FilterByPageRange(FilteredDocumentFactory.ConvertToFilteredDocument(document), pageRange);
			var fontResolver = document.FontResolver;
			var fonts = fontResolver == null
				? new FontResolver.CustomDocumentFontsFactory(() => GlobalFonts.Fonts)
				: new FontResolver.CustomDocumentFontsFactory(fontResolver);
			var context = new HtmlRenderContext(outputHandler, new ImageRegistry(document.ImageConverterService), document.TextLayoutService, fonts, IncludePageMargins);
			var renderer = new HtmlPageItemRenderer(context, OnHyperlink, fontResolver, document.CompatibilityMode);

			MemoryStream html = null;
			TextWriter textWriter = null;
			foreach (var page in filteredDocument.Pages)
			{
				if (html == null)
					BeginHtml(context, out html, out textWriter);

				var items = PageItemsFromPage(page, context.ImageCache, IncludePageMargins, document.TextLayoutService, fonts,
					outputHandler is HtmlOutputHandler, fontResolver, document.CompatibilityMode);
				var margins = page.Margins;
				var size = IncludePageMargins ? page.Size : new SizeF(page.Size.Width - margins.Left - margins.Right, page.Size.Height - margins.Top - margins.Bottom);
				var writer = context.HtmlWriter;
				writer.AddStyleAttribute(HtmlTextWriterStyle.Position, "relative");
				writer.AddStyleAttribute(HtmlTextWriterStyle.Width, size.Width.ToString(CultureInfo.InvariantCulture) + "in");
				writer.AddStyleAttribute(HtmlTextWriterStyle.Height, size.Height.ToString(CultureInfo.InvariantCulture) + "in");
				writer.AddStyleAttribute(HtmlTextWriterStyle.Overflow, "hidden");
				writer.AddAttribute("class", "page");
				writer.RenderBeginTag(HtmlTextWriterTag.Div);
				renderer.RenderPageItems(items, IncludePageMargins ? PointF.Empty : new PointF(-margins.Left, -margins.Top));
				writer.RenderEndTag();

				if (MultiPage)
				{
					EndHtml(context, outputHandler, html, textWriter);
					html = null;
				}
			}
			if (html != null)
				EndHtml(context, outputHandler, html, textWriter);
			outputHandler.Finish();
		}

		private void BeginHtml(HtmlRenderContext context, out MemoryStream html, out TextWriter textWriter)
		{
			html = new MemoryStream();
			textWriter = new StreamWriter(html, new UTF8Encoding(false));
			var writer = context.HtmlWriter = new HtmlTagWriter(textWriter);
			writer.RenderBeginTag(HtmlTextWriterTag.Html);
			writer.RenderBeginTag(HtmlTextWriterTag.Head);
			writer.AddHttpEquivAttributes("Content-Type", "text/html; charset=utf-8");
			writer.RenderBeginTag(HtmlTextWriterTag.Meta);
			writer.RenderEndTag();
			writer.RenderBeginTag(HtmlTextWriterTag.Title);
			writer.Write(HtmlEncoder.HtmlEncode(Title ?? string.Empty));
			writer.RenderEndTag();
			writer.RenderEndTag();
			writer.AddStyleAttribute(HtmlTextWriterStyle.MarginTop, "0");
			writer.AddStyleAttribute(HtmlTextWriterStyle.MarginLeft, "0");
			writer.RenderBeginTag(HtmlTextWriterTag.Body);
		}

		private static void EndHtml(HtmlRenderContext context, IOutputHtml outputHandler, MemoryStream html, TextWriter textWriter)
		{
			var writer = context.HtmlWriter;
			writer.RenderEndTag();
			writer.RenderEndTag();
			writer.Flush();
			textWriter.Flush();
			html.Position = 0;
			outputHandler.OutputHtmlData(new HtmlOutputInfoArgs(HtmlOutputKind.Html, html));
		}

		/// <summary>
		/// The page items of a page: its canvas walked in drawing order with the drawing state (fonts, colours,
		/// alignment, clip) that each item is drawn with.
		/// </summary>
		internal static ItemList PageItemsFromPage(IFilteredPage page, ImageRegistry imageCache, bool includePageMargins,
			ITextLayoutService textLayoutService, IDocumentFontsFactory fonts, bool embedImages, IFontResolver fontResolver,
			CompatibilityModes compatibilityMode)
		{
			var items = new ItemList();
			if (page == null)
				return items;
			var context = new ExportContext(page, fontResolver, compatibilityMode);
			foreach (var ci in page.CanvasItems)
				AddItem(ci, context, items);
			if (page.IsEval)
			{
				context.Reset();
				context.ForeColor = Color.Red;
				context.Font = new Document.Drawing.Font("Arial", 8, Document.Drawing.FontStyle.Regular);
				items.Add(new TextPageItem(page.EvaluationBounds, new CellStyle(context), string.Join("\n", page.EvaluationMessage), null));
			}
			return items;
		}

		private static void AddItem(CanvasItem ci, ExportContext context, ItemList items)
		{
			RectangleF? clip = context.IsClipActive ? context.ClipRect : (RectangleF?)null;
			switch (ci)
			{
				case ResetContext _:
					context.Reset();
					break;
				case IntersectClip intersect:
					context.IntersectClipRect(intersect.Rectangle);
					break;
				case SelectFont selectFont:
					context.SelectFont(selectFont.FontIndex);
					context.ResolveCurrentFontFamilyName();
					break;
				case PenWidth penWidth:
					context.PenThickness = penWidth.PenThickness;
					break;
				case PenStyle penStyle:
					context.PenStyle = penStyle.Style;
					break;
				case ForeColor foreColor:
					context.ForeColor = foreColor.Color;
					break;
				case BackColor backColor:
					context.BackColor = backColor.Color;
					break;
				case TextAngle textAngle:
					context.TextAngle = textAngle.Angle;
					break;
				case VerticalText verticalText:
					context.VerticalText = verticalText.IsVerticalText;
					break;
				case SetCharacterSpacing spacing:
					context.CharacterSpacing = spacing.CharacterSpacing;
					break;
				case SetLineSpacing lineSpacing:
					context.LineSpacing = lineSpacing.LineSpacing;
					break;
				case DrawText text:
					AddText(text.Bounds, text.Text, null, context, clip, items);
					break;
				case DrawText2 text2:
					AddText(text2.Bounds, text2.Text, null, context, clip, items);
					break;
				case DrawTextLink textLink:
					AddText(textLink.Bounds, textLink.Text, textLink.Link, context, clip, items);
					break;
				case FillRect fillRect:
					AddFill(fillRect.Bounds, context.BackColor, context, clip, items);
					break;
				case Rect rect:
					if (!context.BackStyleTransparent && context.BackColor != Color.Transparent)
						AddFill(rect.Bounds, context.BackColor, context, clip, items);
					break;
				case LineItem line:
					AddLine(line, context, items);
					break;
				case BorderItem border:
					AddBorder(border, context, clip, items);
					break;
				case SVG svg:
					items.Add(new SvgPageItem(svg.Bounds, new CellStyle(context), svg.SvgData, clip));
					break;
				case ResourcedCanvasItem image:
					if (clip.HasValue && !clip.Value.IntersectsWith(image.Bounds))
						break;
					items.Add(new ImagePageItem(image.Bounds, new CellStyle(context), image, null, clip, (image as LinkItem)?.Link));
					break;
				case Table table:
					items.Add(new TablePageItem(table.Bounds, new CellStyle(context), table));
					break;
				case Ellipse ellipse:
					items.Add(new EllipsePageItem(ellipse.Bounds, new CellStyle(context), context.ForeColor, LineWidth(context), !context.BackStyleTransparent));
					break;
				case RoundRect roundRect:
					items.Add(new RoundRectPageItem(roundRect.Bounds, new CellStyle(context), context.ForeColor, LineWidth(context), !context.BackStyleTransparent, roundRect.R1, roundRect.R2));
					break;
				default:
					SetAlignment(ci.Type, context);
					break;
			}
		}

		private static void SetAlignment(CanvasType type, ExportContext context)
		{
			switch (type)
			{
				case CanvasType.AlignLeft:
					context.TextAlignment = TextAlignment.Left;
					break;
				case CanvasType.AlignRight:
					context.TextAlignment = TextAlignment.Right;
					break;
				case CanvasType.AlignCenter:
					context.TextAlignment = TextAlignment.Center;
					break;
				case CanvasType.AlignJustify:
					context.TextAlignment = TextAlignment.Justify;
					break;
				case CanvasType.AlignTop:
					context.VerticalTextAlignment = VerticalTextAlignment.Top;
					break;
				case CanvasType.AlignMiddle:
					context.VerticalTextAlignment = VerticalTextAlignment.Middle;
					break;
				case CanvasType.AlignBottom:
					context.VerticalTextAlignment = VerticalTextAlignment.Bottom;
					break;
				case CanvasType.PushClipRect:
					context.PushClipRect();
					break;
				case CanvasType.PopClipRect:
					context.PopClipRect();
					break;
				case CanvasType.BackStyleTransparent:
					context.BackStyleTransparent = true;
					break;
				case CanvasType.BackStyleOpaque:
					context.BackStyleTransparent = false;
					break;
				case CanvasType.RightToLeft:
					context.RightToLeft = true;
					break;
				case CanvasType.LeftToRight:
					context.RightToLeft = false;
					break;
			}
		}

		/// <summary>The pen's width in inches (the canvas keeps it in 1/144 inch, at least one).</summary>
		private static float LineWidth(ExportContext context) => Math.Max((short)1, context.PenThickness) / 144f;

		private static void AddText(RectangleF bounds, string text, string link, ExportContext context, RectangleF? clip, ItemList items)
		{
			// A text wholly outside the clip region is not shown.
			if (clip.HasValue && !clip.Value.IntersectsWith(bounds) && bounds.Width > 0 && bounds.Height > 0)
				return;
			var item = new TextPageItem(bounds, new CellStyle(context), text, link);
			if (!context.BackStyleTransparent && context.BackColor != Color.Transparent)
				item.HardBackColor = context.BackColor;
			items.Add(item);
		}

		private static void AddFill(RectangleF bounds, Color color, ExportContext context, RectangleF? clip, ItemList items)
		{
			if (clip.HasValue)
				bounds = RectangleF.Intersect(bounds, clip.Value);
			if (bounds.Width <= 0 || bounds.Height <= 0)
				return;
			items.Add(new BackgroundPageItem(bounds, new CellStyle(context), color));
		}

		/// <summary>A level or upright line is a box of the pen's width; a slanting one an SVG line.</summary>
		private static void AddLine(LineItem line, ExportContext context, ItemList items)
		{
			if (context.PenStyleTransparent)
				return;
			float width = LineWidth(context);
			if (line.Y1 == line.Y2 || line.X1 == line.X2)
			{
				var bounds = line.Y1 == line.Y2
					? new RectangleF(Math.Min(line.X1, line.X2), line.Y1 - width / 2, Math.Abs(line.X2 - line.X1), width)
					: new RectangleF(line.X1 - width / 2, Math.Min(line.Y1, line.Y2), width, Math.Abs(line.Y2 - line.Y1));
				items.Add(new BackgroundPageItem(bounds, new CellStyle(context), context.ForeColor));
				return;
			}
			var box = RectangleF.FromLTRB(Math.Min(line.X1, line.X2), Math.Min(line.Y1, line.Y2), Math.Max(line.X1, line.X2), Math.Max(line.Y1, line.Y2));
			var svg = string.Format(CultureInfo.InvariantCulture,
				"<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 {0} {1}\" preserveAspectRatio=\"none\"><line x1=\"{2}\" y1=\"{3}\" x2=\"{4}\" y2=\"{5}\" stroke=\"{6}\" stroke-width=\"{7}\" /></svg>",
				box.Width, box.Height, line.X1 - box.Left, line.Y1 - box.Top, line.X2 - box.Left, line.Y2 - box.Top,
				ColorStyleWriter.ToCss(context.ForeColor), width);
			items.Add(new SvgPageItem(box, new CellStyle(context), svg, null));
		}

		/// <summary>Each side of a border with a line is a box of the line's width and colour along that side.</summary>
		private static void AddBorder(BorderItem item, ExportContext context, RectangleF? clip, ItemList items)
		{
			var border = item.InternalBorder;
			var b = item.Bounds;
			AddBorderSide(border.TopStyle, border.TopColor, side => new RectangleF(b.Left, b.Top, b.Width, side), context, clip, items);
			AddBorderSide(border.BottomStyle, border.BottomColor, side => new RectangleF(b.Left, b.Bottom - side, b.Width, side), context, clip, items);
			AddBorderSide(border.LeftStyle, border.LeftColor, side => new RectangleF(b.Left, b.Top, side, b.Height), context, clip, items);
			AddBorderSide(border.RightStyle, border.RightColor, side => new RectangleF(b.Right - side, b.Top, side, b.Height), context, clip, items);
		}

		private static void AddBorderSide(BorderLineStyle style, Color color, Func<float, RectangleF> bounds, ExportContext context, RectangleF? clip, ItemList items)
		{
			if (style == BorderLineStyle.None)
				return;
			AddFill(bounds(Math.Max(Border.GetBorderLineWidth(style, 72f), 1f / 96f)), color, context, clip, items);
		}
	}
}
