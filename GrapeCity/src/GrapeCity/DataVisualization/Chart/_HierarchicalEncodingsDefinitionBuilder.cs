/*
 * Builds the encodings definition for hierarchical plots. _buildEncodingDefinitions fills a
 * context from _createEncodingsDefinitionContext with detail and value definitions before handing
 * it to the base. _createEncodingsDefinition then copies the context's nine fields into a
 * _HierarchicalEncodingsDefinition. Details come from a list builder asked to keep only the first
 * definition, and at most one value definition is made, always with a Sum aggregate. The legend
 * hooks for shape, size, background color and lightness return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Array = System.Array;
using _String = System.String;
using _Function = System.Func<object[], object>;
using _Error = System.Exception;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalEncodingsDefinitionBuilder : _EncodingsDefinitionBuilder<IHierarchicalEncodingsDefinition, IHierarchicalEncodingsDefinitionContext>
    {
        /// <summary>
        /// Created once in the constructor, with the hierarchical detail builder as its only
        /// candidate builder.
        /// </summary>
        protected readonly IDetailEncodingDefinitionListBuilder _detailEncodingDefinitionListBuilder;
        public _HierarchicalEncodingsDefinitionBuilder()
        {
            // onlyChooseFirstDefinition: true is passed so the list builder keeps only the first
            // detail definition it produces.
            _detailEncodingDefinitionListBuilder = new _DetailEncodingDefinitionListBuilder(new List<IDetailEncodingDefinitionBuilder> { _HierarchicalDetailEncodingDefinitionBuilder._detailEncodingDefinitionBuilder }, onlyChooseFirstDefinition: true);
        }
        protected override void _buildEncodingDefinitions(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IPlotEncodingsOption option, IHierarchicalEncodingsDefinitionContext context)
        {
            // Details and values are set on the context before the base call, so they are already
            // filled when the base runs. Without a list builder, details fall back to an empty
            // list rather than null.
            context._detailEncodingDefinitions = _detailEncodingDefinitionListBuilder != null ? _detailEncodingDefinitionListBuilder._buildDetailEncodingDefinitions(plotDefinition, option.details) : new List<IDetailEncodingDefinition> { };
            context._valueEncodingDefinitions = this._createValueEncodingDefinitions(plotDefinition, option.values, context);
            base._buildEncodingDefinitions(plotDefinition, option, context);
        }
        protected override IHierarchicalEncodingsDefinitionContext _createEncodingsDefinitionContext()
        {
            return new _HierarchicalEncodingsDefinitionContext();
        }
        protected override IHierarchicalEncodingsDefinition _createEncodingsDefinition(IHierarchicalEncodingsDefinitionContext context)
        {
            return new _HierarchicalEncodingsDefinition(context._detailEncodingDefinitions, context._valueEncodingDefinitions, context._colorEncodingDefinition, context._shapeEncodingDefinition, context._sizeEncodingDefinition, context._backgroundColorEncodingDefinition, context._lightnessEncodingDefinition, context._textEncodingDefinitions, context._tooltipEncodingDefinitions);
        }
        /// <summary>
        /// Uses only the first value option. Null or empty options give an empty list. For options
        /// [a, b], the result holds at most the definition built from a. If the single-value
        /// builder returns null, nothing is added and the list stays empty.
        /// </summary>
        protected List<IValueEncodingDefinition> _createValueEncodingDefinitions(IPlotDefinition plotDefinition, List<GrapeCity.DataVisualization.Options.IValueEncodingOption> encodingOptions, IHierarchicalEncodingsDefinitionContext context)
        {
            IValueEncodingDefinition encodingDefinition = default(IValueEncodingDefinition);
            var definitions = new List<IValueEncodingDefinition> { };
            encodingOptions ??= new List<GrapeCity.DataVisualization.Options.IValueEncodingOption> { };
            if (encodingOptions.Count > 0)
            {
                encodingDefinition = this._createValueEncodingDefinition(plotDefinition, ArrayExtension.get(encodingOptions, 0), context);
                if (encodingDefinition != null)
                {
                    definitions.push(encodingDefinition);
                }
            }
            return definitions;
        }
        protected IValueEncodingDefinition _createValueEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IValueEncodingOption encodingOption, IHierarchicalEncodingsDefinitionContext context)
        {
            // A new builder is made on every call and is always configured with the Sum aggregate.
            var builder = new _AggregateValueEncodingDefinitionBuilder(GrapeCity.DataVisualization.Options.Aggregate.Sum);
            IValueEncodingDefinition encodingDefinition = builder._buildValueEncodingDefinition(plotDefinition, encodingOption);
            return encodingDefinition;
        }
        /// <summary>
        /// Returning null here and in the three overrides below means this builder supplies no
        /// shape, size, background-color or lightness legend definition.
        /// </summary>
        protected override ILegendDefinition _createShapeLegendEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IShapeEncodingOption encodingOption, IHierarchicalEncodingsDefinitionContext context)
        {
            return null;
        }
        protected override ILegendDefinition _createSizeLegendEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.ISizeEncodingOption encodingOption, IHierarchicalEncodingsDefinitionContext context)
        {
            return null;
        }
        protected override ILegendDefinition _createBackgroundColorLegendEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IBackgroundColorEncodingOption encodingOption, IHierarchicalEncodingsDefinitionContext context)
        {
            return null;
        }
        protected override ILegendDefinition _createLightnessLegendEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.ILightnessEncodingOption encodingOption, IHierarchicalEncodingsDefinitionContext context)
        {
            return null;
        }
    }
}
