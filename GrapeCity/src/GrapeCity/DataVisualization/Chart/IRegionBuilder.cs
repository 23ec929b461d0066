/*
 * Factory for regions: rectangles and ellipses from nullable numbers, regions from paths, polygons
 * from point lists, and intersections or unions of other regions. Every method returns the general
 * IRegion type, so the RegionType in type is what tells the results apart.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IRegionBuilder
	{
		IRegion buildRectangleRegion(double? left, double? top, double? width, double? height);
		IRegion buildPathRegion(IPath path);
		IRegion buildEllipseRegion(double? cx, double? cy, double? rx, double? ry);
		IRegion buildPolygonRegion(List<IPoint> points);
		IRegion buildIntersectionRegion(List<IRegion> regions);
		IRegion buildUnionRegion(List<IRegion> regions);
	}
}
