/*
 * Configures encoding definitions for stock plots. The category comes from the stock category
 * builder, and null is passed as the base's second builder. The kind of value encoding depends on
 * whether a category encoding exists in the context. Detail, tooltip, shape, size and lightness
 * legend encodings are all disabled here: they return an empty list or null.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {

    public class _StockEncodingsDefinitionBuilder : _CartesianEncodingsDefinitionBuilder {

        public _StockEncodingsDefinitionBuilder() : base(_StockCategoryEncodingDefinitionBuilder._categoryEncodingDefinitionBuilder, null) {
        }

        protected override IValueEncodingDefinition _createValueEncodingDefinition(IPlotDefinition plotDefinition, IValueEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context) {

            IValueEncodingDefinition result = null;

            // With a category, the values are read as HLOC. Without one, the XY HLOC form is tried
            // first and the transaction form second, so the first non-null result wins and null
            // means neither form fits.
            if (context._categoryEncodingDefinition != null) {
                result = _HlocStockValueEncodingDefinitionBuilder._valueEncodingDefinitionBuilder._buildValueEncodingDefinition(plotDefinition, encodingOption);
            } else {
                result = _XyHlocStockValueEncodingDefinitionBuilder._valueEncodingDefinitionBuilder._buildValueEncodingDefinition(plotDefinition, encodingOption);
                if (result == null) {
                    result = _TransactionStockValueEncodingDefinitionBuilder._valueEncodingDefinitionBuilder._buildValueEncodingDefinition(plotDefinition, encodingOption);
                }
            }

            return result;
        }

        protected override List<IDetailEncodingDefinition> _createDetailEncodingDefinitions(IPlotDefinition plotDefinition, List<IDetailEncodingOption> encodingOptions, ICartesianEncodingsDefinitionContext context) {
            // Returns an empty list rather than null, so callers that iterate the details simply
            // see no entries.
            return new List<IDetailEncodingDefinition>();
        }

        protected override IContentEncodingDefinition _createTooltipContentEncodingDefinition(IPlotDefinition plotDefinition, IContentEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context) {
            // Null here and in the legend overrides below means that encoding is not created.
            return null;
        }

        protected override ILegendDefinition _createShapeLegendEncodingDefinition(IPlotDefinition plotDefinition, IShapeEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context) {
            return null;
        }

        protected override ILegendDefinition _createSizeLegendEncodingDefinition(IPlotDefinition plotDefinition, ISizeEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context) {
            return null;
        }

        protected override ILegendDefinition _createLightnessLegendEncodingDefinition(IPlotDefinition plotDefinition, ILightnessEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context) {
            return null;
        }
    }
}
