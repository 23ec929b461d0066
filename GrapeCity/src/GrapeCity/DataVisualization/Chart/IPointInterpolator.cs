/*
 * Turns lists of x and y values into an IPolyline, whose InterpolatedXs and InterpolatedYs hold
 * the result.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPointInterpolator
	{
		IPolyline interpolate(List<double> xs, List<double> ys);
	}	
}
