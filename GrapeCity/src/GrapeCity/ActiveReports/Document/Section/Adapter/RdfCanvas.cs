/*
 * Adapts report drawing calls, given in twips, onto a DrawCanvas page whose drawing methods take
 * inches, and keeps its own transform matrix, clip rectangle and hyperlink state alongside it.
 * Every geometry call first maps its coordinates through the current matrix with ApplyTransform,
 * then divides by 1440 before passing them to the page. A hyperlink set by RenderAction is
 * attached to the next image or string drawn and then cleared. Filled and stroked paths become a
 * PNG bitmap in GDI compatibility mode, and an SVG document otherwise. PushState and PopState save
 * and restore the matrix and clip as a stack, and they must be called in matching pairs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.Documents;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Document.Section.Adapter
{
    /// <summary>
    /// This class contains methods for adapting report section - IReportDrawingCanvas - to IDrawingCanvas
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class RdfCanvas : IReportDrawingCanvas
    {
        /// <summary>
        /// Input coordinates are twips; dividing by this constant gives the inches the page methods
        /// take.
        /// </summary>
        private const int TwipsPerInch = 1440;
        private const int DefaultDpi = 96;
        /// <summary>
        /// 1440 / 96 = 15 twips per pixel at 96 dpi. It is the smallest size drawn and the unit
        /// used for pixel sizes in the generated SVG.
        /// </summary>
        private const int TwipsPerDefaultPixel = TwipsPerInch / DefaultDpi;

        /// <summary>
        /// Output target. Font, colors, alignment and clip are set directly on it, so each drawing
        /// call sets whatever page settings it relies on.
        /// </summary>
        private readonly DrawCanvas _page;
        /// <summary>
        /// Selects the GDI behavior in DrawString (no justification) and in DrawAndFillPath (raster
        /// output instead of SVG).
        /// </summary>
        private readonly CompatibilityModes _compatibilityMode;

        private TextRenderingHintEx _hint;
        /// <summary>
        /// Hyperlink from the most recent RenderAction. DrawImage and DrawString consume it and
        /// reset it to null, so it applies to one item only.
        /// </summary>
        private string _link;
        private SmoothingModeEx _mode = SmoothingModeEx.None;
        /// <summary>
        /// Current clip, stored in inches after the transform has been applied. A zero width or
        /// height means no clip has been set yet.
        /// </summary>
        private RectangleF _clipBounds = RectangleF.Empty;
        /// <summary>
        /// Current transform, applied to all incoming coordinates. Setting a different value
        /// through the Transform property also resets the clip.
        /// </summary>
        private Matrix3x2 _matrix = Matrix3x2.Identity;

        /// <summary>
        /// Saved matrix and clip pairs pushed by PushState and restored by PopState.
        /// </summary>
        private readonly Stack<CanvasState> _states = new Stack<CanvasState>();

        [EditorBrowsable(EditorBrowsableState.Never)]
        public RdfCanvas(DrawCanvas page, CompatibilityModes compatibilityMode)
        {
            _page = page;
            _compatibilityMode = compatibilityMode;
        }

        bool IReportDrawingCanvas.PreRender(ILayoutArea a)
        {
            // Always reports that rendering should go ahead; no preparation is done.
            return true;
        }

        void IReportDrawingCanvas.PostRender(ILayoutArea a)
        {
        }

        /// <summary>
        /// Delayed content is not supported (see IsDrawStringWithDelayedContentSupported), so this
        /// does nothing.
        /// </summary>
        void IReportDrawingCanvas.DrawStringWithDelayedContent(FontInfo a, BrushEx b, RectangleF c, StringFormatEx d, ITextItem e)
        {
        }

        /// <summary>
        /// Delayed strings are drawn right away through the normal DrawString path.
        /// </summary>
        void IReportDrawingCanvas.DrawDelayedString(string a, FontInfo b, BrushEx c, RectangleF d, StringFormatEx e, ITextItem f)
        {
            ((IDrawingCanvas)this).DrawString(a, b, c, d, e);
        }

        void IReportDrawingCanvas.RenderAction(IAction a, RectangleF b, int c)
        {
            // Only the hyperlink of the action is kept; the bounds and the integer argument are
            // not used.
            _link = a.HyperLink;
        }

        bool IReportDrawingCanvas.IsDrawStringWithDelayedContentSupported => false;

        BrushEx IDrawingCanvas.CreateSolidBrush(Color a)
        {
            // Brushes only carry a color. DrawAndFillPath and the fill methods cast every brush
            // back to ColorBrush.
            return new ColorBrush(a);
        }

        BrushEx IDrawingCanvas.CreateLinearGradientBrush(PointF a, PointF b, Color c, Color d, BlendEx e)
        {
            return new ColorBrush(Color.Empty);
        }

        BrushEx IDrawingCanvas.CreateRadialGradientBrush(PointF a, float b, float c, Color d, Color e)
        {
            return new ColorBrush(Color.Empty);
        }

        public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, IEnumerable<GradientStopColor> stops)
        {
            return new ColorBrush(Color.Empty);
        }

        public BrushEx CreateRadialGradientBrush(PointF centerPoint, PointF focusPoint, PointF centerRadius, Color centerColor, Color surroundingColor, IEnumerable<GradientStopColor> stops, RectangleF? brushBounds, Matrix3x2? brushTransform)
        {
            return new ColorBrush(Color.Empty);
        }

        BrushEx IDrawingCanvas.CreateHatchBrush(HatchStyleEx a, Color b, Color c)
        {
            return new ColorBrush(Color.Empty);
        }

        /// <summary>
        /// Width is kept in twips; the SVG path code divides it by 15 to get pixels.
        /// </summary>
        PenEx IDrawingCanvas.CreatePen(Color a, float b)
        {
            return new CanvasPen
            {
                Color = a,
                Width = b
            };
        }

        PenEx IDrawingCanvas.CreatePen(Color a)
        {
            // Default width is one 96-dpi pixel, so 1 * 15 = 15 twips.
            return new CanvasPen
            {
                Color = a,
                Width = 1 * TwipsPerDefaultPixel
            };
        }

        ImageEx IDrawingCanvas.CreateImage(ImageInfo a)
        {
            return new ReportImage(a);
        }

        /// <summary>
        /// The string argument is ignored; this overload builds the same ReportImage as the
        /// one-argument overload.
        /// </summary>
        ImageEx IDrawingCanvas.CreateImage(ImageInfo a, string b)
        {
            return ((IDrawingCanvas) this).CreateImage(a);
        }

        void IDrawingCanvas.DrawImage(ImageEx a, float b, float c, float d, float e, float f)
        {
            // Images smaller than one pixel (15 twips) in either dimension are skipped before the
            // transform is applied. The pending link is then kept for the next item.
            if (d < TwipsPerDefaultPixel || e < TwipsPerDefaultPixel) return;
            var img = (ReportImage)a;

            var rect = new RectangleF(b, c, d, e);

            // Maps the rectangle through the current matrix, so rotated or scaled images are
            // placed in the transformed bounding box.
            ApplyTransform(ref rect);

            _page.DrawImage(img.GetImage(), rect.X / TwipsPerInch, rect.Y / TwipsPerInch, rect.Width / TwipsPerInch, rect.Height / TwipsPerInch, _link, "", "");
            // Clears the link so that it does not carry over to the next image or string.
            _link = null;
        }

        void IDrawingCanvas.DrawLine(PenEx a, PointF b, PointF c)
        {
            // Both end points are transformed on their own, so a line under rotation keeps its
            // true direction instead of turning into a bounding box.
            ApplyTransform(ref b);
            ApplyTransform(ref c);

            ((CanvasPen) a).Apply(_page);
            _page.DrawLine(b.X / TwipsPerInch, b.Y / TwipsPerInch, c.X / TwipsPerInch, c.Y / TwipsPerInch);
        }

        void IDrawingCanvas.DrawString(string a, FontInfo b, BrushEx c, RectangleF d, StringFormatEx e)
        {
            // Builds a page font from family, size and a style that merges italic, weight and
            // decoration (see GetStyle).
            var font = new Drawing.Font(b.Family, b.Size, GetStyle(b));
            var brush = (ColorBrush)c;
            var alignment = e.Alignment;

            // In GDI compatibility mode justified text falls back to left (Near) alignment, so the
            // justify branches below do not run.
            if (_compatibilityMode == CompatibilityModes.GDI && alignment == StringAlignmentEx.Justify)
                alignment = StringAlignmentEx.Near;

            ApplyTransform(ref d);

            // Lays the text out at the transformed rectangle width, given in inches, to split it
            // into lines. Spacing values are turned from twips into inches as well.
            var result = _page.TextLayoutService.Layout(a, font, d.Width / TwipsPerInch,
                new TextLayoutParams {
                    IsRtl = e.IsRightToLeft,
                    HorizontalAlignment = TextAlignFromStringAlign(alignment),
                    TextJustify = ConvertTextJustify(e.TextJustify),
                    LineSpacing = e.LineSpacing / TwipsPerInch,
                    CharacterSpacing = e.CharacterSpacing / TwipsPerInch,
                    IsVertical = e.IsVertical,
                    VerticalAlignment = StringAlignToVerticalTextAlign(e.LineAlignment),
                    WrapMode = ConvertWrapMode(e.WrapMode),
                    EnableKinsoku = e.WrapMode == GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap,
                    MultiLine = true
                });

            string[] strings;
            string[] logicalStrings;
            // For justified text the laid-out lines go into logicalStrings, and strings takes the
            // layout's LogicalStrings when it has them, falling back to the laid-out lines. Other
            // alignments pass no logical lines.
            if (alignment == StringAlignmentEx.Justify)
            {
                logicalStrings = result.Strings;
                strings = result.LogicalStrings ?? result.Strings;
            }
            else
            {
                strings = result.Strings;
                logicalStrings = null;
            }

            // The font is replaced only when it differs from the page's current font.
            if (!_page.Font.Equals(font))
                _page.Font = font;

            _page.ForeColor = brush.Color;

            // A single justified line is drawn left-aligned unless the mode is DistributeAllLines,
            // which stretches even one line.
            if (logicalStrings != null && logicalStrings.Length == 1 && alignment == StringAlignmentEx.Justify
                && e.TextJustify != GrapeCity.ActiveReports.Drawing.TextJustify.DistributeAllLines
                )
                // justify alignment is not applicable for a single-line text block,
                // except when justification mode is distribute-all-lines
                _page.TextAlignment = TextAlignment.Left;
            else
            {
                _page.TextAlignment = ConvertAlignment(alignment);
                // TextJustify is set only for justified text. Other alignments leave the page's
                // previous value in place.
                if (alignment == StringAlignmentEx.Justify)
                    _page.TextJustify = ConvertTextJustify(e.TextJustify);
            }

            // The remaining page text settings are reset on every call because the page is shared.
            // Otherwise rotation, scaling or padding left by other drawing code would affect this
            // text.
            _page.TextRenderHint = TextRenderHint.None;
            _page.TextAngle = 0;
            _page.VerticalTextAlignment = ConvertLineAlignment(e.LineAlignment);
            _page.RightToLeft = e.IsRightToLeft;
            _page.WrapMode = ConvertWrapMode(e.WrapMode);
            _page.VerticalText = e.IsVertical;
            _page.CharacterSpacing = e.CharacterSpacing / TwipsPerInch;
            _page.LineSpacing = e.LineSpacing / TwipsPerInch;
            _page.ScaleX = 1;
            _page.Padding = PaddingEx.Empty;

            // Picks the DrawTextFallback overload that takes the pending link, then clears the
            // link.
            if (_link != null)
            {
                _page.DrawTextFallback(strings, d.X / TwipsPerInch, d.Y / TwipsPerInch, d.Width / TwipsPerInch, d.Height / TwipsPerInch,
                    _link, logicalStrings);
                _link = null;
            }
            else
                _page.DrawTextFallback(strings, d.X / TwipsPerInch, d.Y / TwipsPerInch, d.Width / TwipsPerInch, d.Height / TwipsPerInch, logicalStrings);

        }

        TextRenderingHintEx IDrawingCanvas.TextRenderingHint { get => _hint; set => _hint = value; }
        SmoothingModeEx IDrawingCanvas.SmoothingMode { get => _mode; set => _mode = value; }

        /// <summary>
        /// Outlines the transformed bounding box of the rectangle with the pen's color and width.
        /// </summary>
        void IDrawingCanvas.DrawRectangle(PenEx a, RectangleF b)
        {
            ((CanvasPen)a).Apply(_page);

            var bounds = new RectangleF(b.X, b.Y, b.Width, b.Height);
            ApplyTransform(ref bounds);
            _page.DrawRect(bounds.X / TwipsPerInch, bounds.Y / TwipsPerInch, bounds.Width / TwipsPerInch, bounds.Height / TwipsPerInch);
        }

        /// <summary>
        /// Fills the transformed bounding box using the brush color applied to the page.
        /// </summary>
        void IDrawingCanvas.FillRectangle(BrushEx a, RectangleF b)
        {
            ((ColorBrush)a).Apply(_page);

            var bounds = new RectangleF(b.X, b.Y, b.Width, b.Height);
            ApplyTransform(ref bounds);
            _page.FillRect(bounds.X / TwipsPerInch, bounds.Y / TwipsPerInch, bounds.Width / TwipsPerInch, bounds.Height / TwipsPerInch);
        }

        void IDrawingCanvas.IntersectClip(RectangleF a)
        {
            // The rectangle is transformed and turned into inches, the same unit as _clipBounds.
            ApplyTransform(ref a);
            var rect = new RectangleF(a.X / TwipsPerInch, a.Y / TwipsPerInch, a.Width / TwipsPerInch, a.Height / TwipsPerInch);
            // With no current clip (zero width or height) the new rectangle becomes the clip;
            // otherwise the clip shrinks to the overlap with it. Example: a clip of (0,0,2,2) in
            // inches and a new (1,1,2,2) gives (1,1,1,1).
            if (_clipBounds.Width == 0 || _clipBounds.Height == 0)
                _clipBounds = rect;
            else
                _clipBounds = RectangleF.Intersect(_clipBounds, rect);
            _page.IntersectClip(_clipBounds);
        }

        void IDrawingCanvas.IntersectClip(PathEx a)
        {
            // Only the bounding box of the path is used for clipping, so curved or irregular clip
            // paths are clipped as rectangles.
            var bounds = a.GetBounds();
            ApplyTransform(ref bounds);
            var rect = new RectangleF(bounds.X / TwipsPerInch, bounds.Y / TwipsPerInch, bounds.Width / TwipsPerInch, bounds.Height / TwipsPerInch);
            if (_clipBounds.Width == 0 || _clipBounds.Height == 0)
                _clipBounds = rect;
            else
                _clipBounds = RectangleF.Intersect(_clipBounds, rect);
            _page.IntersectClip(_clipBounds);
        }

        void IDrawingCanvas.PushState()
        {
            // Saves the matrix and clip together with the page's own clip state, so PopState can
            // restore both sides in step.
            _states.Push(new CanvasState(_matrix, _clipBounds));
            _page.SaveClip();
        }

        void IDrawingCanvas.PopState()
        {
            // Restores the page clip first, then the saved matrix and clip. Calling this more
            // often than PushState makes Stack.Pop throw InvalidOperationException.
            _page.RestoreClip();
            var state = _states.Pop();
            _matrix = state.Matrix;
            _clipBounds = state.Clip;
        }

        /// <summary>
        /// Draws the ellipse inscribed in the transformed bounding box of the given rectangle.
        /// </summary>
        void IDrawingCanvas.DrawEllipse(PenEx a, RectangleF b)
        {
            ((CanvasPen) a).Apply(_page);

            var bounds = new RectangleF(b.X, b.Y, b.Width, b.Height);
            ApplyTransform(ref bounds);
            _page.DrawEllipse(bounds.X / TwipsPerInch, bounds.Y / TwipsPerInch, bounds.Width / TwipsPerInch,
                bounds.Height / TwipsPerInch);
        }

        void IDrawingCanvas.FillEllipse(BrushEx a, RectangleF b)
        {
            ((ColorBrush)a).Apply(_page);

            var bounds = new RectangleF(b.X, b.Y, b.Width, b.Height);
            ApplyTransform(ref bounds);
            _page.DrawEllipse(bounds.X / TwipsPerInch, bounds.Y / TwipsPerInch, bounds.Width / TwipsPerInch,
                bounds.Height / TwipsPerInch);
        }

        void IDrawingCanvas.DrawPolygon(PenEx a, PointF[] b)
        {
            // Two points give one line. More than two give a polyline plus a closing line from the
            // last point back to the first. Zero or one point draws nothing.
            if (b.Length == 2)
                ((IDrawingCanvas) this).DrawLine(a, b[0], b[1]);
            else if (b.Length > 2)
            {
                ((IDrawingCanvas) this).DrawLines(a, b);
                ((IDrawingCanvas) this).DrawLine(a, b[b.Length - 1], b[0]);
            }
        }

        void IDrawingCanvas.FillPolygon(BrushEx a, PointF[] b)
        {
            // Fewer than two points draw nothing.
            if (b.Length < 2)
                return; // like gdi+

            // An axis-aligned four-point polygon is filled as a plain rectangle; any other shape
            // goes through DrawAndFillPath with no pen.
            if (RdfCanvas.IsRectangle(b, out var rect))
            {
                ((IDrawingCanvas)this).FillRectangle(a, rect);
            }
            else
            {
                var path = new PathEx();
                path.AddPolygon(b);
                ((IDrawingCanvas)this).DrawAndFillPath(null, a, path);
            }
        }

        void IDrawingCanvas.DrawLines(PenEx a, PointF[] b)
        {
            if (b.Length < 2)
                return; // like gdi+
            // Draws each consecutive pair of points as its own line, so n points give n - 1
            // segments, each transformed and styled separately.
            for (int i = 0; i < b.Length - 1; i++)
                ((IDrawingCanvas) this).DrawLine(a, b[i], b[i+1]);
        }

        Matrix3x2 IDrawingCanvas.Transform
        {
            get => _matrix;
            set
            {
                // Assigning the same matrix again leaves the clip alone. A different matrix resets
                // the clip to empty, so the next IntersectClip starts a fresh clip.
                if (_matrix == value) return;
                _matrix = value;
                _clipBounds = RectangleF.Empty;
            }
        }

        void IDrawingCanvas.DrawAndFillPath(PenEx a, BrushEx b, PathEx c)
        {
            // Empty paths and paths smaller than one pixel (15 twips) in either dimension are not
            // drawn.
            if (c.IsEmpty)
                return;
            var bounds = c.GetBounds();
            if (bounds.Width < TwipsPerDefaultPixel || bounds.Height < TwipsPerDefaultPixel)
                return;

            // GDI mode rasterizes the path through a GraphicsCanvas into a PNG and places it as an
            // image; the other mode emits vector SVG.
            if (_compatibilityMode == CompatibilityModes.GDI)
            {
                // The bitmap is sized at 192 dpi, twice the 96-dpi pixel count. Example: 1500
                // twips wide is 100 px, so the bitmap is 200 px, and 200 / 192 inches matches 1500
                // / 1440 inches.
                using (var ms = new MemoryStream())
                using (var gcBitmap = new GcBitmap((int)Math.Ceiling(bounds.Width / TwipsPerDefaultPixel * 2), (int)Math.Ceiling(bounds.Height / TwipsPerDefaultPixel * 2), false, 192, 192, false))
                {
                    gcBitmap.ApplyLicenseKey("YOUR-LICENSE-KEY");

                    // A transparent background keeps the area outside the shape from covering what
                    // is already drawn. Brush and pen are rebuilt on the GraphicsCanvas from the
                    // color and width of the original ones.
                    using (var gr = gcBitmap.CreateGraphics(Color.Transparent))
                    using (var graphicCanvas = new GraphicsCanvas(gr, null))
                    using (var brush = b != null ? ((IDrawingCanvas)graphicCanvas).CreateSolidBrush(((ColorBrush)b).Color) : null)
                    using (var pen = a != null ? ((IDrawingCanvas)graphicCanvas).CreatePen(((CanvasPen)a).Color, ((CanvasPen)a).Width) : null)
                    {
                        ((IDrawingCanvas)graphicCanvas).Transform = new Matrix3x2(1, 0, 0, 1, -bounds.X, -bounds.Y);
                        ((IDrawingCanvas)graphicCanvas).DrawAndFillPath(pen, brush, c);
                    }
                    // The PNG is rewound before it is read back as an ImageInfo. DrawImage then
                    // applies this canvas's transform and any pending link.
                    gcBitmap.SaveAsPng(ms);
                    ms.Position = 0;
                    using (var img = ((IDrawingCanvas)this).CreateImage(new ImageInfo(ms, "image/png")))
                    {
                        ((IDrawingCanvas)this).DrawImage(img, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                    }
                }
            }
            else // Rdfx
            {
                // Path points are made relative to the untransformed bounds, turned into pixels
                // and rounded to two decimals. The whole SVG is later stretched into the
                // transformed bounds.
                var builder = new SvgPathBuilder();
                foreach (var segment1 in c.Segments)
                {
                    var segment = segment1;
                    switch (segment.Type)
                    {
                        case PathEx.SegmentType.MoveTo:
                            builder.AddMoveTo(false,
                                (float)Math.Round((segment.Point1.X - bounds.X) / TwipsPerDefaultPixel, 2),
                                (float)Math.Round((segment.Point1.Y - bounds.Y) / TwipsPerDefaultPixel, 2));
                            break;
                        case PathEx.SegmentType.LineTo:
                            builder.AddLineTo(false,
                                (float)Math.Round((segment.Point1.X - bounds.X) / TwipsPerDefaultPixel, 2),
                                (float)Math.Round((segment.Point1.Y - bounds.Y) / TwipsPerDefaultPixel, 2));
                            break;
                        case PathEx.SegmentType.BezierTo:
                            builder.AddCurveTo(false,
                                (float)Math.Round((segment.Point1.X - bounds.X) / TwipsPerDefaultPixel, 2),
                                (float)Math.Round((segment.Point1.Y - bounds.Y) / TwipsPerDefaultPixel, 2),
                                (float)Math.Round((segment.Point2.X - bounds.X) / TwipsPerDefaultPixel, 2),
                                (float)Math.Round((segment.Point2.Y - bounds.Y) / TwipsPerDefaultPixel, 2),
                                (float)Math.Round((segment.Point3.X - bounds.X) / TwipsPerDefaultPixel, 2),
                                (float)Math.Round((segment.Point3.Y - bounds.Y) / TwipsPerDefaultPixel, 2));
                            break;
                        case PathEx.SegmentType.FigureEnd:
                            // A figure is closed only while the builder still has an open figure,
                            // so repeated FigureEnd markers add no extra close commands.
                            if (builder.ContainsOpenFigures) builder.AddClosePath(true);
                            break;
                    }
                }
                // Alternate fill mode maps to SVG evenodd, any other mode to nonzero.
                var fillMode = c.FillMode == FillModeEx.Alternate ? "evenodd" : "nonzero";
                var colorBrush = (ColorBrush)b;
                var fill = "none";
                var fillOpacity = "1";

                // With no brush the fill stays "none". Otherwise the RGB bytes become hex, for
                // example 255, 128, 0 gives "FF-80-00" and then "#FF8000", and alpha 128 gives an
                // opacity of 0.50..., written as "0.5".
                if (colorBrush != null)
                {
                    fill = $"#{BitConverter.ToString(new[] { colorBrush.Color.R, colorBrush.Color.G, colorBrush.Color.B}).Replace("-", string.Empty)}";
                    fillOpacity = (colorBrush.Color.A / 255f).ToString("0.##", CultureInfo.InvariantCulture);
                }

                var rdfPen = (CanvasPen) a;

                var stroke = "none";
                var strokeOpacity = "1";
                var strokeWidth = "1";
                var strokeLinecap = "butt";
                var strokeLinejoin = "miter";
                var strokeDash = "none";
                // With no pen the stroke stays "none". Stroke width is the pen width in pixels, so
                // a 30-twip pen gives "2".
                if (rdfPen != null)
                {
                    stroke = $"#{BitConverter.ToString(new[] { rdfPen.Color.R, rdfPen.Color.G, rdfPen.Color.B}).Replace("-", string.Empty)}";
                    strokeOpacity = (rdfPen.Color.A / 255f).ToString("0.##", CultureInfo.InvariantCulture);
                    strokeWidth = (rdfPen.Width / TwipsPerDefaultPixel).ToString("0.##", CultureInfo.InvariantCulture);
                    // Dot patterns get round caps and dash patterns get square caps; solid and
                    // other styles use the pen's start cap, falling back to butt.
                    switch (rdfPen.DashStyle)
                    {
                        case PenStyleEx.Dot:
                            strokeLinecap = "round";
                            break;
                        case PenStyleEx.Dash:
                        case PenStyleEx.DashDot:
                        case PenStyleEx.DashDotDot:
                            strokeLinecap = "square";
                            break;
                        default:
                            strokeLinecap =
                                a.StartCap == LineCap.Round ? "round"
                                : a.StartCap == LineCap.Square ? "square"
                                : "butt";
                            break;
                    }

                    strokeLinejoin = rdfPen.LineJoin == LineJoin.Bevel ? "bevel"
                        : rdfPen.LineJoin == LineJoin.Round ? "round"
                        : rdfPen.LineJoin == LineJoin.MiterClipped ? "miter-clip"
                        : "miter";
                    // Dash patterns are given in multiples of the stroke width. Custom uses the
                    // pen's own DashPattern.
                    float[] dashes = null;
                    switch (a.DashStyle)
                    {
                        case PenStyleEx.Dash:
                            dashes = new float[] { 3, 1 };
                            break;
                        case PenStyleEx.DashDot:
                            dashes = new float[] { 3, 1, 1, 1 };
                            break;
                        case PenStyleEx.DashDotDot:
                            dashes = new float[] { 3, 1, 1, 1, 1 };
                            break;
                        case PenStyleEx.Dot:
                            dashes = new float[] { 1, 1 };
                            break;
                        case PenStyleEx.Custom:
                            dashes = ((PenEx)a).DashPattern;
                            break;
                    }
                    if (dashes != null && dashes.Length != 0)
                    {
                        var dashesStringBuilder = new StringBuilder();
                        // Each value is scaled by the pen width in pixels and appended to one
                        // shared StringBuilder, so the last element returned holds the full list.
                        // Example: Dash {3, 1} with a 30-twip pen gives "6 2".
                        var selectedResult = dashes.Select(value =>
                        {
                            if (dashesStringBuilder.Length > 0)
                            {
                                dashesStringBuilder.Append(' ');
                            }
                            dashesStringBuilder.Append((value * rdfPen.Width / TwipsPerDefaultPixel).ToString("0.##", CultureInfo.InvariantCulture));
                            return dashesStringBuilder;
                        });
                        strokeDash = selectedResult.ToList().Last().ToString();
                    }
                }

                // The SVG viewport is the untransformed bounds in pixels, the same frame as the
                // path coordinates above.
                var width = (bounds.Width / TwipsPerDefaultPixel).ToString("0.##", CultureInfo.InvariantCulture);
                var height = (bounds.Height / TwipsPerDefaultPixel).ToString("0.##", CultureInfo.InvariantCulture);

                var svgString = $"<?xml version='1.0' encoding='utf-8'?>" +
                    $"<svg version='1.1' xmlns='http://www.w3.org/2000/svg' width='{width}' height='{height}'>" +
                    $"<path " +
                    $"d='{builder.ToPathData().ToString()}' " +
                    $"fill-rule='{fillMode}' " +
                    $"fill='{fill}' " +
                    $"fill-opacity='{fillOpacity}' " +
                    $"shape-rendering='geometricPrecision' " +
                    $"stroke='{stroke}' " +
                    $"stroke-opacity='{strokeOpacity}' " +
                    $"stroke-width='{strokeWidth}' " +
                    $"stroke-linecap='{strokeLinecap}' " +
                    $"stroke-linejoin='{strokeLinejoin}' " +
                    $"stroke-dasharray='{strokeDash}' " +
                    $"/></svg>";

                // Only the placement rectangle is transformed. Rotation therefore changes the box
                // the SVG is stretched into, not the path geometry inside it.
                ApplyTransform(ref bounds);
                _page.DrawSvg(bounds.X / TwipsPerInch, bounds.Y / TwipsPerInch, bounds.Width / TwipsPerInch, bounds.Height / TwipsPerInch, svgString);
            }
        }

        /// <summary>
        /// Italic is set only for the Italic style, bold for weights of 700 and up, strikeout for
        /// line-through, and underline for either single or double underline.
        /// </summary>
        private Drawing.FontStyle GetStyle(FontInfo a)
        {
            var style = Drawing.FontStyle.Regular;
            if (a.Style == GrapeCity.ActiveReports.Drawing.FontStyle.Italic)
                style = Drawing.FontStyle.Italic;
            if ((short)a.Weight >= 700)
                style |= Drawing.FontStyle.Bold;

            if (a.Decoration.HasFlag(FontDecoration.Linethrough))
                style |= Drawing.FontStyle.Strikeout;
            if (a.Decoration.HasFlag(FontDecoration.Underline) || a.Decoration.HasFlag(FontDecoration.DoubleUnderline))
                style |= Drawing.FontStyle.Underline;

            return style;
        }

        /// <summary>
        /// Maps horizontal alignment for the layout parameters and throws ArgumentException for any
        /// value not listed.
        /// </summary>
        private static TextAlignment TextAlignFromStringAlign(StringAlignmentEx a)
        {
            switch (a)
            {
                case StringAlignmentEx.Near:
                    return TextAlignment.Left;
                case StringAlignmentEx.Far:
                    return TextAlignment.Right;
                case StringAlignmentEx.Center:
                    return TextAlignment.Center;
                case StringAlignmentEx.Justify:
                    return TextAlignment.Justify;
                default:
                    throw new ArgumentException("Unknown alignment:" + a);
            }
        }

        /// <summary>
        /// Maps line alignment (Near, Center, Far) to Top, Middle and Bottom for layout, and throws
        /// ArgumentException for other values.
        /// </summary>
        private static VerticalTextAlignment StringAlignToVerticalTextAlign(StringLineAlignmentEx a)
        {
            switch (a)
            {
                case StringLineAlignmentEx.Far:
                    return VerticalTextAlignment.Bottom;
                case StringLineAlignmentEx.Center:
                    return VerticalTextAlignment.Middle;
                case StringLineAlignmentEx.Near:
                    return VerticalTextAlignment.Top;
                default:
                    throw new ArgumentException("Unknown alignment value:" + a);
            }
        }

        /// <summary>
        /// Detects an axis-aligned rectangle given as four corners in either winding. Example:
        /// (0,0), (0,10), (20,10), (20,0) passes the first check and yields (0, 0, 20, 10).
        /// </summary>
        private static bool IsRectangle(PointF[] a, out RectangleF b)
        {
            b = RectangleF.Empty;
            if (a == null || a.Length != 4)
                return false;
            if (a[0].X == a[1].X && a[2].X == a[3].X && a[0].Y == a[3].Y && a[1].Y == a[2].Y)
            {
                b = new RectangleF(Math.Min(a[0].X, a[2].X), Math.Min(a[0].Y, a[1].Y), Math.Abs(a[0].X - a[2].X),
                    Math.Abs(a[0].Y - a[1].Y));
                return true;
            }
            // Second vertex order, where the first edge runs horizontally instead of vertically.
            if (a[0].X == a[3].X && a[1].X == a[2].X && a[0].Y == a[1].Y && a[2].Y == a[3].Y)
            {
                b = new RectangleF(Math.Min(a[0].X, a[1].X), Math.Min(a[0].Y, a[2].Y), Math.Abs(a[0].X - a[1].X),
                    Math.Abs(a[0].Y - a[2].Y));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts justification modes; any value other than Auto, Distribute and
        /// DistributeAllLines throws NotSupportedException.
        /// </summary>
        private TextJustify ConvertTextJustify(GrapeCity.ActiveReports.Drawing.TextJustify a)
        {
            switch (a)
            {
                case GrapeCity.ActiveReports.Drawing.TextJustify.Auto:
                    return TextJustify.Auto;
                case GrapeCity.ActiveReports.Drawing.TextJustify.Distribute:
                    return TextJustify.Distribute;
                case GrapeCity.ActiveReports.Drawing.TextJustify.DistributeAllLines:
                    return TextJustify.DistributeAllLines;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Converts the three wrap modes; any other value throws NotSupportedException.
        /// </summary>
        private WrapMode ConvertWrapMode(GrapeCity.ActiveReports.Drawing.WrapMode a)
        {
            switch (a)
            {
                case GrapeCity.ActiveReports.Drawing.WrapMode.NoWrap:
                    return WrapMode.NoWrap;
                case GrapeCity.ActiveReports.Drawing.WrapMode.CharWrap:
                    return WrapMode.CharWrap;
                case GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap:
                    return WrapMode.WordWrap;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Same mapping as TextAlignFromStringAlign, but throws NotSupportedException for unknown
        /// values. It sets the page alignment.
        /// </summary>
        private static TextAlignment ConvertAlignment(StringAlignmentEx a)
        {
            switch (a)
            {
                case StringAlignmentEx.Near:
                    return TextAlignment.Left;
                case StringAlignmentEx.Center:
                    return TextAlignment.Center;
                case StringAlignmentEx.Far:
                    return TextAlignment.Right;
                case StringAlignmentEx.Justify:
                    return TextAlignment.Justify;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Line alignment for the page, with the same mapping as StringAlignToVerticalTextAlign;
        /// unknown values throw NotSupportedException.
        /// </summary>
        private static VerticalTextAlignment ConvertLineAlignment(StringLineAlignmentEx a)
        {
            switch (a)
            {
                case StringLineAlignmentEx.Near:
                    return VerticalTextAlignment.Top;
                case StringLineAlignmentEx.Center:
                    return VerticalTextAlignment.Middle;
                case StringLineAlignmentEx.Far:
                    return VerticalTextAlignment.Bottom;
                default:
                    throw new NotSupportedException();
            }
        }

        private void ApplyTransform(ref PointF a)
        {
            // Wraps the point in an array because MatrixEx.TransformPoints works on arrays, then
            // copies the result back into the ref argument.
            var points = new[] { new PointF(a.X, a.Y) };
            MatrixEx.TransformPoints(_matrix, points);
            a = new PointF(points[0].X, points[0].Y);
        }

        private void ApplyTransform(PointF[] a)
        {
            // Transforms a copy of the points and then writes the results back into the caller's
            // array in place.
            var points = Array.ConvertAll(a, converter => new PointF(converter.X, converter.Y));
            MatrixEx.TransformPoints(_matrix, points);
            for (var i = 0; i < a.Length; i++)
                a[i] = new PointF(points[i].X, points[i].Y);
        }

        private static void ApplyTransform(Matrix3x2 a, ref RectangleF b)
        {
            // Uses the inclusive corners (right and bottom edges minus one), then adds one back to
            // the width and height. Example: under identity, (100, 200, 50, 30) gives spans of 49
            // and 29 and returns (100, 200, 50, 30).
            var points = new[]
            {
                new PointF(b.X, b.Y),
                new PointF(b.X + b.Width - 1, b.Y + b.Height - 1),
                new PointF(b.X + b.Width - 1, b.Y),
                new PointF(b.X, b.Y + b.Height - 1)
            };
            MatrixEx.TransformPoints(a, points);
            var x = points[0].X;
            for (var i = 1; i < 4; i++) x = Math.Min(points[i].X, x);
            var y = points[0].Y;
            for (var i = 1; i < 4; i++) y = Math.Min(points[i].Y, y);
            // Width and height are the larger spans of the two corner diagonals. Under a 90-degree
            // rotation the original height becomes the new width.
            var w = Math.Max(Math.Abs(points[1].X - points[0].X), Math.Abs(points[3].X - points[2].X)) + 1;
            var h = Math.Max(Math.Abs(points[1].Y - points[0].Y), Math.Abs(points[3].Y - points[2].Y)) + 1;
            b = new RectangleF(x, y, w, h);
        }

        private void ApplyTransform(ref RectangleF a)
        {
            ApplyTransform(_matrix, ref a);
        }

        /// <summary>
        /// Snapshot pushed by PushState; the clip is kept in inches, as in _clipBounds.
        /// </summary>
        private struct CanvasState
        {
            public readonly Matrix3x2 Matrix;
            public readonly RectangleF Clip;

            public CanvasState(Matrix3x2 matrix, RectangleF clip)
            {
                Matrix = matrix;
                Clip = clip;
            }
        }
    }
}
