using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Drawing.Core;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Page.Generation
{
	/// <summary>
	/// Written from its caller (<see cref="PdfGenerator"/>): the font family names of the NeverEmbedFonts
	/// setting, a list separated by semicolons or commas ("Arial; Tahoma").
	/// </summary>
	internal static class NeverEmbedFontParser
	{
		public static IEnumerable<string> ParseNeverEmbedFonts(string neverEmbedFonts, IFontsFactory fonts)
		{
			if (string.IsNullOrWhiteSpace(neverEmbedFonts))
				return Enumerable.Empty<string>();
			return neverEmbedFonts.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(n => n.Trim()).Where(n => n.Length > 0);
		}
	}
}
