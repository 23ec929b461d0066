/*
 * Region bounded by a polygon given as a list of points.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPolygonRegion : IRegion
	{
		List<IPoint> points { get; }
	}
}
