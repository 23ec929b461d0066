/*
 * Rectangle tests on the Left, Right, Top and Bottom edges of two polygons, used to filter OCR
 * items by position. A null on either side makes both tests return false.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal static class PolygonExtensions
{
	public static bool Contains(this Polygon outer, Polygon inner)
	{
		if (outer == null || inner == null)
		{
			return false;
		}

		return inner.Left >= outer.Left && inner.Right <= outer.Right && inner.Top >= outer.Top && inner.Bottom <= outer.Bottom;
	}

	public static bool Intersects(this Polygon outer, Polygon inner)
	{
		if (outer == null || inner == null)
		{
			return false;
		}

		// Edges are inclusive, so touching counts: inner.Right equal to outer.Left returns true.
		return inner.Right >= outer.Left && inner.Left <= outer.Right && inner.Bottom >= outer.Top && inner.Top <= outer.Bottom;
	}
}
