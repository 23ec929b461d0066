/*
 * Draws text onto a GDI+ Graphics by rasterizing it offscreen and then drawing the result back.
 * DrawString converts the layout rectangle into the Graphics' world units and skips text outside
 * the clip or under half a device pixel. It then sizes a bitmap in device pixels from the
 * transform's scale and the DPI. On Windows the text is drawn straight into a locked GDI+ Bitmap
 * through a GcBitmap over the same memory; elsewhere it goes into a standalone GcBitmap and
 * round-trips through PNG. The bitmap is stretched back over the rectangle, then disposed, and the
 * Graphics' interpolation and pixel offset modes are restored.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Documents.Imaging;

namespace GrapeCity.ActiveReports.Core.Drawing.Gdi.Internal
{
    internal class GdiStringRenderer : ITextDrawer
    {
        /// <summary>
        /// Applied to each GcBitmap that either rendering path creates.
        /// </summary>
        internal const string LicenseKey = "YOUR-LICENSE-KEY";
        private readonly Graphics _graphics;
        private readonly GrapeCity.ActiveReports.Drawing.Core.IFontsFactory _fontsFactory;
        private readonly LineBreakingAlgorithm _lineBreaking;
        /// <summary>
        /// Reciprocal of twips per world unit (GetTwipsInUnit times PageScale), so multiplying a
        /// twip value by it gives world units. For example, 1440 twips become 96 when that product
        /// is 15.
        /// </summary>
        private readonly float _oneInch;
        private const int TwipsPerInch = 1440;

        /// <summary>
        /// Chooses between DrawInImageWin and DrawInImageGdi; evaluated once per process.
        /// </summary>
        private static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        public GdiStringRenderer(Graphics graphics, GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fontsFactory, LineBreakingAlgorithm lineBreaking)
        {
            _graphics = graphics;
            _fontsFactory = fontsFactory;
            _lineBreaking = lineBreaking;
            _oneInch = 1f / (_graphics.GetTwipsInUnit() * graphics.PageScale);
        }

        public void DrawString(string value, GrapeCity.ActiveReports.Drawing.FontInfo font, Color foreColor, RectangleF rect, GrapeCity.ActiveReports.Drawing.StringFormatEx format)
        {
            rect = new RectangleF(rect.X * _oneInch, rect.Y * _oneInch, rect.Width * _oneInch, rect.Height * _oneInch);
            // An empty ClipBounds disables the cull; otherwise text whose rectangle misses the
            // clip is not drawn.
            if (!_graphics.ClipBounds.IsEmpty)
            {
                if (!_graphics.ClipBounds.IntersectsWith(rect))
                    return;
            }
            // Length of the vector (x, y), with shortcuts when either component is zero. Applied
            // to matrix elements, it gives the transform's scale along each axis.
            Func<float, float, float> func = (x, y) =>
            {
                if (x == 0.0 && y == 0.0)
                    return 0.0f;
                if (x == 0.0)
                    return Math.Abs(y);
                return y == 0.0 ? Math.Abs(x) : (float)Math.Sqrt(x * (double)x + y * (double)y);
            };
            float[] elements = _graphics.Transform.Elements;
            float scaleX = func(elements[0], elements[2]);
            float scaleY = func(elements[1], elements[3]);
            float twipsPerUnit = _graphics.GetTwipsInUnit() * _graphics.PageScale;
            // World units times twipsPerUnit give twips, dividing by 1440 gives inches, and
            // multiplying by DPI gives device pixels. For example, width 96, scaleX 1,
            // twipsPerUnit 15 and DpiX 96 give 96 pixels.
            float pixelWidth = rect.Width * scaleX * twipsPerUnit / 1440f * _graphics.DpiX;
            float pixelHeight = rect.Height * scaleY * twipsPerUnit / 1440f * _graphics.DpiY;
            if (pixelHeight < 0.5 || pixelWidth < 0.5)
                return;
            // Adds width slack of at least one pixel, or ceil(scaleX) pixels when that is larger.
            // For example, 96.3 pixels at scaleX 1 becomes 97.3, giving a 98-pixel-wide bitmap.
            float paddedWidth = pixelWidth + Math.Max(1, (int)Math.Ceiling(scaleX));
            int width = (int)Math.Ceiling(paddedWidth);
            int height = (int)Math.Ceiling(pixelHeight);
            Image image = IsWindows ? DrawInImageWin(value, font, foreColor, rect, format, scaleX, scaleY, width, height, twipsPerUnit) : DrawInImageGdi(value, font, foreColor, rect, format, scaleX, scaleY, width, height, twipsPerUnit);
            try
            {
                System.Drawing.Drawing2D.PixelOffsetMode pixelOffsetMode = _graphics.PixelOffsetMode;
                System.Drawing.Drawing2D.InterpolationMode interpolationMode = _graphics.InterpolationMode;
                try
                {
                    // A non-zero product of M11 and M12 is treated as rotation or skew and gets
                    // bicubic smoothing; otherwise nearest-neighbour keeps the device-sized pixels
                    // crisp.
                    bool isSkewed = Math.Abs(_graphics.Transform.Elements[0] * _graphics.Transform.Elements[1]) > 1E-06;
                    _graphics.InterpolationMode = isSkewed ? System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic : System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                    _graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                    // Inverse of the pixel formula above, so the whole bitmap, padding included,
                    // maps back to world units. For example, 98 pixels with DpiX 96, scaleX 1 and
                    // twipsPerUnit 15 give 98 units.
                    RectangleF destRect = new RectangleF(new PointF(rect.X, rect.Y), new SizeF(image.Width * 1440f / (_graphics.DpiX * scaleX * twipsPerUnit), image.Height * 1440f / (_graphics.DpiY * scaleY * twipsPerUnit)));
                    _graphics.DrawImage(image, destRect);
                }
                finally
                {
                    _graphics.PixelOffsetMode = pixelOffsetMode;
                    _graphics.InterpolationMode = interpolationMode;
                }
            }
            finally
            {
                image.Dispose();
            }
        }

        /// <summary>
        /// Returns a bitmap that the caller owns and must dispose. On any failure the bitmap is
        /// disposed here and the exception rethrown.
        /// </summary>
        private Image DrawInImageWin(string str, GrapeCity.ActiveReports.Drawing.FontInfo font, Color foreColor, RectangleF layoutRectangle, GrapeCity.ActiveReports.Drawing.StringFormatEx format, float scaleX, float scaleY, int width, int height, float unitSize)
        {
            Bitmap output = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            try
            {
                // The resolution is the device DPI multiplied by the transform scale, matching the
                // GcBitmap created below.
                output.SetResolution(_graphics.DpiX * scaleX, _graphics.DpiY * scaleY);
                using (Graphics graphics = Graphics.FromImage(output))
                    graphics.Clear(Color.Transparent);
                BitmapData bitmapdata = output.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                try
                {
                    // The GcBitmap wraps the locked pixel memory, so drawing on it writes straight
                    // into output. UnlockBits in the finally commits those pixels.
                    using (GcBitmap gcBitmap = new GcBitmap(bitmapdata.Scan0, width, height, false, false, _graphics.DpiX * scaleX, _graphics.DpiY * scaleY))
                    {
                        gcBitmap.ApplyLicenseKey(LicenseKey);
                        using (GcBitmapGraphics gcBitmapGraphics = gcBitmap.CreateGraphics(Color.Transparent))
                        {
                            IDrawingCanvas canvas = new GraphicsCanvas(gcBitmapGraphics, _fontsFactory, new GraphicsCanvas.CanvasSettings { LineBreaking = _lineBreaking });
                            // The layout rectangle is moved to the origin and its size multiplied
                            // by unitSize, turning world units back into twips for the canvas.
                            using (BrushEx brush = canvas.CreateSolidBrush(foreColor))
                                canvas.DrawString(str, font, brush, new RectangleF(0.0f, 0.0f, layoutRectangle.Width * unitSize, layoutRectangle.Height * unitSize), format);
                        }
                    }
                }
                finally
                {
                    output.UnlockBits(bitmapdata);
                }
            }
            catch
            {
                output.Dispose();
                throw;
            }
            return output;
        }

        private Image DrawInImageGdi(string str, GrapeCity.ActiveReports.Drawing.FontInfo font, Color foreColor, RectangleF layoutRectangle, GrapeCity.ActiveReports.Drawing.StringFormatEx format, float scaleX, float scaleY, int width, int height, float unitSize)
        {
            using (GcBitmap gcBitmap = new GcBitmap(width, height, false, _graphics.DpiX * scaleX, _graphics.DpiY * scaleY, false))
            {
                gcBitmap.ApplyLicenseKey(LicenseKey);
                MemoryStream memoryStream;
                using (GcBitmapGraphics gcBitmapGraphics = gcBitmap.CreateGraphics(Color.Transparent))
                {
                    // Aliased rendering is switched on only on this path.
                    gcBitmapGraphics.Renderer.Aliased = true;
                    IDrawingCanvas canvas = new GraphicsCanvas(gcBitmapGraphics, _fontsFactory, new GraphicsCanvas.CanvasSettings
                    {
                        LineBreaking = _lineBreaking
                    });
                    gcBitmapGraphics.FillRectangle(new Rectangle(0, 0, width, height), Color.Transparent);
                    using (BrushEx brush = canvas.CreateSolidBrush(foreColor))
                        canvas.DrawString(str, font, brush, new RectangleF(0.0f, 0.0f, layoutRectangle.Width * unitSize, layoutRectangle.Height * unitSize), format);
                }
                // The stream is not disposed because Image.FromStream may read from it later and
                // needs it open for the life of the returned image, which the caller disposes.
                memoryStream = new MemoryStream();
                gcBitmap.SaveAsPng(memoryStream);
                memoryStream.Position = 0L;
                return Image.FromStream(memoryStream);
            }
        }

    }
}
