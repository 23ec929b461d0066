/*
 * Checks and reshapes license key strings made of an optional leading part followed by 19 digits
 * or wildcard characters, with dashes ignored. Normalize does the checking for ActivationPayload
 * and RemoveChecksum, while GetEdition reads one digit at a fixed offset from the end.
 */
using System;

internal static class LicenseFormat {
    /// <summary>
    /// Works on the key with dashes removed and writes back only on success. With a prefix, the
    /// dash-free key must be exactly 19 characters longer than it and start with it, ignoring case.
    /// With no options the result is just the dash-free text; zeroTime replaces the third and
    /// fourth groups with wildcards, onlyOne puts dashes between the 4-4-4-4-3 groups, and either
    /// option uppercases the leading part. Example: ab1234567890123456789 with onlyOne becomes
    /// AB-1234-5678-9012-3456-789, and with zeroTime alone AB12345678********789.
    /// </summary>
    public static bool Normalize(ref string key,
        bool onlyOne = false, bool zeroTime = false, string prefix = "") {
        var k = key.Replace("-", "");
        var len = k.Length;
        if (len < 19) { return false; }

        if (!(string.IsNullOrEmpty(prefix))) {
            if (k.Length != (19 + prefix.Length)) { return false; }
            if (!k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) { return false; }
        }

        for (int i=len-19; i<len; i++) {
            if (!(char.IsDigit(k[i]) || k[i] == WildcardChar)) {
                return false;
            }
        }

        if (zeroTime || onlyOne) {
            string dashReplacer = onlyOne ? new string(SeparatorChar, 1) : "";
            string s = k.Substring(0, len - 19).ToUpperInvariant();
            string s1 = k.Substring(len - 19, 4);
            string s2 = k.Substring(len - 15, 4);
            string s3 = zeroTime ? new string(WildcardChar, 4) : k.Substring(len - 11, 4);
            string s4 = zeroTime ? new string(WildcardChar, 4) : k.Substring(len - 7, 4);
            string s5 = k.Substring(len - 3, 3);
            if (string.IsNullOrEmpty(s)) {
                k = $"{s1}{dashReplacer}{s2}{dashReplacer}{s3}{dashReplacer}{s4}{dashReplacer}{s5}";
            } else {
                k = $"{s}{dashReplacer}{s1}{dashReplacer}{s2}{dashReplacer}{s3}{dashReplacer}{s4}{dashReplacer}{s5}";
            }
        }

        key = k;

        return true;
    }

    /// <summary>
    /// Reads the third character from the end as a number: a key ending in 789 gives 7, a wildcard
    /// there gives -6. Dashes count toward the length check, since the key is not normalized first.
    /// </summary>
    public static CompletionState GetEdition(this string key) {
        if (key.Length < 19) return CompletionState.Failed;
        return (CompletionState)(key[key.Length - 3] - 48);
    }

    /// <summary>
    /// Returns the leading part before the last 19 characters. A key that fails Normalize keeps its
    /// dashes, and one shorter than 19 characters makes Substring throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static string RemoveChecksum(string key) {
        LicenseFormat.Normalize(ref key);
        return key.Substring(0, key.Length - 19);
    }

    public static readonly char WildcardChar = '*';
    public static readonly char SeparatorChar = '-';
}
