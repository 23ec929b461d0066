internal static class KeyParser
{
    public const int KeyLength = 16;

    /// <summary>
    /// The key after the prefix, dashes removed and upper-cased; empty when the prefix differs or
    /// the rest is not 16 characters.
    /// </summary>
    public static string ExtractKey(string prefix, string input)
    {
        if (!input.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
        {
            return string.Empty;
        }
        string key = input.Substring(prefix.Length).Replace(Separator.ToString(), string.Empty);
        if (key.Length != KeyLength)
        {
            return string.Empty;
        }
        return key.ToUpperInvariant();
    }

    /// <summary>
    /// Mixes a 16-character Base32 key with the bits of a number: even bits follow the number's
    /// bit, odd bits its opposite.
    /// </summary>
    public static string MixKey(string input, int value)
    {
        if (input.Length != KeyLength)
        {
            return string.Empty;
        }
        byte[] bytes = Base32.Decode(input);
        if (bytes.Length != 10)
        {
            return string.Empty;
        }
        var key = new System.Collections.BitArray(bytes);
        var bits = new System.Collections.BitArray(new int[] { value });
        for (int i = 0; i < 80; i++)
        {
            key[i] = (i % 2) == 0
                ? key[i] ? bits[i % 20] : !bits[i % 20]
                : key[i] ? !bits[i % 20] : bits[i % 20];
        }
        byte[] mixed = new byte[10];
        key.CopyTo(mixed, 0);
        return Base32.Encode(mixed);
    }

    public static readonly char Separator = '-';
}
