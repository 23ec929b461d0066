/*
 * Verifies RSA signatures over UTF-8 text against one embedded public key, and converts between
 * byte arrays and base64 with the trailing '=' padding removed. VerifySign uses RsaSigner with
 * RsaKeyParameters when the runtime reports a WebAssembly or Browser platform. Otherwise it uses
 * RSA.Create with SHA-256 and PKCS#1 v1.5 padding. Both paths decode the key parts and the
 * signature through FromBase64, so padded and unpadded input are both accepted.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace GrapeCity.ActiveReports.Win.Internal
{
    internal static class LicenseCrypto
    {
        /// <summary>
        /// Built anew on every read, so each caller gets its own parameter set; it carries the same
        /// modulus and exponent as GcPublicKey.
        /// </summary>
        private static RSAParameters PublicKey
        {
            get
            {
                return new RSAParameters
                {
                    Modulus = FromBase64("+US+f7+816LsJEa/Gd0daNSWKehDM7uF72OpCHfSECbjX9WlrrOxIq8kOgIVxkDfJeWmP6OwZw9Xn+VJa8Sxze7jKUopRH1awfK1p+RiQnOcmqUpi4GTUHK+6F9nSc/Y0T5H7pgDNSk8CkB/LwfaaCj0FmrEXns8fguG2l3VrCU="),
                    Exponent = FromBase64("AQAB")
                };
            }
        }

        private static RsaKeyParameters GcPublicKey
        {
            get
            {
                return new RsaKeyParameters()
                {
                    Modulus = FromBase64("+US+f7+816LsJEa/Gd0daNSWKehDM7uF72OpCHfSECbjX9WlrrOxIq8kOgIVxkDfJeWmP6OwZw9Xn+VJa8Sxze7jKUopRH1awfK1p+RiQnOcmqUpi4GTUHK+6F9nSc/Y0T5H7pgDNSk8CkB/LwfaaCj0FmrEXns8fguG2l3VrCU="),
                    Exponent = FromBase64("AQAB")
                };
            }
        }

        /// <summary>
        /// Returns true only when sign, given as padded or unpadded base64, is a valid signature of
        /// data's UTF-8 bytes under the embedded key.
        /// </summary>
        public static bool VerifySign(string data, string sign)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("WEBASSEMBLY")) || RuntimeInformation.IsOSPlatform(OSPlatform.Create("Browser")))
            {
                var rsa = new RsaSigner();
                rsa.ImportParameters(GcPublicKey);
                return rsa.VerifyData(Encoding.UTF8.GetBytes(data), FromBase64(sign));
            }
            else
            {
                using (var rsa = RSA.Create())
                {
                    rsa.ImportParameters(PublicKey);
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(data), FromBase64(sign), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
        }

        public static string ToBase64(byte[] bytes)
        {
            // Strips the padding, which FromBase64 later restores; for example, the bytes 0,1,2,3
            // encode to "AAECAw==" and come back as "AAECAw".
            return Convert.ToBase64String(bytes).TrimEnd('=');
        }

        public static byte[] FromBase64(string base64)
        {
            // A null or empty input yields an empty array rather than an exception.
            if (string.IsNullOrEmpty(base64))
                return new byte[0];
            // Restores the padding. A 6-character input gets 4 - 6 % 4 = 2 '=' signs and becomes 8
            // characters. A remainder of 1 gets three '=', and Convert.FromBase64String throws
            // FormatException.
            if (base64.Length % 4 != 0)
            {
                var paddingLength = 4 - base64.Length % 4;
                base64 += new string('=', paddingLength);
            }
            return Convert.FromBase64String(base64);
        }
    }
}
