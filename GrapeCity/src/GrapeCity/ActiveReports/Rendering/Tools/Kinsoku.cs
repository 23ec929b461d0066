using System;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	/// <summary>
	/// Definition od kinsoku tables to word wrap chars in Japan.
	/// </summary>
	public static class Kinsoku
	{
		private const string NotFirstChars =
			"!\"%),.:;?]}" +
			"¢°’‰′″℃、。々〉》」』】〕ぁぃぅぇぉっ" +
			"￠ゃゅょゎ゛゜ゝゞァィゥェォッャュョヮヵヶ・ーヽヾ" +
			"！％），．：；？］｝｡｣､･ｧｨｩｪｫｬｭｮｯｰﾞﾟ";

		private const string NotLastChars =
			"\"$([\\{£¥‘" +
			"￥〈《「『【〔＄（［｛｢￡";

		/// <summary>
		/// Checks if <paramref name="ch"/> can be the first char on next string.
		/// </summary>
		/// <param name="ch">Char for test</param>
		/// <returns>True if char can be on next line.</returns>
		public static bool CanBeFirstCharOnNextLineJap(char ch)
		{
			return NotFirstChars.IndexOf(ch) < 0;
		}

		/// <summary>
		/// Checks if char can be the last on current line.
		/// </summary>
		/// <param name="ch">Char to test.</param>
		/// <returns>False if char can't be the last on current line.</returns>
		public static bool CanBeLastCharOnLineJap(char ch)
		{
			return NotLastChars.IndexOf(ch) < 0;
		}

		internal static int GetLineBreak(string str, int LineBreakPos)
		{
			return GetLineBreak(str, LineBreakPos, true, false);
		}

		/// <summary>
		/// Checks if break should be made in specified position.
		/// </summary>
		/// <param name="text">The text to check break.</param>
		/// <param name="lineBreakPos">The position where break should be made.</param>
		/// <param name="useKinsoku">if set to <c>true</c> uses Kinsoku set of that should be distinguished from non Japanese text.</param>
		/// <param name="breakNotJapan">if set to <c>true</c> makes break even if no one of symbols is Japanese.</param>
		/// <param name="firstInLine">if set to <c>true</c> determines that this is a first break on the line.</param>
		/// <returns>Position where break may be made.</returns>
		public static int GetLineBreak(string text, int lineBreakPos, bool useKinsoku, bool breakNotJapan, bool firstInLine = true)
		{
			if (string.IsNullOrEmpty(text))
				return 0;
			if (lineBreakPos <= 0)
				return 0;
			if (lineBreakPos >= text.Length)
				return text.Length;
			// Walks back from the requested position to find the nearest allowed break. Position 0
			// is never tried.
			for (int index1 = Math.Min(text.Length, lineBreakPos); index1 > 0; --index1)
			{
				if (CanBreak(text, index1, useKinsoku, breakNotJapan))
				{
					int index2 = WithEndLineChars(text, index1);
					return index2;
				}
			}
			// No break point was found, so the text is forced to break at the requested position.
			int result = WithEndLineChars(text, lineBreakPos);
			// For a later break on the line, a forced break with no newline to absorb returns 0 so
			// the caller can wrap the whole segment instead.
			if (!firstInLine && result == lineBreakPos)
				return 0;
			return result;
		}

		/// <summary>
		/// Moves the break past a newline that follows it (\n or \r\n) so the line ending stays on
		/// the current line. Expects 0 &lt; pos &lt; str.Length.
		/// </summary>
		private static int WithEndLineChars(string str, int pos)
		{
			if (str[pos - 1] == '\n')
				return pos;
			char ch = str[pos];
			switch (ch)
			{
				case '\n':
					++pos;
					break;
				case '\r':
					// A lone \r, or a \r at the end of the string, leaves the position unchanged.
					if (pos + 1 < str.Length)
					{
						char curNext = str[pos + 1];
						if (curNext == '\n')
							pos += 2;
						break;
					}
					break;
			}
			return pos;
		}

		private static bool CanBreak(string str, int pos, bool useKinsoku, bool breakNotJapan)
		{
			// CanBreak is only called with 0 < pos < str.Length, so both indexes are in range.
			char cur = str[pos];
			if (useKinsoku && !CanBeFirstCharOnNextLineJap(cur))
				return false;
			char prev = str[pos - 1];
			switch (prev)
			{
				// ASCII comma, period, question mark, hyphen and U+2010 hyphen allow a break after
				// them, whatever follows.
				case ',':
				case '-':
				case '.':
				case '?':
				case '‐':
					return true;
				default:
					if (IsJapan(prev))
					{
						if (!useKinsoku || CanBeLastCharOnLineJap(prev))
							return true;
					}
					else if (IsJapan(cur))
					{
						// The check tests whether cur may end a line even though cur starts the
						// next one.
						if (!useKinsoku || CanBeLastCharOnLineJap(cur))
							return true;
					}
					else if (breakNotJapan)
						return true;
					return false;
			}
		}

		/// <summary>
		/// Counts as Japanese anything outside '@', 'A' through U+015F, and apostrophe through '9'.
		/// So spaces and some ASCII punctuation also count.
		/// </summary>
		private static bool IsJapan(char ch)
		{
			if (ch == '@')
				return false;
			if (ch >= 'A' && ch < 352)
				return false;
			return ch < '\'' || ch > '9';
		}
	}
}
