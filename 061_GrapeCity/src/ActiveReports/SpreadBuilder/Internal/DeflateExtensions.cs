/*
 * Wraps raw deflate data in a zlib-style frame and unwraps it again, working on whole in-memory
 * streams. Compress writes two header bytes, deflates the input in 64 KB chunks while it sums an
 * Adler-32 checksum over the same bytes, then appends that checksum big-endian. DeCompress skips
 * the two header bytes and inflates the rest. Both rewind their input first and return a new
 * stream at position 0.
 */
using System.IO;
using System.IO.Compression;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
  internal static class DeflateExtensions
  {
    #region Constants

    private const int BuffSize = 1024*64;

    private const byte CMF = 0x78;
    private const byte FLG = 0xda;

    private const uint ModAdler = 65521;

    #endregion

    #region Static methods

    public static MemoryStream Compress(this MemoryStream inStream)
    {
      inStream.Position = 0;

      var outStream = new MemoryStream();

      outStream.WriteByte(value: CMF);
      outStream.WriteByte(value: FLG);

      uint adler32;

      // leaveOpen keeps outStream usable after this block, and disposing the DeflateStream flushes
      // the last compressed block, so the checksum bytes are written after it.
      using (var zippedStream = new DeflateStream(stream: outStream, mode: CompressionMode.Compress, leaveOpen: true))
      {
        uint s1 = 1;
        uint s2 = 0;
        var buf = new byte[BuffSize];

        var bytesRead = inStream.Read(buf, 0, buf.Length);

        while (bytesRead != 0)
        {
          for (uint i = 0; i < bytesRead; ++i)
          {
            // Taking the modulus on each byte keeps s1 and s2 below 65521, so the uint sums cannot
            // overflow. Example: the single byte 0x61 gives s1 = s2 = 98 and adler32 = 0x00620062;
            // empty input gives 1.
            s1 = (buf[i] + s1)%ModAdler;
            s2 = (s1 + s2)%ModAdler;
          }

          zippedStream.Write(buf, 0, bytesRead);

          bytesRead = inStream.Read(buf, 0, buf.Length);
        }

        adler32 = (s2 << 16) + s1;
      }

      outStream.WriteByte(value: (byte) ((adler32 >> 24) & 0xFF));
      outStream.WriteByte(value: (byte) ((adler32 >> 16) & 0xFF));
      outStream.WriteByte(value: (byte) ((adler32 >> 8) & 0xFF));
      outStream.WriteByte(value: (byte) ((adler32 >> 0) & 0xFF));

      outStream.Position = 0;
      return outStream;
    }

    public static MemoryStream DeCompress(this MemoryStream inStream)
    {
      // Position 2 skips the header that Compress writes.
      inStream.Position = 2;

      var outStream = new MemoryStream();

      using (var deCompressionStream = new DeflateStream(stream: inStream, mode: CompressionMode.Decompress, leaveOpen: true))
      {
        var buf = new byte[BuffSize];

        var bytesRead = deCompressionStream.Read(buf, 0, buf.Length);

        while (bytesRead != 0)
        {
          outStream.Write(buf, 0, bytesRead);
          bytesRead = deCompressionStream.Read(buf, 0, buf.Length);
        }
      }

      outStream.Position = 0;
      return outStream;
    }

    #endregion
  }
}
