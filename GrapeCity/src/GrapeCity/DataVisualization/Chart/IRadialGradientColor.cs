/*
 * Radial gradient color defined by a center and radius, a focus point and focus radius, and a list
 * of color stops.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IRadialGradientColor: IColor
	{
		IPoint center { get; }
		double radius { get; }
		IPoint focus { get; }
		double focusRadius { get; }

		List<IColorStop> colorStops { get; }
	}
}
