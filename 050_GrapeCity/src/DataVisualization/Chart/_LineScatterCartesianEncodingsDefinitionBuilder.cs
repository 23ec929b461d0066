/*
 * Chooses how each value encoding is built for line and scatter cartesian plots. When the context
 * already holds a category encoding, values are aggregated with Sum. Otherwise it first asks the
 * shared xy builder for an x/y value encoding, and falls back to the same Sum aggregation when
 * that builder returns null. Both helpers accept the context but do not pass it on.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _LineScatterCartesianEncodingsDefinitionBuilder : _CartesianEncodingsDefinitionBuilder
	{
		public _LineScatterCartesianEncodingsDefinitionBuilder(
			ICategoryEncodingDefinitionBuilder<ICartesianCategoryEncodingDefinition> categoryEncodingDefinitionBuilder = null,
			IDetailEncodingDefinitionListBuilder detailEncodingDefinitionListBuilder = null) 
			: base(categoryEncodingDefinitionBuilder, detailEncodingDefinitionListBuilder)
		{
		}

		protected override IValueEncodingDefinition _createValueEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IValueEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context)
		{
			if (context._categoryEncodingDefinition != null)
			{
				//have category, aggregate value
				return _createAggregateValueEncodingDefinition(plotDefinition, encodingOption, context);
			}
			//no category, using xy
			var valueEncodingDefinition = _createXyValueEncodingDefinition(plotDefinition, encodingOption, context);
			// A null from the xy builder means this option could not be built as an x/y pair, so
			// the value is summed as in the category case.
			if (valueEncodingDefinition == null)
			{
				return _createAggregateValueEncodingDefinition(plotDefinition, encodingOption, context);
			}
			return valueEncodingDefinition;
		}

		private IValueEncodingDefinition _createXyValueEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IValueEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context)
		{
			// Uses the single static xy builder instance rather than creating one per call.
			return _XyValueEncodingDefinitionBuilder._valueEncodingDefinitionBuilder._buildValueEncodingDefinition(plotDefinition, encodingOption);
		}

		private IValueEncodingDefinition _createAggregateValueEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IValueEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context)
		{
			// A new aggregate builder fixed to Sum is created on each call, so Sum applies
			// whatever aggregate the option might name.
			return new _AggregateValueEncodingDefinitionBuilder(GrapeCity.DataVisualization.Options.Aggregate.Sum)._buildValueEncodingDefinition(plotDefinition, encodingOption);
		}
	}
}
