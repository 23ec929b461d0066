/*
 * Cartesian annotation overlay item view that returns two lists of doubles through _xs and _ys.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianAnnotationOverlayItemView : IAnnotationOverlayItemView, ICartesianOverlayItemView
	{
		List<double> _xs();
		List<double> _ys();
	}
}
