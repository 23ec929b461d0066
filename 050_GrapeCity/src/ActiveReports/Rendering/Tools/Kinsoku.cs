using System;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	/// <summary>
	/// Kinsoku Class
	/// </summary>
	public static class Kinsoku
	{
		/// <summary>
		/// Checks if char can be first char on next line.
		/// </summary>
		/// <param name="ch">The char to check.</param>
		/// <returns>True if char can be first char on next line.</returns>
#pragma warning disable S2208,S125,MA0051
		public static bool CanBeFirstCharOnNextLineJap(char ch)
		{
			// Characters that must not open a line: closing brackets, punctuation, small kana and
			// prolonged marks, in full-width and half-width forms.
			switch (ch)
			{
				case '!':
				case '\"':
				case '%':
				case ')':
				case ',':
				case '.':
				case ':':
				case ';':
				case '?':
				case ']':
				case '}':
				case '¢':
				case '°':
				case '’':
				case '‰':
				case '′':
				case '″':
				case '℃':
				case '、':
				case '。':
				case '々':
				case '〉':
				case '》':
				case '」':
				case '』':
				case '】':
				case '〕':
				case 'ぁ':
				case 'ぃ':
				case 'ぅ':
				case 'ぇ':
				case 'ぉ':
				case 'っ':
				case 'ゃ':
				case 'ゅ':
				case 'ょ':
				case 'ゎ':
				case '゛':
				case '゜':
				case 'ゝ':
				case 'ゞ':
				case 'ァ':
				case 'ィ':
				case 'ゥ':
				case 'ェ':
				case 'ォ':
				case 'ッ':
				case 'ャ':
				case 'ュ':
				case 'ョ':
				case 'ヮ':
				case 'ヵ':
				case 'ヶ':
				case '・':
				case 'ー':
				case 'ヽ':
				case 'ヾ':
				case '！':
				case '％':
				case '）':
				case '，':
				case '．':
				case '：':
				case '；':
				case '？':
				case '］':
				case '｝':
				case '｡':
				case '｣':
				case '､':
				case '･':
				case 'ｧ':
				case 'ｨ':
				case 'ｩ':
				case 'ｪ':
				case 'ｫ':
				case 'ｬ':
				case 'ｭ':
				case 'ｮ':
				case 'ｯ':
				case 'ｰ':
				case 'ﾞ':
				case 'ﾟ':
				case '￠':
					return false;
			}

			return true;
		}

		/// <summary>
		/// Checks if char can be last char on line.
		/// </summary>
		/// <param name="ch">The char to check.</param>
		/// <returns>True if char can be last char on line.</returns>
		public static bool CanBeLastCharOnLineJap(char ch)
		{
			// Opening brackets and currency signs, which must not end a line.
			switch (ch)
			{
				case '"':
				case '$':
				case '(':
				case '[':
				case '\\':
				case '{':
				case '£':
				case '¥':
				case '‘':
				case '￥':
				case '〈':
				case '《':
				case '「':
				case '『':
				case '【':
				case '〔':
				case '＄':
				case '（':
				case '［':
				case '｛':
				case '｢':
				case '￡':
					return false;
			}

			return true;
		}
#pragma warning restore S2208,S125,MA0051

		internal static int GetLineBreak(string text, int lineBreakPos)
		{
			return GetLineBreak(text, lineBreakPos, true, false);
		}

#pragma warning disable MA0051
		/// <summary>
		/// Gets the line break position for desired pos.
		/// </summary>
		/// <param name="text">The text to break.</param>
		/// <param name="lineBreakPos">The position to break on (defined by length).</param>
		/// <param name="useKinsoku">Defines if kinsoku should be used.</param>
		/// <param name="breakNotJapan">Defines if line should be broken between not-japanese chars.</param>
		/// <param name="firstInLine">Will return 0 is that is first symbol in line and not break was found.</param>
		/// <returns>The newly computed line break position.</returns>
		public static int GetLineBreak(string text, int lineBreakPos, bool useKinsoku, bool breakNotJapan, bool firstInLine = true)
		{
			// Returns a count of chars for the line, 0..text.Length.
			if (string.IsNullOrEmpty(text))
			{
				return 0;
			}
			if (lineBreakPos <= 0)
			{
				return 0;
			}
			if (lineBreakPos >= text.Length)
			{
				return text.Length;
			}

			// Walks back from the requested position to the nearest allowed break; pos stays >= 1
			// so text[pos - 1] exists.
			for (int pos = Math.Min(text.Length, lineBreakPos); pos > 0; --pos)
			{
				if (CanBreak(text, pos, useKinsoku, breakNotJapan))
				{
					return WithEndLineChars(text, pos);
				}
			}

			// No break found: the line is cut at the requested position anyway, unless firstInLine
			// is false and no newline is absorbed, in which case 0 tells the caller to move the
			// whole run to the next line.
			var endLinePos = WithEndLineChars(text, lineBreakPos);
			if (!firstInLine && endLinePos == lineBreakPos)
			{
				return 0;
			}

			return endLinePos;
		}

		/// <summary>
		/// Pulls a newline or CRLF right after the break into the current line. E.g. "ab\r\ncd" at
		/// 2 returns 4. Requires 0 &lt; lineBreakPos &lt; text.Length.
		/// </summary>
		private static int WithEndLineChars(string text, int lineBreakPos)
		{
			// Gets line break chars if needed
			if (text[lineBreakPos - 1] != '\n')
			{
				var c = text[lineBreakPos];
				if (c == '\n')
				{
					++lineBreakPos;
				}
				else if (lineBreakPos + 1 < text.Length)
				{
					var next = text[lineBreakPos + 1];
					if (c == '\r' && next == '\n')
					{
						lineBreakPos += 2;
					}
				}
			}

			return lineBreakPos;
		}

		private static bool CanBreak(string text, int lineBreakPos, bool useKinsouku, bool breakNotJapan)
		{
			char readChar = text[lineBreakPos];
			if (useKinsouku && !CanBeFirstCharOnNextLineJap(readChar))
			{
				// cannot break before this char
				return false;
			}

			char prevChar = text[lineBreakPos - 1];
			switch (prevChar)
			{
				case ',':
				case '-':
				case '.':
				case '?':
				case '\u2010':
					return true;
			}

			// A break is allowed after a Japanese char, or before one, unless kinsoku forbids that
			// char at line end.
			if (IsJapan(prevChar))
			{
				if (!useKinsouku || CanBeLastCharOnLineJap(prevChar))
				{
					return true;
				}
			}
			else if (IsJapan(readChar))
			{
				if (!useKinsouku || CanBeLastCharOnLineJap(readChar))
				{
					return true;
				}
			}
			else if (breakNotJapan)
			{
				return true;
			}

			return false;
		}

		// Checks if char is japan.
		private static bool IsJapan(char prevChar)
		{
			// Treats as Japanese anything outside '\''..'9', 'A'..U+015F and '@'; so spaces and
			// some ASCII punctuation also count.
			return (prevChar < 'A' || prevChar >= '\u0160') && (prevChar < '\'' || prevChar > '9') && prevChar != '@';
		}
#pragma warning restore MA0051
	}
}
