using System;
using System.IO;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender
{
    /// <summary>
    /// Provides a set of methods to read Motorola type data in the big endian (network) byte order.
    /// </summary>
    internal static class MotReader
    {
        /// <summary>
        /// Reads two bytes as an unsigned integer from the network octets stream.
        /// </summary>
        /// <param name="stream">The stream. Can't be <b>null</b>.</param>
        /// <returns>The unsigned integer.</returns>
        /// <exception cref="EndOfStreamException">If the stream has reached the end.</exception>
        /// <exception cref="ObjectDisposedException">If the stream is closed.</exception>
        public static ushort ReadUshort(Stream stream)
        {
            // Both bytes are read before the check, so a stream holding one byte is still consumed
            // and then throws.
            int hi = stream.ReadByte();
            int low = stream.ReadByte();
            if(hi < 0 || low < 0)
                throw new EndOfStreamException();
            return (ushort)((hi & 0xFF) << 8 | (low & 0xFF));
        }

        /// <summary>
        /// Reads four bytes as an unsigned integer from the network octets stream.
        /// </summary>
        /// <param name="stream">The stream. Can't be <b>null</b>.</param>
        /// <returns>The unsigned integer.</returns>
        /// <exception cref="EndOfStreamException">If the stream has reached the end.</exception>
        /// <exception cref="ObjectDisposedException">If the stream is closed.</exception>
        public static uint ReadUlong(Stream stream)
        {
            var octets = new byte[4];
            // A single Read may return fewer than 4 bytes even when more data follows; that case
            // is reported as end of stream here.
            if(stream.Read(octets, 0, 4) < 4)
                throw new EndOfStreamException();
            return (uint)((octets[0] << 24) | (octets[1] << 16) |
                          (octets[2] << 8) | octets[3]);
        }

        /// <summary>
        /// Reads four bytes as a signed integer from the network octets stream.
        /// </summary>
        /// <param name="stream">The stream. Can't be <b>null</b>.</param>
        /// <returns>The signed integer.</returns>
        /// <exception cref="EndOfStreamException">If the stream has reached the end.</exception>
        /// <exception cref="ObjectDisposedException">If the stream is closed.</exception>
        public static int ReadInt(Stream stream)
        {
            var octets = new byte[4];
            if(stream.Read(octets, 0, 4) < 4)
                throw new EndOfStreamException();
            // Same layout as ReadUlong, but the top bit becomes the sign. For example, FF FF FF FF
            // gives -1.
            return ((octets[0] << 24) | (octets[1] << 16) |
                          (octets[2] << 8) | octets[3]);
        }
    }
    
}
