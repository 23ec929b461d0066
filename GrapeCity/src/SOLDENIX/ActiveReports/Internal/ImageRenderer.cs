/*
 * Rasterises a layout area into a transparent PNG at a requested resolution. Render draws content
 * and background, and RenderBackground draws only the background. Both go through RenderImpl,
 * which sizes a GcBitmap, wraps its graphics in a GraphicsCanvas and hands a GraphicsRenderContext
 * to GraphicalRenderer. The PNG comes back in an ImageInfo as a MemoryStream rewound to its start.
 */
using System.Drawing;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.Documents.Imaging;
using GrapeCity.ActiveReports.Configuration;

namespace GrapeCity.ActiveReports.Internal
{
    internal class ImageRenderer : IImageRenderer
    {
        /// <summary>
        /// Fallback resolution for either axis whose requested DPI is zero or negative.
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

        public ImageInfo Render(ILayoutArea area, string format, SizeF dpi)
        {
            return RenderImpl(area, format, dpi);
        }

        public ImageInfo RenderBackground(ILayoutArea area, string format, SizeF dpi)
        {
            return RenderImpl(area, format, dpi, false, true);
        }

        private ImageInfo RenderImpl(ILayoutArea area, string format, SizeF dpi, bool renderContent = true, bool renderBackground = true, bool renderExtra = false)
        {
            float x = dpi.Width;
            float y = dpi.Height;
            // Each axis is fixed on its own, so a DPI of (0, 150) becomes (96, 150).
            if (x <= 0)
            {
                x = PixelsPerInch;
            }
            if (y <= 0)
            {
                y = PixelsPerInch;
            }
            dpi = new SizeF(x, y);

            // Area dimensions are divided by 1440 per inch. For example, a width of 2880 at 96 DPI
            // gives 2880 * 96 / 1440 = 192 pixels, with fractions truncated.
            var size = new Size((int)(area.Width * dpi.Width / 1440f), (int)(area.Height * dpi.Height / 1440f));
            if (size.Width < 1 || size.Height < 1)
            {
                // Probably, component isn't present on the page.
                return new ImageInfo();
            }

            using (var image = new GcBitmap(size.Width, size.Height, false, dpi.Width, dpi.Height))
            {
                image.ApplyLicenseKey("YOUR_LICENSE_KEY");
                using (var g = image.CreateGraphics(Color.Transparent))
                {
                    var lb = area.GetLineBreaking();
                    using (var imageManager = new ImageManager(ImageConverterService.InstanceExport))
                    using (var canvas = new GraphicsCanvas(g, _fonts, new GraphicsCanvas.CanvasSettings { LineBreaking = lb, ImageManager = imageManager }))
                    {
                        var metrics = new TextMetricsProvider(_fonts, new TextMetricsProvider.TextSettings { LineBreaking = lb});
                        var draw = (IDrawingCanvas)canvas;
                        using (var brush = draw.CreateSolidBrush(Color.Transparent))
                        {
                            draw.FillRectangle(brush, new RectangleF(0, 0, area.Width, area.Height));
                            // Shifting by the area's negative Left and Top maps its top-left
                            // corner to the bitmap origin, so items positioned on the page land
                            // inside the image.
                            draw.Transform = draw.Transform.Translate(-area.Left, -area.Top, MatrixOrderEx.Prepend);
                            GraphicalRenderer.Instance.Render(CreateRenderContext(draw, metrics, _renderersFactory, renderContent, renderBackground, renderExtra), area);
                        }
                    }
                }

                var result = new MemoryStream();
                image.SaveAsPng(result);
                // Rewinding lets the caller read the PNG from the start; the stream is not
                // disposed here and passes to the ImageInfo.
                result.Position = 0;
                return new ImageInfo(result, "image/png");
            }
        }

        private static GraphicsRenderContext CreateRenderContext(IDrawingCanvas canvas, ITextMetricsProvider metrics, IRenderersFactory renderersFactory, bool renderContent = true, bool renderBackground = true, bool renderExtra = false)
        {
            return new GraphicsRenderContext(new TargetDeviceProvider(), canvas, metrics, renderersFactory, null, null, renderContent, renderBackground, renderExtra);
        }

        private class TargetDeviceProvider : ITargetDevice
        {
            /// <summary>
            /// Only the TargetDevice feature reports support, for every device kind; any other
            /// feature is reported unsupported with no kind.
            /// </summary>
            public DeviceCapabilities this[Features feature] => feature == Features.TargetDevice ? new DeviceCapabilities(true, TargetDeviceKind.All) : new DeviceCapabilities(false, null);
        }
    }
}
