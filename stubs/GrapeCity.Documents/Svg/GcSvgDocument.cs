// Stand-in for GrapeCity.Documents.Svg.GcSvgDocument (the maker's document library is not served): an SVG document
// parsed, measured, changed and drawn by the Svg package (SVG.NET on System.Drawing).
using System;
using System.Drawing;
using System.IO;
using GrapeCity.Documents.Text;

namespace GrapeCity.Documents.Svg
{
    public class GcSvgDocument : IDisposable
    {
        internal readonly global::Svg.SvgDocument Document;

        private GcSvgDocument(global::Svg.SvgDocument document) { Document = document; }

        public static GcSvgDocument FromStream(Stream stream) => new GcSvgDocument(global::Svg.SvgDocument.Open<global::Svg.SvgDocument>(stream));

        public static GcSvgDocument FromString(string svg) => new GcSvgDocument(global::Svg.SvgDocument.FromSvg<global::Svg.SvgDocument>(svg.TrimStart('\uFEFF')));

        public FontCollection FontCollection { get; set; }
        public FontFallbackScope FontFallbackScope { get; set; }
        public bool RestrictedFontLookup { get; set; }

        /// <summary>The document's bounds at the given resolution (the SVG's own units are CSS pixels, 96 per inch).</summary>
        public RectangleF Measure(PointF location, float dpi)
        {
            var size = Document.GetDimensions();
            float k = dpi / 96f;
            return new RectangleF(location, new SizeF(size.Width * k, size.Height * k));
        }

        public void Save(Stream stream)
        {
            _root?.Flush();
            Document.Write(stream);
        }

        /// <summary>Saves as Save(stream) does (the Svg package writes UTF-8 XML; the writer settings are not read).</summary>
        public void Save(Stream stream, object settings) => Save(stream);

        public void Save(System.Text.StringBuilder text, object settings)
        {
            using (var stream = new MemoryStream())
            {
                Save(stream);
                text.Append(System.Text.Encoding.UTF8.GetString(stream.ToArray()));
            }
        }

        public void Save(TextWriter writer) => Save(writer, null);

        public void Save(TextWriter writer, object settings)
        {
            var text = new System.Text.StringBuilder();
            Save(text, settings);
            writer.Write(text.ToString());
            writer.Flush();
        }

        private SvgSvgElement _root;
        public SvgSvgElement RootSvg => _root ?? (_root = new SvgSvgElement(Document));

        /// <summary>Draws the document scaled into a bitmap of the given pixel size.</summary>
        internal Bitmap Render(int width, int height)
        {
            var bitmap = new Bitmap(Math.Max(1, width), Math.Max(1, height));
            var size = Document.GetDimensions();
            using (var g = Graphics.FromImage(bitmap))
            {
                if (size.Width > 0 && size.Height > 0)
                    g.ScaleTransform(bitmap.Width / size.Width, bitmap.Height / size.Height);
                Document.Draw(g);
            }
            return bitmap;
        }

        public void Dispose() { }
    }
}
