// Stand-in for GrapeCity.Documents.Pdf.GcPdfGraphics and Graphics.FormXObject (the maker's document library is not
// served): a GcGraphics that draws on a PDFsharp page or form (XGraphics, points, top-left origin). Text is written
// as real text (Unicode, the run's font file embedded), so PDF readers find it; marked content is kept as the
// tagging calls give it but not written. Plain approximations: a radial gradient or a hatch fills with one of its
// colours (edge colour, fore colour), images are drawn opaque.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Numerics;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Pdf.MarkedContent;
using GrapeCity.Documents.Text;
using PdfSharp.Drawing;
using Brush = GrapeCity.Documents.Drawing.Brush;
using FillMode = GrapeCity.Documents.Drawing.FillMode;
using Pen = GrapeCity.Documents.Drawing.Pen;

namespace GrapeCity.Documents.Pdf
{
    public class GcPdfGraphics : GcGraphics
    {
        private XGraphics _g;
        private readonly Func<XGraphics> _open;
        private Matrix3x2 _transform = Matrix3x2.Identity;
        private Matrix3x2 _applied = Matrix3x2.Identity;
        private readonly Stack<(XGraphicsState State, Matrix3x2 Applied)> _states = new Stack<(XGraphicsState, Matrix3x2)>();
        private readonly Stack<TagMcid> _marked = new Stack<TagMcid>();

        internal GcPdfGraphics(Func<XGraphics> open)
        {
            _open = open;
            DrawTextAsPath = true;
        }

        /// <summary>The PDFsharp surface, opened on first use and again after Dispose (then it adds to the content).</summary>
        internal XGraphics G
        {
            get
            {
                if (_g == null)
                {
                    _g = _open();
                    _applied = Matrix3x2.Identity;
                    _states.Clear();
                }
                return _g;
            }
        }

        public override float Resolution { get; set; } = 72f;

        /// <summary>The document whose font list the drawn text adds to.</summary>
        internal GcPdfDocument Document { get; set; }

        public override Matrix3x2 Transform
        {
            get => _transform;
            set { _transform = value; Apply(); }
        }

        /// <summary>Brings the surface's transform to Transform: multiplies by what the applied one lacks.</summary>
        private void Apply()
        {
            var g = G;
            if (_transform == _applied)
                return;
            Matrix3x2.Invert(_applied, out var inverse);
            var d = _transform * inverse;
            g.MultiplyTransform(new XMatrix(d.M11, d.M12, d.M21, d.M22, d.M31, d.M32), XMatrixOrder.Prepend);
            _applied = _transform;
        }

        public void BeginMarkedContent(TagMcid tag) => _marked.Push(tag);
        public void BeginMarkedContent(TagArtifact tag) => _marked.Push(null);
        public void EndMarkedContent() { if (_marked.Count > 0) _marked.Pop(); }

        private sealed class Path : IPath
        {
            public readonly XGraphicsPath X = new XGraphicsPath();
            private PointF _current;
            public bool IsClosed { get; private set; }
            public bool FigureStarted { get; private set; }
            public bool FigureHasSegments { get; private set; }
            public void SetFillMode(FillMode fillMode) => X.FillMode = fillMode == FillMode.Winding ? XFillMode.Winding : XFillMode.Alternate;
            public void BeginFigure(PointF point) { X.StartFigure(); _points.Add(_current = point); FigureStarted = true; FigureHasSegments = false; }
            public void EndFigure(FigureEnd figureEnd) { if (figureEnd == FigureEnd.Closed) X.CloseFigure(); FigureStarted = false; }
            public void CancelFigure() { FigureStarted = false; }
            public void Close() { IsClosed = true; }
            private readonly List<PointF> _points = new List<PointF>();
            public RectangleF GetBounds() => GetBounds(Matrix3x2.Identity);
            public RectangleF GetBounds(Matrix3x2 m) =>
                Bounds(_points.ConvertAll(p => { var v = Vector2.Transform(new Vector2(p.X, p.Y), m); return new PointF(v.X, v.Y); }).ToArray());
            public void AddArc(ArcSegment arc) => AddLine(arc.Point);
            public void AddLine(PointF to) { X.AddLine(_current.X, _current.Y, to.X, to.Y); _points.Add(_current = to); FigureHasSegments = true; }
            public void AddBezier(PointF p1, PointF p2, PointF end) { X.AddBezier(_current.X, _current.Y, p1.X, p1.Y, p2.X, p2.Y, end.X, end.Y); _points.Add(p1); _points.Add(p2); _points.Add(_current = end); FigureHasSegments = true; }
            public void AddQuadraticBezier(PointF p, PointF end)
            {
                var c1 = new PointF(_current.X + (p.X - _current.X) * 2 / 3, _current.Y + (p.Y - _current.Y) * 2 / 3);
                var c2 = new PointF(end.X + (p.X - end.X) * 2 / 3, end.Y + (p.Y - end.Y) * 2 / 3);
                AddBezier(c1, c2, end);
            }
            public void Dispose() { }
        }

        private sealed class Clip : IClipRegion
        {
            public RectangleF? Rect;
            public XGraphicsPath Path;
            public void Dispose() { }
        }

        protected override IPath InternalCreatePath() => new Path();
        protected override IClipRegion InternalCreateClipRegion(RectangleF rect) => new Clip { Rect = rect };
        protected override IClipRegion InternalCreateClipRegion(IPath path) => new Clip { Path = ((Path)path).X };

        protected override void InternalSetClip(IClipRegion clipRegion)
        {
            Apply();
            _states.Push((G.Save(), _applied));
            var clip = (Clip)clipRegion;
            if (clip.Rect.HasValue)
                G.IntersectClip(new XRect(clip.Rect.Value.X, clip.Rect.Value.Y, clip.Rect.Value.Width, clip.Rect.Value.Height));
            else
                G.IntersectClip(clip.Path);
        }

        protected override void InternalRemoveClip(IClipRegion clipRegion)
        {
            if (_states.Count == 0)
                return;
            var saved = _states.Pop();
            G.Restore(saved.State);
            _applied = saved.Applied;
            Apply();
        }

        private static XColor C(Color c) => XColor.FromArgb(c.A, c.R, c.G, c.B);

        private static XPen XP(Pen pen)
        {
            var p = new XPen(C(pen.Color), pen.Width);
            switch (pen.DashStyle)
            {
                case DashStyle.Dash: p.DashStyle = XDashStyle.Dash; break;
                case DashStyle.Dot: p.DashStyle = XDashStyle.Dot; break;
                case DashStyle.DashDot: p.DashStyle = XDashStyle.DashDot; break;
                case DashStyle.DashDotDot: p.DashStyle = XDashStyle.DashDotDot; break;
                case DashStyle.Custom when pen.DashPattern != null && pen.DashPattern.Length > 0:
                    p.DashPattern = Array.ConvertAll(pen.DashPattern, d => (double)d);
                    break;
            }
            p.LineJoin = pen.LineJoin == PenLineJoin.Round ? XLineJoin.Round : pen.LineJoin == PenLineJoin.Bevel ? XLineJoin.Bevel : XLineJoin.Miter;
            p.LineCap = pen.LineCap == PenLineCap.Round ? XLineCap.Round : pen.LineCap == PenLineCap.Square ? XLineCap.Square : XLineCap.Flat;
            return p;
        }

        private static XBrush XB(Brush brush, RectangleF bounds)
        {
            switch (brush)
            {
                case Drawing.SolidBrush sb:
                    return new XSolidBrush(C(sb.Color));
                case Drawing.LinearGradientBrush lb:
                    var p1 = new XPoint(bounds.X + lb.StartPoint.X * bounds.Width, bounds.Y + lb.StartPoint.Y * bounds.Height);
                    var p2 = new XPoint(bounds.X + lb.EndPoint.X * bounds.Width, bounds.Y + lb.EndPoint.Y * bounds.Height);
                    if (p1 == p2) p2 = new XPoint(p1.X + 1, p1.Y);
                    return new XLinearGradientBrush(p1, p2, C(lb.StartColor), C(lb.EndColor));
                case RadialGradientBrush rb:
                    return new XSolidBrush(C(rb.EdgeColor));
                case Drawing.HatchBrush hb:
                    return new XSolidBrush(C(hb.ForeColor));
                default:
                    return new XSolidBrush(XColors.Transparent);
            }
        }

        private static XRect R(RectangleF r) => new XRect(r.X, r.Y, r.Width, r.Height);
        private static XPoint[] P(PointF[] points) => Array.ConvertAll(points, p => new XPoint(p.X, p.Y));
        private static XFillMode M(FillMode m) => m == FillMode.Winding ? XFillMode.Winding : XFillMode.Alternate;

        private XGraphics D { get { Apply(); return _g; } }

        protected override void InternalDrawLine(PointF p1, PointF p2, Pen pen) => D.DrawLine(XP(pen), p1.X, p1.Y, p2.X, p2.Y);
        protected override void InternalDrawLines(PointF[] points, Pen pen) => D.DrawLines(XP(pen), P(points));
        protected override void InternalDrawRectangle(RectangleF r, Pen pen) => D.DrawRectangle(XP(pen), R(r));
        protected override void InternalDrawEllipse(RectangleF r, Pen pen) => D.DrawEllipse(XP(pen), R(r));
        protected override void InternalDrawPolygon(PointF[] points, Pen pen) => D.DrawPolygon(XP(pen), P(points));
        protected override void InternalDrawRoundRect(RectangleF r, float rx, float ry, Pen pen) => D.DrawRoundedRectangle(XP(pen), R(r), new XSize(rx * 2, ry * 2));
        protected override void InternalDrawPath(IPath path, Pen pen) => D.DrawPath(XP(pen), ((Path)path).X);

        protected override void InternalDrawImage(RectangleF bounds, IImage image, float opacity)
        {
            var source = image is GcBitmap gc ? gc.Bitmap : image is Drawing.Image encoded ? encoded.Bitmap : image is BilevelBitmap bilevel ? bilevel.Bitmap : null;
            if (source == null)
                return;
            var png = new MemoryStream();
            source.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            png.Position = 0;
            using (var x = XImage.FromStream(png))
                D.DrawImage(x, R(bounds));
        }

        protected override void InternalFillRectangle(RectangleF r, Color color) => D.DrawRectangle(new XSolidBrush(C(color)), R(r));
        protected override void InternalFillRectangle(RectangleF r, Brush brush, RectangleF? src, Matrix3x2? t) => D.DrawRectangle(XB(brush, r), R(r));
        protected override void InternalFillEllipse(RectangleF r, Color color) => D.DrawEllipse(new XSolidBrush(C(color)), R(r));
        protected override void InternalFillEllipse(RectangleF r, Brush brush, RectangleF? src, Matrix3x2? t) => D.DrawEllipse(XB(brush, r), R(r));
        protected override void InternalFillPolygon(PointF[] points, Color color, FillMode fillMode) => D.DrawPolygon(new XSolidBrush(C(color)), P(points), M(fillMode));
        protected override void InternalFillPolygon(PointF[] points, Brush brush, FillMode fillMode, RectangleF? src, Matrix3x2? t) =>
            D.DrawPolygon(XB(brush, Bounds(points)), P(points), M(fillMode));
        protected override void InternalFillRoundRect(RectangleF r, float rx, float ry, Color color) => D.DrawRoundedRectangle(new XSolidBrush(C(color)), R(r), new XSize(rx * 2, ry * 2));
        protected override void InternalFillRoundRect(RectangleF r, float rx, float ry, Brush brush, RectangleF? src, Matrix3x2? t) => D.DrawRoundedRectangle(XB(brush, r), R(r), new XSize(rx * 2, ry * 2));
        protected override void InternalFillPath(IPath path, Color color) => D.DrawPath(new XSolidBrush(C(color)), ((Path)path).X);
        protected override void InternalFillPath(IPath path, Brush brush, RectangleF? src, Matrix3x2? t) => D.DrawPath(XB(brush, path.GetBounds()), ((Path)path).X);

        private static RectangleF Bounds(PointF[] points)
        {
            if (points.Length == 0) return RectangleF.Empty;
            float l = float.MaxValue, t = float.MaxValue, r = float.MinValue, b = float.MinValue;
            foreach (var p in points) { l = Math.Min(l, p.X); t = Math.Min(t, p.Y); r = Math.Max(r, p.X); b = Math.Max(b, p.Y); }
            return RectangleF.FromLTRB(l, t, r, b);
        }

        /// <summary>Writes one line's runs as PDF text at their baseline, in each run's own font file; collects decorations.</summary>
        protected override void InternalDrawTextLineAsPath(TextLayout layout, float k, TextLine line, float x, float y, RectangleF bounds,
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
                float left = x + run.Offset * k;
                if (Document != null && !Document.Fonts.ContainsKey(run.Font.FilePath))
                    Document.Fonts[run.Font.FilePath] = new FontHandler { Font = run.Font, EmbedMode = Document.FontEmbedMode };
                // A bold or italic format on a face that lacks it is simulated, as the layout's style emulation asks.
                var style = (run.Format.FontBold && !run.Font.FontBold ? XFontStyleEx.Bold : XFontStyleEx.Regular)
                    | (run.Format.FontItalic && !run.Font.FontItalic ? XFontStyleEx.Italic : XFontStyleEx.Regular);
                var font = new XFont(FontFiles.Register(run.Font), em, style, new XPdfFontOptions(PdfSharp.Pdf.PdfFontEncoding.Unicode));
                D.DrawString(text.ToString(), font, new XSolidBrush(C(run.Format.ForeColor)), left, y, XStringFormats.BaseLineLeft);
                float ascent = run.Font.Ascent * em / run.Font.UnitsPerEm;
                float width = run.Width * k;
                float thickness = Math.Max(em / 16f, 0.5f);
                if (run.Format.Strikethrough)
                    strikethrough.Add(new SU { X1 = left, X2 = left + width, Y = y - ascent * 0.3f, Thickness = thickness, Color = run.Format.ForeColor });
                if (run.Format.Underline || run.Format.DoubleUnderline)
                    underline.Add(new SU { X1 = left, X2 = left + width, Y = y + em * 0.1f, Thickness = thickness, Color = run.Format.ForeColor });
            }
        }

        public override void Dispose()
        {
            _g?.Dispose();
            _g = null;
        }
    }

    /// <summary>PDFsharp's font resolver over the font files the text layout chose: a face is named by its file's path.</summary>
    internal sealed class FontFiles : PdfSharp.Fonts.IFontResolver
    {
        private static readonly FontFiles Instance = new FontFiles();

        internal static string Register(Text.Font font)
        {
            if (PdfSharp.Fonts.GlobalFontSettings.FontResolver != Instance)
                PdfSharp.Fonts.GlobalFontSettings.FontResolver = Instance;
            return font.FilePath;
        }

        public PdfSharp.Fonts.FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic) =>
            File.Exists(familyName) ? new PdfSharp.Fonts.FontResolverInfo(familyName, isBold, isItalic) : null;

        public byte[] GetFont(string faceName) => File.ReadAllBytes(faceName);
    }
}

namespace GrapeCity.Documents.Pdf.Graphics
{
    /// <summary>A form XObject: a PDFsharp form of the given bounds that is drawn on through Graphics.</summary>
    public class FormXObject
    {
        internal readonly XForm Form;

        public FormXObject(GcPdfDocument doc, RectangleF bounds)
        {
            Bounds = bounds;
            Form = new XForm(doc.Pdf, new XRect(bounds.X, bounds.Y, Math.Max(bounds.Width, 1), Math.Max(bounds.Height, 1)));
            Graphics = new GcPdfGraphics(() => XGraphics.FromForm(Form)) { Document = doc };
        }

        public RectangleF Bounds { get; }
        public GcPdfGraphics Graphics { get; }
    }
}

namespace GrapeCity.Documents.Pdf.MarkedContent
{
    /// <summary>A marked-content tag with its MCID (the structure tree's link to page content).</summary>
    public class TagMcid
    {
        public TagMcid(string name, int mcid) { Name = name; Mcid = mcid; }
        public string Name { get; }
        public int Mcid { get; }
    }

    /// <summary>A marked-content tag for page content that is no part of the structure (an artifact).</summary>
    public class TagArtifact { }
}
