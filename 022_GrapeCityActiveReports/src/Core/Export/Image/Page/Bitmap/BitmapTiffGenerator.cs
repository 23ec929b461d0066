/*
 * Renders report pages into one multi-frame TIFF using GcBitmap. For each new page the base class
 * calls CreateGraphics, which allocates a bitmap sized from twips and DPI. The next NewPage or
 * Dispose then calls ConvertFrame, which appends that bitmap to the writer as a frame and releases
 * it. For CCITT compression the page is first reduced to a bilevel image, optionally dithered. The
 * compression type is set once, on the writer's default frame settings.
 */
namespace GrapeCity.ActiveReports.Core.Export.Image.Page.Bitmap
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.IO;

    using GrapeCity.ActiveReports.Drawing.Core;
    using GrapeCity.ActiveReports.Export.Image.Page;
    using GrapeCity.ActiveReports.Rendering.Image;

    using GrapeCity.Documents.Drawing;
    using GrapeCity.Documents.Imaging;

    using ColorExtension = GrapeCity.ActiveReports.Rendering.Tools.ColorExtension;

    [SuppressMessage("Interoperability", "CA1416:Validate platform compatibility")]
    internal class BitmapTiffGenerator : ImageGeneratorBase<GcTiffWriter>
    {
        /// <summary>
        /// The page currently being drawn. It is null before the first page and after each frame is
        /// written, so ConvertFrame can tell whether a page is pending.
        /// </summary>
        private GcBitmap _bitmap;

        public BitmapTiffGenerator(PageExportOptions info, Func<int, Stream> streamProvider, GrapeCity.ActiveReports.Extensibility.Rendering.IRenderersFactory renderersFactory,
            IFontsFactory fonts, IImageConverterService converterService, LineBreakingAlgorithm lineBreaking)
            : base(info, streamProvider, renderersFactory, fonts, converterService, lineBreaking)
        {
        }

        protected override void ConvertFrame(GcTiffWriter writer)
        {
            // On the first NewPage there is no earlier page to write, so nothing happens.
            if (_bitmap == null)
            {
                return;
            }

            // CCITT Group 3 and 4 encode only black-and-white images, so the colour page is
            // converted first.
            if (info.Compression == TiffCompressionType.Ccitt3 || info.Compression == TiffCompressionType.Ccitt4)
            {
                // Quantizes the pixels in place, with Floyd–Steinberg error diffusion only when
                // Dithering is set, before the gray channel is taken as a bilevel bitmap.
                _bitmap.ShrinkARGBFormat(
                    1,
                    info.Dithering ? DitheringMethod.FloydSteinberg : DitheringMethod.None);
                var biLevel = _bitmap.ToBilevelBitmap(ColorChannel.Gray, false, false);
                writer.AppendFrame(biLevel);
            }
            else
            {
                writer.AppendFrame(_bitmap);
            }

            // The page is released and the field cleared, so the next page gets a fresh bitmap and
            // a later Dispose cannot append this page again.
            _bitmap.Dispose();
            _bitmap = null;
        }

        protected override IImage LoadImage(Stream stream) => GrapeCity.Documents.Drawing.Image.FromStream(stream, false);

        /// <summary>
        /// Called once, from Init. Every appended frame uses the compression in
        /// DefaultFrameSettings.
        /// </summary>
        protected override GcTiffWriter CreateWriter(Stream stream)
        {
            return new GcTiffWriter(stream, false, false)
            {
                DefaultFrameSettings = new TiffFrameSettings { Compression = ConvertCompression(info.Compression) }
            };
        }

        /// <summary>
        /// Maps the public enum to the library's enum; Rle is written as PackBits, and any value
        /// outside the five members throws.
        /// </summary>
        private static TiffCompression ConvertCompression(TiffCompressionType type) =>
            type switch
            {
                TiffCompressionType.None => TiffCompression.None,
                TiffCompressionType.Ccitt3 => TiffCompression.CcittGroup3,
                TiffCompressionType.Rle => TiffCompression.PackBits,
                TiffCompressionType.Lzw => TiffCompression.Lzw,
                TiffCompressionType.Ccitt4 => TiffCompression.CcittGroup4,
                _ => throw new ArgumentOutOfRangeException("compression", type, null),
            };

        /// <summary>
        /// The size arrives in twips and is truncated to whole pixels; 12240 twips wide at 96 DPI
        /// gives 12240 * 96 / 1440 = 816 px. The bitmap is opaque unless the background colour is
        /// transparent, and drawing is aliased.
        /// </summary>
        protected override GcGraphics CreateGraphics(SizeF sizepx)
        {
            var size = new Size((int)(sizepx.Width * info.DpiX / TwipsInInch), (int)(sizepx.Height * info.DpiY / TwipsInInch));
            _bitmap = new GcBitmap(size.Width, size.Height, !ColorExtension.IsTransparent(info.BackgroundColor),
                info.DpiX, info.DpiY, false);
            _bitmap.ApplyLicenseKey("YOUR-LICENSE-KEY");
            var gc = _bitmap.CreateGraphics(info.BackgroundColor);
            gc.Renderer.Aliased = true;

            return gc;
        }
    }
}
