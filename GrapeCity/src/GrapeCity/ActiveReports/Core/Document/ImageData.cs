/*
 * Pairs an in-memory image stream with its format, and rewinds the stream on construction so that
 * readers start at its first byte.
 */
using System.IO;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;

namespace GrapeCity.ActiveReports.Core.Document
{
    public struct ImageData
    {
        public readonly MemoryStream MemoryStream;
        public readonly ImageFormat ImageFormat;
        public ImageData(MemoryStream memoryStream, ImageFormat imageFormat)
        {
            MemoryStream = memoryStream;
            MemoryStream.Position = 0;
            ImageFormat = imageFormat;
        }
    }
}
