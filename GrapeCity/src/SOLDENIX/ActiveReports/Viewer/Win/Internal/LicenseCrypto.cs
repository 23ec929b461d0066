/*
 * Verifies RSA signatures on license text with an embedded public key, using SHA-256 and PKCS#1
 * v1.5 padding over the UTF-8 bytes. The base64 helpers use unpadded base64: ToBase64 strips
 * trailing '=', and FromBase64 restores it before decoding.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	internal static class LicenseCrypto
	{
		public static bool VerifySign(string data, string signature)
		{
			using (RSA rsa = RSA.Create())
			{
				rsa.ImportParameters(LicenseCrypto.PublicKey);
				return rsa.VerifyData(Encoding.UTF8.GetBytes(data), LicenseCrypto.FromBase64(signature), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			}
		}

		public static string ToBase64(byte[] data)
		{
			return Convert.ToBase64String(data).TrimEnd(new char[]
			{
				'='
			});
		}

		public static byte[] FromBase64(string value)
		{
			// Null or empty input gives an empty array instead of reaching the decoder.
			if (string.IsNullOrEmpty(value))
			{
				return new byte[0];
			}
			// Pads the length up to a multiple of 4; for example, a 6-character value has
			// remainder 2 and gets two '=' to reach 8.
			int num = value.Length % 4;
			if (num != 0)
			{
				int num2 = 4 - num;
				value += new string('=', num2);
			}
			return Convert.FromBase64String(value);
		}

		/// <summary>
		/// A fresh parameter set is built on every access.
		/// </summary>
		private static RSAParameters PublicKey
		{
			get
			{
				return new RSAParameters
				{
					Modulus = LicenseCrypto.FromBase64("+US+f7+888BmTWe/Tk4fkEIWRbfLE3tH80IkYGgHVBmxI0GcnkGwRm4jKnDWkcWqXvJxF8TuEo3Mo+PXf8Vdff9wJHhpRP4fdzN8i+SuOuPjduKbp4VAPNT+1U4nMj/N3B1C0dfHYDo2UqZ/UvimtFv8WvwBWou8bnoG5p6QuIU="),
					Exponent = LicenseCrypto.FromBase64("AQAB")
				};
			}
		}
	}
}
