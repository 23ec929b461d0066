using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.Export.Word.Section.RtfSpreadModel
{
	/// <summary>
	/// A text, image, shape or table that the RTF export places on a page, in twips relative to the page margins
	/// (<see cref="r"/>); <see cref="r1"/> holds the bounds a shape is drawn with.
	/// </summary>
	internal sealed class PageObject
	{
		public PageObjectEnum type;
		public Rectangle r;
		public Rectangle r1;
		public Color foreColor;
		public Color backColor;
		public Border border;
		public int lineStyle;
		public int lineWeight;
		public int shapeType;
		public bool rtl;
		public string m_hyperlink;
		public object itemPtr;
		public int itemLen;
		public short fontIndex;
		public Font font;
		public TextAlignment alignment;
		public TextJustify justify;
		public float charSpacing;
		public float lineSpacing;
		public int m_textwidthtwips;
		public int imageIndex = -1;
		public string imageHash;
		public bool bLeadingTabStop;

		public PageObject(PageObjectEnum type)
		{
			this.type = type;
		}

		public int maxy() => r.Bottom;

		public int height() => r.Height;

		/// <summary>
		/// The horizontal overlap of <paramref name="p"/> with this object in percent of the wider of the two (this
		/// object lies to the right of p's left edge): equal boxes give 100.
		/// </summary>
		public int Overlap(PageObject p)
		{
			int shift = p.r.Width - (r.Left - p.r.Left);
			if (shift < 0)
				shift = 0;
			int maxWidth = Math.Max(r.Width, p.r.Width);
			if (maxWidth < 1)
				return 0;
			return (int)(((long)shift * 100 + (maxWidth >> 1)) / maxWidth);
		}

		/// <summary>
		/// Whether this object stands apart from the previous one on its line (so that it gets its own tab stop): the
		/// gap after the previous text must be wider than one of its average characters. Objects that are not left
		/// aligned always do.
		/// </summary>
		public bool TestMergeOnLine(PageObject pPrevious)
		{
			if (alignment != TextAlignment.Left)
				return true;
			int charWidth = pPrevious.itemLen == 0 ? 150 : pPrevious.m_textwidthtwips / pPrevious.itemLen;
			return r.Left - pPrevious.r.Left - pPrevious.m_textwidthtwips - charWidth > 0;
		}

		internal sealed class SortPageObjectsByBottomAscending : IComparer<PageObject>
		{
			public static readonly SortPageObjectsByBottomAscending Singleton = new SortPageObjectsByBottomAscending();

			public int Compare(PageObject x, PageObject y) => x.r.Bottom - y.r.Bottom;
		}

		internal sealed class SortPageObjectsByBottomDescending : IComparer<PageObject>
		{
			public static readonly SortPageObjectsByBottomDescending Singleton = new SortPageObjectsByBottomDescending();

			public int Compare(PageObject x, PageObject y) => y.r.Bottom - x.r.Bottom;
		}

		internal sealed class SortPageObjectsByLeftAscending : IComparer<PageObject>
		{
			public static readonly SortPageObjectsByLeftAscending Singleton = new SortPageObjectsByLeftAscending();

			public int Compare(PageObject x, PageObject y) => x.r.Left - y.r.Left;
		}
	}
}
