/*
 * Configures encoding definitions for stock plots on top of the cartesian encodings builder. The
 * category side uses the shared stock category builder, and which value definition builder runs
 * depends on whether the context already holds a category definition. Detail encodings come back
 * as an empty list, and the tooltip content, shape, size and lightness legend definitions come
 * back as null, so this builder supplies none of them.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;

    public class _StockEncodingsDefinitionBuilder : _CartesianEncodingsDefinitionBuilder
    {
        public _StockEncodingsDefinitionBuilder()
            : base(_StockCategoryEncodingDefinitionBuilder._categoryEncodingDefinitionBuilder, null)
        {
        }

        protected override IValueEncodingDefinition _createValueEncodingDefinition(IPlotDefinition plotDefinition, IValueEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context)
        {
            IValueEncodingDefinition definition;
            // With a category definition, the HLOC builder's result is returned as is, even when
            // it is null. The xy HLOC and transaction builders are tried only when there is no
            // category definition.
            if (context._categoryEncodingDefinition != null)
            {
                definition = _HlocStockValueEncodingDefinitionBuilder._valueEncodingDefinitionBuilder._buildValueEncodingDefinition(plotDefinition, encodingOption);
                return definition;
            }

            // Without categories, xy HLOC is tried first, and the transaction builder runs only
            // when xy HLOC yields null.
            definition = _XyHlocStockValueEncodingDefinitionBuilder._valueEncodingDefinitionBuilder._buildValueEncodingDefinition(plotDefinition, encodingOption);
            if (definition != null)
            {
                return definition;
            }

            // The transaction result is final, so null here means no value definition at all.
            definition = _TransactionStockValueEncodingDefinitionBuilder._valueEncodingDefinitionBuilder._buildValueEncodingDefinition(plotDefinition, encodingOption);
            return definition;
        }

        protected override List<IDetailEncodingDefinition> _createDetailEncodingDefinitions(IPlotDefinition plotDefinition, List<IDetailEncodingOption> encodingOptions, ICartesianEncodingsDefinitionContext context)
        {
            // An empty list rather than null is returned, so callers can iterate over it without a
            // null check.
            return new List<IDetailEncodingDefinition>();
        }

        protected override IContentEncodingDefinition _createTooltipContentEncodingDefinition(IPlotDefinition plotDefinition, IContentEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context)
        {
            return null;
        }

        protected override ILegendDefinition _createShapeLegendEncodingDefinition(IPlotDefinition plotDefinition, IShapeEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context)
        {
            return null;
        }

        protected override ILegendDefinition _createSizeLegendEncodingDefinition(IPlotDefinition plotDefinition, ISizeEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context)
        {
            return null;
        }

        protected override ILegendDefinition _createLightnessLegendEncodingDefinition(IPlotDefinition plotDefinition, ILightnessEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context)
        {
            return null;
        }
    }
}
