/*
 * Ordinal dimension that returns its values grouped as IDimensionValueGroup items.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICategoryDimension : IOrdinalDimension, IDimension
	{
		List<IDimensionValueGroup> _dimensionValueGroups();
	}
}
