using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.Export.Pdf.Settings
{
	/// <summary>Splits the document's keywords text into the metadata's keywords (as the section PDF export does).</summary>
	internal static class MetadataKeywordsExtensions
	{
		/// <summary>
		/// Keywords are separated by commas or semicolons; a quoted keyword may hold separators and loses its quotes.
		/// </summary>
		public static IEnumerable<string> ParseKeywords(this string keywords)
		{
			if (string.IsNullOrWhiteSpace(keywords))
				return Enumerable.Empty<string>();
			var regex = new Regex("(?:^|[,;]\\s*)(?<keyword>(?:[\"][^\"]+[\"])+|(?:[^,;])+)|(?:[^,;])(?:[,;]|$)");
			if (!regex.IsMatch(keywords))
				return new[] { keywords.Trim(',', ';', ' ') };
			return regex.Matches(keywords).Cast<Match>().Select(m => m.Groups["keyword"].Value.Trim().Trim('"')).Where(k => k.Length > 0).ToList();
		}
	}
}
