/*
 * Turns an ActivationPayload into an encrypted request string chosen by its Scheme. Both schemes
 * serialize the payload, encrypt it in RSA-OAEP blocks under the public key picked by
 * LicenseCrypto.Variant, and prefix the result with the scheme name and Variant, so Variant must
 * be set before Sign is called.
 */
using System;
using System.Security.Cryptography;

internal static class ActivationSigner {
    public static string Sign(ActivationPayload payload) {
        string fileString = payload.Serialize();
        string result;
        // An unknown scheme yields an empty string rather than an exception, so callers must check
        // for it.
        switch (payload.Scheme) {
            case "A1":
                result = BuildRequestA1(fileString);
            break;
            case "A2":
                result = BuildRequestA2(fileString);
            break;
            default:
            result = string.Empty;
            break;
        }
        return result;
    }
    /// <summary>
    /// 80-byte blocks with OAEP-SHA1; OAEP caps each block at the modulus length minus twice the
    /// hash length minus two, so a larger size can make Encrypt fail.
    /// </summary>
    static string BuildRequestA1(string fileString) {
        string encryptedRSA = LicenseCrypto.RsaEncryptChunks(fileString, 80, RSAEncryptionPadding.OaepSHA1);
        return System.FormattableString.Invariant($"A1{LicenseCrypto.Variant}{encryptedRSA}");
    }

    /// <summary>
    /// OAEP-SHA256 costs 66 bytes of overhead per block, so 190-byte blocks fit only if the modulus
    /// is at least 256 bytes.
    /// </summary>
    static string BuildRequestA2(string fileString) {
        string encryptedRSA = LicenseCrypto.RsaEncryptChunks(fileString, 190, RSAEncryptionPadding.OaepSHA256);
        return System.FormattableString.Invariant($"A2{LicenseCrypto.Variant}{encryptedRSA}");
    }
}
