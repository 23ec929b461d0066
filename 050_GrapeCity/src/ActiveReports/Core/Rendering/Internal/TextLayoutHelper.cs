/*
 * Static text-layout helpers that measure strings through an ITextMetricsProvider, find where a
 * line may break, and normalize whitespace before layout. FitLineToWidth finds the first break
 * candidate with GetNextSpaceIndex and measures that segment and a line height with
 * CalcStringSize. It then asks GetSplitIndex, which compares character-wrap and word-wrap
 * measurements from MeasureTextWithWrapMode. Break candidates come from GetLineBreakType and
 * IsKinsoku, which allow breaks at spaces and between two CJK characters but let the Kinsoku rules
 * veto first. The whitespace methods share a (string, bool) signature and chain
 * NormalizeLineBreaks and CollapseSpaces; apart from the read-only background-repeat table, the
 * class keeps no state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class TextLayoutHelper
	{
		/// <summary>
		/// Maps CSS background-repeat keywords to options; the comparer makes lookups
		/// case-insensitive, so "Repeat-X" matches "repeat-x".
		/// </summary>
		private static readonly Dictionary<string, BackgroundRepeatOption> BackgroundRepeatOptions;

		/// <summary>
		/// Returned by FitLineToWidth instead of a split index when the first segment is already at
		/// least as wide as the line and splitting is not allowed.
		/// </summary>
		private const int NoActionRequired = -1;

		/// <summary>
		/// Result of GetLineBreakType for one position: After means the line may end with this
		/// character, Before means it may end just before it, None means no break here.
		/// </summary>
		enum LineBreakType
		{
			None = 0,
			Before = 1,
			After = 2
		}

		/// <summary>
		/// Runs once before first use, so the table is full before ParseBackgroundRepeat reads it;
		/// Add would throw on a duplicate keyword.
		/// </summary>
		static TextLayoutHelper()
		{
			BackgroundRepeatOptions = new Dictionary<string, BackgroundRepeatOption>(StringComparer.InvariantCultureIgnoreCase);
			BackgroundRepeatOptions.Add("repeat", BackgroundRepeatOption.Repeat);
			BackgroundRepeatOptions.Add("no-repeat", BackgroundRepeatOption.NoRepeat);
			BackgroundRepeatOptions.Add("repeat-x", BackgroundRepeatOption.RepeatX);
			BackgroundRepeatOptions.Add("repeat-y", BackgroundRepeatOption.RepeatY);
		}

		/// <summary>
		/// Wraps int.Parse with the current culture; null (ArgumentNullException is an
		/// ArgumentException), non-numeric text and values beyond the Int32 range give false with
		/// result 0, and any other exception still propagates.
		/// </summary>
		public static bool TryParseInt32(string s, out int result)
		{
			try
			{
				result = int.Parse(s);
				return true;
			}
			catch (ArgumentException)
			{
				result = 0;
				return false;
			}
			catch (FormatException)
			{
				result = 0;
				return false;
			}
			catch (OverflowException)
			{
				result = 0;
				return false;
			}
		}

		/// <summary>
		/// Measures text on an unbounded box with trailing spaces counted, so "ab  " measures wider
		/// than "ab".
		/// </summary>
		public static System.Drawing.SizeF CalcStringSize(ITextMetricsProvider context, string text, FontInfo font)
		{
			StringFormatEx stringFormat = StringFormatEx.GetGenericTypographic;
			stringFormat.MeasureTrailingSpaces = true;
			TextMetrics tm = context.MeasureString(font, text, stringFormat, float.MaxValue, float.MaxValue);
			return new System.Drawing.SizeF(tm.Width, tm.Height);
		}

		/// <summary>
		/// Measures text inside a width by height box with the given wrap mode, trailing spaces not
		/// counted and word trimming; the returned Fitted and FirstSplitPosition drive
		/// GetSplitIndex.
		/// </summary>
		public static TextMetrics MeasureTextWithWrapMode(ITextMetricsProvider context, string text, FontInfo font, float width, float height, WrapMode wrapMode)
		{
			StringFormatEx sf = StringFormatEx.GetGenericTypographic;
			sf.MeasureTrailingSpaces = false;
			sf.Trimming = StringTrimmingEx.Word;
			sf.NoClip = false;
			sf.WrapMode = wrapMode;
			var tm = context.MeasureString(font, text, sf, width, height);
			return tm;
		}

		/// <summary>
		/// Returns the index of the last character that fits on the line, or -1 when word wrap fits
		/// everything. It measures with character wrap and word wrap and keeps the earlier word
		/// boundary; split positions 8 and 6 give indices 7 and 5, and 5 is returned. When nothing
		/// fits, or word wrap can only cut mid-word in text without CJK or supplementary
		/// characters, success is false and -1 is returned.
		/// </summary>
		public static int GetSplitIndex(ITextMetricsProvider context, string text, FontInfo font, float width, float height, out bool success)
		{
			success = true;
			TextMetrics tm = MeasureTextWithWrapMode(context, text, font, width, height, WrapMode.CharWrap);
			// A split position of zero means not even one character fits the box.
			if (tm.FirstSplitPosition == 0)
			{
				success = false;
				return -1;
			}
			int charSplitIndex = !tm.Fitted ? tm.FirstSplitPosition - 1 : -1;
			tm = MeasureTextWithWrapMode(context, text, font, width, height, WrapMode.WordWrap);
			int wordSplitIndex = !tm.Fitted ? tm.FirstSplitPosition - 1 : -1;
			// Equal indices at a non-space, non-newline character mean word wrap found no word
			// boundary and cut inside a word.
			if (wordSplitIndex == charSplitIndex && !tm.Fitted && !IsSpaceCharacter(text[wordSplitIndex]) && wordSplitIndex != -1 && text[wordSplitIndex] != '\r' && text[wordSplitIndex] != '\n')
			{
				int code = 0;
				// Such a cut is accepted only when the line holds a CJK or supplementary-plane
				// character, which may be broken between; a plain long word is reported as
				// unsplittable.
				text = text.Substring(0, tm.FirstSplitPosition);
				for (int i = 0; i < text.Length; i++)
				{
					code = Char.ConvertToUtf32(text, i);
					if (IsKinsoku(code) || code > 0xFFFF)
					{
						return charSplitIndex;
					}
					if (code > 0xFFFF) i++;
				}
				success = false;
				return -1;
			}
			else if (wordSplitIndex < charSplitIndex)
			{
				return wordSplitIndex;
			}
			else
			{
				return charSplitIndex;
			}
		}

		/// <summary>
		/// Null, empty and unknown keywords fall back to Repeat; "NO-REPEAT" gives NoRepeat through
		/// the case-insensitive table.
		/// </summary>
		public static BackgroundRepeatOption ParseBackgroundRepeat(string s)
		{
			BackgroundRepeatOption b;
			return string.IsNullOrEmpty(s) ? BackgroundRepeatOption.Repeat :
				BackgroundRepeatOptions.TryGetValue(s, out b) ? b : BackgroundRepeatOption.Repeat;
		}

		/// <summary>
		/// Reads the CSS text-indent of the style; a percentage is taken of rri.ChildSize.Width, so
		/// 10% of 200 gives 20, other units go through ToPoints, and an absent property gives 0.
		/// </summary>
		internal static float GetTextIndent(ICssStyleDeclaration context, ILineLayout rri)
		{
			float indent = 0;
			ICssValueBase indentValue = context.GetPropertyCssValue("text-indent");
			if (indentValue != null)
			{
				// The value is cast directly, so text-indent is expected to be a primitive value
				// here; the cast through object lets an interface value reach the concrete class.
				CssPrimitiveValue primitiveValue = (CssPrimitiveValue)(object)indentValue;
				if (primitiveValue.PrimitiveType == CssPrimitiveType.Percentage)
				{
					indent = (float)(rri.ChildSize.Width * primitiveValue.GetFloatValue(CssPrimitiveType.Percentage));
					indent /= 100; //Percent
				}
				else
				{
					indent = primitiveValue.ToPoints();
				}
			}
			return indent;
		}

		/// <summary>
		/// Returns the width of the widest break-delimited segment. Each pass cuts the text at the
		/// next break from GetNextSpaceIndex, measures that prefix and trims the rest; if the space
		/// in "ab cd" gives a Before break at index 1, "ab" is measured first and then "cd" as the
		/// final remainder.
		/// </summary>
		internal static float MeasureMaxLineWidth(ITextMetricsProvider tmp, string text, FontInfo fntInfo)
		{
			float maxWordWidth = 0;
			text = text.Trim();
			bool foundSpace;
			// GetNextSpaceIndex returns the last index of the segment, so adding one gives its
			// length; with no break it returns -2.
			int index = GetNextSpaceIndex(0, text, out foundSpace) + 1;
			if (!foundSpace)
			{
				if (text.Length == 0)
				{
					return maxWordWidth;
				}
				index = text.Length;
				foundSpace = true;
			}
			while (foundSpace && index > 0 && index <= text.Length)
			{
				string word = text.Substring(0, index);
				maxWordWidth = Math.Max(maxWordWidth, TextLayoutHelper.CalcStringSize(tmp, word, fntInfo).Width);
				text = text.Remove(0, index);
				text = text.Trim();
				if (text.Length == 0)
				{
					break;
				}
				index = GetNextSpaceIndex(0, text, out foundSpace) + 1;
				// -1 here comes from the -2 no-break result; the remainder is measured as the last
				// segment and the loop then ends because foundSpace is false.
				if (index == -1)
				{
					maxWordWidth = Math.Max(maxWordWidth, TextLayoutHelper.CalcStringSize(tmp, text, fntInfo).Width);
				}
			}

			return maxWordWidth;
		}

		/// <summary>
		/// Puts a single "\n" at each position found by FindNextNewline and trims spaces and tabs
		/// on both sides, so "a  \n\t b" becomes "a\nb"; a '\r' is not trimmed, so "a \r\n b"
		/// becomes "a \r\nb".
		/// </summary>
		internal static string NormalizeLineBreaks(string s)
		{
			int i = 0;
			while ((i = FindNextNewline(i, s)) != -1)
			{
				if (i + 1 > s.Length) break;

				string leftS = s.Substring(0, i);
				leftS = leftS.TrimEnd(new char[] { ' ', '\t' });
				string rightS = s.Substring(i + 1);
				rightS = rightS.TrimStart(new char[] { ' ', '\t' });
				s = leftS + "\n" + rightS;
				// Resuming just past the inserted newline keeps the search from finding the same
				// break again and looping.
				i = leftS.Length + 1;
			}
			return s;
		}


		/// <summary>
		/// Reduces each run of ' ' to one space; only U+0020 counts, so tabs and other separators
		/// are kept, and "  a   b" becomes " a b". The first character is always kept.
		/// </summary>
		internal static string CollapseSpaces(string s)
		{
			var buffer = new StringBuilder(s.Length);
			bool previousCharWasSpace = true;
			for (int k = 0; k < s.Length; ++k)
			{
				char c = s[k];
				bool spaceFound = c == ' ';
				if (k == 0 || spaceFound == false || previousCharWasSpace == false)
				{
					buffer.Append(c);
				}
				previousCharWasSpace = spaceFound;
			}
			return buffer.ToString();
		}


		/// <summary>
		/// Finds where the first line of text should end within width: it measures the first
		/// segment after leading spaces and a line height, then passes them to GetSplitIndex, whose
		/// success flag comes back in foundLineBreak. text is by ref because lone CR and LF may be
		/// removed from it.
		/// </summary>
		internal static int FitLineToWidth(ITextMetricsProvider tmp, ref string text, float width, FontInfo fntInfo, bool noSplit, out bool foundLineBreak)
		{
			foundLineBreak = false;
			// Without the platform newline sequence, stray CR and LF characters are dropped rather
			// than kept as breaks.
			if (!text.Contains(System.Environment.NewLine))
			{
				text = text.Replace("\r", "");
				text = text.Replace("\n", "");
			}
			int startPosition = 0;
			while (startPosition < text.Length && IsSpaceCharacter(text[startPosition]))
				startPosition++;
			int breakPosition = GetNextSpaceIndex(startPosition, text, out foundLineBreak);
			if (!foundLineBreak)
			{
				breakPosition = text.Length - 1;
			}
			string lineSeg = text.Substring(0, breakPosition + 1);
			bool isCJKOrAsciiSymbol = false;
			// A segment that is a single CJK character is replaced by the whole text, and the
			// noSplit shortcut below is skipped for it.
			if (lineSeg.Length == 1 && IsKinsoku(char.ConvertToUtf32(lineSeg, 0)))
			{
				lineSeg = text;
				isCJKOrAsciiSymbol = true;
			}
			System.Drawing.SizeF segSize = CalcStringSize(tmp, lineSeg, fntInfo);
			float maxLineHeight = segSize.Height;
			// The height passed on is the taller of segment and whole text for one-line text, or
			// the height of the first non-empty line when the text holds CR or LF.
			if (lineSeg != text)
			{
				if (!text.Contains("\n") && !text.Contains("\r"))
				{
					maxLineHeight = Math.Max(maxLineHeight, CalcStringSize(tmp, text, fntInfo).Height);
				}
				else
				{
					char[] endRows = new char[] { '\r', '\n' };
					string[] lines = text.Split(endRows, StringSplitOptions.RemoveEmptyEntries);
					maxLineHeight = CalcStringSize(tmp, lines[0], fntInfo).Height;
				}
			}
			if (!isCJKOrAsciiSymbol && segSize.Width >= width && noSplit)
			{
				foundLineBreak = false;
				return NoActionRequired;
			}
			return GetSplitIndex(tmp, text, fntInfo, width, maxLineHeight, out foundLineBreak);
		}

		/// <summary>
		/// Copies position, float, visibility and display state from sItem onto bItem, then calls
		/// PrepareToLayout last so it runs with the copied values.
		/// </summary>
		internal static void CopyLayoutState(TextBox2 bItem, TextBox2 sItem)
		{
			bItem.IsVisible = sItem.IsVisible;
			bItem.BidiOverride = sItem.BidiOverride;
			bItem.ChildIndex = sItem.ChildIndex;
			bItem.Baseline = sItem.Baseline;
			bItem.ClearSide = sItem.ClearSide;
			bItem.FloatSide = sItem.FloatSide;
			bItem.IsFloated = sItem.IsFloated;
			bItem.IsPositioned = sItem.IsPositioned;
			bItem.Location = sItem.Location;
			bItem.PseudoState = sItem.PseudoState;
			bItem.DisplayType = sItem.DisplayType;
			bItem.PrepareToLayout();
		}

		/// <summary>
		/// Returns the length of the first segment, or the whole length when there is no break; a
		/// Before break at a space in position 2 gives 2, excluding the space, and an After break
		/// at position 2 gives 3.
		/// </summary>
		internal static int GetFirstLineLength(string segment, out bool foundLineBreak)
		{
			int index = GetNextSpaceIndex(0, segment, out foundLineBreak) + 1;
			if (!foundLineBreak)
			{
				return segment.Length;
			}
			return index;
		}

		/// <summary>
		/// Scans from i and returns the index of the last character before the first break, or -2
		/// when there is none or i is past the end, so callers adding one get -1. lastSurrogate is
		/// the offset from i, advanced by two over a surrogate pair. Each position but the last
		/// goes to GetLineBreakType, which needs a following character.
		/// </summary>
		private static int GetNextSpaceIndex(int i, string text, out bool foundSpace)
		{
			foundSpace = false;
			int lastSurrogate = 0;
			if (i >= text.Length)
			{
				return -2;
			}
			for (; i + lastSurrogate < text.Length; )
			{
				char t = text[i + lastSurrogate];
                if (i + lastSurrogate + 1 < text.Length)
                {
					LineBreakType lineBreak = GetLineBreakType(text, i + lastSurrogate);
					if (lineBreak == LineBreakType.After)
					{
						foundSpace = true;
						return i + lastSurrogate; // We'll break before the next character
					}
					if (lineBreak == LineBreakType.Before)
					{
						foundSpace = true;
						return i + lastSurrogate - 1; // We'll break before this character
					}
					if (char.IsSurrogatePair(text, i + lastSurrogate))
					{
						lastSurrogate++;
					}
					lastSurrogate++;
                }
				else
				{
					// The final character has no successor for the Kinsoku checks, so only a
					// trailing space counts, ending the segment just before it.
					if (IsSpaceCharacter(t))
					{
						foundSpace = true;
						return i + lastSurrogate - 1;
					}
					lastSurrogate++;
				}
			}
			return -2;
		}

		/// <summary>
		/// True only for the Unicode SpaceSeparator category, such as U+0020, U+00A0 and U+3000;
		/// tab, CR and LF are control characters and give false.
		/// </summary>
		internal static bool IsSpaceCharacter(char ch)
		{
			var cat = char.GetUnicodeCategory(ch);
			if (cat == UnicodeCategory.SpaceSeparator)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Decides whether a break is allowed at position i, which must have a character after it;
		/// a surrogate pair at i never gives a break. The Kinsoku checks run first, so they can
		/// veto a break the ideograph and space rules would allow.
		/// </summary>
		private static LineBreakType GetLineBreakType(string text, int i)
		{
			if (char.IsSurrogatePair(text, i)) return LineBreakType.None;
			char t = text[i];

			// No lines starting with these
			if (!Kinsoku.CanBeFirstCharOnNextLineJap(text[i + 1])) return LineBreakType.None;
			if (!Kinsoku.CanBeLastCharOnLineJap(t)) return LineBreakType.None;

			// Break after two Chinese/Japanese ideographs in a row
			if (IsKinsoku(char.ConvertToUtf32(text, i)) && IsKinsoku(char.ConvertToUtf32(text, i + 1))) return LineBreakType.After;

			// The line can end on a space but not break on a space
			if (!IsSpaceCharacter(t)) return LineBreakType.None;
			return LineBreakType.Before;
		}

		/// <summary>
		/// Tests whether a code point falls in the CJK ranges below, rejecting anything outside
		/// 0x2E80 to 0x2FA1D first. Code points from 0x3001 to 0x3041, such as 0x3002, match no
		/// range and give false, as do the small kana listed in the switches.
		/// </summary>
		private static bool IsKinsoku(int code)
		{
			if (code < 0x2E80 || code > 0x2FA1D)
				return false;
			// CJK radicals, symbols and punctuation up to the ideographic space
			if (code <= 0x3000)
				return true;

			// Hiragana, small kana excluded
			if (code >= 0x3042 && code <= 0x3094) {
				switch (code)
				{
					case 0x3043: case 0x3045: case 0x3047: case 0x3049:
					case 0x3063: case 0x3083: case 0x3085: case 0x3087: case 0x308e:
						return false;
					default:
						return true;
				}
			}
			// Katakana, small kana excluded
			if (code >= 0x30a2 && code <= 0x30fa) {
				switch (code)
				{
					case 0x30a3: case 0x30a5: case 0x30a7: case 0x30a9:
					case 0x30c3: case 0x30e3: case 0x30e5: case 0x30e7: case 0x30ee:
					case 0x30f5: case 0x30f6:
						return false;
					default:
						return true;
				}
			}
			return	(code >= 0x3400 && code <= 0x4dbf) || // CJK Extension A
					(code >= 0x4e00 && code <= 0x9faf) || // CJK
					(code >= 0xf900 && code <= 0xfaff) || // CJK Compatibility Ideographs
					(code >= 0xa000 && code <= 0xa4cf) ||
					(code >= 0xfe62 && code <= 0xfe66) ||
					(code >= 0xff10 && code <= 0xff19) || // [Ja] Full width digits (for example 10.0)
					(code >= 0x020000 && code <= 0x02a6d6) || // CJK Extension B
					(code >= 0x02f800 && code <= 0x02fa1d);   // CJK Compatibility Supplement
		}

		/// <summary>
		/// Returns the earlier of the next "\r\n" and the next backslash-A pair at or after i, or
		/// -1 when neither occurs or i is at or past the end.
		/// </summary>
		internal static int FindNextLineEnd(int i, string text)
		{
			if (i >= text.Length)
			{
				return -1;
			}
			int nextRTLSeparator = text.IndexOf("\\A", i);
			int nextNewLine = text.IndexOf("\r\n", i);
			if (nextNewLine == -1)
			{
				return nextRTLSeparator;
			}
			if (nextRTLSeparator == -1)
			{
				return nextNewLine;
			}
			return Math.Min(nextNewLine, nextRTLSeparator);
		}

		/// <summary>
		/// Same search as FindNextLineEnd but matching a single '\n', so a "\r\n" pair is found at
		/// its '\n'.
		/// </summary>
		internal static int FindNextNewline(int i, string text)
		{
			if (i >= text.Length)
			{
				return -1;
			}
			int nextRTLSeparator = text.IndexOf("\\A", i);
			int nextNewLine = text.IndexOf("\n", i);
			if (nextRTLSeparator == -1)
			{
				return nextNewLine;
			}
			if (nextNewLine == -1)
			{
				return nextRTLSeparator;
			}
			return Math.Min(nextNewLine, nextRTLSeparator);
		}

		/// <summary>
		/// Converts the given text to the format expected by the layout/rendering engine.
		/// </summary>
		/// <param name="text">The text to convert.</param>
		/// <param name="isLastChunk">Indicates if the text is the last part of a chunk.</param>
		/// <returns>The converted text.</returns>
		internal static string NormalizeWhitespace(string text, bool isLastChunk)
		{
			// Line breaks are tidied first so spaces beside them are trimmed before every CR, LF
			// and tab becomes a space; "a \n\tb" ends as "a b".
			text = NormalizeLineBreaks(text);
			text = text.Replace("\r", " ");
			text = text.Replace("\n", " ");
			text = text.Replace("\t", " ");
			text = CollapseSpaces(text);
			// For the last chunk leading spaces are removed; after CollapseSpaces there is at most
			// one.
			if (isLastChunk)
			{
				text = text.TrimStart(' ');
			}
			return text;
		}

		/// <summary>
		/// Converts the given text to the format expected by the layout/rendering engine.
		/// </summary>
		/// <param name="text">The text to convert.</param>
		/// <param name="isLastChunk">Indicates if the text is the last part of a chunk.</param>
		/// <returns>The converted text.</returns>
		internal static string PreserveText(string text, bool isLastChunk)
		{
			// Returns text unchanged; isLastChunk is not used.
			return text;
		}

		/// <summary>
		/// Converts the given text to the format expected by the layout/rendering engine.
		/// </summary>
		/// <param name="text">The text to convert.</param>
		/// <param name="isLastChunk">Indicates if the text is the last part of a chunk.</param>
		/// <returns>The converted text.</returns>
		internal static string NormalizeWhitespaceKeepNewlines(string text, bool isLastChunk)
		{
			// Unlike NormalizeWhitespace, CR and LF survive here and only tabs become spaces
			// before collapsing; "a\t\tb" becomes "a b".
			text = NormalizeLineBreaks(text);
			text = text.Replace("\t", " ");
			text = CollapseSpaces(text);
			if (isLastChunk)
			{
				text = text.TrimStart(' ');
			}
			return text;
		}

		/// <summary>
		/// Converts the given text to the format expected by the layout/rendering engine.
		/// </summary>
		/// <param name="text">The text to convert.</param>
		/// <param name="isLastChunk">Indicates if the text is the last part of a chunk.</param>
		/// <returns>The converted text.</returns>
		internal static string PreserveTextUnchanged(string text, bool isLastChunk)
		{
			// Returns text unchanged; isLastChunk is not used.
			return text;
		}

		/// <summary>
		/// Converts the given text to the format expected by the layout/rendering engine.
		/// </summary>
		/// <param name="text">The text to convert.</param>
		/// <param name="isLastChunk">Indicates if the text is the last part of a chunk.</param>
		/// <returns>The converted text.</returns>
		internal static string NormalizeWhitespaceCollapsed(string text, bool isLastChunk)
		{
			// Runs the same steps as NormalizeWhitespace, so both give the same output for any
			// input.
			text = NormalizeLineBreaks(text);
			text = text.Replace("\r", " ");
			text = text.Replace("\n", " ");
			text = text.Replace("\t", " ");
			text = CollapseSpaces(text);
			if (isLastChunk)
			{
				text = text.TrimStart(' ');
			}
			return text;
		}

		/// <summary>
		/// Returns the index of the first soft hyphen, U+00AD, or -1 when there is none.
		/// </summary>
		internal static int FindSoftHyphen(string s)
		{
			return s.IndexOf('\xAD');
		}
	}
}
