/*
 * Loads report images for the designer and draws them onto a GDI+ Graphics in twips. FromStream
 * detects the MIME type, turns SVG into a PNG-backed SvgDesignImage, and passes other data through
 * GDI+ to a bitmap or metafile wrapper. When decoding fails it falls back to an empty SVG image or
 * the shared Empty image. Callers then read Size in twips and call Draw with a destination
 * rectangle and an optional source rectangle, both in twips, while FillBackground tiles Draw calls
 * over a pixel rectangle. The SVG and metafile Draw methods route ImageAttributes through
 * DrawWithOpacity, which first renders into an offscreen bitmap.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Image;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Base for the designer image wrappers. Size is in twips, which is how FillBackground and the
    /// subclasses use it, and each Draw override does its own conversion from twips to pixels.
    /// </summary>
    internal abstract class DesignImage : IDisposable
    {
        public abstract SizeF Size { get;}

        public abstract void Dispose();
        public abstract void Draw(Graphics graphics, ITextMetricsProvider textMetrics, RectangleF bounds, RectangleF sourceBounds = default(RectangleF),
            ImageAttributes imageAttributes = null);

        /// <summary>
        /// The raster subclasses hand x and y straight to GDI+ as pixels, while the SVG subclass
        /// passes them into Draw as a twip origin with the image's own Size.
        /// </summary>
        public abstract void DrawUnscaled(Graphics graphics, ITextMetricsProvider textMetrics, int x, int y);
        /// <summary>
        /// Empty returns itself and SVG copies share their PNG stream; the raster wrappers clone
        /// the GDI+ image, so a copy can be disposed separately.
        /// </summary>
        public abstract DesignImage Copy();

        /// <summary>
        /// Creates the DesignImage from the stream containing image definition, see <paramref name="mimeType"/>
        /// </summary>
        /// <param name="stream">Image data</param>
        /// <param name="mimeType">Image's mime type. If the image has no mime type the <see cref="string.Empty"/> should be passed</param>
        /// <returns>The new <see cref="DesignImage"/> instance</returns>
        public static DesignImage FromStream(Stream stream, string mimeType, IFontsFactory fontsFactory)
        {
            // The detector may replace the caller's type, and it returns null when it cannot
            // recognise the data; null and the empty string are handled alike below.
            mimeType = MimeTypeDetector.GetMimeType(stream, mimeType);
            DesignImage image = null;
            switch (mimeType)
            {
                case "image/svg+xml":
                    image = new SvgDesignImage(stream, fontsFactory);
                    break;

                // Falls through to the empty-string case, so unrecognised data is still tried with
                // GDI+.
                case null:
                    // mimeType recognition was unsuccessful
                case "":
                    try
                    {
                        // GDI+ decodes the data; a Metafile result goes to DesignMetafileImage and
                        // any other image type goes to the bitmap wrapper.
                        var gdiImage = ImageUtils.FixRotation(Image.FromStream(stream));
                        // Image.FromStream has read from the stream, so it is rewound here so that
                        // ImageHelper.GetDimensions reads the data from the start.
                        stream.Position = 0;
                        image = (gdiImage as Metafile) == null
                            ? new DesignBitmapImage(gdiImage, ImageHelper.GetDimensions(stream))
                            : new DesignMetafileImage(gdiImage as Metafile);
                    }
                    catch //fall back to an empty svg image
                    {
                        // For data with no known type, a decoding failure gives an empty SVG image
                        // rather than Empty, so the MimeType assignment below still runs.
                        image = new SvgDesignImage(new MemoryStream { Position = 0 }, fontsFactory);
                    }
                    break;

                default:
                    try
                    {
                        var gdiImage = ImageUtils.FixRotation(Image.FromStream(stream));
                        stream.Position = 0;
                        image = (gdiImage as Metafile) == null
                            ? new DesignBitmapImage(gdiImage, ImageHelper.GetDimensions(stream))
                            : new DesignMetafileImage(gdiImage as Metafile);
                    }
                    catch
                    {
                        // Returns at once, so the MimeType assignment below never changes the
                        // shared Empty instance.
                        return Empty;
                    }
                    break;
            }

            image.MimeType = mimeType;
            return image;
        }

        public static DesignImage FromFile(string fileName, string mimeType, IFontsFactory fontsFactory)
        {
            // When the file is missing, the exception carries the path resolved against the
            // current directory.
            if (!File.Exists(fileName))
            {
                fileName = Path.GetFullPath(fileName);
                throw new FileNotFoundException(fileName);
            }

            // The file stream is closed as soon as FromStream returns.
            using (var stream = File.OpenRead(fileName))
            {
                return FromStream(stream, mimeType, fontsFactory);
            }
        }

        public static DesignImage Empty
        {
            get { return EmptyImage.Instance; }
        }

        /// <summary>
        /// Only FromStream assigns this; Empty and any image built another way keep the empty
        /// string.
        /// </summary>
        public string MimeType { get; private set; } = string.Empty;

        /// <summary>
        /// Tiles the image over a rectangle given in device pixels, according to repeat. Any
        /// overhanging tile is cropped so that nothing is drawn past the right or bottom edge. A
        /// null graphics draws nothing.
        /// </summary>
        public void FillBackground(Graphics graphics, ITextMetricsProvider textMetrics, global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BackgroundRepeat repeat, Rectangle rect)
        {
            if (graphics == null)
                return;
            // Converts pixels to twips at 1440 per inch; for example, 96 px at 96 DPI gives 1440
            // twips.
            float widthTwips = rect.Width / graphics.DpiX * 1440f;
            float leftTwips = rect.Left / graphics.DpiX * 1440f;
            float heightTwips = rect.Height / graphics.DpiY * 1440f;
            float topTwips = rect.Top / graphics.DpiY * 1440f;

            // An image with no size, such as Empty, is treated as one tile that fills the whole
            // rectangle.
            float imW = Size.Width > 0 ? Size.Width : widthTwips;
            float imH = Size.Height > 0 ? Size.Height : heightTwips;

            int numRows;
            // In this code Repeat and RepeatY tile rows, and any other value gives a single row.
            if (repeat == global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BackgroundRepeat.Repeat || repeat == global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BackgroundRepeat.RepeatY)
            {
                // Rounds up so a partial last row is drawn: a height of 3000 twips with a tile of
                // 1440 gives 2, and since 2880 < 3000 this becomes 3.
                numRows = (int)(heightTwips / imH);
                if (numRows * imH < heightTwips)
                {
                    numRows++;
                }
            }
            else
            {
                numRows = 1;
            }

            int numCols;
            // In this code Repeat and RepeatX tile columns, and any other value gives a single
            // column.
            if (repeat == global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BackgroundRepeat.Repeat || repeat == global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BackgroundRepeat.RepeatX)
            {
                numCols = (int)(widthTwips / imW);
                if (numCols * imW < widthTwips)
                {
                    numCols++;
                }
            }
            else
            {
                numCols = 1;
            }

            for (int i = 0; i < numRows; i++)
            {
                for (int j = 0; j < numCols; j++)
                {
                    float x = leftTwips + j * imW;
                    float y = topTwips + i * imH;
                    // right and bottom hold the space left after this tile; a negative value is
                    // the number of twips by which the tile overruns the rectangle.
                    float right = widthTwips + leftTwips - (x + imW);
                    float bottom = heightTwips + topTwips - (y + imH);
                    if (right >= 0 && bottom >= 0)
                    {
                        Draw(graphics, textMetrics, new RectangleF(x, y, imW, imH));
                    }
                    else
                    {
                        // An overrunning tile is cut down to the part that fits, taken from the
                        // image's top-left corner. For example, with width 3000, a tile of 1440
                        // and the third tile at x 2880, right is -1320, so a 120-twip slice is
                        // drawn.
                        right = right >= 0 ? Size.Width : Size.Width + right;
                        bottom = bottom >= 0 ? Size.Height : Size.Height + bottom;
                        Draw(graphics, textMetrics, new RectangleF(x, y, right, bottom), new RectangleF(0, 0, right, bottom));
                    }
                }
            }
        }

        /// <summary>
        /// Shared by the SVG and metafile wrappers. It applies ImageAttributes, such as a colour
        /// matrix for opacity, by rendering through drawingMethod into a temporary bitmap the size
        /// of the destination in pixels.
        /// </summary>
        private static void DrawWithOpacity(Graphics graphics, ITextMetricsProvider textMetrics, RectangleF bounds, RectangleF sourceBounds,
            ImageAttributes imageAttributes, Action<Graphics, ITextMetricsProvider, RectangleF, RectangleF> drawingMethod)
        {
            // With no attributes there is nothing to apply, so the image is drawn straight onto
            // the target.
            if (imageAttributes == null)
            {
                drawingMethod(graphics, textMetrics, bounds, sourceBounds);
                return;
            }

            var pxRectangle = bounds.FromTwipsToPx(graphics.DpiX, graphics.DpiY);

            using (var bitmap = new Bitmap((int)pxRectangle.Width, (int)pxRectangle.Height))
            {
                using (var bitmapGraphics = Graphics.FromImage(bitmap))
                {
                    // Draws at the bitmap's origin with the twip width and height kept, then
                    // copies the bitmap onto the target; GDI+ applies ImageAttributes only inside
                    // DrawImage.
                    drawingMethod(bitmapGraphics, textMetrics, new RectangleF(0, 0, bounds.Width, bounds.Height), sourceBounds);
                    graphics.DrawImage(bitmap, pxRectangle.ToRectangle(), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, imageAttributes);
                }
            }
        }

        private class EmptyImage : DesignImage
        {
            public static readonly EmptyImage Instance = new EmptyImage();

            private EmptyImage() { }

            public override SizeF Size => SizeF.Empty;

            public override void Dispose() { }

            public override void Draw(Graphics graphics, ITextMetricsProvider textMetrics, RectangleF bounds, RectangleF sourceBounds = default(RectangleF),
                            ImageAttributes imageAttributes = null)
            {
            }

            public override void DrawUnscaled(Graphics graphics, ITextMetricsProvider textMetrics, int x, int y)
            {
            }

            /// <summary>
            /// There is no state to duplicate, so the single instance is returned.
            /// </summary>
            public override DesignImage Copy()
            {
                return Instance;
            }
        }

        /// <summary>
        /// The SVG images are loaded as PNG images.
        /// </summary>
        internal class SvgDesignImage : DesignImage
        {
            private const string LicenseKey = "<license-key>";
            /// <summary>
            /// Holds the rendered PNG data, not the original SVG. Copies share this stream, and
            /// DrawInternal rewinds it after each use.
            /// </summary>
            private readonly Stream _stream;
            private readonly IFontsFactory _fontsFactory;
            /// <summary>
            /// The SVG's measured size in twips, found by measuring at 1440 DPI.
            /// </summary>
            private readonly SizeF _size;

            /// <summary>
            /// Runs once per process. It registers the default SVG size from DesignerCultureService
            /// as the preferred component size, but only when that service is available.
            /// </summary>
            static SvgDesignImage()
            {
                var service = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
                service?.AddPreferableComponentSize(typeof(SvgDesignImage), new DesignSize(service.SvgImageDefaultWidth, service.SvgImageDefaultHeight));
            }

            /// <summary>
            /// Used by Copy, so the copy takes the existing PNG stream and size without parsing and
            /// rendering again.
            /// </summary>
            private SvgDesignImage(Stream stream, IFontsFactory fontsFactory, SizeF size)
            {
                _stream = stream;
                _fontsFactory = fontsFactory;
                _size = size;
            }

            public SvgDesignImage(Stream stream, IFontsFactory fontsFactory)
            {
                // Parses the caller's SVG; the stream is then rewound so the caller can read it
                // again.
                using (var svg = GcSvgDocument.FromStream(stream.MakeUndisposable()))
                {
                    stream.Position = 0;
                    // Override the default fonts with the project fonts if present.
                    var globalFonts = (fontsFactory as IGlobalFontsProvider)?.GetFonts();
                    // Project fonts are used only when the factory provides a non-empty
                    // collection; otherwise the SVG library's default font lookup stays in place.
                    if (globalFonts != null && globalFonts.Count > 0)
                    {
                        // Drawing.Font is used to obtain the fonts. Only fonts from the passed collection are looked for.
                        svg.FontCollection = globalFonts;
                        // When using a custom font collection, then the upper priority scope should be called. By default, the upper-level fonts are not used.
                        // In such cases, fonts installed on a OS can not be found.
                        svg.FontFallbackScope = global::GrapeCity.Documents.Text.FontFallbackScope.FontFallbackDirectory;
                        svg.RestrictedFontLookup = true;
                    }

                    // Measuring at 1440 DPI gives the size directly in twips.
                    _size = svg.Measure(PointF.Empty, 1440f).Size;

                    // Renders at twice 96 DPI: a width of 1440 twips gives 1440 * 96 * 2 / 1440 =
                    // 192 pixels.
                    using (var bitmap = new GcBitmap((int)(_size.Width * 96 * 2 / 1440), (int)(_size.Height * 96 * 2 / 1440)))
                    {
                        bitmap.ApplyLicenseKey(LicenseKey);
                        // A transparent background keeps areas the SVG does not paint see-through
                        // when the PNG is drawn later.
                        using (var graphics = bitmap.CreateGraphics(Color.Transparent))
                        {
                            graphics.DrawSvg(svg, new RectangleF(0, 0, bitmap.Width, bitmap.Height));

                            var newStream = new MemoryStream();
                            bitmap.SaveAsPng(newStream);
                            newStream.Position = 0;
                            // The new PNG stream replaces the caller's stream as the image's data.
                            _stream = newStream.MakeUndisposable();
                        }
                    }
                }
            }

            public override SizeF Size => _size;

            public override void Draw(Graphics graphics, ITextMetricsProvider textMetrics, RectangleF bounds, RectangleF sourceBounds = default(RectangleF),
                                      ImageAttributes imageAttributes = null)
            {
                // Goes through DrawWithOpacity, so ImageAttributes are applied via an offscreen
                // bitmap when given.
                DrawWithOpacity(graphics, textMetrics, bounds, sourceBounds, imageAttributes, DrawInternal);
            }

            public override void DrawUnscaled(Graphics graphics, ITextMetricsProvider textMetrics, int x, int y)
            {
                Draw(graphics, textMetrics, new RectangleF(x, y, Size.Width, Size.Height));
            }

            private void DrawInternal(Graphics graphics, ITextMetricsProvider textMetrics, RectangleF bounds,
                      RectangleF sourceBounds)
            {
                // The canvas changes the graphics transform, so the state is saved here and
                // restored at the end.
                var state = graphics.Save();

                IConfigurationManager configurationManager = GlobalServices.Instance.EnsureConfigurationManager();
                // The canvas draws in twips on the given graphics, using this image's font factory
                // or the shared default when none was passed.
                var canvas = GraphicsCanvasFactory.Create(GraphicsUnitConverter.TwipsUnit(graphics), _fontsFactory ?? FontsFactoryProvider.Instance,
                    new GraphicsCanvasFactory.CanvasSettings()
                    {
                        ImageConverterService = ActiveReports.ReportsCore.Tools.ImageConverterService.InstanceViewer,
                        LineBreaking = configurationManager.GetLineBreaking(),
                        FontHinting = configurationManager.IsTrueTypeFontHinting() ? FontHinting.Enabled : FontHinting.Disabled
                    });
                // An empty source means the whole image.
                if (sourceBounds.IsEmpty)
                {
                    sourceBounds = new RectangleF(PointF.Empty, _size);
                }

                // The rectangle can still be empty here only when _size is empty; in that case no
                // transform is applied.
                if (!sourceBounds.IsEmpty)
                {
                    // Maps the source rectangle onto the destination. For example, source
                    // (0,0,1440,720) and bounds (100,200,2880,1440) give a scale of 2 in both
                    // directions, so the source origin lands at (100,200).
                    canvas.Transform = canvas.Transform
                        .Translate(-sourceBounds.Left, -sourceBounds.Top, MatrixOrderEx.Prepend)
                        .Translate(bounds.Left, bounds.Top, MatrixOrderEx.Prepend)
                        .Scale(bounds.Width / sourceBounds.Width, bounds.Height / sourceBounds.Height, MatrixOrderEx.Prepend);
                    // After the transform the drawing happens in source coordinates, so the bounds
                    // reset to the size of the source area.
                    bounds = new RectangleF(0, 0, sourceBounds.Width, sourceBounds.Height);
                }
                using (var image = canvas.CreateImage(new ActiveReports.Extensibility.Rendering.ImageInfo(_stream, "image/png")))
                {
                    // The PNG is drawn at the full _size in source coordinates; the transform
                    // crops it to the source area and scales it into the destination.
                    canvas.DrawImage(image, bounds.X, bounds.Y, _size.Width, _size.Height, 100f);
                }
                // Rewinds the shared stream so the next draw, or a copy, reads the PNG from its
                // start.
                _stream.Position = 0;
                graphics.Restore(state);
            }

            public override void Dispose()
            {
            }

            public override DesignImage Copy()
            {
                return new SvgDesignImage(_stream, _fontsFactory, _size);
            }
        }

        /// <summary>
        /// Base for the wrappers built on a GDI+ Image. The Image field is owned by the wrapper and
        /// disposed by the subclasses.
        /// </summary>
        internal abstract class DesignRasterImage : DesignImage
        {
            internal readonly Image Image;

            protected DesignRasterImage(Image image)
            {
                Image = image;
            }

            public override void DrawUnscaled(Graphics graphics, ITextMetricsProvider textMetrics, int x, int y)
            {
                graphics.DrawImageUnscaled(Image, x, y);
            }
        }

        /// <summary>
        /// _size comes from ImageHelper.GetDimensions and is in the same units as sourceBounds;
        /// Draw maps it onto the Image's pixel size.
        /// </summary>
        private class DesignBitmapImage : DesignRasterImage
        {
            private readonly SizeF _size;

            public DesignBitmapImage(Image image, SizeF size) : base(image)
            {
                _size = size;
            }
            public override SizeF Size => _size;

            public override void Draw(Graphics graphics, ITextMetricsProvider textMetrics, RectangleF bounds, RectangleF sourceBounds = default(RectangleF),
                ImageAttributes imageAttributes = null)
            {
                // Twips to device pixels: 1440 twips at 96 DPI gives 96 px.
                var scaledBounds = bounds.Scale(graphics.DpiX / 1440, graphics.DpiY / 1440);
                // Maps the source rectangle onto image pixels: for a 200 px image with a _size
                // width of 3000, a source width of 1500 becomes 100 px.
                var scaledSourceBounds = sourceBounds.Scale(Image.Width / _size.Width, Image.Height / _size.Height);
                // Draws nothing when the destination is one pixel or less across.
                if (scaledBounds.Width <= 1f || scaledBounds.Height <= 1f)
                    return;

                // An empty source selects the whole image in pixels.
                if (sourceBounds.IsEmpty)
                    scaledSourceBounds = new RectangleF(0, 0, Image.Size.Width, Image.Size.Height);

                graphics.DrawImage(Image, scaledBounds.ToRectangle(),
                    scaledSourceBounds.Left, scaledSourceBounds.Top, scaledSourceBounds.Width, scaledSourceBounds.Height,
                    GraphicsUnit.Pixel, imageAttributes);
            }

            public override void Dispose()
            {
                Image.Dispose();
            }

            public override DesignImage Copy()
            {
                return new DesignBitmapImage(Image.Clone() as Image, _size);
            }
        }

        private class DesignMetafileImage : DesignRasterImage
        {
            public DesignMetafileImage(Metafile image) : base(image)
            {
            }

            /// <summary>
            /// The size in twips comes from pixels and the metafile's own resolution: 960 px at 96
            /// DPI gives 14400 twips, which is 10 inches.
            /// </summary>
            public override SizeF Size => new SizeF(Image.Width * 1440 / Image.HorizontalResolution, Image.Height * 1440 / Image.VerticalResolution);

            /// <summary>
            /// Draws the image at <paramref name="bounds"/> clipped from <paramref name="sourceBounds"/> using <see cref="System.Drawing.Graphics"/>
            /// </summary>
            /// <param name="graphics">The graphics</param>
            /// <param name="bounds">The destination rectangle defined in twips</param>
            /// <param name="sourceBounds">The rectangle inside the image to be drawn. If empty the full image is drawn. The rectangle dimensions are defined in twips</param>
            public override void Draw(Graphics graphics, ITextMetricsProvider textMetrics, RectangleF bounds, RectangleF sourceBounds = default(RectangleF),
                ImageAttributes imageAttributes = null)
            {
                DrawWithOpacity(graphics, textMetrics, bounds, sourceBounds, imageAttributes, DrawInternal);
            }

            private void DrawInternal(Graphics graphics, ITextMetricsProvider textMetrics, RectangleF bounds, RectangleF sourceBounds)
            {
                // Both rectangles are converted from twips to pixels at the target's DPI.
                var pixelBounds = bounds.FromTwipsToPx(graphics.DpiX, graphics.DpiY);
                var pixelSourceBounds = sourceBounds.FromTwipsToPx(graphics.DpiX, graphics.DpiY);
                if (pixelBounds.Width <= 1f || pixelBounds.Height <= 1f)
                    return;

                // Rescales the source rectangle to the metafile's resolution: at 300 DPI on a 96
                // DPI target, a 96 px source becomes 300 px.
                pixelSourceBounds = pixelSourceBounds.Scale(Image.HorizontalResolution / graphics.DpiX,
                    Image.VerticalResolution / graphics.DpiY);

                if (pixelSourceBounds.IsEmpty)
                    pixelSourceBounds = new RectangleF(0, 0, Image.Size.Width, Image.Size.Height);
                // When the source covers the whole image to within one pixel, the simpler overload
                // draws the full metafile into the destination.
                if (Math.Abs(pixelSourceBounds.Width - Image.Width) <= 1f && Math.Abs(pixelSourceBounds.Height - Image.Height) <= 1)
                {
                    graphics.DrawImage(Image, pixelBounds.ToRectangle());
                    return;
                }

                graphics.DrawImage(Image, pixelBounds.ToRectangle(),
                    pixelSourceBounds.Left, pixelSourceBounds.Top, pixelSourceBounds.Width, pixelSourceBounds.Height,
                    GraphicsUnit.Pixel);
            }

            public override void Dispose()
            {
                Image.Dispose();
            }

            public override DesignImage Copy()
            {
                // Clones the metafile so the copy can be disposed without affecting this one.
                return new DesignMetafileImage(Image.Clone() as Metafile);
            }
        }
    }
}
