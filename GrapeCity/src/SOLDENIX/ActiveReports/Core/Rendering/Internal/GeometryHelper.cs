/*
 * Static helpers: the bounding box of a point set, a test for a pen that is null or draws nothing,
 * and a per-channel color average.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class GeometryHelper
    {
        public GeometryHelper()
        {
        }
        public static RectangleF GetPolygonBounds(PointF[] points)
        {
            // An empty array yields an empty rectangle at the origin. Example: points (1,5) and
            // (4,2) give X 1, Y 2, width 3 and height 3.
            PointF first = points.Length != 0 ? points[0] : PointF.Empty;
            float minX = first.X;
            float maxX = first.X;
            float minY = first.Y;
            float maxY = first.Y;
            foreach (PointF point in points)
            {
                if (point.X < minX)
                    minX = point.X;
                if (point.X > maxX)
                    maxX = point.X;
                if (point.Y < minY)
                    minY = point.Y;
                if (point.Y > maxY)
                    maxY = point.Y;
            }
            return new RectangleF(minX, minY, maxX - minX, maxY - minY);
        }
        public static bool LineIsNullOrInvisible(Pen2 pen)
        {
            return pen == null || pen.IsTransparent;
        }
        public static Color GetAverageColor(Color[] colors)
        {
            if (colors.Length == 0)
                return Color.Empty;
            float red = 0;
            float green = 0;
            float blue = 0;
            float alpha = 0;
            foreach (Color color in colors)
            {
                red += color.R;
                green += color.G;
                blue += color.B;
                alpha += color.A;
            }
            // Each channel is summed as a float, divided by the count and truncated by the cast.
            // For example, red values 10 and 15 average to 12.5, which becomes 12.
            return Color.FromArgb((int)(alpha / colors.Length), (int)(red / colors.Length), (int)(green / colors.Length), (int)(blue / colors.Length));
        }
    }
}
