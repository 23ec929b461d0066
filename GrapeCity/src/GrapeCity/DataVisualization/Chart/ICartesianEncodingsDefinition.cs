/*
 * Encodings definition for cartesian plots that gives its category encoding definition through a
 * method and its detail and value encoding definitions as read-only lists.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianEncodingsDefinition : IEncodingsDefinition
	{
		ICartesianCategoryEncodingDefinition _getCartesianCategoryEncodingDefinition();
		List<IDetailEncodingDefinition> _detailEncodingDefinitions { get; }
		List<IValueEncodingDefinition> _valueEncodingDefinitions { get; }
	}
}
