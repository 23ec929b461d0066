/*
 * Encodings builder for text plots. Value encodings come from the xy builder when there is no
 * category encoding, and from a Sum aggregate builder otherwise. Text content encodings are always
 * an empty list, and the detail list holds only the single data field detail builder.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _TextEncodingsDefinitionBuilder : _CartesianEncodingsDefinitionBuilder
	{
		public _TextEncodingsDefinitionBuilder()
			: base(_XyValueEncodingDefinitionBuilder._valueEncodingDefinitionBuilder, new _DetailEncodingDefinitionListBuilder(new List<IDetailEncodingDefinitionBuilder>()
			{
				_SingleDataFieldDetailEncodingDefinitionBuilder._detailEncodingDefinitionBuilder
			}, true))
		{
		}

		protected override List<IValueEncodingDefinition> _createValueEncodingDefinitions(IPlotDefinition plotDefinition, List<IValueEncodingOption> encodingOptions, ICartesianEncodingsDefinitionContext context)
		{
			var valueEncodingDefinitions = new List<IValueEncodingDefinition>();
			// Options whose definition comes back null are dropped, so the result can be shorter
			// than the input; an empty option list gives an empty list.
			foreach (var encodingOption in encodingOptions)
			{
				var valueEncodingDefinition = _createValueEncodingDefinition(plotDefinition, encodingOption, context);
				if (valueEncodingDefinition != null)
					valueEncodingDefinitions.push(valueEncodingDefinition);
			}
			return valueEncodingDefinitions;
		}

		protected override IValueEncodingDefinition _createValueEncodingDefinition(IPlotDefinition plotDefinition, IValueEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context)
		{
			// Even without a category encoding, a null result from the xy builder falls through to
			// the Sum aggregate builder.
			if (context._categoryEncodingDefinition == null)
			{
				var valueEncodingDefinition = _XyValueEncodingDefinitionBuilder._valueEncodingDefinitionBuilder._buildValueEncodingDefinition(plotDefinition, encodingOption);
				if (valueEncodingDefinition != null)
					return valueEncodingDefinition;
			}
			return new _AggregateValueEncodingDefinitionBuilder(Aggregate.Sum)._buildValueEncodingDefinition(plotDefinition, encodingOption);
		}

		protected override List<IContentEncodingDefinition> _createTextContentEncodingDefinitions(IPlotDefinition plotDefinition, List<IContentEncodingOption> encodingOptions, ICartesianEncodingsDefinitionContext context)
		{
			// Each call returns a new empty list and ignores the given options.
			return new List<IContentEncodingDefinition>();
		}
	}
}
