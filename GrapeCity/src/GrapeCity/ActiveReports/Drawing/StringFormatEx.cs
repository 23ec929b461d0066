using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	/// Text layout settings; boolean direction and clipping options are packed into one private
	/// flag set.
	/// </summary>
	public sealed class StringFormatEx : ICloneable, IEquatable<StringFormatEx>
	{
		private StringFormatFlagsEx _formatFlags;

		//
		// Summary:
		//     Gets or sets the distance between lines of text, in line spacing units.
		public float LineSpacing { get; set; }

		//
		// Summary:
		//     Gets or sets the distance in number of spaces between character cells allocated
		//     to a character.
		public float CharacterSpacing { get; set; }

		//
		// Summary:
		//     Gets or sets the tab stops.
		public IReadOnlyList<TabStop> TabStops { get; set; }

		public TextJustify TextJustify { get; set; }

		// Summary:
		//     Gets or sets whether to shrink to fit
		public bool ShrinkToFit { get; set; }

		// Summary:
		//     Gets or sets the wrap mode.
		public WrapMode WrapMode { get; set; }

		//
		// Summary:
		//     Gets or sets the horizontal alignment of the string.
		public StringAlignmentEx Alignment { get; set; }

		//
		// Summary:
		//     Gets or sets the vertical alignment of the string.
		public StringLineAlignmentEx LineAlignment { get; set; }

		//
		// Summary:
		//     Gets or sets the StringTrimming for strings that go outside their bounding rectangle.
		public StringTrimmingEx Trimming { get; set; }

		// Summary:
		//     Gets or sets the option to see characters below and above the bounds in vertical
		//     text.
		public UprightTextMode UprightInVerticalText { get; set; }

		//
		// Summary:
		//     Gets or sets a value indicating whether text is displayed from top to bottom.
		public bool IsVertical
		{
			get
			{
				// Each flag property tests or sets a single bit, so setting one never disturbs the
				// others.
				return (_formatFlags & StringFormatFlagsEx.DirectionVertical) != 0;
			}
			set
			{
				if (value)
					_formatFlags |= StringFormatFlagsEx.DirectionVertical;
				else
					_formatFlags &= ~StringFormatFlagsEx.DirectionVertical;
			}
		}

		//
		// Summary:
		//     Gets or sets whether text is displayed right to left.
		public bool IsRightToLeft
		{
			get
			{
				return (_formatFlags & StringFormatFlagsEx.DirectionRightToLeft) != 0;
			}
			set
			{
				if (value)
					_formatFlags |= StringFormatFlagsEx.DirectionRightToLeft;
				else
					_formatFlags &= ~StringFormatFlagsEx.DirectionRightToLeft;
			}
		}

		//
		// Summary:
		//     Gets or sets whether text is allowed outside the layout rectangle, when wrapping
		//     text lines to avoid unwanted partially visible lines.
		public bool LineLimit
		{
			get
			{
				return (_formatFlags & StringFormatFlagsEx.LineLimit) != 0;
			}
			set
			{
				if (value)
					_formatFlags |= StringFormatFlagsEx.LineLimit;
				else
					_formatFlags &= ~StringFormatFlagsEx.LineLimit;
			}
		}

		//
		// Summary:
		//     Gets or sets whether characters are allowed outside the layout rectangle, when
		//     displaying or measuring a string. By default, these characters are clipped.
		public bool NoClip
		{
			get
			{
				return (_formatFlags & StringFormatFlagsEx.NoClip) != 0;
			}
			set
			{
				if (value)
					_formatFlags |= StringFormatFlagsEx.NoClip;
				else
					_formatFlags &= ~StringFormatFlagsEx.NoClip;
			}
		}

		// Summary:
		//     Gets or sets whether trailing spaces at the end of text lines are measured.
		public bool MeasureTrailingSpaces
		{
			get
			{
				return (_formatFlags & StringFormatFlagsEx.MeasureTrailingSpaces) != 0;
			}
			set
			{
				if (value)
					_formatFlags |= StringFormatFlagsEx.MeasureTrailingSpaces;
				else
					_formatFlags &= ~StringFormatFlagsEx.MeasureTrailingSpaces;
			}
		}

		//
		// Summary:
		//     Creates an exact copy of this StringFormat.
		//
		// Returns:
		//     The StringFormat this method creates.
		public StringFormatEx Clone()
		{
			// TabStops is copied to a new list so the two instances do not share a list, though
			// the stops themselves are not cloned.
			var result = new StringFormatEx
			{
				LineSpacing = LineSpacing,
				Alignment = Alignment,
				LineAlignment = LineAlignment,
				CharacterSpacing = CharacterSpacing,
				_formatFlags = this._formatFlags,
				ShrinkToFit = this.ShrinkToFit,
				TabStops = TabStops == null ? null: TabStops.ToList(),
				TextJustify = this.TextJustify,
				Trimming = Trimming,
				WrapMode = this.WrapMode,
				UprightInVerticalText = UprightInVerticalText,
			};
			return result;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		//
		// Summary:
		//     Gets a generic typographic StringFormat.
		public static StringFormatEx GetGenericTypographic => new StringFormatEx
		{
			Alignment = StringAlignmentEx.Near,
			LineAlignment = StringLineAlignmentEx.Near,
			_formatFlags = StringFormatFlagsEx.LineLimit | StringFormatFlagsEx.NoClip,
			Trimming = StringTrimmingEx.None
		};

		//
		// Summary:
		//     Gets a generic default StringFormat.
		public static StringFormatEx GetGenericDefault => new StringFormatEx
		{
			Alignment = StringAlignmentEx.Near,
			LineAlignment = StringLineAlignmentEx.Near,
			_formatFlags = 0,
			Trimming = StringTrimmingEx.Character
		};

		/// <summary>
		/// Values match the positions of the corresponding System.Drawing StringFormatFlags bits;
		/// the gaps are flags this type does not expose.
		/// </summary>
		[Flags]
		private enum StringFormatFlagsEx
		{
			DirectionRightToLeft = 1,
			DirectionVertical = 2,
			MeasureTrailingSpaces = 2048,
			LineLimit = 8192,
			NoClip = 16384
		}

		/// <summary>
		/// The float fields are truncated to int, so values like 1.2 and 1.8 hash alike; TabStops
		/// is left out, which stays consistent with Equals because equal instances still hash the
		/// same.
		/// </summary>
		public override int GetHashCode()
		{
			return (int) LineSpacing ^ ((int) Alignment << 2) ^ ((int) LineAlignment << 4) ^
				   ((int) CharacterSpacing << 6) ^ ((int) _formatFlags << 8) ^
				   ((this.ShrinkToFit ? 1 : 0) << 11) ^ ((byte) this.TextJustify << 12) ^
				   ((int) Trimming << 14) ^ ((byte) this.WrapMode << 16) ^
				   ((byte) UprightInVerticalText << 18);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is StringFormatEx stringFormat))
			{
				return false;
			}
			return Equals(stringFormat);
		}

		/// <summary>
		/// Floats are compared with ==, so NaN spacing makes an instance unequal to itself; a null
		/// other throws.
		/// </summary>
		public bool Equals(StringFormatEx other)
		{
			return LineSpacing == other.LineSpacing && Alignment == other.Alignment &&
				   LineAlignment == other.LineAlignment &&
				   CharacterSpacing == other.CharacterSpacing && _formatFlags == other._formatFlags &&
				   ShrinkToFit == other.ShrinkToFit && Equals(TabStops, other.TabStops) &&
				   this.TextJustify == other.TextJustify && Trimming == other.Trimming &&
				   this.WrapMode == other.WrapMode && UprightInVerticalText == other.UprightInVerticalText;
		}

		/// <summary>
		/// Compares tab stops element by element by leading character, type and position; the same
		/// list reference or both null count as equal, and order matters.
		/// </summary>
		private static bool Equals(IReadOnlyList<TabStop> a, IReadOnlyList<TabStop> b)
		{
			if (a == b)
				return true;
			if (a == null || b == null)
				return false;
			if (a.Count != b.Count)
				return false;
			for (int i = 0; i < a.Count; i++)
			{
				TabStop ta = a[i], tb = b[i];
				if (ta.LeadingChar != tb.LeadingChar || ta.Type != tb.Type || ta.Position != tb.Position)
					return false;
			}
			return true;
		}
		
		public override string ToString() => $"[StringFormat, FormatFlags={_formatFlags}]";
	}
}
