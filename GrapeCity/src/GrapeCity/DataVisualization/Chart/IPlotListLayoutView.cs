/*
 * Laid-out form of a plot list: it reports its own rectangle, a separate rectangle for data
 * labels, and its coordinate system views, either all of them or the one matching a given
 * definition.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPlotListLayoutView : ILayoutView
	{
		IRectangle _rectangle();
		List<ICoordinateSystemView> _coordinateSystemViews();
		IRectangle _dataLabelsRectangle();
		ICoordinateSystemView _coordinateSystemView(ICoordinateSystemDefinition coordinateSystemDefinition);
	}
}
