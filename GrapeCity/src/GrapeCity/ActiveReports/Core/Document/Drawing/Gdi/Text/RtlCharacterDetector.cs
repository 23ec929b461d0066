namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text
{
	/// <summary>
	/// Tells whether text holds right-to-left characters (written from its caller, RText, which
	/// then draws the text as right-to-left): the Hebrew, Arabic, Syriac, Thaana, NKo and
	/// Samaritan blocks, the Hebrew and Arabic presentation forms, and the right-to-left
	/// supplementary blocks.
	/// </summary>
	internal static class RtlCharacterDetector
	{
		public static bool HasRTLChars(string text)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			for (int i = 0; i < text.Length; i++)
			{
				int cp = text[i];
				if (char.IsHighSurrogate(text[i]) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
					cp = char.ConvertToUtf32(text[i], text[++i]);
				if ((cp >= 0x0590 && cp <= 0x08FF) || (cp >= 0xFB1D && cp <= 0xFDFF) || (cp >= 0xFE70 && cp <= 0xFEFF)
					|| (cp >= 0x10800 && cp <= 0x10FFF) || (cp >= 0x1E800 && cp <= 0x1EFFF))
					return true;
			}
			return false;
		}
	}
}
