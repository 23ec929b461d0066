/*
 * Static helpers for colour averaging, polygon bounds (used by CanvasBase.MeasureText) and pen
 * visibility.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class GraphicsHelper
    {
        public static Color GetAverageColor(Color[] colors)
        {
            // An empty array yields Color.Empty; otherwise each channel is summed as float and
            // divided with truncation, so red values 10 and 15 average to 12.
            if (colors.Length == 0)
            {
                return Color.Empty;
            }

            float r = 0, g = 0, b = 0, a = 0;
            foreach (var color in colors)
            {
                r += color.R;
                g += color.G;
                b += color.B;
                a += color.A;
            }

            return Color.FromArgb((int)(a / colors.Length), (int)(r / colors.Length), (int)(g / colors.Length), (int)(b / colors.Length));
        }

        public static RectangleF GetPolygonBounds(PointF[] polygon)
        {
            // The extremes start from the first point; an empty array gives a zero-size rectangle
            // at (0, 0). For (1, 5) and (4, 2): left 1, top 2, width 3, height 3.
            var p = polygon.Length != 0 ? polygon[0] : PointF.Empty;
            float left = p.X, right = p.X;
            float top = p.Y, bottom = p.Y;

            foreach (var point in polygon)
            {
                if (point.X < left) left = point.X;
                if (point.X > right) right = point.X;
                if (point.Y < top) top = point.Y;
                if (point.Y > bottom) bottom = point.Y;
            }

            return new RectangleF(left, top, right - left, bottom - top);
        }

        public static bool LineIsNullOrInvisible(Pen2 line)
        {
            return line == null || line.IsTransparent;
        }
    }
}
