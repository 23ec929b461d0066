namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    /// <summary>
    /// Defines a builder to build default encodings definition of line scatter plot.
    /// </summary>
    public class _LineScatterCartesianEncodingsDefinitionBuilder : _CartesianEncodingsDefinitionBuilder
    {
        /// <summary>
        /// Initializes an instance of default empty scatter plot encodings definition builder.
        /// </summary>
        public _LineScatterCartesianEncodingsDefinitionBuilder(ICategoryEncodingDefinitionBuilder<ICartesianCategoryEncodingDefinition> categoryEncodingDefinitionBuilder=null,IDetailEncodingDefinitionListBuilder detailEncodingDefinitionListBuilder=null) : base(categoryEncodingDefinitionBuilder,detailEncodingDefinitionListBuilder)
        {
        }

        /// <summary>
        /// Returns a <see cref="IValueEncodingDefinition"/> for specified value encoding option.
        /// </summary>
        /// <param name="plotDefinition">The plot definition.</param>
        /// <param name="encodingOption">The value encoding option.</param>
        /// <param name="context">A <see cref="ICartesianEncodingsDefinitionContext"/> contains encoding definition context.</param>
        /// <returns>A <see cref="IValueEncodingDefinition"/>.</returns>
        protected override IValueEncodingDefinition _createValueEncodingDefinition(IPlotDefinition plotDefinition, IValueEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context)
        {
            // With no category encoding the values are read as x/y pairs; if that builder returns
            // null, the code falls back to category aggregation below.
            if (context._categoryEncodingDefinition == null)
            {
                IValueEncodingDefinition definition = this._createValueEncodingDefinition4SvmScatter(plotDefinition, encodingOption, context);
                if (definition != null)
                {
                    return definition;
                }
            }

            // Reached when a category encoding exists or the x/y builder gave nothing.
            return this._createValueEncodingDefinition4Category(plotDefinition, encodingOption, context);
        }

        private IValueEncodingDefinition _createValueEncodingDefinition4SvmScatter(IPlotDefinition plotDefinition, IValueEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context)
        {
            // Uses the shared x/y value encoding builder, so the plot and context only pass
            // through.
            return _XyValueEncodingDefinitionBuilder._valueEncodingDefinitionBuilder._buildValueEncodingDefinition(plotDefinition, encodingOption);
        }

        private IValueEncodingDefinition _createValueEncodingDefinition4Category(IPlotDefinition plotDefinition, IValueEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context)
        {
            // Values that share a category are summed, so two points of 3 and 4 in one category
            // plot as 7.
            return new _AggregateValueEncodingDefinitionBuilder(
                     Options.Aggregate.Sum)._buildValueEncodingDefinition(plotDefinition, encodingOption);
        }
    }
}
