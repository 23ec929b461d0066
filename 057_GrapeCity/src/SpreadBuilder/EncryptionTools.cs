using GrapeCity.ActiveReports.Rendering.Tools;
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.SpreadBuilder.Internal;

namespace GrapeCity.SpreadBuilder
{
	/// <summary>
	/// This property is for internal use only. Do not use it in your code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class EncryptionTools
	{
		/// <summary>
		/// Verifies if the record needs to be encrypted.
		/// </summary>
		/// <param name="recordID">The tag of record.</param>
		/// <returns>True if needs encrypted.</returns>
		internal static bool IsRecordNeedEncrypt(BiffRecordID recordID)
		{
			// FilePass, InterfaceHdr and BofBiff8 are left in plain text; every other record ID,
			// known or not, is reported as needing encryption.
			if (recordID == BiffRecordID.FilePass ||
				recordID == BiffRecordID.InterfaceHdr ||
				recordID == BiffRecordID.BofBiff8)
				return false;

			return true;
		}

		/// <summary>
		/// This property is for internal use only. Do not use it in your code.
		/// </summary>
		public static void GenerateVerifier(byte[] key, out byte[] verifier, out byte[] verifierHash)
		{
			// The random verifier has the same length as the key, so a 16-byte key gives a 16-byte
			// verifier.
			verifier = PasswordEncryptor.GenerateRandomBytes(key.Length);
			verifierHash = MD5Hash(verifier);
			// One RC4 state encrypts the verifier and then its hash, so the hash is encrypted with
			// the keystream that follows the verifier's bytes; swapping the two calls changes both
			// outputs.
			Rc4Cipher rc4 = new Rc4Cipher();
			rc4.InitializeKey(key);
			verifier = rc4.ProcessBytes(verifier);
			verifierHash = rc4.ProcessBytes(verifierHash);
		}

		/// <summary>
		/// This property is for internal use only. Do not use it in your code.
		/// </summary>
		internal static byte[] MD5Hash(byte[] input)
		{
			return HashCalculator.ComputeMD5(input);
		}

		/// <summary>
		/// This property is for internal use only. Do not use it in your code.
		/// </summary>
		public static byte[] GetRC4Key(byte[] salt, string password, uint blockNo)
		{
			// The password is hashed as UTF-16LE bytes, and only the first 5 bytes of that hash
			// are used below.
			byte[] hashed = MD5Hash(System.Text.Encoding.Unicode.GetBytes(password));
			// 21 bytes = 5 password-hash bytes + a 16-byte salt; a salt longer than 16 bytes makes
			// the copy below throw.
			byte[] mergedSalt = new byte[21];
			Array.Copy(hashed, 0, mergedSalt, 0, 5);
			Array.Copy(salt, 0, mergedSalt, 5, salt.Length);
			// The 21-byte block is repeated 16 times, 336 bytes in all, before it is hashed.
			byte[] resultArray = new byte[16 * 21];

			for (int i = 0; i < 16; i++)
			{
				mergedSalt.CopyTo(resultArray, mergedSalt.Length * i);
			}

			resultArray = MD5Hash(resultArray);

			// 9 bytes = the first 5 bytes of the hash + the 4-byte block number in the machine's
			// byte order (little-endian on common platforms); for example, block 2 appends 02 00
			// 00 00.
			byte[] temp = new byte[9];
			Array.Copy(resultArray, temp, 5);
			Array.Copy(BitConverter.GetBytes(blockNo), 0, temp, 5, 4);
			return MD5Hash(temp);
		}
	}
}
