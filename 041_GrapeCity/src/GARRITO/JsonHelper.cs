/*
 * Pulls one value out of JSON text with a regular expression instead of a parser, matching the
 * first occurrence of a quoted key followed by either a quoted string without inner quotes or a
 * run of digits.
 */
using System;
using System.Text.RegularExpressions;

namespace GARRITO
{
    internal static class JsonHelper
    {
        /// <summary>
        /// Returns default(T) on empty input, an absent key or a failed conversion; for example,
        /// {"GP":"7"} read as int yields 7.
        /// </summary>
        internal static T GetLicenseValue<T>(string json, string name)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            var pattern = "\"" + name + "\"\\s*:\\s*(\"[^\"]*\"|\\d+)";
            var m = Regex.Match(json, pattern);
            var strValue = string.Empty;
            if (m.Success)
            {
                strValue = m.Groups[1].Value;
                // Only remove outer quotes, keep escape sequences for Regex.Unescape to handle
                strValue = strValue.Trim('"');
            }
            else
            {
                return default(T);
            }
            try
            {
                // Unescape any escaped characters before converting to target type
                strValue = Regex.Unescape(strValue);
                return (T)Convert.ChangeType(strValue, typeof(T));
            }
            catch
            {
                return default(T);
            }
        }
    }
}
