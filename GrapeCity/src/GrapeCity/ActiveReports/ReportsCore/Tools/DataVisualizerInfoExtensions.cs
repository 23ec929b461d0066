using System.IO;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Browser;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.Documents.Imaging;
using DrawingColor = System.Drawing.Color;
using DrawingRectangle = System.Drawing.RectangleF;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
    /// <summary>
    /// Class that implements getting an image from DataVisualizer rendering data.
    /// </summary>
    public static class DataVisualizerInfoExtensions
    {
        /// <summary>
        /// Returns the image of the DataVisualizer using the specified size for rendering.
        /// </summary>
        /// <param name="buffer">The rendering data of the DataVisualizer.</param>
        /// <param name="width">The width of image.</param>
        /// <param name="height">The height of image.</param>
        /// <param name="dpiX">The target resolution.</param>
        /// <param name="dpiY">The target resolution.</param>
        /// <param name="repeatOption">Specifies whether to repeat the background image.</param>
        /// <returns>The image of the DataVisualizer.</returns>
        public static ImageInfo GetImage(this DataVisualizerInfo buffer, int width, int height, float dpiX, float dpiY, BackgroundRepeatOption? repeatOption = null, IFontsFactory fonts = null)
        {
            // A zero or negative size cannot form a bitmap, so an empty ImageInfo is returned
            // instead of throwing.
            if (width <= 0 || height <= 0)
                return new ImageInfo();
            // A non-positive resolution would divide by zero or flip the render area below, so it
            // falls back to 96 DPI.
            if (dpiX <= 0) dpiX = 96f;
            if (dpiY <= 0) dpiY = 96f;
            return GetImageWithGcDoc(buffer, width, height, dpiX, dpiY, repeatOption, fonts);
        }

        static ImageInfo GetImageWithGcDoc(DataVisualizerInfo buffer, int width, int height, float dpiX, float dpiY, BackgroundRepeatOption? repeatOption = null, IFontsFactory fonts = null)
        {
            // The bitmap is created without an opaque background, so areas the renderer leaves
            // untouched stay transparent in the PNG.
            using (var bmp = new GcBitmap(width, height, false, dpiX, dpiY))
            {
                bmp.ApplyLicenseKey("YOUR_LICENSE_KEY");
                using (var g = bmp.CreateGraphics(System.Drawing.Color.Transparent))
                {
                    using (var mng = new ImageManager(ImageConverterService.Instance))
                    {
                        // The canvas, image manager and graphics must all be disposed before the
                        // bitmap is saved, so drawing is complete when the PNG is written.
                        using (var canvas = new GraphicsCanvas(g, fonts: fonts ?? GlobalFonts.Fonts, settings: new GraphicsCanvas.CanvasSettings { ImageManager = mng }))
                            DataVisualizerRenderer.Render(
                                buffer,
                                canvas,
                                new DrawingRectangle(0, 0, width * 1440 / dpiX, height * 1440 / dpiY),
                                null,
                                repeatOption);
                    }
                }
                // The stream is not disposed here; ownership passes to the returned ImageInfo, and
                // the position is rewound so readers start at the first byte.
                var stream = new MemoryStream();
                bmp.SaveAsPng(stream);
                stream.Position = 0;
                return new ImageInfo(stream, "image/png");
            }
        }
    }
}
