/*
 * Wraps raw deflate data in the zlib container. Compress writes two header bytes, then the deflate
 * data, then a big-endian Adler-32 trailer computed while the input is copied. DeCompress skips
 * the two header bytes and inflates what follows. Both return a new MemoryStream rewound to
 * position 0.
 */
using System.IO;
using System.IO.Compression;

namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.ZLib
{
    public static class ZlibExtensions
    {
        private const int BuffSize = 65536;
        private const byte CMF = 0x78;
        private const byte FLG = 0xda;

        /// <summary>
        /// Compresses the whole input from its start, whatever its current position was, and leaves
        /// the input at its end.
        /// </summary>
        public static MemoryStream Compress(this MemoryStream inStream)
        {
            inStream.Position = 0;
            MemoryStream outStream = new MemoryStream();
            outStream.WriteByte(CMF);
            outStream.WriteByte(FLG);

            uint checksum;
            // leaveOpen is true so outStream stays usable. The using block must close before the
            // trailer is written, because disposing the DeflateStream flushes its last block into
            // outStream.
            using (DeflateStream zipStream = new DeflateStream(outStream, CompressionMode.Compress, true))
            {
                uint a = 1;
                uint b = 0;
                byte[] buff = new byte[BuffSize];
                int count = inStream.Read(buff, 0, buff.Length);
                while (count != 0)
                {
                    for (uint i = 0; i < count; i++)
                    {
                        // Adler-32 sums modulo 65521. One input byte 0x01 makes a = 2 and b = 2,
                        // giving checksum 0x00020002; empty input gives 0x00000001.
                        a = (a + buff[i]) % 65521;
                        b = (b + a) % 65521;
                    }
                    zipStream.Write(buff, 0, count);
                    count = inStream.Read(buff, 0, buff.Length);
                }

                checksum = ((b) << 16) + a;
            }

            // The most significant byte goes first, so 0x00020002 is written as 00 02 00 02.
            outStream.WriteByte((byte)((checksum >> 24) & 0xff));
            outStream.WriteByte((byte)((checksum >> 16) & 0xff));
            outStream.WriteByte((byte)((checksum >> 8) & 0xff));
            outStream.WriteByte((byte)((checksum) & 0xff));

            outStream.Position = 0;
            return outStream;
        }

        public static MemoryStream DeCompress(this MemoryStream inStream)
        {
            // Offset 2 steps over the header bytes that Compress wrote; the input stream is left
            // open for the caller.
            inStream.Position = 2;
            var outStream = new MemoryStream();
            using (DeflateStream zipStream = new DeflateStream(inStream, CompressionMode.Decompress, true))
            {
                byte[] buff = new byte[BuffSize];
                int count = zipStream.Read(buff, 0, buff.Length);
                while (count != 0)
                {
                    outStream.Write(buff, 0, count);
                    count = zipStream.Read(buff, 0, buff.Length);
                }
            }

            outStream.Position = 0;
            return outStream;
        }
    }
}
