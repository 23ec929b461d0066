// Stand-in for GrapeCity.Documents.Imaging.GcBitmapGraphics (the maker's document library is not served): a
// GcGraphics that draws on a GcBitmap through System.Drawing.Graphics; text is drawn as glyph outlines.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Numerics;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Text;
using Brush = GrapeCity.Documents.Drawing.Brush;
using FillMode = GrapeCity.Documents.Drawing.FillMode;
using Pen = GrapeCity.Documents.Drawing.Pen;
using HatchBrush = GrapeCity.Documents.Drawing.HatchBrush;
using LinearGradientBrush = GrapeCity.Documents.Drawing.LinearGradientBrush;

namespace GrapeCity.Documents.Imaging
{
    public class GcBitmapGraphics : GcGraphics
    {
        private readonly Graphics _g;
        private readonly GcBitmap _bitmap;
        private Matrix3x2 _transform = Matrix3x2.Identity;

        internal GcBitmapGraphics(GcBitmap bitmap)
        {
            _bitmap = bitmap;
            _g = Graphics.FromImage(bitmap.Bitmap);
            _g.SmoothingMode = SmoothingMode.AntiAlias;
            _g.PageUnit = GraphicsUnit.Pixel;
            Resolution = bitmap.DpiX;
            DrawTextAsPath = true;
        }

        public override float Resolution { get; set; }

        /// <summary>Drawing options of the bitmap's renderer.</summary>
        public sealed class BitmapRenderer
        {
            private readonly Graphics _g;
            internal BitmapRenderer(Graphics g) { _g = g; }
            /// <summary>Whether shapes are drawn without anti-aliasing.</summary>
            public bool Aliased
            {
                get => _g.SmoothingMode != SmoothingMode.AntiAlias;
                set => _g.SmoothingMode = value ? SmoothingMode.None : SmoothingMode.AntiAlias;
            }

            /// <summary>How drawn images are resampled (GDI+'s nearest neighbour, bilinear or bicubic).</summary>
            public Drawing.InterpolationMode InterpolationMode
            {
                get => _g.InterpolationMode == System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor ? Drawing.InterpolationMode.NearestNeighbor
                    : _g.InterpolationMode == System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic ? Drawing.InterpolationMode.Cubic : Drawing.InterpolationMode.Linear;
                set => _g.InterpolationMode = value == Drawing.InterpolationMode.NearestNeighbor ? System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor
                    : value == Drawing.InterpolationMode.Linear ? System.Drawing.Drawing2D.InterpolationMode.Bilinear : System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            }

            /// <summary>Whether anti-aliasing takes the slower, finer way (GDI+'s high quality smoothing).</summary>
            public bool SlowAntialiasing
            {
                get => _g.SmoothingMode == SmoothingMode.HighQuality;
                set { if (value) _g.SmoothingMode = SmoothingMode.HighQuality; }
            }

            /// <summary>Whether text is anti-aliased even where shapes are drawn aliased.</summary>
            public bool ForceAntialiasingForText
            {
                get => _g.TextRenderingHint == System.Drawing.Text.TextRenderingHint.AntiAlias;
                set => _g.TextRenderingHint = value ? System.Drawing.Text.TextRenderingHint.AntiAlias : System.Drawing.Text.TextRenderingHint.SystemDefault;
            }
        }

        public BitmapRenderer Renderer => new BitmapRenderer(_g);

        public override Matrix3x2 Transform
        {
            get => _transform;
            set { _transform = value; _g.Transform = new Matrix(value.M11, value.M12, value.M21, value.M22, value.M31, value.M32); }
        }

        public void Clear(Color color) => _g.Clear(color);

        private sealed class Path : IPath
        {
            public readonly GraphicsPath Gdi = new GraphicsPath();
            private PointF _current;
            public bool IsClosed { get; private set; }
            public bool FigureStarted { get; private set; }
            public bool FigureHasSegments { get; private set; }
            public void SetFillMode(FillMode fillMode) => Gdi.FillMode = fillMode == FillMode.Winding ? System.Drawing.Drawing2D.FillMode.Winding : System.Drawing.Drawing2D.FillMode.Alternate;
            public void BeginFigure(PointF point) { Gdi.StartFigure(); _current = point; FigureStarted = true; FigureHasSegments = false; }
            public void EndFigure(FigureEnd figureEnd) { if (figureEnd == FigureEnd.Closed) Gdi.CloseFigure(); FigureStarted = false; }
            public void CancelFigure() { FigureStarted = false; }
            public void Close() { IsClosed = true; }
            public RectangleF GetBounds() => Gdi.GetBounds();
            public RectangleF GetBounds(Matrix3x2 m) { using (var mx = new Matrix(m.M11, m.M12, m.M21, m.M22, m.M31, m.M32)) return Gdi.GetBounds(mx); }
            public void AddArc(ArcSegment arc) => AddLine(arc.Point);
            public void AddLine(PointF to) { Gdi.AddLine(_current, to); _current = to; FigureHasSegments = true; }
            public void AddBezier(PointF p1, PointF p2, PointF end) { Gdi.AddBezier(_current, p1, p2, end); _current = end; FigureHasSegments = true; }
            public void AddQuadraticBezier(PointF p, PointF end)
            {
                var c1 = new PointF(_current.X + (p.X - _current.X) * 2 / 3, _current.Y + (p.Y - _current.Y) * 2 / 3);
                var c2 = new PointF(end.X + (p.X - end.X) * 2 / 3, end.Y + (p.Y - end.Y) * 2 / 3);
                AddBezier(c1, c2, end);
            }
            public void Dispose() => Gdi.Dispose();
        }

        private sealed class Clip : IClipRegion
        {
            public Region Region;
            public void Dispose() => Region.Dispose();
        }

        private readonly List<Region> _savedClips = new List<Region>();

        protected override IPath InternalCreatePath() => new Path();
        protected override IClipRegion InternalCreateClipRegion(RectangleF rect) => new Clip { Region = new Region(rect) };
        protected override IClipRegion InternalCreateClipRegion(IPath path) => new Clip { Region = RectanglesRegion(((Path)path).Gdi) ?? new Region(((Path)path).Gdi) };

        // libgdiplus turns a path region that meets another region into a mask of at most 262144 bytes (less than a
        // Letter page at 150 dpi), so a path made only of axis-aligned rectangles (each figure winding once round its
        // bounds) is given as those rectangles, which it keeps exactly; null for any other path.
        private static Region RectanglesRegion(GraphicsPath path)
        {
            var region = new Region(RectangleF.Empty);
            double lastArea = 0;
            using (var figures = new GraphicsPathIterator(path))
            using (var figure = new GraphicsPath())
                while (figures.NextSubpath(figure, out _) > 0)
                {
                    PointF[] p = figure.PathPoints;
                    byte[] types = figure.PathTypes;
                    var b = figure.GetBounds();
                    double area = 0;
                    for (int i = 0; i < p.Length; i++)
                    {
                        var q = p[(i + 1) % p.Length];
                        if ((types[i] & 7) == 3 || p[i].X != b.Left && p[i].X != b.Right || p[i].Y != b.Top && p[i].Y != b.Bottom || p[i].X != q.X && p[i].Y != q.Y)
                        { region.Dispose(); return null; }
                        area += (double)p[i].X * q.Y - (double)q.X * p[i].Y;
                    }
                    if (Math.Abs(Math.Abs(area) - 2.0 * b.Width * b.Height) > b.Width * b.Height || path.FillMode == System.Drawing.Drawing2D.FillMode.Winding && area * lastArea < 0)
                    { region.Dispose(); return null; }
                    lastArea = area;
                    if (path.FillMode == System.Drawing.Drawing2D.FillMode.Alternate) region.Xor(b); else region.Union(b);
                }
            return region;
        }

        protected override void InternalSetClip(IClipRegion clipRegion) { _savedClips.Add(_g.Clip); _g.SetClip(((Clip)clipRegion).Region, CombineMode.Intersect); }
        protected override void InternalRemoveClip(IClipRegion clipRegion)
        {
            if (_savedClips.Count == 0) return;
            _g.Clip = _savedClips[_savedClips.Count - 1];
            _savedClips.RemoveAt(_savedClips.Count - 1);
        }

        protected override void InternalDrawTextLayout(TextLayout layout, PointF location)
        {
            DrawTextAsPath = true;
            DrawTextLayout(layout, location);
        }

        private static System.Drawing.Pen GdiPen(Pen pen)
        {
            var p = new System.Drawing.Pen(pen.Color, pen.Width);
            p.DashStyle = (System.Drawing.Drawing2D.DashStyle)(int)pen.DashStyle;
            if (pen.DashStyle == Drawing.DashStyle.Custom && pen.DashPattern != null && pen.DashPattern.Length > 0)
                p.DashPattern = pen.DashPattern;
            p.LineJoin = pen.LineJoin == PenLineJoin.Round ? LineJoin.Round : pen.LineJoin == PenLineJoin.Bevel ? LineJoin.Bevel : LineJoin.Miter;
            var cap = pen.LineCap == PenLineCap.Round ? LineCap.Round : pen.LineCap == PenLineCap.Square ? LineCap.Square : LineCap.Flat;
            p.StartCap = p.EndCap = cap;
            return p;
        }

        private static System.Drawing.Brush GdiBrush(Brush brush, RectangleF bounds)
        {
            switch (brush)
            {
                case Drawing.SolidBrush sb:
                    return new System.Drawing.SolidBrush(sb.Color);
                case LinearGradientBrush lb:
                    var p1 = new PointF(bounds.X + lb.StartPoint.X * bounds.Width, bounds.Y + lb.StartPoint.Y * bounds.Height);
                    var p2 = new PointF(bounds.X + lb.EndPoint.X * bounds.Width, bounds.Y + lb.EndPoint.Y * bounds.Height);
                    if (p1 == p2) p2 = new PointF(p1.X + 1, p1.Y);
                    return new System.Drawing.Drawing2D.LinearGradientBrush(p1, p2, lb.StartColor, lb.EndColor);
                case RadialGradientBrush rb:
                    var path = new GraphicsPath();
                    path.AddEllipse(bounds);
                    return new PathGradientBrush(path) { CenterColor = rb.CenterColor, SurroundColors = new[] { rb.EdgeColor } };
                case HatchBrush hb:
                    return new System.Drawing.Drawing2D.HatchBrush((System.Drawing.Drawing2D.HatchStyle)(int)hb.HatchStyle, hb.ForeColor, hb.BackColor);
                default:
                    return new System.Drawing.SolidBrush(Color.Transparent);
            }
        }

        private static GraphicsPath RoundRect(RectangleF r, float rx, float ry)
        {
            var p = new GraphicsPath();
            float w = Math.Min(rx * 2, r.Width), h = Math.Min(ry * 2, r.Height);
            if (w <= 0 || h <= 0) { p.AddRectangle(r); return p; }
            p.AddArc(r.X, r.Y, w, h, 180, 90);
            p.AddArc(r.Right - w, r.Y, w, h, 270, 90);
            p.AddArc(r.Right - w, r.Bottom - h, w, h, 0, 90);
            p.AddArc(r.X, r.Bottom - h, w, h, 90, 90);
            p.CloseFigure();
            return p;
        }

        private static System.Drawing.Drawing2D.FillMode Mode(FillMode m) => m == FillMode.Winding ? System.Drawing.Drawing2D.FillMode.Winding : System.Drawing.Drawing2D.FillMode.Alternate;

        protected override void InternalDrawLine(PointF p1, PointF p2, Pen pen) { using (var p = GdiPen(pen)) _g.DrawLine(p, p1, p2); }
        protected override void InternalDrawLines(PointF[] points, Pen pen) { using (var p = GdiPen(pen)) _g.DrawLines(p, points); }
        protected override void InternalDrawRectangle(RectangleF r, Pen pen) { using (var p = GdiPen(pen)) _g.DrawRectangle(p, r.X, r.Y, r.Width, r.Height); }
        protected override void InternalDrawEllipse(RectangleF r, Pen pen) { using (var p = GdiPen(pen)) _g.DrawEllipse(p, r); }
        protected override void InternalDrawPolygon(PointF[] points, Pen pen) { using (var p = GdiPen(pen)) _g.DrawPolygon(p, points); }
        protected override void InternalDrawRoundRect(RectangleF r, float rx, float ry, Pen pen) { using (var p = GdiPen(pen)) using (var path = RoundRect(r, rx, ry)) _g.DrawPath(p, path); }
        protected override void InternalDrawPath(IPath path, Pen pen) { using (var p = GdiPen(pen)) _g.DrawPath(p, ((Path)path).Gdi); }
        protected override void InternalDrawImage(RectangleF bounds, IImage image, float opacity)
        {
            var source = image is GcBitmap gc ? gc.Bitmap : image is Drawing.Image encoded ? encoded.Bitmap : image is BilevelBitmap bilevel ? bilevel.Bitmap : null;
            if (source != null)
            {
                if (opacity >= 1f)
                {
                    _g.DrawImage(source, bounds);
                    return;
                }
                var matrix = new System.Drawing.Imaging.ColorMatrix { Matrix33 = opacity };
                using (var attributes = new System.Drawing.Imaging.ImageAttributes())
                {
                    attributes.SetColorMatrix(matrix);
                    _g.DrawImage(source, new[] { bounds.Location, new PointF(bounds.Right, bounds.Top), new PointF(bounds.Left, bounds.Bottom) },
                        new RectangleF(0, 0, source.Width, source.Height), GraphicsUnit.Pixel, attributes);
                }
            }
        }
        protected override void InternalFillRectangle(RectangleF r, Color color) { using (var b = new System.Drawing.SolidBrush(color)) _g.FillRectangle(b, r); }
        protected override void InternalFillRectangle(RectangleF r, Brush brush, RectangleF? src, Matrix3x2? t) { using (var b = GdiBrush(brush, r)) _g.FillRectangle(b, r); }
        protected override void InternalFillEllipse(RectangleF r, Color color) { using (var b = new System.Drawing.SolidBrush(color)) _g.FillEllipse(b, r); }
        protected override void InternalFillEllipse(RectangleF r, Brush brush, RectangleF? src, Matrix3x2? t) { using (var b = GdiBrush(brush, r)) _g.FillEllipse(b, r); }
        protected override void InternalFillPolygon(PointF[] points, Color color, FillMode fillMode) { using (var b = new System.Drawing.SolidBrush(color)) _g.FillPolygon(b, points, Mode(fillMode)); }
        protected override void InternalFillPolygon(PointF[] points, Brush brush, FillMode fillMode, RectangleF? src, Matrix3x2? t)
        {
            using (var gp = new GraphicsPath(Mode(fillMode)))
            {
                gp.AddPolygon(points);
                using (var b = GdiBrush(brush, gp.GetBounds())) _g.FillPath(b, gp);
            }
        }
        protected override void InternalFillRoundRect(RectangleF r, float rx, float ry, Color color) { using (var b = new System.Drawing.SolidBrush(color)) using (var p = RoundRect(r, rx, ry)) _g.FillPath(b, p); }
        protected override void InternalFillRoundRect(RectangleF r, float rx, float ry, Brush brush, RectangleF? src, Matrix3x2? t) { using (var b = GdiBrush(brush, r)) using (var p = RoundRect(r, rx, ry)) _g.FillPath(b, p); }
        protected override void InternalFillPath(IPath path, Color color) { using (var b = new System.Drawing.SolidBrush(color)) _g.FillPath(b, ((Path)path).Gdi); }
        protected override void InternalFillPath(IPath path, Brush brush, RectangleF? src, Matrix3x2? t) { var gp = ((Path)path).Gdi; using (var b = GdiBrush(brush, gp.GetBounds())) _g.FillPath(b, gp); }

        public override void Dispose() => _g.Dispose();
    }
}
