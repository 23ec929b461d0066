/*
 * Builds the encodings definition for Sankey plots on top of the generic encodings builder. A new
 * Sankey context is created, and _buildEncodingDefinitions fills its category, detail and value
 * entries before running the base pass. _createEncodingsDefinition then copies the context's
 * fields into a _SankeyEncodingsDefinition. The color, shape, size, background color and lightness
 * legend hooks are overridden to yield no legend definition.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    public class _SankeyEncodingsDefinitionBuilder : _EncodingsDefinitionBuilder<ISankeyEncodingsDefinition, ISankeyEncodingsDefinitionContext>
    {

        /// <summary>
        /// Builds the Sankey category encoding. It is set once in the constructor and used for each
        /// build.
        /// </summary>
        protected readonly ICategoryEncodingDefinitionBuilder<ISankeyCategoryEncodingDefinition> _categoryEncodingDefinitionBuilder;

        public _SankeyEncodingsDefinitionBuilder(ICategoryEncodingDefinitionBuilder<ISankeyCategoryEncodingDefinition> categoryEncodingDefinitionBuilder = null)
        {
            // When no builder is passed, the shared static builder from
            // _SankeyCategoryEncodingDefinitionBuilder is used, so every instance created without
            // an argument shares that one builder.
            this._categoryEncodingDefinitionBuilder = categoryEncodingDefinitionBuilder ?? _SankeyCategoryEncodingDefinitionBuilder._categoryEncodingDefinitionBuilder;
        }

        protected override ISankeyEncodingsDefinitionContext _createEncodingsDefinitionContext()
        {
            return new _SankeyEncodingsDefinitionContext();
        }

        protected override ISankeyEncodingsDefinition _createEncodingsDefinition(ISankeyEncodingsDefinitionContext context)
        {
            // This class does not assign the color, size, shape, background color, lightness, text
            // and tooltip fields. They hold whatever the context and the base pass left in them.
            return new _SankeyEncodingsDefinition(context._sankeyCategoryEncodingDefinition, context._detailEncodingDefinitions, context._valueEncodingDefinitions, context._colorEncodingDefinition, context._sizeEncodingDefinition, context._shapeEncodingDefinition, context._backgroundColorEncodingDefinition, context._lightnessEncodingDefinition, context._textEncodingDefinitions, context._tooltipEncodingDefinitions);
        }

        protected override void _buildEncodingDefinitions(IPlotDefinition plotDefinition, IPlotEncodingsOption option, ISankeyEncodingsDefinitionContext context)
        {

            // The null-conditional call leaves the category null if the builder field is null. The
            // Sankey-specific entries are all set before the base pass runs.
            context._sankeyCategoryEncodingDefinition = this._categoryEncodingDefinitionBuilder?._buildCategoryEncodingDefinition(plotDefinition, option.category);
            context._detailEncodingDefinitions = this._createDetailEncodingDefinitions(plotDefinition, option.details, context);
            context._valueEncodingDefinitions = this._createValueEncodingDefinitions(plotDefinition, option.values, context);
            base._buildEncodingDefinitions(plotDefinition, option, context);
        }

        protected List<IDetailEncodingDefinition> _createDetailEncodingDefinitions(IPlotDefinition plotDefinition, List<IDetailEncodingOption> encodingOptions, ISankeyEncodingsDefinitionContext context)
        {
            // Returns a new empty list whatever the options hold, so the context's detail list
            // ends up empty.
            return new List<IDetailEncodingDefinition>();
        }

        protected List<IValueEncodingDefinition> _createValueEncodingDefinitions(IPlotDefinition plotDefinition, List<IValueEncodingOption> encodingOptions, ISankeyEncodingsDefinitionContext context)
        {
            var result = new List<IValueEncodingDefinition>();

            // encodingOptions must not be null, because iterating a null list throws. Entries
            // whose builder returns null are dropped, so two options of which one yields null give
            // a one-item list.
            foreach (var encodingOption in encodingOptions)
            {
                var valueEncodingDefinition = this._createValueEncodingDefinition(plotDefinition, encodingOption, context);

                if (valueEncodingDefinition != null)
                    result.Add(valueEncodingDefinition);
            }

            return result;
        }

        protected IValueEncodingDefinition _createValueEncodingDefinition(IPlotDefinition plotDefinition, IValueEncodingOption encodingOption, ISankeyEncodingsDefinitionContext context)
        {
            // A new aggregate value builder, constructed with null, is made for each option.
            var valueEncodingDefinitionBuilder = new _AggregateValueEncodingDefinitionBuilder(null);

            var valueEncodingDefinition = valueEncodingDefinitionBuilder._buildValueEncodingDefinition(plotDefinition, encodingOption);

            // Either branch returns the builder's result unchanged, including null.
            if (valueEncodingDefinition != null)
                return valueEncodingDefinition;
            return null;
        }

        /// <summary>
        /// Returns null, so this builder produces no color legend. The four overrides below do the
        /// same for shape, size, background color and lightness.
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
