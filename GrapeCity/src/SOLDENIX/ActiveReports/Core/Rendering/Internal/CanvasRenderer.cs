/*
 * Renders chart drawing calls onto an IDrawingCanvas. It turns Pen2 and FillBrush styles into
 * canvas pens and brushes, and it lays out rotated, anchored text through an ITextMetricsProvider.
 * Between ResetCanvasState and GetClip, each polygon, path and rectangle call also adds its
 * geometry to a region and a path. GetClip then returns that region with the path's bounding
 * rectangle and ends the collection. Four-point polygons that are axis-aligned rectangles go to
 * the canvas as rectangles. Clip setting and text drawing push canvas state and pop it afterward,
 * so those calls must come in pairs.
 */
using System;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using TextAnchor = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.TextAnchor;
using AntiAliasMode = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Canvas2 implementation that draws through an IDrawingCanvas and can optionally collect the
    /// area covered by everything it draws.
    /// </summary>
    internal sealed class CanvasRenderer : Canvas2
    {
        /// <summary>
        /// Every pen, brush, image and state change goes to this canvas; the renderer holds no
        /// drawing state of its own beyond the collectors.
        /// </summary>
        private readonly IDrawingCanvas _canvas;
        /// <summary>
        /// Used by MeasureTextEx, DrawText and GetRotatedTextSize.
        /// </summary>
        private readonly ITextMetricsProvider _metricsProvider;

        /// <summary>
        /// Region of everything drawn since ResetCanvasState, or null when no collection is
        /// running; the drawing methods test only this field before feeding both collectors.
        /// </summary>
        private RegionEx? _boundsCollector;
        /// <summary>
        /// Path that receives the same geometry as _boundsCollector; GetClip reads its bounds, so
        /// the two fields are created and cleared together.
        /// </summary>
        private PathEx? _pathBoundsCollector;

        public CanvasRenderer(IDrawingCanvas canvas, ITextMetricsProvider metricsProvider)
        {
            _canvas = canvas;
            _metricsProvider = metricsProvider;
        }

        /// <summary>
        /// Strokes a polyline or polygon, drawing the stroke centred on the edge when
        /// need_to_draw_edge is true and keeping it inside a closed shape otherwise.
        /// </summary>
        internal override void DrawPolygon(Pen2 grapeCityGraphicsLineStyle, PointF[] points, bool need_close_figure, bool need_to_draw_edge)
        {
            // An invisible style draws nothing and records no bounds.
            if (GeometryHelper.LineIsNullOrInvisible(grapeCityGraphicsLineStyle))
                return;

            // One point makes no segment, so fewer than two points is a no-op.
            if (points == null || points.Length < 2)
                return;

            var pen = GetPen(grapeCityGraphicsLineStyle);

            // Open polylines are widened by the pen width so the collected area covers the stroke;
            // closed figures are recorded as their filled interior.
            if (_boundsCollector != null)
            {
                var path = new PathEx();
                path.AddLines(points);
                if (need_close_figure)
                {
                    path.CloseAllFigures();
                }
                else
                {
                    path.Widen(pen.Width);
                }
                // Both collectors must be fed together. GetClip reads the path
                // bounds and returns the region.
                _pathBoundsCollector.AddPath(path);
                _boundsCollector.Union(path);
            }

            // A fully transparent pen still contributes bounds above but skips drawing; it is
            // disposed here because the using block below is never reached.
            if (pen.Color.A == 0)
                { pen.Dispose(); return;
            }

            using (pen)
            {
                if (need_close_figure)
                {
                    // Rectangular point sets go through DrawRectangle, so the inner-stroke case
                    // only needs a shrink instead of a clip.
                    if (TryGetAARect(points, out var r))
                    {
                        if (!need_to_draw_edge)
                        {
                            // Insetting by half the pen width puts the stroke's outer edge on the
                            // original outline; for a 4-wide pen, (0,0,100,50) becomes
                            // (2,2,96,46).
                            var wh = pen.Width / 2;
                            r.Inflate(new System.Drawing.SizeF(-wh, -wh));
                        }

                        _canvas.DrawRectangle(pen, r);
                        return;
                    }

                    if (!need_to_draw_edge)
                    {
                        // The pen is doubled and clipped to the polygon, so only the inner half
                        // shows, an inside stroke of the requested width; PushState here is
                        // matched by PopState below.
                        pen.Width *= 2;
                        _canvas.PushState();
                        var path = new PathEx();
                        path.AddLines(points);
                        path.CloseAllFigures();
                        _canvas.IntersectClip(path);
                    }

                    _canvas.DrawPolygon(pen, points);

                    if (!need_to_draw_edge)
                    {
                        _canvas.PopState();
                    }
                }
                else
                {
                    _canvas.DrawLines(pen, points);
                }
            }
        }

        /// <summary>
        /// Fills a polygon, sending an axis-aligned four-point rectangle to FillRectangle and
        /// anything else to FillPolygon.
        /// </summary>
        public override void FillPolygon(FillBrush grapeCityGraphicsFillStyle, PointF[] points)
        {
            // Fewer than three points has no area, so nothing is filled or collected.
            if (points == null || points.Length < 3)
                return;

            if (_boundsCollector != null)
            {
                var path = new PathEx();
                path.AddLines(points);
                path.CloseAllFigures();
                _pathBoundsCollector.AddPath(path);
                _boundsCollector.Union(path);
            }

            // GetBrush returns null for a missing style or a transparent solid backdrop; the
            // geometry is still collected in that case.
            using var brush = GetBrush(grapeCityGraphicsFillStyle);
            if (brush != null)
            {
                if (TryGetAARect(points, out var r))
                {
                    _canvas.FillRectangle(brush, r);
                }
                else
                {
                    _canvas.FillPolygon(brush, points);
                }
            }
        }

        /// <summary>
        /// Fills and strokes a path in one canvas call; either the brush or the line may be absent,
        /// but not both.
        /// </summary>
        public override void FillAndDrawPath(FillBrush grapeCityGraphicsFillStyle, Pen2 grapeCityGraphicsLineStyle, PathEx path)
        {
            if (path == null || path.IsEmpty)
                return;

            // With no visible line and no fill there is nothing to draw, so the call returns
            // before collecting bounds.
            if (GeometryHelper.LineIsNullOrInvisible(grapeCityGraphicsLineStyle))
            {
                if (grapeCityGraphicsFillStyle == null)
                    return;
            }

            if (_boundsCollector != null)
            {
                // A filled path is collected as its interior. A stroke-only path adds a widened
                // clone with Alternate fill mode to the region, so the region covers the stroke
                // band, while the path collector still gets the unwidened outline.
                if (grapeCityGraphicsFillStyle != null)
                {
                    _pathBoundsCollector.AddPath(path);
                    _boundsCollector.Union(path);
                }
                else
                {
                    var widen = path.Clone();
                    widen.FillMode = FillModeEx.Alternate;
                    widen.Widen(grapeCityGraphicsLineStyle.Weight);
                    _pathBoundsCollector.AddPath(path);
                    _boundsCollector.Union(widen);
                }
            }

            using var fill = GetBrush(grapeCityGraphicsFillStyle);
            // GetPen returns a transparent zero-width pen for an invisible line, so the alpha
            // check below also covers that case.
            using var line = GetPen(grapeCityGraphicsLineStyle);
            if (fill != null || line.Color.A > 0)
            {
                _canvas.DrawAndFillPath(line, fill, path);
            }
        }

        /// <summary>
        /// Strokes a rectangle, recording the unshrunk rectangle in the collectors even when the
        /// stroke is pulled inside.
        /// </summary>
        public override void DrawRectangle(Pen2 grapeCityGraphicsLineStyle, RectangleF rc, bool need_to_draw_edge)
        {
            if (GeometryHelper.LineIsNullOrInvisible(grapeCityGraphicsLineStyle))
                return;

            if (_boundsCollector != null)
            {
                _pathBoundsCollector.AddRectangle(rc);
                _boundsCollector.Union(rc);
            }

            using var pen = GetPen(grapeCityGraphicsLineStyle);

            if (!need_to_draw_edge)
            {
                // Same inset as in DrawPolygon: with need_to_draw_edge false the stroke is shrunk
                // by half the pen width so it stays within rc.
                var wh = pen.Width / 2;
                rc.Inflate(new System.Drawing.SizeF(-wh, -wh));
            }

            if (pen.Color.A > 0)
            {
                _canvas.DrawRectangle(pen, rc);
            }
        }

        /// <summary>
        /// Fills a rectangle either with a picture stretched over it or with the brush built from
        /// the fill style.
        /// </summary>
        public override void FillRectangle(FillBrush grapeCityGraphicsFillStyle, RectangleF rc)
        {
            if (grapeCityGraphicsFillStyle == null)
                return;

            if (_boundsCollector != null)
            {
                _pathBoundsCollector.AddRectangle(rc);
                _boundsCollector.Union(rc);
            }

            // Picture backdrops bypass GetBrush and are drawn as an image scaled to rc.
            if (grapeCityGraphicsFillStyle.Backdrop != null && grapeCityGraphicsFillStyle.Backdrop.ResolvedStyle == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Picture)
            {
                using var image = _canvas.CreateImage(grapeCityGraphicsFillStyle.Backdrop.Picture);
                // Alpha is turned from 0–255 into a 0–100 scale: 255 gives 100 and 128 gives about
                // 50.2.
                _canvas.DrawImage(
                    image,
                    rc.X,
                    rc.Y,
                    rc.Width,
                    rc.Height,
                    grapeCityGraphicsFillStyle.Backdrop.Alpha * 100f / 255);
            }
            else
            {
                using (var brush = GetBrush(grapeCityGraphicsFillStyle))
                {
                    if (brush != null)
                    {
                        _canvas.FillRectangle(brush, rc);
                    }
                }
            }
        }

        /// <summary>
        /// Each clip set saves canvas state before narrowing the clip, so OnClipCleared can restore
        /// the earlier clip with a single pop.
        /// </summary>
        protected override void OnClipSet(RectangleF rc)
        {
            _canvas.PushState();
            _canvas.IntersectClip(rc);
        }

        /// <summary>
        /// Pops the state pushed by OnClipSet; a clear without a matching set would pop state saved
        /// by other code.
        /// </summary>
        protected override void OnClipCleared()
        {
            _canvas.PopState();
        }

        public override void PushAAMode(AntiAliasMode antiAliasMode)
        {

        }

        public override void PopAAMode()
        {

        }

        /// <summary>
        /// Computes where text would land, without drawing it, returning the four corners of the
        /// possibly rotated text box and the unrotated box.
        /// </summary>
        public override TextLayout2 MeasureTextEx(string s, PointF point, TextFont drawTextOptions)
        {
            // Vertical text is measured as one character per line, so "AB" becomes "A\nB".
            if (drawTextOptions.IsVertical)
            {
                s = string.Join("\n", s.ToCharArray().Select(c => c.ToString()).ToArray());
            }

            // The degree angle is converted to radians for the trigonometry below.
            double angleRad = drawTextOptions.Angle * 2 * Math.PI / 360;
            var textMaxWidth = drawTextOptions.MaxWidth * Convert.ToInt32(Math.Cos(angleRad)) - drawTextOptions.MaxHeight * Convert.ToInt32(Math.Sin(angleRad));
            var textMaxHeight = drawTextOptions.MaxWidth * Convert.ToInt32(Math.Sin(angleRad)) + drawTextOptions.MaxHeight * Convert.ToInt32(Math.Cos(angleRad));
            // Measuring uses the generic typographic format with the same alignment and trimming
            // settings that ApplyTextFormat gives drawing.
            var textFormat = StringFormatEx.GetGenericTypographic;
            ApplyTextFormat(textFormat, drawTextOptions);
            var textMeasureRect = _metricsProvider.MeasureString(drawTextOptions.Font, s, textFormat, Math.Abs(textMaxWidth), Math.Abs(textMaxHeight));

            var textSize = new SizeF(textMeasureRect.Width, textMeasureRect.Height);
            // For vertical text a nonzero MaxHeight caps the measured height.
            if (drawTextOptions.IsVertical && drawTextOptions.MaxHeight != 0)
            {
                textSize.Height = Math.Min(textSize.Height, drawTextOptions.MaxHeight);
            }

            float dx = 0, dy = 0;
            // The anchor names the point of the box that sits on point; for Center and a 40x10 box
            // at (100,100) the box starts at (80,95).
            switch (drawTextOptions.Anchor)
            {
                case TextAnchor.TopLeft:
                    dx = 0;
                    dy = 0;
                    break;
                case TextAnchor.TopMiddle:
                    dx = textSize.Width / 2;
                    dy = 0;
                    break;
                case TextAnchor.TopRight:
                    dx = textSize.Width;
                    dy = 0;
                    break;
                case TextAnchor.MiddleLeft:
                    dx = 0;
                    dy = textSize.Height / 2;
                    break;
                case TextAnchor.Center:
                    dx = textSize.Width / 2;
                    dy = textSize.Height / 2;
                    break;
                case TextAnchor.MiddleRight:
                    dx = textSize.Width;
                    dy = textSize.Height / 2;
                    break;
                case TextAnchor.BottomLeft:
                    dx = 0;
                    dy = textSize.Height;
                    break;
                case TextAnchor.BottomMiddle:
                    dx = textSize.Width / 2;
                    dy = textSize.Height;
                    break;
                case TextAnchor.BottomRight:
                    dx = textSize.Width;
                    dy = textSize.Height;
                    break;
            }

            var realLocation = new PointF(point.X - dx, point.Y - dy);
            var rect = new RectangleF(realLocation, textSize);

            var aa = new PointF[]
            {
                new PointF(rect.Left, rect.Top),
                new PointF(rect.Right, rect.Top),
                new PointF(rect.Right, rect.Bottom),
                new PointF(rect.Left, rect.Bottom),
            };

            // Corners are rotated around the anchor point itself, so the anchor stays fixed and
            // the box turns about it.
            if (drawTextOptions.Angle != 0)
            {
                MatrixEx.TransformPoints(MatrixEx.RotateAt(System.Numerics.Matrix3x2.Identity, drawTextOptions.Angle * 2 * 3.1415926f / 360, point.ToVector(), MatrixOrderEx.Prepend), aa);
            }

            // Callers get both the rotated corner polygon and the axis-aligned box before
            // rotation.
            return new TextLayout2(aa, rect);
        }

        /// <summary>
        /// Starts a collection window: fresh empty collectors make every later drawing call record
        /// its geometry until GetClip.
        /// </summary>
        internal override void ResetCanvasState()
        {
            _boundsCollector = RegionEx.CreateRegion();
            _pathBoundsCollector = new PathEx();
        }

        /// <summary>
        /// Returns the collected region and the bounding box of the collected path, then clears
        /// both collectors so later drawing is no longer recorded. ResetCanvasState must run first,
        /// since the path collector is read without a null check.
        /// </summary>
        internal override void GetClip(out RegionEx region, out RectangleF rectangleF)
        {
            var bound = _pathBoundsCollector.GetBounds();
            rectangleF = new RectangleF(bound.Left, bound.Top, bound.Width, bound.Height);
            region = _boundsCollector;
            _pathBoundsCollector = null;
            _boundsCollector = null;;
        }

        /// <summary>
        /// Draws text anchored at point and rotated by the option angle, fitting it to the option's
        /// ExternalBounds.
        /// </summary>
        public override void DrawText(string s, TextFont drawTextOptions, PointF point)
        {
            var textMetricMaxSize = drawTextOptions.ExternalBounds;
            var angle = drawTextOptions.Angle;
            var anchor = drawTextOptions.Anchor;
            var textMeasureSize = GetRotatedTextSize(s, drawTextOptions, drawTextOptions.Font, _metricsProvider, angle, textMetricMaxSize);
            // A negative measured height is turned into a rectangle of positive height that spans
            // from that height up to zero.
            var potentialBounds = textMeasureSize.Height > 0
                ? new RectangleF(new PointF(0, -0), textMeasureSize)
                : new RectangleF(0, textMeasureSize.Height, textMeasureSize.Width, -textMeasureSize.Height);

            // Operations are prepended, so points are first moved by minus the anchor offset, then
            // rotated, then moved to point, then mapped by the canvas transform; rotation
            // therefore pivots on the anchor.
            var transform = _canvas.Transform;
            transform = MatrixEx.Translate(transform, point.X, point.Y, MatrixOrderEx.Prepend);
            if (angle != 0)
            {
                transform = MatrixEx.RotateDeg(transform, angle, MatrixOrderEx.Prepend);
            }

            PointF translation = GetAnchorOffset(textMeasureSize, anchor);
            transform = MatrixEx.Translate(transform, -translation.X, -translation.Y, MatrixOrderEx.Prepend);
            // The transform is changed inside a pushed state, and the finally block restores it
            // even if drawing throws.
            _canvas.PushState();
            try
            {
                _canvas.Transform = transform;
                using (var brush = _canvas.CreateSolidBrush(drawTextOptions.Color))
                {
                    var format = StringFormatEx.GetGenericDefault;
                    ApplyTextFormat(format, drawTextOptions);
                    // A zero width means no box was available, so the text is measured unbounded
                    // and centred on the origin; a width of 60 gives X = -30.
                    if (potentialBounds.Width == 0) // measurement string for GDI renderer.
                    {
                        var width = _metricsProvider.MeasureString(drawTextOptions.Font, s, null, format, float.PositiveInfinity, float.PositiveInfinity, null).Width;
                        potentialBounds.X -= width / 2;
                        potentialBounds.Width = width;
                    }

                    _canvas.DrawString(s, drawTextOptions.Font, brush, potentialBounds, format);
                }
            }
            finally
            {
                _canvas.PopState();
            }
        }

        /// <summary>
        /// Finds the layout box for text rotated by angle so that it fits externalSize.
        /// </summary>
        internal SizeF GetRotatedTextSize(string s, TextFont drawTextOptions, FontInfo font, ITextMetricsProvider metricsProvider, float angle, SizeF externalSize)
        {
            SizeF measureValue;
            // For exact multiples of 90 degrees no measuring is needed: odd multiples such as 90
            // or 270 swap width and height, and even ones such as 0 or 180 keep externalSize.
            if (Math.Abs((float)Math.IEEERemainder(angle, 90)) <= float.Epsilon)
            {
                if (Math.Abs((int)Math.Round(angle / 90)) % 2 == 1)
                {
                    measureValue = new SizeF(externalSize.Height, externalSize.Width);
                }
                else
                {
                    measureValue = externalSize;
                }
            }
            else
            {
                var format = StringFormatEx.GetGenericDefault;
                ApplyTextFormat(format, drawTextOptions);

                // Other angles measure the text unbounded to get its line height, and then solve
                // for the run length.
                var textSize = metricsProvider.MeasureString(font, s, null, format, float.PositiveInfinity, float.PositiveInfinity, null);
                // residual is the angle folded into one half-turn. The cast truncates toward zero,
                // so 200 gives 20 and -30 stays -30.
                int times = (int)(angle / 180);
                float residual = angle - 180 * times;

                float width;
                if (residual <= 90)
                {
                    // For residual r the complement 90 - r is used, giving width = (W - h·sin r) /
                    // cos r, the run length whose rotated box is exactly W wide. With r = 30, W =
                    // 100 and h = 20, width = (100 - 10) / 0.866 ≈ 103.9. The variable tan holds
                    // radians, not a tangent.
                    residual = 90 - residual;
                    var tan = Math.PI * residual / 180;
                    width = (float)((externalSize.Width - (textSize.Height * Math.Abs(Math.Cos(tan)))) / Math.Abs(Math.Sin(tan)));
                }
                else
                {
                    // Beyond 90 degrees the run is fitted against the external height instead,
                    // using |cos| and |sin| of the residual itself.
                    var tan = Math.PI * residual / 180;
                    width = (float)((externalSize.Height - (textSize.Height * Math.Abs(Math.Cos(tan)))) / Math.Abs(Math.Sin(tan)));
                }

                measureValue = new SizeF(width, textSize.Height);
            }

            return measureValue;
        }

        /// <summary>
        /// Returns the anchor's offset from the box's top-left corner; DrawText subtracts it so the
        /// anchor lands on the target point. For Center and a 100x20 box the offset is (50,10).
        /// </summary>
        internal static PointF GetAnchorOffset(SizeF textActualSize, TextAnchor anchor)
        {
            float dx = 0.0f, dy = 0.0f;
            switch (anchor)
            {
                case TextAnchor.TopLeft:
                    break;
                case TextAnchor.TopMiddle:
                    dx = textActualSize.Width / 2;
                    break;
                case TextAnchor.TopRight:
                    dx = textActualSize.Width;
                    break;
                case TextAnchor.MiddleLeft:
                    dy = textActualSize.Height / 2;
                    break;
                case TextAnchor.Center:
                    dx = textActualSize.Width / 2;
                    dy = textActualSize.Height / 2;
                    break;
                case TextAnchor.MiddleRight:
                    dx = textActualSize.Width;
                    dy = textActualSize.Height / 2;
                    break;
                case TextAnchor.BottomLeft:
                    dy = textActualSize.Height;
                    break;
                case TextAnchor.BottomMiddle:
                    dx = textActualSize.Width / 2;
                    dy = textActualSize.Height;
                    break;
                case TextAnchor.BottomRight:
                    dx = textActualSize.Width;
                    dy = textActualSize.Height;
                    break;
                default:
                    break;
            }

            return new PointF(dx, dy);
        }

        /// <summary>
        /// Sets every layout flag explicitly so a format object starts from known values, taking
        /// only the two alignments from the text options and always trimming by character.
        /// </summary>
        internal static void ApplyTextFormat(StringFormatEx format, TextFont option)
        {
            format.IsVertical = false;
            format.IsRightToLeft = false;
            format.LineLimit = false;
            format.NoClip = false;
            format.MeasureTrailingSpaces = false;
            format.Alignment = option.Alignment;
            format.LineAlignment = option.LineAlignment;
            format.Trimming = StringTrimmingEx.Character;
        }

        /// <summary>
        /// Always returns a pen the caller must dispose; an invisible style yields a transparent
        /// zero-width pen, so callers can test alpha instead of null.
        /// </summary>
        private PenEx GetPen(Pen2 grapeCityGraphicsLineStyle)
        {
            PenEx pen;

            if (GeometryHelper.LineIsNullOrInvisible(grapeCityGraphicsLineStyle))
            {
                pen = _canvas.CreatePen(Color.Transparent, 0);
            }
            else
            {
                pen = _canvas.CreatePen(grapeCityGraphicsLineStyle.Color, grapeCityGraphicsLineStyle.Weight);
                // The line style enum is converted to the canvas dash style by its numeric value.
                pen.DashStyle = (PenStyleEx)grapeCityGraphicsLineStyle.Style;
            }

            return pen;
        }

        /// <summary>
        /// Builds a canvas brush for a fill style, returning null for a null style; callers must
        /// handle the null and dispose any brush.
        /// </summary>
        private BrushEx GetBrush(FillBrush grapeCityGraphicsFillStyle)
        {
            var fillStyle = grapeCityGraphicsFillStyle;
            if (fillStyle == null)
                return null;

            BrushEx nativeBrush;
            if (fillStyle.FillType == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.FillStyleType.LinearBrush)
            {
                // A third point is built from the two gradient points through the PointVector
                // operators; it and the end point are then adjusted together with the start.
                PointVector zero = (PointVector)fillStyle.Point1;
                PointVector one = (PointVector)fillStyle.Point2;
                PointVector middle = one - zero;
                var center = zero + ((double)(middle.Length / 2f) * (!middle));
                PointVector[] linePoints = { zero, one, center };

                var points = linePoints.Select(ToVector2).ToArray();
                if (fillStyle.Transform.HasValue && System.Numerics.Matrix3x2.Invert(fillStyle.Transform.Value, out System.Numerics.Matrix3x2 transform))
                {
                    points = points.Select(x => System.Numerics.Vector2.Transform(x, fillStyle.Transform.Value)).ToArray();
                }

                // colors[1] is replaced by the start plus the start-to-end offset taken through
                // current twice. The new end therefore depends only on the end point's offset
                // along the direction derived from colors[2] and colors[0].
                var colors = points.Select(x => new PointF(x.X, x.Y)).ToArray();
                PointVector current = (!((PointVector)colors[2] - (PointVector)colors[0]));
                colors[1] = (PointF)(((((PointVector)colors[1] - (PointVector)colors[0]) * current) * current) + (PointVector)colors[0]);

                if (fillStyle.Blend != null)
                {
                    nativeBrush = _canvas.CreateLinearGradientBrush(colors[0], colors[1], fillStyle.Color1, fillStyle.Color2, fillStyle.Blend);
                }
                else
                {
                    nativeBrush = _canvas.CreateLinearGradientBrush(colors[0], colors[1], fillStyle.Color1, fillStyle.Color2, (BlendEx)null);
                }
            }
            else if (fillStyle.FillType == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.FillStyleType.PathGradientBrush)
            {
                // A path gradient becomes a radial brush at the style's centre, with radii half
                // the path's bounding width and height.
                var bounds = fillStyle.Path.GetBounds();
                nativeBrush = _canvas.CreateRadialGradientBrush(fillStyle.CenterPoint, bounds.Width / 2, bounds.Height / 2, fillStyle.CenterColor, fillStyle.SurroundingColor);
            }
            else
            {
                nativeBrush = RenderBackdrop(fillStyle.Backdrop, fillStyle.Transform ?? System.Numerics.Matrix3x2.Identity);
            }

            return nativeBrush;
        }

        /// <summary>
        /// Builds a brush for a backdrop whose solid and gradient geometry is placed by transform;
        /// a null result means there is nothing to paint.
        /// </summary>
        private BrushEx RenderBackdrop(BackdropFill backdrop, System.Numerics.Matrix3x2 transform)
        {
            // ResolvedStyle 0 is treated like Solid, and a transparent solid colour yields null
            // instead of an invisible brush.
            if (backdrop.ResolvedStyle == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Solid || backdrop.ResolvedStyle == 0)
            {
                if (backdrop.Color.A == 0)
                    return null;
                return _canvas.CreateSolidBrush(backdrop.Color);
            }

            if (backdrop.ResolvedStyle == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Pattern)
            {
                return _canvas.CreateHatchBrush((HatchStyleEx)backdrop.Pattern, backdrop.Color, backdrop.Color2);
            }

            if (backdrop.ResolvedStyle == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Gradient)
            {
                var rect = backdrop.FitRectangle;
                // Corners of the fit rectangle in the order top-left, top-right, bottom-right,
                // bottom-left.
                var ab = new PointF[] { new PointF(rect.X, rect.Y), new PointF(rect.X + rect.Width, rect.Y), new PointF(rect.X + rect.Width, rect.Y + rect.Height), new PointF(rect.X, rect.Y + rect.Height) };
                // Swapping 0 with 3 and 1 with 2 flips the rectangle vertically, so gradients are
                // measured from the bottom edge.
                if (backdrop.IsFitRequested)
                {
                    var swap = ab[0];
                    ab[0] = ab[3];
                    ab[3] = swap;
                    swap = ab[1];
                    ab[1] = ab[2];
                    ab[2] = swap;
                }

                MatrixEx.TransformPoints(transform, ab);

                // These six types become linear gradients; Center is handled as a radial gradient
                // further down.
                if (backdrop.Gradient == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.DiagonalLeft ||
                backdrop.Gradient == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.DiagonalRight ||
                backdrop.Gradient == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.LeftRight ||
                backdrop.Gradient == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.TopBottom ||
                backdrop.Gradient == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.HorizontalCenter ||
                backdrop.Gradient == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.VerticalCenter)
                {
                    bool adjustRadialGradient = false;
                    PointF start = PointF.Empty;
                    PointF end = PointF.Empty;
                    PointF anchor = PointF.Empty;
                    var gradient = backdrop.Gradient;

                    switch (gradient)
                    {
                        case GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.DiagonalLeft:
                        case GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.DiagonalRight:
                            if (gradient == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.DiagonalLeft)
                            {
                                start = ab[0];
                                end = ab[2];
                                // After the transform the box may be skewed. The top edge is
                                // projected onto the diagonal: a projection at or before the start
                                // falls back to TopBottom, and one at or past the diagonal's end
                                // falls back to LeftRight.
                                PointVector linearDirection = ((PointVector)end - (PointVector)start);
                                float projection = linearDirection * ((PointVector)ab[1] - (PointVector)ab[0]) / linearDirection.Length;
                                if (projection <= 0)
                                {
                                    gradient = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.TopBottom;
                                }
                                else if (projection >= linearDirection.Length)
                                {
                                    gradient = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.LeftRight;
                                }
                            }
                            else
                            {
                                start = ab[1];
                                end = ab[3];
                                PointVector linearDirection = ((PointVector)end - (PointVector)start);
                                // Same test for the other diagonal. A projection at or before the
                                // start switches to the bottom edge with ab[1] as anchor, and the
                                // break leaves gradient unchanged, so the second switch matches
                                // nothing and keeps those points.
                                float projection = linearDirection * ((PointVector)ab[2] - (PointVector)ab[1]) / linearDirection.Length;
                                if (projection <= 0)
                                {
                                    start = ab[2];
                                    end = ab[3];
                                    anchor = ab[1];
                                    adjustRadialGradient = true;
                                    break;
                                }
                                else if (projection >= linearDirection.Length)
                                {
                                    gradient = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.TopBottom;
                                }
                            }

                            break;
                        default:
                            break;
                    }

                    // Horizontal-style gradients run along the top edge anchored at bottom-left,
                    // and vertical-style ones run along the right edge anchored at top-left.
                    switch (gradient)
                    {
                        case GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.LeftRight:
                        case GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.VerticalCenter:
                            start = ab[0];
                            end = ab[1];
                            anchor = ab[3];
                            adjustRadialGradient = true;
                            break;
                        case GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.TopBottom:
                        case GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.HorizontalCenter:
                            start = ab[1];
                            end = ab[2];
                            anchor = ab[0];
                            adjustRadialGradient = true;
                            break;
                    }

                    // end is moved to start plus the part of the start-to-end offset taken along
                    // the direction that ! derives from the anchor-to-start side. This keeps the
                    // gradient axis tied to the box's sides when it is skewed.
                    if (adjustRadialGradient)
                    {
                        PointVector normal = (!((PointVector)start - (PointVector)anchor));
                        PointVector right = (PointVector)end - (PointVector)start;
                        right = ((float)(right * normal) * normal);
                        end = (PointF)((PointVector)start + right);
                    }

                    BlendEx? blend = null;

                    // The centre variants use a blend of 0, 1, 0 at positions 0, 0.5 and 1, so
                    // Color shows at both ends and Color2 at the middle.
                    if (backdrop.Gradient == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.HorizontalCenter ||
                        backdrop.Gradient == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.VerticalCenter)
                    {
                        blend = new BlendEx(3)
                        {
                            Positions =
                            {
                                [0] = 0f,
                                [1] = 0.5f,
                                [2] = 1f
                            },
                            Factors =
                            {
                                [0] = 0f,
                                [1] = 1f,
                                [2] = 0f
                            }
                        };
                    }

                    if (blend != null)
                    {
                        return _canvas.CreateLinearGradientBrush(start, end, backdrop.Color, backdrop.Color2, blend);
                    }

                    return _canvas.CreateLinearGradientBrush(start, end, backdrop.Color, backdrop.Color2, (BlendEx)null);
                }
                else if (backdrop.Gradient == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.Center ||
                    backdrop.Gradient == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.GradientType.Center)
                {
                    // The radial gradient is centred at the midpoint of the diagonal from ab[0] to
                    // ab[2].
                    PointF point = new PointF((ab[0].X + ab[2].X) / 2, (ab[0].Y + ab[2].Y) / 2);
                    RectangleF bounds = GeometryHelper.GetPolygonBounds(ab);

                    // Each side grows by (√2 − 1)/2 of its size, making the box √2 times larger,
                    // so the ellipse passes through the original corners. A 100x60 box becomes
                    // about 141.4x84.9, giving radii of about 70.7 and 42.4.
                    float expand = (float)(Math.Sqrt(2) - 1) / 2;
                    bounds.Inflate(bounds.Width * expand, bounds.Height * expand);

                    return _canvas.CreateRadialGradientBrush(point, bounds.Width / 2, bounds.Height / 2, backdrop.Color, backdrop.Color2);
                }
            }

            // Any other style or gradient type falls back to a plain solid brush in the first
            // colour, or to null when that colour is transparent.
            if (backdrop.Color.A != 0)
            {
                return _canvas.CreateSolidBrush(backdrop.Color);
            }

            return null;
        }

        private static System.Numerics.Vector2 ToVector2(PointVector pt)
        {
            return new System.Numerics.Vector2(pt.X, pt.Y);
        }

        /// <summary>
        /// Recognises four points that trace an axis-aligned rectangle in either winding and
        /// returns its normalised bounds.
        /// </summary>
        private static bool TryGetAARect(PointF[] points, out RectangleF rect)
        {
            rect = RectangleF.Empty;
            if (points == null || points.Length != 4)
                return false;

            // First edge vertical: (0,0),(0,10),(20,10),(20,0) gives left 0, top 0, width 20,
            // height 10.
            if (points[0].X == points[1].X && points[2].X == points[3].X && points[0].Y == points[3].Y && points[1].Y == points[2].Y)
            {
                var left = Math.Min(points[0].X, points[2].X);
                var top = Math.Min(points[0].Y, points[1].Y);
                rect = new RectangleF(left, top, Math.Abs(points[0].X - points[2].X), Math.Abs(points[0].Y - points[1].Y));
                return true;
            }

            // First edge horizontal: (0,0),(20,0),(20,10),(0,10) gives the same 20x10 rectangle.
            if (points[0].X == points[3].X && points[1].X == points[2].X && points[0].Y == points[1].Y && points[2].Y == points[3].Y)
            {
                var left = Math.Min(points[0].X, points[1].X);
                var top = Math.Min(points[0].Y, points[2].Y);
                rect = new RectangleF(left, top, Math.Abs(points[0].X - points[1].X), Math.Abs(points[0].Y - points[2].Y));
                return true;
            }

            return false;
        }
    }
}
