/*
 * Describes one positioned text item on a page: its rectangle, font, colors, alignment, text,
 * character count and measured text width. It also provides the geometry tests used to group such
 * items. Overlap scores how far two items line up horizontally as a rounded percent, and
 * TestMergeOnLine judges the gap after a preceding item. Four nested singleton comparers order
 * items by height, bottom edge or left edge.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;

using FontPropertyIndex = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.Export.Xml.Section
{
	internal sealed class PageObject
	{
		public int Width => Rect.Width;

		public int Height => Rect.Height;

		public Rectangle Rect { get; set; }

		public short FontIndex { get; set; }

		public TextAlignment Alignment { get; set; }

		public Color ForeColor { get; set; }

		public Color BackColor { get; set; }

		public string Text { get; set; }

		public int Length { get; set; }

		public string Hyperlink { get; set; }

		public int TextWidthTwips { get; set; }

		public FontPropertyIndex Font { get; set; }

		public int MaxY => Rect.Bottom;

		/// <summary>
		/// Yields the overlap as percent: if the boxes are equal the result is 100.
		/// </summary>
		public int Overlap(PageObject p)
		{
			// left shift of boxes
			int shift = Rect.Left - p.Rect.Left;
			// This is how far the other box reaches past this box's left edge; for example, this
			// Left 100, p Left 0 and p Width 300 give 300 - 100 = 200.
			shift = p.Width - shift;
			if (shift < 0)
			{
				shift = 0;
			}
			// max width
			int maxWidth = Math.Max(Width, p.Width);
			// A pair of zero-width boxes would make MulDiv divide by zero, so it scores 0.
			if (maxWidth < 1)
			{
				return 0; // nothing to merge
			}
			// Continuing the example with this Width 400: MulDiv(200, 100, 400) = (20000 + 200) /
			// 400 = 50.
			return MulDiv(shift, 100, maxWidth);
		}

		/// <summary>
		/// Multiplies number by numerator and divides by denominator, rounding to the nearest integer.
		/// </summary>
		/// <param name="number">Number to multiply.</param>
		/// <param name="numerator">Numerator.</param>
		/// <param name="denominator">Denominator.</param>
		/// <returns>The rounded result.</returns>
		private static int MulDiv(int number, int numerator, int denominator)
		{
			// Widening to long keeps the product from overflowing int, and adding half the
			// denominator before the truncating division rounds halves up for non-negative inputs;
			// for example, MulDiv(1, 100, 3) = 101 / 3 = 33.
			return (int)(((long)number * (long)numerator + (long)(denominator >> 1)) / denominator);
		}

		/// <summary>
		/// True when this item starts more than one average character width past the end of the
		/// previous item's text; any item that is not left-aligned returns true at once.
		/// </summary>
		public bool TestMergeOnLine(PageObject pPrevious)
		{
			if (Alignment != TextAlignment.Left)
			{
				return true;
			}

			int iPreviousTextLength;
			if (pPrevious.Length == 0)
			{
				// With no character count, no per-character width can be computed, so 150 is used,
				// which also avoids a division by zero.
				iPreviousTextLength = 150;
			}
			else
			{
				iPreviousTextLength = pPrevious.TextWidthTwips / pPrevious.Length;
			}
			// Right minus Width cancels to the previous Left, so this is this.Left - (previous
			// Left + previous text width) - one character; for example, previous Left 0, Width
			// 1000, 600 twips of text over 6 characters (100 each) and this Left 1050 give 1050 -
			// 1000 + 1000 - 600 - 100 = 350, so true.
			int dwidth = Rect.Left - pPrevious.Rect.Right + pPrevious.Width - pPrevious.TextWidthTwips - iPreviousTextLength;

			return dwidth > 0;
		}

		internal class SortPageObjectsByHeightDecending : IComparer<PageObject>
		{
			public static readonly SortPageObjectsByHeightDecending Singleton = new SortPageObjectsByHeightDecending();

			private SortPageObjectsByHeightDecending() { }

			public int Compare(PageObject px, PageObject py)
			{
				// Subtracting in reverse order puts the tallest first.
				return py.Height - px.Height;
			}
		}
		internal class VerticalOrderComparer : IComparer<PageObject>
		{
			public static readonly VerticalOrderComparer Singleton = new VerticalOrderComparer();

			private VerticalOrderComparer() { }

			public int Compare(PageObject px, PageObject py)
			{
				// Smallest Bottom value first.
				return px.Rect.Bottom - py.Rect.Bottom;
			}
		}
		internal class SortPageObjectsByBottomDecending : IComparer<PageObject>
		{
			public static readonly SortPageObjectsByBottomDecending Singleton = new SortPageObjectsByBottomDecending();

			private SortPageObjectsByBottomDecending() { }

			public int Compare(PageObject px, PageObject py)
			{
				// Largest Bottom value first.
				return py.Rect.Bottom - px.Rect.Bottom;
			}
		}
		internal class HorizontalOrderComparer : IComparer<PageObject>
		{
			public static readonly HorizontalOrderComparer Singleton = new HorizontalOrderComparer();

			private HorizontalOrderComparer() { }

			public int Compare(PageObject px, PageObject py)
			{
				// Smallest Left value first.
				return px.Rect.Left - py.Rect.Left;
			}
		}

	}
}
