/*
 * Cartesian plot view model exposing a read-only list of its series models.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianPlotModel : IPlotModel, IViewModel, IModel, IQueryInterface
	{
		List<ICartesianSeriesModel> seriesList { get; }
	}
}
