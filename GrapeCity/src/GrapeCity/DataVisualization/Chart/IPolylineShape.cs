/*
 * Shape made of a list of points, with an optional width and stroke width; IPlusSymbol draws with
 * two of them.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPolylineShape : IShape
	{
		List<IPoint> points { get; }
		double? width { get; }
		double? strokeWidth { get; }
	}
}
