internal static class KeyFormatter
{
    /// <summary>
    /// A key is a prefix and 19 digits or '*', dashes anywhere. zeroTime puts "****" in the third
    /// and fourth groups; withDashes regroups with dashes; either upper-cases the prefix. With a
    /// prefix given the key must be that prefix and 19 characters.
    /// </summary>
    public static bool TryNormalizeKey(ref string key, bool withDashes = false, bool zeroTime = false, string prefix = "")
    {
        var k = key.Replace("-", "");
        var len = k.Length;
        if (len < 19) { return false; }

        if (!string.IsNullOrEmpty(prefix))
        {
            if (k.Length != 19 + prefix.Length) { return false; }
            if (!k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) { return false; }
        }

        for (int i = len - 19; i < len; i++)
        {
            if (!(char.IsDigit(k[i]) || k[i] == WildcardChar))
            {
                return false;
            }
        }

        if (zeroTime || withDashes)
        {
            string dash = withDashes ? new string(SeparatorChar, 1) : "";
            string s = k.Substring(0, len - 19).ToUpperInvariant();
            string s1 = k.Substring(len - 19, 4);
            string s2 = k.Substring(len - 15, 4);
            string s3 = zeroTime ? new string(WildcardChar, 4) : k.Substring(len - 11, 4);
            string s4 = zeroTime ? new string(WildcardChar, 4) : k.Substring(len - 7, 4);
            string s5 = k.Substring(len - 3, 3);
            k = string.IsNullOrEmpty(s)
                ? $"{s1}{dash}{s2}{dash}{s3}{dash}{s4}{dash}{s5}"
                : $"{s}{dash}{s1}{dash}{s2}{dash}{s3}{dash}{s4}{dash}{s5}";
        }

        key = k;
        return true;
    }

    /// <summary>
    /// The prefix of a key, without its 19-character tail.
    /// </summary>
    public static string StripKeySuffix(string key)
    {
        TryNormalizeKey(ref key);
        return key.Substring(0, key.Length - 19);
    }

    public static readonly char WildcardChar = '*';
    public static readonly char SeparatorChar = '-';
}
