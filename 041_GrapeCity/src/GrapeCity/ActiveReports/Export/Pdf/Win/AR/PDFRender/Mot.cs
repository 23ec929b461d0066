/*
 * Reads and writes big-endian integers in byte arrays and streams, the byte order used by TrueType
 * tables.
 */
using System.IO;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender
{
    class Mot
    {
        public static ushort GetUSHORT(byte[] data, int bytePos)
        {
            return (ushort)((data[bytePos] << 8) + data[bytePos + 1]);
        }

        public static void SetUSHORT(byte[] data, int bytePos, ushort val)
        {
            // Each byte is masked to 8 bits, high byte first.
            data[bytePos] = (byte)(val >> 8 & 255);
            data[bytePos + 1] = (byte)(val & 255);
        }

        public static void WriteUSHORT(Stream stm, ushort val)
        {
            stm.WriteByte((byte)(val >> 8 & 255));
            stm.WriteByte((byte)(val & 255));
        }

        public static void WriteSHORT(Stream stm, short val)
        {
            stm.WriteByte((byte)(val >> 8 & 255));
            stm.WriteByte((byte)(val & 255));
        }


        public static void SetULONG(byte[] data, int bytePos, uint val)
        {
            data[bytePos] = (byte)(val >> 24 & 255);
            data[bytePos + 1] = (byte)(val >> 16 & 255);
            data[bytePos + 2] = (byte)(val >> 8 & 255);
            data[bytePos + 3] = (byte)(val & 255);
        }

        public static short GetSHORT(byte[] data, int bytePos)
        {
            // The cast reinterprets the 16-bit value, so bytes FF FE give 65534 and then -2.
            return (short)((data[bytePos] << 8) + data[bytePos + 1]);
        }

        public static uint GetULONG(byte[] data, int bytePos)
        {
            return (uint)((data[bytePos] << 24) + (data[bytePos + 1] << 16) + (data[bytePos + 2] << 8) + data[bytePos + 3]);
        }

        public static int GetLONG(byte[] data, int bytePos)
        {
            // Shifting the first byte into bit 31 yields a negative int for first bytes of 0x80
            // and up, which matches a signed 32-bit field.
            return (data[bytePos] << 24) + (data[bytePos + 1] << 16) + (data[bytePos + 2] << 8) + data[bytePos + 3];
        }

        public static ulong GetUINT64(byte[] data, int bytePos)
        {
            var low = (int)((data[bytePos] << 24) + (data[bytePos + 1] << 16) + (data[bytePos + 2] << 8) + data[bytePos + 3]);
            var high = (uint)((data[bytePos + 4] << 24) + (data[bytePos + 5] << 16) + (data[bytePos + 6] << 8) + data[bytePos + 7]);
            // Despite the local names, the first four bytes become the upper half of the result
            // and the next four become the lower half. Casting through uint stops sign extension.
            return (((ulong)(uint)low) << 32) + high;
        }
    };
}
