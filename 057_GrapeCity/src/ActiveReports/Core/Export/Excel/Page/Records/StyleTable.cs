/*
 * Keeps the workbook's ordered list of cell formats and named styles, where each entry's Index is
 * its position in the list, and shares equal cell formats through a hash lookup keyed on value
 * equality. Callers never edit a stored CellFormat: each With method clones it, changes one
 * attribute, and ReplaceFormat then finds or adds the equal stored format, adds a reference to it
 * and releases the old one. When RuntimeOptimization is on, a cell format whose reference count
 * reaches zero is removed and later entries are renumbered, except at positions below fixedCount,
 * a count that AcquireFormat raises on every call. Built-in styles are read from fixed positions,
 * and the two hyperlink styles are built lazily on first request.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using GrapeCity.SharpCells;
using GrapeCity.SharpCells.Implementation;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	using BorderLineStyle = GrapeCity.SharpCells.BorderLineStyle;
	/// <summary>
	/// This type supports the infrastructure and is not intended to be used directly from your code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class StyleTable
	{
		/// <summary>
		/// Guards formats and formatLookup. Monitor locks are reentrant, so the nested locks taken
		/// when FindOrAddCellFormat calls AddCellFormat, or when ReplaceFormat calls into both, do
		/// not deadlock.
		/// </summary>
		private readonly object syncRoot = new object();
		/// <summary>
		/// Number of AcquireFormat calls so far. Positions below it are never removed by
		/// RemoveFormatAt or renumbered by UpdateIndexes, and while it is zero FindOrAddCellFormat
		/// skips the lookup.
		/// </summary>
		private int fixedCount;
		/// <summary>
		/// Ordered list of NamedStyle and CellFormat entries. Each entry's Index equals its
		/// position here, which is what GetFormat and the indexers read.
		/// </summary>
		private ArrayList formats = new ArrayList();
		private bool runtimeOptimization;
		/// <summary>
		/// Maps each shared CellFormat to itself, so a new equal instance finds the stored one
		/// through CellFormat.Equals and GetHashCode. Named styles are never put here.
		/// </summary>
		private Hashtable formatLookup = new Hashtable();
		private Workbook3 workbook;
		/// <summary>
		/// Shared eight-entry defaults for every new format's border arrays. FormatBase.Clone gives
		/// each copy its own arrays, and the With border methods clone before writing, so those
		/// paths leave these shared instances untouched.
		/// </summary>
		private static int[] defaultColors = new int[8];
		private static BorderLineStyle[] defaultLineStyles = new BorderLineStyle[8];
		private static BorderWeight[] defaultWeights = new BorderWeight[]{BorderWeight.Hairline, BorderWeight.Hairline, BorderWeight.Hairline, BorderWeight.Hairline, BorderWeight.Hairline, BorderWeight.Hairline, BorderWeight.Hairline, BorderWeight.Hairline};
		private CellFormat2 followedHyperlinkStyle;
		private CellFormat2 hyperlinkStyle;

		public StyleTable(Workbook3 workbook)
		{
			this.workbook = workbook;
		}

		private void AddCellFormat(CellFormat format)
		{
			lock (syncRoot)
			{
				// ArrayList.Add returns the new element's position, which becomes the format's
				// Index. Hashtable.Add throws if an equal key is already stored, so only a format
				// the lookup does not yet hold may reach this.
				format.Index = formats.Add(format);
				formatLookup.Add(format, format);
			}
		}

		private void AddNamedStyle(NamedStyle style)
		{
			lock (syncRoot)
			{
				// Styles get a position and Index like cell formats but stay out of formatLookup,
				// so they are never shared or found by value.
				style.Index = formats.Add(style);
			}
		}

		/// <summary>
		/// Routes on the Style bit in Protection: a style is always appended, while a cell format
		/// is shared with an equal stored one when the lookup is in use.
		/// </summary>
		internal FormatBase GetOrAddFormat(FormatBase format)
		{
			if (format.IsStyle)
			{
				return AddStyle(format);
			}
			return FindOrAddCellFormat(format);
		}

		/// <summary>
		/// Raises fixedCount on every call, even for styles, then appends without deduplication.
		/// RemoveFormatAt protects positions below fixedCount, so acquired entries stay pinned only
		/// while they sit ahead of any shared format.
		/// </summary>
		internal FormatBase AcquireFormat(FormatBase format)
		{
			fixedCount += 1;
			if (format.IsStyle)
			{
				return AddStyle(format);
			}
			return AddFixedCellFormat(format);
		}

		private CellFormat FindOrAddCellFormat(FormatBase format)
		{
			lock (syncRoot)
			{
				CellFormat cellFormat = (CellFormat)format;
				// The lookup is consulted only after at least one AcquireFormat call; before that,
				// every call appends a new entry.
				if (fixedCount > 0)
				{
					// The Hashtable indexer returns null for a missing key rather than throwing,
					// so null means no equal format is stored yet.
					CellFormat existing = ((CellFormat)formatLookup[cellFormat]);
					if (existing != null)
					{
						return existing;
					}
				}
				// The caller's instance itself becomes the stored shared format. Changing it
				// afterwards would alter its hash while it is a key in formatLookup.
				AddCellFormat(cellFormat);
				return cellFormat;
			}
		}

		private CellFormat AddFixedCellFormat(FormatBase format)
		{
			lock (syncRoot)
			{
				CellFormat cellFormat = (CellFormat)format;
				// Always appended, even when an equal format is already stored. The lookup keeps
				// the first such instance, so later shared lookups resolve to it and not to this
				// one.
				cellFormat.Index = formats.Add(cellFormat);
				if (!formatLookup.Contains(cellFormat))
				{
					formatLookup.Add(cellFormat, cellFormat);
				}
				return cellFormat;
			}
		}

		private NamedStyle AddStyle(FormatBase format)
		{
			NamedStyle style = (NamedStyle)format;
			AddNamedStyle(style);
			return style;
		}

		internal void AddReference(CellFormat format)
		{
			// Count is kept on the stored instance the table returns. A clone starts at zero.
			format.Count++;
		}

		internal void ReleaseReference(CellFormat format)
		{
			// With RuntimeOptimization off the count still drops but nothing is removed, so the
			// list only grows.
			format.Count--;
			if (RuntimeOptimization)
			{
				if (format.Count == 0)
				{
					// RemoveFormatAt ignores positions below fixedCount, so acquired formats stay
					// in the list even at zero references.
					RemoveFormatAt(format.Index);
				}
			}
		}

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

		private void RemoveFormatAt(int index)
		{
			// Example: with fixedCount 3 and five entries, removing position 4 drops that entry,
			// while removing position 2 does nothing.
			if (index >= fixedCount)
			{
				lock (syncRoot)
				{
					object format = formats[index];
					// Removal shifts every later entry down one place, so their stored Index
					// values are stale until UpdateIndexes runs inside the same lock.
					formats.RemoveAt(index);
					formatLookup.Remove(format);
					UpdateIndexes();
				}
			}
		}

		private void UpdateIndexes()
		{
			// Renumbers from fixedCount rather than from the removed position; since nothing below
			// fixedCount is removed here, this covers every entry that can have shifted. Example:
			// removing position 5 from seven entries with fixedCount 3 gives the entries at 3
			// through 5 the Index values 3, 4 and 5.
			int index = fixedCount;
			while (index < formats.Count)
			{
				((FormatBase)formats[index]).Index = index;
				index += 1;
			}
		}

		internal void RemoveStyle(NamedStyle style)
		{
			lock (syncRoot)
			{
				// Relies on the style's stored Index being current. Later entries are renumbered,
				// but fixedCount and formatLookup are left as they are.
				int index = style.Index;
				formats.RemoveAt(index);
				while (index < formats.Count)
				{
					((FormatBase)formats[index]).Index = index;
					index += 1;
				}
			}
		}

		internal CellFormat ReplaceFormat(CellFormat oldFormat, CellFormat newFormat)
		{
			lock (syncRoot)
			{
				// The reference is added to the result before the old format is released. When the
				// new value equals the old one, the lookup returns the old instance: with Count 1
				// it goes to 2 and back to 1. Releasing first would drop it to 0 and, with
				// RuntimeOptimization on, remove a format that is still in use.
				CellFormat result = FindOrAddCellFormat(newFormat);
				AddReference(result);
				ReleaseReference(oldFormat);
				return result;
			}
		}

		/// <summary>
		/// ArrayList throws ArgumentOutOfRangeException for an index outside 0 to Count minus 1.
		/// </summary>
		internal FormatBase GetFormat(int index)
		{
			return ((FormatBase)formats[index]);
		}

		/// <summary>
		/// Maps a built-in style to a stored NamedStyle by position: Normal at 0, outline levels
		/// interleaved after it, and Comma through Percent at 16 to 20. Example: RowLevelN with
		/// Level 2 reads position 5, and ColLevelN with Level 2 reads position 6. The cast throws
		/// if that position holds a cell format.
		/// </summary>
		internal NamedStyle GetBuiltInStyle(BuiltInCellStyle style)
		{
			switch (style.Style)
			{
				case BuiltInStyle.Normal:
					return (NamedStyle)GetItem(0);
				case BuiltInStyle.Comma:
					return (NamedStyle)GetItem(16);
				case BuiltInStyle.Comma0:
					return (NamedStyle)GetItem(17);
				case BuiltInStyle.Currency:
					return (NamedStyle)GetItem(18);
				case BuiltInStyle.Currency0:
					return (NamedStyle)GetItem(19);
				case BuiltInStyle.Percent:
					return (NamedStyle)GetItem(20);
				case BuiltInStyle.RowLevelN:
					return (NamedStyle)GetItem((style.Level * 2 + 1));
				case BuiltInStyle.ColLevelN:
					return (NamedStyle)GetItem((style.Level * 2 + 2));
				case BuiltInStyle.Hyperlink:
					// The hyperlink styles have no fixed position. They are created on first
					// request, and this returns the record wrapped by the cached CellFormat2.
					return GetHyperlinkStyle().XfRecord;
				case BuiltInStyle.FollowedHyperlink:
					return GetFollowedHyperlinkStyle().XfRecord;
				default:
					// Any other style value ends in an ApplicationException whose text is the
					// InternalError resource, formatted with code 161 and the style name.
					var culture = CultureInfo.InvariantCulture;
					var message = ResourceStrings.GetString("InternalError");
					var code = (object)161;

					var prefix = "Unknown Built-in style ";
					var builtInStyle = style.Style;
					throw new System.ApplicationException(string.Format(culture, message, code, (prefix + builtInStyle.ToString())));
			}
		}

		internal Workbook3 Workbook
		{
			get
			{
				return (workbook);
			}
		}

		public int Count
		{
			get
			{
				return formats.Count;
			}
		}
		
		/// <summary>
		/// Builds a new wrapper on every read, so two reads of one index give distinct objects over
		/// the same stored entry. Styles are wrapped as CellFormat2 and cell formats as
		/// Records.CellFormat.
		/// </summary>
		internal ICellFormat this[int index]
		{
			get
			{
				FormatBase format = GetItem(index);
				return (format.IsStyle ? new CellFormat2(this, (NamedStyle)format) : (ICellFormat)new Records.CellFormat(this, (CellFormat)format));
			}
		}

		/// <summary>
		/// Same lookup as GetFormat; used privately by the built-in style lookups and the indexers.
		/// </summary>
		private FormatBase GetItem(int index)
		{
			return ((FormatBase)formats[index]);
		}
		
		/// <summary>
		/// Same position mapping as GetBuiltInStyle but returns the wrapper. Each cast relies on
		/// the entry at the mapped position being a style, for which the int indexer builds a
		/// CellFormat2.
		/// </summary>
		internal CellFormat2 this[BuiltInCellStyle style]
		{
			get
			{
				switch (style.Style)
				{
					case BuiltInStyle.Normal:
						return (CellFormat2)this[0];
					case BuiltInStyle.Comma:
						return (CellFormat2)this[16];
					case BuiltInStyle.Comma0:
						return (CellFormat2)this[17];
					case BuiltInStyle.Currency:
						return (CellFormat2)this[18];
					case BuiltInStyle.Currency0:
						return (CellFormat2)this[19];
					case BuiltInStyle.Percent:
						return (CellFormat2)this[20];
					case BuiltInStyle.RowLevelN:
						return (CellFormat2)this[(style.Level * 2 + 1)];
					case BuiltInStyle.ColLevelN:
						return (CellFormat2)this[(style.Level * 2 + 2)];
					case BuiltInStyle.Hyperlink:
						return GetHyperlinkStyle();
					case BuiltInStyle.FollowedHyperlink:
						return GetFollowedHyperlinkStyle();
					default:
						var culture = CultureInfo.InvariantCulture;
						var message = ResourceStrings.GetString("InternalError");
						var code = (object)161;

						var prefix = "Unknown Built-in style ";
						var builtInStyle = style.Style;
						throw new System.ApplicationException(string.Format(culture, message, code, prefix + builtInStyle.ToString()));
				}
			}
		}

		internal CellFormat2 GetFollowedHyperlinkStyle()
		{
			// Created once and cached. The NamedStyle is appended through GetOrAddFormat only on
			// that first call, so later calls return the same wrapper and add no entry.
			if (followedHyperlinkStyle == null)
			{
				NamedStyle style = new NamedStyle();
				style.Font = workbook.FontTable.GetDefault();
				style.NumberFormat = workbook.NumberFormatTable[1];
				style.Font.Underline = UnderlineStyle.Single;
				// Same construction as GetHyperlinkStyle except for the colour index, which is
				// assigned directly here, while that method passes its value through
				// BiffIndexMapper.
				style.Font.ColorIndex = 29;
				style.UsedAttrib = (XfUsedAttrib)253;
				GetOrAddFormat(style);
				followedHyperlinkStyle = new CellFormat2(this, style);
			}
			return followedHyperlinkStyle;
		}

		internal CellFormat2 GetHyperlinkStyle()
		{
			if (hyperlinkStyle == null)
			{
				NamedStyle style = new NamedStyle();
				style.Font = Workbook.FontTable.GetDefault();
				style.Font.Underline = UnderlineStyle.Single;
				// The colour index passes through BiffIndexMapper.TransformIndexFromBiff before it
				// is stored on the font.
				style.Font.ColorIndex = BiffIndexMapper.TransformIndexFromBiff(12);
				style.NumberFormat = workbook.NumberFormatTable[1];
				style.UsedAttrib = ((XfUsedAttrib)253);
				GetOrAddFormat(style);
				hyperlinkStyle = new CellFormat2(this, style);
			}
			return hyperlinkStyle;
		}

		internal Records.CellFormat GetDefaultCellFormat()
		{
			// Wraps the entry at position 15 in a new Records.CellFormat on each call; the cast
			// throws if that position holds a style.
			return new Records.CellFormat(this, (CellFormat)GetItem(15));
		}

		/// <summary>
		/// Has no early return, so even an unchanged font goes through ReplaceFormat, which returns
		/// the stored equal format when the lookup is in use.
		/// </summary>
		internal CellFormat WithFont(CellFormat format, Font2 font)
		{
			CellFormat copy = (CellFormat)(format.Clone());
			copy.Font = font;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithFormatCode(CellFormat format, string formatCode)
		{
			CellFormat copy = (CellFormat)(format.Clone());
			// Clone gave the copy its own NumberFormat, so setting Format here leaves the
			// original's number format, and the stored key built on it, unchanged.
			copy.NumberFormat.Format = formatCode;
			copy.UsedNumberFormat = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithNumberFormat(CellFormat format, NumberFormatItem numberFormat)
		{
			CellFormat copy = (CellFormat)(format.Clone());
			copy.NumberFormat = numberFormat;
			copy.UsedNumberFormat = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithProtection(CellFormat format, XfTypeProtection protection)
		{
			CellFormat copy = (CellFormat)(format.Clone());
			copy.Protection = protection;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithUsedAttributes(CellFormat format, XfUsedAttrib usedAttrib)
		{
			CellFormat copy = (CellFormat)(format.Clone());
			copy.UsedAttrib = usedAttrib;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithBorderColor(CellFormat format, BordersIndex border, Color color)
		{
			// Converts the colour to an index through the workbook's Pictures, then applies it as
			// WithBorderColorIndex does.
			var colorIndex = (workbook.Pictures.GetColorIndex(color));
			return WithBorderColorIndex(format, border, colorIndex);
		}

		internal CellFormat WithBorderColorIndex(CellFormat format, BordersIndex border, int colorIndex)
		{
			// Returning the same instance when nothing changes keeps its reference count as it is.
			// Callers must store whatever is returned, which may be a different shared instance.
			if ((format.BorderColors[(int)border] == colorIndex))
			{
				return format;
			}
			// The array is cloned before writing because the original may be the shared static
			// default or belong to a stored format whose equality depends on it.
			var colors = (int[])format.BorderColors.Clone();
			colors[(int)border] = colorIndex;
			CellFormat copy = (CellFormat)(format.Clone());
			copy.BorderColors = colors;
			copy.UsedBorders = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithBorderLineStyle(CellFormat format, BordersIndex border, BorderLineStyle lineStyle)
		{
			if ((format.BorderLineStyles[(int)border] == lineStyle))
			{
				return format;
			}
			var lineStyles = (BorderLineStyle[])format.BorderLineStyles.Clone();
			lineStyles[(int)border] = lineStyle;
			CellFormat copy = (CellFormat)(format.Clone());
			copy.BorderLineStyles = lineStyles;
			copy.UsedBorders = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithBorderWeight(CellFormat format, BordersIndex border, BorderWeight weight)
		{
			if ((format.BorderWeights[(int)border] == weight))
			{
				return format;
			}
			var weights = (BorderWeight[])format.BorderWeights.Clone();
			weights[(int)border] = weight;
			CellFormat copy = (CellFormat)(format.Clone());
			copy.BorderWeights = weights;
			copy.UsedBorders = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithLocked(CellFormat format, bool locked)
		{
			// Locked and Hidden write bits of Protection through the property, and the copy is
			// marked UsedProtection.
			if ((format.Locked == locked))
			{
				return format;
			}
			CellFormat copy = (CellFormat)(format.Clone());
			copy.Locked = locked;
			copy.UsedProtection = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithHidden(CellFormat format, bool hidden)
		{
			if ((format.Hidden == hidden))
			{
				return format;
			}
			CellFormat copy = (CellFormat)(format.Clone());
			copy.Hidden = hidden;
			copy.UsedProtection = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithHorizontalAlign(CellFormat format, HAlign align)
		{
			// The alignment, wrap, orientation, justify, indent, shrink, merge, Lotus123 and
			// reading-order methods all mark UsedTextFormat on the copy.
			if ((format.HAlign == align))
			{
				return format;
			}
			CellFormat copy = (CellFormat)(format.Clone());
			copy.HAlign = align;
			copy.UsedTextFormat = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithVerticalAlign(CellFormat format, VAlign align)
		{
			if ((format.VAlign == align))
			{
				return format;
			}
			CellFormat copy = (CellFormat)(format.Clone());
			copy.VAlign = align;
			copy.UsedTextFormat = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithWrapText(CellFormat format, bool wrapText)
		{
			if ((format.WrapText == wrapText))
			{
				return format;
			}
			CellFormat copy = (CellFormat)(format.Clone());
			copy.WrapText = wrapText;
			copy.UsedTextFormat = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithOrientation(CellFormat format, int orientation)
		{
			if ((format.Orientation == orientation))
			{
				return format;
			}
			CellFormat copy = (CellFormat)(format.Clone());
			copy.Orientation = orientation;
			copy.UsedTextFormat = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithJustifyLast(CellFormat format, bool justLast)
		{
			if ((format.JustLast == justLast))
			{
				return format;
			}
			CellFormat copy = (CellFormat)(format.Clone());
			copy.JustLast = justLast;
			copy.UsedTextFormat = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithIndent(CellFormat format, int indent)
		{
			if ((format.Indent == indent))
			{
				return format;
			}
			CellFormat copy = (CellFormat)(format.Clone());
			copy.Indent = indent;
			copy.UsedTextFormat = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithShrinkToFit(CellFormat format, bool shrinkToFit)
		{
			if ((format.ShrinkToFit == shrinkToFit))
			{
				return format;
			}
			CellFormat copy = (CellFormat)(format.Clone());
			copy.ShrinkToFit = shrinkToFit;
			copy.UsedTextFormat = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithMergeCells(CellFormat format, bool mergeCells)
		{
			if ((format.MergeCells == mergeCells))
			{
				return format;
			}
			CellFormat copy = (CellFormat)(format.Clone());
			copy.MergeCells = mergeCells;
			copy.UsedTextFormat = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithLotus123(CellFormat format, bool lotus123)
		{
			if ((format.Lotus123 == lotus123))
			{
				return format;
			}
			CellFormat copy = (CellFormat)(format.Clone());
			copy.Lotus123 = lotus123;
			copy.UsedTextFormat = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat CopyFromStyle(CellFormat format, CellFormat2 style)
		{
			// Builds a new cell format from a style rather than cloning format. It starts from the
			// default font and a clone of format's number format, then copies only the groups the
			// style's Include flags select.
			CellFormat copy = new CellFormat();
			// Parent takes part in Equals, so formats derived from different styles are never
			// shared, even when every other field matches.
			copy.Parent = style;
			copy.Font = workbook.FontTable.GetDefault();
			copy.NumberFormat = (NumberFormatItem)(format.NumberFormat.Clone());
			if (style.IncludeAlignment)
			{
				copy.HAlign = style.HAlign;
				copy.VAlign = style.VAlign;
			}
			_ = style.IncludeBackground;
			if (style.IncludeBorders)
			{
				// The border arrays are cloned from the style's record, so the new format shares
				// no arrays with the style.
				copy.BorderColors = (int[])(style.XfRecord.BorderColors.Clone());
				copy.BorderLineStyles = (BorderLineStyle[])(style.XfRecord.BorderLineStyles.Clone());
				copy.BorderWeights = (BorderWeight[])(style.XfRecord.BorderWeights.Clone());
			}
			if (style.IncludeFont)
			{
				// The font properties are written into the default font object obtained above
				// rather than replacing it.
				copy.Font.Background = style.Font.Background;
				copy.Font.Bold = style.Font.Bold;
				copy.Font.ColorIndex = style.Font.ColorIndex;
				copy.Font.FontStyle = style.Font.FontStyle;
				copy.Font.Italic = style.Font.Italic;
				copy.Font.OutlineFont = style.Font.OutlineFont;
				copy.Font.Shadow = style.Font.Shadow;
				copy.Font.Size = style.Font.Size;
				copy.Font.Strikethrough = style.Font.Strikethrough;
				copy.Font.Subscript = style.Font.Subscript;
				copy.Font.Superscript = style.Font.Superscript;
				copy.Font.Underline = style.Font.Underline;
			}
			if (style.IncludeNumberFormat)
			{
				copy.NumberFormat = (NumberFormatItem)(style.NumberFormat.Clone());
			}
			if (style.IncludePatterns)
			{
				copy.Pattern = style.Interior.Pattern;
				copy.PatternBgColorIndex = style.XfRecord.PatternBgColorIndex;
				copy.PatternFgColorIndex = style.XfRecord.PatternFgColorIndex;
			}
			if (style.IncludeProtection)
			{
				// Clearing the Style bit keeps IsStyle false on the copy, which the int indexer
				// uses to choose the wrapper type.
				copy.Protection = style.Protection & ~XfTypeProtection.Style;
				copy.Locked = style.Locked;
			}
			if (style.IncludeTextFormat)
			{
				copy.MergeCells = style.MergeCells;
				copy.WrapText = style.WrapText;
				copy.Indent = style.Indent;
				copy.JustLast = style.JustLast;
				copy.Orientation = style.Orientation;
				copy.ReadingOrder = style.ReadingOrder;
				copy.ShrinkToFit = style.ShrinkToFit;
				// The text-format group also takes the style record's whole UsedAttrib value.
				copy.UsedAttrib = style.XfRecord.UsedAttrib;
			}
			// The old format's reference is released here. With RuntimeOptimization on and no
			// other holder, the old format is removed.
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithPattern(CellFormat format, Pattern pattern)
		{
			if ((format.Pattern == pattern))
			{
				return format;
			}
			CellFormat copy = (CellFormat)(format.Clone());
			copy.Pattern = pattern;
			copy.UsedBackground = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithPatternForeColor(CellFormat format, int colorIndex)
		{
			if ((format.PatternFgColorIndex == colorIndex))
			{
				return format;
			}
			CellFormat copy = (CellFormat)(format.Clone());
			copy.PatternFgColorIndex = colorIndex;
			copy.UsedBackground = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithPatternBackColor(CellFormat format, int colorIndex)
		{
			// Unlike the other setters, a zero colour index never returns early and always yields
			// a copy. If the copy's Pattern is still the enum default, it becomes
			// Pattern.Automatic. Example: a format with default Pattern and PatternBgColorIndex 0,
			// given 0 again, comes back with Pattern.Automatic.
			if ((format.PatternBgColorIndex == colorIndex) && colorIndex != 0)
			{
				return format;
			}
			CellFormat copy = (CellFormat)(format.Clone());
			copy.PatternBgColorIndex = colorIndex;
			copy.UsedBackground = true;
			if (colorIndex == 0 && copy.Pattern == default(Pattern))
			{
				copy.Pattern = Pattern.Automatic;
			}
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithAllBorderLineStyles(CellFormat format, BorderLineStyle lineStyle)
		{
			// Only the first four of the eight entries get the requested style; the last four are
			// reset to None, clearing whatever they held. The format is returned unchanged only
			// when all eight already match.
			BorderLineStyle[] lineStyles = new BorderLineStyle[]{lineStyle, lineStyle, lineStyle, lineStyle, BorderLineStyle.None, BorderLineStyle.None, BorderLineStyle.None, BorderLineStyle.None};
			if (FormatBase.SameLineStyles(format.BorderLineStyles, lineStyles))
			{
				return format;
			}
			CellFormat copy = (CellFormat)(format.Clone());
			copy.BorderLineStyles = lineStyles;
			copy.UsedBorders = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithAllBorderColors(CellFormat format, int colorIndex)
		{
			// Same layout as WithAllBorderLineStyles: the first four entries get colorIndex and
			// the last four become 0.
			int[] colors = new int[]{colorIndex, colorIndex, colorIndex, colorIndex, 0, 0, 0, 0};
			if (FormatBase.SameColors(format.BorderColors, colors))
			{
				return format;
			}
			CellFormat copy = (CellFormat)(format.Clone());
			copy.BorderColors = colors;
			copy.UsedBorders = true;
			return ReplaceFormat(format, copy);
		}

		internal CellFormat WithReadingOrder(CellFormat format, ReadingOrder readingOrder)
		{
			if ((format.ReadingOrder == readingOrder))
			{
				return format;
			}
			CellFormat copy = (CellFormat)(format.Clone());
			copy.ReadingOrder = readingOrder;
			copy.UsedTextFormat = true;
			return ReplaceFormat(format, copy);
		}

		/// <summary>
		/// Protection holds the Locked, Hidden and Style bits, and UsedAttrib holds the Used flags.
		/// Each is exposed through a property that calls OnChanged, but the public fields can also
		/// be assigned directly, which does not call it.
		/// </summary>
		internal abstract class FormatBase : ICloneable
		{
			public XfUsedAttrib UsedAttrib;
			public Font2 Font;
			public NumberFormatItem NumberFormat;
			/// <summary>
			/// New formats start locked, bottom aligned, unplaced with Index -1, and with the
			/// shared default border arrays.
			/// </summary>
			public XfTypeProtection Protection = XfTypeProtection.Locked;
			/// <summary>
			/// Count and Index are table bookkeeping and are not compared by CellFormat.Equals.
			/// </summary>
			public int Count;
			public int Index = -1;
			public HAlign HAlign;
			public bool WrapText;
			public int Orientation;
			public bool JustLast;
			public int Indent;
			public ReadingOrder ReadingOrder;
			public bool ShrinkToFit;
			public bool MergeCells;
			public bool AddIndent;
			public VAlign VAlign = VAlign.Bottom;
			public Pattern Pattern;
			public int PatternBgColorIndex;
			public int PatternFgColorIndex;
			public bool InvertIfNegative;
			public int[] BorderColors = defaultColors;
			public BorderWeight[] BorderWeights = defaultWeights;
			public BorderLineStyle[] BorderLineStyles = defaultLineStyles;

			protected FormatBase()
			{
			}

			/// <summary>
			/// Checks the length first, then each element; arrays of different lengths are never
			/// equal. Used by CellFormat.Equals and the WithAll border methods.
			/// </summary>
			internal static bool SameColors(int[] first, int[] second)
			{
				if ((first.Length != second.Length))
				{
					return false;
				}
				for (int i = 0; i < first.Length; i++)
				{
					if ((first[i] != second[i]))
					{
						return false;
					}
				}
				return true;
			}

			internal static bool SameWeights(BorderWeight[] first, BorderWeight[] second)
			{
				if ((first.Length != second.Length))
				{
					return false;
				}
				for (int i = 0; i < first.Length; i++)
				{
					if ((first[i] != second[i]))
					{
						return false;
					}
				}
				return true;
			}

			internal static bool SameLineStyles(BorderLineStyle[] first, BorderLineStyle[] second)
			{
				if ((first.Length != second.Length))
				{
					return false;
				}
				for (int i = 0; i < first.Length; i++)
				{
					if ((first[i] != second[i]))
					{
						return false;
					}
				}
				return true;
			}

			public virtual object Clone()
			{
				// Deep-copies the font, number format and border arrays, so edits on the copy
				// never reach the source. Count is reset because the copy holds no references,
				// while Index keeps the source's position until the table assigns a new one.
				FormatBase copy = (FormatBase)(MemberwiseClone());
				copy.Font = (Font2)(Font.Clone());
				copy.NumberFormat = (NumberFormatItem)(NumberFormat.Clone());
				copy.BorderColors = (int[])(BorderColors.Clone());
				copy.BorderLineStyles = (BorderLineStyle[])(BorderLineStyles.Clone());
				copy.BorderWeights = (BorderWeight[])(BorderWeights.Clone());
				copy.Count = 0;
				return copy;
			}

			/// <summary>
			/// Called by every flag setter below; CellFormat uses it to drop its cached hash.
			/// </summary>
			protected virtual void OnChanged()
			{
			}
			public bool Locked
			{
				get
				{
					return ((this.Protection & XfTypeProtection.Locked) != 0);
				}
				set
				{
					if (value)
					{
						this.Protection = this.Protection | XfTypeProtection.Locked;
					}
					else
					{
						this.Protection = this.Protection & ~XfTypeProtection.Locked;
					}
					OnChanged();
				}
			}
			public bool Hidden
			{
				get
				{
					return ((this.Protection & XfTypeProtection.Hidden) != 0);
				}
				set
				{
					if (value)
					{
						this.Protection = this.Protection | XfTypeProtection.Hidden;
					}
					else
					{
						this.Protection = this.Protection & ~XfTypeProtection.Hidden;
					}
					OnChanged();
				}
			}
			public bool IsStyle
			{
				get
				{
					return ((this.Protection & XfTypeProtection.Style) != 0);
				}
				set
				{
					if (value)
					{
						this.Protection = this.Protection | XfTypeProtection.Style;
					}
					else
					{
						this.Protection = this.Protection & ~XfTypeProtection.Style;
					}
					OnChanged();
				}
			}
			public bool UsedBackground
			{
				get
				{
					return ((this.UsedAttrib & XfUsedAttrib.Background) != 0);
				}
				set
				{
					if (value)
					{
						this.UsedAttrib = this.UsedAttrib | XfUsedAttrib.Background;
					}
					else
					{
						this.UsedAttrib = this.UsedAttrib & ~XfUsedAttrib.Background;
					}
					OnChanged();
				}
			}
			public bool UsedBorders
			{
				get
				{
					return ((this.UsedAttrib & XfUsedAttrib.Borders) != 0);
				}
				set
				{
					if (value)
					{
						this.UsedAttrib = this.UsedAttrib | XfUsedAttrib.Borders;
					}
					else
					{
						this.UsedAttrib = this.UsedAttrib & ~XfUsedAttrib.Borders;
					}
					OnChanged();
				}
			}
			public bool UsedFont
			{
				get
				{
					return ((this.UsedAttrib & XfUsedAttrib.Font) != 0);
				}
				set
				{
					if (value)
					{
						this.UsedAttrib = this.UsedAttrib | XfUsedAttrib.Font;
					}
					else
					{
						this.UsedAttrib = this.UsedAttrib & ~XfUsedAttrib.Font;
					}
					OnChanged();
				}
			}
			public bool UsedNumberFormat
			{
				get
				{
					return ((this.UsedAttrib & XfUsedAttrib.NumberFormat) != 0);
				}
				set
				{
					if (value)
					{
						this.UsedAttrib = this.UsedAttrib | XfUsedAttrib.NumberFormat;
					}
					else
					{
						this.UsedAttrib = this.UsedAttrib & ~XfUsedAttrib.NumberFormat;
					}
					OnChanged();
				}
			}
			public bool UsedProtection
			{
				get
				{
					return ((this.UsedAttrib & XfUsedAttrib.Protection) != 0);
				}
				set
				{
					if (value)
					{
						this.UsedAttrib = this.UsedAttrib | XfUsedAttrib.Protection;
					}
					else
					{
						this.UsedAttrib = this.UsedAttrib & ~XfUsedAttrib.Protection;
					}
					OnChanged();
				}
			}
			/// <summary>
			/// Reads and writes the same Background bit as UsedBackground, so the two properties
			/// always agree.
			/// </summary>
			public bool UsedPatterns
			{
				get
				{
					return ((this.UsedAttrib & XfUsedAttrib.Background) != 0);
				}
				set
				{
					if (value)
					{
						this.UsedAttrib = this.UsedAttrib | XfUsedAttrib.Background;
					}
					else
					{
						this.UsedAttrib = this.UsedAttrib & ~XfUsedAttrib.Background;
					}
					OnChanged();
				}
			}
			public bool UsedTextFormat
			{
				get
				{
					return ((this.UsedAttrib & XfUsedAttrib.TextFormat) != 0);
				}
				set
				{
					if (value)
					{
						this.UsedAttrib = this.UsedAttrib | XfUsedAttrib.TextFormat;
					}
					else
					{
						this.UsedAttrib = this.UsedAttrib & ~XfUsedAttrib.TextFormat;
					}
					OnChanged();
				}
			}
		}

		/// <summary>
		/// Named style entries. The constructor sets the Style bit, which is how GetOrAddFormat and
		/// the indexer tell them apart from cell formats.
		/// </summary>
		internal sealed class NamedStyle : StyleTable.FormatBase
		{
			private StyleBase style;

			public override object Clone()
			{
				NamedStyle copy = (NamedStyle)(MemberwiseClone());
				// MemberwiseClone left the source's font reference on the copy, so cloning
				// copy.Font here still gives the copy a font of its own.
				copy.Font = (Font2)(copy.Font.Clone());
				copy.NumberFormat = (NumberFormatItem)(NumberFormat.Clone());
				copy.BorderColors = (int[])(BorderColors.Clone());
				copy.BorderLineStyles = (BorderLineStyle[])(BorderLineStyles.Clone());
				copy.BorderWeights = (BorderWeight[])(BorderWeights.Clone());
				copy.Count = 0;
				return copy;
			}

			public NamedStyle()
			{
				IsStyle = true;
			}

			public StyleBase Style
			{
				get
				{
					return style;
				}
				set
				{
					style = value;
				}
			}
		}

		/// <summary>
		/// Value-compared cell format shared through formatLookup. Its hash is cached and
		/// invalidated by OnChanged.
		/// </summary>
		internal sealed class CellFormat : StyleTable.FormatBase
		{
			private int hashCode;
			public bool Lotus123;
			/// <summary>
			/// The style this format was built from by CopyFromStyle, compared through
			/// object.Equals, so it splits formats that are otherwise equal.
			/// </summary>
			public CellFormat2 Parent;
			private bool hashComputed;

			protected override void OnChanged()
			{
				hashComputed = false;
			}

			public override bool Equals(object value)
			{
				if ((value == null))
				{
					return false;
				}
				StyleTable.CellFormat other;
				other = value as StyleTable.CellFormat;
				if (((object)other == null))
				{
					return false;
				}
				// Cheap rejection: when both hashes are cached and differ, the formats cannot be
				// equal. If either is not yet computed, the full comparison runs.
				if (other.hashComputed && hashComputed && other.hashCode != hashCode)
				{
					return false;
				}
				// Compares font, alignment, text layout, number format, protection, used flags,
				// patterns, parent and border arrays. Count, Index, InvertIfNegative and AddIndent
				// are not compared.
				return this.Font == other.Font && this.HAlign == other.HAlign && this.VAlign == other.VAlign && this.Indent == other.Indent && this.JustLast == other.JustLast && this.MergeCells == other.MergeCells && this.NumberFormat.Equals(other.NumberFormat) && this.Orientation == other.Orientation && object.Equals(this.Parent, other.Parent) && this.Protection == other.Protection && this.ShrinkToFit == other.ShrinkToFit && this.UsedAttrib == other.UsedAttrib && this.WrapText == other.WrapText && this.Pattern == other.Pattern && this.PatternBgColorIndex == other.PatternBgColorIndex && this.PatternFgColorIndex == other.PatternFgColorIndex && this.Lotus123 == other.Lotus123 && this.ReadingOrder == other.ReadingOrder && SameColors(BorderColors, other.BorderColors) && SameLineStyles(BorderLineStyles, other.BorderLineStyles) && SameWeights(BorderWeights, other.BorderWeights);
			}

			private void ComputeHashCode()
			{
				// Each term is shifted to its own bit offset before XOR, since << binds tighter
				// than ^. Example: a true ShrinkToFit hashes to 1 and contributes 1 << 2 = 4.
				// Border arrays and Parent are left out, so formats differing only there share a
				// hash and Equals separates them.
				int hash = ((((((((Font.GetHashCode() ^ NumberFormat.GetHashCode()) ^ JustLast.GetHashCode()) ^ MergeCells.GetHashCode() << 1) ^ ShrinkToFit.GetHashCode() << 2) ^ WrapText.GetHashCode() << 3) ^ Lotus123.GetHashCode() << 4) ^ ((int)HAlign).GetHashCode() << 5) ^ ((int)VAlign).GetHashCode() << 9);
				// Only the low byte of Protection and of UsedAttrib is hashed, shifted to offsets
				// 12 and 15.
				int flags = (int)(((byte)Protection));
				int partial = hash ^ flags.GetHashCode() << 12;
				flags = (int)(((byte)UsedAttrib));
				hashCode = ((((((partial ^ flags.GetHashCode() << 15) ^ ((int)Pattern).GetHashCode() << 21) ^ ((int)ReadingOrder).GetHashCode() << 26) ^ Indent.GetHashCode()) ^ Orientation.GetHashCode()) ^ PatternBgColorIndex.GetHashCode()) ^ PatternFgColorIndex.GetHashCode();
				hashComputed = true;
			}

			public static bool operator ==(StyleTable.CellFormat first, StyleTable.CellFormat second)
			{
				// The reference check covers both operands being null; elsewhere, casts to object
				// avoid recursing into this operator.
				if (Object.ReferenceEquals(first, second))
				{
					return true;
				}
				if ((object)first == null)
				{
					return false;
				}
				return first.Equals(second);
			}

			public static bool operator !=(StyleTable.CellFormat first, StyleTable.CellFormat second)
			{
				return !((first == second));
			}

			public override object Clone()
			{
				CellFormat copy = (CellFormat)(MemberwiseClone());
				copy.Font = (Font2)(Font.Clone());
				copy.NumberFormat = (NumberFormatItem)(NumberFormat.Clone());
				copy.BorderColors = (int[])(BorderColors.Clone());
				copy.BorderLineStyles = (BorderLineStyle[])(BorderLineStyles.Clone());
				copy.BorderWeights = (BorderWeight[])(BorderWeights.Clone());
				copy.Count = 0;
				// The copy recomputes its hash on first use, since fields may be changed on it
				// without going through a flag setter.
				copy.hashComputed = false;
				copy.hashCode = hashCode;
				return copy;
			}

			public override int GetHashCode()
			{
				// Computed lazily and kept until a flag setter calls OnChanged. Direct field
				// writes do not invalidate it, so a stored format must not be edited in place.
				if (!hashComputed)
				{
					ComputeHashCode();
				}
				return hashCode;
			}

			public CellFormat()
			{
			}
		}
	}
}
