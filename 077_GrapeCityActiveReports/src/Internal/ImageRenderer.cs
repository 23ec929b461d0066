/*
 * Renders a report layout area to an image, either a PNG bitmap or an SVG document, and returns it
 * as a stream with its MIME type. Render and RenderBackground both go through RenderImpl and
 * differ only in the repeatOnNewPage flag passed down to the render context. RenderImpl sizes the
 * target from the area's dimensions and the requested resolution, then builds a GcGraphics surface
 * and wraps it in a GraphicsCanvas. It translates the canvas so the area's top-left corner lands
 * at the origin and hands the drawing to GraphicalRenderer, using a context built by
 * CreateRenderContext.
 */
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Core;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;

namespace GrapeCity.ActiveReports.Internal
{
    internal class ImageRenderer : IImageRenderer
    {
        /// <summary>
        /// Default resolution used when a requested DPI is zero or negative.
        /// </summary>
        private const int PixelsPerInch = 96;
        private readonly IRenderersFactory _renderersFactory;
        private readonly IFontsFactory _fonts;

        public ImageRenderer(IRenderersFactory renderersFactory, IFontsFactory fonts)
        {
            _renderersFactory = renderersFactory;
            // A null fonts factory falls back to the global fonts.
            _fonts = fonts ?? GlobalFonts.Fonts;
        }

        /// <summary>
        /// Device description given to the render context: it reports only the TargetDevice feature
        /// as supported, for all device kinds, and reports every other feature as unsupported.
        /// </summary>
        private class TargetDeviceProvider : ITargetDevice
        {
            public DeviceCapabilities this[Features feature]
            {
                get
                {
                    switch (feature)
                    {
                        case Features.TargetDevice:
                            return new DeviceCapabilities(true, TargetDeviceKind.All);
                        default:
                            return new DeviceCapabilities(false);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the render context around the fixed device description; the two null arguments
        /// are passed through to GraphicsRenderContext unchanged.
        /// </summary>
        private static GraphicsRenderContext CreateRenderContext(IDrawingCanvas drawingCanvas, ITextMetricsProvider provider,
            IRenderersFactory renderersFactory,
            bool repeatOnNewPage = true,
            bool width100Percent = true, bool noClip = false)
        {
            var target = new TargetDeviceProvider();
            var context = new GraphicsRenderContext(target, drawingCanvas, provider, renderersFactory, null, null, repeatOnNewPage, width100Percent, noClip);
            return context;
        }

        public ImageInfo Render(ILayoutArea layoutArea, string mimeType, SizeF resolution2)
        {
            return RenderImpl(layoutArea, mimeType, resolution2, true);
        }

        /// <summary>
        /// Same as Render except that repeatOnNewPage is false.
        /// </summary>
        public ImageInfo RenderBackground(ILayoutArea layoutArea, string mimeType, SizeF resolution2)
        {
            return RenderImpl(layoutArea, mimeType, resolution2, false);
        }

        private ImageInfo RenderImpl(ILayoutArea layoutArea, string mimeType, SizeF resolution,
            bool repeatOnNewPage = true,
            bool width100Percent = true, bool noClip = false)
        {
            // Each axis is checked separately, so a resolution of (0, 150) becomes (96, 150).
            var width = resolution.Width;
            if (width <= 0)
            {
                width = PixelsPerInch;
            }

            var height = resolution.Height;
            if (height <= 0)
            {
                height = PixelsPerInch;
            }

            resolution = new SizeF(width, height);
            // Layout coordinates are divided by 1440, which treats them as 1440 units per inch.
            // For example, an area 14400 wide at 96 DPI gives 14400 * 96 / 1440 = 960 pixels. The
            // int cast truncates toward zero.
            var size = new Size((int)(layoutArea.Width * resolution.Width / 1440),
                (int)(layoutArea.Height * resolution.Height / 1440));
            // An area that comes out below one pixel on either axis yields an empty ImageInfo
            // rather than a zero-sized surface.
            if (size.Width < 1 || size.Height < 1)
            {
                return new ImageInfo();
            }

            var isSvg = mimeType == "image/svg+xml";
            // SVG output needs no bitmap, and a null bitmap is allowed by the using statement
            // below, which skips disposing a null resource.
            var bitmap = isSvg ? null : new GcBitmap(size.Width, size.Height, false, resolution.Width, resolution.Height, false);
            using (bitmap)
            {
                GcGraphics graphics;
                if (isSvg)
                {
                    graphics = new GcSvgGraphics(size.Width, size.Height);
                    ((GcSvgGraphics) graphics).ApplyLicenseKey(
                        "YOUR-LICENSE-KEY");
                }
                else
                {
                    bitmap.ApplyLicenseKey(
                        "YOUR-LICENSE-KEY");
                    graphics = bitmap.CreateGraphics(Color.Transparent);
                }
                using (graphics)
                {
                    // The same line-breaking settings go to both the canvas and the text metrics
                    // provider, so text is measured and drawn the same way.
                    var lineBreaking = layoutArea.GetLineBreaking();
                    using (var imageManager =
                        new ImageManager(ImageConverterService.InstanceExport))
                    using (var gc = new GraphicsCanvas(graphics, _fonts,
                        new GraphicsCanvas.CanvasSettings
                        {
                            LineBreaking = lineBreaking,
                            ImageManager = imageManager
                        }))
                    {
                        var tp = new TextMetricsProvider(_fonts, new TextMetricsProvider.TextSettings
                        {
                            LineBreaking = lineBreaking
                        });
                        var cpas = (IDrawingCanvas)gc;
                        using (var solidBrush = cpas.CreateSolidBrush(Color.Transparent))
                        {
                            // The fill uses untranslated coordinates and covers the area's full
                            // size from the origin, before the offset transform is applied.
                            cpas.FillRectangle(solidBrush,
                                new RectangleF(0, 0, layoutArea.Width, layoutArea.Height));
                            // Prepending a translation by -Left, -Top maps the area's own top-left
                            // corner to the image origin, so items positioned in page coordinates
                            // land inside the image.
                            cpas.Transform = MatrixEx.Translate(cpas.Transform, -layoutArea.Left, -layoutArea.Top,
                                MatrixOrderEx.Prepend);
                            GraphicalRenderer.Instance.Render(
                                CreateRenderContext(cpas, tp, _renderersFactory,
                                    repeatOnNewPage, width100Percent, noClip),
                                layoutArea);
                        }
                        if (isSvg)
                        {
                            // The SVG result returns from inside the using blocks, so only bitmap
                            // output reaches the PNG save below.
                            var stream2 = new MemoryStream();
                            ((GcSvgGraphics) graphics).ToSvgDocument().Save(stream2);
                            // Rewinding lets the consumer read the stream from the start.
                            stream2.Position = 0;
                            return new ImageInfo(stream2, "image/svg+xml");
                        }
                    }
                }

                {
                    // Reached only for bitmap output, after the graphics object has been disposed;
                    // the PNG is written from the bitmap itself.
                    var stream1 = new MemoryStream();
                    bitmap.SaveAsPng(stream1);
                    stream1.Position = 0;
                    return new ImageInfo(stream1, "image/png");
                }
            }
        }
    }
}
