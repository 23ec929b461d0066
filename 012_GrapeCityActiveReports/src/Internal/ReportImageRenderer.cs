/*
 * Draws a laid-out report area into a PNG bitmap, or into an SVG document when the MIME type is
 * "image/svg+xml", and returns it as a rewound stream in an ImageInfo. Both public entry points go
 * through RenderImpl. It converts the area's twip size to pixels at the requested DPI and wraps
 * the GcGraphics target in a GraphicsCanvas with shared fonts, line breaking and an image manager.
 * It then hands a render context to the shared GraphicalRenderer. RenderBackground only switches
 * content drawing off, and borders are off in both paths.
 */
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.ReportsCore.Tools;

namespace GrapeCity.ActiveReports.Internal
{
    internal class ReportImageRenderer : IImageRenderer
    {
        /// <summary>
        /// Reports only MapTileProviders as supported, with kind Other. Every other feature comes
        /// back unsupported with no device kind.
        /// </summary>
        private class TargetDevice : ITargetDevice
        {
            public DeviceCapabilities this[Features feature] => feature == Features.MapTileProviders ? new DeviceCapabilities(true, TargetDeviceKind.Other) : new DeviceCapabilities(false, null);
        }

        private const int PixelsPerInch = 96;
        private readonly IRenderersFactory _renderersFactory;
        private readonly Drawing.Core.IFontsFactory _fonts;

        public ReportImageRenderer(IRenderersFactory renderersFactory, Drawing.Core.IFontsFactory fonts)
        {
            _renderersFactory = renderersFactory;
            // A null font factory falls back to the global font collection.
            _fonts = fonts ?? Drawing.Core.GlobalFonts.Fonts;
        }

        public ImageInfo Render(ILayoutArea layoutArea, string mimeType, SizeF dpi)
        {
            return RenderImpl(layoutArea, mimeType, dpi);
        }

        public ImageInfo RenderBackground(ILayoutArea layoutArea, string mimeType, SizeF dpi)
        {
            // Draws only the background: content is off, background stays on and borders keep
            // their default of off.
            return RenderImpl(layoutArea, mimeType, dpi, doContent: false);
        }

        private ImageInfo RenderImpl(ILayoutArea layoutArea, string mimeType, SizeF dpi, bool doContent = true, bool doBackground = true, bool doBorders = false)
        {
            float dpiX = dpi.Width;
            float dpiY = dpi.Height;
            // Each DPI axis falls back to 96 on its own, so (0, 150) becomes (96, 150).
            if (dpiX <= 0)
                dpiX = PixelsPerInch;
            if (dpiY <= 0)
                dpiY = PixelsPerInch;
            dpi = new SizeF(dpiX, dpiY);
            // Layout sizes are in twips (1440 per inch). A 2880-twip-wide area at 96 DPI gives
            // 2880 * 96 / 1440 = 192 pixels, and the cast truncates any fraction.
            System.Drawing.Size size = new System.Drawing.Size(
               (int)(layoutArea.Width * dpi.Width / 1440),
               (int)(layoutArea.Height * dpi.Height / 1440));

            // An area smaller than one pixel on either axis returns an empty ImageInfo instead of
            // creating a zero-sized bitmap.
            if (size.Width < 1 || size.Height < 1)
            {
                return new ImageInfo();
            }

            bool svg = mimeType == "image/svg+xml";
            // For SVG the bitmap stays null. A using block on a null reference is allowed and
            // disposes nothing.
            Documents.Imaging.GcBitmap bitmap = svg ? null : new Documents.Imaging.GcBitmap(size.Width, size.Height, false, dpi.Width, dpi.Height);
            using (bitmap)
            {
                Documents.Drawing.GcGraphics graphics;
                if (svg)
                {
                    Documents.Svg.GcSvgGraphics ggr = new Documents.Svg.GcSvgGraphics(size.Width, size.Height);
                    ggr.ApplyLicenseKey("YOUR_LICENSE_KEY");
                    graphics = ggr;
                }
                else
                {
                    bitmap.ApplyLicenseKey("YOUR_LICENSE_KEY");
                    graphics = bitmap.CreateGraphics(Color.Transparent);
                }
                using (graphics)
                {
                    var lineBreaking = layoutArea.GetLineBreaking();
                    using (Drawing.Core.ImageManager imageManager = new Drawing.Core.ImageManager(ImageConverterService.InstanceExport))
                    using (Drawing.Core.GraphicsCanvas gc = new Drawing.Core.GraphicsCanvas(graphics, _fonts, new Drawing.Core.GraphicsCanvas.CanvasSettings{LineBreaking = lineBreaking, ImageManager = imageManager}))
                    {
                        var tmp = new Drawing.Core.TextMetricsProvider(_fonts, new Drawing.Core.TextMetricsProvider.TextSettings{LineBreaking = lineBreaking});
                        var canvas = (IDrawingCanvas)gc;
                        using (var bgBrush = canvas.CreateSolidBrush(Color.Transparent))
                        {
                            // Clears the target to transparent before the origin is shifted.
                            canvas.FillRectangle(bgBrush, new RectangleF(0, 0, layoutArea.Width, layoutArea.Height));

                            // Shifting by minus Left and Top puts the area's top-left corner at
                            // the image origin, whatever its position on the page.
                            canvas.Transform = MatrixEx.Translate(canvas.Transform, -layoutArea.Left, -layoutArea.Top);
                            Rendering.GraphicalRenderer.Instance.Render(CreateRenderContext(canvas, tmp, _renderersFactory, doContent, doBackground, doBorders), layoutArea);
                        }

                        // The SVG result is serialized while the graphics object is still alive.
                        // The PNG path instead saves the bitmap after the canvas and graphics
                        // scopes have closed.
                        if (svg)
                        {
                            var memorySr = new MemoryStream();
                            Documents.Svg.GcSvgGraphics ggr = (Documents.Svg.GcSvgGraphics)graphics;
                            ggr.ToSvgDocument().Save(memorySr);
                            memorySr.Position = 0;
                            return new ImageInfo(memorySr, mimeType);
                        }
                    }
                }
                var ms = new MemoryStream();
                bitmap.SaveAsPng(ms);
                // The stream is rewound so the caller reads the image from its start.
                ms.Position = 0;
                return new ImageInfo(ms, "image/png");
            }
        }

        /// <summary>
        /// Each render gets a fresh TargetDevice. The two null arguments are passed through
        /// unchanged.
        /// </summary>
        private static GraphicsRenderContext CreateRenderContext(IDrawingCanvas canvas, ITextMetricsProvider metricsProvider, IRenderersFactory renderersFactory, bool doContent = true, bool doBackground = true, bool doBorders = false)
        {
            return new GraphicsRenderContext(new TargetDevice(), canvas, metricsProvider, renderersFactory, null, null, doContent, doBackground, doBorders);
        }
    }
}
