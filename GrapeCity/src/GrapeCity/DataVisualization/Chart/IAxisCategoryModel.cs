/*
 * Axis model exposing its category values through a getter-only list property.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisCategoryModel : IQueryInterface
	{
		List<ICategoryValueModel> categoryValues { get; }
	}
}
