using System.Text.RegularExpressions;

internal static class JsonValueReader
{
    internal static T? ExtractValue<T>(string value, string key)
    {
        if (string.IsNullOrEmpty(value))
            return default(T);

        var pattern = "\"" + key + "\"" + @"\s*:\s*(\""[^\""]*\""|\d+)";
        var match = Regex.Match(value, pattern);
        var result = string.Empty;
        if (match.Success)
        {
            result = match.Groups[1].Value;
            result = result.Trim('"');
        }
        else
        {
            return default(T);
        }

        try
        {
            result = Regex.Unescape(result);
            return (T)Convert.ChangeType(result, typeof(T));
        }
        catch { return default(T); }
    }
}
