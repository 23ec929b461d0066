/*
 * Prepares padding with an IRender and reports x and y range padding lists.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxialPaddingConsumer : IQueryInterface
	{
		List<double> _xRangePadding();
		List<double> _yRangePadding();
		void _preparePadding(IRender render);
	}
}
