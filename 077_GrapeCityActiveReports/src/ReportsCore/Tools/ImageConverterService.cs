/*
 * Normalizes report images to formats an output can show. Convert rejects missing images, then
 * rewrites rotated JPEGs upright from their EXIF tag. Viewer instances stop there, while export
 * instances pass PNG, JPEG, GIF and SVG through and send other formats to a Windows metafile
 * converter when there is one, otherwise re-encoding them to PNG with GcBitmap. The two shared
 * instances differ only in converter type, and the metafile converter is kept in a field once
 * fetched.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Imaging.Exif;
using System;
using System.ComponentModel;
using System.IO;
using ImageInfo = GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ImageConverterService: IImageConverterService
    {
        private const string MimeGif = "image/gif";
        private const string MimePng = "image/png";
        private const string MimeJpeg = "image/jpeg";
        private const string MimeSvgXml = "image/svg+xml";
        private const string MimeWmf = "image/wmf";
        private const string MimeEmf = "image/emf";
        private const string MimeXWmf = "image/x-wmf";
        private const string MimeXEmf = "image/x-emf";

        /// <summary>
        /// Shared instances; the constructor is private, so these two are the only ones.
        /// </summary>
        public static readonly IImageConverterService InstanceExport = new ImageConverterService(ConverterTypeEnum.Export);
        public static readonly IImageConverterService InstanceViewer = new ImageConverterService(ConverterTypeEnum.Viewer);

        /// <summary>
        /// Fetched on the first export conversion on Windows that passes the format checks; on
        /// other platforms it stays null.
        /// </summary>
        private IImageConverterService _emfConverter;
        private enum ConverterTypeEnum
        {
            Export,
            Viewer,
        }

        private ConverterTypeEnum _converterType;

        ImageConverterService(ConverterTypeEnum converterType)
        {
            this._converterType = converterType;
        }

        ImageInfo IImageConverterService.Convert(ImageInfo image)
        {
            // A null image or an image without a stream yields an empty ImageInfo.
            if (image == null)
            {
                return new ImageInfo();
            }

            if (image.Stream == null)
            {
                return new ImageInfo();
            }
            // EXIF rotation runs for both viewer and export instances, before the format checks.
            image = ApplyExifRotation(image);

            if (_converterType == ConverterTypeEnum.Viewer)
            {
                return image;
            }

            if (image.MimeType == MimePng ||
                image.MimeType == MimeJpeg ||
                image.MimeType == MimeGif ||
                image.MimeType == MimeSvgXml)
            {
                return image;
            }

            // Metafiles never take the GcBitmap path; if there is no converter for them, they
            // yield an empty image.
            bool isEmf = image.MimeType == MimeEmf || image.MimeType == MimeXEmf || image.MimeType == MimeWmf || image.MimeType == MimeXWmf;

            try
            {
                if (ReportHelpers.IsWindows && _emfConverter == null)
                {
                    _emfConverter = WinCoreTools.GetEmfConverter();
                }

                if (isEmf)
                    return _emfConverter?.Convert(image) ?? new ImageInfo(); // report had emfs and is not supported on this platform

                // Any other MIME type goes to the metafile converter when one exists; otherwise it
                // is re-encoded to PNG.
                return _emfConverter?.Convert(image) ?? Convert(image);
            }
            catch (Exception)
            {

            }
            // Reached only when conversion throws; the exception is swallowed and an empty image
            // is returned.
            return new ImageInfo(); // emf was converted to unknown(for svg converter) or is corrupted
        }

        /// <summary>
        /// Decodes the stream with GcBitmap and returns a PNG in a new stream owned by the caller;
        /// the input stream is rewound so it can still be read.
        /// </summary>
        private static ImageInfo Convert(ImageInfo image)
        {
            using (var bitmap = new GcBitmap())
            {
                bitmap.ApplyLicenseKey("<license-key>");
                bitmap.Load(image.Stream);
                image.Stream.Position = 0;
                var memoryStream = new MemoryStream();
                bitmap.SaveAsPng(memoryStream);
                memoryStream.Position = 0;
                return new ImageInfo(memoryStream, MimePng);
            }
        }

        /// <summary>
        /// Only JPEGs are touched. The orientation is read from the stream, which is rewound before
        /// decoding; a missing or Normal orientation keeps the image, and any other orientation is
        /// decoded, fixed and re-encoded as JPEG into a new stream. The finally block rewinds the
        /// input stream on every path, including exceptions.
        /// </summary>
        private static ImageInfo ApplyExifRotation(ImageInfo image)
        {
            try
            {
                if (image.MimeType != MimeJpeg) return image;

                var orientation = ImageHelper.GetExifOrientation(image.Stream);
                image.Stream.Position = 0;

                if (!orientation.HasValue || orientation == ImageHelper.JpegExifOrientation.Normal) return image;

                using (var fixedJpeg = GcBitmapExtensions.LoadUsingGcDoc(image.Stream).FixRotation())
                {
                    var ms = new System.IO.MemoryStream();
                    fixedJpeg.SaveAsJpeg(ms, null, 100);
                    ms.Position = 0;
                    return new ImageInfo(ms, MimeJpeg);
                }
            }
            finally
            {
                image.Stream.Position = 0;
            }

        }
    }
}
