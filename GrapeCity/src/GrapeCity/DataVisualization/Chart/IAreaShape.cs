/*
 * Area shape exposed as lower and upper point lines, and as separate x and y coordinate lists for
 * the whole shape, its upper line and its lower line.
 */
using System;
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAreaShape : IShape, IQueryInterface, IEquatable<IShape>, ICloneable<IShape>
	{
		List<IPoint> _lowerLine();
		List<IPoint> _upperLine();
		List<double> _xs();
		List<double> _ys();
		List<double> upperXs();
		List<double> upperYs();
		List<double> lowerXs();
		List<double> lowerYs();
	}
}
