/*
 * Selecting view that returns its adorner locations as a list of points.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAdornerSelectingView : ISelectingView, IView, IQueryInterface
	{
		List<IPoint> _getAdornerLocations();
	}
}
