/*
 * Shape defined by the points of a polygon.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPolygonShape : IShape
	{
		List<IPoint> points { get; }
	}
}
