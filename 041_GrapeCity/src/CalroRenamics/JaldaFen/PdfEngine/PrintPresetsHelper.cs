using System.Collections.Generic;
using System.Globalization;

namespace CalroRenamics.JaldaFen.PdfEngine
{
	/// <summary>
	/// Written for this tree from its caller (PdfRender.WriteCatalog): turns a page range such as "1-3, 5, 9-12"
	/// into the pairs of first and last page (1-based) that the /PrintPageRange viewer preference holds.
	/// </summary>
	internal static class PrintPresetsHelper
	{
		public static IEnumerable<int> ParsePrintPageRange(string printPageRange)
		{
			var result = new List<int>();
			if (string.IsNullOrEmpty(printPageRange))
				return result;
			foreach (string part in printPageRange.Split(',', ';'))
			{
				string[] bounds = part.Split('-');
				int first, last;
				if (bounds.Length == 1 && TryParsePage(bounds[0], out first))
				{
					result.Add(first);
					result.Add(first);
				}
				else if (bounds.Length == 2 && TryParsePage(bounds[0], out first) && TryParsePage(bounds[1], out last) && first <= last)
				{
					result.Add(first);
					result.Add(last);
				}
				// Other parts are not page ranges and are left out.
			}
			return result;
		}

		private static bool TryParsePage(string text, out int page)
		{
			return int.TryParse(text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out page) && page > 0;
		}
	}
}
