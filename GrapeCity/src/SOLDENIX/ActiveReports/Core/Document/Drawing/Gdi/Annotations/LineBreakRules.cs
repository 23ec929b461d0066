using System;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
	internal static class LineBreakRules
	{
		/// <summary>
		/// Returns false for closing marks, small kana and prolonged-sound marks that kinsoku
		/// forbids at the start of a line.
		/// </summary>
		public static bool CanBeFirstCharOnNextLineJap(char ch)
		{
			switch (ch)
			{
				case '。':
				case '、':
				case ',':
				case ')':
				case '.':
				case '?':
				case '!':
				case ']':
				case '}':
				case ':':
				case ';':
				case '〕':
				case '‰':
				case '′':
				case '″':
				case '℃':
				case '￠':
				case '%':
				case '々':
				case 'ー':
				case 'ヽ':
				case 'ヾ':
				case 'ゝ':
				case 'ゞ':
				case '・':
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
				case 'っ':
				case 'ぁ':
				case 'ぃ':
				case 'ぅ':
				case 'ぇ':
				case 'ぉ':
				case 'ゃ':
				case 'ゅ':
				case 'ょ':
				case 'ゎ':
				case 'ヵ':
				case 'ヶ':
				case '°':
				case '"':
				case '’':
				case '〉':
				case '》':
				case '」':
				case '』':
				case '】':
				case '¢':
				case '゛':
				case '゜':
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
				case '｣':
				case '､':
				case '･':
				case 'ｰ':
				case 'ﾞ':
				case 'ﾟ':
				case 'ｧ':
				case 'ｨ':
				case 'ｩ':
				case 'ｪ':
				case 'ｫ':
				case 'ｬ':
				case 'ｭ':
				case 'ｮ':
				case 'ｯ':
				case '｡':
					return false;
			}

			return true;
		}

		/// <summary>
		/// Returns false for opening brackets and currency signs that kinsoku forbids at the end of
		/// a line.
		/// </summary>
		public static bool CanBeLastCharOnLineJap(char ch)
		{
			switch (ch)
			{
				case '£':
				case '¥':
				case '$':
				case '‘':
				case '(':
				case '{':
				case '[':
				case '\\':
				case '"':
				case '〈':
				case '《':
				case '「':
				case '『':
				case '【':
				case '〔':
				case '［':
				case '｛':
				case '｢':
				case '＄':
				case '￥':
				case '（':
				case '￡':
					return false;
			}

			return true;
		}

		internal static int GetLineBreakDefault(string text, int lineBreakPos) { return GetLineBreak(text, lineBreakPos, true, false); }
		/// <summary>
		/// get line-break position for line of text
		/// </summary>
		/// <remarks>
		/// useKinsoku and breakNotJapan should be used for Japanese texts, 
		/// these parameters consider requirements about corrections of last char in line 
		/// and first char in next line. 
		/// more info is available in Standard for JEITA, p2.44_j.escript special character 
		/// processes part of SECTION 3. Rules for Japanese line breaking opportunity
		/// </remarks>
		/// <param name="text"></param>
		/// <param name="lineBreakPos"></param>
		/// <param name="useKinsoku"></param>
		/// <param name="breakNotJapan"></param>
		/// <param name="firstInLine">Should return zero if char 
		/// between line break is not space &lt;= lineBreakPos and can't be breaked
		/// and firstInLine equals true</param>
		/// <returns></returns>
		public static int GetLineBreak(string text, int lineBreakPos, bool useKinsoku, bool breakNotJapan, bool firstInLine = true)
		{
			// Null or empty text, or a non-positive position, gives 0; a position at or past the
			// end gives text.Length.
			if (string.IsNullOrEmpty(text)) return 0;
			if (lineBreakPos <= 0) return 0;
			if (lineBreakPos >= text.Length) return text.Length;

			int lineBreak = 0;
			// Scans backward from the wanted position to the first place a break is allowed; lb
			// never reaches 0, so text[lb - 1] is always valid.
			for (int lb = Math.Min(text.Length, lineBreakPos); lb > 0; lb--)
			{
				if (IsBreakOpportunity(text, lb, useKinsoku, breakNotJapan))
				{
					return AdjustForNewLine(text, lb);
				}
			}
			// No break point was found, so the wanted position is used; with firstInLine false
			// that counts as no break and 0 is returned.
			lineBreak = AdjustForNewLine(text, lineBreakPos);
			if (!firstInLine && lineBreak == lineBreakPos) return 0;
			return lineBreak;
		}
		private static int AdjustForNewLine(string text, int position)
		{
			// The assumption that "\n" or "\r\n" is always 
			// at the end of the line was wrong. The original problem
			// was because of wrong interpretation of the GetLineBreak 
			// contract by the ReportParser when it wasn't taking into
			// account "\n" and "\r\n" breaks.

			if (text[position - 1] == '\n')
			{
				// line break is already after \n char
				return position;
			}

			// Callers pass position < text.Length, so text[position] is in range.
			int prev = text[position]; // position < text.Length in all call sites - not a problem
			if (prev == '\n')
			{
				// [(...)-END.STR] -> [(...)\n-END.STR],
				// line break after '\n'
				return position + 1;
			}
			if ((position + 1) < text.Length)
			{
				// [(text)\r-NEXT.STR] -> [warning: 'NEXT.STR' should be \n!!!]
				// [(text)\r\n-NEXT.STR] -> [(text)\r\n-NEXT.STR]
				var next = text[position + 1];
				// A lone '\r' is not treated as a line end.
				if (prev == '\r' && next == '\n')
				{
					// line break after '\r\n' sequence
					return position + 2;
				}
			}

			return position;
		}

		private static bool IsBreakOpportunity(string text, int position, bool useKinsoku, bool breakNotJapan)
		{
			// With kinsoku on, a character that may not start a line blocks the break even after a
			// space.
			char nextChar = text[position];
			if (useKinsoku && !LineBreakRules.CanBeFirstCharOnNextLineJap(nextChar))
			{
				return false;
			}
			char prevChar = text[(position - 1)];
			// A break is always allowed right after a hyphen, comma, full stop or question mark.
			if (prevChar != '-' && prevChar != '\u2010' && prevChar != ',' && prevChar != '.' && prevChar != '?')
			{
				if (LineBreakRules.IsNonWordChar(prevChar))
				{
					if (!useKinsoku || LineBreakRules.CanBeLastCharOnLineJap(prevChar))
					{
						return true;
					}
					return false;
				}
				else if (LineBreakRules.IsNonWordChar(nextChar))
				{
					if (!useKinsoku || LineBreakRules.CanBeLastCharOnLineJap(nextChar))
					{
						return true;
					}
					return false;
				}
				else if (!breakNotJapan)
				{
					return false;
				}
			}
			return true;
		}
		private static bool IsNonWordChar(char ch)
		{
			// Word characters are '@', '\'' through '9', and 'A' through code 351; everything else
			// counts as a non-word char.
			return ch != '@' && ((ch < 'A' || ch >= 352) && (ch < '\'' || ch > '9'));
		}
	}
}
