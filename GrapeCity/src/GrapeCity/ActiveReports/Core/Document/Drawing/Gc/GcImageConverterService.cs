/*
 * Turns an image stream into one of the caller's allowed formats and wraps it in ImageData.
 * Convert reads the stream's real format from its header. An allowed format passes through
 * unchanged, except that a JPEG is re-encoded when its EXIF orientation has to be applied.
 * Metafiles go to PNG, first through an optional injected converter and then through a built-in
 * renderer; any other image is re-encoded into the first allowed format. The built-in renderer
 * gets text fonts through DocumentFontsAdapter, which maps family and bold/italic requests onto
 * the document fonts factory.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Text;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.Core.Document.Utility;
using GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;



namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gc
{
    public sealed class GcImageConverterService : IImageConverterService
    {
        private readonly IDocumentFontsFactory _fontsFactory;
        /// <summary>
        /// The one-argument constructor leaves this null, and metafiles then go straight to the
        /// built-in renderer.
        /// </summary>
        private readonly Func<MemoryStream, MemoryStream> _emfToPngConverter;

        public GcImageConverterService(IDocumentFontsFactory fontsFactory)
        {
            _fontsFactory = fontsFactory;
        }

        public GcImageConverterService(
            IDocumentFontsFactory fontsFactory,
            Func<MemoryStream, MemoryStream> emfToPngConverter)
        {
            _fontsFactory = fontsFactory;
            _emfToPngConverter = emfToPngConverter;
        }

        /// <summary>
        /// Every returned stream is positioned at 0. An empty allowedFormats throws: metafiles fail
        /// the PNG check, and other images fail when element 0 is read.
        /// </summary>
        public ImageData Convert(MemoryStream imageStream, ImageFormat[] allowedFormats, bool fixRotation)
        {
            var rawFormat = ImageHelper.GetImageFormat(new BinaryReader(imageStream));
            // Reading the header moved the stream, so each branch below reads or returns it from
            // the start.
            imageStream.Position = 0;

            if (allowedFormats.Any(allowedFormat => allowedFormat.Guid == rawFormat.Guid))
            {
                if (rawFormat.Guid == ImageFormat.Jpeg.Guid && fixRotation)
                {
                    using var image = ImageHelpers.LoadBitmap(imageStream);
                    // Rewinds so the untouched original stream can be returned when no rotation is
                    // applied.
                    imageStream.Position = 0;
                    using var fixedRotation = ImageHelpers.ApplyExifOrientation(image);
                    // The same reference means the orientation needed no change, so the original
                    // bytes are kept rather than re-encoded lossily.
                    if (image == fixedRotation)
                    {
                        return new ImageData(imageStream, ImageFormat.Jpeg);
                    }
                    else
                    {
                        var memStream = new MemoryStream();
                        // Quality 100 keeps the loss from re-encoding the rotated pixels as small
                        // as possible.
                        fixedRotation.SaveAsJpeg(memStream, null, 100);
                        memStream.Position = 0;
                        return new ImageData(memStream, ImageFormat.Jpeg);
                    }
                }
                else
                {
                    return new ImageData(imageStream, rawFormat);
                }
            }

            if (ImageHelpers.IsMetafile(rawFormat))
            {
                // Metafiles are only ever rendered to PNG, so PNG must be among the allowed
                // formats.
                if (allowedFormats.All(x => x.Guid != ImageFormat.Png.Guid))
                {
                    throw new NotSupportedException("Metafile can be converted to PNG only.");
                }

                if (_emfToPngConverter != null)
                {
                    var convertedStream = _emfToPngConverter(imageStream);
                    // A null result falls through to the built-in renderer below.
                    if (convertedStream != null)
                    {
                        convertedStream.Position = 0;
                        return new ImageData(convertedStream, ImageFormat.Png);
                    }
                }

                // Any failure while rendering lands in the catch, including a result that is not a
                // MemoryStream, which leaves memStream null. The catch returns the original
                // metafile bytes with their raw format, even though that format is not in
                // allowedFormats.
                try
                {
                    var memStream = (object)MetafileImageExtensions.ConvertToPngIfMetafile(imageStream, Color.Transparent,
                            _fontsFactory == null
                                ? null
                                : new DocumentFontsAdapter(_fontsFactory)) as MemoryStream;
                    memStream.Position = 0;
                    return new ImageData(memStream, ImageFormat.Png);
                }
                catch
                {
                    imageStream.Position = 0;
                    return new ImageData(imageStream, rawFormat);
                }
            }

            var resultStream = new MemoryStream();
            // Only reached for images that are neither in an allowed format nor metafiles, so the
            // order of allowedFormats decides the target format.
            var imageFormat = allowedFormats[0];
            using var bitmap = ImageHelpers.LoadBitmap(imageStream);
            ImageHelpers.SaveInFormat(bitmap, resultStream, imageFormat);
            resultStream.Position = 0;
            return new ImageData(resultStream, imageFormat);
        }
    }
}

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
    /// <summary>
    /// Lets the metafile renderer ask the document fonts factory for fonts by family and style.
    /// </summary>
    internal sealed class DocumentFontsAdapter : IFontProvider
    {
        private readonly IDocumentFontsFactory _fonts;

        public DocumentFontsAdapter(IDocumentFontsFactory fonts)
        {
            _fonts = fonts;
        }

        public FontCollection GetFonts(string familyName, bool isBold, bool isItalic)
        {
            // With isBold true and isItalic false this gives Bold | Regular; when both are false
            // the check goes straight to Regular.
            FontStyle fs = isBold || isItalic
                ? (isBold ? FontStyle.Bold : FontStyle.Regular) | (isItalic ? FontStyle.Italic : FontStyle.Regular)
                : FontStyle.Regular;
            // The size is fixed at 9, so only the family and style change the lookup.
            var font = new GrapeCity.ActiveReports.Document.Drawing.Font(familyName, 9, fs);
            return _fonts.GetFonts(font);
        }

        public FontFallbackScope Scope
        {
            // Hands back the factory's fallback scope unchanged.
            get { return _fonts.Scope; }
        }
    }
}
