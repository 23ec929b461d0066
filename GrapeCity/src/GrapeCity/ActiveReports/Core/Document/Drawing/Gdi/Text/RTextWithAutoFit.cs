/*
 * Shrinks multi-paragraph text so it fits its output rectangle. FormatText first formats the text
 * with an unlimited width. MeasureContent then adds up the paragraph heights and takes the widest
 * paragraph. The ratio of the device rectangle to that size becomes a uniform scale on the
 * Graphics before drawing. Justified text that wraps takes a different route and gets a
 * replacement font instead of a transform. Both FormatText and RenderImpl turn on
 * MultiParagraphProcessing before doing their work.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text
{
	using Section = GrapeCity.ActiveReports.Document.Section;

	internal class RTextWithAutoFit : RText
	{
		public RTextWithAutoFit(string text, Font font, Color textColor) : base(text, font, textColor)
		{
		}

		/// <summary>
		/// Walks the formatted lines from last to first, so empty paragraphs at the end are skipped
		/// while empty ones earlier in the text still count. Each counted paragraph is measured on
		/// an unbounded layout area. Its width, plus extra width for character spacing, feeds the
		/// maximum, and its height is added to the total. A paragraph with no measured region adds
		/// one font line height instead.
		/// </summary>
		private SizeF MeasureContent(GraphicsCache cache)
		{
			var maxWidth = 0f;
			var totalHeight = 0f;

			Graphics graphics = cache.Graphics;
			var layoutArea = new RectangleF(0, 0, float.MaxValue, float.MaxValue);
			var nParagraphs = 0;
			bool nonEmptyParagraphDetected = false;
			var lineHeight = Font.Height;
			using (var fitTextFormat = new StringFormat(cache.StringFormat))
			{
				for (var iParagraph = m_lines.Count - 1; iParagraph >= 0; iParagraph--)
				{
					var paragraph = m_lines[iParagraph].GetText().Trim();
					if (!String.IsNullOrEmpty(paragraph) || nonEmptyParagraphDetected /* skip empty paragraphs until first non-empty found */)
					{
						nonEmptyParagraphDetected = true;
						nParagraphs++;
						var charRange = new [] { new CharacterRange(0, paragraph.Length) };
						fitTextFormat.SetMeasurableCharacterRanges(charRange);
						var regions = graphics.MeasureCharacterRanges(paragraph, Font, layoutArea, fitTextFormat);
						if (regions.Length == 0)
						{
							totalHeight += lineHeight;
						}
						else
						{
							var boundingBox = regions[0].GetBounds(graphics);
							if (CharacterSpacing != 0)
								boundingBox.Width += MeasureCharacterSpacing(cache, paragraph, _characterSpacing);
							if (boundingBox.Width > maxWidth)
								maxWidth = boundingBox.Width;
							totalHeight += boundingBox.Height;
						}
					}
				}
			}

			// add delta for line spacing
			if (LineSpacing != 0 && nParagraphs > 1)
				totalHeight += (nParagraphs - 1) * LineSpacing * GetEffectiveDpiY(cache);

			// The height includes one line-spacing gap between each pair of counted paragraphs,
			// scaled by the effective vertical DPI; three paragraphs add two gaps.
			return new SizeF(maxWidth, totalHeight);
		}

		protected override void RenderImpl(GraphicsCache cache, RectangleF outRect)
		{
			MultiParagraphProcessing = true;
			base.RenderImpl(cache, outRect);
		}

		public override void FormatText(GraphicsCache cache, RectangleF outRect, ref RectangleF outRectDev)
		{
			MultiParagraphProcessing = true;
			var g = cache.Graphics;
			// Justified text that wraps is not scaled by a transform; Font is replaced by the
			// result of FormatTextShrinkToFit for the output rectangle.
			if (_wrapMode != WrapMode.NoWrap && _align == Section.TextAlignment.Justify)
			{
				Font = FormatTextShrinkToFit(cache, Font, outRect.Width, outRect.Height, false);
			}
			else
			{
				// Formats with an unlimited width first; MeasureContent then reads the resulting
				// lines.
				FormatText(cache, Font, float.MaxValue, false, false);
				// continue with autofit
				var layoutRect = outRectDev.Size;
				var contentSize = MeasureContent(cache);
				var factor = 1f;
				if (!contentSize.IsEmpty)
				{
					// The fit factor is the smaller of the width and height ratios, so both
					// dimensions fit. A 100×50 rectangle and 200×40 content give min(0.5, 1.25) =
					// 0.5. Fonts of size 2 or less keep a factor of 1.
					if (Font.Size > 2)
						factor = Math.Min(layoutRect.Width / contentSize.Width, layoutRect.Height / contentSize.Height);
					// The lower bound 2 / Font.Size keeps the effective size at 2 or more; a font
					// of size 10 is never scaled below 0.2.
					factor = Math.Max(factor, 2.0f / Font.Size);
				}

				// Only shrinking is applied; a factor of 1 or more leaves the Graphics untouched.
				if (factor < 1.0)
				{
					g.ScaleTransform(factor, factor);
					// The translation is applied in scaled coordinates, so a point p lands at (p +
					// dx) * factor. With dx = X * (1/factor − 1) the rectangle's left edge stays
					// at X; factor 0.5 and X 100 give dif 1 and dx 100.5. Center and Right
					// alignment add half or all of the freed width, measured in scaled units.
					var dif = 1f / factor - 1f;
					float dx = outRectDev.X * dif + 0.5f;
					if (Alignment == Section.TextAlignment.Center)
						dx += layoutRect.Width * dif / 2f;
					else if (Alignment == Section.TextAlignment.Right)
						dx += layoutRect.Width * dif;
					// Vertical offset follows the same rule, with Middle and Bottom alignment
					// taking half or all of the freed height.
					var dy = outRectDev.Y * dif + 0.5f;
					if (VertAlignment == Section.VerticalTextAlignment.Middle)
						dy += layoutRect.Height * dif / 2f;
					else if (VertAlignment == Section.VerticalTextAlignment.Bottom)
						dy += layoutRect.Height * dif;
					g.TranslateTransform(dx, dy);
				}
			}
		}
	}
}
