/*
 * Parses SVG data into a document once, optionally limits its font lookup to a supplied
 * collection, and measures it at 1440 units per inch so that Size is in twips. Clones share the
 * parsed document and the cached size, and Dispose releases nothing.
 */
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Documents.Svg;
using GrapeCity.Documents.Text;
using GImageEx = GrapeCity.ActiveReports.Drawing.ImageEx;

#nullable enable

namespace GrapeCity.ActiveReports.Core.Drawing.Gc.Internal
{
    internal sealed class SvgImageEx : GImageEx
    {
        private readonly SizeF _size;
        private readonly GcSvgDocument _svgDocument;

        public SvgImageEx(Stream imageData, FontCollection? fonts)
        {
            _svgDocument = GcSvgDocument.FromStream(imageData.MakeUndisposable());
            // The stream is rewound after parsing so other code can read the same data from the
            // start; setting Position needs a seekable stream.
            imageData.Position = 0;
            if (fonts != null && fonts.Count > 0)
            {
                SvgDocument.FontCollection = fonts;
                SvgDocument.FontFallbackScope = FontFallbackScope.SVG;
                SvgDocument.RestrictedFontLookup = true;
            }
            _size = SvgDocument.Measure(new PointF(0, 0), 1440f).Size;
        }

        private SvgImageEx(GcSvgDocument svgDocument, SizeF size)
        {
            _svgDocument = svgDocument;
            _size = size;
        }

        public override object Clone()
        {
            return new SvgImageEx(SvgDocument, Size);
        }

        public override SizeF Size => _size;

        public GcSvgDocument SvgDocument => _svgDocument;
        
        public override void Dispose()
        {
        }
    }
}
