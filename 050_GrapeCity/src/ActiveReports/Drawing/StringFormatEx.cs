/*
 * Holds text layout options for string drawing. Five on/off options are packed as bits in a
 * private flags field, and the rest are plain properties. `Clone` copies every setting and gives
 * `TabStops` a new list. `Equals` compares all settings, including tab stops element by element,
 * and `GetHashCode` mixes every setting except `TabStops`. The two static factory properties build
 * a fresh instance on each access.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Drawing
{
    public sealed class StringFormatEx : ICloneable, IEquatable<StringFormatEx>
    {
        public float LineSpacing { get; set; }

        public StringAlignmentEx Alignment { get; set; }

        public StringLineAlignmentEx LineAlignment { get; set; }

        /// <summary>
        /// Backing bits for `IsVertical`, `IsRightToLeft`, `LineLimit`, `NoClip` and
        /// `MeasureTrailingSpaces`; each property sets or clears only its own bit.
        /// </summary>
        private StringFormatFlagsEx _formatFlags;
        public float CharacterSpacing { get; set; }

        public IReadOnlyList<TabStop> TabStops { get; set; }

        public TextJustify TextJustify { get; set; }

        public bool ShrinkToFit { get; set; }

        public WrapMode WrapMode { get; set; }

        public StringTrimmingEx Trimming { get; set; }
        public UprightTextMode UprightInVerticalText { get; set; }

        public bool IsVertical
        {
            get => (_formatFlags & StringFormatFlagsEx.DirectionVertical) != 0;
            // Setting ORs the bit in and clearing ANDs with its complement, so flags 0x2001 with
            // `IsVertical = true` become 0x2003 and the other bits survive.
            set
            {
                if (value)
                    _formatFlags |= StringFormatFlagsEx.DirectionVertical;
                else
                    _formatFlags &= ~StringFormatFlagsEx.DirectionVertical;
            }
        }

        public bool IsRightToLeft
        {
            get => (_formatFlags & StringFormatFlagsEx.DirectionRightToLeft) != 0;
            set
            {
                if (value)
                    _formatFlags |= StringFormatFlagsEx.DirectionRightToLeft;
                else
                    _formatFlags &= ~StringFormatFlagsEx.DirectionRightToLeft;
            }
        }

        public bool LineLimit
        {
            get => (_formatFlags & StringFormatFlagsEx.LineLimit) != 0;
            set
            {
                if (value)
                    _formatFlags |= StringFormatFlagsEx.LineLimit;
                else
                    _formatFlags &= ~StringFormatFlagsEx.LineLimit;
            }
        }

        public bool NoClip
        {
            get => (_formatFlags & StringFormatFlagsEx.NoClip) != 0;
            set
            {
                if (value)
                    _formatFlags |= StringFormatFlagsEx.NoClip;
                else
                    _formatFlags &= ~StringFormatFlagsEx.NoClip;
            }
        }

        public bool MeasureTrailingSpaces
        {
            get => (_formatFlags & StringFormatFlagsEx.MeasureTrailingSpaces) != 0;
            set
            {
                if (value)
                    _formatFlags |= StringFormatFlagsEx.MeasureTrailingSpaces;
                else
                    _formatFlags &= ~StringFormatFlagsEx.MeasureTrailingSpaces;
            }
        }

        /// <summary>
        /// Each member is a single distinct bit, so members combine with `|` and test with `&amp;`.
        /// </summary>
        [Flags]
        private enum StringFormatFlagsEx
        {
            DirectionRightToLeft = 0x0001,
            DirectionVertical = 0x0002,
            MeasureTrailingSpaces = 0x0800,
            LineLimit = 0x2000,
            NoClip = 0x4000
        }

        /// <summary>
        /// `TabStops?.ToList()` gives the clone its own list, so a null list stays null.
        /// </summary>
        public StringFormatEx Clone()
        {
            var clone = new StringFormatEx
            {
                LineSpacing = LineSpacing,
                Alignment = Alignment,
                LineAlignment = LineAlignment,
                CharacterSpacing = CharacterSpacing,
                _formatFlags = _formatFlags,
                ShrinkToFit = ShrinkToFit,
                TabStops = TabStops?.ToList(),
                TextJustify = TextJustify,
                Trimming = Trimming,
                WrapMode = WrapMode,
                UprightInVerticalText = UprightInVerticalText
            };
            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// A new instance is built on every get, so callers may change it without affecting other
        /// callers; unlisted settings keep their zero defaults.
        /// </summary>
        public static StringFormatEx GetGenericTypographic
        {
            get
            {
                return new StringFormatEx
                {
                    Alignment = StringAlignmentEx.Near,
                    LineAlignment = StringLineAlignmentEx.Near,
                    _formatFlags = StringFormatFlagsEx.LineLimit | StringFormatFlagsEx.NoClip,
                    Trimming = StringTrimmingEx.None
                };
            }
        }

        /// <summary>
        /// Same as the typographic preset except that no flags are set and trimming is by
        /// character.
        /// </summary>
        public static StringFormatEx GetGenericDefault
        {
            get
            {
                return new StringFormatEx
                {
                    Alignment = StringAlignmentEx.Near,
                    LineAlignment = StringLineAlignmentEx.Near,
                    _formatFlags = 0,
                    Trimming = StringTrimmingEx.Character
                };
            }
        }

        /// <summary>
        /// `&lt;&lt;` binds tighter than `^`, so each term is shifted and then XORed. Float values
        /// are truncated to int, so `LineSpacing` 1.2 and 1.5 both contribute 1. Leaving out
        /// `TabStops` keeps equal objects hashing equal.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)LineSpacing ^
                   (int)Alignment << 2 ^
                   (int)LineAlignment << 4 ^
                   (int)CharacterSpacing << 6
                   ^ (int)_formatFlags << 8
                   ^ (ShrinkToFit ? 1 : 0) << 11
                   ^ (int)TextJustify << 12
                   ^ (int)Trimming << 14
                   ^ (int)WrapMode << 16
                   ^ (int)UprightInVerticalText << 18;
        }

        /// <summary>
        /// `is` is false for null, so null and other types return false before the typed overload
        /// runs.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is StringFormatEx)) return false;
            return Equals((StringFormatEx)obj);
        }

        /// <summary>
        /// Expects a non-null argument, since it reads `other`'s members directly; float settings
        /// are compared exactly.
        /// </summary>
        public bool Equals(StringFormatEx other)
        {
            if (LineSpacing != other.LineSpacing) return false;
            if (Alignment != other.Alignment) return false;
            if (LineAlignment != other.LineAlignment) return false;
            if (CharacterSpacing != other.CharacterSpacing) return false;
            if (_formatFlags != other._formatFlags) return false;
            if (ShrinkToFit != other.ShrinkToFit) return false;
            if (!Equals(TabStops, other.TabStops)) return false;
            if (TextJustify != other.TextJustify) return false;
            if (Trimming != other.Trimming) return false;
            if (WrapMode != other.WrapMode) return false;
            if (UprightInVerticalText != other.UprightInVerticalText) return false;
            return true;
        }

        /// <summary>
        /// Both null, or the same list, counts as equal; only one null is unequal. Otherwise the
        /// lists must match in count and, in order, in `LeadingChar`, `Type` and `Position`.
        /// </summary>
        private static bool Equals(IReadOnlyList<TabStop> ts1, IReadOnlyList<TabStop> ts2)
        {
            if (ReferenceEquals(ts1, ts2)) return true;
            if (ts1 == null || ts2 == null) return false;
            if (ts1.Count != ts2.Count) return false;
            for (var i = 0; i < ts1.Count; i++)
            {
                var tab1 = ts1[i];
                var tab2 = ts2[i];
                if (tab1.LeadingChar != tab2.LeadingChar ||
                    tab1.Type != tab2.Type ||
                    tab1.Position != tab2.Position)
                    return false;
            }
            return true;
        }

        public override string ToString()
        {
            // Doubled braces print literal braces; only `Alignment` and the packed flags appear.
            return $"StringFormat {{Alignment={Alignment}, FormatFlags={_formatFlags}}}";
        }
    }
}
