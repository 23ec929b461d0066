/*
 * Exposes one cell's formatting through the SharpCells ICellFormat interface, backed by an entry
 * in a StyleTable. The current entry is held in impl. Every setter, including those on the nested
 * border, interior and font views, passes impl to a table With..., CopyFromStyle or ReplaceFormat
 * method and stores what comes back, so no entry is written in place here. The views keep only a
 * back-reference to the owning CellFormat and read owner.impl on each access, so they stay current
 * after any replacement. Most text-format, number-format and protection getters fall back to
 * Parent when impl does not mark that group as used and Parent includes it.
 */
using System.Drawing;
using System.Globalization;
using GrapeCity.SharpCells;
using GrapeCity.SharpCells.Implementation;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal sealed class CellFormat : ICellFormat
	{
		/// <summary>
		/// Border view over the owner's per-edge arrays of colors, line styles and weights, indexed
		/// by casting BordersIndex to int.
		/// </summary>
		private class CellBorders : IBorders
		{
			private CellFormat owner;

			public System.Drawing.Color Color
			{
				get
				{
					// The combined color is defined only when all eight edges agree. A ColorIndex
					// of -1 means they differ, and it maps to Color.Empty instead of a palette
					// lookup.
					int colorIndex = ColorIndex;
					if (colorIndex != -1)
					{
						return owner.table.Workbook.Pictures[colorIndex];
					}
					return System.Drawing.Color.Empty;
				}
				set
				{
					// Converts the color to a palette index, then goes through the ColorIndex
					// setter so all eight edges receive it.
					ColorIndex = owner.table.Workbook.Pictures.GetColorIndex(value);
				}
			}

			public int ColorIndex
			{
				get
				{
					// Returns colors[0] when entries 0 through 7 all match, otherwise -1. Example:
					// all eight at 12 gives 12; if entry 5 is 9, the loop stops at i = 5 and
					// returns -1. The arrays must hold at least eight entries.
					int[] colors = owner.impl.BorderColors;
					int first = colors[0];
					for (int i = 1; i < 8; i++)
					{
						if (colors[i] != first)
						{
							return -1;
						}
					}
					return first;
				}
				set
				{
					owner.impl = owner.table.WithAllBorderColors(owner.impl, value);
				}
			}

			public GrapeCity.SharpCells.BorderLineStyle LineStyle
			{
				get
				{
					// Uses the same all-edges-equal test as ColorIndex, but a mix reports
					// Undefined instead of -1.
					GrapeCity.SharpCells.BorderLineStyle[] styles = owner.impl.BorderLineStyles;
					GrapeCity.SharpCells.BorderLineStyle first = styles[0];
					for (int i = 1; i < 8; i++)
					{
						if (styles[i] != first)
						{
							return GrapeCity.SharpCells.BorderLineStyle.Undefined;
						}
					}
					return first;
				}
				set
				{
					owner.impl = owner.table.WithAllBorderLineStyles(owner.impl, value);
				}
			}

			public GrapeCity.SharpCells.BorderWeight Weight
			{
				get
				{
					// A mix of weights across the eight entries reports Undefined.
					GrapeCity.SharpCells.BorderWeight[] weights = owner.impl.BorderWeights;
					GrapeCity.SharpCells.BorderWeight first = weights[0];
					for (int i = 1; i < 8; i++)
					{
						if (weights[i] != first)
						{
							return GrapeCity.SharpCells.BorderWeight.Undefined;
						}
					}
					return first;
				}
				set
				{
					// Each of the eight entries is set through the table, which returns a new
					// style, so other cells sharing the old impl keep their weights.
					int i = 0;
					while (i < 8)
					{
						owner.impl = owner.table.WithBorderWeight(owner.impl, (GrapeCity.SharpCells.BordersIndex)i, value);
						i++;
					}
				}
			}

			public CellBorders(CellFormat xf)
				: base()
			{
				owner = xf;
			}

			/// <summary>
			/// The single-edge accessors read one array slot and write through the table for that
			/// edge only, leaving the other seven untouched.
			/// </summary>
			public System.Drawing.Color GetColor(GrapeCity.SharpCells.BordersIndex index)
			{
				return owner.table.Workbook.Pictures[GetColorIndex(index)];
			}

			public void SetColor(GrapeCity.SharpCells.BordersIndex index, System.Drawing.Color color)
			{
				SetColorIndex(index, owner.table.Workbook.Pictures.GetColorIndex(color));
			}

			public int GetColorIndex(GrapeCity.SharpCells.BordersIndex index)
			{
				return owner.impl.BorderColors[(int)index];
			}

			public void SetColorIndex(GrapeCity.SharpCells.BordersIndex index, int colorIndex)
			{
				owner.impl = owner.table.WithBorderColorIndex(owner.impl, index, colorIndex);
			}

			public GrapeCity.SharpCells.BorderLineStyle GetLineStyle(GrapeCity.SharpCells.BordersIndex index)
			{
				return owner.impl.BorderLineStyles[(int)index];
			}

			public void SetLineStyle(GrapeCity.SharpCells.BordersIndex index, GrapeCity.SharpCells.BorderLineStyle lineStyle)
			{
				owner.impl = owner.table.WithBorderLineStyle(owner.impl, index, lineStyle);
			}

			public GrapeCity.SharpCells.BorderWeight GetWeight(GrapeCity.SharpCells.BordersIndex index)
			{
				return owner.impl.BorderWeights[(int)index];
			}

			public void SetWeight(GrapeCity.SharpCells.BordersIndex index, GrapeCity.SharpCells.BorderWeight weight)
			{
				owner.impl = owner.table.WithBorderWeight(owner.impl, index, weight);
			}
		}

		/// <summary>
		/// Interior view. Color maps to PatternBgColorIndex and PatternColor to
		/// PatternFgColorIndex, each converted through the workbook palette when set as a Color.
		/// </summary>
		private class CellInterior : IInteriorFormat
		{
			private CellFormat owner;

			public System.Drawing.Color Color
			{
				get
				{
					return owner.table.Workbook.Pictures[owner.impl.PatternBgColorIndex];
				}
				set
				{
					owner.impl = owner.table.WithPatternBackColor(owner.impl, owner.table.Workbook.Pictures.GetColorIndex(value));
				}
			}

			public int ColorIndex
			{
				get
				{
					return owner.impl.PatternBgColorIndex;
				}
				set
				{
					owner.impl = owner.table.WithPatternBackColor(owner.impl, value);
				}
			}

			public NullableBool InvertIfNegative
			{
				get
				{
					// Both accessors throw, so this property can be neither read nor written
					// through a CellFormat.
					throw new System.NotSupportedException(string.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.GetString("InvalidGet"), "InvertIfNegative is supported"));
				}
				set
				{
					throw new System.NotImplementedException(string.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.GetString("InvalidSet"), "InvertIfNegative", this.GetType().FullName));
				}
			}

			public GrapeCity.SharpCells.Pattern Pattern
			{
				get
				{
					return owner.impl.Pattern;
				}
				set
				{
					owner.impl = owner.table.WithPattern(owner.impl, value);
				}
			}

			public System.Drawing.Color PatternColor
			{
				get
				{
					return owner.table.Workbook.Pictures[owner.impl.PatternFgColorIndex];
				}
				set
				{
					owner.impl = owner.table.WithPatternForeColor(owner.impl, owner.table.Workbook.Pictures.GetColorIndex(value));
				}
			}

			public int PatternColorIndex
			{
				get
				{
					return owner.impl.PatternFgColorIndex;
				}
				set
				{
					owner.impl = owner.table.WithPatternForeColor(owner.impl, value);
				}
			}

			public CellInterior(CellFormat xf)
				: base()
			{
				owner = xf;
			}
		}

		/// <summary>
		/// Font view. Getters read owner.impl.Font directly. Each setter clones that Font2, changes
		/// the clone and passes it to table.WithFont, so the Font2 held by the current entry is not
		/// changed in place.
		/// </summary>
		private class CellFont : IFontFormat
		{
			private CellFormat owner;

			public GrapeCity.SharpCells.Background Background
			{
				get
				{
					return owner.impl.Font.Background;
				}
				set
				{
					Font2 font = (Font2)owner.impl.Font.Clone();
					font.Background = value;
					owner.impl = owner.table.WithFont(owner.impl, font);
				}
			}

			public void Rebind(int index)
			{
				// Follows the same clone-then-WithFont path as the property setters; Font2.Rebind
				// adjusts the index itself.
				Font2 font = (Font2)owner.impl.Font.Clone();
				font.Rebind(index);
				owner.impl = owner.table.WithFont(owner.impl, font);
			}

			public NullableBool Bold
			{
				get
				{
					return owner.impl.Font.Bold;
				}
				set
				{
					Font2 font = (Font2)owner.impl.Font.Clone();
					font.Bold = value;
					owner.impl = owner.table.WithFont(owner.impl, font);
				}
			}

			public System.Drawing.Color Color
			{
				get
				{
					return owner.impl.Font.Color;
				}
				set
				{
					Font2 font = (Font2)owner.impl.Font.Clone();
					font.Color = value;
					owner.impl = owner.table.WithFont(owner.impl, font);
				}
			}

			public int ColorIndex
			{
				get
				{
					return owner.impl.Font.ColorIndex;
				}
				set
				{
					Font2 font = (Font2)owner.impl.Font.Clone();
					font.ColorIndex = value;
					owner.impl = owner.table.WithFont(owner.impl, font);
				}
			}

			public string FontStyle
			{
				get
				{
					return owner.impl.Font.FontStyle;
				}
				set
				{
					Font2 font = (Font2)owner.impl.Font.Clone();
					font.FontStyle = value;
					owner.impl = owner.table.WithFont(owner.impl, font);
				}
			}

			public NullableBool Italic
			{
				get
				{
					return owner.impl.Font.Italic;
				}
				set
				{
					Font2 font = (Font2)owner.impl.Font.Clone();
					font.Italic = value;
					owner.impl = owner.table.WithFont(owner.impl, font);
				}
			}

			public NullableBool OutlineFont
			{
				get
				{
					return owner.impl.Font.OutlineFont;
				}
				set
				{
					Font2 font = (Font2)owner.impl.Font.Clone();
					font.OutlineFont = value;
					owner.impl = owner.table.WithFont(owner.impl, font);
				}
			}

			public NullableBool Shadow
			{
				get
				{
					return owner.impl.Font.Shadow;
				}
				set
				{
					Font2 font = (Font2)owner.impl.Font.Clone();
					font.Shadow = value;
					owner.impl = owner.table.WithFont(owner.impl, font);
				}
			}

			public double Size
			{
				get
				{
					return owner.impl.Font.Size;
				}
				set
				{
					Font2 font = (Font2)owner.impl.Font.Clone();
					font.Size = value;
					owner.impl = owner.table.WithFont(owner.impl, font);
				}
			}

			public NullableBool Strikethrough
			{
				get
				{
					return owner.impl.Font.Strikethrough;
				}
				set
				{
					Font2 font = (Font2)owner.impl.Font.Clone();
					font.Strikethrough = value;
					owner.impl = owner.table.WithFont(owner.impl, font);
				}
			}

			public NullableBool Subscript
			{
				get
				{
					return owner.impl.Font.Subscript;
				}
				set
				{
					Font2 font = (Font2)owner.impl.Font.Clone();
					font.Subscript = value;
					owner.impl = owner.table.WithFont(owner.impl, font);
				}
			}

			public NullableBool Superscript
			{
				get
				{
					return owner.impl.Font.Superscript;
				}
				set
				{
					Font2 font = (Font2)owner.impl.Font.Clone();
					font.Superscript = value;
					owner.impl = owner.table.WithFont(owner.impl, font);
				}
			}

			public GrapeCity.SharpCells.UnderlineStyle Underline
			{
				get
				{
					return owner.impl.Font.Underline;
				}
				set
				{
					Font2 font = (Font2)owner.impl.Font.Clone();
					font.Underline = value;
					owner.impl = owner.table.WithFont(owner.impl, font);
				}
			}

			public int Index
			{
				get
				{
					return owner.impl.Font.Index;
				}
			}

			public CellFont(CellFormat xf)
				: base()
			{
				owner = xf;
			}
		}

		/// <summary>
		/// Current style-table entry. Code in this class and its views only reassigns it, each time
		/// to the result of a table call.
		/// </summary>
		internal StyleTable.CellFormat impl;

		/// <summary>
		/// Table that produces replacement entries and supplies the workbook palette through
		/// Workbook.Pictures.
		/// </summary>
		private StyleTable table;

		/// <summary>
		/// Views are created on first access by Font, Interior and Borders and then reused. They
		/// hold no copy of impl, so reuse stays correct after impl changes.
		/// </summary>
		private CellFont font;

		private CellInterior interior;

		private IBorders borders;

		public GrapeCity.SharpCells.Implementation.XfUsedAttrib UsedAttrib => impl.UsedAttrib;

		public IFontFormat Font
		{
			get
			{
				if (font == null)
				{
					font = new CellFont(this);
				}
				return font;
			}
		}

		public IInteriorFormat Interior
		{
			get
			{
				if (interior == null)
				{
					interior = new CellInterior(this);
				}
				return interior;
			}
		}

		public bool IsStyle => impl.IsStyle;

		public NumberFormatItem NumberFormat
		{
			get
			{
				// Inherits the parent's number format only when impl has not marked that group as
				// used and Parent includes it. When UsedNumberFormat is true, && short-circuits
				// and Parent is not read. Example: UsedNumberFormat false and IncludeNumberFormat
				// true returns Parent.NumberFormat; any other combination returns
				// impl.NumberFormat.
				if (!impl.UsedNumberFormat && Parent.IncludeNumberFormat)
				{
					return Parent.NumberFormat;
				}
				return impl.NumberFormat;
			}
			set
			{
				impl = table.WithNumberFormat(impl, value);
			}
		}

		public GrapeCity.SharpCells.ReadingOrder ReadingOrder
		{
			get
			{
				// Each text-format getter in this class uses this rule: with UsedTextFormat false
				// on impl and IncludeTextFormat true on Parent, the value comes from Parent;
				// otherwise it comes from impl.
				if (!impl.UsedTextFormat && Parent.IncludeTextFormat)
				{
					return Parent.ReadingOrder;
				}
				return impl.ReadingOrder;
			}
			set
			{
				impl = table.WithReadingOrder(impl, value);
			}
		}

		/// <summary>
		/// Returns the entry's own value with no Parent fallback, unlike Locked and Hidden.
		/// </summary>
		public GrapeCity.SharpCells.Implementation.XfTypeProtection Protection => impl.Protection;

		public void SetProtection(GrapeCity.SharpCells.Implementation.XfTypeProtection newProtection)
		{
			impl = table.WithProtection(impl, newProtection);
		}

		public bool Locked
		{
			get
			{
				// Locked and Hidden fall back to Parent under the protection flags: UsedProtection
				// false on impl and IncludeProtection true on Parent.
				if (!impl.UsedProtection && Parent.IncludeProtection)
				{
					return Parent.Locked;
				}
				return impl.Locked;
			}
			set
			{
				impl = table.WithLocked(impl, value);
			}
		}

		public bool Hidden
		{
			get
			{
				if (!impl.UsedProtection && Parent.IncludeProtection)
				{
					return Parent.Hidden;
				}
				return impl.Hidden;
			}
			set
			{
				impl = table.WithHidden(impl, value);
			}
		}

		public GrapeCity.SharpCells.HAlign HAlign
		{
			get
			{
				if (!impl.UsedTextFormat && Parent.IncludeTextFormat)
				{
					return Parent.HAlign;
				}
				return impl.HAlign;
			}
			set
			{
				impl = table.WithHorizontalAlign(impl, value);
			}
		}

		public bool WrapText
		{
			get
			{
				if (!impl.UsedTextFormat && Parent.IncludeTextFormat)
				{
					return Parent.WrapText;
				}
				return impl.WrapText;
			}
			set
			{
				impl = table.WithWrapText(impl, value);
			}
		}

		public GrapeCity.SharpCells.VAlign VAlign
		{
			get
			{
				if (!impl.UsedTextFormat && Parent.IncludeTextFormat)
				{
					return Parent.VAlign;
				}
				return impl.VAlign;
			}
			set
			{
				impl = table.WithVerticalAlign(impl, value);
			}
		}

		public int Orientation
		{
			get
			{
				if (!impl.UsedTextFormat && Parent.IncludeTextFormat)
				{
					return Parent.Orientation;
				}
				return impl.Orientation;
			}
			set
			{
				impl = table.WithOrientation(impl, value);
			}
		}

		public bool JustLast
		{
			get
			{
				if (!impl.UsedTextFormat && Parent.IncludeTextFormat)
				{
					return Parent.JustLast;
				}
				return impl.JustLast;
			}
			set
			{
				impl = table.WithJustifyLast(impl, value);
			}
		}

		public int Indent
		{
			get
			{
				if (!impl.UsedTextFormat && Parent.IncludeTextFormat)
				{
					return Parent.Indent;
				}
				return impl.Indent;
			}
			set
			{
				impl = table.WithIndent(impl, value);
			}
		}

		public bool ShrinkToFit
		{
			get
			{
				if (!impl.UsedTextFormat && Parent.IncludeTextFormat)
				{
					return Parent.ShrinkToFit;
				}
				return impl.ShrinkToFit;
			}
			set
			{
				impl = table.WithShrinkToFit(impl, value);
			}
		}

		public bool MergeCells
		{
			get
			{
				if (!impl.UsedTextFormat && Parent.IncludeTextFormat)
				{
					return Parent.MergeCells;
				}
				return impl.MergeCells;
			}
			set
			{
				impl = table.WithMergeCells(impl, value);
			}
		}

		public IBorders Borders
		{
			get
			{
				if (borders == null)
				{
					borders = new CellBorders(this);
				}
				return borders;
			}
		}

		public bool Lotus123
		{
			get
			{
				if (!impl.UsedTextFormat && Parent.IncludeTextFormat)
				{
					return Parent.Locked;
				}
				return impl.Locked;
			}
			set
			{
				impl = table.WithLocked(impl, value);
			}
		}

		/// <summary>
		/// Reads Parent from the entry. Setting it has the table build an entry from impl and the
		/// given style through CopyFromStyle, and the result becomes impl.
		/// </summary>
		public CellFormat2 Parent
		{
			get
			{
				return impl.Parent;
			}
			set
			{
				impl = table.CopyFromStyle(impl, value);
			}
		}

		public int Index => impl.Index;

		/// <summary>
		/// Registers the entry with the table through AddReference before the wrapper is used.
		/// </summary>
		public CellFormat(StyleTable table, StyleTable.CellFormat impl)
		{
			this.impl = impl;
			this.table = table;
			this.table.AddReference(this.impl);
		}

		/// <summary>
		/// The copy points at the same table and entry and registers that entry again, so both
		/// wrappers start on one entry. Later setters on either wrapper reassign only that
		/// wrapper's impl.
		/// </summary>
		public CellFormat(CellFormat xf)
			: this(xf.table, xf.impl)
		{
		}

		public void Reset(int index)
		{
			// Skips the table call when impl already has the requested index. Otherwise it fetches
			// the entry at that index, casts it to StyleTable.CellFormat, and keeps the entry
			// ReplaceFormat returns. Example: with impl.Index 3, Reset(3) does nothing and
			// Reset(7) replaces the entry.
			if (impl.Index != index)
			{
				impl = table.ReplaceFormat(impl, (StyleTable.CellFormat)table.GetFormat(index));
			}
		}
	}
}
