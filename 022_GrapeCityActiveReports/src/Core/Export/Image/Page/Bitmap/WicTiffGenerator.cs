/*
 * Writes report pages into a multi-frame TIFF using WIC bitmaps. It follows the same lifecycle as
 * BitmapTiffGenerator: CreateGraphics allocates a bitmap for each page, and ConvertFrame appends
 * it on the next NewPage or on Dispose and then releases it. Before appending, the page's graphics
 * are disposed. For CCITT compression the page goes through a FormatConverter into a 1-bit indexed
 * image, with or without ordered dithering. The writer's compression method is chosen by matching
 * enum names rather than through an explicit mapping.
 */
namespace GrapeCity.ActiveReports.Core.Export.Image.Page.Bitmap
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;

    using GrapeCity.ActiveReports.Drawing.Core;
    using GrapeCity.ActiveReports.Export.Image.Page;
    using GrapeCity.Documents.Drawing;
    using GrapeCity.Documents.DX.Direct2D;
    using GrapeCity.Documents.Imaging.Windows;

    using GrapeCity.ActiveReports.Rendering.Tools;

    [SuppressMessage("Interoperability", "CA1416:Validate platform compatibility")]
    internal class WicTiffGenerator : ImageGeneratorBase<GcWicTiffWriter>
    {
        /// <summary>
        /// The page being drawn. It is null before the first page and after each frame is written.
        /// </summary>
        private GcWicBitmap _bitmap;

        public WicTiffGenerator(PageExportOptions info, Func<int, System.IO.Stream> streamProvider,
            global::GrapeCity.ActiveReports.Extensibility.Rendering.IRenderersFactory renderersFactory, IFontsFactory fonts, GrapeCity.ActiveReports.Rendering.Image.IImageConverterService converterService, LineBreakingAlgorithm lineBreaking) 
            : base(info, streamProvider, renderersFactory, fonts, converterService, lineBreaking)
        {
        }

        protected override void ConvertFrame(GcWicTiffWriter writer)
        {
            if (_bitmap == null)
            {
                return;
            }

            // The page's graphics are released before its bitmap is appended, so no further
            // drawing happens on this page.
            _bitmap.Graphics.Dispose();

            if (info.Compression == TiffCompressionType.Ccitt3 || info.Compression == TiffCompressionType.Ccitt4)
            {
                // With dithering, the page is converted to 1-bit indexed with ordered 4x4
                // dithering; without it, the page goes straight to 1-bit.
                var ditheringForIndexedImage = info.Dithering
                                                   ? new FormatConverter(WicPixelFormat.Format1bppIndexed)
                                                   {
                                                       DitherType = WicDitherType.Ordered4x4
                                                   }
                                                   : new FormatConverter(WicPixelFormat.Format1bppIndexed)
                                                   {
                                                       DitherType = WicDitherType.None
                                                   };

                // The converted 1-bit copy is disposed right after it is appended; the source
                // bitmap is released below.
                using (var biLevel = _bitmap.Transform(ditheringForIndexedImage))
                {
                    writer.AppendFrame(biLevel);
                }
            }
            else
            {
                writer.AppendFrame(_bitmap);
            }

            // Clearing the field stops a later Dispose from appending this page a second time.
            _bitmap.Dispose();
            _bitmap = null;
        }

        /// <summary>
        /// Report images are decoded as WIC bitmaps through the cached image manager the base
        /// creates.
        /// </summary>
        protected override IImage LoadImage(System.IO.Stream stream) => new GcWicBitmap(stream);

        protected override GcWicTiffWriter CreateWriter(System.IO.Stream stream)
        {
            var writer = new GcWicTiffWriter(stream);
            writer.ApplyLicenseKey("YOUR-LICENSE-KEY");

            writer.CompressionLevel = 1f;
            // Names are matched case-insensitively, so each TiffCompressionType member must have a
            // WicTiffCompression member of the same name. A name with no match makes Enum.Parse
            // throw ArgumentException.
            writer.CompressionMethod = (WicTiffCompression)Enum.Parse(typeof(WicTiffCompression), info.Compression.ToString(), true);

            return writer;
        }

        /// <summary>
        /// The size is given in twips: 12240 twips wide at 300 DPI gives 2550 px, truncated.
        /// </summary>
        protected override GcGraphics CreateGraphics(SizeF sizepx)
        {
            var size = new Size((int)(sizepx.Width * info.DpiX / TwipsInInch), (int)(sizepx.Height * info.DpiY / TwipsInInch));
            _bitmap = new GcWicBitmap(size.Width, size.Height, !ColorExtension.IsTransparent(info.BackgroundColor),
                info.DpiX, info.DpiY);
            _bitmap.ApplyLicenseKey("YOUR-LICENSE-KEY");

            var wicGraphics = _bitmap.CreateGraphics(info.BackgroundColor);
            wicGraphics.RenderTarget.SetAntialiasMode(AntialiasMode.Aliased);
            
            return wicGraphics;
        }
    }
}
