/*
 * Turns a record source into SQL: blank input gives an empty string, text starting with SELECT
 * (any case) is returned as is, and other text becomes a table query.
 */
using System;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
	internal static class RecordSourceConverter
    {
        public static string ConvertRecordSource(string recordSource)
        {
            if (string.IsNullOrWhiteSpace(recordSource)) return string.Empty;

            if (System.Text.RegularExpressions.Regex.IsMatch(recordSource, "^[\\t\\s\\r\\n]*SELECT.*",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                return recordSource;
            else return string.Format("Select * From [{0}]", recordSource.Replace("]", "]]")); //Is a table name
        }
	}
}
