/*
 * Turns report page items (text, SVG, images, background fills, tables, shapes and clip regions)
 * into absolutely positioned HTML elements written through the inherited HtmlWriter. Each
 * RenderPageItem overload first queues CSS style attributes and then opens tags, because queued
 * styles attach to the next RenderBeginTag; every method must close exactly the tags it opened.
 * Sizes and offsets are written in inches with invariant number formatting, while padding arrives
 * in points and is divided by 72 where it is subtracted from inch bounds. Table cells recurse:
 * each cell's page is converted back into page items and rendered through RenderPageItems with the
 * font resolver and compatibility mode held by this renderer. Image streams are shared across
 * items through the render context's resource map and image cache, so each distinct image is
 * output once.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Xml.Linq;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Document.Section.Document.Filters;
using GrapeCity.ActiveReports.Export.Html.Section;
using GrapeCity.Documents.Drawing;
using Color = System.Drawing.Color;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using ImageFormat = GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat;
using SaveOptions = System.Xml.Linq.SaveOptions;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
	// Renders page items as absolutely positioned HTML elements
	internal class HtmlPageItemRenderer : PageItemRenderer
	{
		/// <summary>
		/// Only set by the four-argument constructor; with the two-argument one it stays null and
		/// is passed as null to nested cell rendering.
		/// </summary>
		private GrapeCity.ActiveReports.IFontResolver fontResolver;
		/// <summary>
		/// Only set by the four-argument constructor; otherwise it keeps the enum's default value
		/// when forwarded to nested cell rendering.
		/// </summary>
		private GrapeCity.ActiveReports.Document.CompatibilityModes compatibilityMode;


		/// <summary>
		/// Chains to the two-argument constructor first, so the base renderer is set up before the
		/// extra fields are assigned.
		/// </summary>
		public HtmlPageItemRenderer(HtmlRenderContext renderContext, Func<string, string> onHyperlink, IFontResolver fontResolver, CompatibilityModes compatibilityMode) : this(renderContext, onHyperlink)
		{
			this.fontResolver = fontResolver;
			this.compatibilityMode = compatibilityMode;
		}

		public HtmlPageItemRenderer(HtmlRenderContext renderContext, Func<string, string> onHyperlink) : base(renderContext, onHyperlink)
		{
		}

		/// <summary>
		/// Writes position, top, left, width and height from the bounds in inches. Overflow is
		/// hidden only on request: rotated text, clipped images or SVG, and clip regions. The style
		/// argument is not read here.
		/// </summary>
		private void AddAbsolutePositionAttributes(RectangleF bounds, CellStyle style, bool overflowHidden)
		{
			AddAbsolutePosition(bounds.Top.ToString(invariantNumberFormat) + "in", bounds.Left.ToString(invariantNumberFormat) + "in", bounds.Width.ToString(invariantNumberFormat) + "in", bounds.Height.ToString(invariantNumberFormat) + "in");
			if (overflowHidden)
			{
				HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Overflow, "hidden");
			}
		}

		/// <summary>
		/// Draws a solid fill as a single border instead of a background. When the item is taller
		/// than wide, the element gets zero width and a left border as thick as the item; otherwise
		/// it gets zero height and a top border as tall as the item. Example: a 2in by 0.5in item
		/// becomes width 2in, height 0, border-top-width 0.5in. The caller supplies the border
		/// color.
		/// </summary>
		private void AddAbsolutePositionAndBorderAttributes(PageItem pi)
		{
			bool horizontal = pi.Bounds.Height > pi.Bounds.Width;
			string width = pi.Bounds.Width.ToString(invariantNumberFormat) + "in";
			string height = pi.Bounds.Height.ToString(invariantNumberFormat) + "in";
			AddAbsolutePosition(pi.Bounds.Top.ToString(invariantNumberFormat) + "in", pi.Bounds.Left.ToString(invariantNumberFormat) + "in", horizontal ? "0" : width, horizontal ? height : "0");
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.BorderStyle, "solid");
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.BorderBottomWidth, "0");
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.BorderLeftWidth, horizontal ? width : "0");
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.BorderRightWidth, "0");
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.BorderTopWidth, horizontal ? "0" : height);
			if (pi is BackgroundPageItem)
				HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Overflow, "hidden");
		}

		/// <summary>
		/// Shared helper; it only queues styles, so the caller's next RenderBeginTag receives them.
		/// </summary>
		private void AddAbsolutePosition(string top, string left, string width, string height)
		{
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Position, "absolute");
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Top, top);
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Left, left);
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Width, width);
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Height, height);
		}

		/// <summary>
		/// Emits one text item. Top-aligned or rotated text goes into a span; other vertical
		/// alignments use a one-cell table so the td's vertical-align can place the text. Optional
		/// inner divs handle rotation, horizontal scaling, combined underline and strikeout, and
		/// line spacing. The closing section at the end must mirror exactly which of these were
		/// opened.
		/// </summary>
		protected override void RenderPageItem(TextPageItem piText)
		{
			// Rotated text is clipped to its box because the rotated div may extend past it.
			AddAbsolutePositionAttributes(piText.Bounds, piText.Style, piText.Style.TextAngle != 0);
			Font font = piText.Style.Font;
			string fontFamily = StringExtensions.CssEncode(font.Name);
			// If some symbols of the font name aren't letters, e.g. space, then the font name must be enclosed in quotes
			if (!fontFamily.All(char.IsLetter))
			{
				fontFamily = "'" + fontFamily + "'";
			}
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.FontFamily, fontFamily);
			string fontSize = font.SizeInPoints.ToString(invariantNumberFormat) + "pt";
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.FontSize, fontSize);
			ColorStyleWriter.WriteColor(HtmlWriter, HtmlTextWriterStyle.Color, piText.Style.ForeColor);
			if (font.Bold)
				HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.FontWeight, "bold");
			if (font.Italic)
				HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.FontStyle, "italic");
			// The fontSize variable is reused here and below as a scratch string for other style
			// values.
			fontSize = AlignmentHelper.SetAlignment(piText.Style.TextAlignment, piText.Style.RightToLeft);
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.TextAlign, fontSize);
			if (piText.Style.RightToLeft && !piText.Style.VerticalText)
				HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Direction, "rtl");
			if (piText.HardBackColor != Color.Empty)
				ColorStyleWriter.WriteColor(HtmlWriter, HtmlTextWriterStyle.BackgroundColor, piText.HardBackColor);
			if (piText.Style.CharacterSpacing != 0)
			{
				fontSize = string.Format(invariantNumberFormat, "{0}in", piText.Style.CharacterSpacing);
				HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.LetterSpacing, fontSize);
			}

			// Line height is the context's height for this font plus the item's extra LineSpacing,
			// in inches.
			float lineHeight = RenderContext.GetLineHeight(font);
			lineHeight += piText.Style.LineSpacing;
			fontSize = string.Format(invariantNumberFormat, "{0}in", lineHeight);
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.LineHeight, fontSize);
			if (piText.Style.VerticalText)
			{
				// For vertical text, right-to-left selects columns running right to left.
				HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.WritingMode, piText.Style.RightToLeft ? "vertical-rl" : "vertical-lr");
			}
			// CSS text-decoration takes one value per element here, so when both are set the outer
			// element gets underline and an extra inner div later adds line-through.
			bool underlineAndStrikeOut = font.Underline && font.Strikeout;
			if (font.Underline || underlineAndStrikeOut)
			{
				HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.TextDecoration, "underline");
			}
			else if (font.Strikeout)
			{
				HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.TextDecoration, "line-through");
			}
			bool renderedScaleDiv = false;
			// This condition must match the one used when closing tags near the end of the method.
			if (piText.Style.VerticalTextAlignment == VerticalTextAlignment.Top || piText.Style.TextAngle != 0)
			{
				HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.VerticalAlign, "top");

				AddPaddingAttribute(piText, HtmlWriter);

				if (!piText.Style.VerticalText)
				{
					HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.WhiteSpace, "nowrap");
				}

				HtmlWriter.RenderBeginTag(HtmlTextWriterTag.Span);

				if (piText.Style.TextAngle != 0)
				{
					// The inner rotated or scaled div opts back into the span's decoration with
					// inherit.
					if (font.Strikeout || font.Underline)
					{
						HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.TextDecoration, "inherit");
					}

					// Rotate queues transform and size styles that land on the div opened right
					// after.
					Rotate(piText, RenderContext.TextLayoutService);
					renderedScaleDiv = true;
					HtmlWriter.RenderBeginTag(HtmlTextWriterTag.Div);
				}
				else if (piText.Style.ScaleX != 1) //else is important because otherwise inherit justify value
				{
					if (font.Strikeout || font.Underline)
					{
						HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.TextDecoration, "inherit");
					}
					// The scaled div is taken out of flow so its unscaled, wider width does not
					// stretch the span.
					HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Position, "absolute");

					Scale(piText);
					renderedScaleDiv = true;
					HtmlWriter.RenderBeginTag(HtmlTextWriterTag.Div);
				}
			}
			else
			{
				// Table layout path: positioning and scale styles land on the table; vertical
				// alignment, padding and nowrap go on the td.
				HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.BorderSpacing, "0");

				if (piText.Style.ScaleX != 1)
				{
					Scale(piText);
				}

				HtmlWriter.RenderBeginTag(HtmlTextWriterTag.Table);
				HtmlWriter.RenderBeginTag(HtmlTextWriterTag.Tr);
				// The enum name lowercased gives the CSS keyword, e.g. Middle becomes "middle".
				HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.VerticalAlign, piText.Style.VerticalTextAlignment.ToString().ToLower());

				AddPaddingAttribute(piText, HtmlWriter);

				if (font.Strikeout || font.Underline)
				{
					HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.TextDecoration, "inherit");
				}

				if (!piText.Style.VerticalText)
				{
					HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.WhiteSpace, "nowrap");
				}

				HtmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);
			}

			// Inner div carrying line-through; the outer element already carries underline.
			if (underlineAndStrikeOut)
			{
				HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.TextDecoration, "line-through");
				HtmlWriter.RenderBeginTag(HtmlTextWriterTag.Div);
			}
			// Bookmark anchors are only written when no hyperlink anchor was opened, and the
			// returned count tells how many anchors must be closed after the text.
			int hyperlinksCount = 0;
			string encodedHyperlink = TryEncodeUrl(piText.Hyperlink);
			if (!string.IsNullOrEmpty(encodedHyperlink))
			{
				hyperlinksCount = BeginHyperlinkAnchor(piText, encodedHyperlink, piText.Style.ForeColor);
			}

			if (hyperlinksCount == 0)
			{
				RenderBookmarkAnchors(piText);
			}

			bool spanLineSpacing = false;
			// With extra line spacing the text sits in an inline-block pulled back by half the
			// added spacing, e.g. LineSpacing 0.2 gives a margin of -0.1in. The margin side
			// follows the direction in which lines stack.
			if (piText.Style.LineSpacing > 0)
			{
				fontSize = string.Format(invariantNumberFormat, "{0}in", -piText.Style.LineSpacing / 2f);
				// for rtl vertical text lines go right to left
				HtmlTextWriterStyle style = (piText.Style.VerticalText ?
						(piText.Style.RightToLeft ? HtmlTextWriterStyle.MarginRight : HtmlTextWriterStyle.MarginLeft) : HtmlTextWriterStyle.MarginTop);
					HtmlWriter.AddStyleAttribute(style, fontSize);
				HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Display, "inline-block");
				spanLineSpacing = true;
				HtmlWriter.RenderBeginTag(HtmlTextWriterTag.Div);
			}

			// Newlines split the text; each piece is HTML-encoded and spaces become non-breaking
			// so runs of spaces survive. A br goes between pieces but not after the last. Empty
			// text writes nothing.
			string[] lines = piText.Text.Split('\n');

			for (int i = 0; i < lines.Length; i++)
			{
				string line = HtmlEncoder.HtmlEncode(lines[i]).Replace(" ", "&nbsp;");
				HtmlWriter.Write(line);
				if (i < lines.Length - 1)
				{
					HtmlWriter.RenderBeginTag(HtmlTextWriterTag.Br);
					HtmlWriter.RenderEndTag();
				}
			}

			if (spanLineSpacing == true)
			{
				HtmlWriter.RenderEndTag();
			}

			for (int i = 0; i < hyperlinksCount; i++)
			{
				EndHyperlinkAnchor();
			}

			if (underlineAndStrikeOut)
			{
				HtmlWriter.RenderEndTag();
			}

			// Top or rotated path: closes the optional rotate or scale div, then the span. Table
			// path: closes td, tr and table.
			if (piText.Style.VerticalTextAlignment == VerticalTextAlignment.Top || piText.Style.TextAngle != 0)
			{
				if (renderedScaleDiv)
				{
					HtmlWriter.RenderEndTag();
				}
				HtmlWriter.RenderEndTag();
			}
			else
			{
				HtmlWriter.RenderEndTag();
				HtmlWriter.RenderEndTag();
				HtmlWriter.RenderEndTag();
			}
		}

		/// <summary>
		/// Adds border-box sizing and each positive padding side in points, so padding stays inside
		/// the positioned width and height. Zero or negative sides are skipped, and nothing is
		/// written when padding equals PaddingEx.Empty. Styles go to HtmlWriter, not to the writer
		/// argument.
		/// </summary>
		private void AddPaddingAttribute(TextPageItem piText, HtmlTagWriter writer)
		{
			if (piText.Style.Padding != PaddingEx.Empty)
			{
				HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.BoxSizing, "border-box");

				if (piText.Style.Padding.Top > 0)
				{
					string paddingTop = string.Format(invariantNumberFormat, "{0}pt", piText.Style.Padding.Top);
					HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.PaddingTop, paddingTop);
				}

				if (piText.Style.Padding.Bottom > 0)
				{
					string paddingBottom = string.Format(invariantNumberFormat, "{0}pt", piText.Style.Padding.Bottom);
					HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.PaddingBottom, paddingBottom);
				}

				if (piText.Style.Padding.Left > 0)
				{
					string paddingLeft = string.Format(invariantNumberFormat, "{0}pt", piText.Style.Padding.Left);
					HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.PaddingLeft, paddingLeft);
				}

				if (piText.Style.Padding.Right > 0)
				{
					string paddingRight = string.Format(invariantNumberFormat, "{0}pt", piText.Style.Padding.Right);
					HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.PaddingRight, paddingRight);
				}
			}
		}

		/// <summary>
		/// Sizes and places the rotated div. The text is laid out with the real layout service,
		/// clamped to the padded container, and the rotated box is aligned inside the container.
		/// The unrotated div is then translated so that, after CSS rotates it about its center (the
		/// default transform origin), it lands in that aligned spot.
		/// </summary>
		private void Rotate(TextPageItem piText, ITextLayoutService textLayout)
		{
			// Normalizes any angle into 0 to 359, e.g. -90 becomes 270 and 450 becomes 90.
			var normalAngle = (piText.Style.TextAngle % 360 + 360) % 360;
			// At 90 and 270 degrees the text runs along the container's height, so width and
			// height trade places for layout and sizing.
			var dimensionsSwapped = normalAngle == 90 || normalAngle == 270;

			// Padding is in points; dividing by 72 converts it to inches to match the bounds.
			var containerWidth = piText.Bounds.Width - (piText.Style.Padding.Left + piText.Style.Padding.Right) / 72f;
			var containerHeight = piText.Bounds.Height - (piText.Style.Padding.Top + piText.Style.Padding.Bottom) / 72f;

			var layoutSize = textLayout.Layout(piText.Text, piText.Style.Font, dimensionsSwapped ? containerHeight : containerWidth, new TextLayoutParams
			{
				TextAngle = normalAngle,
				WrapMode = piText.Style.WrapMode,
				EnableKinsoku = piText.Style.EnableKinsoku,
				HorizontalAlignment = piText.Style.TextAlignment,
				TextJustify = piText.Style.TextJustify,
				VerticalAlignment = piText.Style.VerticalTextAlignment,
				IsRtl = piText.Style.RightToLeft,
				CharacterSpacing = piText.Style.CharacterSpacing,
				LineSpacing = piText.Style.LineSpacing,
				IsVertical = piText.Style.VerticalText,
				MultiLine = true,
			}).Size;

			// Swaps the measured size back into container orientation for the 90 and 270 cases.
			layoutSize = dimensionsSwapped ? new SizeF(layoutSize.Height, layoutSize.Width) : layoutSize;

			var width = Math.Min(layoutSize.Width, containerWidth);
			var height = Math.Min(layoutSize.Height, containerHeight);

			// Bounding box of the rotated text rectangle, used to align it inside the container.
			var transformedBounds = System.Numerics.Matrix3x2.CreateRotation((float)(normalAngle * Math.PI / 180))
				.Transform(new RectangleF(0, 0, dimensionsSwapped ? height : width, dimensionsSwapped ? width : height)).ToRect();

			var tdLeft = piText.Style.TextAlignment == TextAlignment.Right ? containerWidth - transformedBounds.Width
				: piText.Style.TextAlignment == TextAlignment.Center ? (containerWidth - transformedBounds.Width) / 2
				: 0;
			// At 180 degrees the text reads backwards, so right alignment maps to the left edge
			// and all other alignments map to the right edge.
			if (normalAngle == 180)
			{
				tdLeft = piText.Style.TextAlignment == TextAlignment.Right ? 0
				 : containerWidth - transformedBounds.Width;
			}

			var tdTop = piText.Style.VerticalTextAlignment == VerticalTextAlignment.Bottom ? containerHeight - transformedBounds.Height
				: piText.Style.VerticalTextAlignment == VerticalTextAlignment.Middle ? (containerHeight - transformedBounds.Height) / 2
				: 0;

			// Example at 90 degrees: clamped width 0.3 and height 0.8 give an unrotated 0.8 by 0.3
			// div and a 0.3 by 0.8 rotated box. With left and top alignment, X = 0 + 0.15 - 0.4 =
			// -0.25 and Y = 0 + 0.4 - 0.15 = 0.25. Rotating about the center then fills the
			// top-left 0.3 by 0.8 area.
			var tdBounds = new RectangleF(tdLeft + transformedBounds.Width / 2 - (dimensionsSwapped ? height : width) / 2,
				tdTop + transformedBounds.Height / 2 - (dimensionsSwapped ? width : height) / 2,
				dimensionsSwapped ? height : width, dimensionsSwapped ? width : height);

			// The angle is negated so the CSS rotation turns the opposite way to a positive
			// TextAngle.
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Transform, string.Format(CultureInfo.InvariantCulture, "translate({0:0.##}in,{1:0.##}in) rotate({2:0.##}deg)", tdBounds.X, tdBounds.Y, -normalAngle));
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Width, string.Format(CultureInfo.InvariantCulture, "{0:0.##}in", tdBounds.Width));
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Height, string.Format(CultureInfo.InvariantCulture, "{0:0.##}in", tdBounds.Height));
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.TextAlign, piText.Style.TextAlignment.ToString().ToLower());
		}

		/// <summary>
		/// Shrinks or stretches text horizontally from the start edge (right top for right-to-left
		/// text). The unscaled width is divided by ScaleX so that, once scaled, it matches the
		/// padded box. Example: a 2in box with ScaleX 0.5 gets width 4in, drawn at 2in. ScaleX must
		/// not be zero.
		/// </summary>
		private void Scale(TextPageItem piText)
		{
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Transform, "scaleX(" + piText.Style.ScaleX.ToString(".##", CultureInfo.InvariantCulture) + ")");
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.TransformOrigin, piText.Style.RightToLeft ? "right top" : "left top");

			float width = piText.Bounds.Width;
			if (piText.Style.Padding != PaddingEx.Empty)
			{
				width -= (piText.Style.Padding.Left + piText.Style.Padding.Right) / 72f;
			}
			width /= piText.Style.ScaleX;
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Width, width.ToString(invariantNumberFormat) + "in");
		}

		/// <summary>
		/// Outer span positions and, when clipped, clips the SVG. The inner span has the full image
		/// size, and negative margins shift it when the image starts before the clip. The SVG
		/// markup is parsed, pinned to the inner span's top-left through its root style attribute,
		/// and written inline.
		/// </summary>
		protected override void RenderPageItem(SvgPageItem piSvg)
		{
			AddAbsolutePositionAttributes(piSvg.Bounds, piSvg.Style, piSvg.ClipBounds != null);
			HtmlWriter.RenderBeginTag(HtmlTextWriterTag.Span);

			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.BorderStyle, "none");
			string width = piSvg.ImageBounds.Width.ToString(invariantNumberFormat) + "in";
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Width, width);
			string height = piSvg.ImageBounds.Height.ToString(invariantNumberFormat) + "in";
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Height, height);
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Display, "block");
			if (piSvg.ClipBounds != null)
			{
				RectangleF clipBounds = piSvg.ClipBounds.Value;
				float left = piSvg.ImageBounds.X - clipBounds.X;
				// Offsets within a thousandth of an inch are treated as zero to ignore float
				// noise.
				if (left < -0.001f)
				{
					HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.MarginLeft, left.ToString(invariantNumberFormat) + "in");
				}
				float top = piSvg.ImageBounds.Y - clipBounds.Y;
				if (top < -0.001f)
				{
					HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.MarginTop, top.ToString(invariantNumberFormat) + "in");
				}
			}
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Position, "relative");
			HtmlWriter.RenderBeginTag(HtmlTextWriterTag.Span);
			var doc = XDocument.Load(new StringReader(piSvg.GetSvgData(RenderContext.GetNextSvgIndex())));
			// Replaces any style the SVG root already had.
			doc.Root.SetAttributeValue("style", "position:absolute;top:0;left:0;");
			HtmlWriter.Write(doc.ToString(SaveOptions.None));

			HtmlWriter.RenderEndTag();
			HtmlWriter.RenderEndTag();
		}

		/// <summary>
		/// Resolves the image stream, makes sure the cached image has an output name, then writes a
		/// positioned span holding an optional hyperlink and an img. Streams without an inline
		/// image are looked up by resource key in the shared context map, and loaded and stored on
		/// first use. Output names are assigned only when an HtmlOutputter is present.
		/// </summary>
		protected override void RenderPageItem(ImagePageItem piImage)
		{
			string name = string.Empty;
			MemoryStream imageStream = piImage.Image;
			string scopeIdentifier = null;
			if (imageStream == null)
			{
				scopeIdentifier = piImage.ImageRes.InnerKey.ToString();
				if (!RenderContext.ResourcesStream.TryGetValue(piImage.ImageRes.InnerKey, out imageStream))
				{
					imageStream = piImage.ImageRes.GetImageStream();
					RenderContext.ResourcesStream[piImage.ImageRes.InnerKey] = imageStream;
				}
			}

			if (RenderContext.HtmlOutputter != null && imageStream != null)
			{
				// The cache returns an index for the stream, or a negative value, in which case no
				// name is set.
				int index = RenderContext.ImageCache.Add(imageStream, scopeIdentifier);
				if (index >= 0)
				{
					name = RenderContext.ImageCache.GetFileName(index);
				}

				// A null name means this cached image has not been output yet. It is sent to the
				// outputter as PNG or other embedded data, its stream is rewound so later readers
				// start at the beginning, and the returned name is stored so later items reuse it.
				if (name == null && index >= 0)
				{
					ImageData imageData = RenderContext.ImageCache.GetImageData(index);
					HtmlOutputKind kind;
					if (imageData.ImageFormat.Guid == ImageFormat.Png.Guid)
					{
						kind = HtmlOutputKind.ImagePngEmbedded;
					}
					else
					{
						kind = HtmlOutputKind.ImageOtherEmbedded;
					}

					var outputter = RenderContext.HtmlOutputter;
					name = outputter.OutputHtmlData(new HtmlOutputInfoArgs(kind, imageData.MemoryStream));
					imageData.MemoryStream.Position = 0;
					RenderContext.ImageCache.SetFileName(index, name);
				}
			}

			AddAbsolutePositionAttributes(piImage.Bounds, piImage.Style, piImage.ClipBounds != null);

			HtmlWriter.RenderBeginTag(HtmlTextWriterTag.Span);
			int hyperlinksCount = 0;
			string encodedHyperlink = TryEncodeUrl(piImage.Hyperlink);
			if (!string.IsNullOrEmpty(encodedHyperlink))
			{
				hyperlinksCount = BeginHyperlinkAnchor(piImage, encodedHyperlink, piImage.Style.ForeColor);
			}

			if (hyperlinksCount == 0)
			{
				RenderBookmarkAnchors(piImage);
			}

			// An empty data URL stands in when no output name exists, so the img tag still has a
			// src.
			HtmlWriter.AddAttribute(HtmlTextWriterAttribute.Src, string.IsNullOrEmpty(name) ? "data:," : name, true);
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.BorderStyle, "none");
			// Same clipping offsets as for SVG: a negative margin shifts the image when it begins
			// before the clip bounds.
			if (piImage.ClipBounds != null)
			{
				RectangleF clipBounds = piImage.ClipBounds.Value;
				float left = piImage.ImageBounds.X - clipBounds.X;
				if (left < -0.001f)
				{
					HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.MarginLeft, left.ToString(invariantNumberFormat) + "in");
				}
				float top = piImage.ImageBounds.Y - clipBounds.Y;
				if (top < -0.001f)
				{
					HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.MarginTop, top.ToString(invariantNumberFormat) + "in");
				}
			}
			string width = piImage.ImageBounds.Width.ToString(invariantNumberFormat) + "in";
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Width, width);
			string height = piImage.ImageBounds.Height.ToString(invariantNumberFormat) + "in";
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Height, height);
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Display, "block");
			HtmlWriter.RenderBeginTag(HtmlTextWriterTag.Img);
			HtmlWriter.RenderEndTag();

			// Closes an anchor whenever a hyperlink was encoded.
			if (!string.IsNullOrEmpty(encodedHyperlink))
			{
				EndHyperlinkAnchor();
			}

			HtmlWriter.RenderEndTag();
		}

		/// <summary>
		/// The fill color goes into the border color, because the helper draws the fill as a thick
		/// border.
		/// </summary>
		protected override void RenderPageItem(BackgroundPageItem piBackColor)
		{
			AddAbsolutePositionAndBorderAttributes(piBackColor);
			ColorStyleWriter.WriteColor(HtmlWriter, HtmlTextWriterStyle.BorderColor, piBackColor.Style.BackColor);
			HtmlWriter.RenderBeginTag(HtmlTextWriterTag.Span);
			RenderBookmarkAnchors(piBackColor);
			HtmlWriter.RenderEndTag();
		}

		/// <summary>
		/// Places the table only by top and left; its size comes from the cells. Borders collapse
		/// only when cell spacing is zero or negative on every side. Each row becomes a tr, and
		/// each cell is handled by RenderCell.
		/// </summary>
		protected override void RenderPageItem(TablePageItem piTable)
		{
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Position, "absolute");
			string s = piTable.Bounds.Top.ToString(invariantNumberFormat) + "in";
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Top, s);
			s = piTable.Bounds.Left.ToString(invariantNumberFormat) + "in";
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Left, s);
			AddBorderStyleAttributes(piTable.Table.Attributes.Border);
			if (((Edges)piTable.Table.Attributes.CellSpacing).Top.Value <= 0 && ((Edges)piTable.Table.Attributes.CellSpacing).Left.Value <= 0 &&
				((Edges)piTable.Table.Attributes.CellSpacing).Right.Value <= 0 && ((Edges)piTable.Table.Attributes.CellSpacing).Bottom.Value <= 0)
			{
				HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.BorderCollapse, "collapse");
			}

			Table t = piTable.Table;

			HtmlWriter.RenderBeginTag(HtmlTextWriterTag.Table);
			foreach (Row row in t.Rows)
			{
				HtmlWriter.RenderBeginTag(HtmlTextWriterTag.Tr);
				foreach (PageCell cell in row.Cells)
				{
					RenderCell(cell);
				}
				HtmlWriter.RenderEndTag();
			}
			HtmlWriter.RenderEndTag();
		}

		protected override void RenderPageItem(EllipsePageItem piEllipse)
		{
			ShapeRenderer.ShapePainter().DrawEllipse(piEllipse, HtmlWriter);
		}

		protected override void RenderPageItem(RoundRectPageItem piRoundRect)
		{
			ShapeRenderer.ShapePainter().DrawRoundRectEx(piRoundRect, HtmlWriter);
		}

		/// <summary>
		/// Opens a clipping div with overflow hidden. It stays open until the matching
		/// ClipEndPageItem closes it, so these items must arrive in pairs and in order.
		/// </summary>
		protected override void RenderPageItem(ClipStartPageItem piRoundRect)
		{
			AddAbsolutePositionAttributes(piRoundRect.Bounds, piRoundRect.Style, true);
			HtmlWriter.RenderBeginTag(HtmlTextWriterTag.Div);
		}

		protected override void RenderPageItem(ClipEndPageItem piRoundRect)
		{
			HtmlWriter.RenderEndTag();
		}

		/// <summary>
		/// Writes one td with colspan or rowspan only when greater than 1, and width and height
		/// both as attributes and as styles in inches. A cell that is not a PageCell gets an empty
		/// td. A PageCell's page is filtered, converted back into page items with this context's
		/// settings, and rendered inside a relatively positioned div. The offset negates the cell's
		/// location so the nested items' page coordinates become cell-relative.
		/// </summary>
		private void RenderCell(ITableCell cell)
		{
			if (cell.Attributes.ColSpan > 1)
			{
				HtmlWriter.AddAttribute(HtmlTextWriterAttribute.Colspan, cell.Attributes.ColSpan.ToString(), true);
			}

			if (cell.Attributes.RowSpan > 1)
			{
				HtmlWriter.AddAttribute(HtmlTextWriterAttribute.Rowspan, cell.Attributes.RowSpan.ToString(), true);
			}

			string s = cell.Bounds.Width.ToString(CultureInfo.InvariantCulture);
			s += "in";
			HtmlWriter.AddAttribute(HtmlTextWriterAttribute.Width, s, true);
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Width, s);
			s = cell.Bounds.Height.ToString(CultureInfo.InvariantCulture);
			s += "in";
			HtmlWriter.AddAttribute(HtmlTextWriterAttribute.Height, s, true);
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Height, s);
			AddBorderStyleAttributes(cell.Attributes.Border);
			HtmlWriter.AddAttribute(HtmlTextWriterAttribute.Valign, "top", true);
			HtmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);
			PageCell pageCell = cell as PageCell;
			if (pageCell == null)
			{
				HtmlWriter.RenderEndTag();
				return;
			}
			HtmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Position, "relative");
			HtmlWriter.RenderBeginTag(HtmlTextWriterTag.Div);
			PointF off = new PointF(cell.Bounds.Location.X * -1f, cell.Bounds.Location.Y * -1f);
			ItemList pageItems = HtmlExport.PageItemsFromPage(FilteredDocumentFactory.ConvertToFilteredPage(pageCell.Page), RenderContext.ImageCache, RenderContext.IncludePageMargins, RenderContext.TextLayoutService, RenderContext.Fonts, RenderContext.HtmlOutputter is HtmlOutputHandler, fontResolver, compatibilityMode);
			RenderPageItems(pageItems, off);
			HtmlWriter.RenderEndTag();
			HtmlWriter.RenderEndTag();
		}
	}
}
