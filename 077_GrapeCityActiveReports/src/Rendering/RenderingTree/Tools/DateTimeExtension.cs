/*
 * Gives a date's calendar quarter and a display name for it.
 */
using System;
using System.Collections.Generic;
namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Tools
{
	public static class DateTimeExtension
	{
		private static readonly Dictionary<string, string[]> _quarterNamesMap = new Dictionary<string, string[]>
		{
			{ "en", new [] { "Q1", "Q2", "Q3", "Q4" } },
			{ "ja", new [] { "Q1", "Q2", "Q3", "Q4" } },
			{ "zh", new [] { "\u4E00\u5B63\u5EA6", "\u4E8C\u5B63\u5EA6", "\u4E09\u5B63\u5EA6", "\u56DB\u5B63\u5EA6" } }
		};

		public static string GetQuarterName(this DateTime date, System.Globalization.CultureInfo culture = null)
		{
			int quarter = GetQuarter(date);
			// Only en, ja and zh get a name from the map, taken at index quarter - 1; a null
			// culture or any other language gets the number as text, such as "3".
			if (culture != null && _quarterNamesMap.ContainsKey(culture.TwoLetterISOLanguageName))
			{
				return _quarterNamesMap[culture.TwoLetterISOLanguageName][quarter - 1];
			}
			return quarter.ToString();
		}

		public static int GetQuarter(this DateTime date)
		{
			// Integer division groups months in threes: March gives 5 / 3 = 1, April gives 6 / 3 =
			// 2, and December gives 14 / 3 = 4.
			return (date.Month + 2) / 3;
		}
	}
}
