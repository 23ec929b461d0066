/*
 * Inspects a seekable stream's bytes without consuming them. One check walks every remaining byte
 * to see whether it forms well-formed UTF-8 multi-byte sequences. The other reads up to four
 * leading bytes and compares them with the UTF-16, UTF-8 and UTF-32 byte order marks. Both save
 * the stream position first and restore it afterwards, so the caller can read from the same spot;
 * the stream must support getting and setting Position.
 */
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.VisualStudio.Tools
{
    class EncodingHelper
    {
        /// <summary>
        /// bytesFollow is the number of continuation bytes still expected plus one, so 1 means the
        /// scan sits between characters.
        /// </summary>
        internal static bool IsUTF8Encoding(Stream stream)
        {
            byte curByte;
            int bytesFollow = 1;
            long startPosition = stream.Position;

            try
            {
                int dataPortion;

                while ((dataPortion = stream.ReadByte()) >= 0)
                {
                    curByte = (byte)dataPortion;
                    if (bytesFollow == 1)
                    {
                        if (curByte >= 128) // 128 == 1000 0000b
                        {
                            // Counts the 1 bits after the first. For a lead byte 1110xxxx, the
                            // shifts give 110xxxx0 and then 10xxxx00 before 0xxxx000 stops the
                            // loop, leaving bytesFollow at 3, which means two continuation bytes
                            // are expected.
                            while (((curByte <<= 1) & 128) != 0)
                            {
                                bytesFollow++;
                            }

                            // A lone 10xxxxxx byte leaves the count at 1 and is rejected as a
                            // continuation byte with no lead. A lead of 11111110 reaches 7 and is
                            // rejected too. Bytes below 128 pass untouched.
                            if (bytesFollow == 1 || bytesFollow > 6) return false;
                        }
                    }
                    else
                    {
                        // Inside a sequence, each byte must match 10xxxxxx: a clear top bit or a
                        // set second bit returns false.
                        if ((curByte & 128) == 0 || ((curByte << 1) & 128) != 0) return false;
                        bytesFollow--;
                    }
                }

                // Input ending mid-sequence fails. An empty stream or pure ASCII passes, because
                // no byte ever raises the count.
                if (bytesFollow > 1) return false;

                return true;
            }
            finally
            {
                // Runs on every return, early false results included, so the caller's position is
                // unchanged.
                stream.Position = startPosition;
            }
        }

        internal static bool IsFileBOMExist(Stream stream)
        {
            bool isFileBOMExist = false;
            long startPosition = stream.Position; //stream always points at first byte

            // The final true keeps the stream open when the reader is disposed, so the position
            // can still be restored below.
            using (BinaryReader reader = new BinaryReader(stream, Encoding.Default, true))
            {
                // A stream shorter than four bytes yields a shorter array; the length guards in
                // IsArrayBOMExist handle it.
                byte[] preamble = reader.ReadBytes(4);
                Encoding enc;
                // Only the yes/no result is used; the detected encoding is discarded.
                isFileBOMExist = IsArrayBOMExist(preamble, out enc);
            }
            stream.Position = startPosition;
            return isFileBOMExist;
        }

        /// <summary>
        /// Checks run from the shortest mark to the longest, and each match overwrites the previous
        /// one. A UTF-32 little-endian mark, whose first two bytes equal the UTF-16 little-endian
        /// mark, therefore ends as UTF32. encoding stays Encoding.Default when nothing matches.
        /// </summary>
        static private bool IsArrayBOMExist(byte[] preamble, out Encoding encoding)
        {
            bool IsExist = false;
            encoding = Encoding.Default;

            var unicodeBOM = Encoding.Unicode.GetPreamble();
            var utf8BOM = Encoding.UTF8.GetPreamble();
            var utf32BOM = Encoding.UTF32.GetPreamble();

            // Check for various Unicode preambles.
            if (preamble.Length >= 2)
            {
                if ((preamble[0] == unicodeBOM[0] && preamble[1] == unicodeBOM[1]) || (preamble[0] == unicodeBOM[1] && preamble[1] == unicodeBOM[0]))
                {
                    // Unicode or UnicodeBigEndian.
                    encoding = Encoding.Unicode;
                    IsExist = true;
                }
            }

            if (preamble.Length >= 3)
            {
                if (preamble[0] == utf8BOM[0] && preamble[1] == utf8BOM[1] && preamble[2] == utf8BOM[2])
                {
                    encoding = Encoding.UTF8;
                    IsExist = true;
                }
            }

            if (preamble.Length >= 4)
            {
                if ((preamble[0] == utf32BOM[0] && preamble[1] == utf32BOM[1] && preamble[2] == utf32BOM[2] && preamble[3] == utf32BOM[3])
                    || (preamble[0] == utf32BOM[3] && preamble[1] == utf32BOM[2] && preamble[2] == utf32BOM[1] && preamble[3] == utf32BOM[0]))
                {
                    // UTF-32LE or UTF-32BE.
                    encoding = Encoding.UTF32;
                    IsExist = true;
                }
            }

            return IsExist;
        }
    }
}
