/*
 * Translates chart drawing calls (lines, polygons, rectangles, paths, text) into calls on an
 * IDrawingCanvas, converting chart pens and fill styles into canvas pens and brushes on each call.
 * Text is measured through the ITextMetricsProvider and placed by building a translate, rotate and
 * anchor-offset transform that is pushed onto the canvas and popped afterwards. Between
 * StartBuildRegion and GetClipRegionCore, each shape-drawing method also records its geometry into
 * a shared path and region, so a caller can collect the area covered by everything drawn in that
 * span. Shapes that are axis-aligned rectangles are sent to the canvas rectangle methods instead
 * of the polygon ones.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Holds no drawing state of its own beyond the canvas, the metrics provider and the two
    /// region-building fields declared further down; clip and transform state live on the canvas
    /// stack.
    /// </summary>
    internal sealed class CanvasRenderer:CanvasBase
    {
        private readonly IDrawingCanvas _canvas;
        private readonly ITextMetricsProvider _textMetricsProvider;

        public CanvasRenderer(IDrawingCanvas canvas, ITextMetricsProvider textMetricsProvider)
        {
            this._canvas = canvas;
            this._textMetricsProvider = textMetricsProvider;
        }

        /// <summary>
        /// Strokes an open polyline or a closed polygon; when centered is false the stroke is kept
        /// inside the shape instead of straddling its edges.
        /// </summary>
        internal override void DrawPolygonCore(Pen2 lineStyle, PointF[] points, bool isClosed, bool centered)
        {
            if (GraphicsHelper.LineIsNullOrInvisible(lineStyle))
                return;
            // A single point cannot form a segment, so null, empty and one-point input draws and
            // records nothing.
            if (points == null || points.Length < 2)
                return;
            var pen = CreatePen(lineStyle);
            // While a region is being built, open lines are widened by the pen width so the
            // recorded area covers the stroke itself, not a zero-area line; closed shapes record
            // their interior.
            if (_buildPath != null)
            {
                var gp = new PathEx();
                gp.AddLines(points);
                if (isClosed)
                    gp.CloseAllFigures();
                else
                    gp.Widen(pen.Width);
                _path.AddPath(gp);
                _buildPath.Union(gp);
            }
            // The geometry is already recorded, so a fully transparent pen only needs disposing;
            // the using block below is never reached on this path.
            if (pen.Color.A == 0)
            {
                pen.Dispose();
                return;
            }
            using (pen)
            {
                if (isClosed)
                {
                    if (IsRectangle(points, out var r))
                    {
                        // Shrinking by half the pen width keeps the centered stroke inside the
                        // bounds: a 2-unit pen on (0,0,10,10) draws on (1,1,8,8), whose outer edge
                        // lands at 0 and 10.
                        if (!centered)
                        {
                            var h = pen.Width / 2;
                            r.Inflate(new SizeF(-h, -h));
                        }
                        _canvas.DrawRectangle(pen, r);
                    }
                    else
                    {
                        // Doubling the width and clipping to the polygon leaves only the inner
                        // half of the stroke, so the visible band has the original width and sits
                        // fully inside the shape.
                        if (!centered)
                        {
                            pen.Width *= 2;
                            _canvas.PushState();
                            var path = new PathEx();
                            path.AddLines(points);
                            path.CloseAllFigures();
                            _canvas.IntersectClip(path);
                        }
                        _canvas.DrawPolygon(pen, points);
                        // PopState is paired with the PushState above, which only ran for the same
                        // non-centered case.
                        if (!centered)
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
        /// Fills a polygon enclosed by the specified points, using the specified style.
        /// </summary>
        /// <param name="fillStyle">The style to use when filling the polygon.</param>
        /// <param name="polygon">The points used to define the polygon.</param>
        public override void FillPolygon(FillStyle2 fillStyle, PointF[] polygon)
        {
            // Fewer than three points encloses no area, so nothing is filled or recorded.
            if (polygon == null || polygon.Length < 3)
                return;
            // The region is recorded before the brush is known, so a fill with no usable brush
            // still counts toward the built region.
            if (_buildPath != null)
            {
                var gp = new PathEx();
                gp.AddLines(polygon);
                gp.CloseAllFigures();
                _path.AddPath(gp);
                _buildPath.Union(gp);
            }
            using (var brush = CreateBrush(fillStyle))
            {
                if (brush == null)
                    return;
                if (IsRectangle(polygon, out var r))
                    _canvas.FillRectangle(brush, r);
                else
                    _canvas.FillPolygon(brush, polygon);
            }
        }

        /// <summary>
        /// Draws a simple shape.
        /// </summary>
        /// <param name="fillStyle">The style to use when filling the shape.</param>
        /// <param name="line">The style to use when drawing the border of the shape.</param>
        /// <param name="path">The path defining the shape.</param>
        public override void FillAndDrawPath(FillStyle2 fillStyle, Pen2 line, PathEx path)
        {
            // Returns early only when there is neither a visible line nor a fill; a visible line
            // without a fill still draws the outline.
            if (path == null || path.IsEmpty)
                return;
            if (GraphicsHelper.LineIsNullOrInvisible(line))
            {
                if (fillStyle == null)
                    return;
            }
            if (_buildPath != null)
            {
                // A filled path contributes its whole interior; an outline-only path contributes a
                // copy widened by the line weight, so the original path is left untouched for
                // drawing.
                if (fillStyle != null)
                {
                    _path.AddPath(path);
                    _buildPath.Union(path);
                }
                else
                {
                    var p1 = path.Clone();
                    p1.FillMode = FillModeEx.Alternate;
                    p1.Widen(line.Weight);
                    _path.AddPath(path);
                    _buildPath.Union(p1);
                }
            }
            // CreatePen always returns a pen (transparent for an invisible line), so the alpha
            // test decides whether a stroke is wanted; a null brush means no fill.
            using (var brush = CreateBrush(fillStyle))
            using (var pen = CreatePen(line))
                if (brush != null || pen.Color.A > 0)
                    _canvas.DrawAndFillPath(pen, brush, path);
        }
        /// <summary>
        /// Draws a rectangle specified by a coordinate pair, a width, and a height.
        /// </summary>
        /// <param name="line">A style line use when drawing the shape.</param>
        /// <param name="bounds">Bounds of the shape</param>
        /// <param name="isCentered">Indicates whether the rectangle is centered.</param>
        public override void DrawRectangle(Pen2 line, RectangleF bounds, bool isCentered)
        {
            if (GraphicsHelper.LineIsNullOrInvisible(line))
                return;
            // The region records the full bounds, before the inward adjustment below is applied.
            if (_buildPath != null)
            {
                _path.AddRectangle(bounds);
                _buildPath.Union(bounds);
            }
            using (var pen = CreatePen(line))
            {
                if (!isCentered)
                {
                    // Same inward shift as in DrawPolygonCore: a 4-unit pen shrinks each side by 2
                    // so the stroke stays within the original bounds.
                    var h = pen.Width / 2;
                    bounds.Inflate(new SizeF(-h, -h));
                }
                if (pen.Color.A > 0)
                    _canvas.DrawRectangle(pen, bounds);
            }
        }
        /// <summary>
        /// Fills a rectangle specified by a coordinate pair, a width, and a height.
        /// </summary>
        /// <param name="fillStyle">The FillStyle to use when filling the rectangle.</param>
        /// <param name="bounds">Bounds of the shape</param>
        public override void FillRectangle(FillStyle2 fillStyle, RectangleF bounds)
        {
            if (fillStyle == null)
                return;
            if (_buildPath != null)
            {
                _path.AddRectangle(bounds);
                _buildPath.Union(bounds);
            }
            // Picture backdrops are drawn as an image stretched over the bounds instead of through
            // a brush; the 0–255 alpha becomes a 0–100 opacity, so 255 gives 100 and 128 gives
            // about 50.2.
            if (fillStyle.Backdrop != null && fillStyle.Backdrop.ResolvedBackdropStyle == BackdropStyle.Picture)
            {
                using (var img = _canvas.CreateImage(fillStyle.Backdrop.Picture))
                    _canvas.DrawImage(img, bounds.X, bounds.Y, bounds.Width, bounds.Height, fillStyle.Backdrop.Alpha * 100f / 255f);
                return;
            }
            using (var brush = CreateBrush(fillStyle))
                if (brush != null)
                    _canvas.FillRectangle(brush, bounds);
        }

        /// <summary>
        /// Saves the current state of this renderer, and applies the specified clipping
        /// region.
        /// </summary>
        /// <param name="clipBounds">A System.Drawing.Rectangle that represents the new clip
        /// region.</param>
        protected override void SetClipCore(RectangleF clipBounds)
        {
            // Each call pushes one canvas state, which must be balanced by PopState to restore the
            // previous clip.
            _canvas.PushState();
            _canvas.IntersectClip(clipBounds);
        }

        /// <summary>
        /// Restores the most recent state of this renderer, which is maintained
        /// on a stack.
        /// </summary>
        protected override void PopState()
        {
            _canvas.PopState();
        }

        /// <summary>
        /// Anti-alias mode requests have no effect on this canvas; both this method and PopAAMode
        /// do nothing.
        /// </summary>
        public override void PushAAMode(AntiAliasMode mode)
        {
        }
        public override void PopAAMode()
        {
        }

        /// <summary>
        /// Returns the four corners of the text box after rotation about the anchor, together with
        /// the unrotated box, for the given anchor point and style.
        /// </summary>
        public override MeasuredText MeasureTextEx(string text, PointF anchorPoint, TextStyle2 textStyle)
        {
            // Vertical text is measured as one character per line, so "AB" becomes "A\nB".
            if (textStyle.IsVertical)
                text = string.Join("\n", text.ToCharArray().Select(i => i.ToString()).ToArray());
            // Converts degrees to radians; Convert.ToInt32 then rounds each sine and cosine to a
            // whole number, so at 0° the width and height limits stay as given and at 90° they
            // trade places (taken as absolute values in the measure call).
            var rad = textStyle.Angle * 2 * Math.PI / 360;
            var maxWidth = textStyle.MaxWidth * Convert.ToInt32(Math.Cos(rad)) - textStyle.MaxHeight * Convert.ToInt32(Math.Sin(rad));
            var maxHeight = textStyle.MaxWidth * Convert.ToInt32(Math.Sin(rad)) + textStyle.MaxHeight * Convert.ToInt32(Math.Cos(rad));
            var stringFormat = StringFormatEx.GetGenericTypographic;
            ApplyTextStyle(stringFormat, textStyle);
            var textSize = _textMetricsProvider.MeasureString(textStyle.Font, text, stringFormat, Math.Abs(maxWidth), Math.Abs(maxHeight));
            var bounds = new SizeF(textSize.Width, textSize.Height);
            // Vertical text can grow tall with one line per character, so its height is capped at
            // MaxHeight when a limit is set.
            if (textStyle.IsVertical && textStyle.MaxHeight != 0)
                bounds.Height = Math.Min(bounds.Height, textStyle.MaxHeight);
            PointF point;
            // Finds where the anchor sits inside the measured box; an unknown anchor is treated
            // like TopLeft.
            switch (textStyle.Anchor)
            {
                case TextAnchor.TopLeft:
                    point = new PointF(0, 0);
                    break;
                case TextAnchor.TopMiddle:
                    point = new PointF(bounds.Width / 2, 0);
                    break;
                case TextAnchor.TopRight:
                    point = new PointF(bounds.Width, 0);
                    break;
                case TextAnchor.MiddleLeft:
                    point = new PointF(0, bounds.Height / 2);
                    break;
                case TextAnchor.Center:
                    point = new PointF(bounds.Width / 2, bounds.Height / 2);
                    break;
                case TextAnchor.MiddleRight:
                    point = new PointF(bounds.Width, bounds.Height / 2);
                    break;
                case TextAnchor.BottomLeft:
                    point = new PointF(0, bounds.Height);
                    break;
                case TextAnchor.BottomMiddle:
                    point = new PointF(bounds.Width / 2, bounds.Height);
                    break;
                case TextAnchor.BottomRight:
                    point = new PointF(bounds.Width, bounds.Height);
                    break;
                default:
                    point = new PointF(0, 0);
                    break;
            }
            // Moving the box by minus that offset puts the chosen anchor exactly on anchorPoint: a
            // Center anchor with a 40x10 box and anchor (100,50) gives a box at (80,45).
            var refPoint = new PointF(anchorPoint.X - point.X, anchorPoint.Y - point.Y);
            var textBox = new RectangleF(refPoint, bounds);
            var polygon = new[] {
                    new PointF(textBox.Left, textBox.Top),
                    new PointF(textBox.Right, textBox.Top),
                    new PointF(textBox.Right, textBox.Bottom),
                    new PointF(textBox.Left, textBox.Bottom)
            };
            // Rotation is about anchorPoint, so the anchor stays fixed while the corners turn; an
            // angle of zero leaves the axis-aligned corners.
            if (textStyle.Angle != 0)
                MatrixEx.TransformPoints(MatrixEx.RotateAt(Matrix3x2.Identity, textStyle.Angle * 2 * (float)Math.PI / 360, anchorPoint.ToVector(), MatrixOrderEx.Prepend), polygon);
            return new MeasuredText(polygon, textBox);
        }


        /// <summary>
        /// Starts collecting geometry: from here on, each shape method adds to _path and unions
        /// into _buildPath until GetClipRegionCore is called.
        /// </summary>
        internal override void StartBuildRegion()
        {
            _buildPath = RegionEx.CreateRegion();
            _path = new PathEx();
        }

        /// <summary>
        /// Requires a prior StartBuildRegion; hands back the accumulated region and the bounds of
        /// the recorded path, then clears both fields so later drawing stops recording.
        /// </summary>
        internal override void GetClipRegionCore(out RegionEx region, out RectangleF bounds)
        {
            var b = _path.GetBounds();
            bounds = new RectangleF(b.Left, b.Top, b.Width, b.Height);
            region = _buildPath;
            _path = null;
            _buildPath = null;
        }

        /// <summary>
        /// Draws text in a box sized by MeasureRotatedText, placed so the anchor of that box lands
        /// on anchorPoint after rotation.
        /// </summary>
        public override void DrawText(string contentText, TextStyle2 textStyle, PointF anchorPoint)
        {
            var sz = textStyle.ExternalBounds;
            var rotationAngle = textStyle.Angle;
            var anchor = textStyle.Anchor;
            var measureSize = MeasureRotatedText(contentText, textStyle, textStyle.Font, _textMetricsProvider, rotationAngle, sz);
            // A negative measured height is turned into a box that starts at that height and has a
            // positive height, so the rectangle passed to DrawString is never inverted.
            var rect = measureSize.Height > 0 ? new RectangleF(new PointF(0, 0), measureSize) : new RectangleF(0, measureSize.Height, measureSize.Width, -measureSize.Height);
            var mtx = _canvas.Transform;
            // With Prepend order, the steps apply to text coordinates in reverse: the anchor
            // offset first, then rotation, then translation to anchorPoint.
            mtx = MatrixEx.Translate(mtx, anchorPoint.X, anchorPoint.Y, MatrixOrderEx.Prepend);
            if (rotationAngle != 0)
                mtx = MatrixEx.RotateDeg(mtx, rotationAngle, MatrixOrderEx.Prepend);
            var pt = GetAnchorOffset(measureSize, anchor);
            mtx = MatrixEx.Translate(mtx, -pt.X, -pt.Y, MatrixOrderEx.Prepend);
            // The transform change is scoped to this call; the finally block restores the previous
            // canvas state even if drawing throws.
            _canvas.PushState();
            try
            {
                _canvas.Transform = mtx;
                using (var brush = _canvas.CreateSolidBrush(textStyle.Color))
                {
                    var sf = StringFormatEx.GetGenericDefault;
                    ApplyTextStyle(sf, textStyle);
                    // A zero-width box gets the natural text width centered on the origin, so a
                    // 30-unit string spans -15 to 15 around the anchor.
                    if (rect.Width == 0)
                    {
                        var width = _textMetricsProvider.MeasureString(textStyle.Font, contentText, sf).Width;
                        rect.X -= width / 2;
                        rect.Width = width;
                    }
                    _canvas.DrawString(contentText, textStyle.Font, brush, rect, sf);
                }
            }
            finally
            {
                _canvas.PopState();
            }
        }
        /// <summary>
        /// Derives the layout box for text at a given angle so the rotated text fits the external
        /// bounds.
        /// </summary>
        internal SizeF MeasureRotatedText(string text, TextStyle2 textStyle, FontInfo font, ITextMetricsProvider textMetricsProvider,
            float angle, SizeF externalBounds)
        {
            SizeF measureSize;
            if (Math.Abs((float)Math.IEEERemainder(angle, 90)) <= float.Epsilon)// Vertical, 0, 180 or 360 degree.
            {
                // Odd multiples of 90° swap width and height because the text runs along the
                // external height; even multiples use the bounds unchanged.
                if (Math.Abs(Convert.ToInt32(Math.Round(angle / 90))) % 2 == 1)// Vertical, 90 degree or 270 degree.
                {
                    measureSize = new SizeF(externalBounds.Height,
                        externalBounds.Width);
                }
                else // other is 0 degree or 180 degree or 360 degree.
                    measureSize = externalBounds;
            }
            else // Angled
            {
                float height;
                var stringFormat = StringFormatEx.GetGenericDefault;
                ApplyTextStyle(stringFormat, textStyle);
                height = textMetricsProvider.MeasureString(font, text, stringFormat).Height;
                // adjustments for rotated text when bounds provided
                int quadrant = (int)(angle / 180);
                var rad = angle - (180 * quadrant);
                float width;
                if (rad <= 90.0)
                {
                    // For 30°: rad becomes 60 and width = (W - h·cos 60°) / sin 60° ≈ (W - 0.5h) /
                    // 0.866, the line length that fits across the external width once the text
                    // height is accounted for.
                    rad = 90.0f - rad;
                    var val = Math.PI * rad / 180;
                    width = (float)((externalBounds.Width - height * Math.Abs(Math.Cos(val))) / Math.Abs(Math.Sin(val)));
                }
                else
                {
                    // For 120°: width = (H - h·|cos 120°|) / |sin 120°| ≈ (H - 0.5h) / 0.866,
                    // measured against the external height instead of the width.
                    var val = Math.PI * rad / 180;
                    width = (float)((externalBounds.Height - height * Math.Abs(Math.Cos(val))) / Math.Abs(Math.Sin(val)));
                }
                measureSize = new SizeF(width, height);
            }

            return measureSize;
        }

        /// <summary>
        /// Returns the position of the anchor inside a box of the given size, measured from its
        /// top-left; an unknown anchor yields (0,0), the same as TopLeft.
        /// </summary>
        internal static PointF GetAnchorOffset(SizeF measureSize, TextAnchor anchor)
        {
            float offsetX = 0, offsetY = 0;
            switch (anchor)
            {
                case TextAnchor.TopLeft:
                    break;
                case TextAnchor.MiddleLeft:
                    offsetY = measureSize.Height / 2;
                    break;
                case TextAnchor.BottomLeft:
                    offsetY = measureSize.Height;
                    break;
                case TextAnchor.TopRight:
                    offsetX = measureSize.Width;
                    break;
                case TextAnchor.MiddleRight:
                    offsetX = measureSize.Width;
                    offsetY = measureSize.Height / 2;
                    break;
                case TextAnchor.BottomRight:
                    offsetX = measureSize.Width;
                    offsetY = measureSize.Height;
                    break;
                case TextAnchor.TopMiddle:
                    offsetX = measureSize.Width / 2;
                    break;
                case TextAnchor.Center:
                    offsetX = measureSize.Width / 2;
                    offsetY = measureSize.Height / 2;
                    break;
                case TextAnchor.BottomMiddle:
                    offsetX = measureSize.Width / 2;
                    offsetY = measureSize.Height;
                    break;
            }
            return new PointF(offsetX, offsetY);
        }

        /// <summary>
        /// Clears the vertical, right-to-left, line-limit, no-clip and trailing-space flags so
        /// settings already on sf do not carry over, then copies alignment from the style and trims
        /// by character.
        /// </summary>
        internal static void ApplyTextStyle(StringFormatEx sf, TextStyle2 style)
        {
            sf.IsVertical = false;
            sf.IsRightToLeft = false;
            sf.LineLimit = false;
            sf.NoClip = false;
            sf.MeasureTrailingSpaces = false;
            sf.Alignment = style.Alignment;
            sf.LineAlignment = style.LineAlignment;

            sf.Trimming = StringTrimmingEx.Character;
        }


        /// <summary>
        /// Non-null only between StartBuildRegion and GetClipRegionCore; it is the union of
        /// everything drawn in that span and the test every draw method uses to decide whether to
        /// record.
        /// </summary>
        private RegionEx _buildPath;
        /// <summary>
        /// Collects the same geometry as a path, used only to compute the bounds returned by
        /// GetClipRegionCore.
        /// </summary>
        private PathEx _path;

        /// <summary>
        /// Always returns a pen the caller must dispose; an invisible or null line yields a
        /// transparent zero-width pen, so callers can test alpha instead of checking for null.
        /// </summary>
        PenEx CreatePen(Pen2 line)
        {
            PenEx pen;
            if (GraphicsHelper.LineIsNullOrInvisible(line))
            {
                pen = _canvas.CreatePen(Color.Transparent, 0);
            }
            else
            {
                pen = _canvas.CreatePen(line.Color, line.Weight);
                // The dash style is a direct enum cast, so the numeric values of the two style
                // enums must line up.
                pen.DashStyle = (PenStyleEx)line.Style;
            }
            return pen;
        }

        /// <summary>
        /// Returns null for a null fill style; otherwise it chooses a linear gradient, a radial
        /// path gradient or a backdrop-based brush by FillType.
        /// </summary>
        BrushEx CreateBrush(FillStyle2 fillStyle)
        {
            if (fillStyle == null)
                return null;
            Matrix3x2? matrix = fillStyle.Transform;
            if (fillStyle.FillType == FillStyleType.LinearBrush)
            {
                var p1 = (PointVector)fillStyle.Point1;
                var p2 = (PointVector)fillStyle.Point2;
                var v = p2 - p1;
                // u is the point at right angles to p1 to p2 from p1, half as far; it is transformed
                // with the two end points so the gradient direction can be rebuilt after a skewing
                // transform.
                var u = p1 + (double)(v.Length / 2) * !v;
                // p1, p2 and u are converted to float vectors; when a transform is set they are
                // mapped through it together so their relative geometry stays consistent.
                var points = new[] { p1, p2, u }
                .Select(p => ToVector(p)).ToArray();
                if (matrix.HasValue)
                    if (Matrix3x2.Invert(matrix.Value, out var inverse))
                        points = points.Select(p => Vector2.Transform(p, fillStyle.Transform.Value)).ToArray();
                var winPoints = points.Select(p => new PointF(p.X, p.Y)).ToArray();
                // The transformed end point is replaced by its projection onto unit through the
                // start point (operator * is a dot product here), so the gradient axis is rebuilt
                // from the transformed right-angle point rather than the skewed end point.
                var unit = !((PointVector)winPoints[2] - (PointVector)winPoints[0]);
                winPoints[1] = (PointF)((double)(((PointVector)winPoints[1] - (PointVector)winPoints[0]) * unit) * unit + (PointVector)winPoints[0]);
                if (fillStyle.Blend != null)
                    return _canvas.CreateLinearGradientBrush(winPoints[0], winPoints[1], fillStyle.Color1, fillStyle.Color2, fillStyle.Blend);
                return _canvas.CreateLinearGradientBrush(winPoints[0], winPoints[1], fillStyle.Color1, fillStyle.Color2);
            }
            else if (fillStyle.FillType == FillStyleType.PathGradientBrush)
            {
                // The radial brush uses the fill's center point and half the path's bounding width
                // and height as its two radii.
                var bounds = fillStyle.Path.GetBounds();
                return _canvas.CreateRadialGradientBrush(fillStyle.CenterPoint, bounds.Width / 2, bounds.Height / 2, fillStyle.CenterColor, fillStyle.SurroundingColor);
            }
            else
            {
                var backdrop = fillStyle.Backdrop;
                return this.CreateBackdropBrush(backdrop, matrix ?? Matrix3x2.Identity);
            }
        }

        /// <summary>
        /// Builds a brush from a chart backdrop; a null result means nothing should be filled.
        /// </summary>
        BrushEx CreateBackdropBrush(ChartBackdrop backdrop, Matrix3x2 matrix)
        {
            // An unset style (zero) is treated as Solid, and a fully transparent colour gives no
            // brush.
            if (backdrop.ResolvedBackdropStyle == BackdropStyle.Solid || backdrop.ResolvedBackdropStyle == 0)
            {
                if (backdrop.Color.A == 0)
                    return null;
                return _canvas.CreateSolidBrush(backdrop.Color);
            }
            else if (backdrop.ResolvedBackdropStyle == BackdropStyle.Pattern)
            {
                return _canvas.CreateHatchBrush((HatchStyleEx)backdrop.Pattern, backdrop.Color, backdrop.Color2);
            }
            else if (backdrop.ResolvedBackdropStyle == BackdropStyle.Gradient)
            {
                // Corners are listed clockwise from top-left (0 top-left, 1 top-right, 2
                // bottom-right, 3 bottom-left) before being mapped through the fill transform.
                var r = backdrop.FitBounds;

                var points = new[] { new PointF(r.X, r.Y), new PointF(r.X + r.Width, r.Y), new PointF(r.X + r.Width, r.Y + r.Height), new PointF(r.X, r.Y + r.Height) };
                // When NeedsRefresh is set the corners are flipped top-to-bottom, 0 with 3 and 1
                // with 2, before the transform.
                if (backdrop.NeedsRefresh)
                {
                    var t = points[0];
                    points[0] = points[3];
                    points[3] = t;

                    t = points[1];
                    points[1] = points[2];
                    points[2] = t;
                }
                MatrixEx.TransformPoints(matrix, points);

                if (backdrop.Gradient == GradientType.DiagonalLeft || backdrop.Gradient == GradientType.DiagonalRight
                    || backdrop.Gradient == GradientType.LeftRight || backdrop.Gradient == GradientType.TopBottom
                    || backdrop.Gradient == GradientType.HorizontalCenter || backdrop.Gradient == GradientType.VerticalCenter)
                {
                    var specialCase = false;
                    var linePt1 = PointF.Empty;
                    var linePt2 = PointF.Empty;
                    var mergePt = PointF.Empty;
                    var gradient = backdrop.Gradient;
                    if (gradient == GradientType.DiagonalLeft
                        || gradient == GradientType.DiagonalRight)
                    {
                        // A left diagonal runs from corner 0 to corner 2; the top edge is
                        // projected onto it, and if that projection falls at or before the start,
                        // or at or past the end, the transformed box has turned too far for a
                        // diagonal and the gradient falls back to TopBottom or LeftRight.
                        if (gradient == GradientType.DiagonalLeft)
                        {
                            linePt1 = points[0];
                            linePt2 = points[2];
                            var tmpv = (PointVector)linePt2 - (PointVector)linePt1;
                            var proj = tmpv * ((PointVector)points[1] - (PointVector)points[0]) / (float)tmpv.Length;
                            if (proj <= 0)
                                gradient = GradientType.TopBottom;
                            else if (proj >= tmpv.Length)
                                gradient = GradientType.LeftRight;
                        }
                        else
                        {
                            // A right diagonal runs from corner 1 to corner 3 using the right edge
                            // as the test; a projection at or before the start switches to an axis
                            // between corners 2 and 3 aligned against corner 1, and one past the
                            // end falls back to TopBottom.
                            linePt1 = points[1];
                            linePt2 = points[3];
                            var tmpv = (PointVector)linePt2 - (PointVector)linePt1;
                            var proj = tmpv * ((PointVector)points[2] - (PointVector)points[1]) / (float)tmpv.Length;
                            if (proj <= 0)
                            {
                                linePt1 = points[2];
                                linePt2 = points[3];
                                mergePt = points[1];
                                specialCase = true;
                            }
                            else if (proj >= tmpv.Length)
                                gradient = GradientType.TopBottom;
                        }
                    }
                    switch (gradient)
                    {
                        // LeftRight-style gradients run along the top edge with the left edge as
                        // reference; TopBottom-style ones run along the right edge with the top
                        // edge as reference.
                        case GradientType.LeftRight:
                        case GradientType.VerticalCenter:
                            linePt1 = points[0];
                            linePt2 = points[1];
                            mergePt = points[3];
                            specialCase = true;
                            break;
                        case GradientType.TopBottom:
                        case GradientType.HorizontalCenter:
                            linePt1 = points[1];
                            linePt2 = points[2];
                            mergePt = points[0];
                            specialCase = true;
                            break;
                    }
                    // The end point is pulled onto the line through linePt1 at right angles to the
                    // edge from mergePt to linePt1, so bands stay parallel to that edge under
                    // skew: for an unskewed 100-wide box with LeftRight, the axis runs the full
                    // 100 units across.
                    if (specialCase)
                    {
                        var unit = ((PointVector)linePt1 - (PointVector)mergePt);
                        unit = !unit;

                        var tmpv = (PointVector)linePt2 - (PointVector)linePt1;
                        tmpv = (double)(tmpv * unit) * unit;
                        linePt2 = (PointF)((PointVector)linePt1 + tmpv);
                    }
                    BlendEx blend = null;
                    // Factors 0, 1, 0 at positions 0, 0.5, 1 make the blend reach its full value
                    // at the midpoint and fall back at both ends, giving a colour band centred on
                    // the axis.
                    if (backdrop.Gradient == GradientType.HorizontalCenter || backdrop.Gradient == GradientType.VerticalCenter)
                    {
                        blend = new BlendEx(3);
                        blend.Positions[0] = 0;
                        blend.Positions[1] = 0.5f;
                        blend.Positions[2] = 1;
                        blend.Factors[0] = 0;
                        blend.Factors[1] = 1;
                        blend.Factors[2] = 0;
                    }
                    if (blend != null)
                        return _canvas.CreateLinearGradientBrush(linePt1, linePt2, backdrop.Color, backdrop.Color2, blend);
                    else
                        return _canvas.CreateLinearGradientBrush(linePt1, linePt2, backdrop.Color, backdrop.Color2);
                }
                else if (backdrop.Gradient == GradientType.Center || backdrop.Gradient == GradientType.Center)
                {
                    // The center is the midpoint of the diagonal between corners 0 and 2;
                    // inflating each side by (√2 − 1)/2 of the size scales the box by √2, so a
                    // 100-wide box becomes about 141.4 wide and the ellipse reaches the box
                    // corners.
                    var centerWp = new PointF((points[0].X + points[2].X) / 2, (points[0].Y + points[2].Y) / 2);
                    var rectangle = GraphicsHelper.GetPolygonBounds(points);
                    var oo = (float)(Math.Sqrt(2) - 1) / 2;
                    rectangle.Inflate(rectangle.Width * oo, rectangle.Height * oo);
                    return _canvas.CreateRadialGradientBrush(centerWp, rectangle.Width / 2, rectangle.Height / 2, backdrop.Color, backdrop.Color2);
                }
            }
            // Backdrop styles and gradient types not handled above fall back to a solid brush when
            // the colour is visible, and to no brush otherwise.
            if (backdrop.Color.A != 0)
            {
                return _canvas.CreateSolidBrush(backdrop.Color);
            }
            return null;
        }

        /// <summary>
        /// Narrows the double coordinates to float for use with System.Numerics.
        /// </summary>
        static Vector2 ToVector(PointVector p)
        {
            var lo = p;
            return new Vector2((float)lo.X, (float)lo.Y);
        }

        /// <summary>
        /// Recognises four points that form an axis-aligned rectangle in either winding; anything
        /// else, including null or a count other than four, returns false with an empty rectangle.
        /// </summary>
        static bool IsRectangle(PointF[] points, out RectangleF rc)
        {
            rc = RectangleF.Empty;
            if (points == null || points.Length != 4) return false;
            // Matches corners where the first edge is vertical, e.g. (0,0),(0,5),(10,5),(10,0),
            // giving X 0, Y 0, width 10, height 5 whatever the direction of travel.
            if (points[0].X == points[1].X && points[2].X == points[3].X
                && points[0].Y == points[3].Y && points[1].Y == points[2].Y)
            {
                rc = new RectangleF
                {
                    X = Math.Min(points[0].X, points[2].X),
                    Y = Math.Min(points[0].Y, points[1].Y),
                    Width = Math.Abs(points[0].X - points[2].X),
                    Height = Math.Abs(points[0].Y - points[1].Y),
                };
                return true;
            }
            // Matches corners where the first edge is horizontal, e.g. (0,0),(10,0),(10,5),(0,5),
            // which yields the same 10 by 5 rectangle.
            if (points[0].X == points[3].X && points[1].X == points[2].X
                && points[0].Y == points[1].Y && points[2].Y == points[3].Y)
            {
                rc = new RectangleF
                {
                    X = Math.Min(points[0].X, points[1].X),
                    Y = Math.Min(points[0].Y, points[2].Y),
                    Width = Math.Abs(points[0].X - points[1].X),
                    Height = Math.Abs(points[0].Y - points[2].Y),
                };
                return true;
            }
            return false;
        }
    }
}
