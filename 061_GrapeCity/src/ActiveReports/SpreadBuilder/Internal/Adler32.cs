/*
 * Computes a running Adler-32 checksum over a slice of a byte array, continuing from an earlier
 * value so that data can be fed in pieces. The incoming value is split into two 16-bit sums: ls1
 * is the running byte total and ls2 is the running total of ls1. Both are updated byte by byte and
 * reduced modulo 65521 after each chunk. They are then packed back with ls2 in the high half and
 * ls1 in the low half.
 */
namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Adler-32 checksum calculation.
    /// </summary>
    internal class Adler32
    {
        private const int BASE = 65521;
        /// <summary>
        /// Longest chunk taken before the sums are reduced; each pass of the outer loop consumes at
        /// most this many bytes.
        /// </summary>
        private const int NMAX = 5552;

        internal long Update(long crc, byte[] buffer, int offset, int len)
        {
            // A null buffer yields 1, the starting value of an Adler-32 checksum, whatever crc was
            // passed.
            if (buffer == null)
                return 1L;

            long ls1 = crc & 65535L;
            long ls2 = (crc >> 16) & 65535L;

            // When len is zero or negative the loop is skipped, and crc's low 32 bits come back
            // reassembled unchanged.
            while (len > 0)
            {
                int k = len < NMAX ? len : NMAX;
                len -= k;
                // Unrolled in groups of 16 bytes; the do-while below handles the remaining 0 to 15
                // bytes of the chunk.
                while (k >= 16)
                {
                    ls1 += buffer[offset++] & 255;
                    ls2 += ls1;
                    ls1 += buffer[offset++] & 255;
                    ls2 += ls1;
                    ls1 += buffer[offset++] & 255;
                    ls2 += ls1;
                    ls1 += buffer[offset++] & 255;
                    ls2 += ls1;
                    ls1 += buffer[offset++] & 255;
                    ls2 += ls1;
                    ls1 += buffer[offset++] & 255;
                    ls2 += ls1;
                    ls1 += buffer[offset++] & 255;
                    ls2 += ls1;
                    ls1 += buffer[offset++] & 255;
                    ls2 += ls1;
                    ls1 += buffer[offset++] & 255;
                    ls2 += ls1;
                    ls1 += buffer[offset++] & 255;
                    ls2 += ls1;
                    ls1 += buffer[offset++] & 255;
                    ls2 += ls1;
                    ls1 += buffer[offset++] & 255;
                    ls2 += ls1;
                    ls1 += buffer[offset++] & 255;
                    ls2 += ls1;
                    ls1 += buffer[offset++] & 255;
                    ls2 += ls1;
                    ls1 += buffer[offset++] & 255;
                    ls2 += ls1;
                    ls1 += buffer[offset++] & 255;
                    ls2 += ls1;
                    k -= 16;
                }
                if (k != 0)
                {
                    do
                    {
                        ls1 += buffer[offset++] & 255;
                        ls2 += ls1;
                    }
                    while (--k != 0);
                }
                ls1 %= 65521L;
                ls2 %= 65521L;
            }
            // With crc 1 and the single byte 0x61, ls1 = 1 + 97 = 98 and ls2 = 0 + 98 = 98, giving
            // 0x00620062.
            return ls2 << 16 | ls1;
        }
    }
}
