namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility
{
	/// <summary>
	/// Written for this tree from its callers (007 Gdi/Text/RText, CalroRenamics PdfFonts): tells whether text
	/// holds characters of scripts that need complex shaping (joining, reordering, stacked marks), which GDI
	/// does through Uniscribe and GDI+ does not.
	/// </summary>
	public static class GraphicsExtensions
	{
		public static bool PreferGdiRendering(this string text)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			foreach (char ch in text)
			{
				if ((ch >= '\u0590' && ch <= '\u08FF')      // Hebrew, Arabic, Syriac, Thaana, N'Ko, Samaritan, Mandaic
					|| (ch >= '\u0900' && ch <= '\u0DFF')   // Indic scripts: Devanagari to Sinhala
					|| (ch >= '\u0E00' && ch <= '\u0FFF')   // Thai, Lao, Tibetan
					|| (ch >= '\u1000' && ch <= '\u109F')   // Myanmar
					|| (ch >= '\u1780' && ch <= '\u18AF')   // Khmer, Mongolian
					|| (ch >= '\uFB1D' && ch <= '\uFDFF')   // Hebrew and Arabic presentation forms
					|| (ch >= '\uFE70' && ch <= '\uFEFF'))  // Arabic presentation forms B
				{
					return true;
				}
			}
			return false;
		}
	}
}
