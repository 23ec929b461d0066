/*
 * Renders a data visualizer into a transparent PNG of a given pixel size and resolution. GetImage
 * validates the size and resolution, then GetImageWithGcDoc draws through a GraphicsCanvas on a
 * GcBitmap and returns the encoded image as a stream.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.Documents.Imaging;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using ImageInfo = GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
    public static class DataVisualizerInfoExtensions
    {
        public static ImageInfo GetImage(
            this DataVisualizerInfo buffer,
            int width, int height, float dpiX, float dpiY,
            BackgroundRepeatOption? repeatOption = null,
            GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fonts = null)
        {
            // A non-positive width or height yields an empty ImageInfo instead of a bitmap.
            if (width <= 0 || height <= 0)
            {
                return new ImageInfo();
            }
            // A non-positive resolution on either axis falls back to 96 DPI.
            if (dpiX <= 0)
            {
                dpiX = 96;
            }
            if (dpiY <= 0)
            {
                dpiY = 96;
            }

            return GetImageWithGcDoc(buffer, width, height, dpiX, dpiY, repeatOption);
        }

        private static ImageInfo GetImageWithGcDoc(DataVisualizerInfo buffer, int width, int height, float dpiX, float dpiY, BackgroundRepeatOption? repeatOption = null)
        {
            // The bitmap is created with the requested DPI, so the physical size of the drawing
            // area matches the twip rectangle passed to the renderer.
            using (GcBitmap bitmap = new GcBitmap(width, height, false, dpiX, dpiY))
            {
                bitmap.ApplyLicenseKey("<license-key>");

                using (var gcDocGraphics = bitmap.CreateGraphics(Color.Transparent))
                {
                    using (var imageManager = new ImageManager(ImageConverterService.InstanceExport))
                    {
                        // The nested usings close the canvas, the image manager and the graphics
                        // before the bitmap is encoded.
                        using (GraphicsCanvas canvas = new GraphicsCanvas(gcDocGraphics, GlobalFonts.Fonts,
                            new GraphicsCanvas.CanvasSettings { ImageManager = imageManager }))
                        {
                            // The target rectangle is in twips, 1440 per inch: 200 px at 96 DPI
                            // gives 200 * 1440 / 96 = 3000 twips.
                            DataVisualizerRenderer.Render(buffer, canvas,
                                new RectangleF(0f, 0f, width * 1440 / dpiX, height * 1440 / dpiY), null, repeatOption);
                        }
                    }
                }

                // The stream is returned to the caller undisposed and rewound to the start so that
                // readers get the whole PNG.
                var ms = new System.IO.MemoryStream();
                bitmap.SaveAsPng(ms);
                ms.Position = 0;
                return new ImageInfo(ms, "image/png");
            }
        }
    }
}
