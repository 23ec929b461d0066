/*
 * Byte-level encoding checks on seekable streams: one validates the rest of a stream as UTF-8
 * sequence structure, and the other compares the first bytes with the UTF-16, UTF-8 and UTF-32
 * preambles. Both put the stream position back before returning.
 */
using System;
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.VisualStudio.Tools;

public class EncodingHelper
{
	/// <summary>
	/// Checks, if input stream encoding is UTF-8 without BOM
	/// </summary>
	/// <param name="stream">Input stream</param>
	/// <returns>True, is UTF-8 else false</returns>
	public static bool IsUTF8Encoding(Stream stream)
	{
		// byteLength is the number of bytes in the current sequence still to be consumed, counting
		// the one just read; a value of 1 means the scan is between characters.
		int byteLength = 1;
		long position = stream.Position;

		try
		{
			int readedByteInt;
			while ((readedByteInt = stream.ReadByte()) >= 0)
			{
				var readedByte = (byte)readedByteInt;
				if (byteLength == 1)
				{
					if (readedByte < 0x80)
					{
						continue;
					}

					// Counts the leading 1 bits after the first: 0xE2 shifts to 0xC4, then to
					// 0x88, before a clear top bit appears, giving byteLength 3, so two
					// continuation bytes must follow.
					while (((readedByte = (byte)(readedByte << 1)) & 0x80) != 0)
					{
						byteLength++;
					}

					// A 10xxxxxx byte in lead position leaves byteLength at 1, and 0xFF counts up
					// to 8; both are rejected.
					if (byteLength == 1 || byteLength > 6)
					{
						return false;
					}
				}
				else
				{
					// A continuation byte must match the 10xxxxxx pattern; any other byte rejects
					// the stream.
					if ((readedByte & 0x80) == 0 || (readedByte << 1 & 0x80) != 0)
					{
						return false;
					}

					byteLength--;
				}
			}

			// Returns true for empty or ASCII-only data, and false when the stream ends in the
			// middle of a sequence.
			return byteLength <= 1;
		}
		finally
		{
			stream.Position = position;
		}
	}

	/// <summary>
	/// Check is File BOM Exist
	/// </summary>
	/// <returns>Is UTF File BOM Exist</returns>
	public static bool IsFileBOMExist(Stream stream)
	{
		long position = stream.Position;
		using (var reader = new BinaryReader( stream, Encoding.Default, true))
		{
			var preamble = reader.ReadBytes( 4); //Max BOM bytes
			stream.Position = position;
			return IsArrayBOMExist(preamble, out _);
		}
	}

	/// <summary>
	/// Check is Array BOM Exist
	/// </summary>
	/// <returns>Is Array BOM Exist</returns>
	private static bool IsArrayBOMExist(byte[] preamble, out Encoding encoding)
	{
		encoding = Encoding.Default;
		var unicodePreamble = Encoding.Unicode.GetPreamble();
		var utf8Preamble = Encoding.UTF8.GetPreamble();
		var utf32Preamble = Encoding.UTF32.GetPreamble();

		if (preamble.Length >= 2)
		{
			// UTF-16 is tested first, in either byte order, so FF FE 00 00 matches here as
			// Encoding.Unicode before the UTF-32 test is reached.
			if ((preamble[0] == unicodePreamble[0] && preamble[1] == unicodePreamble[1]) ||
				(preamble[0] == unicodePreamble[1] && preamble[1] == unicodePreamble[0]))
			{
				encoding = Encoding.Unicode;
				return true;
			}
		}

		if (preamble.Length >= 3 && preamble[0] == utf8Preamble[0] && preamble[1] == utf8Preamble[1] &&
			preamble[2] == utf8Preamble[2])
		{
			encoding = Encoding.UTF8;
			return true;
		}

		if (preamble.Length >= 4)
		{
			if ((preamble[0] == utf32Preamble[0] && preamble[1] == utf32Preamble[1] && preamble[2] == utf32Preamble[2] &&
				 preamble[3] == utf32Preamble[3]) ||
				(preamble[0] == utf32Preamble[3] && preamble[1] == utf32Preamble[2] && preamble[2] == utf32Preamble[1] &&
				 preamble[3] == utf32Preamble[0]))
			{
				encoding = Encoding.UTF32;
				return true;
			}
		}

		return false;
	}
}
