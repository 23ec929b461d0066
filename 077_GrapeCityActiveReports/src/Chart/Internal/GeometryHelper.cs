/*
 * Static helpers for averaging colors channel by channel and for finding the axis-aligned bounding
 * rectangle of a set of points.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal sealed class GeometryHelper
    {
	    /// <summary>
	    /// Gets average color with respect to alpha-channel
	    /// </summary>
	    public static Color GetAverageColor(Color[] colors)
	    {
		    // An empty array returns Color.Empty instead of dividing by zero.
		    if (colors.Length == 0)
			    return Color.Empty;
		    float red = 0, green = 0, blue = 0, alpha = 0;
		    foreach (Color c in colors)
		    {
			    red += c.R;
			    green += c.G;
			    blue += c.B;
			    alpha += c.A;
		    }
		    // Each channel is summed as a float, divided by the count, and truncated by the cast.
		    // For example, opaque red and opaque blue give A 255, R 127, G 0, B 127.
		    return Color.FromArgb((int)(alpha / colors.Length), (int)(red / colors.Length),
									(int)(green / colors.Length), (int)(blue / colors.Length));
	    }

	    public static RectangleF GetPolygonBounds(PointF[] polygon)
	    {
		    // A null or empty polygon gives an empty rectangle.
		    if (polygon == null || polygon.Length == 0)
			    return Rectangle.Empty;
		    float horizMin = polygon[0].X, horizMax = polygon[0].X, vertMin = polygon[0].Y, vertMax = polygon[0].Y;
		    foreach (PointF p in polygon)
		    {
			    if (p.X < horizMin)
				    horizMin = p.X;
			    if (p.X > horizMax)
				    horizMax = p.X;
			    if (p.Y < vertMin)
				    vertMin = p.Y;
			    if (p.Y > vertMax)
				    vertMax = p.Y;
		    }
		    // Width and height are the spans between the extremes, so a single point gives a
		    // zero-size rectangle at that point.
		    return new RectangleF(horizMin, vertMin, horizMax - horizMin, vertMax - vertMin);
	    }

	    public static RectangleF GetBoundingRectangle(PointF[] p)
	    {
		    // Only accepts exactly four corners, which lets the extremes be found with fixed Min
		    // and Max calls instead of a loop.
		    if (p.Length != 4)
			    throw new ArgumentException("Polygon should have 4 points");
		    float horizMin = Math.Min( Math.Min(p[0].X, p[1].X), Math.Min(p[2].X, p[3].X)), 
			    horizMax = Math.Max(Math.Max(p[0].X, p[1].X), Math.Max(p[2].X, p[3].X)), 
			    vertMin = Math.Min(Math.Min(p[0].Y, p[1].Y), Math.Min(p[2].Y, p[3].Y)),
			    vertMax = Math.Max(Math.Max(p[0].Y, p[1].Y), Math.Max(p[2].Y, p[3].Y));
		    return new RectangleF(horizMin, vertMin, horizMax - horizMin, vertMax - vertMin);
	    }
    }
}
