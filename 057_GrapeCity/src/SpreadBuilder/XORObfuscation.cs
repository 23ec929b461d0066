using System.Text;
using System.ComponentModel;

namespace GrapeCity.SpreadBuilder
{
	/// <summary>
	/// Defines a XOR obfuscation algoirthm. 
	/// Refers to [MS-OFFCRYPTO]-110928 section 2.3.7.2.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class XORObfuscation
	{
		/// <summary>
		/// Defines the document open password that is required to decrypt the document's content.
		/// </summary>
		public static ushort CreatePasswordVerifier1(string pwd)
		{
			// The result depends on the machine's default code page, so the same password can give
			// a different verifier on another system.
			Encoding tempEncoding = Encoding.Default;
			// The buffer allows up to 4 bytes per character; byte 0 is kept for the encoded
			// length.
			byte[] pwchars = new byte[4 * (pwd.Length) + 1];
			ushort wordLength = (ushort)tempEncoding.GetEncoder().GetBytes(
				pwd.ToCharArray(), 0, pwd.Length, pwchars, 1, true);
			// The length prefix is one byte, so lengths over 255 are truncated.
			pwchars[0] = (byte)wordLength;

			//Algorithm. Pseudo-code, adjusted slightly for getting words
			//from byte array. 
			ushort verifier = 0;
			ushort pwchar;
			// Walks from the last password byte down to the length byte at index 0, so the length
			// is mixed in last.
			for (int i = wordLength; i > -1; i--)
			{
				pwchar = pwchars[i];
				// Move the highest bit of the verifier to the lowest.
				ushort highestBit;
				// The verifier is treated as 15 bits: bit 14 wraps around to bit 0 on each shift,
				// and bit 15 is cleared.
				highestBit = 1;
				if ((verifier & 0x4000) == 0)
				{
					highestBit = 0;
				}
				verifier = (ushort)(verifier << 1);
				verifier = (ushort)(verifier & 0x7FFF);
				verifier = (ushort)(highestBit | verifier);

				verifier = (ushort)(verifier ^ pwchar);
			}

			//And finally, XOR with constant value 0xCE4B
			verifier = (ushort)(verifier ^ 0xce4b);
			return verifier;
		}
	}
}
