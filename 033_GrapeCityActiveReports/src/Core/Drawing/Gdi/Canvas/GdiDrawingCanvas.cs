/*
 * Implements the drawing-canvas abstraction on top of a System.Drawing Graphics by turning each
 * abstract call for brushes, pens, images, shapes, paths, clipping, transforms and text into the
 * matching GDI+ call. Callers create brushes, pens and images through this canvas and pass them
 * back to the draw methods. Those methods unwrap them through the nested GdiBrush, GdiPen,
 * GdiSvgImage and GdiRasterImage wrappers and throw for other implementations. Pen widths and
 * image sizes are in twips and are converted using the Graphics page unit and scale. On Windows
 * SVG images are drawn as vectors; elsewhere they are rasterized to PNG at twice device
 * resolution. Text goes to a renderer chosen once in the constructor, depending on whether the
 * Graphics targets a printer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Image;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using LineCap = GrapeCity.ActiveReports.Drawing.LineCap;
using DashCap = GrapeCity.ActiveReports.Drawing.DashCap;
using LineJoin = GrapeCity.ActiveReports.Drawing.LineJoin;
using PenAlignment = GrapeCity.ActiveReports.Drawing.PenAlignment;

namespace GrapeCity.ActiveReports.Core.Drawing.Gdi.Canvas
{
	internal class GdiDrawingCanvas : IDrawingCanvas
	{
		private const string LicenseKey = "YOUR-LICENSE-KEY";
		/// <summary>
		/// Twips are 1/1440 inch, so one point (1/72 inch) is 20 twips and one millimetre is 1440 /
		/// 25.4, about 56.69 twips.
		/// </summary>
		private const int TwipsPerInch = 1440;
        private const int TwipsPerPoint = 20;
        private const float TwipsPerMillimetr = (float)TwipsPerInch / 25.4f;
        /// <summary>
        /// The target surface for every draw call. This class never disposes it, and the
        /// constructor rejects null.
        /// </summary>
        private readonly Graphics _graphics;
        private readonly IFontsFactory _fontsFactory;
        private readonly IImageConverterService _imageConverterService;
        /// <summary>
        /// Cached copies of the Graphics settings, read once in the constructor. The property
        /// setters compare against these caches before touching the Graphics.
        /// </summary>
        private TextRenderingHintEx _textRenderingHint;
        private SmoothingModeEx _smoothingMode;
        /// <summary>
        /// Receives every DrawString call. It is fixed at construction, so the printer or screen
        /// choice cannot change later.
        /// </summary>
        private readonly TextRendererBase _textRenderer;
        /// <summary>
        /// Created on the first PushState. Holds the tokens returned by Graphics.Save in last-in,
        /// first-out order.
        /// </summary>
        private Stack<GraphicsState> _states;

		/// <summary>
		/// Only the Graphics is required. Null fonts factory and converter are tolerated by the
		/// image paths through their ?. accesses. A printer Graphics gets GdiCanvasTextRenderer
		/// without the hinting option, and any other Graphics gets GdiTextPainter, which also
		/// receives fontHinting.
		/// </summary>
		public GdiDrawingCanvas(Graphics graphics, IFontsFactory fontsFactory, IImageConverterService imageConverterService, LineBreakingAlgorithm lineBreaking, FontHinting fontHinting)
		{
			if (graphics == null)
			{
				throw new System.ArgumentNullException(nameof(graphics));
			}

			_graphics = graphics;
			_fontsFactory = fontsFactory;
			_imageConverterService = imageConverterService;
			// Both conversions map member by member and throw ArgumentException for an unmapped
			// value, so construction fails rather than caching a wrong setting.
			_textRenderingHint = ConvertTextRenderingHint(graphics.TextRenderingHint);
            _smoothingMode = ConvertToGraphicsSmoothingMode(graphics.SmoothingMode);
            if (graphics.IsPrinter())
            {
                _textRenderer = new GdiCanvasTextRenderer(graphics, fontsFactory, lineBreaking);
                return;
            }

            _textRenderer = new GdiTextPainter(graphics, fontsFactory, lineBreaking, fontHinting);
        }

		private static TextRenderingHintEx ConvertTextRenderingHint(System.Drawing.Text.TextRenderingHint value)
		{
			switch (value)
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

		private static SmoothingModeEx ConvertToGraphicsSmoothingMode(SmoothingMode value)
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

        /// <summary>
        /// Twips per page unit of the Graphics, without PageScale. CreatePen multiplies PageScale
        /// in separately.
        /// </summary>
        private static float CalcTwipsPerUnit(Graphics graphics)
        {
            return GetTwipsPerUnit(graphics, graphics.PageUnit);
        }

        /// <summary>
        /// Inch gives 1440, Point 20, Millimeter about 56.69, Document (1/300 inch) 4.8, and Pixel
        /// at 96 DPI gives 1440 / 96 = 15. Display on a Windows printer Graphics is treated as
        /// 1/100 inch, or 14.4 twips; otherwise Display behaves like Pixel and uses DpiX. World and
        /// any other unit throw.
        /// </summary>
        internal static float GetTwipsPerUnit(Graphics graphics, GraphicsUnit unit)
        {
            switch (unit)
            {
                case GraphicsUnit.Inch:
                    return TwipsPerInch;
                case GraphicsUnit.Point:
                    return TwipsPerPoint;
                case GraphicsUnit.Millimeter:
                    return TwipsPerMillimetr;
                case GraphicsUnit.Document:
                    return 4.8F;
                case GraphicsUnit.Display:
                case GraphicsUnit.Pixel:
                    return (unit == GraphicsUnit.Display && GraphicsCanvasFactory.IsWindows && graphics.IsPrinter()) ? 
                        TwipsPerInch / 100.0f :
                        TwipsPerInch / graphics.DpiX;
                default:
                    throw new System.Exception("Unrecognized page unit!");
            }
        }

        /// <summary>
        /// Copies the factor and position arrays into the GDI+ Blend that shapes a two-color linear
        /// gradient.
        /// </summary>
        private static Blend ToBlend(BlendEx blend)
        {
            return new Blend
            {
                Factors = blend.Factors,
                Positions = blend.Positions,
            };
        }
        #region IDrawingCanvas implementation

        public BrushEx CreateHatchBrush(HatchStyleEx hatchStyle, Color foreColor, Color backColor)
        {
            // Casts the style by numeric value, so each HatchStyleEx member must share its value
            // with the GDI+ HatchStyle member.
            return new GdiBrush(new HatchBrush((System.Drawing.Drawing2D.HatchStyle)hatchStyle, foreColor, backColor)) as BrushEx;
        }

        public BrushEx CreateSolidBrush(Color color)
        {
            return new GdiBrush(new SolidBrush(color)) as BrushEx;
        }

        /// <summary>
        /// If building the gradient or applying the blend throws, for example for coinciding end
        /// points or blend arrays GDI+ rejects, the brush becomes a solid fill of color1 and
        /// drawing does not fail.
        /// </summary>
        public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, BlendEx blend = null)
        {
            Brush brush;
            try
            {
                var linearGradientBrush = new LinearGradientBrush(point1, point2, color1, color2);
                if (blend != null)
                    linearGradientBrush.Blend = ToBlend(blend);
                brush = linearGradientBrush;
            }
            catch (System.Exception)
            {
                brush = new SolidBrush(color1);
            }
            return new GdiBrush(brush);
        }

        /// <summary>
        /// The outline is the ellipse inscribed in the box centerPoint ± radius. For example,
        /// center (100,100) with radii 50 and 20 gives the box (50,80,100,40). centerColor sits at
        /// centerPoint and fades to surroundingColor at the edge.
        /// </summary>
        public BrushEx CreateRadialGradientBrush(PointF centerPoint, float radiusX, float radiusY, Color centerColor, Color surroundingColor)
        {
            var graphicsPath = new PathEx();
            graphicsPath.AddEllipse(centerPoint.X - radiusX, centerPoint.Y - radiusY, radiusX * 2.0F, radiusY * 2.0F);
            using (var gdiPath = graphicsPath.ToGdi())
            {
                var pathGradientBrush = new PathGradientBrush(gdiPath);
                pathGradientBrush.CenterPoint = centerPoint;
                pathGradientBrush.CenterColor = centerColor;
                pathGradientBrush.SurroundColors = new[] { surroundingColor };
                pathGradientBrush.WrapMode = WrapMode.TileFlipXY;
                return new GdiBrush(pathGradientBrush);
            }
        }

        public PenEx CreatePen(Color color)
        {
            // The default width is one device pixel in twips: at 96 DPI that is 1440 / 96 = 15
            // twips.
            return CreatePen(color, (TwipsPerInch / _graphics.DpiX));
        }

        public PenEx CreatePen(Color color, float width)
        {
            // Width arrives in twips and GdiPen divides it by twips per page unit times PageScale.
            // For example, 15 twips on a Pixel-unit 96 DPI Graphics with PageScale 1 becomes 15 /
            // 15 = 1 pixel; with PageUnit Point it becomes 0.75 points.
            return new GdiPen(color, width, CalcTwipsPerUnit(_graphics) * _graphics.PageScale);
        }

        /// <summary>
        /// SVG is recognised only by the exact MIME type and kept as vector data, with the global
        /// fonts when the factory provides them. Raster data goes through the extended converter
        /// when available, or the basic converter otherwise. The original ImageInfo is used when
        /// conversion returns null or no converter exists.
        /// </summary>
        public ImageEx CreateImage(ImageInfo image, string cacheID)
        {
            if (image.MimeType == "image/svg+xml")
            {
                return new GdiSvgImage(image, (_fontsFactory as IGlobalFontsProvider)?.GetFonts());
            }

            if (_imageConverterService is IImageConverterServiceEx imageConverter)
            {
                var conversionSettings = new ImageConversionSettings(false);
                image = imageConverter.Convert(image, conversionSettings) ?? image;
                return new GdiRasterImage(image);
            }

            return new GdiRasterImage(_imageConverterService?.Convert(image) ?? image);
        }

        /// <summary>
        /// Makes the same SVG, converter and fallback choices as the overload that takes a cache
        /// id.
        /// </summary>
        public ImageEx CreateImage(ImageInfo image)
        {
            if (image.MimeType == "image/svg+xml")
            {
                return new GdiSvgImage(image, (_fontsFactory as IGlobalFontsProvider)?.GetFonts());
            }

            if (_imageConverterService is IImageConverterServiceEx imageConverter)
            {
                var conversionSettings = new ImageConversionSettings(false);
                image = imageConverter.Convert(image, conversionSettings) ?? image;
                return new GdiRasterImage(image);
            }

                return new GdiRasterImage(_imageConverterService?.Convert(image) ?? image);
        }

        public void DrawImage(ImageEx image, float x, float y, float width, float height, float opacity = 100f)
        {
            // Boxes smaller than 20 units in either dimension are skipped for every image kind.
            if (width < 20.0 || height < 20.0)
                return;

            if (image is GdiSvgImage svg)
            {
                // An SVG without a stream has no document and an empty size, so nothing is drawn.
                if (svg.Document == null || image.Size.IsEmpty)
                    return;

                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    var dpiX = _graphics.DpiX;
                    if (_graphics.IsPrinter())
                    {
                        // Printers use 100 DPI, matching the 1/100-inch Display unit that
                        // GetTwipsPerUnit assumes for printer Graphics on Windows.
                        dpiX = 100;
                    }

                    using (var svgCanvas = new GdiGraphicsAdapter(_graphics, dpiX))
                    {
                        // A clone, so the saved matrix is unaffected by the transform calls below
                        // and can be restored afterwards.
                        System.Drawing.Drawing2D.Matrix saveMatrix = _graphics.Transform.Clone();
                        // Reset matrix
                        _graphics.TranslateTransform(-saveMatrix.OffsetX, -saveMatrix.OffsetY);

                        // Maps the SVG's natural size in twips onto the target box. For example,
                        // an image 2880 wide drawn 1440 wide gives 0.5.
                        var scaleWidth = width / image.Size.Width;
                        var scaleHeight = height / image.Size.Height;

                        // Each transform call prepends, so a point p is first shifted by
                        // offset/scale, then scaled, then moved by (x,y), then by -offset, before
                        // the saved matrix applies. That gives p*scale + offset + (x,y) - offset =
                        // p*scale + (x,y): the offsets cancel and the SVG lands at (x,y) at the
                        // requested size.
                        _graphics.TranslateTransform(x, y);
                        _graphics.ScaleTransform(scaleWidth, scaleHeight);
                        _graphics.TranslateTransform(saveMatrix.OffsetX / scaleWidth, saveMatrix.OffsetY / scaleHeight);

                        // Anti-aliasing is forced only for the SVG draw. Opacity 0–100 becomes 0–1
                        // through Math.Abs, and both the smoothing mode and the matrix are
                        // restored afterwards.
                        var smooth = _graphics.SmoothingMode;
                        _graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        svgCanvas.DrawSvg(svg.Document, new RectangleF(PointF.Empty, image.Size), Math.Abs(opacity / 100));
                        _graphics.SmoothingMode = smooth;
                        _graphics.Transform = saveMatrix;
                    }
                    return;
                }

                // Outside Windows the SVG is rasterized at twice device resolution: twips * dpi *
                // 2 / 1440. For example, 1440 x 720 twips at 96 DPI gives 192 x 96 pixels. A size
                // below one pixel draws nothing.
                var imgWidth = (int)(svg.Size.Width * _graphics.DpiX * 2 / TwipsPerInch);
                var imgHeight = (int)(svg.Size.Height * _graphics.DpiY * 2 / TwipsPerInch);
                if (imgWidth < 1 || imgHeight < 1)
                    return;

                using (var bitmap = new Documents.Imaging.GcBitmap(imgWidth, imgHeight, opacity == 100F,
                           _graphics.DpiX, _graphics.DpiY))
                {
                    bitmap.ApplyLicenseKey(LicenseKey);
                    using (var gcGraphics = bitmap.CreateGraphics(Color.Transparent))
                    {
                        // A second canvas backed by the bitmap's graphics re-creates the SVG from
                        // its original data and draws it at twice its natural size, matching the
                        // doubling used for the bitmap dimensions.
                        IDrawingCanvas drawingCanvas = new GraphicsCanvas(gcGraphics, _fontsFactory, default(GraphicsCanvas.CanvasSettings));
                        using (var svgImage = drawingCanvas.CreateImage(svg.ImageData))
                        {
                            drawingCanvas.DrawImage(svgImage, 0, 0, svg.Size.Width * 2, svg.Size.Height * 2, 100f);
                        }

                        using (var memoryStream = new MemoryStream())
                        {
                            // The bitmap is round-tripped through PNG in memory. The stream is
                            // rewound before Image.FromStream reads it and stays open while the
                            // decoded image is drawn with the requested opacity.
                            bitmap.SaveAsPng(memoryStream);
                            memoryStream.Position = 0L;
                            using (var img = System.Drawing.Image.FromStream(memoryStream))
                            {
                                DrawImage(img, x, y, width, height, opacity);
                            }
                        }
                    }
                }
            }
            else
            {
                ThrowIfDisposed();
                // Any non-SVG image must be a GdiRasterImage created by this kind of canvas; other
                // types throw.
                if (!(image is GdiRasterImage graphicsImage))
                {
                    throw new ArgumentNullException(nameof(image));
                }

                System.Drawing.Image src = graphicsImage.Image;
                // Full opacity, and WMF or EMF metafiles, are drawn directly without a color
                // matrix, so opacity is not applied to metafiles. Half-pixel offset and bicubic
                // interpolation apply only to this call and are then restored.
                if (opacity == 100 || src.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Wmf.Guid ||
                    src.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Emf.Guid)
                {
                    var prevPixelOffsetMode = _graphics.PixelOffsetMode;
                    var prevInterpolationMode = _graphics.InterpolationMode;

                    _graphics.PixelOffsetMode = PixelOffsetMode.Half;
                    _graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    _graphics.DrawImage(src, new RectangleF(x, y, width, height));
                    _graphics.PixelOffsetMode = prevPixelOffsetMode;
                    _graphics.InterpolationMode = prevInterpolationMode;
                    return;
                }

                DrawImage(src, x, y, width, height, opacity);
            }
        }

        /// <summary>
        /// Scales the alpha channel through Matrix33. For example, opacity 40 gives 0.4. An
        /// absolute value of 100 or more leaves the identity matrix. The three destination points
        /// are upper-left, upper-right and lower-left, so the whole source image in pixels is
        /// stretched onto the target box.
        /// </summary>
        private void DrawImage(System.Drawing.Image image, float x, float y, float width, float height, float opacity)
        {
            using (var imageAttributes = new System.Drawing.Imaging.ImageAttributes())
            {
                if (Math.Abs(opacity) < 100)
                {
                    var matrix = new System.Drawing.Imaging.ColorMatrix {Matrix33 = Math.Abs(opacity) / 100.0f};
                    imageAttributes.SetColorMatrix(
                        matrix,
                        System.Drawing.Imaging.ColorMatrixFlag.Default,
                        System.Drawing.Imaging.ColorAdjustType.Bitmap);
                }

                var prevPixelOffsetMode = _graphics.PixelOffsetMode;
                var prevInterpolationMode = _graphics.InterpolationMode;

                _graphics.PixelOffsetMode = PixelOffsetMode.Half;
                _graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                // TileFlipXY makes bicubic sampling at the image edges read mirrored pixels
                // instead of blending with transparent ones, which would leave faint borders.
                imageAttributes.SetWrapMode(WrapMode.TileFlipXY);
                _graphics.DrawImage(
                    image,
                    new PointF[]
                    {
                        new PointF(x, y),
                        new PointF(x + width, y),
                        new PointF(x, y + height),
                    },
                    new RectangleF(0, 0, image.Width, image.Height),
                    GraphicsUnit.Pixel,
                    imageAttributes);
                _graphics.PixelOffsetMode = prevPixelOffsetMode;
                _graphics.InterpolationMode = prevInterpolationMode;
            }
        }

        public void DrawLine(PenEx pen, PointF from, PointF to)
        {
            ThrowIfDisposed();
            // A null pen and a non-GdiPen both raise ArgumentNullException here.
            if (!(pen is GdiPen gp))
            {
                throw new System.ArgumentNullException(nameof(pen));
            }

            _graphics.DrawLine(gp.Pen, from, to);
        }

        public void DrawString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format)
        {
            if (font == null) throw new System.ArgumentNullException(nameof(font));

            // Only a SolidBrush contributes its color to text. Gradient and hatch brushes draw the
            // text with Color.Transparent, and a null or foreign brush throws in GetBrush.
            var gb = GetBrush(brush);
            ThrowIfDisposed();
            _textRenderer.DrawString(value, font, (gb as SolidBrush)?.Color ?? Color.Transparent, layoutRectangle, format);
        }

        public TextRenderingHintEx TextRenderingHint
        {
            get
            {
                ThrowIfDisposed();
                return _textRenderingHint;
            }
            set
            {
                ThrowIfDisposed();
                if (_textRenderingHint == value)
                    return;
                _textRenderingHint = value;
                // Converts by member name through Enum.Parse, so each TextRenderingHintEx value
                // needs a same-named GDI+ member. Assigning an unchanged value leaves the Graphics
                // alone.
                _graphics.TextRenderingHint = (System.Drawing.Text.TextRenderingHint)System.Enum.Parse(typeof(System.Drawing.Text.TextRenderingHint), Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        public SmoothingModeEx SmoothingMode
        {
            get
            {
                ThrowIfDisposed();
                return _smoothingMode;
            }
            set
            {
                ThrowIfDisposed();
                if (_smoothingMode == value)
                    return;
                _smoothingMode = value;
                // Uses the same name-based conversion and change check as TextRenderingHint.
                _graphics.SmoothingMode = (System.Drawing.Drawing2D.SmoothingMode)Enum.Parse(typeof(System.Drawing.Drawing2D.SmoothingMode), Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        public void DrawRectangle(PenEx pen, RectangleF rect)
        {
            ThrowIfDisposed();
            var gp = GetPen(pen);
            _graphics.DrawRectangle(gp, rect.X, rect.Y, rect.Width, rect.Height);
        }

        public void FillRectangle(BrushEx brush, RectangleF rect)
        {
            ThrowIfDisposed();
            var gb = GetBrush(brush);
            _graphics.FillRectangle(gb, rect);
        }

        public RectangleF ClipBounds => RectangleF.Empty;

        public void IntersectClip(RectangleF rect)
        {
            ThrowIfDisposed();
            // Clips accumulate: each call narrows the current clip, and only PopState restoring an
            // earlier state widens it again.
            _graphics.SetClip(rect, CombineMode.Intersect);
        }

        public void IntersectClip(PathEx path)
        {
            ThrowIfDisposed();
            // The path is converted to a temporary GDI+ path that is disposed once the clip is
            // set.
            using (var graphicsPath = path.ToGdi())
            {
                _graphics.SetClip(graphicsPath, CombineMode.Intersect);
            }
        }

        public void PushState()
        {
            if (_states == null)
            {
                _states = new Stack<GraphicsState>();
            }

            // Each token captures the Graphics transform, clip and rendering settings at this
            // point.
            _states.Push(_graphics.Save());
        }

        public void PopState()
        {
            // Requires a matching earlier PushState; otherwise the stack is null or empty and this
            // throws.
            _graphics.Restore(_states.Pop());
        }

        public void DrawEllipse(PenEx pen, RectangleF rect)
        {
            ThrowIfDisposed();
            var gp = GetPen(pen);
            _graphics.DrawEllipse(gp, rect);
        }

        public void FillEllipse(BrushEx brush, RectangleF rect)
        {
            ThrowIfDisposed();
            var gb = GetBrush(brush);
            _graphics.FillEllipse(gb, rect);
        }

        public void DrawLines(PenEx pen, PointF[] polyLine)
        {
            // Fewer than two points draw nothing. The check runs before the disposed check, so
            // empty input never throws here.
            if (polyLine.Length < 2) return;
            ThrowIfDisposed();
            var gp = GetPen(pen);
            _graphics.DrawLines(gp, polyLine);
        }

        public void DrawPolygon(PenEx pen, PointF[] point)
        {
            // Uses the same two-point minimum as DrawLines.
            if (point.Length < 2)
            {
                return;
            }

            ThrowIfDisposed();
            var gp = GetPen(pen);
            _graphics.DrawPolygon(gp, point);
        }

        public void FillPolygon(BrushEx brush, PointF[] polygon)
        {
            if (polygon.Length < 2) return;
            ThrowIfDisposed();
            var gb = GetBrush(brush);
            _graphics.FillPolygon(gb, polygon);
        }

        /// <summary>
        /// Pen and brush are each optional: null skips that part, and a non-null value of the wrong
        /// type throws ArgumentOutOfRangeException. The fill happens before the outline so the
        /// stroke sits on top. An empty path returns without drawing.
        /// </summary>
        public void DrawAndFillPath(PenEx pen, BrushEx brush, PathEx graphicsPath)
        {
            ThrowIfDisposed();
            if (graphicsPath == null) throw new System.ArgumentNullException(nameof(graphicsPath));
            if (graphicsPath.IsEmpty) return;
            var gb = brush as GdiBrush;
            if (gb == null && brush != null)
            {
                throw new System.ArgumentOutOfRangeException(nameof(brush), "The GraphicsBrush type expected, but was " + brush.GetType().FullName);
            }

            var gp = pen as GdiPen;
            if (gp == null && pen != null)
            {
                throw new System.ArgumentOutOfRangeException(nameof(pen), "The GraphicsPen type expected, but was " + pen.GetType().FullName);
            }

            using (var path = graphicsPath.ToGdi())
            {
                if (gb != null)
                    _graphics.FillPath(gb.Brush, path);
                if (gp != null)
                    _graphics.DrawPath(gp.Pen, path);
            }
        }
        #endregion

        #region IDrawingCanvas.CreateLinearGradientBrush

        /// <summary>
        /// Each stop becomes one color and position of a ColorBlend, in the order given, replacing
        /// the two-color ramp. If GDI+ rejects the positions, which must start at 0 and end at 1,
        /// the catch falls back to a solid color1 brush.
        /// </summary>
        BrushEx IDrawingCanvas.CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, IEnumerable<GradientStopColor> stops)
        {
            Brush brush;
            try
            {
                var linearGradientBrush = new LinearGradientBrush(point1, point2, color1, color2);

                if (stops != null)
                {
                    var stopsArray = stops.ToArray();
                    if (stopsArray.Length > 0)
                    {
                        var colorBlend = new ColorBlend(stopsArray.Length);
                        for (int i = 0; i < colorBlend.Colors.Length; i++)
                        {
                            colorBlend.Colors[i] = stopsArray[i].Color;
                            colorBlend.Positions[i] = stopsArray[i].Offset;
                        }

                        linearGradientBrush.InterpolationColors = colorBlend;
                    }
                }
                brush = linearGradientBrush;
            }
            catch (System.Exception)
            {
                brush = new SolidBrush(color1);
            }
            return new GdiBrush(brush);
        }

        #endregion

        #region IDrawingCanvas.CreateRadialGradientBrush

        /// <summary>
        /// centerRadius.X below 1 is treated as relative to the bounds, so the transform is also
        /// scaled by the bounds size. Missing bounds mean a translation of 0 and a scale of 1.
        /// </summary>
        public BrushEx CreateRadialGradientBrush(
            PointF centerPoint,
            PointF focusPoint,
            PointF centerRadius,
            Color centerColor,
            Color surroundingColor,
            IEnumerable<GradientStopColor> stops,
            RectangleF? brushBounds,
            Matrix3x2? brushTransform)
        {
            // The focus point is held as a vector so it passes through the same transform as the
            // ellipse. It then becomes the brush CenterPoint, so centerColor sits at the focus
            // rather than at the ellipse centre.
            var values = new[] { new Vector2(focusPoint.X, focusPoint.Y) };
            var graphicsPath = new PathEx();
            graphicsPath.AddEllipse(centerPoint.X - centerRadius.X, centerPoint.Y - centerRadius.Y, centerRadius.X * 2.0F, centerRadius.Y * 2.0F);
#pragma warning disable IDE0004 // ploblems with T? type
            brushTransform = brushTransform?.Translate(brushBounds?.X ?? 0, brushBounds?.Y ?? 0);
            if (centerRadius.X < 1)
                brushTransform = brushTransform?.Scale(brushBounds?.Width ?? 1f, brushBounds?.Height ?? 1f);
#pragma warning restore IDE0004
            // A non-null transform here requires brushBounds, because its Width and Height are
            // read through .Value. The translation parts are divided by them; for example, a
            // translation of 200 with bounds width 200 becomes 1.
            if (brushTransform != null)
            {
                brushTransform = new Matrix3x2(
                    brushTransform.Value.M11,
                    brushTransform.Value.M12,
                    brushTransform.Value.M21,
                    brushTransform.Value.M22,
                    brushTransform.Value.M31 / brushBounds.Value.Width,
                    brushTransform.Value.M32 / brushBounds.Value.Height);
                graphicsPath.Transform(brushTransform.Value);
                brushTransform.Value.TransformPoints(values);
            }

            // If GDI+ rejects the path, center or stops, the brush falls back to a solid
            // centerColor.
            using (var gp = graphicsPath.ToGdi())
            {
                Brush brush;
                try
                {
                    var pathGradientBrush = new PathGradientBrush(gp);
                    pathGradientBrush.CenterPoint = new PointF(values[0].X, values[0].Y);
                    pathGradientBrush.CenterColor = centerColor;
                    pathGradientBrush.SurroundColors = new[] { surroundingColor };
                    if (stops != null)
                    {
                        var stopsArray = stops.ToArray();
                        if (stopsArray.Any())
                        {
                            var colorBlend = new ColorBlend(stopsArray.Length);
                            for (int i = 0; i < colorBlend.Colors.Length; i++)
                            {
                                colorBlend.Colors[i] = stopsArray[i].Color;
                                colorBlend.Positions[i] = stopsArray[i].Offset;
                            }

                            pathGradientBrush.InterpolationColors = colorBlend;
                        }
                    }
                    brush = pathGradientBrush;
                }
                catch (System.Exception)
                {
                    brush = new SolidBrush(centerColor);
                }
                return new GdiBrush(brush);
            }
        }
        #endregion

        #region IDrawingCanvas.Transform
        /// <summary>
        /// GDI+ elements are ordered m11, m12, m21, m22, dx, dy. The getter returns a Matrix3x2
        /// struct, so changing it has no effect until it is assigned back.
        /// </summary>
        public Matrix3x2 Transform
        {
            get
            {
                ThrowIfDisposed();
                return MatrixEx.CreateMatrix3x2(_graphics.Transform.Elements);
            }
            set
            {
                ThrowIfDisposed();
                var elements = MatrixEx.GetElements(value);
                _graphics.Transform = new System.Drawing.Drawing2D.Matrix(elements[0], elements[1], elements[2], elements[3], elements[4], elements[5]);
            }
        }
        #endregion

        /// <summary>
        /// Reports an unusable canvas when no Graphics is held.
        /// </summary>
        [DebuggerStepThrough]
        private void ThrowIfDisposed()
        {
            if (_graphics == null)
                throw new System.InvalidOperationException("Invalid Graphics object");
        }

        /// <summary>
        /// A null pen and a foreign type both raise ArgumentNullException, the latter naming the
        /// actual type; GetBrush uses ArgumentOutOfRangeException for a foreign type.
        /// </summary>
        private static Pen GetPen(PenEx pen)
        {
            if (pen == null) throw new System.ArgumentNullException(nameof(pen));
            if (!(pen is GdiPen gp))
            {
                throw new System.ArgumentNullException(nameof(pen), "The GraphicsPen type expected, but was " + pen.GetType().FullName);
            }

            return gp.Pen;
        }

        private static Brush GetBrush(BrushEx brush)
        {
            if (brush == null) throw new System.ArgumentNullException(nameof(brush));
            if (!(brush is GdiBrush gpr))
            {
                throw new System.ArgumentOutOfRangeException(nameof(brush), "The GraphicsBrush type expected, but was " + brush.GetType().FullName);
            }

            return gpr.Brush;
        }

        /// <summary>
        /// Wraps a GDI+ brush. Dispose can be called repeatedly and clears Brush, so a clone taken
        /// afterwards holds null.
        /// </summary>
        internal sealed class GdiBrush : BrushEx
        {
            public Brush Brush { get; private set; }

            public GdiBrush(Brush brush)
            {
                Brush = brush;
            }

            public override object Clone()
            {
                return new GdiBrush(Brush?.Clone() as Brush);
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
        /// Keeps the GDI+ width in page units while Width exposes it in twips.
        /// </summary>
        internal sealed class GdiPen : PenEx
        {
            public Pen Pen { get; }
            /// <summary>
            /// Twips per page unit, including PageScale, supplied at construction. For example,
            /// with factor 15 and Pen.Width 2 the Width getter reports 30 twips.
            /// </summary>
            private readonly float _uitsPerTwips;
            private bool _disposed;

            /// <summary>
            /// Lets Clone keep the same conversion factor without recomputing it from a Graphics.
            /// </summary>
            private GdiPen(Pen pen, float uitsPerTwips)
            {
                Pen = pen;
                _uitsPerTwips = uitsPerTwips;
            }

            public GdiPen(Color color, float width, float twipsPerUnit)
            {
                Pen = new Pen(color, width / twipsPerUnit);
                _uitsPerTwips = twipsPerUnit;
            }

            public override object Clone()
            {
                ThrowIfDisposed();
                return new GdiPen(Pen.Clone() as Pen, _uitsPerTwips);
            }

            public override Color Color
            {
                get
                {
                    ThrowIfDisposed();
                    return Pen.Color;
                }
                set
                {
                    ThrowIfDisposed();
                    Pen.Color = value;
                }
            }

            public override float Width
            {
                get
                {
                    ThrowIfDisposed();
                    return (Pen.Width * _uitsPerTwips);
                }
                set
                {
                    ThrowIfDisposed();
                    Pen.Width = (value / _uitsPerTwips);
                }
            }

            public override float[] DashPattern
            {
                get
                {
                    ThrowIfDisposed();
                    return Pen.DashPattern;
                }
                set
                {
                    ThrowIfDisposed();
                    Pen.DashPattern = value;
                }
            }

            /// <summary>
            /// The enum properties below cast by numeric value, so the canvas enums must share
            /// values with their GDI+ counterparts.
            /// </summary>
            public override PenStyleEx DashStyle
            {
                get
                {
                    ThrowIfDisposed();
                    return (PenStyleEx)Pen.DashStyle;
                }
                set
                {
                    ThrowIfDisposed();
                    Pen.DashStyle = (System.Drawing.Drawing2D.DashStyle)value;
                }
            }

            public override PenAlignment Alignment
            {
                get
                {
                    ThrowIfDisposed();
                    return (PenAlignment)Pen.Alignment;
                }
                set
                {
                    ThrowIfDisposed();
                    Pen.Alignment = (System.Drawing.Drawing2D.PenAlignment)value;
                }
            }

            public override LineCap StartCap
            {
                get
                {
                    ThrowIfDisposed();
                    return (LineCap)Pen.StartCap;
                }
                set
                {
                    ThrowIfDisposed();
                    Pen.StartCap = (System.Drawing.Drawing2D.LineCap)value;
                }
            }

            public override LineCap EndCap
            {
                get
                {
                    ThrowIfDisposed();
                    return (LineCap)Pen.EndCap;
                }
                set
                {
                    ThrowIfDisposed();
                    Pen.EndCap = (System.Drawing.Drawing2D.LineCap)value;
                }
            }

            public override DashCap DashCap { 
                get
                {
                    ThrowIfDisposed();
                    return (GrapeCity.ActiveReports.Drawing.DashCap)Pen.DashCap;
                }
                set
                {
                    ThrowIfDisposed();
                    Pen.DashCap = (System.Drawing.Drawing2D.DashCap)value;
                }
            }

            public override LineJoin LineJoin { 
                get
                {
                    ThrowIfDisposed();
                    return (GrapeCity.ActiveReports.Drawing.LineJoin)Pen.LineJoin;
                }
                set
                {
                    ThrowIfDisposed();
                    Pen.LineJoin = (System.Drawing.Drawing2D.LineJoin)value;
                }
            }

            /// <summary>
            /// Can be called more than once. Afterwards every member except Dispose throws
            /// ObjectDisposedException.
            /// </summary>
            public override void Dispose()
            {
                if (!_disposed)
                {
                    Pen?.Dispose();
                }

                _disposed = true;
            }

            private void ThrowIfDisposed()
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }
            }
        }

        /// <summary>
        /// Holds SVG source data, parses it into a document only when first needed, and reports its
        /// natural size in twips.
        /// </summary>
        internal sealed class GdiSvgImage : ImageEx
        {
            private readonly Documents.Text.FontCollection _fonts;
            private Documents.Svg.GcSvgDocument _document;
            private readonly SizeF _size;
            private readonly ImageInfo _svgData;

            /// <summary>
            /// Measuring at 1440 DPI yields the size in twips and parses the document immediately.
            /// Null data or a null stream leaves the size empty and the document null.
            /// </summary>
            public GdiSvgImage(ImageInfo imageData, Documents.Text.FontCollection fonts)
            {
                _svgData = imageData;
                _fonts = fonts;
                if (imageData?.Stream == null)
                    return;
                    _size = Document.Measure(new PointF(0f, 0f), GdiDrawingCanvas.TwipsPerInch).Size;
            }

            /// <summary>
            /// Takes the size as given without parsing the data.
            /// </summary>
            public GdiSvgImage(ImageInfo imageData, Documents.Text.FontCollection fonts, SizeF size)
            {
                _svgData = imageData;
                _fonts = fonts;
                _size = size;
            }

            /// <summary>
            /// Shares the same ImageInfo and stream with the original; the clone parses its own
            /// document on first use.
            /// </summary>
            public override object Clone()
            {
                return new GdiSvgImage(ImageData, _fonts, Size);
            }

            /// <summary>
            /// Releases the parsed document if one exists; the source stream is left alone.
            /// </summary>
            public override void Dispose()
            {
                _document?.Dispose();
            }

            public override SizeF Size => _size;

            public ImageInfo ImageData => _svgData;

            /// <summary>
            /// Parsed once and cached. The stream is wrapped so the parser cannot dispose it, then
            /// rewound so ImageData can be read again, as the non-Windows rasterization path does.
            /// A non-empty font collection limits lookup and fallback to that collection.
            /// </summary>
            public Documents.Svg.GcSvgDocument Document
            {
                get
                {
                    if (ImageData?.Stream == null)
                        return null;
                    if (_document != null)
                        return _document;
                    _document = Documents.Svg.GcSvgDocument.FromStream(ImageData.Stream.MakeUndisposable());
                    // GrapeCity.Documents.Svg.GcSvgDocument.FromStream closes the source stream, need to reset position
                    ImageData.Stream.Position = 0;
                    if (_fonts != null && _fonts.Count > 0)
                    {
                        _document.FontCollection = _fonts;
                        _document.FontFallbackScope = Documents.Text.FontFallbackScope.Collection;
                        _document.RestrictedFontLookup = true;
                    }

                    return _document;
                }
            }
        }

        /// <summary>
        /// Holds a decoded GDI+ image and its size in twips.
        /// </summary>
        internal sealed class GdiRasterImage : ImageEx
        {
            private const float DefaultResolution = 96.0F;
            private System.Drawing.Image _image;
            private readonly SizeF _size;

            public System.Drawing.Image Image
            {
                get => _image;
                private set => _image = value;
            }

            private GdiRasterImage(System.Drawing.Image image, SizeF size)
            {
                Image = image;
                _size = size;
            }

            public GdiRasterImage(ImageInfo imageInfo)
            {
                // Decodes the image, then rewinds the stream to read its dimensions, so the stream
                // must be seekable.
                Image = System.Drawing.Image.FromStream(imageInfo.Stream);
                imageInfo.Stream.Position = 0;
                try
                {
                    _size = ImageHelper.GetDimensions(imageInfo.Stream);
                }
                catch (NotSupportedException)
                {
                    //if the image doesn't contain resolution, the above method throws NotSupportedException so continue to get the resolution from the image.
                    var horizontalResolution = Image.HorizontalResolution == 0F ? DefaultResolution : Image.HorizontalResolution;
                    // A zero resolution counts as 96 DPI. For example, 192 x 96 pixels at 96 DPI
                    // gives 2880 x 1440 twips; at 300 DPI the width would be 192 * 1440 / 300 =
                    // 921.6.
                    var verticalResolution = Image.VerticalResolution == 0F ? DefaultResolution : Image.VerticalResolution;
                    _size = new SizeF(((Image.Width * GdiDrawingCanvas.TwipsPerInch) / horizontalResolution), (Image.Height * GdiDrawingCanvas.TwipsPerInch) / verticalResolution);
                }
            }

            public override object Clone()
            {
                // Copies the GDI+ image and keeps the size already computed, without reading any
                // stream.
                return new GdiRasterImage((System.Drawing.Image)Image?.Clone(), Size);
            }

            public override void Dispose()
            {
                // Can be called more than once; Image is null afterwards.
                Image?.Dispose();
                Image = null;
            }

            public override SizeF Size => _size;
        }
    }
}
