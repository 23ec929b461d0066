/*
 * Wraps a Windows Imaging Component bitmap as a single page image. Create sizes the bitmap from
 * twips and DPI, makes it opaque unless the background is transparent, and returns aliased
 * graphics to draw on. Save encodes the bitmap to GIF, PNG, JPEG or BMP. Load reads an image from
 * a stream for use inside reports. Dispose releases only the bitmap.
 */
namespace GrapeCity.ActiveReports.Core.Export.Image.Page.Bitmap
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.IO;

    using GrapeCity.Documents.Drawing;
    using GrapeCity.Documents.DX.Direct2D;
    using GrapeCity.Documents.Imaging.Windows;
    using GrapeCity.ActiveReports.Export.Image.Page;
    using ColorExtension = GrapeCity.ActiveReports.Rendering.Tools.ColorExtension;

    [SuppressMessage("Interoperability", "CA1416:Validate platform compatibility")]
    internal class WicImage : IBitmapImage
    {
        private const float TwipsInInch = 1440f;
        private readonly GcWicBitmap _bitmap;
        private readonly ImageSettings _info;
        private readonly GcGraphics _gcGraphics;

        /// <summary>
        /// Decodes a stream into a WIC bitmap usable as an image inside a report.
        /// </summary>
        public static IImage Load(Stream stream) => new GcWicBitmap(stream);

        public static IBitmapImage Create(ImageSettings info, SizeF sizeTwips)
        {
            // For example, 15840 twips tall at 200 DPI gives 15840 * 200 / 1440 = 2200 px;
            // fractions are truncated.
            var size = new Size((int)(sizeTwips.Width * info.DpiX / TwipsInInch), (int)(sizeTwips.Height * info.DpiY / TwipsInInch));

            // Alpha is kept only when the background is transparent.
            var bitmap = new GcWicBitmap(size.Width, size.Height, !ColorExtension.IsTransparent(info.BackgroundColor),
                info.DpiX, info.DpiY);
            bitmap.ApplyLicenseKey("YOUR-LICENSE-KEY");
            var graphics = bitmap.CreateGraphics(info.BackgroundColor);
            // Shapes and text are drawn without antialiasing.
            graphics.RenderTarget.SetAntialiasMode(AntialiasMode.Aliased);

            return new WicImage(bitmap, graphics, info);
        }

        private WicImage(GcWicBitmap bitmap, GcWicBitmapGraphics graphics, ImageSettings info)
        {
            _bitmap = bitmap;
            _gcGraphics = graphics;

            _info = info;
        }

        public void Dispose() => _bitmap.Dispose();

        public GcGraphics Graphics => _gcGraphics;

        public void Save(Stream outputStream, ImageFormats format)
        {
            switch (format)
            {
                case ImageFormats.Gif:
                    _bitmap.SaveAsGif(outputStream);
                    break;
                case ImageFormats.Png:
                    _bitmap.SaveAsPng(outputStream);
                    break;
                case ImageFormats.Jpeg:
                    // Scales the 0–100 setting to the encoder's 0–1 range, so 75 becomes 0.75.
                    float quality = _info.JpegQuality / 100f;
                    _bitmap.SaveAsJpeg(outputStream, new JpegOptions { ImageQuality = quality });
                    break;
                case ImageFormats.Bmp:
                    _bitmap.SaveAsBmp(outputStream);
                    break;
                // Tiff is a member of ImageFormats but is not handled here, so it ends up in this
                // branch.
                default:
                    throw new ArgumentOutOfRangeException(nameof(format), format, @"Unsupported image type");
            }
        }
    }
}
