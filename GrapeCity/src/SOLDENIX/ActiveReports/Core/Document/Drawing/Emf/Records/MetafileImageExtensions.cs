/*
 * Tells metafiles apart from other images by their first four bytes, then either rasterizes the
 * metafile or passes the other data through. ConvertToPngIfMetafile and DrawImageOrMetafile both
 * copy non-seekable input into a MemoryStream first, then call IsMetafile, which puts the position
 * back where it was. For a metafile, DrawMetafile runs EmfRenderer over the same bytes twice. The
 * first pass goes into MeasuringMetafileDevice, which draws nothing and only keeps the frame and
 * size the renderer assigns, and this picks the bitmap size. The second pass draws into a
 * GcBitmap, which is then handed to a callback.
 */
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Metafile.Tools;
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using NumericsMatrix3x2 = System.Numerics.Matrix3x2;
using System.Numerics;
using Pen = GrapeCity.Documents.Drawing.Pen;
using Brush = GrapeCity.Documents.Drawing.Brush;


namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
    internal static class MetafileImageExtensions
    {
        /// <summary>
        /// These are the four-byte signatures compared with the start of the stream. A match on any
        /// entry makes IsMetafile return true.
        /// </summary>
        private static readonly byte[][] MetafileHeaders = new[]
        {
            new byte[] { 1, 0, 9, 0 },   // WMF Header 
            new byte[] { 2, 0, 9, 0 },   // WMFAddtional Header
            new byte[] { 0xD7, 0xCD, 0xC6, 0x9A },   // WMF Placeable
            new byte[] { 1, 0, 0, 0 },   // EMF
        };

        /// <summary>
        /// Returns a value indicating whether an object is a metafile or not
        /// </summary>
        /// <param name="imageOrMetafile">stream</param>
        /// <returns>true - metafile</returns>
        public static bool IsMetafile(this Stream imageOrMetafile)
        {
            // Length needs a seekable stream, which is why both public callers copy non-seekable
            // input before calling here.
            if (imageOrMetafile == null || imageOrMetafile.Length < 4)
                return false;

            // The read moves the position forward by four. Moving it back means GcBitmap.Load or
            // the renderer later starts at the same byte as before the check.
            var header = new byte[4];
            imageOrMetafile.Read(header, 0, 4);
            //return back to a start position
            imageOrMetafile.Position -= 4;

            bool isMetafile = false;
            // Each entry is compared byte by byte, and the first full match ends the search.
            // Example: for input 1,0,0,0, entry {1,0,9,0} fails at byte 2, and {2,0,9,0} and the
            // third entry fail at byte 0. Entry {1,0,0,0} matches, so the method returns true.
            for (int i = 0; i < MetafileHeaders.Length; i++)
            {
                var h = MetafileHeaders[i];

                bool equal = true;
                for (int j = 0; j < h.Length; j++)
                {
                    if (h[j] != header[j])
                    {
                        equal = false;
                        break;
                    }
                }

                if (equal)
                {
                    isMetafile = true;
                    break;
                }
            }

            return isMetafile;
        }

        /// <summary>
        /// Converts a metafile to PNG bitmap
        /// </summary>
        /// <param name="imageOrMetafile">stream</param>
        /// <param name="backColor">backgraound color</param>
        /// <param name="fonts">font provider used for rendering</param>
        /// <returns>image or metafile stream</returns>
        public static Stream ConvertToPngIfMetafile(this Stream imageOrMetafile, Color backColor, IFontProvider fonts = null)
        {
            // Here null or too-short seekable input throws, while DrawImageOrMetafile just
            // returns. For non-seekable input, the length can only be checked after copying.
            if (imageOrMetafile == null || (imageOrMetafile.CanSeek && imageOrMetafile.Length < 4))
                throw new ArgumentException("Invalid input stream", nameof(imageOrMetafile));

            //this is specific for GcWmfReader, because it requires non-read only streams
            if (!imageOrMetafile.CanSeek)
            {
                // From here on the method works on the in-memory copy, rewound to 0. If the data
                // is not a metafile, that copy is what gets returned.
                var buffer = new MemoryStream();
                imageOrMetafile.CopyTo(buffer);
                buffer.Position = 0;
                imageOrMetafile = buffer;
                if (imageOrMetafile.Length < 4)
                    throw new ArgumentException("Invalid input stream", nameof(imageOrMetafile));
            }

            // Data that is not a metafile is returned at the position it had before the check.
            if (!imageOrMetafile.IsMetafile())
                return imageOrMetafile;

            var stream = new MemoryStream();

            // Empty dest bounds and a null clip mean sizing has no fallback. If the metafile gives
            // neither a frame nor a size, the size is 0x0, DrawMetafile returns false, and the
            // input stream is returned unconverted.
            if (DrawMetafile(imageOrMetafile, RectangleF.Empty, null, backColor, (bmp) =>
            {
                bmp.SaveAsPng(stream, null);
            }, fonts))
            {
                // The PNG stream is rewound so the caller can read it from the start.
                stream.Position = 0;
                return stream;
            }
            else
                return imageOrMetafile;
        }

        public static void DrawImageOrMetafile(this GcGraphics graphics, Stream imageOrMetafile, RectangleF destBounds, RectangleF? clipBounds, ImageAlign align, float opacity = 1, IFontProvider fonts = null)
        {
            if (imageOrMetafile == null || (imageOrMetafile.CanSeek && imageOrMetafile.Length < 4))
                return;

            //this is specific for GcWmfReader, because it requires non-read only streams
            if (!imageOrMetafile.CanSeek)
            {
                var buffer = new MemoryStream();
                imageOrMetafile.CopyTo(buffer);
                buffer.Position = 0;
                imageOrMetafile = buffer;
                if (imageOrMetafile.Length < 4)
                    return;
            }

            if (imageOrMetafile.IsMetafile())
            {
                // A transparent background lets areas the metafile leaves unpainted show the
                // target through. DrawImage then fits the rendered bitmap into destBounds with the
                // given alignment and opacity. If no positive size can be found, nothing is drawn.
                DrawMetafile(imageOrMetafile, destBounds, clipBounds, Color.Transparent, (bmp) =>
                {
                    graphics.DrawImage(bmp, destBounds, clipBounds, align, opacity);
                }, fonts);
            }
            else
            {
                // Other data is loaded as a raster image from the current position and disposed
                // once drawn.
                using (var img = new GcBitmap())
                {
                    img.ApplyLicenseKey("YOUR_LICENSE_KEY");
                    img.Load(imageOrMetafile);

                    graphics.DrawImage(img, destBounds, clipBounds, align, opacity);
                }
            }
        }

        private static bool DrawMetafile(Stream imageOrMetafile, RectangleF destBounds, RectangleF? clipBounds, Color backColor, Action<GcBitmap> onDraw, IFontProvider fonts)
        {
            // This is the resolution recorded on the created bitmap. Its pixel width and height
            // come from GetMetafileSize.
            const float dpi = 96.0f;

            // The measuring pass reads through the records. Restoring the position lets the
            // drawing pass read them again from the same start.
            var pos = imageOrMetafile.Position;
            var size = GetMetafileSize(imageOrMetafile, destBounds, clipBounds);
            imageOrMetafile.Position = pos;

            if (size.Width > 0 && size.Height > 0)
            {
                using (var img = new GcBitmap(size.Width, size.Height, false, dpi, dpi))
                {
                    img.ApplyLicenseKey("YOUR_LICENSE_KEY");
                    // The graphics is created with backColor as its background and is disposed
                    // before onDraw runs, so the callback receives the bitmap after rendering has
                    // finished.
                    using (var gg = img.CreateGraphics(backColor))
                    {
                        EmfRenderer.Render(new BinaryReader(imageOrMetafile), new GcGraphicsAdapter(gg, fonts), null, false);
                    }
                    onDraw(img);
                }
                // The bitmap is disposed when the using block ends, so onDraw must finish with it
                // inside the callback.
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// The size is chosen in order: the Frame set during measuring, truncated to whole numbers,
        /// then the Size the renderer set, then the clip bounds, then the destination bounds. The
        /// last two are floored. Each step is used only if the previous result has a zero width or
        /// height. Example: with frame 0x0, size 0x0, no clip and destBounds 120.7x80.2, the result
        /// is 120x80.
        /// </summary>
        private static Size GetMetafileSize(Stream imageOrMetafile, RectangleF destBounds, RectangleF? clipBounds)
        {
            // get the metafile size
            var r = new MeasuringMetafileDevice();
            EmfRenderer.Render(new BinaryReader(imageOrMetafile), r, null, false);

            var size = new Size((int)r.Frame.Width, (int)r.Frame.Height);
            if (size.Width == 0 || size.Height == 0)
                size = r.Size;
            if (size.Width == 0 || size.Height == 0)
                size = clipBounds != null ? new Size((int)Math.Floor(clipBounds.Value.Size.Width), (int)Math.Floor(clipBounds.Value.Size.Height)) : new Size((int)Math.Floor(destBounds.Size.Width), (int)Math.Floor(destBounds.Size.Height));

            return size;
        }

        /// <summary>
        /// This graphics context draws nothing. Every drawing, path, clip and transform call is
        /// empty, and the properties only keep what the renderer assigns. A render pass into it
        /// therefore just collects values such as Frame and Size, and IsMeasuringDevice reports
        /// true.
        /// </summary>
        private sealed class MeasuringMetafileDevice : IGraphicsContext, IDisposable
        {
            /// <summary>
            /// Besides the auto-properties, this list and the flag below are the only state.
            /// HandleTable always returns this same list.
            /// </summary>
            private readonly ArrayList _handleTable = new ArrayList();
            private bool _isWordpadDocObject;

            public void Dispose() { }
            public void DrawLines(PointF[] points) { }
            public void DrawLinesTo(PointF[] points) { }
            public void DrawBeziers(PointF[] points) { }
            public void DrawBeziersTo(PointF[] points) { }
            public void DrawLineTo(Point toPoint) { }
            public void MoveTo(Point toPoint) { }
            public void Polygon(PointF[] points) { }
            public void Polygons(PolyPath[] polys) { }

            public void Rectangle(Rectangle boundingBox) { }
            public void FillRectangle(Rectangle boundingBox, Color color) { }
            public void FillRectangle(Rectangle boundingBox, Brush brush) { }
            public void RoundRectangle(Rectangle boundingBox, int cornerWidth, int cornerHeight) { }
            public void Ellipse(Rectangle boundingBox) { }

            public void DrawCurrentPath() { }
            public void FillCurrentPath() { }
            public void ResetCurrentPath() { }

            public void DrawImage(byte[] image, Rectangle destRect, Rectangle srcRect, bool makeTransparent) { }

            public void DrawString(string text, Rectangle rcl, bool logical) { }
            public void DrawPie(DrawBox box, PointF ptStart, PointF ptEnd) { }

            public bool IsWordpadDocObject
            {
                get => _isWordpadDocObject;
                set => _isWordpadDocObject = value;
            }
            public ArrayList HandleTable => _handleTable;
            public void SaveContext() { }
            public void RestoreContext(int relative) { }

            public void SaveHandleTable() { }
            public void RestoreHandleTable() { }

            public void IntersectClip(Rectangle clipRect) { }
            public void IntersectClipDeviceUnits(Rectangle clipRect) { }
            public void ResetClip() { }
            public void IntersectClipWithCurrentPath() { }

            public Pen Pen { get; set; }
            public ROP2 Rop2 { get; set; }
            public Brush Brush { get; set; }
            public FontDescriptor Font { get; set; }

            public void BeginPath() { }
            public void EndPath() { }
            public void CloseFigure() { }

            public SizeF Frame { get; set; }
            public Point WindowOrigin { get; set; }
            public Size WindowExtent { get; set; }
            public Point ViewportOrigin { get; set; }
            public Size ViewportExtent { get; set; }

            public MapMode MapMode { get; set; }
            public void SetScaleTransform(float matrix) { }
            public void MultiplyScaleTransform(float matrix) { }

            public void MultiplyTransform(NumericsMatrix3x2 matrix, bool append) { }

            public void SetTransform(NumericsMatrix3x2 matrix) { }

            public Color TextColor { get; set; }
            public Color BackColor { get; set; }
            public GdiTextAlign TextAlign { get; set; }
            public GdiBackgroundFillMode BackgroundFillMode { get; set; }
            public GdiPolyFillMode PolyFillMode { get; set; }

            public Size Size { get; set; }
            public bool IsMeasuringDevice => true;
        }
    }
}
