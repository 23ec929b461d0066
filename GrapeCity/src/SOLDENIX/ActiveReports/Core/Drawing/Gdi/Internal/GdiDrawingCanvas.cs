/*
 * Implements the drawing-canvas abstraction on top of a System.Drawing Graphics, turning wrapper
 * pens, brushes, paths, images and transforms into GDI+ calls. Pens take their width in twips and
 * convert it to the graphics' page units through GetTwipsPerUnit and PageScale, and RasterImage
 * and SvgImage2 report their sizes in twips too. CreateImage picks an SVG or raster wrapper by
 * MIME type. DrawImage then renders SVG through GdiGraphics on Windows, or through an intermediate
 * PNG bitmap elsewhere. Text goes to a printer- or screen-specific drawer chosen at construction,
 * and PushState/PopState keep a stack of saved Graphics states that callers must balance.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;

namespace GrapeCity.ActiveReports.Core.Drawing.Gdi.Internal
{
    internal class GdiDrawingCanvas : IDrawingCanvas
    {
        /// <summary>
        /// Applied to every GcBitmap created in the non-Windows SVG path of DrawImage before it is
        /// drawn on.
        /// </summary>
        private const string LicenseKey = "YOUR-LICENSE-KEY";

        private const int TwipsPerInch = 1440; // twips per inch
        private const int TwipsPerPoint = 20; // twips per point
        /// <summary>
        /// 1440 twips divided by 25.4 millimetres per inch.
        /// </summary>
        private const float TwipsPerMillimetr = 56.692913f;

        private readonly System.Drawing.Graphics _graph;
        private readonly GrapeCity.ActiveReports.Drawing.Core.IFontsFactory _fonts;
        private readonly GrapeCity.ActiveReports.Rendering.Image.IImageConverterService _converter;
        /// <summary>
        /// Cached copy of the graphics' hint, read from it at construction; the property getter
        /// returns this value, so changes made directly on the Graphics are not seen here.
        /// </summary>
        private TextRenderingHintEx _textHint;
        private SmoothingModeEx _smoothingMode;
        private readonly ITextDrawer _textRenderer;
        /// <summary>
        /// Created lazily on the first PushState; each entry is the token returned by
        /// Graphics.Save.
        /// </summary>
        private Stack<System.Drawing.Drawing2D.GraphicsState> _states;

        public GdiDrawingCanvas(System.Drawing.Graphics graphics, GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fontsFactory, GrapeCity.ActiveReports.Rendering.Image.IImageConverterService imageConverterService,
            GrapeCity.ActiveReports.Drawing.Core.LineBreakingAlgorithm lineBreaking)
        {
            if (graphics == null)
                throw new System.ArgumentNullException(nameof(graphics));
            _graph = graphics;
            _fonts = fontsFactory;
            _converter = imageConverterService;
            _textHint = GetTextRenderingHint(graphics.TextRenderingHint);
            _smoothingMode = GetSmoothingMode(graphics.SmoothingMode);

            // Printer graphics get CanvasTextRenderer and all other targets get GdiStringRenderer;
            // the choice is fixed for the canvas's lifetime.
            _textRenderer = graphics.IsPrinter() ? new CanvasTextRenderer(graphics, fontsFactory, lineBreaking) : (ITextDrawer) new GdiStringRenderer(graphics, fontsFactory, lineBreaking);
        }

        /// <summary>
        /// Maps the GDI+ hint onto the matching TextRenderingHintEx member one to one; a value not
        /// listed here throws ArgumentException, which also aborts construction.
        /// </summary>
        private static TextRenderingHintEx GetTextRenderingHint(System.Drawing.Text.TextRenderingHint hint)
        {
            switch (hint)
            {
                case System.Drawing.Text.TextRenderingHint.SystemDefault:
                    return TextRenderingHintEx.SystemDefault;
                case System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit:
                    return TextRenderingHintEx.SingleBitPerPixelGridFit;
                case System.Drawing.Text.TextRenderingHint.SingleBitPerPixel:
                    return TextRenderingHintEx.SingleBitPerPixel;
                case System.Drawing.Text.TextRenderingHint.AntiAliasGridFit:
                    return TextRenderingHintEx.AntiAliasGridFit;
                case System.Drawing.Text.TextRenderingHint.AntiAlias:
                    return TextRenderingHintEx.AntiAlias;
                case System.Drawing.Text.TextRenderingHint.ClearTypeGridFit:
                    return TextRenderingHintEx.ClearTypeGridFit;
                default:
                    throw new System.ArgumentException("Invalid TextRenderingHint");
            }
        }

        /// <summary>
        /// Maps each GDI+ smoothing mode, including Invalid, to its SmoothingModeEx counterpart;
        /// anything else throws ArgumentException.
        /// </summary>
        private static SmoothingModeEx GetSmoothingMode(System.Drawing.Drawing2D.SmoothingMode value)
        {
            switch (value)
            {
                case System.Drawing.Drawing2D.SmoothingMode.Invalid:
                    return SmoothingModeEx.Invalid;
                case System.Drawing.Drawing2D.SmoothingMode.Default:
                    return SmoothingModeEx.Default;
                case System.Drawing.Drawing2D.SmoothingMode.HighSpeed:
                    return SmoothingModeEx.HighSpeed;
                case System.Drawing.Drawing2D.SmoothingMode.HighQuality:
                    return SmoothingModeEx.HighQuality;
                case System.Drawing.Drawing2D.SmoothingMode.None:
                    return SmoothingModeEx.None;
                case System.Drawing.Drawing2D.SmoothingMode.AntiAlias:
                    return SmoothingModeEx.AntiAlias;
                default:
                    throw new System.ArgumentException("Invalid SmoothingMode");
            }
        }

        private static float GetTwipsPerUnit(System.Drawing.Graphics graph) => GetTwipsPerUnit(graph, graph.PageUnit);

        /// <summary>
        /// Returns how many twips one page unit covers, so twip values can be divided by it to get
        /// page units. Inch gives 1440 and Point gives 20. Document units are 1/300 inch, so 1440 /
        /// 300 = 4.8. Pixel at DpiX 96 gives 1440 / 96 = 15.
        /// </summary>
        internal static float GetTwipsPerUnit(System.Drawing.Graphics graph, System.Drawing.GraphicsUnit pageUnit)
        {
            switch (pageUnit)
            {
                case System.Drawing.GraphicsUnit.Inch:
                    return TwipsPerInch;
                case System.Drawing.GraphicsUnit.Point:
                    return TwipsPerPoint;
                case System.Drawing.GraphicsUnit.Millimeter:
                    return TwipsPerMillimetr;
                case System.Drawing.GraphicsUnit.Document:
                    return 4.8f;
                case System.Drawing.GraphicsUnit.Display:
                    // On Windows printers a display unit is taken as 1/100 inch, so 1440 / 100 =
                    // 14.4; otherwise it follows the horizontal DPI, like Pixel.
                    return TwipsPerInch / (GraphicsCanvasFactory.IsWindows && graph.IsPrinter() ? 100f : graph.DpiX); //windows 100% zoom = 96 pixels
                case System.Drawing.GraphicsUnit.Pixel:
                    return TwipsPerInch / graph.DpiX; //graph.DpiX mostly 96
                default:
                    throw new System.Exception("Unrecognized page unit!");
            }
        }

        /// <summary>
        /// Copies the factors and positions arrays straight into a GDI+ Blend with no validation.
        /// </summary>
        private static System.Drawing.Drawing2D.Blend FromBlendEx(BlendEx blendEx)
        {
            return new System.Drawing.Drawing2D.Blend
            {
                Factors = blendEx.Factors,
                Positions = blendEx.Positions
            };
        }

        public BrushEx CreateHatchBrush(HatchStyleEx hatchStyle, System.Drawing.Color foreColor, System.Drawing.Color backColor) =>
            new BrushWrapper(new System.Drawing.Drawing2D.HatchBrush((System.Drawing.Drawing2D.HatchStyle) hatchStyle, foreColor, backColor));

        public BrushEx CreateSolidBrush(System.Drawing.Color color) => new BrushWrapper(new System.Drawing.SolidBrush(color));

        /// <summary>
        /// If building the gradient or applying the blend throws, the catch falls back to a solid
        /// brush of color1, so callers always get a usable brush.
        /// </summary>
        public BrushEx CreateLinearGradientBrush(System.Drawing.PointF point1, System.Drawing.PointF point2, System.Drawing.Color color1, System.Drawing.Color color2,
            BlendEx blend = null)
        {
            System.Drawing.Brush brush;
            try
            {
                var linearBrush = new System.Drawing.Drawing2D.LinearGradientBrush(point1, point2, color1, color2);
                if (blend != null)
                    linearBrush.Blend = FromBlendEx(blend);
                brush = linearBrush;
            }
            catch (System.Exception)
            {
                brush = new System.Drawing.SolidBrush(color1);
            }
            return new BrushWrapper(brush);
        }

        /// <summary>
        /// Builds an ellipse path with radii radiusX and radiusY around the centre and fills it
        /// from centerColor to a single surrounding colour; TileFlipXY mirrors the gradient outside
        /// the ellipse.
        /// </summary>
        public BrushEx CreateRadialGradientBrush(System.Drawing.PointF centerPoint, float radiusX, float radiusY, System.Drawing.Color centerColor,
            System.Drawing.Color surroundingColor)
        {
            var path = new PathEx();
            path.AddEllipse(centerPoint.X - radiusX, centerPoint.Y - radiusY, radiusX * 2, radiusY * 2);
            using (var gPath = path.ToGdi())
            {
                var brush = new System.Drawing.Drawing2D.PathGradientBrush(gPath)
                {
                    CenterPoint = centerPoint,
                    CenterColor = centerColor,
                    SurroundColors = new[] {surroundingColor},
                    WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY
                };
                return new BrushWrapper(brush);
            }
        }

        /// <summary>
        /// Defaults the width to one device pixel expressed in twips, e.g. 1440 / 96 = 15 twips at
        /// 96 DPI.
        /// </summary>
        public PenEx CreatePen(System.Drawing.Color color)
        {
            return CreatePen(color, TwipsPerInch / _graph.DpiX);
        }

        /// <summary>
        /// The width is in twips; PenWrapper divides it by twips-per-unit times PageScale. With
        /// Pixel units at 96 DPI and scale 1 the divisor is 15, so a width of 30 twips becomes a
        /// 2-pixel GDI+ pen.
        /// </summary>
        public PenEx CreatePen(System.Drawing.Color color, float width)
        {
            return new PenWrapper(color, width, GetTwipsPerUnit(_graph) * _graph.PageScale);
        }

        /// <summary>
        /// SVG data becomes an SvgImage2, using the fonts factory's global fonts when it implements
        /// IGlobalFontsProvider. Other data may be converted first, keeping the original if there
        /// is no converter or it returns null, and then loads as a RasterImage that owns its Image.
        /// </summary>
        public ImageEx CreateImage(GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo image, string cacheID)
        {
            if (image.MimeType == "image/svg+xml")
                return new SvgImage2(image, (_fonts as GrapeCity.ActiveReports.Drawing.Core.IGlobalFontsProvider)?.GetFonts());

            image = _converter?.Convert(image) ?? image;
            return new RasterImage(System.Drawing.Image.FromStream(image.Stream), true);
        }

        /// <summary>
        /// Same selection as the overload above: SVG by MIME type, everything else through the
        /// optional converter into an owned RasterImage.
        /// </summary>
        public ImageEx CreateImage(GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo image)
        {
            if (image.MimeType == "image/svg+xml")
                return new SvgImage2(image, (_fonts as GrapeCity.ActiveReports.Drawing.Core.IGlobalFontsProvider)?.GetFonts());

            image = _converter?.Convert(image) ?? image;
            return new RasterImage(System.Drawing.Image.FromStream(image.Stream), true);
        }

        /// <summary>
        /// Opacity runs 0 to 100; its absolute value is used wherever it is applied. Images smaller
        /// than 20 in either dimension are skipped without drawing.
        /// </summary>
        public void DrawImage(ImageEx image, float x, float y, float width, float height, float opacity = 100)
        {
            if (width < 20 || height < 20)
                return;


            if (image is SvgImage2 svgImage)
            {
                // An SVG without a loadable document or with an empty measured size draws nothing.
                if (svgImage.Document == null || image.Size.IsEmpty)
                    return;

                if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT)
                {
                    // Printers use 100 units per inch, matching the Display case in
                    // GetTwipsPerUnit; other targets keep their real DPI.
                    var dpiX = _graph.DpiX;
                    if (_graph.IsPrinter())
                        dpiX = 100f;

                    using (var svgGraphics = new GdiGraphics(_graph, dpiX))
                    {
                        // The transform is cloned so it can be restored below after being rebuilt
                        // to map the SVG's own rectangle onto the target.
                        var transform = _graph.Transform.Clone();

                        // Removes the current offset, positions and scales so the SVG rectangle
                        // (0, 0, Size) maps onto (x, y, width, height), then re-adds the offset
                        // divided by the scale so it survives the scaling.
                        _graph.TranslateTransform(-transform.OffsetX, -transform.OffsetY);

                        var scaleX = width / image.Size.Width;
                        var scaleY = height / image.Size.Height;
                        _graph.TranslateTransform(x, y);
                        _graph.ScaleTransform(scaleX, scaleY);
                        _graph.TranslateTransform(transform.OffsetX / scaleX, transform.OffsetY / scaleY);

                        // The SVG is drawn anti-aliased, and the caller's smoothing mode is put
                        // back afterwards.
                        var oldSmoothingMode = _graph.SmoothingMode;
                        _graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                        svgGraphics.DrawSvg(svgImage.Document, new System.Drawing.RectangleF(System.Drawing.PointF.Empty, image.Size), System.Math.Abs(opacity) / 100);

                        _graph.SmoothingMode = oldSmoothingMode;
                        _graph.Transform = transform;
                    }
                }
                else
                {
                    // The bitmap holds twice the device resolution: Size is in twips, so 1440
                    // twips at 96 DPI gives 1440 * 96 * 2 / 1440 = 192 pixels.
                    int w = (int) (svgImage.Size.Width * _graph.DpiX * 2 / TwipsPerInch),
                        h = (int) (svgImage.Size.Height * _graph.DpiY * 2 / TwipsPerInch);

                    // Sizes that round down to zero pixels would give an empty bitmap, so nothing
                    // is drawn.
                    if (w < 1 || h < 1)
                        return;

                    // When opacity is exactly 100 the first flag is true, otherwise false. Opacity
                    // itself is applied once, when the bitmap is drawn below.
                    using (var gcBitmap = new GcBitmap(w, h, opacity == 100, _graph.DpiX, _graph.DpiY, false))
                    {
                        gcBitmap.ApplyLicenseKey(LicenseKey);
                        using (var gcBitmapGraphics = gcBitmap.CreateGraphics(System.Drawing.Color.Transparent))
                        {
                            // A separate canvas draws the SVG onto the bitmap at twice its
                            // measured size, filling the doubled bitmap, always at full opacity.
                            IDrawingCanvas canvas = new GrapeCity.ActiveReports.Drawing.Core.GraphicsCanvas(gcBitmapGraphics, _fonts);
                            using (var innerImage = canvas.CreateImage(svgImage.ImageData))
                                canvas.DrawImage(innerImage, 0, 0, svgImage.Size.Width * 2, svgImage.Size.Height * 2, 100f);

                            using (var imageStream = new System.IO.MemoryStream())
                            {
                                // The bitmap goes through PNG so it can be reloaded as a
                                // System.Drawing image; the stream is rewound before reading.
                                gcBitmap.SaveAsPng(imageStream);
                                imageStream.Position = 0;

                                using (var image2 = System.Drawing.Image.FromStream(imageStream))
                                    DrawImageInternal(image2, x, y, width, height, opacity);
                            }
                        }
                    }
                }
            }
            else
            {
                // Non-SVG images must be RasterImage; any other ImageEx, or null, throws.
                CheckGraphics();

                if (!(image is RasterImage raster))
                    throw new System.ArgumentNullException(nameof(image));

                var img = raster.Image;
                
                // WMF and EMF metafiles take this direct path whatever the opacity, so opacity is
                // not applied to them.
                if (opacity == 100 || img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Wmf.Guid || img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Emf.Guid)
                {
                    // Half pixel offset and bicubic interpolation apply only to this call; the
                    // previous modes are restored right after.
                    var pixelOffset = _graph.PixelOffsetMode;
                    var interpolation = _graph.InterpolationMode;
                    
                    _graph.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
                    _graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    _graph.DrawImage(img, new System.Drawing.RectangleF(x, y, width, height));
                    _graph.PixelOffsetMode = pixelOffset;
                    _graph.InterpolationMode = interpolation;
                }
                else
                {
                    DrawImageInternal(img, x, y, width, height, opacity);
                }
            }
        }

        /// <summary>
        /// Draws through ImageAttributes so opacity can be applied as an alpha scale. It is shared
        /// by the raster path and the non-Windows SVG path, which draws the reloaded PNG.
        /// </summary>
        private void DrawImageInternal(System.Drawing.Image image, float x, float y, float width, float height, float opacity)
        {
            using (var imageAttr = new System.Drawing.Imaging.ImageAttributes())
            {
                if (System.Math.Abs(opacity) < 100)
                {
                    // Matrix33 scales the alpha channel, e.g. opacity 40 gives 0.4; at 100 or more
                    // no matrix is set.
                    var cm = new System.Drawing.Imaging.ColorMatrix {Matrix33 = (System.Math.Abs(opacity)/100)};
                    imageAttr.SetColorMatrix(cm, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                }

                var pixelOffset = _graph.PixelOffsetMode;
                var interpolation = _graph.InterpolationMode;
                _graph.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
                _graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                // TileFlipXY mirrors the source at its borders, so bicubic sampling past the edges
                // picks up image pixels and not empty ones.
                imageAttr.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);

                // The three points give the upper-left, upper-right and lower-left corners of the
                // destination, and the whole source image in pixels is mapped onto it.
                _graph.DrawImage(image, new[]
                {
                    new System.Drawing.PointF(x, y),
                    new System.Drawing.PointF(x + width, y),
                    new System.Drawing.PointF(x, y + height)
                }, new System.Drawing.RectangleF(0, 0, image.Width, image.Height),
                    System.Drawing.GraphicsUnit.Pixel, imageAttr);

                _graph.PixelOffsetMode = pixelOffset;
                _graph.InterpolationMode = interpolation;
            }
        }

        public void DrawLine(PenEx pen, System.Drawing.PointF from, System.Drawing.PointF to)
        {
            CheckGraphics();

            // A pen that is null or not a PenWrapper throws ArgumentNullException.
            if (!(pen is PenWrapper graphicsPen))
                throw new System.ArgumentNullException(nameof(pen));

            _graph.DrawLine(graphicsPen.Pen, from, to);
        }

        public void DrawString(string value, FontInfo font, BrushEx brush, System.Drawing.RectangleF layoutRectangle, StringFormatEx format)
        {
            if (font == null)
                throw new System.ArgumentNullException(nameof(font));

            // The brush is validated even though only a SolidBrush colour reaches the text drawer;
            // other brush types draw with Transparent.
            var textBrush = GetGraphicsBrush(brush);

            CheckGraphics();

            _textRenderer.DrawString(value, font, (textBrush as System.Drawing.SolidBrush)?.Color ?? System.Drawing.Color.Transparent, layoutRectangle, format);
        }

        /// <summary>
        /// The getter returns the cached value. The setter writes to the Graphics only when the
        /// value changes, converting by enum member name, so both enums must share member names.
        /// </summary>
        public TextRenderingHintEx TextRenderingHint
        {
            get
            {
                CheckGraphics();

                return _textHint;
            }
            set
            {
                CheckGraphics();

                if (_textHint == value)
                    return;

                _textHint = value;
                _graph.TextRenderingHint =
                    (System.Drawing.Text.TextRenderingHint) System.Enum.Parse(typeof(System.Drawing.Text.TextRenderingHint),
                        System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Same caching and name-based conversion as TextRenderingHint, applied to the smoothing
        /// mode.
        /// </summary>
        public SmoothingModeEx SmoothingMode
        {
            get
            {
                CheckGraphics();

                return _smoothingMode;
            }
            set
            {
                CheckGraphics();

                if (_smoothingMode == value)
                    return;

                _smoothingMode = value;
                _graph.SmoothingMode = (System.Drawing.Drawing2D.SmoothingMode) System.Enum.Parse(typeof(System.Drawing.Drawing2D.SmoothingMode),
                    System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        public void DrawRectangle(PenEx pen, System.Drawing.RectangleF rect)
        {
            CheckGraphics();

            var graphicsPen = GetGraphicsPen(pen);

            _graph.DrawRectangle(graphicsPen, rect.X, rect.Y, rect.Width, rect.Height);
        }

        public void FillRectangle(BrushEx brush, System.Drawing.RectangleF rect)
        {
            CheckGraphics();

            var graphicsBrush = GetGraphicsBrush(brush);

            _graph.FillRectangle(graphicsBrush, rect);
        }

        /// <summary>
        /// Always reports an empty rectangle; clips set through IntersectClip do not show up here.
        /// </summary>
        public System.Drawing.RectangleF ClipBounds => System.Drawing.RectangleF.Empty;

        /// <summary>
        /// Narrows the existing clip and never widens it; only restoring a saved state through
        /// PopState undoes it.
        /// </summary>
        public void IntersectClip(System.Drawing.RectangleF rect)
        {
            CheckGraphics();

            _graph.SetClip(rect, System.Drawing.Drawing2D.CombineMode.Intersect);
        }

        /// <summary>
        /// The path is converted to a temporary GDI+ path, which is disposed once the clip is set.
        /// </summary>
        public void IntersectClip(PathEx path)
        {
            CheckGraphics();

            using (var gPath = path.ToGdi())
            {
                _graph.SetClip(gPath, System.Drawing.Drawing2D.CombineMode.Intersect);
            }
        }

        /// <summary>
        /// Each PushState must be matched by a PopState, and PopState needs an earlier PushState to
        /// have created the stack. Restoring a state also drops any states saved after it.
        /// </summary>
        public void PushState()
        {
            if (_states == null)
                _states = new Stack<System.Drawing.Drawing2D.GraphicsState>();
            _states.Push(_graph.Save());
        }

        public void PopState()
        {
            _graph.Restore(_states.Pop());
        }

        public void DrawEllipse(PenEx pen, System.Drawing.RectangleF rect)
        {
            CheckGraphics();

            var pen1 = GetGraphicsPen(pen);

            _graph.DrawEllipse(pen1, rect);
        }

        public void FillEllipse(BrushEx brush, System.Drawing.RectangleF rect)
        {
            CheckGraphics();

            var graphicsBrush = GetGraphicsBrush(brush);

            _graph.FillEllipse(graphicsBrush, rect);
        }

        /// <summary>
        /// Fewer than two points draw nothing, since a line needs two endpoints.
        /// </summary>
        public void DrawLines(PenEx pen, System.Drawing.PointF[] polyLine)
        {
            if (polyLine.Length < 2)
                return;

            CheckGraphics();

            System.Drawing.Pen pen1 = GetGraphicsPen(pen);

            _graph.DrawLines(pen1, polyLine);
        }

        /// <summary>
        /// Two points are accepted here, which draws a closed degenerate polygon; fewer draw
        /// nothing.
        /// </summary>
        public void DrawPolygon(PenEx pen, System.Drawing.PointF[] point)
        {
            if (point.Length < 2)
                return;

            CheckGraphics();

            var pen1 = GetGraphicsPen(pen);

            _graph.DrawPolygon(pen1, point);
        }

        /// <summary>
        /// Polygons with fewer than two points are skipped before the brush is checked.
        /// </summary>
        public void FillPolygon(BrushEx brush, System.Drawing.PointF[] polygon)
        {
            if (polygon.Length < 2)
                return;

            CheckGraphics();

            var graphicsBrush = GetGraphicsBrush(brush);

            _graph.FillPolygon(graphicsBrush, polygon);
        }

        /// <summary>
        /// Either pen or brush may be null to only fill or only stroke, but a non-null one of the
        /// wrong wrapper type throws. An empty path returns before the type checks.
        /// </summary>
        public void DrawAndFillPath(PenEx pen, BrushEx brush, PathEx graphicsPath)
        {
            CheckGraphics();

            if (graphicsPath == null)
                throw new System.ArgumentNullException(nameof(graphicsPath));

            if (graphicsPath.IsEmpty)
                return;

            BrushWrapper gBrush = brush as BrushWrapper;
            if (gBrush == null && brush != null)
                throw new System.ArgumentOutOfRangeException(nameof(brush), "The GraphicsBrush type expected, but was " + brush.GetType().FullName);

            PenWrapper gPen = pen as PenWrapper;
            if (gPen == null && pen != null)
                throw new System.ArgumentOutOfRangeException(nameof(pen), "The GraphicsPen type expected, but was " + pen.GetType().FullName);

            using (var gPath = graphicsPath.ToGdi())
            {
                // Filling before stroking keeps the outline on top of the fill.
                if (gBrush != null)
                    _graph.FillPath(gBrush.Brush, gPath);

                if (gPen != null)
                    _graph.DrawPath(gPen.Pen, gPath);
            }
        }

        /// <summary>
        /// Explicit interface version that takes gradient stops. Each stop's colour and offset go
        /// into a ColorBlend that replaces the two-colour ramp, and null or empty stops keep the
        /// plain color1-to-color2 gradient.
        /// </summary>
        BrushEx IDrawingCanvas.CreateLinearGradientBrush(System.Drawing.PointF point1, System.Drawing.PointF point2, System.Drawing.Color color1, System.Drawing.Color color2,
            IEnumerable<GradientStopColor> stops)
        {
            System.Drawing.Brush brush;
            try
            {
                var linearBrush = new System.Drawing.Drawing2D.LinearGradientBrush(point1, point2, color1, color2);
                if (stops != null)
                {
                    var colorStops = stops.ToArray();
                    if (colorStops.Length != 0)
                    {
                        var colBl = new System.Drawing.Drawing2D.ColorBlend(colorStops.Length);
                        for (var i = 0; i < colBl.Colors.Length; i++)
                        {
                            colBl.Colors[i] = colorStops[i].Color;
                            colBl.Positions[i] = colorStops[i].Offset;
                        }

                        // If GDI+ rejects the stop positions, the exception lands in the catch
                        // below and a solid color1 brush is returned.
                        linearBrush.InterpolationColors = colBl;
                    }
                }
                brush = linearBrush;
            }
            catch (System.Exception)
            {
                brush = new System.Drawing.SolidBrush(color1);
            }
            return new BrushWrapper(brush);
        }

        /// <summary>
        /// Builds a path gradient over an ellipse whose centre colour sits at the focus point. The
        /// ellipse and focus are mapped through an optional brush transform adjusted to the brush
        /// bounds, and optional stops replace the two-colour ramp.
        /// </summary>
        public BrushEx CreateRadialGradientBrush(System.Drawing.PointF centerPoint, System.Drawing.PointF focusPoint, System.Drawing.PointF centerRadius,
            System.Drawing.Color centerColor,
            System.Drawing.Color surroundingColor, IEnumerable<GradientStopColor> stops, System.Drawing.RectangleF? brushBounds, System.Numerics.Matrix3x2? brushTransform)
        {
            var focusPoints = new[] {new System.Numerics.Vector2(focusPoint.X, focusPoint.Y)};
            var graphicsPath = new PathEx();
            graphicsPath.AddEllipse(centerPoint.X - centerRadius.X, centerPoint.Y - centerRadius.Y, centerRadius.X * 2, centerRadius.Y * 2);
            // The transform is first moved to the bounds origin. A horizontal radius below 1 marks
            // coordinates relative to the bounds, so the transform is also scaled by the bounds
            // size.
            brushTransform = brushTransform?.Translate(brushBounds?.X ?? 0, brushBounds?.Y ?? 0, MatrixOrderEx.Prepend);
            if (centerRadius.X < 1)
                brushTransform = brushTransform?.Scale(brushBounds?.Width ?? 1, brushBounds?.Height ?? 1, MatrixOrderEx.Prepend);

            if (brushTransform != null)
            {
                // Divides the translation by the bounds size, so a translation of (100, 50) over
                // bounds 200 wide and 100 high is stored as (0.5, 0.5).
                brushTransform = new System.Numerics.Matrix3x2(brushTransform.Value.M11, brushTransform.Value.M12, brushTransform.Value.M21, brushTransform.Value.M22,
                    brushTransform.Value.M31 / brushBounds.Value.Width, brushTransform.Value.M32 / brushBounds.Value.Height);
                graphicsPath.Transform(brushTransform.Value);
                // The focus point goes through the same transform as the ellipse so the centre
                // colour stays at the same relative position.
                MatrixEx.TransformPoints(brushTransform.Value, focusPoints);
            }

            using (var gPath = graphicsPath.ToGdi())
            {
                System.Drawing.Brush brush;
                try
                {
                    brush = new System.Drawing.Drawing2D.PathGradientBrush(gPath)
                    {
                        CenterPoint = new System.Drawing.PointF(focusPoints[0].X, focusPoints[0].Y),
                        CenterColor = centerColor,
                        SurroundColors = new[] {surroundingColor}
                    };
                    if (stops != null)
                    {
                        var colorStops = stops.ToArray();
                        if (colorStops.Length != 0)
                        {
                            var colBl = new System.Drawing.Drawing2D.ColorBlend(colorStops.Length);
                            for (var i = 0; i < colBl.Colors.Length; i++)
                            {
                                colBl.Colors[i] = colorStops[i].Color;
                                colBl.Positions[i] = colorStops[i].Offset;
                            }

                            ((System.Drawing.Drawing2D.PathGradientBrush)brush).InterpolationColors = colBl;
                        }
                    }
                }
                catch (System.Exception)
                {
                    // Any failure while building the path brush or applying stops falls back to a
                    // solid brush of the centre colour.
                    brush = new System.Drawing.SolidBrush(centerColor);
                }

              
                return new BrushWrapper(brush);
            }
        }
        /// <summary>
        /// Converts between the GDI+ matrix and Matrix3x2 through MatrixEx's six-element layout, in
        /// the order the GDI+ Matrix constructor takes them.
        /// </summary>
        public System.Numerics.Matrix3x2 Transform
        {
            get
            {
                CheckGraphics();
                return MatrixEx.CreateMatrix3x2(_graph.Transform.Elements);
            }
            set
            {
                CheckGraphics();
                var els = MatrixEx.GetElements(value);
                _graph.Transform = new System.Drawing.Drawing2D.Matrix(els[0], els[1], els[2], els[3], els[4], els[5]);
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        private void CheckGraphics()
        {
            if (_graph == null)
                throw new System.InvalidOperationException("Invalid Graphics object");
        }

        /// <summary>
        /// Unwraps the GDI+ pen; a null pen or any type other than PenWrapper throws
        /// ArgumentNullException.
        /// </summary>
        private static System.Drawing.Pen GetGraphicsPen(PenEx pen)
        {
            if (pen == null)
                throw new System.ArgumentNullException(nameof(pen));

            var gPen = pen as PenWrapper;
            if (!(pen is PenWrapper))
                throw new System.ArgumentNullException(nameof(pen), "The GraphicsPen type expected, but was " + pen.GetType().FullName);

            return gPen.Pen;
        }

        /// <summary>
        /// Unwraps the GDI+ brush; null throws ArgumentNullException and any other type throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static System.Drawing.Brush GetGraphicsBrush(BrushEx brush)
        {
            if (brush == null)
                throw new System.ArgumentNullException(nameof(brush));

            var graphicsBrush = brush as BrushWrapper;
            if (!(brush is BrushWrapper))
                throw new System.ArgumentOutOfRangeException(nameof(brush), "The GraphicsBrush type expected, but was " + brush.GetType().FullName);

            return graphicsBrush.Brush;
        }

        #region GdiDrawingCanvas's classes

        /// <summary>
        /// Owns its GDI+ brush. Dispose releases it and sets the reference to null, so a second
        /// Dispose does nothing.
        /// </summary>
        internal sealed class BrushWrapper : BrushEx
        {
            public System.Drawing.Brush Brush { get; private set; }

            public BrushWrapper(System.Drawing.Brush brush)
            {
                Brush = brush;
            }

            /// <summary>
            /// The copy gets its own cloned brush, so disposing one wrapper leaves the other
            /// usable.
            /// </summary>
            public override object Clone()
            {
                return new BrushWrapper(Brush == null ? null : Brush.Clone() as System.Drawing.Brush);
            }

            public override void Dispose()
            {
                if (Brush == null)
                    return;

                Brush.Dispose();
                Brush = null;
            }
        }

        /// <summary>
        /// Holds a GDI+ pen whose width is stored in page units but shown through Width in twips.
        /// The style properties cast between enums with matching numeric values. After Dispose
        /// every property and Clone throws ObjectDisposedException.
        /// </summary>
        internal sealed class PenWrapper : PenEx
        {
            bool _disposed;
            private readonly System.Drawing.Pen _pen;
            private readonly float _twipsPerUnit;

            public System.Drawing.Pen Pen => _pen;

            /// <summary>
            /// Used by Clone so an already-converted pen keeps its width as is, without dividing it
            /// by twipsPerUnit again.
            /// </summary>
            private PenWrapper(System.Drawing.Pen pen, float twipsPerUnit)
            {
                _pen = pen;
                _twipsPerUnit = twipsPerUnit;
            }

            public PenWrapper(System.Drawing.Color color, float width, float twipsPerUnit)
            {
                _pen = new System.Drawing.Pen(color, width / twipsPerUnit);
                _twipsPerUnit = twipsPerUnit;
            }

            public override object Clone()
            {
                CheckDisposed();
                return new PenWrapper(_pen.Clone() as System.Drawing.Pen, _twipsPerUnit);
            }

            public override System.Drawing.Color Color
            {
                get
                {
                    CheckDisposed();
                    return _pen.Color;
                }
                set
                {
                    CheckDisposed();
                    _pen.Color = value;
                }
            }

            public override float Width
            {
                get
                {
                    CheckDisposed();
                    // Converts back to twips; with 15 twips per unit a 2-unit pen reports 30.
                    return _pen.Width * _twipsPerUnit;
                }
                set
                {
                    CheckDisposed();
                    _pen.Width = value / _twipsPerUnit;
                }
            }

            public override float[] DashPattern
            {
                get
                {
                    CheckDisposed();
                    return _pen.DashPattern;
                }
                set
                {
                    CheckDisposed();
                    _pen.DashPattern = value;
                }
            }
            public override PenStyleEx DashStyle
            {
                get
                {
                    CheckDisposed();
                    return (PenStyleEx) _pen.DashStyle;
                }
                set
                {
                    CheckDisposed();
                    _pen.DashStyle = (System.Drawing.Drawing2D.DashStyle) value;
                }
            }
            public override PenAlignment Alignment
            {
                get
                {
                    CheckDisposed();
                    return (PenAlignment) _pen.Alignment;
                }
                set
                {
                    CheckDisposed();
                    _pen.Alignment = (System.Drawing.Drawing2D.PenAlignment) value;
                }
            }
            public override LineCap StartCap
            {
                get
                {
                    CheckDisposed();
                    return (LineCap) _pen.StartCap;
                }
                set
                {
                    CheckDisposed();
                    _pen.StartCap = (System.Drawing.Drawing2D.LineCap) value;
                }
            }
            public override LineCap EndCap
            {
                get
                {
                    CheckDisposed();
                    return (LineCap)_pen.EndCap;
                }
                set
                {
                    CheckDisposed();
                    _pen.EndCap = (System.Drawing.Drawing2D.LineCap) value;
                }
            }
            public override DashCap DashCap
            {
                get
                {
                    CheckDisposed();
                    return (DashCap) _pen.DashCap;
                }
                set
                {
                    CheckDisposed();
                    _pen.DashCap = (System.Drawing.Drawing2D.DashCap) value;
                }
            }
            public override LineJoin LineJoin
            {
                get
                {
                    CheckDisposed();
                    return (LineJoin) _pen.LineJoin;
                }
                set
                {
                    CheckDisposed();
                    _pen.LineJoin = (System.Drawing.Drawing2D.LineJoin) value;
                }
            }

            /// <summary>
            /// Safe to call repeatedly; the pen is disposed only the first time.
            /// </summary>
            public override void Dispose()
            {
                if (!_disposed)
                    _pen?.Dispose();

                _disposed = true;
            }

            private void CheckDisposed()
            {
                if (_disposed)
                    throw new System.ObjectDisposedException(GetType().Name);
            }
        }

        /// <summary>
        /// Wraps SVG data whose document is parsed lazily and whose size is measured in twips.
        /// </summary>
        internal sealed class SvgImage2 : ImageEx
        {
            private readonly GrapeCity.Documents.Text.FontCollection _fonts;
            private GcSvgDocument _document;
            private readonly System.Drawing.SizeF _svgSize;
            private readonly GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo _imageData;

            public SvgImage2(GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo imageData, GrapeCity.Documents.Text.FontCollection fonts)
            {
                _imageData = imageData;
                _fonts = fonts;
                if (imageData == null || imageData.Stream == null)
                    return;
                // Measuring at 1440 units per inch gives the size in twips; this also parses the
                // document through the Document getter.
                _svgSize = Document.Measure(new System.Drawing.PointF(0, 0), TwipsPerInch).Size;
            }

            /// <summary>
            /// Takes a known size so Clone can skip measuring; the document is still parsed lazily
            /// on first use.
            /// </summary>
            public SvgImage2(GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo imageData, GrapeCity.Documents.Text.FontCollection fonts, System.Drawing.SizeF size)
            {
                _imageData = imageData;
                _fonts = fonts;
                _svgSize = size;
            }

            public override object Clone()
            {
                // The clone shares the ImageInfo and fonts but parses its own document.
                return new SvgImage2(ImageData, _fonts, Size);
            }

            public override void Dispose()
            {
                // Only the parsed document is disposed; the image data stream is left to its
                // owner.
                _document?.Dispose();
            }

            public override System.Drawing.SizeF Size => _svgSize;
            public GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo ImageData => _imageData;

            public GcSvgDocument Document
            {
                get
                {
                    if (ImageData == null || ImageData.Stream == null)
                        return null;
                    if (_document != null)
                        return _document;

                    // The stream is wrapped so the SVG library cannot close it. It is then rewound
                    // so later readers, such as the inner canvas in the non-Windows path of
                    // DrawImage, start from the beginning.
                    _document = GcSvgDocument.FromStream(ImageData.Stream.MakeUndisposable());
                    ImageData.Stream.Position = 0;

                    // When fonts are supplied, lookup is limited to that collection plus fallback
                    // fonts.
                    if (_fonts != null && _fonts.Count > 0)
                    {
                        _document.FontCollection = _fonts;
                        _document.FontFallbackScope = GrapeCity.Documents.Text.FontFallbackScope.CurrentAndFallbackFonts;
                        _document.RestrictedFontLookup = true;
                    }
                    return _document;
                }
            }
        }

        /// <summary>
        /// The disposing flag decides whether this wrapper owns the Image. Clones always own their
        /// copy.
        /// </summary>
        internal sealed class RasterImage : ImageEx
        {
            private const float DefaultResolution = 96f;

            private readonly bool _disposing;
            public System.Drawing.Image Image { get; private set; }

            public RasterImage(System.Drawing.Image image, bool disposing)
            {
                Image = image;
                _disposing = disposing;
            }

            public override object Clone()
            {
                return new RasterImage(Image != null ? (System.Drawing.Image) Image.Clone() : null, true);
            }

            public override void Dispose()
            {
                if (!_disposing || Image == null)
                    return;

                Image.Dispose();
                Image = null;
            }

            public override System.Drawing.SizeF Size
            {
                get
                {
                    if (Image == null)
                        return System.Drawing.SizeF.Empty;

                    // A resolution of 0 is treated as 96 DPI to avoid dividing by zero.
                    var horRes = Image.HorizontalResolution == 0 ? DefaultResolution : Image.HorizontalResolution;
                    var verRes = Image.VerticalResolution == 0 ? DefaultResolution : Image.VerticalResolution;

                    // Pixels become twips: 300 pixels at 96 DPI give 300 * 1440 / 96 = 4500.
                    return new System.Drawing.SizeF(Image.Width * TwipsPerInch / horRes, Image.Height * TwipsPerInch / verRes);
                }
            }
        }

        #endregion
    }
}
