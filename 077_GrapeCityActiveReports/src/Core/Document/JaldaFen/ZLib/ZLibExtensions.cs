/*
 * Wraps DeflateStream output in a zlib container. Compress rewinds the source and writes a fixed
 * two-byte header. It then deflates the source in 64 KB chunks while it keeps an Adler-32 checksum
 * of the uncompressed bytes, and appends that checksum after the compressed data. DeCompress skips
 * the two header bytes and inflates the rest. Both methods return a new MemoryStream rewound to
 * position 0.
 */
using System.IO;
using System.IO.Compression;

namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.ZLib
{
    /// <summary>
    /// Provides zlib streaming support
    /// </summary>
    public static class ZlibExtensions
    {
        private const int BuffSize = 65536;
        private const byte CMF = 0x78;
        private const byte FLG = 0xDA;

        /// <summary>
        /// Applies zlib compression on the <see cref="MemoryStream"/> source
        /// </summary>
        /// <param name="inStream">The source memory stream</param>
        public static MemoryStream Compress(this MemoryStream inStream)
        {
            inStream.Position = 0;
            var stream = new MemoryStream();
            // These two bytes go before any deflate output, because a zlib stream must begin with
            // its header.
            stream.WriteByte(CMF);
            stream.WriteByte(FLG);
            uint checkSumValue;
            // leaveOpen is true because disposing dStream flushes the last compressed block into
            // stream, and the checksum must be appended after that block.
            using (DeflateStream dStream = new DeflateStream(stream, CompressionMode.Compress, true))
            {
                /* adler-32 checksum of the uncompressed data */
                uint DA1 = 1;
                uint DA2 = 0;

                var buffer = new byte[BuffSize];
                var bytesRead = inStream.Read(buffer, 0, buffer.Length);
                while (bytesRead != 0)
                {
                    uint index;
                    for (index = 0; index < bytesRead; index++)
                    {
                        // Running Adler-32 sums. DA1 starts at 1 and DA2 at 0, so empty input
                        // gives checksum 1, which is written as bytes 00 00 00 01.
                        DA1 = ((uint)buffer[index] + DA1) % 65521; // MOD_ADLER from zutil
                        DA2 = (DA1 + DA2) % 65521;
                    }
                    dStream.Write(buffer, 0, bytesRead);
                    bytesRead = inStream.Read(buffer, 0, buffer.Length);
                }

                // DA2 fills the high 16 bits and DA1 the low 16 bits. The following writes emit
                // this value most significant byte first.
                checkSumValue = (DA2 << 0x10) + DA1;
            }
            //add checksum
            stream.WriteByte((byte)((checkSumValue >> 0x18) & 0xFF));
            stream.WriteByte((byte)((checkSumValue >> 0x10) & 0xFF));
            stream.WriteByte((byte)((checkSumValue >> 8) & 0xFF));
            stream.WriteByte((byte)((checkSumValue) & 0xFF));

            // The result is rewound so callers can read it from the start.
            stream.Position = 0;
            return stream;

        }

        /// <summary>
        /// Removes zlib compression from the source <see cref="MemoryStream"/>
        /// </summary>
        /// <param name="inStream">The zlib compressed <see cref="MemoryStream"/></param>
        public static MemoryStream DeCompress(this MemoryStream inStream)
        {
            //skipping 2 byte header from 0x78DA to DeflateStream
            inStream.Position = 2;
            MemoryStream outStream = new MemoryStream();

            // Reading starts at position 2, so DeflateStream sees only the raw deflate data.
            // leaveOpen keeps the caller's inStream usable after the DeflateStream is disposed.
            using (DeflateStream dStream = new DeflateStream(inStream, CompressionMode.Decompress, true))
            {
                byte[] buffer = new byte[BuffSize];
                var bytesRead = dStream.Read(buffer, 0, buffer.Length);
                while (bytesRead != 0)
                {
                    outStream.Write(buffer, 0, bytesRead);
                    bytesRead = dStream.Read(buffer, 0, buffer.Length);
                }
            }

            outStream.Position = 0;
            return outStream;
        }
    }
}
