/*
 * Provides the list of axis label models.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisLabel : IQueryInterface
	{
		List<IAxisLabelModel> labels();
	}
}
