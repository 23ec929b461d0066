/*
 * Checks RSA SHA-256 PKCS#1 signatures over UTF-8 text against one embedded public key. It also
 * converts Base64 without its trailing '=' padding in both directions, the form that signatures
 * and license fields use.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal static class LicenseCrypto
	{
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

		public static bool VerifySign(string text, string sign)
		{
			using (var rsa = RSA.Create())
			{
				rsa.ImportParameters(PublicKey);
				return rsa.VerifyData(Encoding.UTF8.GetBytes(text), FromBase64(sign), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			}
		}

		public static string ToBase64(byte[] data)
		{
			return Convert.ToBase64String(data).TrimEnd('=');
		}

		public static byte[] FromBase64(string text)
		{
			if (string.IsNullOrEmpty(text))
				return new byte[0];

			// Padding is restored before decoding, so a 10-character string gets 2 '=' and becomes
			// 12 characters.
			if (text.Length % 4 != 0)
			{
				int padding = 4 - text.Length % 4;
				text += new string('=', padding);
			}

			return Convert.FromBase64String(text);
		}
	}
}
