/*
 * Builds the encodings definition for a Cartesian plot from its encoding options. The override of
 * _buildEncodingDefinitions stores the category, detail and value definitions in a shared context
 * object and then hands the same context to the base build. _createEncodingsDefinition reads every
 * result back out of that context. Value definitions depend on the category that was already
 * stored: with no category an XY builder is tried first, and then aggregate-sum, number-range and
 * date-range builders are tried in that fixed order. A missing color legend is replaced by an
 * empty Color legend.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianEncodingsDefinitionBuilder : _EncodingsDefinitionBuilder<ICartesianEncodingsDefinition, ICartesianEncodingsDefinitionContext>
    {
        protected readonly ICategoryEncodingDefinitionBuilder<ICartesianCategoryEncodingDefinition> _categoryEncodingDefinitionBuilder;
        protected readonly IDetailEncodingDefinitionListBuilder _detailEncodingDefinitionListBuilder;

        /// <summary>
        /// A null argument falls back to the static default builder on the Cartesian category or
        /// detail builder class, so a no-argument instance still has both builders.
        /// </summary>
        public _CartesianEncodingsDefinitionBuilder(ICategoryEncodingDefinitionBuilder<ICartesianCategoryEncodingDefinition> categoryEncodingDefinitionBuilder = null, IDetailEncodingDefinitionListBuilder detailEncodingDefinitionListBuilder = null)
        {
            this._categoryEncodingDefinitionBuilder = (categoryEncodingDefinitionBuilder != null ? categoryEncodingDefinitionBuilder : _CartesianCategoryEncodingDefinitionBuilder._categoryEncodingDefinitionBuilder);
            this._detailEncodingDefinitionListBuilder = (detailEncodingDefinitionListBuilder != null ? detailEncodingDefinitionListBuilder : _CartesianDetailEncodingDefinitionListBuilder._detailEncodingDefinitionListBuilder);
        }

        protected override void _buildEncodingDefinitions(IPlotDefinition plotDefinition, IPlotEncodingsOption option, ICartesianEncodingsDefinitionContext context)
        {
            ICartesianCategoryEncodingDefinition categoryEncodingDefinition;
            // The category builder can be null only if the static default is null. In that case
            // the category stays null, and value encodings then try the XY builder first.
            if (_categoryEncodingDefinitionBuilder == null)
            {
                categoryEncodingDefinition = null;
            }
            else
            {
                categoryEncodingDefinition = _categoryEncodingDefinitionBuilder._buildCategoryEncodingDefinition(plotDefinition, option.category);
            }
            // The category must be stored in the context before values are created, because
            // _createValueEncodingDefinition chooses its builder chain from
            // context._categoryEncodingDefinition.
            context._categoryEncodingDefinition = categoryEncodingDefinition;
            context._detailEncodingDefinitions = this._createDetailEncodingDefinitions(plotDefinition, option.details, context);
            context._valueEncodingDefinitions = this._createValueEncodingDefinitions(plotDefinition, option.values, context);
            // The base build runs only after the Cartesian-specific fields are set, and it
            // receives the same context.
            base._buildEncodingDefinitions(plotDefinition, option, context);
        }

        protected override ICartesianEncodingsDefinitionContext _createEncodingsDefinitionContext() => new _CartesianEncodingsDefinitionContext();

        /// <summary>
        /// Every argument comes from the context, so this must run after _buildEncodingDefinitions
        /// has filled it.
        /// </summary>
        protected override ICartesianEncodingsDefinition _createEncodingsDefinition(ICartesianEncodingsDefinitionContext context) =>
            new _CartesianEncodingsDefinition(context._categoryEncodingDefinition, context._detailEncodingDefinitions, context._valueEncodingDefinitions, context._colorEncodingDefinition, context._shapeEncodingDefinition, context._sizeEncodingDefinition, context._backgroundColorEncodingDefinition, context._lightnessEncodingDefinition, context._textEncodingDefinitions, context._tooltipEncodingDefinitions);

        /// <summary>
        /// An option for which every builder returns null is dropped. The result can therefore be
        /// shorter than encodingOptions, and an empty option list gives an empty list.
        /// </summary>
        protected virtual List<IValueEncodingDefinition> _createValueEncodingDefinitions(IPlotDefinition plotDefinition, List<IValueEncodingOption> encodingOptions, ICartesianEncodingsDefinitionContext context)
        {
            IValueEncodingDefinition valueEncodingDefinition = null;
            List<IValueEncodingDefinition> valueEncodingDefinitions = new List<IValueEncodingDefinition>();
            foreach (IValueEncodingOption encodingOption in encodingOptions)
            {
                valueEncodingDefinition = _createValueEncodingDefinition(plotDefinition, encodingOption, context);
                if (valueEncodingDefinition != null)
                    valueEncodingDefinitions.push(valueEncodingDefinition);
            }
            return valueEncodingDefinitions;
        }

        /// <summary>
        /// Returns the first non-null result from a chain of builders. For example, with a category
        /// present the XY step is skipped, so an option is offered to the aggregate-sum builder
        /// first, then number range, then date range. If all three return null, the method returns
        /// null.
        /// </summary>
        protected virtual IValueEncodingDefinition _createValueEncodingDefinition(IPlotDefinition plotDefinition, IValueEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context)
        {
            IValueEncodingDefinition valueEncodingDefinition = null;
            if (context._categoryEncodingDefinition == null)
            {
                // The XY builder is tried only for a plot without a category. If it returns null,
                // the option falls through to the remaining builders.
                valueEncodingDefinition = _XyValueEncodingDefinitionBuilder._valueEncodingDefinitionBuilder._buildValueEncodingDefinition(plotDefinition, encodingOption);
                if (valueEncodingDefinition != null)
                {
                    return valueEncodingDefinition;
                }
            }

            // A new builder is created on every call, with Sum as the aggregate.
            valueEncodingDefinition = new _AggregateValueEncodingDefinitionBuilder(GrapeCity.DataVisualization.Options.Aggregate.Sum)._buildValueEncodingDefinition(plotDefinition, encodingOption);
            if (valueEncodingDefinition != null)
            {
                return valueEncodingDefinition;
            }

            valueEncodingDefinition = _NumberRangeValueEncodingDefinitionBuilder._valueEncodingDefinitionBuilder._buildValueEncodingDefinition(plotDefinition, encodingOption);
            if (valueEncodingDefinition != null)
            {
                return valueEncodingDefinition;
            }

            valueEncodingDefinition = _DateRangeValueEncodingDefinitionBuilder._valueEncodingDefinitionBuilder._buildValueEncodingDefinition(plotDefinition, encodingOption);
            if (valueEncodingDefinition != null)
            {
                return valueEncodingDefinition;
            }

            return null;
        }

        /// <summary>
        /// Delegates entirely to the detail list builder. The context is not used here, but it is
        /// passed so that overrides can use it.
        /// </summary>
        protected virtual List<IDetailEncodingDefinition> _createDetailEncodingDefinitions(IPlotDefinition plotDefinition, List<IDetailEncodingOption> encodingOptions, ICartesianEncodingsDefinitionContext context) =>
            _detailEncodingDefinitionListBuilder._buildDetailEncodingDefinitions(plotDefinition, encodingOptions);

        /// <summary>
        /// When the base gives no legend, an _EmptyLegendDefinition of type Color is returned
        /// instead. It is built from the plot's _legendAdopter, so this override never returns
        /// null.
        /// </summary>
        protected override ILegendDefinition _createColorLegendEncodingDefinition(IPlotDefinition plotDefinition, IColorEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context)
        {
            ILegendDefinition colorLegendEncodingDefinition;
            if ((colorLegendEncodingDefinition = base._createColorLegendEncodingDefinition(plotDefinition, encodingOption, context)) == null)
            {
                ILegendDefinition emptyLegendDefinition = new _EmptyLegendDefinition(plotDefinition, LegendType.Color, new _CartesianEmptyColorLegendBuilder(plotDefinition._legendAdopter));
                return emptyLegendDefinition;
            }
            return colorLegendEncodingDefinition;
        }
    }
}
