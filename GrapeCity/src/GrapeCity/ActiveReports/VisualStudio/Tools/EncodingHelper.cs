/*
 * Inspects stream bytes to tell whether the content is well-formed UTF-8 and whether it starts
 * with a Unicode byte order mark. Each public check records the stream position and puts it back
 * afterwards, so the stream must be seekable and callers can keep reading from where they were.
 * IsFileBOMExist reads at most four bytes and hands them to IsArrayBOMExist, which compares them
 * against the preambles of the framework's UTF-16, UTF-8 and UTF-32 encodings.
 */
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.VisualStudio.Tools
{
    internal class EncodingHelper
    {
        internal static bool IsUTF8Encoding(Stream stream)
        {
            byte currentByte;
            // Counts the bytes of the current multibyte sequence, with 1 meaning the next byte
            // must start a new character.
            var byteNeedToRead = 1;

            var preStreamPosition = stream.Position;
            try
            {
                int read;
                while ((read = stream.ReadByte()) >= 0)
                {
                    currentByte = (byte)read;

                    if (byteNeedToRead == 1)
                    {
                        if (currentByte >= 0x80)
                        {
                            // Counts the leading 1 bits of the lead byte. For example, 0xE2 (1110
                            // 0010) shifts to 1100 0100 and 1000 1000, which gives 3: the lead
                            // byte plus two continuation bytes.
                            while (((currentByte = (byte)(currentByte << 0x01)) & 0x80) != 0)
                            {
                                byteNeedToRead++;
                            }
                            // A count of 1 means the byte was 10xxxxxx, a continuation byte with
                            // no lead; counts of 7 or 8 come from 0xFE and 0xFF.
                            if (byteNeedToRead == 0x01 || byteNeedToRead > 0x06)
                            {
                                return false; //error
                            }
                        }
                    }
                    else
                    {
                        // A continuation byte must have the form 10xxxxxx: bit 7 set and bit 6
                        // clear.
                        if (((currentByte & 0x80) == 0) || ((currentByte << 0x01) & 0x80) != 0)
                        {
                            return false; //error
                        }
                        byteNeedToRead--;
                    }
                }
                // Ending while continuation bytes are still expected means a truncated sequence;
                // an empty or pure ASCII stream returns true.
                if (byteNeedToRead > 0x01)
                {
                    return false; //error
                }
                return true;
            }
            finally
            {
                // Restores the position even on the early false returns.
                stream.Position = preStreamPosition;
            }
        }

        internal static bool IsFileBOMExist(Stream stream)
        {
            bool hasBOM = false;
            var preStreamPosition = stream.Position;

            // leaveOpen is true so disposing the reader leaves the caller's stream open; ReadBytes
            // returns fewer than 4 bytes on a short stream.
            using (var reader = new BinaryReader(stream, Encoding.Default, true))
            {
                hasBOM = IsArrayBOMExist(reader.ReadBytes(4), out _);
            }

            stream.Position = preStreamPosition;

            return hasBOM;
        }

        /// <summary>
        /// The checks run in order and a later match overwrites the earlier one. The UTF-32
        /// little-endian mark FF FE 00 00 also matches the UTF-16 FF FE test, so four-byte input
        /// ends up reported as UTF-32.
        /// </summary>
        private static bool IsArrayBOMExist(byte[] preamble, out Encoding encoding)
        {
            bool hasBOM = false;
            encoding = Encoding.Default;

            byte[] _unicode = Encoding.Unicode.GetPreamble();
            byte[] _utf8 = Encoding.UTF8.GetPreamble();
            byte[] _utf32 = Encoding.UTF32.GetPreamble();

            // Fewer than two bytes return false with encoding left as Encoding.Default.
            if (preamble.Length >= 2)
            {
                // Accepts the UTF-16 mark in either byte order; both orders are reported as
                // Encoding.Unicode.
                if ((preamble[0] == _unicode[0] && preamble[1] == _unicode[1]) ||
                    (preamble[0] == _unicode[1] && preamble[1] == _unicode[0]))
                {
                    encoding = Encoding.Unicode;
                    hasBOM = true;
                }
            }

            if (preamble.Length >= 3)
            {
                if (preamble[0] == _utf8[0] && preamble[1] == _utf8[1] && preamble[2] == _utf8[2])
                {
                    encoding = Encoding.UTF8;
                    hasBOM = true;
                }
            }

            if (preamble.Length >= 4)
            {
                // Matches the UTF-32 mark in either byte order.
                if ((preamble[0] == _utf32[0] && preamble[1] == _utf32[1] && preamble[2] == _utf32[2] && preamble[3] == _utf32[3]) ||
                    (preamble[0] == _utf32[3] && preamble[1] == _utf32[2] && preamble[2] == _utf32[1] && preamble[3] == _utf32[0]))
                {
                    encoding = Encoding.UTF32;
                    hasBOM = true;
                }
            }

            return hasBOM;
        }
    }
}
