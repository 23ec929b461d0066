using System;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	internal struct UnicodeStringWriter
	{
		#region "Methods"

		/// <summary>
		/// Writes the character count of the string followed by its length-prefixed Unicode bytes.
		/// </summary>
		/// <param name="theString">The string to write</param>
		/// <param name="writer">The binary writer to use to write</param>
		internal static void WriteString(string theString, System.IO.BinaryWriter writer)
		{
			// A 4-byte character count is written before the 2-byte count that GetStringBytes
			// already includes.
			writer.Write(theString.Length);
			writer.Write(GetStringBytes(theString));
		}

		/// <summary>
		/// Returns the 2-byte length, the wide-char flag and the Unicode bytes of the given string.
		/// </summary>
		/// <returns>Byte array of the string data</returns>
		internal static byte[] GetStringBytes(string theString)
		{
			// The length is cast to UInt16, so strings longer than 65535 characters wrap.
			// BitConverter writes it in machine byte order.
			byte[] bytes = BitConverter.GetBytes((UInt16)theString.Length);
			byte[] stringBytes = System.Text.Encoding.Unicode.GetBytes(theString);

			// put it all together

			byte theFlag = 0;
			theFlag |= 1; // widechar
			// The layout is 2 bytes of length, 1 flag byte, then the UTF-16 text. For "ab" this is
			// 2 + 1 + 4 = 7 bytes.
			byte[] theCachedString = new byte[stringBytes.Length + 2 + 1];
			theCachedString[0] = bytes[0];
			theCachedString[1] = bytes[1];
			theCachedString[2] = theFlag;
			stringBytes.CopyTo(theCachedString, 3);

			return theCachedString;
		}

		/// <summary>
		/// Tells you how long the array returned by <see cref="GetStringBytes" /> will be when passed theString.
		/// </summary>
		/// <param name="theString"></param>
		/// <returns></returns>
		internal static int GetStringSize(string theString)
		{
			if (null == theString) throw new ArgumentNullException("theString");

			// the Unicode bytes + the flag + the length
			return System.Text.Encoding.Unicode.GetByteCount(theString) + 1 + 2;
		}
		#endregion
	}
}
