using System;

namespace GrapeCity.ActiveReports.Web.Tools;

/// <summary>
/// Provides extensions methods for strings.
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// Determines whether the specified value is a special Uri  (file, res or link).
    /// </summary>
    /// <param name="value">The value to examine.</param>
    /// <returns><value>true</value> if the specified value is a special Uri; otherwise, <value>false</value>.</returns>
    public static bool IsSpecialUriString(this string value)
        => value?.StartsWith("file:", StringComparison.InvariantCultureIgnoreCase) == true ||
            value?.StartsWith("res:", StringComparison.InvariantCultureIgnoreCase) == true ||
            value?.StartsWith("link:", StringComparison.InvariantCultureIgnoreCase) == true;

    /// <summary>
    /// Determines whether the specified value is the path to the file.
    /// </summary>
    /// <param name="value">The value to examine.</param>
    /// <returns><value>true</value> if the specified value is the path to the file; otherwise, <value>false</value>.</returns>
    public static bool IsFilePath(this string value) => Uri.TryCreate(value, UriKind.Absolute, out var uri) && uri.IsFile;
}
