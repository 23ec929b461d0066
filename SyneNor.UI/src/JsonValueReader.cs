using System.Text.RegularExpressions;

internal static class JsonValueReader
{
    /// <summary>
    /// Reads a string or number value of a key from JSON text; the type's default when the key is
    /// missing or the value does not convert.
    /// </summary>
    internal static T? ExtractJsonValue<T>(string value, string key)
    {
        if (string.IsNullOrEmpty(value))
            return default(T);

        var match = Regex.Match(value, "\"" + key + "\"" + @"\s*:\s*(\""[^\""]*\""|\d+)");
        if (!match.Success)
            return default(T);

        try
        {
            var result = Regex.Unescape(match.Groups[1].Value.Trim('"'));
            return (T)Convert.ChangeType(result, typeof(T));
        }
        catch { return default(T); }
    }
}
