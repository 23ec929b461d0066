/*
 * String tests for link schemes: a case-insensitive prefix check for file:, res: and link: that
 * returns false on null, and a file-URI check.
 */
using System;
namespace GrapeCity.ActiveReports.Web.Internal
{
    internal static class UriStringExtensions
    {
        public static bool IsSpecialUriString(this string value)
        {
            return value?.StartsWith("file:", StringComparison.InvariantCultureIgnoreCase) == true
                || value?.StartsWith("res:", StringComparison.InvariantCultureIgnoreCase) == true
                || value?.StartsWith("link:", StringComparison.InvariantCultureIgnoreCase) == true;
        }

        public static bool IsFilePath(this string value)
        {
            // The value must be an absolute URI string, because the Uri constructor throws for
            // null, relative or malformed input.
            return new Uri(value).IsFile;
        }
    }
}
