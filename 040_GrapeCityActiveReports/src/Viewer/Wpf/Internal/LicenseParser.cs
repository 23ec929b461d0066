/*
 * Pulls a single scalar value for a key out of a JSON text with a regular expression. It returns
 * the type's default on empty input, on no match or on a failed conversion.
 */
using System;
namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    internal static class LicenseParser
    {
        internal static T GetLicenseValue<T>(string json, string name)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }
            // For name GP and text {"GP":14} the group is 14. For {"E":"Pro"} it is "Pro", whose
            // quotes are trimmed below.
            var pattern = "\"" + name + "\"\\s*:\\s*(\"[^\"]*\"|\\d+)";
            var match = System.Text.RegularExpressions.Regex.Match(json, pattern);
            var value = string.Empty;
            if (match.Success)
            {
                value = match.Groups[1].Value;
                value = value.Trim('"');
            }
            else
            {
                return default;
            }
            try {
                value = System.Text.RegularExpressions.Regex.Unescape(value);
                return (T)Convert.ChangeType(value, typeof(T));
            } catch {
                return default;
            }
        }
    }
}
