namespace CalroRenamics.JaldaFen.PdfEngine
{
	/// <summary>
	/// Written for this tree from its callers (PdfFonts, TtfFontEmbedding, Type1Fonts): the Windows-1252
	/// (WinAnsi) code page that single-byte PDF text uses. Codes 0x00-0x7F and 0xA0-0xFF are the same as in
	/// Unicode; the table holds 0x80-0x9F (0 marks the five unassigned codes).
	/// </summary>
	internal static class Win1252
	{
		private static readonly char[] _c1 =
		{
			'\u20AC', '\0', '\u201A', '\u0192', '\u201E', '\u2026', '\u2020', '\u2021', '\u02C6', '\u2030', '\u0160', '\u2039', '\u0152', '\0', '\u017D', '\0',
			'\0', '\u2018', '\u2019', '\u201C', '\u201D', '\u2022', '\u2013', '\u2014', '\u02DC', '\u2122', '\u0161', '\u203A', '\u0153', '\0', '\u017E', '\u0178'
		};

		/// <summary>The Unicode character of each code 0-255, or 0 for an unassigned code.</summary>
		public static char[] GetWin1252Chars()
		{
			var chars = new char[256];
			for (int i = 0; i < 256; i++)
				chars[i] = i >= 0x80 && i < 0xA0 ? _c1[i - 0x80] : (char)i;
			return chars;
		}

		/// <summary>The code of a character, or -1 if the code page has none.</summary>
		public static int Win1252Encode(char ch)
		{
			if (ch < 0x80 || (ch >= 0xA0 && ch <= 0xFF))
				return ch;
			int index = System.Array.IndexOf(_c1, ch);
			return ch != '\0' && index >= 0 ? index + 0x80 : -1;
		}

		/// <summary>Encodes text; characters without a code become '?'.</summary>
		public static byte[] GetBytes(string text)
		{
			var bytes = new byte[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				int code = Win1252Encode(text[i]);
				bytes[i] = (byte)(code < 0 ? '?' : code);
			}
			return bytes;
		}

		/// <summary>Decodes bytes; an unassigned code gives the C1 control character of the same value.</summary>
		public static string GetString(byte[] bytes)
		{
			var chars = new char[bytes.Length];
			for (int i = 0; i < bytes.Length; i++)
			{
				byte b = bytes[i];
				char ch = b >= 0x80 && b < 0xA0 ? _c1[b - 0x80] : (char)b;
				chars[i] = ch == '\0' && b != 0 ? (char)b : ch;
			}
			return new string(chars);
		}
	}
}
