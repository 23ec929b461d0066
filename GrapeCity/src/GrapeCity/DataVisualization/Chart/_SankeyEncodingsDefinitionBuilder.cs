/*
 * Builds the encodings definition for a Sankey plot by overriding hooks of the generic encodings
 * builder. A fresh _SankeyEncodingsDefinitionContext carries state between the hooks.
 * _buildEncodingDefinitions stores the category, detail and value definitions in that context and
 * then hands over to the base class. _createEncodingsDefinition reads every field of the context
 * into one _SankeyEncodingsDefinition. Legend hooks all return null, so these overrides produce no
 * color, shape, size, background-color or lightness legends.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Holds Sankey-only results next to the inherited encoding fields until
    /// _createEncodingsDefinition reads them.
    /// </summary>
    public class _SankeyEncodingsDefinitionContext : _EncodingsDefinitionContext, ISankeyEncodingsDefinitionContext
    {
        public ISankeyCategoryEncodingDefinition _sankeyCategoryEncodingDefinition { get; set; }
        public List<IDetailEncodingDefinition> _detailEncodingDefinitions { get; set; }
        public List<IValueEncodingDefinition> _valueEncodingDefinitions { get; set; }

        /// <summary>
        /// Starts both lists empty rather than null. The category definition is left null until
        /// _buildEncodingDefinitions assigns it.
        /// </summary>
        public _SankeyEncodingsDefinitionContext()
        {
            _detailEncodingDefinitions = new List<IDetailEncodingDefinition>();
            _valueEncodingDefinitions = new List<IValueEncodingDefinition>();
        }
    }

    public class _SankeyEncodingsDefinitionBuilder : _EncodingsDefinitionBuilder<ISankeyEncodingsDefinition, ISankeyEncodingsDefinitionContext>
    {

        protected readonly ICategoryEncodingDefinitionBuilder<ISankeyCategoryEncodingDefinition> _categoryEncodingDefinitionBuilder;

        /// <summary>
        /// A null argument falls back to the shared static builder on
        /// _SankeyCategoryEncodingDefinitionBuilder, so callers can omit it.
        /// </summary>
        public _SankeyEncodingsDefinitionBuilder(
            ICategoryEncodingDefinitionBuilder<ISankeyCategoryEncodingDefinition> categoryEncodingDefinitionBuilder = null
        )
        {
            this._categoryEncodingDefinitionBuilder = categoryEncodingDefinitionBuilder != null ? categoryEncodingDefinitionBuilder : _SankeyCategoryEncodingDefinitionBuilder._categoryEncodingDefinitionBuilder;
        }

        protected override ISankeyEncodingsDefinitionContext _createEncodingsDefinitionContext()
        {
            return new _SankeyEncodingsDefinitionContext();
        }

        protected override ISankeyEncodingsDefinition _createEncodingsDefinition(ISankeyEncodingsDefinitionContext context)
        {
            return new _SankeyEncodingsDefinition(
                context._sankeyCategoryEncodingDefinition,
                context._detailEncodingDefinitions,
                context._valueEncodingDefinitions,
                context._colorEncodingDefinition,
                context._sizeEncodingDefinition,
                context._shapeEncodingDefinition,
                context._backgroundColorEncodingDefinition,
                context._lightnessEncodingDefinition,
                context._textEncodingDefinitions,
                context._tooltipEncodingDefinitions);
        }

        protected override void _buildEncodingDefinitions(IPlotDefinition plotDefinition, IPlotEncodingsOption option, ISankeyEncodingsDefinitionContext context)
        {
            // The category definition is built from option.category, or set to null if no category
            // builder is present.
            context._sankeyCategoryEncodingDefinition = this._categoryEncodingDefinitionBuilder != null ? this._categoryEncodingDefinitionBuilder._buildCategoryEncodingDefinition(plotDefinition, option.category) : null;
            context._detailEncodingDefinitions = _createDetailEncodingDefinitions(plotDefinition, option.details, context);
            context._valueEncodingDefinitions = _createValueEncodingDefinitions(plotDefinition, option.values, context);
            // The base implementation runs only after the three Sankey-specific context fields are
            // assigned.
            base._buildEncodingDefinitions(plotDefinition, option, context);
        }

        /// <summary>
        /// Returns a new empty list on every call. Neither encodingOptions nor context is read.
        /// </summary>
        protected List<IDetailEncodingDefinition> _createDetailEncodingDefinitions(
            IPlotDefinition plotDefinition,
            List<IDetailEncodingOption> encodingOptions,
            ISankeyEncodingsDefinitionContext context
            )
        {
            List <IDetailEncodingDefinition> encodingDefinitions = new List<IDetailEncodingDefinition> ();
            return encodingDefinitions;
        }

        /// <summary>
        /// Keeps the option order and drops any option whose definition comes back null. For
        /// example, three options where the second yields null give a two-element list.
        /// encodingOptions must not be null, because foreach would throw.
        /// </summary>
        protected List<IValueEncodingDefinition> _createValueEncodingDefinitions(
            IPlotDefinition plotDefinition,
            List<IValueEncodingOption> encodingOptions,
            ISankeyEncodingsDefinitionContext context
            )
        {
            List < IValueEncodingDefinition > encodingDefinitions = new List<IValueEncodingDefinition>();
            foreach (IValueEncodingOption encodingOption in encodingOptions)
            {
                var valueEncodingDefinition = _createValueEncodingDefinition(plotDefinition, encodingOption, context);
                if (valueEncodingDefinition != null)
                {
                    encodingDefinitions.push(valueEncodingDefinition);
                }
            }
            return encodingDefinitions;
        }

        protected IValueEncodingDefinition _createValueEncodingDefinition(
            IPlotDefinition plotDefinition,
            IValueEncodingOption encodingOption,
            ISankeyEncodingsDefinitionContext context
            )
        {
            // A new aggregate builder is made for each option with a null Aggregate. The plot
            // definition and option are passed straight through, and context is not used.
            var definition = new _AggregateValueEncodingDefinitionBuilder(default(Aggregate?))._buildValueEncodingDefinition(plotDefinition, encodingOption);
            // A non-null definition is returned and null is passed on, so the result always equals
            // what the aggregate builder produced.
            if (definition != null)
            {
                return definition;
            }
            return null;
        }

        /// <summary>
        /// Returning null here and in the four legend overrides below gives a Sankey plot none of
        /// these legends.
        /// </summary>
        protected override ILegendDefinition _createColorLegendEncodingDefinition(IPlotDefinition plotDefinition, IColorEncodingOption encodingOption, ISankeyEncodingsDefinitionContext context)
        {
            return null;
        }

        protected override ILegendDefinition _createShapeLegendEncodingDefinition(IPlotDefinition plotDefinition, IShapeEncodingOption encodingOption, ISankeyEncodingsDefinitionContext context)
        {
            return null;
        }

        protected override ILegendDefinition _createSizeLegendEncodingDefinition(IPlotDefinition plotDefinition, ISizeEncodingOption encodingOption, ISankeyEncodingsDefinitionContext context)
        {
            return null;
        }

        protected override ILegendDefinition _createBackgroundColorLegendEncodingDefinition(IPlotDefinition plotDefinition, IBackgroundColorEncodingOption encodingOption, ISankeyEncodingsDefinitionContext context)
        {
            return null;
        }

        protected override ILegendDefinition _createLightnessLegendEncodingDefinition(IPlotDefinition plotDefinition, ILightnessEncodingOption encodingOption, ISankeyEncodingsDefinitionContext context)
        {
            return null;
        }
    }
}
