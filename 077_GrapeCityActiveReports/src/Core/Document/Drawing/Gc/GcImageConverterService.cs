using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.Documents.Imaging;
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Core.Document.Utility;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc.Bitmaps;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gc
{
    /// <summary>
    /// Represents service that allows to convert images.
    /// </summary>
    public sealed class GcImageConverterService : IImageConverterService
    {
        private readonly IDocumentFontsFactory _fontsFactory;
        private readonly Func<MemoryStream, MemoryStream> _emfToPngConverter;

        /// <summary>
        /// Creates an instance of the converter.
        /// </summary>
        /// <param name="fontsFactory">Represents a wrapper around the provider of shareable fonts.</param>
        public GcImageConverterService(IDocumentFontsFactory fontsFactory)
        {
            _fontsFactory = fontsFactory;
        }

        /// <summary>
        /// Creates an instance of the converter.
        /// </summary>
        /// <param name="fontsFactory">Represents a wrapper around the provider of shareable fonts.</param>
        /// <param name="emfToPngConverter">Represents a function to convert EMF to PNG.</param>
        public GcImageConverterService(IDocumentFontsFactory fontsFactory, Func<MemoryStream, MemoryStream> emfToPngConverter)
        {
            _fontsFactory = fontsFactory;
            _emfToPngConverter = emfToPngConverter;
        }

        /// <summary>
        /// Converts image to one of the allowed formats.
        /// </summary>
        /// <param name="imageStream">Stream containing the image.</param>
        /// <param name="allowedFormats">Allowed image format.</param>
        /// <param name="fixRotation">True value of the parameter allows fix EXIF rotation for jpeg image.</param>
        /// <returns>Image data.</returns>
        public ImageData Convert(MemoryStream imageStream, ImageFormat[] allowedFormats, bool fixRotation)
        {
            // The format is sniffed from the stream's leading bytes, so the stream is rewound
            // before any later reader uses it.
            ImageFormat rawFormat = ImageHelper.GetImageFormat(new BinaryReader(imageStream));
            imageStream.Position = 0;

            //check for same format
            if (allowedFormats.Any(allowedFormat => allowedFormat.Guid == rawFormat.Guid))
            {
                // special processing for jpeg: fix rotation
                if (rawFormat.Guid == ImageFormat.Jpeg.Guid)
                {
                    using (var sourceImage = BitmapExtensions.LoadBitmap(imageStream))
                    {
                        // Loading the bitmap advances the stream; rewinding lets the untouched
                        // original bytes be returned unchanged below.
                        imageStream.Position = 0;
                        using (var fixedRotationImage = BitmapExtensions.ApplyExifOrientation(sourceImage, fixRotation))
                        {
                            // The same instance coming back means no orientation change was
                            // applied, so the original JPEG bytes are kept and no re-encode
                            // happens.
                            if (ReferenceEquals(sourceImage, fixedRotationImage))
                            {
                                return new ImageData(imageStream, ImageFormat.Jpeg);
                            }

                            MemoryStream returnSteram = new System.IO.MemoryStream();
                            // Re-encoding at quality 100 limits the loss from the second JPEG
                            // compression of a rotated photo.
                            fixedRotationImage.SaveAsJpeg(returnSteram, null, 100);
                            returnSteram.Position = 0;
                            return new ImageData(returnSteram, ImageFormat.Jpeg);
                        }
                    }
                }
                // An already allowed format is returned as the same stream, positioned at zero,
                // without decoding.
                return new ImageData(imageStream, rawFormat);
            }

            //check for metafile
            if (BitmapExtensions.IsVectorFormat(rawFormat))
            {
                // Metafiles are only ever rasterised to PNG, so a caller that does not allow PNG
                // gets an exception instead of another format.
                if (allowedFormats.All(x => x.Guid != ImageFormat.Png.Guid))
                    throw new NotSupportedException("Metafile can be converted to PNG only.");

                // fast path for emf
                if (_emfToPngConverter != null)
                {
                    var pngImage = _emfToPngConverter(imageStream);
                    // A null result from the fast converter falls through to the general metafile
                    // conversion rather than failing.
                    if (pngImage != null)
                    {
                        pngImage.Position = 0;
                        return new ImageData(pngImage, ImageFormat.Png);
                    }
                }
                try
                {
                    // The shared report fonts are passed so text in the metafile renders with
                    // them; without a factory the converter gets no font provider.
                    var pngImage = MetafileConverter.ConvertToPngIfMetafile(imageStream, System.Drawing.Color.Transparent, _fontsFactory == null ? null : new FontProviderAdapter(_fontsFactory)) as MemoryStream;
                    return new ImageData(pngImage, ImageFormat.Png);
                }
                // Emf images can cause exception as they cannot be processed with System.Drawing
                // But for core this could be in normal situation some formats can not be supported by GcBitmap
                // so we will just not process emf images in this case
                catch (Exception)
                { return new ImageData(); }
            }
            //otherwise convert to first allowed format
            else
            {
                MemoryStream resultStream = new MemoryStream();
                // Any other raster image is re-encoded to the first allowed format, so the order
                // of allowedFormats sets the preference; an empty array throws here.
                var format = allowedFormats[0];
                using (var bitmap = BitmapExtensions.LoadBitmap(imageStream))
                {
                    BitmapExtensions.SaveToStream(bitmap, resultStream, format);
                }
                resultStream.Position = 0;
                return new ImageData(resultStream, format);
            }
        }
    }
}
