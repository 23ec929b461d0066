/*
 * Translates the report renderer's generic canvas calls into calls on a DrawCanvas page. Every
 * coordinate passes through the current transform matrix and is then divided by 1440 to turn twips
 * into the inches the page uses. Text is laid out through the page's TextLayoutService and drawn
 * as pre-broken lines. Paths become either a PNG rasterised in UseGdiText mode or a small inline
 * SVG document. The methods share the matrix, a clip rectangle kept in inches, a save stack for
 * both, and a pending hyperlink that RenderAction sets and the next DrawImage or DrawString
 * consumes.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Document;
using System.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;
using ArColor = System.Drawing.Color;
using DocumentFont = GrapeCity.ActiveReports.Document.Drawing.Font;
using DocumentFontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;
using System.Numerics;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;
using FillModeEx = GrapeCity.ActiveReports.Drawing.FillModeEx;
using GrapeCity.ActiveReports.Drawing.Core;
using System.IO;

namespace GrapeCity.ActiveReports.Document.Section.Adapter
{
    /// <summary>
    /// Sealed adapter that implements three canvas interfaces on one object. The compatibility mode
    /// fixed at construction decides how justified text is handled and whether paths are rasterised
    /// or sent as SVG.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class RdfCanvas : IReportDrawingCanvas, IDrawingCanvas, IActionRenderer
    {
        /// <summary>
        /// Target page for every draw call. Text properties set on it persist between calls, so
        /// DrawString resets each one it relies on.
        /// </summary>
        private readonly DrawCanvas _page;
        /// <summary>
        /// Read in DrawString and DrawAndFillPath. UseGdiText turns Justify into Near and
        /// rasterises paths instead of emitting SVG.
        /// </summary>
        private readonly CompatibilityModes _compatibilityMode;
        /// <summary>
        /// Divisor that turns incoming twip values into page inches, e.g. 720 twips become 0.5.
        /// </summary>
        private const int TwipsPerInch = 1440;
        /*reel pixel per inch*/
        private const int DefaultDpi = 96;
        /// <summary>
        /// 1440 twips per inch divided by 96 pixels per inch. It is the one-pixel size threshold
        /// for images and paths, and the divisor that turns twips into SVG pixel units.
        /// </summary>
        private const int TwipsPerDefaultPixel = 15;
        /// <summary>
        /// Snapshots pushed by PushState and popped by PopState. Calls must be balanced, since
        /// Stack.Pop throws InvalidOperationException when the stack is empty.
        /// </summary>
        private readonly Stack<State> _states = new Stack<State>();
        private TextRenderingHintEx _hint;
        private SmoothingModeEx _mode = SmoothingModeEx.AntiAlias;
        /// <summary>
        /// Hyperlink waiting for the next DrawImage or DrawString, which pass it to the page and
        /// then clear it so it attaches to one element only. Lines, rectangles and ellipses drawn
        /// in between neither use nor clear it.
        /// </summary>
        private string _link;
        /// <summary>
        /// Accumulated clip in page inches, already transformed. A zero width or height means no
        /// clip has been set since construction or the last transform change, so the next
        /// IntersectClip replaces it instead of intersecting.
        /// </summary>
        private RectangleF _clipBounds = RectangleF.Empty;
        /// <summary>
        /// User transform applied to every coordinate before the conversion to inches. Assigning a
        /// different value through Transform clears _clipBounds.
        /// </summary>
        private Matrix3x2 _matrix = Matrix3x2.Identity;

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public RdfCanvas(DrawCanvas page, CompatibilityModes compatibilityMode)
        {
            // Only stores its arguments; no drawing happens until the interface methods are
            // called.
            this._page = page;
            _compatibilityMode = compatibilityMode;
        }

        /// <summary>
        /// Always lets rendering of the layout area proceed.
        /// </summary>
        bool IReportDrawingCanvas.PreRender(ILayoutArea layoutArea) => true;

        void IReportDrawingCanvas.PostRender(ILayoutArea layoutArea)
        {
        }

        /// <summary>
        /// Keeps only the action's hyperlink; the area and page number are not used. The link is
        /// emitted with whichever image or text is drawn next.
        /// </summary>
        public bool RenderAction(IAction action, RectangleF area, int pageNumber)
        {
            _link = action.HyperLink;
            return true;
        }

        /// <summary>
        /// Only the colour is kept. DrawString, FillRectangle and the path code cast brushes back
        /// to ColorBrush, so brushes passed in are expected to come from this canvas.
        /// </summary>
        BrushEx IDrawingCanvas.CreateSolidBrush(ArColor color)
        {
            return new ColorBrush(color);
        }

        BrushEx IDrawingCanvas.CreateLinearGradientBrush(PointF point1, PointF point2, ArColor color1, ArColor color2, BlendEx blend)
        {
            return new ColorBrush(ArColor.Empty);
        }

        BrushEx IDrawingCanvas.CreateRadialGradientBrush(PointF centerPoint, float radiusX, float radiusY, ArColor centerColor, ArColor surroundColor)
        {
            return new ColorBrush(ArColor.Empty);
        }

        public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, ArColor color1, ArColor color2, IEnumerable<GradientStopColor> stops)
        {
            return new ColorBrush(ArColor.Empty);
        }

        public BrushEx CreateRadialGradientBrush(PointF centerPoint, PointF focusPoint, PointF centerRadius, ArColor centerColor, ArColor surroundingColor, IEnumerable<GradientStopColor> stops, RectangleF? brushBounds, Matrix3x2? brushTransform)
        {
            return new ColorBrush(ArColor.Empty);
        }

        BrushEx IDrawingCanvas.CreateHatchBrush(HatchStyleEx style, ArColor foreColor, ArColor backColor)
        {
            return new ColorBrush(ArColor.Empty);
        }

        PenEx IDrawingCanvas.CreatePen(ArColor color, float width)
        {
            // Width is in twips, the same unit as the coordinates. The pen is applied to the page
            // through PagePen.Apply before each stroke.
            return new PagePen { Color = color, Width = width };
        }

        PenEx IDrawingCanvas.CreatePen(ArColor color)
        {
            // The default width of 15 twips equals one pixel at 96 dpi.
            return new PagePen { Color = color, Width = 15 };
        }

        ImageEx IDrawingCanvas.CreateImage(ImageInfo image)
        {
            return new PageImage(image);
        }

        /// <summary>
        /// The cache id is ignored; each call creates a new PageImage through the one-argument
        /// overload.
        /// </summary>
        ImageEx IDrawingCanvas.CreateImage(ImageInfo image, string cacheId) => ((IDrawingCanvas)this).CreateImage(image);

        void IDrawingCanvas.DrawImage(ImageEx image, float x, float y, float width, float height, float opacity)
        {
            // Images narrower or shorter than 15 twips (one pixel at 96 dpi) are skipped entirely,
            // measured before the transform. Any pending link then stays pending.
            if (width < 15 || height < 15)
            {
                return;
            }

            // The image must be a PageImage from CreateImage, because it is cast without a check.
            var img = (PageImage)image;
            var rect = new RectangleF(x, y, width, height);
            // The bounding box of the transformed rectangle is used, so a rotation yields an
            // axis-aligned box.
            ApplyTransform(ref rect);
            // Position and size go to the page in inches together with the pending link, e.g. x =
            // 2880 twips becomes 2 inches.
            _page.DrawImage(img.GetImage(), rect.X / TwipsPerInch, rect.Y / TwipsPerInch, rect.Width / TwipsPerInch, rect.Height / TwipsPerInch, _link, "", "");
            _link = null;
        }

        void IDrawingCanvas.DrawLine(PenEx pen, PointF from, PointF to)
        {
            // Both end points are transformed separately, so lines follow the matrix exactly.
            // Rectangles, by contrast, become bounding boxes.
            ApplyTransform(ref from);
            ApplyTransform(ref to);
            ((PagePen)pen).Apply(_page);
            _page.DrawLine(from.X / TwipsPerInch, from.Y / TwipsPerInch, to.X / TwipsPerInch, to.Y / TwipsPerInch);
        }

        void IDrawingCanvas.DrawString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format)
        {
            // Family and size pass through unchanged; italic, bold, underline and strikeout flags
            // come from GetStyle.
            DocumentFont rdfFont = new DocumentFont(font.Family, font.Size, GetStyle(font));
            ColorBrush rdfBrush = (ColorBrush)brush;
            StringAlignmentEx effectiveAlignment = format.Alignment;
            // In UseGdiText mode justified text is laid out and drawn left-aligned.
            if (_compatibilityMode == CompatibilityModes.UseGdiText &&
                effectiveAlignment == StringAlignmentEx.Justify)
            {
                effectiveAlignment = StringAlignmentEx.Near;
            }

            // The transformed layout box supplies the wrap width in inches and, later, the drawing
            // position.
            ApplyTransform(ref layoutRectangle);
            // Line and character spacing are converted from twips to inches like coordinates.
            // Kinsoku line-breaking is enabled only for character wrapping, and multi-line layout
            // is always requested.
            var layoutResult = _page.TextLayoutService.Layout(value, rdfFont, 
                layoutRectangle.Width / TwipsPerInch, new TextLayoutParams
                {
                    IsRtl = format.IsRightToLeft, 
                    HorizontalAlignment = TextAlignFromStringAlign(effectiveAlignment),
                    TextJustify = ConvertTextJustify(format.TextJustify),
                    LineSpacing = format.LineSpacing / TwipsPerInch,
                    CharacterSpacing = format.CharacterSpacing / TwipsPerInch,
                    IsVertical = format.IsVertical,
                    VerticalAlignment = StringAlignToVerticalTextAlign(format.LineAlignment),
                    WrapMode = ConvertWrapMode(format.WrapMode),
                    EnableKinsoku = format.WrapMode == GrapeCity.ActiveReports.Drawing.WrapMode.Character,
                    MultiLine = true
                });
            string[] strings;
            string[] lines;
            // For justified text the page receives two arrays: the logical strings to paint and
            // the justified lines. Otherwise only the laid-out strings are passed and lines stays
            // null.
            if (effectiveAlignment == StringAlignmentEx.Justify)
            {
                // NOTE: for justified renderings, strings is the set of lines after joining the
                // logical lines via knuth-plass algorithm justification, but the individual
                // logicalLines are needed for correct painting.
                lines = layoutResult.Strings;
                // Falls back to the laid-out strings when the layout returns no logical strings.
                strings = layoutResult.LogicalStrings ?? layoutResult.Strings;
            }
            else
            {
                strings = layoutResult.Strings;
                lines = null;
            }

            // The font is assigned only when it differs from the one already on the page.
            if (!_page.Font.Equals(rdfFont))
            {
                _page.Font = rdfFont;
            }

            // The brush must be a ColorBrush; its colour becomes the text colour.
            _page.ForeColor = rdfBrush.Color;
            // Applies only when justified layout produced exactly one line and the justify mode is
            // not Distribute. Such a line is drawn left-aligned and the page's TextJustify is left
            // untouched.
            if (lines != null && lines.Length == 1 && effectiveAlignment == StringAlignmentEx.Justify &&
                format.TextJustify != GrapeCity.ActiveReports.Drawing.TextJustify.Distribute)
            {
                // NOTE: workaround for handling external `Justify` alignment in rdf, so that a
                // single line doesn't receive missing trailing whitespace that causes any final
                // distributive character modifiers to slip off to another line and thus be off
                // by one character spacing.
                _page.TextAlignment = Core.Document.TextAlignment.Left;
            }
            else
            {
                // Other cases map the alignment directly. TextJustify is written only for Justify,
                // so for other alignments the page keeps whatever value an earlier call left
                // there.
                _page.TextAlignment = ConvertAlignment(effectiveAlignment);
                if (effectiveAlignment == StringAlignmentEx.Justify)
                {
                    _page.TextJustify = ConvertTextJustify(format.TextJustify);
                }
            }
            // These properties are reset on every call because the page keeps them between draws.
            // Angle 0, scale 1 and empty padding stop settings from an earlier element carrying
            // over into this one.
            _page.TextRenderHint = Core.Document.TextRenderHint.ClearTypeGridFit;
            _page.TextAngle = 0;
            _page.VerticalTextAlignment = ConvertLineAlignment(format.LineAlignment);
            _page.RightToLeft = format.IsRightToLeft;
            _page.WrapMode = ConvertWrapMode(format.WrapMode);
            _page.VerticalText = format.IsVertical;
            _page.CharacterSpacing = format.CharacterSpacing / TwipsPerInch;
            _page.LineSpacing = format.LineSpacing / TwipsPerInch;
            _page.ScaleX = 1f;
            _page.Padding = PaddingEx.Empty;
            // With a pending link, the overload that takes the link is used and the link is
            // cleared afterwards, so only this text block carries it.
            if (_link != null)
            {
                _page.DrawTextFallback(strings, layoutRectangle.X / TwipsPerInch,
                    layoutRectangle.Y / TwipsPerInch,
                    layoutRectangle.Width / TwipsPerInch,
                    layoutRectangle.Height / TwipsPerInch,
                    _link, lines);
                _link = null;
            }
            else
            {
                _page.DrawTextFallback(strings, layoutRectangle.X / TwipsPerInch,
                    layoutRectangle.Y / TwipsPerInch,
                    layoutRectangle.Width / TwipsPerInch,
                    layoutRectangle.Height / TwipsPerInch, lines);
            }
        }

        TextRenderingHintEx IDrawingCanvas.TextRenderingHint
        {
            get => _hint;
            set => _hint = value;
        }

        SmoothingModeEx IDrawingCanvas.SmoothingMode
        {
            get => _mode;
            set => _mode = value;
        }

        /// <summary>
        /// The pen is applied to the page first, then the outline of the transformed bounding box
        /// is drawn in inches.
        /// </summary>
        void IDrawingCanvas.DrawRectangle(PenEx pen, RectangleF rect)
        {
            ((PagePen)pen).Apply(_page);
            rect = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
            ApplyTransform(ref rect);
            _page.DrawRect(rect.X / TwipsPerInch, rect.Y / TwipsPerInch, rect.Width / TwipsPerInch,
                rect.Height / TwipsPerInch);
        }

        /// <summary>
        /// The brush colour is applied to the page before filling. FillPolygon also lands here for
        /// axis-aligned four-point polygons.
        /// </summary>
        void IDrawingCanvas.FillRectangle(BrushEx brush, RectangleF rect)
        {
            ((ColorBrush)brush).Apply(_page);
            rect = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
            ApplyTransform(ref rect);
            _page.FillRect(rect.X / TwipsPerInch, rect.Y / TwipsPerInch, rect.Width / TwipsPerInch, rect.Height / TwipsPerInch);
        }

        /// <summary>
        /// Clips only ever shrink: each call intersects with the accumulated bounds, and the page
        /// receives the whole accumulated rectangle, not just the new one. Example: an existing
        /// clip of 0,0,4,4 inches and a new one of 2,2,4,4 leave 2,2,2,2.
        /// </summary>
        void IDrawingCanvas.IntersectClip(RectangleF rect)
        {
            ApplyTransform(ref rect);
            var r = new RectangleF(rect.X / TwipsPerInch, rect.Y / TwipsPerInch, rect.Width / TwipsPerInch, rect.Height / TwipsPerInch);
            // A zero-size stored clip marks "no clip yet", so the first rectangle after
            // construction or a transform change is taken as it is.
            if (_clipBounds.Width == 0 || _clipBounds.Height == 0)
            {
                _clipBounds = r;
            }
            else
            {
                _clipBounds = RectangleF.Intersect(_clipBounds, r);
            }

            _page.IntersectClip(_clipBounds);
        }

        /// <summary>
        /// Paths clip by their bounding rectangle only, using the same accumulate-and-intersect
        /// rule as the rectangle overload.
        /// </summary>
        void IDrawingCanvas.IntersectClip(PathEx path)
        {
            var bounds = path.GetBounds();
            ApplyTransform(ref bounds);
            var r = new RectangleF(bounds.X / TwipsPerInch, bounds.Y / TwipsPerInch, bounds.Width / TwipsPerInch, bounds.Height / TwipsPerInch);
            if (_clipBounds.Width == 0 || _clipBounds.Height == 0)
            {
                _clipBounds = r;
            }
            else
            {
                _clipBounds = RectangleF.Intersect(_clipBounds, r);
            }

            _page.IntersectClip(_clipBounds);
        }
        
        /// <summary>
        /// Saves the matrix and clip bounds together with the page's own clip. PopState undoes
        /// both, so every push needs a matching pop.
        /// </summary>
        void IDrawingCanvas.PushState()
        {
            _states.Push(new State(_matrix, _clipBounds));
            _page.SaveClip();
        }

        void IDrawingCanvas.PopState()
        {
            // Restores the page clip first, then the matrix and clip bounds from the same
            // snapshot.
            _page.RestoreClip();
            var state = _states.Pop();
            _matrix = state.Matrix;
            _clipBounds = state.Clip;
        }

        /// <summary>
        /// The pen is applied first, then the outline of the ellipse's transformed bounding box is
        /// drawn.
        /// </summary>
        void IDrawingCanvas.DrawEllipse(PenEx pen, RectangleF rect)
        {
            ((PagePen)pen).Apply(_page);
            rect = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
            ApplyTransform(ref rect);
            _page.DrawEllipse(rect.X / TwipsPerInch, rect.Y / TwipsPerInch, rect.Width / TwipsPerInch,
                rect.Height / TwipsPerInch);
        }

        void IDrawingCanvas.FillEllipse(BrushEx brush, RectangleF rect)
        {
            ((ColorBrush)brush).Apply(_page);
            rect = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
            ApplyTransform(ref rect);
            _page.DrawEllipse(rect.X / TwipsPerInch, rect.Y / TwipsPerInch, rect.Width / TwipsPerInch,
                rect.Height / TwipsPerInch);
        }

        void IDrawingCanvas.DrawPolygon(PenEx pen, PointF[] point)
        {
            // Two points draw one line. Three or more draw the open polyline plus a closing edge
            // from the last point back to the first, so a triangle A, B, C gives A-B, B-C and C-A.
            // Fewer than two points draw nothing.
            if (point.Length == 2)
            {
                ((IDrawingCanvas)this).DrawLine(pen, point[0], point[1]);
                return;
            }
            else if (point.Length > 2)
            {
                ((IDrawingCanvas)this).DrawLines(pen, point);
                ((IDrawingCanvas)this).DrawLine(pen, point[point.Length - 1], point[0]);
            }
        }

        void IDrawingCanvas.FillPolygon(BrushEx brush, PointF[] polygon)
        {
            // Fewer than two points cannot enclose an area.
            if (polygon.Length < 2)
                return;

            RectangleF rect;
            // Axis-aligned four-point polygons take the FillRectangle route. Anything else becomes
            // a PathEx filled without an outline through DrawAndFillPath.
            if (IsRectangle(polygon, out rect))
            {
                ((IDrawingCanvas)this).FillRectangle(brush, rect);
                return;
            }

            PathEx path = new PathEx();
            path.AddPolygon(polygon);
            ((IDrawingCanvas)this).DrawAndFillPath(null, brush, path);
        }

        void IDrawingCanvas.DrawLines(PenEx pen, PointF[] polyLine)
        {
            if (polyLine.Length < 2)
                return;

            // Draws each consecutive pair as a separate line, so n points give n - 1 segments and
            // the pen is reapplied for each.
            for (int i = 0; i < polyLine.Length - 1; i++)
                ((IDrawingCanvas)this).DrawLine(pen, polyLine[i], polyLine[i + 1]);
        }

        Matrix3x2 IDrawingCanvas.Transform
        {
            get => _matrix;
            set
            {
                // Assigning the same matrix keeps the clip bounds. A different matrix empties them
                // so the next IntersectClip starts afresh; the page's own clip is not touched
                // here.
                if (_matrix == value)
                {
                    return;
                }

                _matrix = value;
                _clipBounds = RectangleF.Empty;
            }
        }

        /// <summary>
        /// Draws a path as an image on the page: either a PNG rasterised at double resolution or an
        /// SVG whose coordinates are relative to the path's bounding box. Either the pen or the
        /// brush may be null; FillPolygon passes a null pen.
        /// </summary>
        void IDrawingCanvas.DrawAndFillPath(PenEx pen, BrushEx brush, PathEx path)
        {
            if (path!.IsEmpty) return;
            var rectBounds = path!.GetBounds();
            // Paths whose untransformed bounds are under 15 twips (one pixel) in either direction
            // are skipped, so a perfectly horizontal or vertical line path draws nothing here.
            if (rectBounds!.Width < TwipsPerDefaultPixel || rectBounds!.Height < TwipsPerDefaultPixel)
            {
                return;
            }

            // Rasterises at 192 dpi, twice the 96 dpi pixel grid. Bounds of 300 by 150 twips are
            // 20 by 10 pixels and give a 40 by 20 bitmap.
            if (_compatibilityMode == CompatibilityModes.UseGdiText)
            {
                var ms = new MemoryStream();
                using (var bitmap = new GcBitmap((int)Math.Ceiling(rectBounds.Width / TwipsPerDefaultPixel * 2),
                    (int)Math.Ceiling(rectBounds.Height / TwipsPerDefaultPixel * 2), false, 192f, 192f, false))
                {
                    bitmap.ApplyLicenseKey("YOUR_LICENSE_KEY");
                    using (var g = bitmap.CreateGraphics(Color.Transparent))
                    {
#pragma warning disable DS003
                        using var canvas = new GraphicsCanvas(g, null);
#pragma warning restore DS003
                        // The brush and pen are recreated on the temporary GraphicsCanvas, because
                        // the ones passed in belong to this canvas.
                        using var b = (ColorBrush)brush != null ? ((IDrawingCanvas)canvas).CreateSolidBrush(((ColorBrush)brush).Color) : null;
                        using var p = pen != null ? ((IDrawingCanvas)canvas).CreatePen(pen.Color, pen.Width) : null;
                        ((IDrawingCanvas)canvas).Transform = new Matrix3x2(1.0f, 0.0f, 0.0f, 1.0f, -rectBounds.X, -rectBounds.Y);
                        ((IDrawingCanvas)canvas).DrawAndFillPath(p, b, path);
                    }

                    // Saved once the graphics object is disposed, and the stream is rewound so the
                    // image can be read from the start.
                    bitmap.SaveAsPng(ms);
                    ms.Position = 0;
                }

                // The PNG goes through DrawImage, which applies the current transform and attaches
                // and clears any pending link.
                using var image = ((IDrawingCanvas)this).CreateImage(new ImageInfo(ms, "image/png"));
                ((IDrawingCanvas)this).DrawImage(image, rectBounds.X, rectBounds.Y, rectBounds.Width, rectBounds.Height, 100f);
            }
            else
            {
                // Each segment is expressed in pixels relative to the top-left corner of the
                // bounds and rounded to two decimals. A point at X 450 twips in bounds starting at
                // 300 becomes (450 - 300) / 15 = 10.
                var builder = new SvgPathBuilder();
                foreach (var segment in path.Segments)
                {
                    switch (segment.Type)
                    {
                        case PathEx.SegmentType.MoveTo:
                            builder.AddMoveTo(false, (float)Math.Round((segment.Point1.X - rectBounds.X) / TwipsPerDefaultPixel, 2),
                                (float)Math.Round((segment.Point1.Y - rectBounds.Y) / TwipsPerDefaultPixel, 2));
                            break;
                        case PathEx.SegmentType.LineTo:
                            builder.AddLineTo(false, (float)Math.Round((segment.Point1.X - rectBounds.X) / TwipsPerDefaultPixel, 2),
                                (float)Math.Round((segment.Point1.Y - rectBounds.Y) / TwipsPerDefaultPixel, 2));
                            break;
                        case PathEx.SegmentType.CurveTo:
                            builder.AddCurveTo(false,
                                (float)Math.Round((segment.Point1.X - rectBounds.X) / TwipsPerDefaultPixel, 2),
                                (float)Math.Round((segment.Point1.Y - rectBounds.Y) / TwipsPerDefaultPixel, 2),
                                (float)Math.Round((segment.Point2.X - rectBounds.X) / TwipsPerDefaultPixel, 2),
                                (float)Math.Round((segment.Point2.Y - rectBounds.Y) / TwipsPerDefaultPixel, 2),
                                (float)Math.Round((segment.Point3.X - rectBounds.X) / TwipsPerDefaultPixel, 2),
                                (float)Math.Round((segment.Point3.Y - rectBounds.Y) / TwipsPerDefaultPixel, 2));
                            break;
                        case PathEx.SegmentType.CloseFigure:
                            // A close command is emitted only while the builder has an open
                            // figure, so repeated CloseFigure segments add nothing.
                            if (builder.ContainsOpenFigures)
                            {
                                builder.AddClosePath(true);
                            }

                            break;
                    }
                }

                // Alternate maps to the SVG even-odd rule; any other fill mode is written as
                // nonzero.
                var fillMode = path.FillMode == FillModeEx.Alternate ? "evenodd" : "nonzero";
                var rdfBrush = (ColorBrush)brush;
                // A null brush gives fill 'none', leaving only the outline.
                var fillIconColor = "none";
                var fillOpacity = "1";
                if (rdfBrush != null)
                {
                    // Writes RGB as hex: BitConverter yields text such as FF-00-80, which becomes
                    // #FF0080 once the dashes are removed. Alpha goes to fill-opacity instead,
                    // e.g. A = 128 gives 128 / 255 = 0.50196, written as 0.5.
                    fillIconColor = "#" + BitConverter.ToString(new[] { rdfBrush.Color.R, rdfBrush.Color.G, rdfBrush.Color.B }).Replace("-", string.Empty);
                    fillOpacity = (rdfBrush.Color.A / (float)byte.MaxValue).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
                }

                var rdfPen = (PagePen)pen;
                var strokeColor = "none";
                var strokeOpacity = "1";
                var strokeWidth = "1";
                var strokeLineCap = "butt";
                var strokeLineJoin = "miter";
                var strokeDashArray = "none";
                // The defaults above describe no stroke. A pen replaces them with its colour,
                // opacity, width in pixels, and cap, join and dash settings; a 30-twip pen gives
                // stroke-width 2.
                if (rdfPen != null)
                {
                    strokeColor = "#" + BitConverter
                                      .ToString(new[] {rdfPen.Color.R, rdfPen.Color.G, rdfPen.Color.B})
                                      .Replace("-", string.Empty);
                    strokeOpacity = (rdfPen.Color.A / (float) byte.MaxValue).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
                    strokeWidth = (rdfPen.Width / TwipsPerDefaultPixel).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
                    // Dotted lines get round caps and dashed styles get square caps. Other styles
                    // use the pen's start cap, and any cap other than Round or Square becomes
                    // butt.
                    switch (rdfPen.DashStyle)
                    {
                        case PenStyleEx.Dot:
                            strokeLineCap = "round";
                            break;
                        case PenStyleEx.Dash:
                        case PenStyleEx.DashDot:
                        case PenStyleEx.DashDotDot:
                            strokeLineCap = "square";
                            break;
                        default:
                            strokeLineCap = pen.StartCap == LineCap.Round ? "round" : (pen.StartCap == LineCap.Square ? "square" : "butt");
                            break;
                    }

                    // Joins other than Bevel, Round and MiterClipped are written as plain miter.
                    strokeLineJoin = rdfPen.LineJoin == LineJoin.Bevel ? "bevel" : (rdfPen.LineJoin == LineJoin.Round ? "round" : (rdfPen.LineJoin == LineJoin.MiterClipped ? "miter-clip" : "miter"));
                    float[] dashes = null;
                    // Dash patterns are multiples of the pen width. Solid, and any style not
                    // listed, leave dashes null, so stroke-dasharray stays none.
                    switch (pen.DashStyle)
                    {
                        case PenStyleEx.Dash:
                            dashes = new[] { 3f, 1f };
                            break;
                        case PenStyleEx.DashDot:
                            dashes = new[] { 3f, 1f, 1f, 1f };
                            break;
                        case PenStyleEx.DashDotDot:
                            dashes = new[] { 3f, 1f, 1f, 1f, 1f };
                            break;
                        case PenStyleEx.Dot:
                            dashes = new[] { 1f, 1f };
                            break;
                        case PenStyleEx.Custom:
                            dashes = pen.DashPattern;
                            break;
                    }

                    if (dashes != null && dashes.Length > 0)
                    {
                        var dashesStringBuilder = new System.Text.StringBuilder();
                        // Every element appends to one shared StringBuilder, so after ToList the
                        // last element returned is that builder holding the whole space-separated
                        // list. Example: Dash with a 30-twip pen scales 3 and 1 by 30 / 15 and
                        // yields "6 2".
                        strokeDashArray = dashes.Select(d =>
                        {
                            if (dashesStringBuilder.Length > 0)
                            {
                                dashesStringBuilder.Append(' ');
                            }

                            dashesStringBuilder.Append((d * rdfPen.Width / TwipsPerDefaultPixel).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
                            return dashesStringBuilder;
                        }).ToList().Last().ToString();
                    }
                }

                // The SVG size is the bounds size in pixels, matching the pixel path coordinates
                // above.
                var rdfWidth = (rectBounds.Width / TwipsPerDefaultPixel).ToString("0.##",System.Globalization.CultureInfo.InvariantCulture);
                var rdfHeight = (rectBounds.Height / TwipsPerDefaultPixel).ToString("0.##",System.Globalization.CultureInfo.InvariantCulture);
                string svgText = "<?xml version='1.0' encoding='utf-8'?>" +
                                 "<svg version='1.1' xmlns='http://www.w3.org/2000/svg' width='" + rdfWidth + "' height='" + rdfHeight + "'>" +
                                 "<path d='" + builder.ToPathData() + "' fill-rule='" + fillMode + "' fill='" +
                                 fillIconColor + "' fill-opacity='" + fillOpacity +
                                 "' shape-rendering='geometricPrecision' stroke='" + strokeColor + "' stroke-opacity='" +
                                 strokeOpacity + "' stroke-width='" + strokeWidth + "' stroke-linecap='" +
                                 strokeLineCap + "' stroke-linejoin='" + strokeLineJoin + "' stroke-dasharray='" +
                                 strokeDashArray + "' />" +
                                 "</svg>";
                // Only the placement box is transformed; the path data stays relative to the
                // untransformed bounds and is placed into the transformed box, given in inches.
                ApplyTransform(ref rectBounds);
                _page.DrawSvg(rectBounds.X / TwipsPerInch, rectBounds.Y / TwipsPerInch,
                    rectBounds.Width / TwipsPerInch, rectBounds.Height / TwipsPerInch, svgText);
            }
        }

        /// <summary>
        /// Builds the style flag by flag. Italic applies only for the Italic style, bold for any
        /// weight at or above Bold, and underline or strikeout come from the decoration flags, with
        /// double strikeout mapped to the single Strikeout flag. A bold, underlined, upright font
        /// gives Bold | Underline.
        /// </summary>
        private DocumentFontStyle GetStyle(FontInfo font)
        {
            DocumentFontStyle style = DocumentFontStyle.Regular;
            if (font.Style == GrapeCity.ActiveReports.Drawing.FontStyle.Italic)
            {
                style = DocumentFontStyle.Italic;
            }

            if (font.Weight >= FontWeights.Bold)
            {
                style = style | DocumentFontStyle.Bold;
            }

            if ((font.Decoration & FontDecorationEx.Underline) != 0)
            {
                style = style | DocumentFontStyle.Underline;
            }

            if ((font.Decoration & FontDecorationEx.StrikeOut) != 0 ||
                (font.Decoration & FontDecorationEx.DoubleStrikeOut) != 0)
            {
                style = style | DocumentFontStyle.Strikeout;
            }

            return style;
        }

        /// <summary>
        /// Maps horizontal alignment for the layout parameters. Unknown values throw
        /// ArgumentException before anything is drawn.
        /// </summary>
        private static Core.Document.TextAlignment TextAlignFromStringAlign(StringAlignmentEx align)
        {
            switch (align)
            {
                case StringAlignmentEx.Near:
                    return Core.Document.TextAlignment.Left;
                case StringAlignmentEx.Far:
                    return Core.Document.TextAlignment.Right;
                case StringAlignmentEx.Center:
                    return Core.Document.TextAlignment.Center;
                case StringAlignmentEx.Justify:
                    return Core.Document.TextAlignment.Justify;
                default:
                    throw new ArgumentException("Unknown alignment:" + align);
            }
        }

        /// <summary>
        /// Maps vertical alignment for the layout parameters. Unknown values throw
        /// ArgumentException.
        /// </summary>
        private static Core.Document.VerticalTextAlignment StringAlignToVerticalTextAlign(StringLineAlignmentEx alignment)
        {
            switch (alignment)
            {
                case StringLineAlignmentEx.Far:
                    return Core.Document.VerticalTextAlignment.Bottom;
                case StringLineAlignmentEx.Center:
                    return Core.Document.VerticalTextAlignment.Middle;
                case StringLineAlignmentEx.Near:
                    return Core.Document.VerticalTextAlignment.Top;
                default:
                    throw new ArgumentException("Unknown alignment value:" + alignment);
            }
        }

        /// <summary>
        /// Recognises a four-point axis-aligned rectangle whose first edge is either vertical or
        /// horizontal. (0,0),(0,10),(20,10),(20,0) passes the first test and gives X 0, Y 0, width
        /// 20, height 10. (0,0),(20,0),(20,10),(0,10) passes the second with the same result. Min
        /// and Abs allow the vertices to run in either direction.
        /// </summary>
        private static bool IsRectangle(PointF[] polyLine, out RectangleF rect)
        {
            rect = RectangleF.Empty;
            if (polyLine == null || polyLine.Length != 4)
                return false;
            if (polyLine[0].X == polyLine[1].X && polyLine[2].X == polyLine[3].X && polyLine[0].Y == polyLine[3].Y && polyLine[1].Y == polyLine[2].Y)
            {
                rect = new RectangleF(Math.Min(polyLine[0].X, polyLine[2].X),
                             Math.Min(polyLine[0].Y, polyLine[1].Y), Math.Abs(polyLine[0].X - polyLine[2].X), Math.Abs(polyLine[0].Y - polyLine[1].Y));
                return true;
            }

            if (polyLine[0].X == polyLine[3].X && polyLine[1].X == polyLine[2].X && polyLine[0].Y == polyLine[1].Y && polyLine[2].Y == polyLine[3].Y)
            {
                rect = new RectangleF(Math.Min(polyLine[0].X, polyLine[1].X),
                             Math.Min(polyLine[0].Y, polyLine[2].Y), Math.Abs(polyLine[0].X - polyLine[1].X), Math.Abs(polyLine[0].Y - polyLine[2].Y));
                return true;
            }

            return false;
        }

        /// <summary>
        /// A value outside the three listed throws NotSupportedException. DrawString reaches this
        /// even for non-justified text, because it always converts format.TextJustify for layout.
        /// </summary>
        private Core.Document.TextJustify ConvertTextJustify(GrapeCity.ActiveReports.Drawing.TextJustify textJustify)
        {
            switch (textJustify)
            {
                case GrapeCity.ActiveReports.Drawing.TextJustify.Distribute:
                    return Core.Document.TextJustify.Distribute;
                case GrapeCity.ActiveReports.Drawing.TextJustify.InterCharacter:
                    return Core.Document.TextJustify.InterCharacter;
                case GrapeCity.ActiveReports.Drawing.TextJustify.InterWord:
                    return Core.Document.TextJustify.InterWord;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Character wrapping becomes BreakWord and word wrapping becomes Normal; other values
        /// throw NotSupportedException.
        /// </summary>
        private Core.Document.WrapMode ConvertWrapMode(GrapeCity.ActiveReports.Drawing.WrapMode wrapMode)
        {
            switch (wrapMode)
            {
                case GrapeCity.ActiveReports.Drawing.WrapMode.NoWrap:
                    return Core.Document.WrapMode.NoWrap;
                case GrapeCity.ActiveReports.Drawing.WrapMode.Character:
                    return Core.Document.WrapMode.BreakWord;
                case GrapeCity.ActiveReports.Drawing.WrapMode.Word:
                    return Core.Document.WrapMode.Normal;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gives the page's TextAlignment the same mapping as TextAlignFromStringAlign, but unknown
        /// values throw NotSupportedException.
        /// </summary>
        private static Core.Document.TextAlignment ConvertAlignment(StringAlignmentEx alignment)
        {
            switch (alignment)
            {
                case StringAlignmentEx.Near:
                    return Core.Document.TextAlignment.Left;
                case StringAlignmentEx.Center:
                    return Core.Document.TextAlignment.Center;
                case StringAlignmentEx.Far:
                    return Core.Document.TextAlignment.Right;
                case StringAlignmentEx.Justify:
                    return Core.Document.TextAlignment.Justify;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Maps the value for the page's VerticalTextAlignment; unknown values throw
        /// NotSupportedException.
        /// </summary>
        private static Core.Document.VerticalTextAlignment ConvertLineAlignment(StringLineAlignmentEx alignment)
        {
            switch (alignment)
            {
                case StringLineAlignmentEx.Near:
                    return Core.Document.VerticalTextAlignment.Top;
                case StringLineAlignmentEx.Center:
                    return Core.Document.VerticalTextAlignment.Middle;
                case StringLineAlignmentEx.Far:
                    return Core.Document.VerticalTextAlignment.Bottom;
                default:
                    throw new NotSupportedException();
            }
        }

        private void ApplyTransform(ref PointF point)
        {
            // Wraps the point in a one-element array, transforms it through _matrix and reads the
            // result back from that array.
            var points = new[] { new PointF(point.X, point.Y) };
            MatrixEx.TransformPoints(_matrix, points);
            point = new PointF(points[0].X, points[0].Y);
        }

        private void ApplyTransform(PointF[] points)
        {
            // Transforms a copy through _matrix, then writes the results back into the caller's
            // array element by element.
            var temp = Array.ConvertAll(points, p => new PointF(p.X, p.Y));
            MatrixEx.TransformPoints(_matrix, temp);
            for (var i = 0; i < points.Length; i++)
            {
                points[i] = new PointF(temp[i].X, temp[i].Y);
            }
        }

        /// <summary>
        /// Returns the axis-aligned bounding box of a transformed rectangle, using inclusive far
        /// corners (X + Width - 1) and adding 1 back to the span. With the identity matrix,
        /// 0,0,100,50 gives corners (0,0), (99,49), (99,0), (0,49) and an unchanged result: X 0, Y
        /// 0, width 100, height 50. A uniform scale of 2 moves the far corner to (198,98), giving
        /// 199 by 99.
        /// </summary>
        private static void ApplyTransform(Matrix3x2 matrix, ref RectangleF rect)
        {
            var temp = new[]
            {
                new PointF(rect.X, rect.Y),
                new PointF(rect.X + rect.Width - 1, rect.Y + rect.Height - 1),
                new PointF(rect.X + rect.Width - 1, rect.Y),
                new PointF(rect.X, rect.Y + rect.Height - 1),
            };
            MatrixEx.TransformPoints(matrix, temp);
            var x = temp[0].X;
            for (var i = 1; i < 4; i++)
            {
                x = Math.Min(temp[i].X, x);
            }

            var y = temp[0].Y;
            for (var i = 1; i < 4; i++)
            {
                y = Math.Min(temp[i].Y, y);
            }

            // Takes the larger horizontal span of the two diagonals, so either one may be the
            // wider after a rotation.
            var w = Math.Max(Math.Abs(temp[1].X - temp[0].X), Math.Abs(temp[3].X - temp[2].X)) + 1;
            var h = Math.Max(Math.Abs(temp[1].Y - temp[0].Y), Math.Abs(temp[3].Y - temp[2].Y)) + 1;
            rect = new RectangleF(x, y, w, h);
        }

        private void ApplyTransform(ref RectangleF rect)
        {
            ApplyTransform(_matrix, ref rect);
        }

        /// <summary>
        /// Immutable snapshot of the transform and clip bounds, taken by PushState.
        /// </summary>
        private struct State
        {
            public readonly Matrix3x2 Matrix;
            public readonly RectangleF Clip;

            public State(Matrix3x2 matrix, RectangleF clip)
            {
                Matrix = matrix;
                Clip = clip;
            }
        }
    }
}
