namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	using System;

	/// <summary>
	/// RSA signature check with PKCS#1 v1.5 padding (RFC 8017, 8.2.2) for a SHA-256 hash, on the
	/// public-key operation of <see cref="RsaCipher"/>. Written from RsaCipher's call.
	/// </summary>
	internal static class Verification
	{
		// The DER DigestInfo prefix of SHA-256 (RFC 8017, 9.2 note 1).
		private static readonly byte[] Sha256DigestInfo =
		{
			0x30, 0x31, 0x30, 0x0d, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x01, 0x05, 0x00, 0x04, 0x20
		};

		/// <summary>
		/// True only when the signature, raised to the public exponent, is exactly
		/// 0x00 0x01 0xFF.. 0x00 DigestInfo hash for the given hash.
		/// </summary>
		public static bool Verify_v15(RsaCipher rsa, byte[] hash, byte[] signature)
		{
			int k = rsa.ModulusLength;
			if (hash == null || signature == null || signature.Length != k || hash.Length != 32)
			{
				return false;
			}
			var em = rsa.Decrypt(signature);
			var t = new byte[Sha256DigestInfo.Length + hash.Length];
			Buffer.BlockCopy(Sha256DigestInfo, 0, t, 0, Sha256DigestInfo.Length);
			Buffer.BlockCopy(hash, 0, t, Sha256DigestInfo.Length, hash.Length);
			if (em.Length != k || k < t.Length + 11)
			{
				return false;
			}
			var expected = new byte[k];
			expected[1] = 0x01;
			for (int i = 2; i < k - t.Length - 1; i++)
			{
				expected[i] = 0xFF;
			}
			Buffer.BlockCopy(t, 0, expected, k - t.Length, t.Length);
			int diff = 0;
			for (int i = 0; i < k; i++)
			{
				diff |= em[i] ^ expected[i];
			}
			return diff == 0;
		}
	}
}
