/*
 * Turns a request token into the string that is sent, by RSA-encrypting its signable text under
 * the current CryptoUtil.KeyVariant key and prefixing the result with the algorithm code and the
 * key variant.
 */
using System;
using System.Security.Cryptography;

/// <summary>
///     Formats request tokens.
/// </summary>
internal static class TokenFormatter
{
    /// <summary>
    ///     Formats the specified token.
    /// </summary>
    /// <param name="code">The token.</param>
    /// <returns>The formatted token.</returns>
    public static string Format(RequestToken code)
    {
        var c = code.ToSignableString();
        var rf = string.Empty;
        // "A1" encrypts 80-byte chunks with OAEP-SHA1 and "A2" encrypts 190-byte chunks with
        // OAEP-SHA256; any other algorithm returns an empty string, although the signable text has
        // already been built.
        switch (code.Algorithm)
        {
            case "A1":
                rf = FormatV2(c);
                break;
            case "A2":
                rf = FormatV4(c);
                break;
        }
        return rf;
    }

    private static string FormatV2(string code)
    {
        var cipher2 = CryptoUtil.RsaEncryptChunks(code, 80, RSAEncryptionPadding.OaepSHA1);
        // The receiver can read the algorithm and the key variant from the prefix before the
        // semicolon-separated Base32 chunks.
        return FormattableString.Invariant($"A1{CryptoUtil.KeyVariant}{cipher2}");
    }

    private static string FormatV4(string code)
    {
        var cipher2 = CryptoUtil.RsaEncryptChunks(code, 190, RSAEncryptionPadding.OaepSHA256);
        return FormattableString.Invariant($"A2{CryptoUtil.KeyVariant}{cipher2}");
    }
}
