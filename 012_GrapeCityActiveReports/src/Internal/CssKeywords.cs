using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// The texts of the CSS keywords (written from the value parser's calls): a keyword's text is
	/// its eCSSKeyword name in lower case with '-' for '_'; looking up ignores case.
	/// </summary>
	internal static class CssKeywords
	{
		private static readonly Dictionary<string, eCSSKeyword> s_keywords = CreateKeywords();

		private static Dictionary<string, eCSSKeyword> CreateKeywords()
		{
			var keywords = new Dictionary<string, eCSSKeyword>(StringComparer.OrdinalIgnoreCase);
			foreach (eCSSKeyword keyword in Enum.GetValues(typeof(eCSSKeyword)))
			{
				if (eCSSKeyword.Unknown != keyword)
					keywords[GetStringValue(keyword)] = keyword;
			}
			return keywords;
		}

		/// <summary>The keyword of a text, or Unknown.</summary>
		public static eCSSKeyword LookupKeyword(string sKeyword)
		{
			eCSSKeyword keyword;
			if (sKeyword != null && s_keywords.TryGetValue(sKeyword, out keyword))
				return keyword;
			return eCSSKeyword.Unknown;
		}

		public static string GetStringValue(eCSSKeyword keyword)
		{
			return keyword.ToString().ToLowerInvariant().Replace('_', '-');
		}
	}
}
