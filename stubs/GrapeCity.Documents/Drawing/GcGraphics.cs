// Stand-in for GrapeCity.Documents.Drawing.GcGraphics (the maker's document library is not served): the device-neutral
// drawing surface. Its public calls hand on to the protected Internal* members that each device (a GDI+ Graphics, a
// bitmap) implements; text drawn as paths takes its glyph outlines from SixLabors.Fonts.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;
using GrapeCity.Documents.Text;
using SF = SixLabors.Fonts;

namespace GrapeCity.Documents.Drawing
{
    public abstract class GcGraphics : IDisposable
    {
        private readonly Stack<IClipRegion> _clips = new Stack<IClipRegion>();

        /// <summary>A strikethrough or underline segment of a text line: from X1 to X2 at Y, Thickness thick.</summary>
        protected struct SU
        {
            public float X1, X2, Y, Thickness;
            public Color Color;
        }

        public abstract float Resolution { get; set; }
        public abstract Matrix3x2 Transform { get; set; }
        public bool DrawTextAsPath { get; set; }
        /// <summary>The fonts text is looked up in (kept for the caller; the drawing reads the machine's fonts).</summary>
        public GrapeCity.Documents.Text.FontCollection FontCollection { get; set; }
        public InterpolationMode InterpolationMode { get; set; } = InterpolationMode.Linear;

        public IPath CreatePath() => InternalCreatePath();
        public TextLayout CreateTextLayout() => new TextLayout(Resolution);
        public IClipRegion CreateClipRegion(RectangleF rect) => InternalCreateClipRegion(rect);
        public IClipRegion CreateClipRegion(IPath path) => InternalCreateClipRegion(path);

        public void PushClip(IClipRegion region) { _clips.Push(region); InternalSetClip(region); }
        public Clip PushClip(RectangleF rect) => new Clip(this, CreateClipRegion(rect));
        public Clip PushClip(IPath path) => new Clip(this, CreateClipRegion(path));

        /// <summary>A clip pushed by PushClip(rect) or PushClip(path): disposing it pops it.</summary>
        public sealed class Clip : IDisposable
        {
            private readonly GcGraphics _graphics;
            private readonly IClipRegion _region;

            internal Clip(GcGraphics graphics, IClipRegion region)
            {
                _graphics = graphics;
                _region = region;
                graphics.PushClip(region);
            }

            public void Dispose()
            {
                _graphics.PopClip(_region);
                _region.Dispose();
            }
        }
        public void PopClip()
        {
            if (_clips.Count > 0)
                InternalRemoveClip(_clips.Pop());
        }

        /// <summary>Removes a pushed clip (the last one pushed, when it is that one).</summary>
        public void PopClip(IClipRegion region)
        {
            if (_clips.Count > 0 && _clips.Peek() == region)
                _clips.Pop();
            InternalRemoveClip(region);
        }

        public void DrawLine(PointF p1, PointF p2, Pen pen) => InternalDrawLine(p1, p2, pen);
        public void DrawLine(float x1, float y1, float x2, float y2, Pen pen) => InternalDrawLine(new PointF(x1, y1), new PointF(x2, y2), pen);
        public void DrawLines(PointF[] points, Pen pen) => InternalDrawLines(points, pen);
        public void DrawRectangle(RectangleF rect, Pen pen) => InternalDrawRectangle(rect, pen);
        public void DrawRectangle(RectangleF rect, Color color, float width = 1, DashStyle dashStyle = DashStyle.Solid) => InternalDrawRectangle(rect, new Pen(color, width) { DashStyle = dashStyle });
        public void DrawEllipse(RectangleF rect, Color color, float width = 1, DashStyle dashStyle = DashStyle.Solid) => InternalDrawEllipse(rect, new Pen(color, width) { DashStyle = dashStyle });
        public void DrawPath(IPath path, Color color, float width = 1, DashStyle dashStyle = DashStyle.Solid) => InternalDrawPath(path, new Pen(color, width) { DashStyle = dashStyle });
        public void DrawLine(PointF p1, PointF p2, Color color, float width = 1, DashStyle dashStyle = DashStyle.Solid) => InternalDrawLine(p1, p2, new Pen(color, width) { DashStyle = dashStyle });
        public void DrawPolygon(PointF[] points, Color color, float width = 1, DashStyle dashStyle = DashStyle.Solid) => InternalDrawPolygon(points, new Pen(color, width) { DashStyle = dashStyle });
        public void DrawEllipse(RectangleF rect, Pen pen) => InternalDrawEllipse(rect, pen);
        public void DrawPolygon(PointF[] points, Pen pen) => InternalDrawPolygon(points, pen);
        public void DrawRoundRect(RectangleF rect, float rx, float ry, Pen pen) => InternalDrawRoundRect(rect, rx, ry, pen);
        public void DrawRoundRect(RectangleF rect, float radius, Pen pen) => InternalDrawRoundRect(rect, radius, radius, pen);
        public void DrawPath(IPath path, Pen pen) => InternalDrawPath(path, pen);
        public void DrawImage(IImage image, RectangleF bounds, float opacity = 1f) => InternalDrawImage(bounds, image, opacity);

        /// <summary>Draws the image into bounds within clip: stretched, or scaled and centred keeping its aspect ratio.</summary>
        public void DrawImage(IImage image, RectangleF bounds, RectangleF? clip, ImageAlign align, float opacity = 1f)
        {
            var dest = bounds;
            if (align != null && align.Kind == ImageAlignKind.ScaleImage && image.Width > 0 && image.Height > 0)
            {
                float k = Math.Min(bounds.Width / image.Width, bounds.Height / image.Height);
                var size = new SizeF(image.Width * k, image.Height * k);
                dest = new RectangleF(bounds.X + (bounds.Width - size.Width) / 2, bounds.Y + (bounds.Height - size.Height) / 2, size.Width, size.Height);
            }
            if (clip.HasValue)
            {
                using (var region = CreateClipRegion(clip.Value))
                {
                    PushClip(region);
                    InternalDrawImage(dest, image, opacity);
                    PopClip(region);
                }
            }
            else
                InternalDrawImage(dest, image, opacity);
        }

        public void FillRectangle(RectangleF rect, Color color) => InternalFillRectangle(rect, color);
        public void FillRectangle(RectangleF rect, Brush brush) => Fill(brush, c => InternalFillRectangle(rect, c), () => InternalFillRectangle(rect, brush, null, null));
        public void FillEllipse(RectangleF rect, Color color) => InternalFillEllipse(rect, color);
        public void FillEllipse(RectangleF rect, Brush brush) => Fill(brush, c => InternalFillEllipse(rect, c), () => InternalFillEllipse(rect, brush, null, null));
        public void FillPolygon(PointF[] points, Color color, FillMode fillMode = FillMode.Alternate) => InternalFillPolygon(points, color, fillMode);
        public void FillPolygon(PointF[] points, Brush brush, FillMode fillMode = FillMode.Alternate) => Fill(brush, c => InternalFillPolygon(points, c, fillMode), () => InternalFillPolygon(points, brush, fillMode, null, null));
        public void FillRoundRect(RectangleF rect, float rx, float ry, Color color) => InternalFillRoundRect(rect, rx, ry, color);
        public void FillRoundRect(RectangleF rect, float rx, float ry, Brush brush) => Fill(brush, c => InternalFillRoundRect(rect, rx, ry, c), () => InternalFillRoundRect(rect, rx, ry, brush, null, null));
        public void FillPath(IPath path, Color color) => InternalFillPath(path, color);
        public void FillRectangle(RectangleF rect, Brush brush, RectangleF? texturePatternSourceRect, Matrix3x2? transform) =>
            Fill(brush, c => InternalFillRectangle(rect, c), () => InternalFillRectangle(rect, brush, texturePatternSourceRect, transform));
        public void FillPath(IPath path, Brush brush, RectangleF? texturePatternSourceRect, Matrix3x2? transform) =>
            Fill(brush, c => InternalFillPath(path, c), () => InternalFillPath(path, brush, texturePatternSourceRect, transform));
        public void FillPath(IPath path, Brush brush) => Fill(brush, c => InternalFillPath(path, c), () => InternalFillPath(path, brush, null, null));

        /// <summary>Draws an SVG document into bounds: the Svg package renders it to a bitmap at this resolution.</summary>
        public void DrawSvg(Svg.GcSvgDocument svg, RectangleF bounds, float opacity = 1f)
        {
            var m = Transform;
            float scale = (float)Math.Sqrt(Math.Abs(m.M11 * m.M22 - m.M12 * m.M21));
            if (scale <= 0) scale = 1;
            using (var bitmap = new Imaging.GcBitmap { Bitmap = svg.Render((int)Math.Ceiling(bounds.Width * scale), (int)Math.Ceiling(bounds.Height * scale)) })
                InternalDrawImage(bounds, bitmap, opacity);
        }

        private static void Fill(Brush brush, Action<Color> solid, Action other)
        {
            if (brush is SolidBrush sb)
                solid(sb.Color);
            else if (brush != null)
                other();
        }

        /// <summary>Draws a laid out text: as glyph outlines when DrawTextAsPath is set, else by the device itself.</summary>
        public void DrawTextLayout(TextLayout layout, PointF location)
        {
            if (layout.Lines.Count == 0)
                layout.PerformLayout(true);
            if (!DrawTextAsPath)
            {
                InternalDrawTextLayout(layout, location);
                return;
            }
            float top = location.Y + layout.MarginTop;
            if (layout.MaxHeight.HasValue && layout.ParagraphAlignment != ParagraphAlignment.Near)
            {
                float room = layout.MaxHeight.Value - layout.MarginTop - layout.MarginBottom - layout.ContentHeight;
                top += layout.ParagraphAlignment == ParagraphAlignment.Center ? room / 2 : layout.ParagraphAlignment == ParagraphAlignment.Far ? room : 0;
            }
            foreach (var line in layout.Lines)
            {
                var strike = new List<SU>();
                var under = new List<SU>();
                InternalDrawTextLineAsPath(layout, 1f, line, location.X + line.Indent, top + line.Position - layout.MarginTop + line.Baseline,
                    new RectangleF(location, new SizeF(layout.ContentWidth, layout.ContentHeight)), strike, under);
                foreach (var su in strike)
                    InternalFillRectangle(new RectangleF(su.X1, su.Y - su.Thickness / 2, su.X2 - su.X1, su.Thickness), su.Color);
                foreach (var su in under)
                    InternalFillRectangle(new RectangleF(su.X1, su.Y - su.Thickness / 2, su.X2 - su.X1, su.Thickness), su.Color);
            }
        }

        /// <summary>Fills the glyph outlines of one line whose baseline starts at (x, y); collects its decorations.</summary>
        protected virtual void InternalDrawTextLineAsPath(TextLayout layout, float k, TextLine line, float x, float y, RectangleF bounds,
            List<SU> strikethrough, List<SU> underline)
        {
            foreach (var run in line.GlyphRuns)
            {
                if (run.IsTab || run.Length == 0 || run.Font == null)
                    continue;
                var text = new System.Text.StringBuilder();
                foreach (var g in run.Glyphs)
                    text.Append(char.ConvertFromUtf32(layout.CodePoints[g.CodePointIndex]));
                float em = layout.EmSize(run.Format) * k;
                var font = run.Font.SixLaborsFont(em);
                float ascent = run.Font.Ascent * em / run.Font.UnitsPerEm;
                float left = x + run.Offset * k;
                using (var path = CreatePath())
                {
                    var builder = new OutlineBuilder(path);
                    SF.TextRenderer.RenderTextTo(builder, text.ToString(), new SF.TextOptions(font) { Dpi = 72, Origin = new Vector2(left, y - ascent) });
                    if (builder.Any)
                        InternalFillPath(path, run.Format.ForeColor);
                }
                float width = run.Width * k;
                float thickness = Math.Max(em / 16f, 0.5f);
                if (run.Format.Strikethrough)
                    strikethrough.Add(new SU { X1 = left, X2 = left + width, Y = y - ascent * 0.3f, Thickness = thickness, Color = run.Format.ForeColor });
                if (run.Format.Underline || run.Format.DoubleUnderline)
                    underline.Add(new SU { X1 = left, X2 = left + width, Y = y + em * 0.1f, Thickness = thickness, Color = run.Format.ForeColor });
            }
        }

        private sealed class OutlineBuilder : SF.IGlyphRenderer
        {
            private readonly IPath _path;
            private PointF _current;
            private bool _open;
            public bool Any;

            public OutlineBuilder(IPath path) { _path = path; _path.SetFillMode(FillMode.Winding); }
            public void BeginFigure() { }
            public void MoveTo(Vector2 point)
            {
                if (_open) _path.EndFigure(FigureEnd.Closed);
                _path.BeginFigure(_current = new PointF(point.X, point.Y));
                _open = true;
                Any = true;
            }
            public void LineTo(Vector2 point) => _path.AddLine(_current = new PointF(point.X, point.Y));
            public void QuadraticBezierTo(Vector2 c, Vector2 p) => _path.AddQuadraticBezier(new PointF(c.X, c.Y), _current = new PointF(p.X, p.Y));
            public void CubicBezierTo(Vector2 c1, Vector2 c2, Vector2 p) => _path.AddBezier(new PointF(c1.X, c1.Y), new PointF(c2.X, c2.Y), _current = new PointF(p.X, p.Y));
            public void EndFigure() { if (_open) _path.EndFigure(FigureEnd.Closed); _open = false; }
            public void EndGlyph() { }
            public bool BeginGlyph(in SF.FontRectangle bounds, in SF.GlyphRendererParameters parameters) => true;
            public void BeginText(in SF.FontRectangle bounds) { }
            public void EndText() { }
            public SF.TextDecorations EnabledDecorations() => SF.TextDecorations.None;
            public void SetDecoration(SF.TextDecorations textDecorations, Vector2 start, Vector2 end, float thickness) { }
        }

        protected abstract IPath InternalCreatePath();
        protected abstract IClipRegion InternalCreateClipRegion(RectangleF rect);
        protected abstract IClipRegion InternalCreateClipRegion(IPath path);
        protected abstract void InternalSetClip(IClipRegion clipRegion);
        protected abstract void InternalRemoveClip(IClipRegion clipRegion);
        protected virtual void InternalDrawTextLayout(TextLayout layout, PointF location)
        {
            DrawTextAsPath = true;
            DrawTextLayout(layout, location);
        }
        protected abstract void InternalDrawLine(PointF p1, PointF p2, Pen pen);
        protected abstract void InternalDrawLines(PointF[] points, Pen pen);
        protected abstract void InternalDrawRectangle(RectangleF rect, Pen pen);
        protected abstract void InternalDrawEllipse(RectangleF rect, Pen pen);
        protected abstract void InternalDrawPolygon(PointF[] points, Pen pen);
        protected abstract void InternalDrawRoundRect(RectangleF rect, float rx, float ry, Pen pen);
        protected abstract void InternalDrawPath(IPath path, Pen pen);
        protected abstract void InternalDrawImage(RectangleF bounds, IImage image, float opacity);
        protected abstract void InternalFillRectangle(RectangleF rect, Color color);
        protected abstract void InternalFillRectangle(RectangleF rect, Brush brush, RectangleF? texturePatternSourceRect, Matrix3x2? transform);
        protected abstract void InternalFillEllipse(RectangleF rect, Color color);
        protected abstract void InternalFillEllipse(RectangleF rect, Brush brush, RectangleF? texturePatternSourceRect, Matrix3x2? transform);
        protected abstract void InternalFillPolygon(PointF[] points, Color color, FillMode fillMode);
        protected abstract void InternalFillPolygon(PointF[] points, Brush brush, FillMode fillMode, RectangleF? texturePatternSourceRect, Matrix3x2? transform);
        protected abstract void InternalFillRoundRect(RectangleF rect, float rx, float ry, Color color);
        protected abstract void InternalFillRoundRect(RectangleF rect, float rx, float ry, Brush brush, RectangleF? texturePatternSourceRect, Matrix3x2? transform);
        protected abstract void InternalFillPath(IPath path, Color color);
        protected abstract void InternalFillPath(IPath path, Brush brush, RectangleF? texturePatternSourceRect, Matrix3x2? transform);

        public virtual void Dispose() { }
    }
}
