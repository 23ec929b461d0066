/*
 * Draws a report shape (rectangle, rounded rectangle or ellipse) with its fill and outline onto a
 * section canvas, using one of three output forms. Render offsets the shape's bounds and picks the
 * form from the compatibility mode and background style. Solid fills outside cross-platform mode
 * use native canvas primitives. Patterned fills, and non-solid fills outside cross-platform mode,
 * become a rasterized PNG. Everything else in cross-platform mode becomes an SVG string. The SVG
 * and PNG routes both size a pixel surface from the device DPI, shrink it by part of the line
 * width, and share RenderToGc, which builds the brush and draws the fill before the outline.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Holds only constants and no other state, so each call builds its own drawing surface and
    /// depends on no earlier call.
    /// </summary>
    internal static class ShapeRenderer
    {
        /// <summary>
        /// Tolerance passed as the last argument to the rounded-path, round-rect and double-line
        /// rectangle calls; the ellipse calls do not take it.
        /// </summary>
        private const float Precision = 0.01f;
        /// <summary>
        /// Used by both point-to-pixel helpers as pixels = points / 72 * dpi, so 3 pt at 96 dpi
        /// gives 4 px.
        /// </summary>
        private const float PointsPerInch = 72f;
        /// <summary>
        /// Applied to each SVG graphics object and each bitmap before anything is drawn on it.
        /// </summary>
        private const string LicenseKey = "YOUR_LICENSE_KEY";

        public static void Render(GrapeCity.ActiveReports.SectionReportModel.Shape shape, GrapeCity.ActiveReports.Document.Section.DrawCanvas canvas, PointF offset, float scaleX, float scaleY)
        {
            // The pixel routes multiply this rectangle by DPI, so location and size are treated as
            // inches.
            var bounds = new RectangleF(shape.m_location, shape.m_size);
            // Shifts the shape by the caller's origin so it lands at its place in the containing
            // area rather than at its local location.
            bounds.Offset(offset);

            // In cross-platform mode native canvas items are never used: only hatch patterns are
            // rasterized, while solid, gradient and other fills go to SVG.
            if (shape.CompatibilityMode == GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform)
            {
                if (shape.BackgroundStyle == GrapeCity.ActiveReports.SectionReportModel.BackgroundStyle.Pattern)
                {
                    RenderAsPng(shape, canvas, bounds);
                }
                else
                {
                    RenderAsSvg(shape, canvas, bounds);
                }
            }
            else if (shape.BackgroundStyle == GrapeCity.ActiveReports.SectionReportModel.BackgroundStyle.Solid)
            {
                RenderAsNativeCanvasItems(shape, canvas, bounds);
            }
            else
            {
                RenderAsPng(shape, canvas, bounds);
                // Runs after the image is drawn, so the canvas back color is left transparent for
                // whatever this canvas draws next.
                canvas.BackColor = Color.Transparent;
            }
        }

        /// <summary>
        /// Draws into an off-screen SVG surface measured in device pixels, serializes it to text
        /// and hands that text to the canvas with the original inch bounds.
        /// </summary>
        private static void RenderAsSvg(GrapeCity.ActiveReports.SectionReportModel.Shape shape, GrapeCity.ActiveReports.Document.Section.DrawCanvas canvas, RectangleF bounds)
        {
            // The origin is zero because the SVG has its own coordinate space: bounds of 2 x 1
            // inches at 96 x 96 dpi give a 192 x 96 surface.
            var pixelBounds = new RectangleF(0, 0, bounds.Width * shape.DeviceInfo.DpiX, bounds.Height * shape.DeviceInfo.DpiY);
            using (var graphics = new GrapeCity.Documents.Svg.GcSvgGraphics(pixelBounds.Width, pixelBounds.Height))
            {
                // Only the horizontal DPI becomes the resolution, so the point-to-pixel
                // conversions below follow DpiX even when DpiY differs.
                graphics.Resolution = shape.DeviceInfo.DpiX;
                graphics.ApplyLicenseKey(LicenseKey);
                // Half the line weight in whole pixels, never below 1: a 3 pt line at 96 dpi gives
                // 1.5 / 72 * 96 = 2.
                var lineWidth = Math.Max(1, PointsToPixels(shape.LineWeight / 2, graphics.Resolution));
                // The negative inset pulls the edges in by a third of lineWidth for double lines
                // and by a half otherwise, using Math.Round's default round-to-even rule. A
                // lineWidth of 2 gives -1 either way, but a lineWidth of 1 with a single line
                // gives round(0.5) = 0, so the surface is not shrunk.
                var inset = Convert.ToSingle(-(shape.LineStyle == GrapeCity.ActiveReports.SectionReportModel.LineStyle.Double ? Math.Round(lineWidth / 3d) : Math.Round(lineWidth / 2d)));
                pixelBounds.Inflate(inset, inset);

                RenderToGc(shape, graphics, pixelBounds);

                using (var svgDocument = graphics.ToSvgDocument())
                {
                    var svgText = new StringBuilder();
                    // The whole SVG document is written into the StringBuilder, and that text is
                    // what DrawSvg places at the unshrunk inch bounds.
                    svgDocument.Save(svgText, null);
                    canvas.DrawSvg(bounds.Left, bounds.Top, bounds.Width, bounds.Height, svgText.ToString());
                }
            }
        }

        /// <summary>
        /// Rasterizes the shape on a transparent bitmap, encodes it as PNG in memory and draws the
        /// image into the inch bounds.
        /// </summary>
        private static void RenderAsPng(GrapeCity.ActiveReports.SectionReportModel.Shape shape, GrapeCity.ActiveReports.Document.Section.DrawCanvas canvas, RectangleF bounds)
        {
            // Ceiling rounds partial pixels up so the bitmap covers the whole shape: 1.01 in at 96
            // dpi is 96.96, giving 97 pixels.
            var pixelBounds = new Rectangle(0, 0, (int)Math.Ceiling(bounds.Width * shape.DeviceInfo.DpiX), (int)Math.Ceiling(bounds.Height * shape.DeviceInfo.DpiY));
            // The bitmap is created at the same device resolution that sized it.
            var bitmap = new GrapeCity.Documents.Imaging.GcBitmap(pixelBounds.Width, pixelBounds.Height, false, shape.DeviceInfo.DpiX, shape.DeviceInfo.DpiY);
            bitmap.ApplyLicenseKey(LicenseKey);
            // The transparent background keeps the area outside an ellipse or rounded corners
            // see-through in the PNG.
            using (var graphics = bitmap.CreateGraphics(Color.Transparent))
            {
                graphics.InterpolationMode = GrapeCity.Documents.Drawing.InterpolationMode.Cubic;
                // Uses the same half-line-width measure as the SVG route, but reads the resolution
                // from the bitmap's graphics.
                var lineWidth = Math.Max(1, PointsToPixels(shape.LineWeight / 2, graphics.Resolution));
                int inset;
                if (shape.LineStyle == GrapeCity.ActiveReports.SectionReportModel.LineStyle.Double)
                {
                    // Double lines shrink by a third of lineWidth, at least 1 pixel: a lineWidth
                    // of 2 gives round(0.667) = 1.
                    inset = Math.Max(1, (int)Math.Round(lineWidth / 3d));
                }
                else
                {
                    // Lines wider than 2 px shrink by half, rounded to even and floored at 2: 3
                    // gives round(1.5) = 2, 5 gives round(2.5) = 2, and 7 gives round(3.5) = 4. At
                    // 1 or 2 px the inset equals lineWidth.
                    inset = lineWidth > 2d ? Math.Max(2, (int)Math.Round(lineWidth / 2d)) : (int)lineWidth;
                }

                // A negative inflate moves every edge inward, so width and height each drop by 2 *
                // inset, staying in whole pixels.
                pixelBounds.Inflate(-inset, -inset);

                RenderToGc(shape, graphics, pixelBounds);
            }
            // The graphics block has already closed, so all drawing is finished before the PNG is
            // encoded.
            using (var stream = new MemoryStream())
            {
                bitmap.SaveAsPng(stream);
                // Rewinds after writing, so FromStream starts reading at the start of the PNG data
                // rather than at its end.
                stream.Position = 0;
                canvas.DrawImage(GrapeCity.ActiveReports.Document.Drawing.Image.FromStream(stream), bounds);
            }
        }

        /// <summary>
        /// Sets the canvas's colors and pen from the shape, then issues one canvas primitive in
        /// inch coordinates; those canvas settings stay changed after the call.
        /// </summary>
        private static void RenderAsNativeCanvasItems(GrapeCity.ActiveReports.SectionReportModel.Shape shape, GrapeCity.ActiveReports.Document.Section.DrawCanvas canvas, RectangleF bounds)
        {
            canvas.BackColor = shape.BackColor;
            canvas.ForeColor = shape.LineColor;
            // The cast maps by numeric value, so a style carries over only where LineStyle and
            // PenStyles members share the same numbers.
            canvas.PenStyle = (GrapeCity.ActiveReports.Document.Section.PenStyles)shape.LineStyle;
            // The cast truncates fractional weights: 1.5 becomes 1 and 0.75 becomes 0.
            canvas.PenWidth = (short)shape.LineWeight;
            // A style outside the three cases draws nothing, though the canvas properties above
            // have already been set.
            switch (shape.Style)
            {
                case GrapeCity.ActiveReports.SectionReportModel.ShapeType.Rectangle:
                    if (shape.LineStyle == GrapeCity.ActiveReports.SectionReportModel.LineStyle.Double)
                    {
                        // Zero for all four radii gives the double-line outline square corners.
                        canvas.DrawRoundRectDoubleLine(bounds.Left, bounds.Top, bounds.Width, bounds.Height, 0f, 0f, 0f, 0f, Precision);
                    }
                    else
                    {
                        // LineWeight / 144 is half the weight converted from points to inches, and
                        // the inflate halves it again. Each edge therefore moves in by a quarter
                        // of the line width: 2 pt gives 0.0139 in here, and each edge moves 0.0069
                        // in.
                        var inset = shape.LineWeight / 144f;
                        bounds.Inflate(-inset / 2, -inset / 2);
                        canvas.DrawRect(bounds);
                    }

                    break;
                case GrapeCity.ActiveReports.SectionReportModel.ShapeType.RoundRect:
                    if (shape.LineStyle == GrapeCity.ActiveReports.SectionReportModel.LineStyle.Double)
                    {
                        // Radii are doubled before the call, and the argument order here is TL,
                        // TR, BL, BR.
                        canvas.DrawRoundRectDoubleLine(bounds.Left, bounds.Top, bounds.Width, bounds.Height, shape.RectRadiusTL * 2, shape.RectRadiusTR * 2, shape.RectRadiusBL * 2, shape.RectRadiusBR * 2, Precision);
                    }
                    else
                    {
                        canvas.DrawRoundRect(bounds.Left, bounds.Top, bounds.Width, bounds.Height, shape.RectRadiusTL * 2, shape.RectRadiusTR * 2, shape.RectRadiusBL * 2, shape.RectRadiusBR * 2, Precision);
                    }

                    break;
                case GrapeCity.ActiveReports.SectionReportModel.ShapeType.Ellipse:
                    if (shape.LineStyle == GrapeCity.ActiveReports.SectionReportModel.LineStyle.Double)
                    {
                        canvas.DrawEllipseDoubleLine(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
                    }
                    else
                    {
                        canvas.DrawEllipse(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
                    }

                    break;
            }
        }

        /// <summary>
        /// Shared by the SVG and PNG routes, with bounds already in inset pixel space; each case
        /// fills first and then strokes, so the outline lies over the fill.
        /// </summary>
        private static void RenderToGc(GrapeCity.ActiveReports.SectionReportModel.Shape shape, GrapeCity.Documents.Drawing.GcGraphics graphics, RectangleF bounds)
        {
            // Kept fractional, unlike the insets: 3 pt at 96 dpi gives 2.0 and 1 pt gives 0.667.
            var halfLineWidth = ConvertPointsToPixelsWithoutRounding(shape.LineWeight / 2, graphics.Resolution);
            var brush = CreateFillBrush(shape);
            switch (shape.Style)
            {
                case GrapeCity.ActiveReports.SectionReportModel.ShapeType.Rectangle:
                    graphics.FillRectangle(bounds, brush);
                    // A transparent line style skips only the outline; the fill is still drawn.
                    if (shape.LineStyle != GrapeCity.ActiveReports.SectionReportModel.LineStyle.Transparent)
                    {
                        // A default CornerRadii gives square corners, and the same double-line
                        // helper handles every non-transparent style, since it receives LineStyle
                        // itself.
                        GcGraphicsExtensions.DrawRoundRectDoubleLine(graphics, bounds, shape.LineColor, halfLineWidth, shape.LineStyle, new CornerRadii(), Precision);
                    }

                    break;
                case GrapeCity.ActiveReports.SectionReportModel.ShapeType.RoundRect:
                    // Converts the radii from inches to whole pixels, with a null radius becoming
                    // 0: 0.25 in at 96 dpi gives 24.
                    var radii = new CornerRadii
                    {
                        TopLeft = InchesToPixels(shape.RectRadiusTL, graphics.Resolution),
                        TopRight = InchesToPixels(shape.RectRadiusTR, graphics.Resolution),
                        BottomRight = InchesToPixels(shape.RectRadiusBR, graphics.Resolution),
                        BottomLeft = InchesToPixels(shape.RectRadiusBL, graphics.Resolution),
                    };
                    // The path is built only for the fill; the outline helper rebuilds its shape
                    // from bounds and radii, and the path is disposed once both are done.
                    using (var path = GcGraphicsExtensions.CreateRoundPath(graphics, bounds, radii, Precision))
                    {
                        graphics.FillPath(path, brush);
                        if (shape.LineStyle != GrapeCity.ActiveReports.SectionReportModel.LineStyle.Transparent)
                        {
                            GcGraphicsExtensions.DrawRoundRectDoubleLine(graphics, bounds, shape.LineColor, halfLineWidth, shape.LineStyle, radii, Precision);
                        }
                    }

                    break;
                case GrapeCity.ActiveReports.SectionReportModel.ShapeType.Ellipse:
                    graphics.FillEllipse(bounds, brush);
                    if (shape.LineStyle != GrapeCity.ActiveReports.SectionReportModel.LineStyle.Transparent)
                    {
                        GcGraphicsExtensions.DrawEllipseDoubleLine(graphics, bounds, shape.LineColor, halfLineWidth, shape.LineStyle);
                    }

                    break;
            }
        }

        /// <summary>
        /// Any background style other than Gradient or Pattern, including Solid, yields a solid
        /// BackColor brush.
        /// </summary>
        private static GrapeCity.Documents.Drawing.Brush CreateFillBrush(GrapeCity.ActiveReports.SectionReportModel.Shape shape)
        {
            switch (shape.BackgroundStyle)
            {
                case GrapeCity.ActiveReports.SectionReportModel.BackgroundStyle.Gradient:
                    switch (shape.GradientStyle)
                    {
                        case GrapeCity.ActiveReports.SectionReportModel.GradientStyle.Horizontal:
                            // Horizontal keeps the brush's default start and end points, while the
                            // cases below set them in 0-to-1 terms; for example, Vertical runs
                            // from (0.5, 0) to (0.5, 1).
                            return new GrapeCity.Documents.Drawing.LinearGradientBrush(shape.BackColor, shape.BackColor2);
                        case GrapeCity.ActiveReports.SectionReportModel.GradientStyle.Vertical:
                            return new GrapeCity.Documents.Drawing.LinearGradientBrush(shape.BackColor, shape.BackColor2)
                            {
                                StartPoint = new PointF(0.5f, 0f),
                                EndPoint = new PointF(0.5f, 1f),
                            };
                        // DiagonalUp runs from (0, 1) to (1, 0), while DiagonalDown below runs
                        // from (0, 0) to (1, 1).
                        case GrapeCity.ActiveReports.SectionReportModel.GradientStyle.DiagonalUp:
                            return new GrapeCity.Documents.Drawing.LinearGradientBrush(shape.BackColor, shape.BackColor2)
                            {
                                StartPoint = new PointF(0f, 1f),
                                EndPoint = new PointF(1f, 0f),
                            };
                        case GrapeCity.ActiveReports.SectionReportModel.GradientStyle.DiagonalDown:
                            return new GrapeCity.Documents.Drawing.LinearGradientBrush(shape.BackColor, shape.BackColor2)
                            {
                                StartPoint = new PointF(0f, 0f),
                                EndPoint = new PointF(1f, 1f),
                            };
                        case GrapeCity.ActiveReports.SectionReportModel.GradientStyle.FromCenter:
                            return new GrapeCity.Documents.Drawing.RadialGradientBrush(shape.BackColor, shape.BackColor2)
                            {
                                CenterOfStartCircle = new PointF(0.5f, 0.5f),
                                CenterOfEndCircle = new PointF(0.5f, 0.5f),
                            };
                        // Uses the same centred circles as FromCenter but swaps the colors, so
                        // BackColor2 comes first.
                        case GrapeCity.ActiveReports.SectionReportModel.GradientStyle.FromCorner: return new GrapeCity.Documents.Drawing.RadialGradientBrush(shape.BackColor2, shape.BackColor){ CenterOfStartCircle = new PointF(0.5f, 0.5f), CenterOfEndCircle = new PointF(0.5f, 0.5f) };
                        // Any gradient style not listed falls back to a solid BackColor.
                        default: return new GrapeCity.Documents.Drawing.SolidBrush(shape.BackColor);
                    }
                case GrapeCity.ActiveReports.SectionReportModel.BackgroundStyle.Pattern:
                    // The hatch lines take BackColor and the gaps take BackColor2.
                    return new GrapeCity.Documents.Drawing.HatchBrush(GetHatchStyle(shape.BackgroundPattern)) { BackColor = shape.BackColor2, ForeColor = shape.BackColor };
                default: return new GrapeCity.Documents.Drawing.SolidBrush(shape.BackColor);
            }
        }

        /// <summary>
        /// Mostly translates one pattern to the same-named library style. DiagonalCross maps to
        /// OutlinedDiamond, the same result as OutlinedDiamond itself, and any unmatched value maps
        /// to DarkUpwardDiagonal.
        /// </summary>
        private static GrapeCity.Documents.Drawing.HatchStyle GetHatchStyle(GrapeCity.ActiveReports.SectionReportModel.HatchStyle pattern)
        {
            switch (pattern)
            {
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Horizontal: return GrapeCity.Documents.Drawing.HatchStyle.Horizontal;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Vertical: return GrapeCity.Documents.Drawing.HatchStyle.Vertical;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.ForwardDiagonal: return GrapeCity.Documents.Drawing.HatchStyle.ForwardDiagonal;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.BackwardDiagonal: return GrapeCity.Documents.Drawing.HatchStyle.BackwardDiagonal;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Cross: return GrapeCity.Documents.Drawing.HatchStyle.Cross;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DiagonalCross: return GrapeCity.Documents.Drawing.HatchStyle.OutlinedDiamond;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent05: return GrapeCity.Documents.Drawing.HatchStyle.Percent05;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent10: return GrapeCity.Documents.Drawing.HatchStyle.Percent10;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent20: return GrapeCity.Documents.Drawing.HatchStyle.Percent20;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent25: return GrapeCity.Documents.Drawing.HatchStyle.Percent25;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent30: return GrapeCity.Documents.Drawing.HatchStyle.Percent30;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent40: return GrapeCity.Documents.Drawing.HatchStyle.Percent40;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent50: return GrapeCity.Documents.Drawing.HatchStyle.Percent50;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent60: return GrapeCity.Documents.Drawing.HatchStyle.Percent60;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent70: return GrapeCity.Documents.Drawing.HatchStyle.Percent70;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent75: return GrapeCity.Documents.Drawing.HatchStyle.Percent75;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent80: return GrapeCity.Documents.Drawing.HatchStyle.Percent80;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent90: return GrapeCity.Documents.Drawing.HatchStyle.Percent90;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.LightDownwardDiagonal: return GrapeCity.Documents.Drawing.HatchStyle.LightDownwardDiagonal;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.LightUpwardDiagonal: return GrapeCity.Documents.Drawing.HatchStyle.LightUpwardDiagonal;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DarkDownwardDiagonal: return GrapeCity.Documents.Drawing.HatchStyle.DarkDownwardDiagonal;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DarkUpwardDiagonal: return GrapeCity.Documents.Drawing.HatchStyle.DarkUpwardDiagonal;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.WideDownwardDiagonal: return GrapeCity.Documents.Drawing.HatchStyle.WideDownwardDiagonal;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.WideUpwardDiagonal: return GrapeCity.Documents.Drawing.HatchStyle.WideUpwardDiagonal;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.LightVertical: return GrapeCity.Documents.Drawing.HatchStyle.LightVertical;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.LightHorizontal: return GrapeCity.Documents.Drawing.HatchStyle.LightHorizontal;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.NarrowVertical: return GrapeCity.Documents.Drawing.HatchStyle.NarrowVertical;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.NarrowHorizontal: return GrapeCity.Documents.Drawing.HatchStyle.NarrowHorizontal;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DarkVertical: return GrapeCity.Documents.Drawing.HatchStyle.DarkVertical;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DarkHorizontal: return GrapeCity.Documents.Drawing.HatchStyle.DarkHorizontal;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DashedDownwardDiagonal: return GrapeCity.Documents.Drawing.HatchStyle.DashedDownwardDiagonal;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DashedUpwardDiagonal: return GrapeCity.Documents.Drawing.HatchStyle.DashedUpwardDiagonal;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DashedHorizontal: return GrapeCity.Documents.Drawing.HatchStyle.DashedHorizontal;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DashedVertical: return GrapeCity.Documents.Drawing.HatchStyle.DashedVertical;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.SmallConfetti: return GrapeCity.Documents.Drawing.HatchStyle.SmallConfetti;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.LargeConfetti: return GrapeCity.Documents.Drawing.HatchStyle.LargeConfetti;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.ZigZag: return GrapeCity.Documents.Drawing.HatchStyle.ZigZag;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Wave: return GrapeCity.Documents.Drawing.HatchStyle.Wave;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DiagonalBrick: return GrapeCity.Documents.Drawing.HatchStyle.DiagonalBrick;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.HorizontalBrick: return GrapeCity.Documents.Drawing.HatchStyle.HorizontalBrick;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Weave: return GrapeCity.Documents.Drawing.HatchStyle.Weave;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Plaid: return GrapeCity.Documents.Drawing.HatchStyle.Plaid;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Divot: return GrapeCity.Documents.Drawing.HatchStyle.Divot;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DottedGrid: return GrapeCity.Documents.Drawing.HatchStyle.DottedGrid;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DottedDiamond: return GrapeCity.Documents.Drawing.HatchStyle.DottedDiamond;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Shingle: return GrapeCity.Documents.Drawing.HatchStyle.Shingle;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Trellis: return GrapeCity.Documents.Drawing.HatchStyle.Trellis;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Sphere: return GrapeCity.Documents.Drawing.HatchStyle.Sphere;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.SmallGrid: return GrapeCity.Documents.Drawing.HatchStyle.SmallGrid;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.SmallCheckerBoard: return GrapeCity.Documents.Drawing.HatchStyle.SmallCheckerBoard;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.LargeCheckerBoard: return GrapeCity.Documents.Drawing.HatchStyle.LargeCheckerBoard;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.OutlinedDiamond: return GrapeCity.Documents.Drawing.HatchStyle.OutlinedDiamond;
                case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.SolidDiamond: return GrapeCity.Documents.Drawing.HatchStyle.SolidDiamond;
                default: return GrapeCity.Documents.Drawing.HatchStyle.DarkUpwardDiagonal;
            }
        }

        /// <summary>
        /// Treats null as 0 and truncates toward zero: 0.1 in at 96 dpi gives 9.6, so 9.
        /// </summary>
        private static int InchesToPixels(float? inches, float resolution) => (int)(inches.GetValueOrDefault() * resolution);

        /// <summary>
        /// Treats null as 0 and truncates: 1 pt at 96 dpi gives 1.333, so 1, and 0.5 pt gives 0,
        /// which both callers raise to 1 with Math.Max.
        /// </summary>
        private static int PointsToPixels(float? points, float resolution) => (int)(points.GetValueOrDefault() / PointsPerInch * resolution);

        /// <summary>
        /// Uses the same formula as PointsToPixels without truncation, so stroke widths keep their
        /// fraction: 0.5 pt at 96 dpi gives 0.667.
        /// </summary>
        private static float ConvertPointsToPixelsWithoutRounding(float points, float resolution) => points / PointsPerInch * resolution;
    }
}
