// Stand-in for GrapeCity.Documents.Svg.GcSvgGraphics (the maker's document library is not served): a drawing surface
// whose result is an SVG document. It draws through GcBitmapGraphics (GDI+) on a bitmap of its size, and
// ToSvgDocument gives an SVG of that size that holds the drawing as an embedded PNG image (no vector elements).
using System;
using System.IO;
using GrapeCity.Documents.Imaging;

namespace GrapeCity.Documents.Svg
{
    public class GcSvgGraphics : GcBitmapGraphics
    {
        private readonly GcBitmap _target;

        public GcSvgGraphics(float width, float height)
            : this(new GcBitmap(Math.Max(1, (int)Math.Ceiling(width)), Math.Max(1, (int)Math.Ceiling(height))))
        {
        }

        private GcSvgGraphics(GcBitmap target) : base(target)
        {
            _target = target;
        }

        public void ApplyLicenseKey(string key) => _target.ApplyLicenseKey(key);

        /// <summary>The fonts text is looked up in (kept for the caller; the drawing reads the machine's fonts).</summary>
        public GrapeCity.Documents.Text.FontCollection FontCollection { get; set; }

        /// <summary>The SVG rendering hints; the SVG holds the drawing as a PNG, so they change nothing in it.</summary>
        public SvgShapeRendering ShapeRendering { get; set; }

        public SvgImageRendering ImageRendering { get; set; }

        public GcSvgDocument ToSvgDocument()
        {
            string png;
            using (var stream = new MemoryStream())
            {
                _target.SaveAsPng(stream);
                png = Convert.ToBase64String(stream.ToArray());
            }
            int w = _target.PixelWidth, h = _target.PixelHeight;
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
    public sealed class SvgSvgElement
    {
        private readonly global::Svg.SvgDocument _document;

        internal SvgSvgElement(global::Svg.SvgDocument document) { _document = document; }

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
