/*
 * Checks license signatures against a built-in RSA public key, and converts between standard
 * Base64 and a form with its trailing padding removed.
 */
using System.Security.Cryptography;
using System.Text;
using System;
using System.Security.Cryptography.X509Certificates;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class LicenseCrypto
	{
		private
		static RSAParameters PublicKey
		{
			get
			{
				return new RSAParameters
				{
					Modulus = FromBase64(
						"+US+f7+816LsJEa/Gd0daNSWKehDM7uF72OpCHfSECbjX9WlrrOxIq8kOgIVxkDfJeWmP6OwZw9Xn+VJa8Sxze7jKUopRH1awfK1p+RiQnOcmqUpi4GTUHK+6F9nSc/Y0T5H7pgDNSk8CkB/LwfaaCj0FmrEXns8fguG2l3VrCU="),
					Exponent = FromBase64("AQAB")
				};
			}
		}

		public static bool VerifySign(string data, string sign)
		{
			using (var rsa = RSA.Create())
			{
				rsa.ImportParameters(PublicKey);
				// The data is hashed as UTF-8 bytes with SHA-256 and checked with PKCS#1 v1.5
				// padding. A wrong signature returns false, but malformed Base64 in sign makes
				// FromBase64 throw.
				return rsa.VerifyData(Encoding.UTF8.GetBytes(data), FromBase64(sign), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			}
		}

		public
		static string ToBase64(byte[] bytes)
		{
			// Trailing '=' padding is stripped; FromBase64 restores it.
			return Convert.ToBase64String(bytes).TrimEnd('=');
		}

		public
		static byte[] FromBase64(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return new byte[0];
			}

			// Padding is rebuilt to a multiple of four, so a 22-character string gets two '=' and
			// becomes 24 characters long.
			if (text.Length % 4 != 0)
			{
				var num = 4 - text.Length % 4;
				text += new string('=', num);
			}

			return Convert.FromBase64String(text);
		}

	}
}
