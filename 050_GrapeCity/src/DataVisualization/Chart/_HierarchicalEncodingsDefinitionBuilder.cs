/*
 * Turns plot encoding options into a hierarchical encodings definition by filling a shared context
 * step by step and then reading it back. The detail and value lists are written into the context
 * before the base build runs. _createEncodingsDefinition then copies every context field into the
 * final definition. Only the first value option counts, and it is always aggregated as a sum.
 * Shape, size, background-color and lightness legends are turned off by returning null.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;



namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalEncodingsDefinitionBuilder : _EncodingsDefinitionBuilder<IHierarchicalEncodingsDefinition, IHierarchicalEncodingsDefinitionContext>
    {
        /// <summary>
        /// Holds exactly one detail builder, the shared static instance on
        /// _HierarchicalDetailEncodingDefinitionBuilder, so every detail option goes through the
        /// hierarchical detail logic.
        /// </summary>
        protected readonly IDetailEncodingDefinitionListBuilder _detailEncodingDefinitionListBuilder;

        public _HierarchicalEncodingsDefinitionBuilder() : base() => this._detailEncodingDefinitionListBuilder = new _DetailEncodingDefinitionListBuilder(new List<IDetailEncodingDefinitionBuilder> { _HierarchicalDetailEncodingDefinitionBuilder._detailEncodingDefinitionBuilder }, true);

        /// <summary>
        /// Details and values are stored on the context before calling the base method. The other
        /// context fields read by _createEncodingsDefinition, such as color, text and tooltip, are
        /// left to the base implementation.
        /// </summary>
        protected override void _buildEncodingDefinitions(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IPlotEncodingsOption option, IHierarchicalEncodingsDefinitionContext context)
        {
            // If no list builder is present, the context gets an empty list rather than null, so
            // later readers can check Count without a null test.
            context._detailEncodingDefinitions = this._detailEncodingDefinitionListBuilder != null ? this._detailEncodingDefinitionListBuilder._buildDetailEncodingDefinitions(plotDefinition, option.details) : new List<IDetailEncodingDefinition>();
            context._valueEncodingDefinitions = this._createValueEncodingDefinitions(plotDefinition, option.values, context);
            base._buildEncodingDefinitions(plotDefinition, option, context);
        }

        protected override IHierarchicalEncodingsDefinitionContext _createEncodingsDefinitionContext() => new _HierarchicalEncodingsDefinitionContext();

        /// <summary>
        /// Arguments are passed by position, so their order must match the
        /// _HierarchicalEncodingsDefinition constructor exactly.
        /// </summary>
        protected override IHierarchicalEncodingsDefinition _createEncodingsDefinition(IHierarchicalEncodingsDefinitionContext context) => new _HierarchicalEncodingsDefinition(context._detailEncodingDefinitions, context._valueEncodingDefinitions, context._colorEncodingDefinition, context._shapeEncodingDefinition, context._sizeEncodingDefinition, context._backgroundColorEncodingDefinition, context._lightnessEncodingDefinition, context._textEncodingDefinitions, context._tooltipEncodingDefinitions);

        /// <summary>
        /// Builds at most one value definition. With options [a, b, c], only a is built and b and c
        /// are ignored. A null or empty option list, or a null result for a, gives an empty list.
        /// </summary>
        protected List<IValueEncodingDefinition> _createValueEncodingDefinitions(IPlotDefinition plotDefinition, List<GrapeCity.DataVisualization.Options.IValueEncodingOption> encodingOptions, IHierarchicalEncodingsDefinitionContext context)
        {
            var valueEncodingDefinitions = new List<IValueEncodingDefinition>();
            if (encodingOptions != null && encodingOptions.Count > 0)
            {
                var valueEncodingDefinition = this._createValueEncodingDefinition(plotDefinition, encodingOptions[0], context);
                if (valueEncodingDefinition != null)
                {
                    valueEncodingDefinitions.push(valueEncodingDefinition);
                }
            }
            return valueEncodingDefinitions;
        }

        /// <summary>
        /// Makes a new builder on each call, fixed to Aggregate.Sum, so the aggregate is always a
        /// sum here. The context argument is not used.
        /// </summary>
        protected IValueEncodingDefinition _createValueEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IValueEncodingOption encodingOption, IHierarchicalEncodingsDefinitionContext context) => new _AggregateValueEncodingDefinitionBuilder(GrapeCity.DataVisualization.Options.Aggregate.Sum)._buildValueEncodingDefinition(plotDefinition, encodingOption);

        /// <summary>
        /// This and the next three overrides return null, so hierarchical plots get no shape, size,
        /// background-color or lightness legend from this builder.
        /// </summary>
        protected override ILegendDefinition _createShapeLegendEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IShapeEncodingOption encodingOption, IHierarchicalEncodingsDefinitionContext context) => null;

        protected override ILegendDefinition _createSizeLegendEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.ISizeEncodingOption encodingOption, IHierarchicalEncodingsDefinitionContext context) => null;

        protected override ILegendDefinition _createBackgroundColorLegendEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IBackgroundColorEncodingOption encodingOption, IHierarchicalEncodingsDefinitionContext context) => null;

        protected override ILegendDefinition _createLightnessLegendEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.ILightnessEncodingOption encodingOption, IHierarchicalEncodingsDefinitionContext context) => null;
    }
}
