/*
 * Turns an image held in a memory stream into ImageData in a format the caller accepts. The format
 * is read from the stream header. If that format is in allowedFormats, the input stream itself is
 * handed back. The exception is a JPEG with fixRotation set: it is decoded, passed to
 * ImageUtils.FixRotationInternal, and re-encoded only when that call changed something. A format
 * that is not in the list is decoded and re-encoded into allowedFormats[0] through
 * ImageUtils.ImageToStream, and a new stream rewound to position 0 is returned.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility;
using GrapeCity.ActiveReports.Core.Document.Utility;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi
{
    /// <summary>
    /// GDI-specific image converter service.
    /// </summary>
    public sealed class GdiImageConverterService : IImageConverterService
    {
        /// <summary>
        /// Singleton instance
        /// </summary>
        public static readonly IImageConverterService Instance = new GdiImageConverterService();

        /// <inheritdoc/>
        public ImageData Convert(MemoryStream imageStream, ImageFormat[] allowedFormats, bool fixRotation)
        {
            var rawFormat = ImageHelper.GetImageFormat(new BinaryReader(imageStream));
            // Rewind after the header read so that the returned stream and Image.FromStream both
            // start at the first byte.
            imageStream.Position = 0;
            if (allowedFormats.Any(allowedFormat => allowedFormat.Guid == rawFormat.Guid))
            {
                if (rawFormat.Guid != ImageFormat.Jpeg.Guid || !fixRotation)
                    return new ImageData(imageStream, rawFormat);

                using var img = Image.FromStream(imageStream);
                // Decoding moved the stream, so rewind it again in case the untouched original is
                // returned below.
                imageStream.Position = 0;
                var fixedImg = ImageUtils.FixRotationInternal(img, out var rotationFixed);
                if (ReferenceEquals(img, fixedImg) && !rotationFixed)
                    return new ImageData(imageStream, ImageFormat.Jpeg);
                var stream = new MemoryStream();
                fixedImg.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                fixedImg.Dispose();
                stream.Position = 0;
                return new ImageData(stream, ImageFormat.Jpeg);
            }
            else
            {
                // allowedFormats needs at least one entry here; its first entry is the target
                // format.
                var format = allowedFormats[0];
                var imageFormat = new System.Drawing.Imaging.ImageFormat(format.Guid);
                var stream = new MemoryStream();
                using var img = Image.FromStream(imageStream);
                ImageUtils.ImageToStream(img, imageFormat, stream);
                stream.Position = 0;
                return new ImageData(stream, format);
            }
        }
    }
}
