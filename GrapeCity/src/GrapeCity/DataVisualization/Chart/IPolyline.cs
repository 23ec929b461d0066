/*
 * Result of IPointInterpolator.interpolate, holding the interpolated x and y coordinates as two
 * lists.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPolyline
	{
		List<double> InterpolatedXs { get; }
		List<double> InterpolatedYs { get; }
	}	
}
