using System;
using System.Security.Cryptography;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal {
    /// <summary>
    /// Verifies license signatures and converts base64 data.
    /// </summary>
    internal static class LicenseSignature {
        /// <summary>
        /// Gets public key for license data verification.
        /// </summary>
        private static RSAParameters PublicKey {
            // Must hold the same modulus and exponent as GcPublicKey, or browser and desktop
            // checks would disagree.
            get {
                return new RSAParameters {
                    Modulus = FromBase64("+US+f7+816LsJEa/Gd0daNSWKehDM7uF72OpCHfSECbjX9WlrrOxIq8kOgIVxkDfJeWmP6OwZw9Xn+VJa8Sxze7jKUopRH1awfK1p+RiQnOcmqUpi4GTUHK+6F9nSc/Y0T5H7pgDNSk8CkB/LwfaaCj0FmrEXns8fguG2l3VrCU="),
                    Exponent = FromBase64("AQAB")
                };
            }
        }

        private static RsaPublicKey GcPublicKey {
            get {
                return new RsaPublicKey {
                    Modulus = FromBase64(@"+US+f7+816LsJEa/Gd0daNSWKehDM7uF72OpCHfSECbjX9WlrrOxIq8kOgIVxkDfJeWmP6OwZw9Xn+VJa8Sxze7jKUopRH1awfK1p+RiQnOcmqUpi4GTUHK+6F9nSc/Y0T5H7pgDNSk8CkB/LwfaaCj0FmrEXns8fguG2l3VrCU="),
                    Exponent = FromBase64("AQAB")
                };
            }
        }

        /// <summary>
        /// Verifies signed value.
        /// </summary>
        /// <param name="data">Signed data.</param>
        /// <param name="sign">Sign value.</param>
        /// <returns>True if data is valid.</returns>
        public static bool VerifySign(string data, string sign) {
            // Browser and WebAssembly platforms use RsaCipher; elsewhere the platform RSA checks a
            // PKCS#1 v1.5 SHA-256 signature.
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Create("WEBASSEMBLY")) ||
                System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Create("Browser"))) {
                var rsa = new RsaCipher();
                rsa.ImportParameters(GcPublicKey);
                return rsa.VerifyData(System.Text.Encoding.UTF8.GetBytes(data), FromBase64(sign));
            }
            else {
                using (var rsa = RSA.Create()) {
                    rsa.ImportParameters(PublicKey);
                    // A sign value that is not valid base64 throws FormatException instead of
                    // returning false.
                    return rsa.VerifyData(System.Text.Encoding.UTF8.GetBytes(data), FromBase64(sign), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
        }

        /// <summary>
        /// Creates base64 encoded string from binary data.
        /// </summary>
        /// <param name="data">Binary data.</param>
        /// <returns>Base64 string.</returns>
        public static string ToBase64(byte[] data) {
            // Padding is removed here and restored by FromBase64, so the two round-trip.
            return Convert.ToBase64String(data).TrimEnd('=');
        }

        /// <summary>
        /// Converts base64 string into binary data.
        /// </summary>
        /// <param name="data">Base64 string.</param>
        /// <returns>Binary data.</returns>
        public static byte[] FromBase64(string data) {
            if (string.IsNullOrEmpty(data)) {
                return new byte[0];
            }
            // Restores the padding: a length of 10 gets "==". A length of 4n+1 gets "===" and
            // still fails to decode.
            if (data.Length % 4 != 0) {
                int rest = 4 - (data.Length % 4);
                data += new string('=', rest);
            }
            return Convert.FromBase64String(data);
        }
    }
}
