/*
 * Builds the encodings definition for parallel plots by filling a parallel context and then
 * turning it into a _ParallelEncodingsDefinition. The base builds the shared encodings first, and
 * then the category, detail and value encodings are added from the plot options. Only the first
 * value option is used, with a Sum aggregate builder as the fallback. Parallel plots get no
 * background-color legend. A missing color legend is replaced by an empty one, so the color slot
 * is never null.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ParallelEncodingsDefinitionBuilder : _EncodingsDefinitionBuilder<IParallelEncodingsDefinition, IParallelEncodingsDefinitionContext>
    {
        /// <summary>
        /// Either builder may be left null to get a default: the shared parallel category builder,
        /// or a list builder that wraps only the single-data-field detail builder.
        /// </summary>
        public _ParallelEncodingsDefinitionBuilder(
            ICategoryEncodingDefinitionBuilder<IParallelCategoryEncodingDefinition> categoryEncodingDefinitionBuilder = null,
            IDetailEncodingDefinitionListBuilder detailEncodingDefinitionListBuilder = null
        )
        {
            _categoryEncodingDefinitionBuilder = categoryEncodingDefinitionBuilder != null
                ? categoryEncodingDefinitionBuilder
                : _ParallelCategoryEncodingDefinitionBuilder._categoryEncodingDefinitionBuilder;
            _detailEncodingDefinitionListBuilder = detailEncodingDefinitionListBuilder != null
                ? detailEncodingDefinitionListBuilder
                : new _DetailEncodingDefinitionListBuilder(new List<IDetailEncodingDefinitionBuilder> {
                _SingleDataFieldDetailEncodingDefinitionBuilder._detailEncodingDefinitionBuilder
            }, false);
        }

        protected readonly IDetailEncodingDefinitionListBuilder _detailEncodingDefinitionListBuilder;
        protected readonly ICategoryEncodingDefinitionBuilder<IParallelCategoryEncodingDefinition> _categoryEncodingDefinitionBuilder;

        protected override void _buildEncodingDefinitions(
            IPlotDefinition plotDefinition,
            IPlotEncodingsOption option,
            IParallelEncodingsDefinitionContext context
        )
        {
            // The base call runs first, and the three assignments after it then set the
            // parallel-only fields of the same context.
            base._buildEncodingDefinitions(plotDefinition, option, context);

            context._categoryEncodingDefinition = _categoryEncodingDefinitionBuilder._buildCategoryEncodingDefinition(plotDefinition, option.category);
            context._detailEncodingDefinitions = _detailEncodingDefinitionListBuilder._buildDetailEncodingDefinitions(plotDefinition, option.details);
            context._valueEncodingDefinitions = _createValueEncodingDefinitions(plotDefinition, option.values, context);
        }

        /// <summary>
        /// Returns a context whose detail and value lists start empty; _buildEncodingDefinitions
        /// fills it and _createEncodingsDefinition reads it.
        /// </summary>
        protected override IParallelEncodingsDefinitionContext _createEncodingsDefinitionContext()
        {
            return new _ParallelEncodingsDefinitionContext();
        }

        protected override IParallelEncodingsDefinition _createEncodingsDefinition(IParallelEncodingsDefinitionContext context)
        {
            // The argument order must match the _ParallelEncodingsDefinition constructor, because
            // the five legend slots share one type.
            return new _ParallelEncodingsDefinition(
                context._categoryEncodingDefinition,
                context._detailEncodingDefinitions,
                context._valueEncodingDefinitions,
                context._colorEncodingDefinition,
                context._shapeEncodingDefinition,
                context._sizeEncodingDefinition,
                context._backgroundColorEncodingDefinition,
                context._lightnessEncodingDefinition,
                context._textEncodingDefinitions,
                context._tooltipEncodingDefinitions
            );
        }

        /// <summary>
        /// Returns a new list with at most one entry. For options [a, b, c], only a is built, and
        /// if a yields null the list stays empty. An empty option list also gives an empty list.
        /// </summary>
        protected List<IValueEncodingDefinition> _createValueEncodingDefinitions(
            IPlotDefinition plotDefinition,
            List<IValueEncodingOption> encodingOptions,
            IParallelEncodingsDefinitionContext context
        )
        {
            var valueEncodingDefinitions = new List<IValueEncodingDefinition>();

            if (encodingOptions.Count > 0)
            {
                var valueEncodingDefinition = _createValueEncodingDefinition(plotDefinition, encodingOptions.get(0), context);
                if (valueEncodingDefinition != null)
                    valueEncodingDefinitions.push(valueEncodingDefinition);
            }

            return valueEncodingDefinitions;
        }

        /// <summary>
        /// Returns null only for a null option or when both builders give null. Otherwise the
        /// parallel value builder is tried first, and the Sum aggregate builder is the fallback.
        /// </summary>
        protected IValueEncodingDefinition _createValueEncodingDefinition(
            IPlotDefinition plotDefinition,
            IValueEncodingOption encodingOption,
            IParallelEncodingsDefinitionContext context
        )
        {
            IValueEncodingDefinition valueEncodingDefinition = null;

            if (encodingOption == null)
            {
                return null;
            }
            else
            {
                valueEncodingDefinition = _ParallelValueEncodingDefinitionBuilder._valueEncodingDefinitionBuilder._buildValueEncodingDefinition(plotDefinition, encodingOption);
            }

            if (valueEncodingDefinition == null)
            {
                valueEncodingDefinition = (new _AggregateValueEncodingDefinitionBuilder(Aggregate.Sum))._buildValueEncodingDefinition(plotDefinition, encodingOption);
            }

            return valueEncodingDefinition;
        }

        protected override ILegendDefinition _createBackgroundColorLegendEncodingDefinition(
           IPlotDefinition plotDefinition,
           IBackgroundColorEncodingOption encodingOption,
           IParallelEncodingsDefinitionContext context
        )
        {
            // Parallel plots never get a background-color legend, whatever the option says.
            return null;
        }

        protected override ILegendDefinition _createColorLegendEncodingDefinition(
            IPlotDefinition plotDefinition,
            IColorEncodingOption encodingOption,
            IParallelEncodingsDefinitionContext context
        )
        {
            // The base color legend is used when it exists. Only when it is null is an empty color
            // legend built, using a parallel-specific empty-legend builder fed from the plot's
            // _legendAdopter, so this method never returns null.
            ILegendDefinition legendDefinition = base._createColorLegendEncodingDefinition(plotDefinition, encodingOption, context);

            if (legendDefinition == null)
            {
                legendDefinition = new _EmptyLegendDefinition(plotDefinition, LegendType.Color, new _ParallelEmptyColorLegendBuilder(plotDefinition._legendAdopter));
            }

            return legendDefinition;
        }
    }
}
