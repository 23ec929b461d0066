/*
 * Shape described by a center, a radius, a list of angles, a width and a stroke width rather than
 * by explicit vertices.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPolygonalLineShape : IShape
	{
		IPoint center { get; }
		double radius { get; }
		List<double> angles { get; }
		double width { get; }

		double strokeWidth { get; }
	}
}
