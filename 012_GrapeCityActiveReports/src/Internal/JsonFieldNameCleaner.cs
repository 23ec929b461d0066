/*
 * Turns JSON field paths into identifier-safe names, so ['first name'] becomes first name, then
 * first_name; non-JSON data sources keep the name unchanged, while a null data layer still cleans.
 */
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Data;

namespace GrapeCity.ActiveReports.Internal
{
	internal class JsonFieldNameCleaner
	{
		internal static string CleanJsonFieldName(string dirtyName, ReportDataLayer dataLayer)
		{
			if (string.IsNullOrEmpty(dirtyName))
				return dirtyName;


			if (dataLayer != null)
			{
				if (!(dataLayer.DataSource is JsonDataSource))
					return dirtyName;
			}

			var clean1 = Regex.Replace(dirtyName, @"\['([^']*)'\]", "$1");
			var clean2 = Regex.Replace(clean1, @"[^a-zA-Z0-9_]", "_");
			return clean2;
		}
	}
}
