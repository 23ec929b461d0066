// Stand-in for GrapeCity.Documents.Svg.GcSvgGraphics (the maker's document library is not served): a drawing surface
// whose result is an SVG document. It draws through GcBitmapGraphics (GDI+) on a bitmap of its size, and
// ToSvgDocument gives an SVG of that size that holds the drawing as an embedded PNG image (no vector elements).
// Made smaller than MinCanvas pixels (a surface that grows as it is drawn on), it draws on a MinCanvas square and
// the SVG takes the Width and Height set before ToSvgDocument. Groups (PushGroup) and the id suffix are kept, not written.
using System;
using System.Collections.Generic;
using System.IO;
using GrapeCity.Documents.Imaging;

namespace GrapeCity.Documents.Svg
{
    public class GcSvgGraphics : GcBitmapGraphics
    {
        private readonly GcBitmap _target;

        private const int MinCanvas = 2048;
        private readonly Stack<List<SvgCustomAttribute>> _groups = new Stack<List<SvgCustomAttribute>>();

        public GcSvgGraphics(float width, float height)
            : this(new GcBitmap(Math.Max(MinCanvas, (int)Math.Ceiling(width)), Math.Max(MinCanvas, (int)Math.Ceiling(height))))
        {
            Width = width;
            Height = height;
        }

        /// <summary>The size of the SVG that ToSvgDocument gives, in pixels.</summary>
        public float Width { get; set; }
        public float Height { get; set; }
        public string IDSuffix { get; set; }
        public bool PreciseCharPositions { get; set; }
        public bool EmbedFonts { get; set; }

        /// <summary>Opens a group with the given attributes (kept, not written: the drawing is one image).</summary>
        public void PushGroup(List<SvgCustomAttribute> attributes) => _groups.Push(attributes);
        public void PopGroup() { if (_groups.Count > 0) _groups.Pop(); }

        private GcSvgGraphics(GcBitmap target) : base(target)
        {
            _target = target;
        }

        public void ApplyLicenseKey(string key) => _target.ApplyLicenseKey(key);


        /// <summary>The SVG rendering hints; the SVG holds the drawing as a PNG, so they change nothing in it.</summary>
        public SvgShapeRendering ShapeRendering { get; set; }

        public SvgImageRendering ImageRendering { get; set; }

        public GcSvgDocument ToSvgDocument()
        {
            string png;
            int w = Math.Max(1, Math.Min(_target.PixelWidth, (int)Math.Ceiling(Width))), h = Math.Max(1, Math.Min(_target.PixelHeight, (int)Math.Ceiling(Height)));
            using (var stream = new MemoryStream())
            {
                if (w == _target.PixelWidth && h == _target.PixelHeight)
                    _target.SaveAsPng(stream);
                else
                    using (var part = _target.Bitmap.Clone(new System.Drawing.Rectangle(0, 0, w, h), _target.Bitmap.PixelFormat))
                        part.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                png = Convert.ToBase64String(stream.ToArray());
            }
            return GcSvgDocument.FromString(
                $"<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"{w}\" height=\"{h}\" viewBox=\"0 0 {w} {h}\">" +
                $"<image x=\"0\" y=\"0\" width=\"{w}\" height=\"{h}\" xlink:href=\"data:image/png;base64,{png}\"/></svg>");
        }

        public override void Dispose()
        {
            base.Dispose();
            _target.Dispose();
        }
    }

    /// <summary>The SVG shape-rendering property's values.</summary>
    public enum SvgShapeRendering
    {
        Auto,
        OptimizeSpeed,
        CrispEdges,
        GeometricPrecision
    }

    /// <summary>The SVG image-rendering property's values.</summary>
    public enum SvgImageRendering
    {
        Auto,
        OptimizeSpeed,
        OptimizeQuality
    }

    /// <summary>How an SVG's view box is fitted into its viewport.</summary>
    public enum SvgPreserveAspectRatio
    {
        XMidYMid,
        None
    }

    /// <summary>An SVG view box: the user-space rectangle that the viewport shows.</summary>
    public struct SvgViewBox
    {
        public SvgViewBox(float minX, float minY, float width, float height)
        {
            MinX = minX; MinY = minY; Width = width; Height = height;
        }
        public float MinX { get; }
        public float MinY { get; }
        public float Width { get; }
        public float Height { get; }
    }

    /// <summary>The outermost svg element of a document: its aspect ratio and view box, read and set on the Svg package's document.</summary>
    public sealed class SvgSvgElement : SvgElement
    {
        private readonly global::Svg.SvgDocument _document;

        internal SvgSvgElement(global::Svg.SvgDocument document) : base("svg") { _document = document; }

        /// <summary>Puts the children added here into the Svg package's document (once each).</summary>
        internal void Flush()
        {
            foreach (var child in Children)
                AddTo(_document, child);
            Children.Clear();
        }

        public SvgPreserveAspectRatio PreserveAspectRatio
        {
            get => _document.AspectRatio != null && _document.AspectRatio.Align == global::Svg.SvgPreserveAspectRatio.none ? SvgPreserveAspectRatio.None : SvgPreserveAspectRatio.XMidYMid;
            set => _document.AspectRatio = new global::Svg.SvgAspectRatio(value == SvgPreserveAspectRatio.None ? global::Svg.SvgPreserveAspectRatio.none : global::Svg.SvgPreserveAspectRatio.xMidYMid);
        }

        public SvgViewBox ViewBox
        {
            get { var v = _document.ViewBox; return new SvgViewBox(v.MinX, v.MinY, v.Width, v.Height); }
            set => _document.ViewBox = new global::Svg.SvgViewBox(value.MinX, value.MinY, value.Width, value.Height);
        }
    }
}
