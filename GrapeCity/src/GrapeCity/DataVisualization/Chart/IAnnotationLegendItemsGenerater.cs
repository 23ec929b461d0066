/*
 * Generates legend item models for a given itemized legend data model.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAnnotationLegendItemsGenerater
	{
		List<_ItemizedLegendItemDataModel> _generate(_ItemizedLegendDataModel legend);
	}
}
