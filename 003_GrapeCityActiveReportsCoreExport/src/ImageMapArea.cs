// Written for the build: an area of an HTML image map (declared in no version of the tree), from layout coordinates
// in twips to the image's pixels (96 per inch).
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    internal sealed class ImageMapArea
    {
        private const float TwipsPerPixel = 15f;

        private ImageMapArea(string shape, IEnumerable<float> twips)
        {
            Shape = shape;
            Coordinates = string.Join(",", twips.Select(t => ((int)System.Math.Round(t / TwipsPerPixel)).ToString(CultureInfo.InvariantCulture)));
        }

        public string Shape { get; }

        public string Coordinates { get; }

        public static ImageMapArea Rect(RectangleF rect) =>
            new ImageMapArea("rect", new[] { rect.Left, rect.Top, rect.Right, rect.Bottom });

        public static ImageMapArea Polygon(IList<PointF> points) =>
            new ImageMapArea("poly", points.SelectMany(p => new[] { p.X, p.Y }));
    }
}
