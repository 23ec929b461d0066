/*
 * Encodings definition context whose category, detail and value encoding definitions are all
 * settable, while ICartesianEncodingsDefinition exposes the same parts read-only.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianEncodingsDefinitionContext : IEncodingsDefinitionContext
	{
		ICartesianCategoryEncodingDefinition _categoryEncodingDefinition { get; set; }
		List<IDetailEncodingDefinition> _detailEncodingDefinitions { get; set; }
		List<IValueEncodingDefinition> _valueEncodingDefinitions { get; set; }
	}
}
