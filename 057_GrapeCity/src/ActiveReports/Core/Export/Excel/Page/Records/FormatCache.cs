/*
 * Interns font formats so that equal combinations of font and background settings share one
 * CachedFormat, and counts how many holders each has. Intern and InternPermanent store a format
 * both in an indexed list and in a lookup keyed by value. Release lowers the count and, when
 * RuntimeOptimization is on, drops a format whose count reaches zero and renumbers the ones after
 * it. Each Change method builds a copy with one setting altered, then Replace interns the copy
 * before releasing the original, so callers must keep the returned instance. One lock guards the
 * list, the lookup and the counts.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Cells = GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class FormatCache
	{
		/// <summary>
		/// Number of entries added through InternPermanent. Indices below it are never removed or
		/// renumbered, which assumes all permanent entries were added before any interned one.
		/// </summary>
		private int permanentCount;
		private Font2 defaultFont;
		private Workbook3 workbook;
		/// <summary>
		/// Maps each format to its stored instance by value equality, so a freshly built copy finds
		/// the shared one.
		/// </summary>
		private readonly Hashtable lookup = new Hashtable();
		/// <summary>
		/// Formats in storage order, where each entry's Index field is its position in this list.
		/// </summary>
		private readonly ArrayList formats = new ArrayList();
		private readonly object syncRoot = new object();
		private bool runtimeOptimization;

		public FormatCache(Workbook3 workbook)
		{
			this.workbook = workbook;
			// The default font is Arial at size 10, with an automatic background, color index 0
			// and no other styling.
			defaultFont = new Font2(this, new CachedFormat(Cells.Background.Automatic, false, 0, "Arial", false, false, false, 10, false, false, false, Cells.UnderlineStyle.None), true);
		}

		internal CachedFormat Intern(CachedFormat format)
		{
			lock (syncRoot)
			{
				if (lookup.ContainsKey(format))
				{
					// An equal format is already stored, so the caller's copy is dropped and the
					// shared instance takes the extra count.
					format = (CachedFormat)lookup[format];
					format.Count++;
				}
				else
				{
					// A newly stored format has its Count raised for the caller, as a repeat hit does.
					format.Count++;
					format.Index = formats.Add(format);
					lookup.Add(format, format);
				}

				return format;
			}
		}

		/// <summary>
		/// Adds to the list even when an equal format already exists and raises permanentCount. It
		/// returns whichever instance the lookup holds, and unlike Intern it leaves Count
		/// unchanged.
		/// </summary>
		internal CachedFormat InternPermanent(CachedFormat format)
		{
			lock (syncRoot)
			{
				permanentCount++;
				format.Index = formats.Add(format);
				if (!lookup.ContainsKey(format))
				{
					lookup.Add(format, format);
				}

				format = (CachedFormat)lookup[format];
				return format;
			}
		}

		internal void Release(CachedFormat item)
		{
			lock (syncRoot)
			{
				item.Count--;

				// With RuntimeOptimization off, counts still fall but entries stay in place, so
				// indices never shift.
				if (RuntimeOptimization && item.Count == 0)
				{
					Remove(item.Index);
				}
			}
		}

		private void Remove(int index)
		{
			// Indices below permanentCount are skipped, so permanent formats stay even when their
			// count is zero.
			if (index >= permanentCount)
			{
				CachedFormat item = (CachedFormat)formats[index];

				formats.RemoveAt(index);
				lookup.Remove(item);

				// RemoveAt shifts later entries down by one, so their Index fields must be
				// rewritten. For example, with [P, A, B, C] and one permanent entry, removing A
				// leaves B at index 1 and C at index 2.
				Reindex();
			}
		}

		private void Reindex()
		{
			int i = permanentCount;

			while (i < formats.Count)
			{
				((CachedFormat)formats[i]).Index = i;

				i++;
			}
		}

		public Workbook3 Workbook => workbook;

		public int Count => formats.Count;

		internal Font2 GetDefault()
		{
			// Needs at least one stored format, because the ArrayList indexer throws
			// ArgumentOutOfRangeException on an empty list.
			return new Font2(this, (CachedFormat)formats[0]);
		}

		internal Font2 GetStyle(CachedFormat format)
		{
			return new Font2(this, format, true);
		}

		/// <summary>
		/// Interning first matters when the new value equals the old one. Intern finds the old
		/// instance and raises its count before Release lowers it, so the format is never dropped
		/// and re-added at a new index. When both are the same reference, it is returned with no
		/// count change.
		/// </summary>
		private CachedFormat Replace(CachedFormat oldItem, CachedFormat newItem)
		{
			if (!ReferenceEquals(newItem, oldItem))
			{
				newItem = Intern(newItem);
				Release(oldItem);
			}

			return newItem;
		}

		internal CachedFormat ChangeBackground(CachedFormat item, Cells.Background background)
		{
			CachedFormat changed = new CachedFormat(background, item.Bold, item.ColorIndex, item.FontStyle, item.Italic, item.OutlineFont, item.Shadow, item.Size, item.Strikethrough, item.Subscript, item.Superscript, item.Underline);
			return Replace(item, changed);
		}

		internal CachedFormat ChangeBold(CachedFormat item, bool bold)
		{
			CachedFormat changed = new CachedFormat(item.Background, bold, item.ColorIndex, item.FontStyle, item.Italic, item.OutlineFont, item.Shadow, item.Size, item.Strikethrough, item.Subscript, item.Superscript, item.Underline);
			return Replace(item, changed);
		}

		internal CachedFormat ChangeColor(CachedFormat item, System.Drawing.Color color)
		{
			// The color is turned into an index through the workbook's Pictures before the copy is
			// built.
			CachedFormat changed = new CachedFormat(item.Background, item.Bold, Workbook.Pictures.GetColorIndex(color), item.FontStyle, item.Italic, item.OutlineFont, item.Shadow, item.Size, item.Strikethrough, item.Subscript, item.Superscript, item.Underline);
			return Replace(item, changed);
		}

		internal CachedFormat ChangeColorIndex(CachedFormat item, int colorIndex)
		{
			CachedFormat changed = new CachedFormat(item.Background, item.Bold, colorIndex, item.FontStyle, item.Italic, item.OutlineFont, item.Shadow, item.Size, item.Strikethrough, item.Subscript, item.Superscript, item.Underline);
			return Replace(item, changed);
		}

		internal CachedFormat ChangeFontStyle(CachedFormat item, string fontStyle)
		{
			CachedFormat changed = new CachedFormat(item.Background, item.Bold, item.ColorIndex, fontStyle, item.Italic, item.OutlineFont, item.Shadow, item.Size, item.Strikethrough, item.Subscript, item.Superscript, item.Underline);
			return Replace(item, changed);
		}

		internal CachedFormat ChangeItalic(CachedFormat item, bool italic)
		{
			CachedFormat changed = new CachedFormat(item.Background, item.Bold, item.ColorIndex, item.FontStyle, italic, item.OutlineFont, item.Shadow, item.Size, item.Strikethrough, item.Subscript, item.Superscript, item.Underline);
			return Replace(item, changed);
		}

		internal CachedFormat ChangeOutlineFont(CachedFormat item, bool outlineFont)
		{
			CachedFormat changed = new CachedFormat(item.Background, item.Bold, item.ColorIndex, item.FontStyle, item.Italic, outlineFont, item.Shadow, item.Size, item.Strikethrough, item.Subscript, item.Superscript, item.Underline);
			return Replace(item, changed);
		}

		internal CachedFormat ChangeShadow(CachedFormat item, bool shadow)
		{
			CachedFormat changed = new CachedFormat(item.Background, item.Bold, item.ColorIndex, item.FontStyle, item.Italic, item.OutlineFont, shadow, item.Size, item.Strikethrough, item.Subscript, item.Superscript, item.Underline);
			return Replace(item, changed);
		}

		internal CachedFormat ChangeSize(CachedFormat item, double size)
		{
			CachedFormat changed = new CachedFormat(item.Background, item.Bold, item.ColorIndex, item.FontStyle, item.Italic, item.OutlineFont, item.Shadow, size, item.Strikethrough, item.Subscript, item.Superscript, item.Underline);
			return Replace(item, changed);
		}

		internal CachedFormat ChangeStrikethrough(CachedFormat item, bool strikethrough)
		{
			CachedFormat changed = new CachedFormat(item.Background, item.Bold, item.ColorIndex, item.FontStyle, item.Italic, item.OutlineFont, item.Shadow, item.Size, strikethrough, item.Subscript, item.Superscript, item.Underline);
			return Replace(item, changed);
		}

		internal CachedFormat ChangeToFormat(CachedFormat item, int formatIndex)
		{
			// Switches to an already stored format by its position, and an index outside the list
			// throws.
			CachedFormat changed = formats[formatIndex] as CachedFormat;
			return Replace(item, changed);
		}

		internal CachedFormat ChangeSubscript(CachedFormat item, bool subscript)
		{
			CachedFormat changed = new CachedFormat(item.Background, item.Bold, item.ColorIndex, item.FontStyle, item.Italic, item.OutlineFont, item.Shadow, item.Size, item.Strikethrough, subscript, item.Superscript, item.Underline);
			return Replace(item, changed);
		}

		internal CachedFormat ChangeSuperscript(CachedFormat item, bool superscript)
		{
			CachedFormat changed = new CachedFormat(item.Background, item.Bold, item.ColorIndex, item.FontStyle, item.Italic, item.OutlineFont, item.Shadow, item.Size, item.Strikethrough, item.Subscript, superscript, item.Underline);
			return Replace(item, changed);
		}

		internal CachedFormat ChangeUnderline(CachedFormat item, Cells.UnderlineStyle underline)
		{
			CachedFormat changed = new CachedFormat(item.Background, item.Bold, item.ColorIndex, item.FontStyle, item.Italic, item.OutlineFont, item.Shadow, item.Size, item.Strikethrough, item.Subscript, item.Superscript, underline);
			return Replace(item, changed);
		}

		/// <summary>
		/// Wraps the stored format in a Font2 through the two-argument constructor, unlike
		/// GetStyle.
		/// </summary>
		internal Font2 this[int index] => new Font2(this, (CachedFormat)formats[index]);

		public bool RuntimeOptimization
		{
			get
			{
				return runtimeOptimization;
			}
			set
			{
				runtimeOptimization = value;
			}
		}

		/// <summary>
		/// The key used for interning, holding font and background settings. Its hash is computed
		/// once, at construction.
		/// </summary>
		internal sealed class CachedFormat
		{
			public readonly Cells.Background Background;
			public readonly bool Bold;
			public readonly int ColorIndex;
			public readonly string FontStyle;
			public readonly bool Italic;
			public readonly bool OutlineFont;
			public readonly bool Shadow;
			public readonly double Size;
			public readonly bool Strikethrough;
			public readonly bool Subscript;
			public readonly bool Superscript;
			public Cells.UnderlineStyle Underline;
			private readonly int hashCode;
			/// <summary>
			/// Number of holders registered through Intern, minus those released.
			/// </summary>
			public int Count;
			/// <summary>
			/// Position in the cache's format list, or -1 until the format is stored.
			/// </summary>
			public int Index = -1;

			internal CachedFormat(Cells.Background background, bool bold, int colorIndex, string fontStyle, bool italic, bool outlineFont, bool shadow, double size, bool strikethrough, bool subscript, bool superscript, Cells.UnderlineStyle underline)
			{
				Background = background;
				Bold = bold;
				ColorIndex = colorIndex;
				FontStyle = fontStyle;
				Italic = italic;
				OutlineFont = outlineFont;
				Shadow = shadow;
				Size = size;
				Strikethrough = strikethrough;
				Subscript = subscript;
				Superscript = superscript;
				Underline = underline;
				// The flags are shifted to separate bit positions before the XOR, while color
				// index, font style and size are mixed in unshifted. A null fontStyle throws
				// NullReferenceException here.
				hashCode = bold.GetHashCode() ^ italic.GetHashCode() << 1
				    ^ outlineFont.GetHashCode() << 2 ^ shadow.GetHashCode() << 3
				    ^ strikethrough.GetHashCode() << 4
				    ^ subscript.GetHashCode() << 5
				    ^ superscript.GetHashCode() << 6
				    ^ ((int)background).GetHashCode() << 7 ^ ((int)underline).GetHashCode() << 9
				    ^ colorIndex.GetHashCode() ^ fontStyle.GetHashCode()
				    ^ size.GetHashCode();
			}

			public override int GetHashCode()
			{
				return hashCode;
			}

			public override bool Equals(object value)
			{
				if (ReferenceEquals(this, value))
				{
					return true;
				}

				CachedFormat other = value as CachedFormat;
				if (other == null)
				{
					return false;
				}

				// Differing cached hashes reject a match quickly, before the field-by-field
				// compare. FontStyle is compared by string value and Size by exact double
				// equality.
				if (other.hashCode != hashCode)
				{
					return false;
				}

				return Background == other.Background &&
				       Bold == other.Bold &&
				       ColorIndex == other.ColorIndex &&
				       FontStyle == other.FontStyle &&
				       Italic == other.Italic &&
				       OutlineFont == other.OutlineFont &&
				       Shadow == other.Shadow &&
				       Size == other.Size &&
				       Strikethrough == other.Strikethrough &&
				       Subscript == other.Subscript &&
				       Superscript == other.Superscript &&
				       Underline == other.Underline;
			}
		}
	}
}
